/*
 * Dialog for the transformer ratio, with two decimals and a minimum of 0.01; it relies on GFloat
 * converting to decimal for Zahl and back from the control's Value on OK.
 */
using System.Windows.Forms;
using ProgrammSpace;

namespace EvtaVel.Dialoge
{
	/// <summary>
	/// Übersetzungsverhältnis des Stromwandlers
	/// </summary>
	public class StromwandlerDialog : ModulDialog
	{
		public GFloat Koefizient;
		NumericUpDown zahl;

		public StromwandlerDialog(GFloat koefizient)
			: base("Stromwandler")
		{
			Koefizient = koefizient;
			zahl = Zahl("Übersetzungsverhältnis", koefizient, 2);
			zahl.Minimum = 0.01m;
			Knöpfe();
		}

		protected override bool Übernehmen()
		{
			Koefizient = zahl.Value;
			return true;
		}
	}
}
