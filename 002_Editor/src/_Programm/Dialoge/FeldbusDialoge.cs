/*
 * Two small dialogs built on ModulDialog for a fieldbus channel: one picks the data type and an
 * address for a channel, and the other picks the bus type of the G2FBC coupler. In the first one,
 * the address list is rebuilt from the free addresses each time the type changes, and the
 * channel's current address always comes first. Results reach the public fields only when OK is
 * accepted.
 */
using System.Windows.Forms;
using HardwareSpace;

namespace EvtaVel.Dialoge
{
	/// <summary>
	/// Feldbusadresse und Datentyp eines Feldbuskanals
	/// </summary>
	public class FeldbusItemEigenschaften : ModulDialog
	{
		/// <summary>
		/// Stays -1 until OK is accepted, and then holds the chosen address.
		/// </summary>
		public int feldbusAdresse = -1;
		public bool IsInt16;
		ushort[] freieAdressen;
		ushort aktuelleAdresse;
		ComboBox typ, adresse;

		public FeldbusItemEigenschaften(string name, FeldbusItem.VariablenTypen typ, ushort[] listSource, ushort feldbusAdresse)
			: base(name)
		{
			freieAdressen = listSource;
			aktuelleAdresse = feldbusAdresse;
			this.typ = Auswahl("Datentyp", new object[] { "int16", "float" }, typ == FeldbusItem.VariablenTypen.T20_TYP_INT16 ? 0 : 1);
			adresse = Auswahl("Feldbusadresse", new object[0], -1);
			// Attached only after both combo boxes exist, because Auswahl sets the type index
			// before any handler is registered; the list is therefore filled once by hand right
			// after.
			this.typ.SelectedIndexChanged += delegate { AdressenFüllen(); };
			AdressenFüllen();
			Knöpfe();
		}

		/// <summary>
		/// die eigene Adresse und die freien, die zum Datentyp passen (float belegt zwei Adressen)
		/// </summary>
		void AdressenFüllen()
		{
			adresse.Items.Clear();
			// The own address is always entry 0 and is preselected, so it stays choosable even
			// though it is not among the free ones.
			adresse.Items.Add(aktuelleAdresse);
			foreach (ushort a in FeldbusItem.FreieAdressenFiltern(freieAdressen, typ.SelectedIndex == 0 ? FeldbusItem.VariablenTypen.T20_TYP_INT16 : FeldbusItem.VariablenTypen.T20_TYP_FLOAT_LITTLEENDIAN))
				adresse.Items.Add(a);
			adresse.SelectedIndex = 0;
		}

		protected override bool Übernehmen()
		{
			feldbusAdresse = (ushort)adresse.SelectedItem;
			IsInt16 = typ.SelectedIndex == 0;
			return true;
		}
	}

	/// <summary>
	/// Auswahl des Feldbusses des Feldbuskopplers G2FBC
	/// </summary>
	public class FeldbusTypWahlDialog : ModulDialog
	{
		public G2FBC.FeldbusTyp feldbusTyp;
		ComboBox typ;

		public FeldbusTypWahlDialog()
			: base("Feldbus")
		{
			typ = Auswahl("Feldbustyp", new object[] { G2FBC.FeldbusTyp.CANOpen, G2FBC.FeldbusTyp.DeviceNet, G2FBC.FeldbusTyp.ProfibusDP_V1,
				G2FBC.FeldbusTyp.ModbusRTU, G2FBC.FeldbusTyp.ModbusTCP, G2FBC.FeldbusTyp.EtherNetIP }, 0);
			Knöpfe();
		}

		protected override bool Übernehmen()
		{
			feldbusTyp = (G2FBC.FeldbusTyp)typ.SelectedItem;
			return true;
		}
	}
}
