/*
 * Interfaces behind the hardware tree and the CPU description. IModul is the contract for module
 * nodes: tree operations, the module's slice of the process image (PAIndex, GetPALength),
 * configuration arrays, force ranges and mode changes. ICPU reports the sizes of the CPU's arrays
 * and operand areas. The smaller interfaces mark nodes that carry a hardware operand, can be
 * scaled, take easy-I/O settings, or describe voltage-input ranges.
 */
namespace HardwareSpace
{
	using System.Collections;
	using System.Windows.Forms;
	using ProgrammSpace;
	using EvtaVel;
	using EvtaVel.CpuComm;

	public enum BUS { LowSpeedBUS, HighSpeedBUS };

	public enum StandardSignalArt { Spannung, Strom };

	/// <summary>
	/// Vertrag jedes Modulknotens im Hardwarebaum
	/// </summary>
	public interface IModul
	{
		/// <summary>
		/// Name, Index, Nodes, Remove and Expand have the same signatures as TreeNode members, so a
		/// TreeNode subclass already provides them.
		/// </summary>
		string Name { get; }
		int Index { get; }
		TreeNodeCollection Nodes { get; }
		void Remove();
		void Expand();

		BUS Bus { get; }
		int ID { get; }
		/// <summary>
		/// First word of the module in the process image. Form1 reads GetPALength() / 2 values from
		/// it, and ForcenSenden addresses PAIndex + 2 * WertIndex.
		/// </summary>
		ushort PAIndex { get; set; }
		float LeseBusZeit { get; }
		float SchreibBusZeit { get; }

		void AddToTree(HardwareView tree);
		void ChangeModus(Form1.ProgModus mod);
		void Deserialisierung();
		WertItem FindWertItem(Operand operand);
		CWertebereich GetForcenWertebereich(Operand operand);
		/// <summary>
		/// The overload with a CWertebereich lets the caller pass in a range.
		/// </summary>
		CWertebereich GetForcenWertebereich(Operand operand, CWertebereich bereich);
		ushort GetGrID();
		ushort GetGruppe();
		ushort GetVersion();
		ArrayList GetHardwarekonfigurationStrings();
		string GetKlemmenBeschreibung(int WertIndex);
		string GetKlemmenNamen(int WertIndex);
		void GetMinimalFirmwareVersion(out uint hauptVersion, out uint subVersion);
		ushort[] GetModulKonfig();
		int GetModulKonfigLength();
		Operand GetOperand(int index);
		ushort[] GetPA(ushort ModulKonfigIndex);
		int GetPALength();
		ContextMenu GetPopupMenu();
		string GetText(bool MitAdresse);
		void GetValuesFromPA();
		void GetValuesFromPA(HardwareItem.Typen typ);
		bool InitKonfig(ushort[] konfig, int index, ushort[] dlTexte, int dlTextIndex);
		bool InitMessbereichVonPA(CPUKommunikation komm, int PAIndex);
		void ModulLöschen();
		/// <summary>
		/// The bool overload can suppress the confirmation question.
		/// </summary>
		void ModulLöschen(bool fFragenUnterdrücken);
		bool NameVorhanden(WertItem item, string name);
		void Reset();
		void ResetOutputs();
		void SubControlsAktualisieren();
	}

	/// <summary>
	/// die Größen der Felder und Operandenbereiche der CPU
	/// </summary>
	public interface ICPU
	{
		/// <summary>
		/// All sizes are ushort. Retentive markers are counted separately as bit and float markers.
		/// </summary>
		ushort GetLängeBenötigteModule();
		ushort GetLängeKonfigurationArray();
		ushort GetLängePA();
		ushort GetLängeProgrammArray();
		ushort GetNrBitHaftMerker();
		ushort GetNrFloatHaftMerker();
		ushort GetNrKonstanten();
		ushort GetNrMerker();
		ushort GetNrTexte();
		Operand GetOperand(int index);
		ushort GetVersion();
	}

	public interface IWertNode
	{
		/// <summary>
		/// Settable, so a value node can be bound to another hardware operand.
		/// </summary>
		HardwareOperand operand { get; set; }
		string SetText(string Text);
	}

	public interface ISkalierbar
	{
		void SetRange(CWertebereich Wertebereich);
		bool IsSkaliert { get; set; }
	}

	public interface ICCEasyIO
	{
		int decimals { get; set; }
		string IOName { get; set; }
		void InitKonfig(ushort[] konfig, int konfigIndex, ushort[] dlText, int dlTextIndex);
	}

	public interface ISensorSpannungsEingangContainer
	{
		string MessbereichToString(ushort wertIndex);
	}
}
