/*
 * Dialog that lists a module's ranges with the current one preselected, and appends the unit in
 * brackets to the operand name when one is given. It has no Übernehmen, so callers read
 * messbereichWahlControl1 after OK.
 */
using System.Windows.Forms;
using ProgrammSpace;

namespace EvtaVel.Dialoge
{
	/// <summary>
	/// Auswahl des Messbereichs eines Moduls
	/// </summary>
	public class MessbereichDialog : ModulDialog
	{
		public ListBox messbereichWahlControl1 = new ListBox();

		public MessbereichDialog(string titel, HardwareOperand operand, string[] bereiche, int bereich, string einheit)
			: base(titel)
		{
			messbereichWahlControl1.Items.AddRange(bereiche);
			messbereichWahlControl1.Height = bereiche.Length * messbereichWahlControl1.ItemHeight + 4;
			messbereichWahlControl1.SelectedIndex = bereich;
			Zeile(operand.Name + (einheit == "" ? "" : " [" + einheit + "]"), messbereichWahlControl1);
			Knöpfe();
		}
	}
}
