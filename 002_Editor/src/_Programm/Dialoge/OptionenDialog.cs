/*
 * Dialog that edits the editor's Optionen object in place: the constructor fills the controls from
 * it. On OK, once the undo depth parses as 0 to 100, every field is written back, so cancelling
 * leaves the object unchanged.
 */
using System;
using System.Windows.Forms;
using EvtaVel.CpuComm;

namespace EvtaVel.Dialoge
{
	/// <summary>
	/// die Einstellungen des Editors (Form1.optionen)
	/// </summary>
	public class OptionenDialog : ModulDialog
	{
		private Optionen optionen;
		public CheckBox checkBoxLöschen, checkBoxHaftmerker, checkBoxDebug;
		public NumericUpDown numericUpDownUndo;
		public ComboBox comboBoxVerbindung;
		public TextBox textBoxPort;

		public OptionenDialog(Optionen optionen)
			: base("Optionen")
		{
			this.optionen = optionen;
			checkBoxLöschen = Zeile("Löschen bestätigen", new CheckBox { Checked = optionen.LoeschenBestaetigen });
			numericUpDownUndo = Zeile("Rückgängig-Schritte", new NumericUpDown { Maximum = 100, Value = optionen.UndoTiefe });
			checkBoxHaftmerker = Zeile("Haftmerker hervorheben", new CheckBox { Checked = optionen.HaftmerkerHervorheben });
			checkBoxDebug = Zeile("Debug-Anzeigen", new CheckBox { Checked = optionen.fDebug });
			// Connection kinds are listed by enum name and selected by the enum's numeric value.
			// The index matches the value only while the enum values run 0, 1, 2 in order, and the
			// index is cast back the same way on OK.
			comboBoxVerbindung = Auswahl("Verbindung zur CPU", Enum.GetNames(typeof(CPUKommunikation.KommunikationsArten)), (int)optionen.Verbindung);
			textBoxPort = Zeile("COM-Port oder Rechner", new TextBox { Text = optionen.Port });
			Knöpfe();
		}

		protected override bool Übernehmen()
		{
			int tiefe; // Mono übernimmt eine getippte Zahl erst beim Verlassen des Feldes
			if (!int.TryParse(numericUpDownUndo.Text, out tiefe) || tiefe < 0 || tiefe > 100)
				return Fehler(Form1.res.GetString("txt62"));
			optionen.LoeschenBestaetigen = checkBoxLöschen.Checked;
			optionen.UndoTiefe = tiefe;
			optionen.HaftmerkerHervorheben = checkBoxHaftmerker.Checked;
			optionen.fDebug = checkBoxDebug.Checked;
			optionen.Verbindung = (CPUKommunikation.KommunikationsArten)comboBoxVerbindung.SelectedIndex;
			optionen.Port = textBoxPort.Text;
			return true;
		}
	}
}
