/*
 * Dialog for the latch behaviour of a digital input: the enum value serves directly as the combo
 * box index when opening and is cast back from the index on OK, so the entry order has to match
 * the enum's values.
 */
using System.Windows.Forms;
using HardwareSpace;

namespace EvtaVel.Dialoge
{
	/// <summary>
	/// Latch-Verhalten eines digitalen Eingangs
	/// </summary>
	public class G2DIEingangKonfig : ModulDialog
	{
		public LatchedDigitalEingang.EingangsKonfigurationen Konf;
		ComboBox auswahl;

		public G2DIEingangKonfig(LatchedDigitalEingang.EingangsKonfigurationen konf)
			: base("Eingangskonfiguration")
		{
			Konf = konf;
			auswahl = Auswahl("Latch", new object[] { "normal", "High Latched", "Low Latched" }, (int)konf);
			Knöpfe();
		}

		protected override bool Übernehmen()
		{
			Konf = (LatchedDigitalEingang.EingangsKonfigurationen)auswahl.SelectedIndex;
			return true;
		}
	}
}
