/*
 * Dialog for the CPU's SMS modem: the driver is chosen by index into Treiber, and the SIM PIN is a
 * number from -1 to 9999. Both are copied to the public fields on OK.
 */
using System.Windows.Forms;

namespace EvtaVel.Dialoge
{
	/// <summary>
	/// SMS-Modem der CPU: Treiber und PIN der SIM-Karte
	/// </summary>
	public class ModemDialog : ModulDialog
	{
		public static string[] Treiber = { "GSM-Modem (Treiber 0)", "GSM-Modem (Treiber 1)" };
		public int PIN;
		public int ModemIndex;
		ComboBox modem;
		NumericUpDown pin;

		public ModemDialog(short pin, short modemTyp)
			: base("SMS-Modem")
		{
			modem = Auswahl("Modemtreiber", Treiber, modemTyp);
			this.pin = Zahl("PIN (-1 = keine)", pin, 0);
			this.pin.Minimum = -1;
			this.pin.Maximum = 9999;
			Knöpfe();
		}

		protected override bool Übernehmen()
		{
			ModemIndex = modem.SelectedIndex;
			PIN = (int)pin.Value;
			return true;
		}
	}
}
