/*
 * Describes what the editor needs from a program part (the main program or a macro): its tree of
 * nodes, the markers it declares, its macro calls and jump labels, clipboard and delete actions,
 * online value display and change events. Marker names are checked through IsMerkerNameVergeben,
 * which Merker calls with fGlobal set to the negation of LokalerMerker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using EvtaVel;

namespace ProgrammSpace
{
	/// <summary>
	/// Ein Programmteil: das Hauptprogramm oder ein Macro
	/// </summary>
	public interface IProgrammTeil
	{
		string Name {get; set;}
		/// <summary>
		/// The nodes are exposed as a non-generic IList.
		/// </summary>
		IList NODES {get;}
		bool IsMacro {get;}
		bool IsHaftMerkerBenutzt {get;}
		bool IsUsingDatenlogger {get;}
		bool IsG4DCUKompatibel {get;}
		TreeItem ItemUnterKursor {get; set;}
		event ItemChangeEvntHandler BeforeChange;
		event ItemChangeEvntHandler Changed;
		event Form1.OnStatusBarMessageEventHandler OnStatusBarMessage;
		IProjekt GetProjekt();
		void ExpandAll();
		void CollapseAll();
		void OnBeforeChange(object sender, ItemChangedInfo info);
		void OnChanged(object sender, ItemChangedInfo i);
		void OnMouseDownBearbeiten(MouseEventArgs e);
		void Clear();
		void Deserialisierung();
		void Initialisierung();
		void ViewModusChanged(Form1.ProgModus mod);
		/// <summary>
		/// Takes the target program by ref, so an implementation may replace the caller's CProgramm
		/// instance.
		/// </summary>
		void CopyTo(ref CProgramm programm);
		void AddOperator(IOperator Operator, TreeItem zielItem, bool fDeserialisierung);
		void AddMerker(Merker merker);
		void RemoveMerker(Merker merker);
		Merker FindMerker(string name);
		List<Merker> GetMerkerList();
		/// <summary>
		/// fGlobal widens the check beyond this part; Merker passes true for markers that are not
		/// local.
		/// </summary>
		bool IsMerkerNameVergeben(string sNeuerName, Merker merker, bool fGlobal);
		void InitHaftmerkerwerte(ushort[] Haftmerker);
		List<MacroAufruf> GetMacroAufrufList(string name);
		bool IsUsingMacro(string sName);
		Jump.JumpLabel FindLabel(string Label);
		void SetLabels();
		bool KopierenInZwischenablage();
		void EinfügenAusZwischenablage();
		void MarkiertesLöschen();
		void GetOperandValues();
		void HaftmerkerHervorheben(bool EinAus);
		void HintergrundAktualisieren();
		/// <summary>
		/// EndUpdateEx takes the result of BeginUpdateEx as its argument, so the two calls come in
		/// pairs.
		/// </summary>
		bool BeginUpdateEx();
		void EndUpdateEx(bool BeginUpdateExResultat);
		void DeselectAllNodes();
		string[] GetTelNummern();
		void DatenloggerOperatorDefaultTexte();
		ArrayList GetUsedHardwareOperande();
		bool IsUsed(Operand operand);
		void GetMinimalFirmwareVersion(out uint hauptVersion, out uint subVersion);
	}
}
