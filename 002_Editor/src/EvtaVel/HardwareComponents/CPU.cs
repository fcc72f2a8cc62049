/*
 * Models the main controller module as a tree node. Its constructor builds a fixed set of
 * children: four latched digital inputs, two digital outputs, the MMC and SMS log inputs, and a
 * sub-node of six system measurements, with value indexes matching the ...WertIndex constants.
 * GetModulKonfig packs the module settings into three configuration words and InitKonfig restores
 * them, using the SMS log input to carry modem type and PIN. GetPA and the static Read/Get helpers
 * work on the parameter array at the T0_PA offsets. The child order set up in the constructor is
 * used by position in Deserialisierung, the tooltip helper and the configuration methods, so
 * reordering children shifts those lookups.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Text;
using System.Drawing;
using System.Diagnostics;

using ProgrammSpace;
using EvtaVel;

namespace HardwareSpace
{
	// ---------------------------------------
	// CPU
	// ---------------------------------------
	[Serializable]
	public class CPU : Modul, ISerializable, ICPU, IModul
	{
		/// <summary>
		/// Word positions in the downloaded text array header; CPU_CCEasy.InitKonfig adds up the
		/// counts at positions 2, 3, 4 and 6 to skip past earlier text blocks.
		/// </summary>
		public enum DLTexteIndexe
		{
			Index_ApplikationskennungLow = 0,
			Index_ApplikationskennungHigh = 1,
			Index_AnzahlSystemTexte = 2,
			Index_AnzahlMMCTexte = 3,
			Index_AnzahlProjektTexte = 4,
			Index_AnzahlSMSTexte = 6,
			Index_AnzahlCCEasyTexte = 9,
		};

		/// <summary>
		/// Hides the base constant, and CPU_CCEasy hides it again with 121; GetPALength below
		/// returns the same 52 as a literal.
		/// </summary>
		new public const ushort T0_PA_ENDADRESSE = 52;

		// Hoch-Tiefstromwerte
		public const ushort MMCWertIndex = 6;
		public const ushort SMSWertIndex = 7;
		public const ushort TempWertIndex = 8;
		public const ushort IfarWertIndex = 9;
		public const ushort InearWertIndex = 10;
		public const ushort VccWertIndex = 11;
		public const ushort VbatWertIndex = 12;
		public const ushort MMCStatusWertIndex = 13;
		/// <summary>
		/// MMCStatusWertIndex (13) is the highest value index this class defines.
		/// </summary>
		protected const int LETZTER_WERTINDEX = MMCStatusWertIndex;
		/// <summary>
		/// Value 8 serves two roles: it is the position of the system sub-node among the top-level
		/// children, after nodes 0 to 7. It is also the base subtracted from a value index to get a
		/// child position inside that sub-node, e.g. 13 - 8 = 5 for the MMC status.
		/// </summary>
		private const int ERSTER_WERT_IM_SUB = TempWertIndex;


		/// <summary>
		/// Three words: packed input modes, modem driver index and modem PIN, in that order (see
		/// GetModulKonfig).
		/// </summary>
		public const int LAENGE_EINSTELLUNGEN = 3;

		// Allgemeine Konstanten und Mask
		public const ushort T0_PA_HAUPTVERSION = 4;
		public const ushort T0_PA_PICSUBVERSION = 5;
		public const ushort T0_PA_HPSUBVERSION = 15;
		public const ushort T0_PA_MMC_BITFELD = 28;
		public const ushort T0_PA_MMC_ERRORBITS = 29;
		public const ushort T0_PA_MMC_DATAFILES = 30;
		public const ushort T0_PA_MMC_CLUSTERS = 31;
		public const ushort T0_PA_MMC_SECTORS_PER_CLUSTER = 32;
		public const ushort T0_PA_MMC_AKTUELES_FILE = 33;
		public const ushort T0_PA_MMC_ZEIGER_IM_FILE = 34;
		public const ushort T0_PA_MMC_MSG_COUNTER = 35;
		public const ushort T0_PA_MMC_MSG_COUNTER_MAX = 36;
		public const ushort T0_PA_MMC_MSG_COUNTER_OVERFLOW = 37;
		/// <summary>
		/// Offset 38 is the same slot GetPA fills with the module configuration index.
		/// </summary>
		public const ushort T0_PA_KONFIGKOPIE = 38;
		public const ushort T0_PA_CPU_HARDWAREVARIANTE = 39;
		/// <summary>
		/// ReadZykluszeit reads slot 40, ReadMaxZykluszeit this slot 41 and ReadMittelZykluszeit
		/// slot 42.
		/// </summary>
		public const ushort T0_PA_MAX_CYCLE_TIME = 41;
		public const ushort T0_PA_MMCSTATUS = 43;

		// legt die Länge eines Konfigurationsarrays fest
		public const int LAENGE_KONFIGURATIONSARRAY = 2000;
		/// <summary>
		/// Group 0 is what AddToTree checks the first tree node against; CPU_CCEasy inherits this
		/// same group.
		/// </summary>
		public const ushort Gruppe = 0; // Hartwarenummer
		public const ushort Version = 0; // Versionsnummer

		public const int Anzahl_Projekttexte = 10;

		// Eigenschaften
		#region Eigenschaften

		public override ushort GetGruppe()
		{
			return Gruppe;
		}

		public override ushort GetVersion()
		{
			return Version;
		}

		/// <summary>
		/// Takes the base parameter array and sets word 1 to the virtual GetVersion() shifted left
		/// by three, so 0 here and 4096 for CPU_CCEasy's 512. It also stores the caller's
		/// configuration index in word 38.
		/// </summary>
		public override ushort[] GetPA(ushort ModulKonfigIndex)
		{
			ushort[] PA = GetPA();
			PA[1] = (ushort)(GetVersion() << 3);
			PA[38] = ModulKonfigIndex;
			return PA;
		}

		public BUS Bus
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get { return BUS.LowSpeedBUS; }
		}

		public float LeseBusZeit
		{
			get { return 5F; }
		}

		public float SchreibBusZeit
		{
			get { return 0F; }
		}

		public int ID
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get { return pID; }
		}


		#endregion

		// Konstruktion, (De)SeriaLISatraIon
		#region Konstruktion, (De)Serialisation

		// public, damit AddModul das aufrufen kann
		public CPU(int id)
			: base("G4WDCU", 7)
		{
			Text = Name = "G4WDCU";
			pID = id;

			// Add Context Menu items
			popupMenu.MenuItems.Add(Form1.res.GetString("txt40"), new EventHandler(ModulLöschenCallBack));

			// Positions are relied on elsewhere: 0-3 latched inputs (read and written as
			// Nodes[0..3] by the configuration methods), 4-5 outputs, 6 MMC, 7 SMS, 8 system
			// sub-node.
			Nodes.Add(new LatchedDigitalEingang(Form1.res.GetString("eingang") + "1", 0, this, Color.Gold, Color.LightGray));
			Nodes.Add(new LatchedDigitalEingang(Form1.res.GetString("eingang") + "2", 1, this, Color.Gold, Color.LightGray));
			Nodes.Add(new LatchedDigitalEingang(Form1.res.GetString("eingang") + "3", 2, this, Color.Gold, Color.LightGray));
			Nodes.Add(new LatchedDigitalEingang(Form1.res.GetString("eingang") + "4", 3, this, Color.Gold, Color.LightGray));
			Nodes.Add(new DigitalAusgang(Form1.res.GetString("ausgang") + "1", 4, 8, this, Color.Gold, Color.LightGray));
			Nodes.Add(new DigitalAusgang(Form1.res.GetString("ausgang") + "2", 5, 8, this, Color.Gold, Color.LightGray));
			Nodes.Add(new DLEingang(Form1.res.GetString("mmc"), MMCWertIndex, 0, this, Operand.Art.MMCLog));
			Nodes.Add(new DLEingang(Form1.res.GetString("sms"), SMSWertIndex, 0, this, Operand.Art.SMSLog));
			// Sub-node children are added in value index order 8 to 13, so a child's position
			// equals its value index minus ERSTER_WERT_IM_SUB.
			KnotenItem systemknoten = new KnotenItem(Form1.res.GetString("txt230"), 2);
			systemknoten.Nodes.Add(new AnalogEingang(Form1.res.GetString("Temperatur"), TempWertIndex, 9, new CEinheit("°C"),
				 this, new CWertebereich(-40, 100, 1400)));
			systemknoten.Nodes.Add(new AnalogEingang(Form1.res.GetString("StromFernbus"), IfarWertIndex, 9, new CEinheit("A"),
				 this, new CWertebereich(0, 2, 2000)));
			systemknoten.Nodes.Add(new AnalogEingang(Form1.res.GetString("StromLokalerBus"), InearWertIndex, 9, new CEinheit("A"),
				 this, new CWertebereich(0, 2, 2000)));
			systemknoten.Nodes.Add(new AnalogEingang(Form1.res.GetString("VersorgungsSpannung"), VccWertIndex, 9, new CEinheit("V"),
				 this, new CWertebereich(0, 30, 3000)));
			systemknoten.Nodes.Add(new AnalogEingang(Form1.res.GetString("BatterieSpannung"), VbatWertIndex, 9, new CEinheit("V"),
				 this, new CWertebereich(0, 4, 400)));
			systemknoten.Nodes.Add(new AnalogEingang(Form1.res.GetString("MMCStatus"), MMCStatusWertIndex, 9, new CEinheit(""),
				 this, new CWertebereich(0, 5, 5)));

			Nodes.Add(systemknoten);

			// Beschreibung
			description = Form1.res.GetString("txt46").Replace(@"\n", "\n");

			// Must run after systemknoten is added, because it reaches the MMC status item through
			// Nodes[8].
			SetToolTipTextForMMCZustand();
		}

		// public wg. Serialisatrion
		public CPU(SerializationInfo i, StreamingContext context)
			: base(i, context)
		{
			// This constructor does not pass through the one taking an id, so the image indexes
			// are set here to the same 7.
			ImageIndex = SelectedImageIndex = 7;
		}

		public override void Deserialisierung()
		{
			base.Deserialisierung();
			// Child 5 (13 - 8) of the system sub-node is the MMC status item; a stored range with
			// maximum 4 is replaced by the 0 to 5 range the constructor creates.
			WertItem mmcstatus = (Nodes[ERSTER_WERT_IM_SUB] as KnotenItem).Nodes[MMCStatusWertIndex - TempWertIndex] as WertItem;
			if (mmcstatus.operand.wertebereich.max == 4)
				mmcstatus.SetRange(new CWertebereich(0, 5, 5));

			SetToolTipTextForMMCZustand();
		}

		private void SetToolTipTextForMMCZustand()
		{
			(Nodes[ERSTER_WERT_IM_SUB] as KnotenItem).Nodes[MMCStatusWertIndex - ERSTER_WERT_IM_SUB].ToolTipText = Form1.res.GetString("txt374").Replace(@"\n", "\n");
		}

		/// <summary>
		/// Scans only top-level children and returns the first whose type derives from WertItem
		/// with the given operand kind, or null if none matches. IsSubclassOf excludes WertItem
		/// itself, and the final cast gives null if the match is not a DLEingang.
		/// </summary>
		private DLEingang FindeDLEingang(Operand.Art art)
		{
			foreach (HardwareItem hw in Nodes)
				if (hw.GetType().IsSubclassOf(typeof(WertItem)) && (hw as WertItem).operand.art == art)
					return hw as DLEingang;
			return null;
		}

		public ushort GetModemTreiberIndex()
		{
			DLEingang dle = FindeDLEingang(Operand.Art.SMSLog);
			if (dle != null)
				return (ushort)dle.ModemTyp;
			return 0;
		}

		public int GetModemPIN1()
		{
			// Returns -1 when there is no SMS log input. GetModulKonfig stores that as 65535, and
			// InitKonfig's short cast turns it back into -1.
			DLEingang dle = FindeDLEingang(Operand.Art.SMSLog);
			if (dle != null)
				return dle.PIN;
			return -1;
		}
		#endregion


		#region Konfigurationsverwaltung und Zugriff auf Operanden

		public override ushort[] GetModulKonfig()
		{
			ushort[] config = base.GetModulKonfig();

			// Packs the four input modes two bits each, with input 0 in the lowest bits, because
			// each step from input 3 down shifts left before adding. For example, modes 1, 0, 2, 3
			// for inputs 0 to 3 give 3, 14, 56 and finally 225.
			int temp = 0;
			for (int i = 3; i >= 0; i--)
			{
				temp <<= 2;
				temp += (int)(Nodes[i] as LatchedDigitalEingang).eingangKonfiguration;
			}

			config[0] = (ushort)(temp);

			config[1] = GetModemTreiberIndex();
			config[2] = (ushort)GetModemPIN1();

			return config;
		}

		public override bool InitKonfig(ushort[] konfig, int index, ushort[] dlTexte, int dlTextIndex)
		{
			// Reverses GetModulKonfig: the low two bits go to input 0, then the value shifts
			// right, so 225 yields 1, 0, 2, 3. Only bits 0 to 7 are used.
			int temp = konfig[index];
			for (int i = 0; i <= 3; i++)
			{
				(Nodes[i] as LatchedDigitalEingang).eingangKonfiguration = (LatchedDigitalEingang.EingangsKonfigurationen)(temp & 3);
				temp >>= 2;
			}

			// Modem words index+1 and index+2 are applied only when the SMS log input exists; the
			// method returns true in every case.
			DLEingang dle = FindeDLEingang(Operand.Art.SMSLog);
			if (dle != null)
			{
				dle.ModemTyp = (short)konfig[index + 1];
				dle.PIN = (short)konfig[index + 2];
			}

			return true;
		}

		#endregion

		#region TestIdee Hoch/Tief-Liste für Modulspezifische Werte

		public override void AddToTree(HardwareView tree)
		{
			// Only the first tree node is checked; if it is a group 0 module, an error box is
			// shown and the tree stays unchanged.
			if (tree.Nodes.Count > 0)
				if ((tree.Nodes[0] as IModul).GetGruppe() == CPU.Gruppe)
				{
					MessageBox.Show(Form1.form, Form1.res.GetString("txt139").Replace(@"\n", "\n"), Form1.res.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			base.AddToTree(tree);
		}
		#endregion

		#region Methoden

		// alle Längen in Worten angegeben:
		public ushort GetLängeBenötigteModule()
		{
			return 400;
		}

		public ushort GetNrMerker()
		{
			return 1000;
		}

		public ushort GetNrBitHaftMerker()
		{
			return 128;
		}

		public ushort GetNrFloatHaftMerker()
		{
			return 27;
		}



		public ushort GetLängeKonfigurationArray()
		{
			return LAENGE_KONFIGURATIONSARRAY;
		}

		public ushort GetLängeProgrammArray()
		{
			return 12000;
		}

		public ushort GetLängeDLTexteArray()
		{
			return 32000;
		}

		public ushort GetNrKonstanten()
		{
			return LAENGE_KONFIGURATIONSARRAY;
		}

		public ushort GetNrTexte()
		{
			return 260;
		}

		public ushort GetLängePA()
		{
			return 10000;
		}

		public override int GetModulKonfigLength()
		{
			return LAENGE_EINSTELLUNGEN;
		}

		public override int GetPALength()
		{
			return 52;
		}

		public static decimal GetCPUValue(ushort[] PA, int WertIndex)
		{
			// GC.KeepAlive keeps PA reachable until after the direct read at offset 0 returns; the
			// GFloat result then goes through its explicit decimal conversion.
			GFloat val = Abarbeitung.T0GetValueDirect(PA, 0, (ushort)WertIndex);
			GC.KeepAlive(PA);

			return (decimal)val;
		}

		public static int ReadMaxZykluszeit(ushort[] PA)
		{
			return PA[CPU.T0_PA_MAX_CYCLE_TIME];
		}

		public static int ReadZykluszeit(ushort[] PA)
		{
			return PA[40];
		}

		public static int ReadMittelZykluszeit(ushort[] PA)
		{
			return PA[42];
		}

		public override string GetKlemmenNamen(int WertIndex)
		{
			// Only the six physical terminals and the SMS input (7) have names; the MMC input and
			// the system values give null.
			switch (WertIndex)
			{
				case 0: return "DI1";
				case 1: return "DI2";
				case 2: return "DI3";
				case 3: return "DI4";
				case 4: return "13-14";
				case 5: return "23-24";

				case SMSWertIndex: return Form1.res.GetString("txt340");
			}
			return null;
		}

		public override string GetKlemmenBeschreibung(int WertIndex)
		{
			// Unlike GetKlemmenNamen, the MMC input (6) has a description, and unknown indexes
			// give an empty string rather than null.
			switch (WertIndex)
			{
				case 0:
				case 1:
				case 2:
				case 3:
					return Form1.res.GetString("txt298");
				case 4:
				case 5:
					return Form1.res.GetString("txt299");

				case MMCWertIndex: return Form1.res.GetString("txt342");
				case SMSWertIndex: return Form1.res.GetString("txt341");
			}
			return "";
		}

		#endregion

		#region ICPU Member

		/// <summary>
		/// MitAdresse is ignored; only the module name is returned.
		/// </summary>
		public override string GetText(bool MitAdresse)
		{
			return Name;
		}

		#endregion
		#region IModul Members

		/// <summary>
		/// The explicit IModul members forward to the inherited members of the same name.
		/// </summary>
		void IModul.Expand()
		{
			Expand();
		}

		string IModul.Name
		{
			get { return Name; }
		}

		int IModul.Index
		{
			get { return Index; }
		}

		TreeNodeCollection IModul.Nodes
		{
			get { return Nodes; }
		}

		void IModul.Remove()
		{
			Remove();
		}

		#endregion
	}
}
