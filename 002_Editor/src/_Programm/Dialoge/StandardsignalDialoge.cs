/*
 * Two scaling dialogs for standard signal modules. The input dialog converts both ways between the
 * stored range, which starts at the zero point, and the value shown at the live-zero start of the
 * signal. The output dialog edits the range directly and takes its resolution from the chosen
 * output range. Both reject a maximum that is not above the minimum, and the input dialog also
 * requires a valid SI unit.
 */
using System.Windows.Forms;
using HardwareSpace;
using ProgrammSpace;

namespace EvtaVel.Dialoge
{
	/// <summary>
	/// Skalierung eines Standardsignal-Eingangs (0/4 - 20 mA, 0/2 - 10 V): Werte bei Signalanfang und -ende.
	/// Bei 4 - 20 mA bzw. 2 - 10 V liegt der Signalanfang bei einem Fünftel des Bereichs, der Wertebereich gilt ab 0.
	/// </summary>
	public class SkalierungsDialogStandardsignaleIn : ModulDialog
	{
		public int EingangsbereichIndex;
		public CEinheit einheit;
		public CWertebereich wertebereich;
		CWertebereich originalWertebereich;
		ComboBox bereich;
		NumericUpDown min, max;
		TextBox textEinheit;

		public SkalierungsDialogStandardsignaleIn(CWertebereich originalWertebereich, CWertebereich wertebereich, CEinheit defaultEinheit, CEinheit einheit, StandardSignalArt art, int eingangsbereichIndex)
			: base("Skalierung")
		{
			this.originalWertebereich = originalWertebereich;
			// Example: a stored range of 0 to 100 with 4 - 20 mA shows 0 + 100 / 5 = 20 as the
			// value at signal start.
			decimal unten = wertebereich.min, oben = wertebereich.max;
			if (eingangsbereichIndex == 1)
				unten += (oben - unten) / 5;
			bereich = Auswahl("Eingangssignal", Signale(art), eingangsbereichIndex);
			min = Zahl("Wert bei Signalanfang", unten, 4);
			max = Zahl("Wert bei Signalende", oben, 4);
			textEinheit = Zeile("Einheit", new TextBox { Text = einheit.ToString() });
			Knöpfe();
		}

		protected override bool Übernehmen()
		{
			if (max.Value <= min.Value)
				return Fehler(Form1.res.GetString("txt325"));
			if (!CEinheit.IsSI(textEinheit.Text))
				return Fehler(Form1.res.GetString("txt290"));
			EingangsbereichIndex = bereich.SelectedIndex;
			decimal unten = min.Value;
			if (EingangsbereichIndex == 1)
				unten -= (max.Value - unten) / 4;
			// Only the resolution is taken from the original range.
			wertebereich = new CWertebereich(unten, max.Value, originalWertebereich.auflösung);
			einheit = new CEinheit(textEinheit.Text);
			return true;
		}
	}

	/// <summary>
	/// Skalierung eines Standardsignal-Ausgangs: der Wertebereich des Programms, der auf das Ausgangssignal abgebildet wird
	/// </summary>
	public class SkalierungsDialogStandardsignaleOut : ModulDialog
	{
		public int AusgangsbereichIndex;
		public CWertebereich eingangsbereich;
		StandardSignalArt art;
		ComboBox bereich;
		NumericUpDown min, max;

		public SkalierungsDialogStandardsignaleOut(StandardSignalArt art, CWertebereich eingangsWertebereich, int ausgangsbereichIndex)
			: base("Skalierung")
		{
			this.art = art;
			bereich = Auswahl("Ausgangssignal", Signale(art), ausgangsbereichIndex);
			min = Zahl("Wert bei Signalanfang", eingangsWertebereich.min, 4);
			max = Zahl("Wert bei Signalende", eingangsWertebereich.max, 4);
			Knöpfe();
		}

		protected override bool Übernehmen()
		{
			if (max.Value <= min.Value)
				return Fehler(Form1.res.GetString("txt325"));
			AusgangsbereichIndex = bereich.SelectedIndex;
			eingangsbereich = new CWertebereich(min.Value, max.Value, SensorAnalogAusgang.GetAusgangsBereich(AusgangsbereichIndex, art).auflösung);
			return true;
		}
	}
}
