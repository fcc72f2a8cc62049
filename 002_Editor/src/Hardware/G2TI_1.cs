using System;
using EvtaVel;
using ProgrammSpace;
using HardwareSpace;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.Serialization;

namespace HardwareSpace
{
	/// <summary>
	/// Modul-Baustein
	/// Definiert das Verhalten des Moduls 2TI
	/// </summary>
	[Serializable]
	public class G2TI1 : Modul, ISerializable, IModul
	{

		#region ************************* Konstanten vom Modul vorgegeben - ***************************

		public const ushort Gruppe = 8;			// Nummer der Moduls, die im PA eingetragen werden soll
		public const int Version = 1;			// Version des Moduls

		public const int T8_PA_KOEF = 20;			// Index des Umrechnungskoefizienten
		public const int T8_PA_MESSBEREICH = 21;		// Index des mšglichen Messbereichs
		public const int T8_PA_FLAGS = 22;			// Indes der Moduleigenschaftsflags
		public const int T8_PA_WERT = 23;			// Indes des Wertes im Prozessabbild

		#endregion


		#region ***************************** statische Interfacefunktionen ***********************
		// Konstanten/Eigenschaften

		/// <summary>
		/// /BUS
		/// gibt onb der Baustein am Low- oder HighSpeedBUS hšngt
		/// </summary>
		public BUS Bus
		{
			get
			{
				return BUS.LowSpeedBUS;
			}
		}

		/// <summary>
		/// LeseBusZeit
		/// gibt die Zeit in Tºs an, welche gebraucht wird um die Operanden des Bausteins aus dem Prozessabbild 
		/// zu nehmen und in das Betriebssystembuffer zu schreiben
		/// </summary>
		public float LeseBusZeit
		{
			get
			{
				return 1.3f;
			}
		}

		/// <summary>
		/// SchreibBusZeit
		/// gibt die Zeit in Tºs an, welche gebraucht wird um die Operanden des Bausteins aus dem Betriebssystembuffer 
		/// zu nehmen und in das Prozessabbild zu schreiben
		/// </summary>
		public float SchreibBusZeit
		{
			get
			{
				return 0;
			}
		}


		public int ID
		{
			get
			{
				return pID;
			}
		}


		/// <summary>
		/// GetGruppe
		/// gibt die Bausteinnummer zurŸck. Diese wird fŸr den PA benštigt
		/// </summary>
		/// <returns></returns>
		public override ushort GetGruppe()
		{
			return Gruppe;
		}

		/// <summary>
		/// GetVersion
		/// gibt die Version des Bausteins an
		/// </summary>
		/// <returns></returns>
		public override ushort GetVersion()
		{
			return Version;
		}


		/// <summary>
		/// GetPA
		/// gibt den Projektierungs-Assemblierer zurŸck, welcher vom Modul benštigt wird
		/// Der PA-Werte wird aus den Parametern des Operanden generiert
		/// </summary>
		public override ushort[] GetPA(ushort ModulKonfigIndex)
		{
			ushort[] PA = GetPA();

			// Version packing is the same as in the other modules: Version 1 gives 8.
			PA[1] = (ushort)(GetVersion() << 3);

			// Fixed, since this module has a single temperature range and offers no range menu.
			PA[T8_PA_KOEF] = 4708; // äquivalent 200 in STDFloat, Achtung -50°C-200°C
			// The measuring range word is always 1; GetModulKonfig writes the same value as word
			// 0.
			PA[T8_PA_MESSBEREICH] = 1;

			return PA;
		}

		/// <summary>
		/// GetModulKonfig
		/// gibt die ModulKonfig zurŸck
		/// </summary>
		/// <returns></returns>
		public override ushort[] GetModulKonfig()
		{
            ushort[] KONFIG = base.GetModulKonfig();
			// Always 1, as in PA word T8_PA_MESSBEREICH. No range selection exists, so nothing is
			// read back from a configuration.
			KONFIG[0] = 1;
			return KONFIG;
		}
		#endregion


		#region ****************************** anwenderbestimmte Interfacefunktionen *********************
		/// <summary>
		/// Konstruktor
		/// erstellt ein Objekt dieser Klasse
		/// </summary>
		public G2TI1(int id) : base("G2TI1",6, id)
		{
			//Initialisierung
			Nodes.Add(new AnalogEingang(Form1.res.GetString("Temperatur"),0, 9 ,new CEinheit("°C"), this, new CWertebereich(-50, 200,250)));
			// Follows the temperature input, whose range of -50 to 200 °C at resolution 250 gives
			// exactly one step per degree.
			Nodes.Add(new DigitalEingang(Form1.res.GetString("txt225"),1, 9, this, Color.Red, Color.LightGray));
			
			description = Form1.res.GetString("txt224").Replace("\\n","\n");
		}

		/// <summary>
		/// Konstruktor
		/// erstellt ein Objekt dieser Klasse aus serialisierten Objekten
		/// </summary>
		public G2TI1(SerializationInfo i, StreamingContext context) : base(i, context)
		{
		}

		/// <summary>
		/// GetKlemmenNamen
		/// Gibt die Namen aller EingŠnge bzw. AusgŠnge in einem Array mit Strings zurŸck
		/// </summary>
		public override string GetKlemmenNamen(int WertIndex)
		{
			// The same terminal names are returned for every WertIndex.
			return "T1,T2,T3";
		}
		/// <summary>
		/// GetKlemmenBeschreibung
		/// Gibt die Beschreibung zu den einzelnen EingŠngen bzw. AusgŠngen als String zurŸck
		/// </summary>
		public override string GetKlemmenBeschreibung(int WertIndex)
		{
			return Form1.res.GetString("txt307");
		}

		#endregion

		void IModul.Expand()
		{
			Expand();
		}
		string IModul.Name
		{
			get
			{
				return Name;
			}
		}
		int IModul.Index
		{
			get
			{
				return Index;
			}
		} 
		TreeNodeCollection IModul.Nodes
		{
			get
			{
				return Nodes;
			}
		}
		void IModul.Remove()
		{
			Remove();
		}

	}
}
