using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ProgrammSpace
{
	/// <summary>
	/// Ein Befehl des Programms (Operator, Sprungmarke, Macroaufruf)
	/// </summary>
	public interface IOperator
	{
		string Name {get;}
		int Index {get;}
		TreeNodeCollection Nodes {get;}
		ushort ProgrammIndex {get; set;}
		bool IsMacroAufruf {get;}
		int GetID();
		int GetImage();
		string GetName();
		int GetProgrammLength();
		ushort[] Make();
		object Clone(bool macroCopie);
		void Delete(bool fFragen);
		void Deserialisierung();
		void AddToProgrammTeil(IProgrammTeil programmView, TreeItem dropItem);
		void AddToProgramm(CProgramm programm, int index);
		void ReplaceMacroParameter(List<Operand> operandList);
		void Delete_MacroInputOperand(string sOperandName);
		void GetMinimalFirmwareVersion(out uint hauptVersion, out uint subVersion);
		ContextMenu GetPopupMenu();
		void SelectionChanged(bool Selected);
	}

	/// <summary>
	/// Operator, der seinen Zustand in einem internen Haftmerker hält
	/// </summary>
	public interface IOperatorMitHaftmerker
	{
		Merker LokalerHaftMerker {get;}
	}

	/// <summary>
	/// Zeitrelais, das seine Restzeit anzeigen kann
	/// </summary>
	public interface IZeitFunktion
	{
		string ToolTipText {set;}
		string GetRestzeitText();
	}
}
