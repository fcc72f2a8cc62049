/*
 * Asks for a module's bus address from 1 to 99 and preloads the module's current ID.
 */
using System.Windows.Forms;
using HardwareSpace;

namespace EvtaVel.Dialoge
{
	/// <summary>
	/// Busadresse (ID) eines Moduls
	/// </summary>
	public class AdressDialog : ModulDialog
	{
		public NumericUpDown numericUpDown1;

		public AdressDialog(IModul modul)
			: base("Moduladresse " + modul.Name)
		{
			// Values outside 1..99 cannot be entered.
			numericUpDown1 = Zeile("Adresse (1 - 99)", new NumericUpDown { Minimum = 1, Maximum = 99, Value = modul.ID });
			Knöpfe();
		}
	}
}
