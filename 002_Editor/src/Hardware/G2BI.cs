using System;
using System.Collections;
using EvtaVel;
using ProgrammSpace;
using HardwareSpace;
using System.ComponentModel;
using System.Windows.Forms;
using EvtaVel.Dialoge;
using System.Runtime.Serialization;

namespace HardwareSpace
{
	/// <summary>
	/// Modul-Baustein
	/// Definiert das Verhalten des Moduls 2BI
	/// </summary>
	[Serializable]
	public class G2BI :Modul, ISerializable, IModul
	{
		#region ******************************* Konstanten (vom Modul vorgegeben) ***********************
		public const ushort Gruppe = 14;			// Nummer der Moduls, die im PA eingetragen werden soll
		public const int Version = 1;			// Version des Moduls

		public const int T14_PA_HMGNOMINAL = 19;	// Index des Nominalstromes
		public const int T14_PA_KOEF1 = 20;			// Index des ersten Umrechnungskoefizienten
		public const int T14_PA_KOEF2 = 21;			// Index des zweiten Umrechnungskoefizienten
		public const int T14_PA_KOEF3 = 22;			// Index des dritten Umrechnungskoefizienten
		public const int T14_PA_KOEF4 = 23;			// Index des vierten Umrechnungskoefizienten
		public const int T14_PA_KOEFI = 24;			// Index des Stromkoeffizienten
		public const int T14_PA_MKONFIGINDEX = 29; // Position an welcher der Index des Wertes in der Modulkonfig steht

		#endregion


		#region ***************************** statische Interfacefunktionen ***********************
		// Konstanten/Eigenschaften
		/// <summary>
		/// /BUS
		/// gibt onb der Baustein am Low- oder HighSpeedBUS hängt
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
				return 3.696f;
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
		/// gibt die Bausteinnummer zurück. Diese wird für den PA benötigt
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
		/// gibt den Projektierungs-Assemblierer zurück, welcher vom Modul benötigt wird
		/// Der PA-Werte wird aus den Parametern des Operanden generiert
		/// </summary>
		public override ushort[] GetPA(ushort ModulKonfigIndex)
		{
			ushort[] PA = GetPA();

			// The version sits above the lowest three bits of word 1, so Version 1 gives 8 and
			// bits 0 to 2 stay zero. Whatever GetPA() put in word 1 is overwritten.
			PA[1] = (ushort)(GetVersion() << 3);

			// Bereich indexes Koefizienten, Messbereiche and ber alike, so it must be 0 to 3;
			// nothing here checks that.
			PA[T14_PA_KOEF1] = Koefizienten[Bereich];
			// Only the first conversion coefficient is used; the other three are cleared. The
			// current coefficient below switches at Bereich 2, the same point where InitKonfig and
			// MessbereichCallBck raise the current range from 6 A to 12 A.
			PA[T14_PA_KOEF2] = PA[T14_PA_KOEF3] = PA[T14_PA_KOEF4] = 0x00;

			//Korrektur des Stromkoeffizienten
			if (Bereich >= 2)
				PA[T14_PA_KOEFI] = 4614;
			else
				PA[T14_PA_KOEFI] = 4611;
			
			
			// The nominal value is fixed for all four ranges.
			PA[T14_PA_HMGNOMINAL] = 1000;
			PA[T14_PA_MKONFIGINDEX] = ModulKonfigIndex;
			return PA;
		}

		/// <summary>
		/// GetModulKonfig
		/// gibt die ModulKonfig zurück
		/// </summary>
		/// <returns></returns>
		public override ushort[] GetModulKonfig()
		{
			ushort[] KONFIG = base.GetModulKonfig();

			// InitKonfig finds Bereich again by searching Messbereiche for this word, so the
			// entries must stay distinct. With Bereich 2 the word is 536.
			KONFIG[0] = Messbereiche[Bereich];
			
			//Stromskalierung
			uint temp = (StromWandlerKoefizient.ToStdFloat());
			
            // The StdFloat form of the transformer coefficient goes into low word 1 and high word
            // 2. InitKonfig reads them back from index + 1 and index + 2.
            KONFIG[1] = Helpers.Low(temp);
            KONFIG[2] = Helpers.High(temp);
			return KONFIG;
		}

		/// <summary>
		/// InitKonfig
		/// initialisiert den Modulkonfigwert aus der CPU ein
		/// </summary>
		/// <param name="konfig"></param>
		/// <param name="index"></param>
		public override bool InitKonfig(ushort[] konfig, int index, ushort[] dlTexte, int dlTextIndex)
		{
			// Recovers the range by exact match on the first configuration word; a match also
			// reads index + 1 and index + 2. If no entry matches, nothing changes and false is
			// returned.
			for (int i = 0; i < Messbereiche.Length; i++)
			{
				if (Messbereiche[i] == konfig[index])
				{
					Bereich = i;
					// The power range is symmetric and keeps the input's present resolution:
					// Bereich 1 gives -1200 to 1200 W.
					GFloat wert = (GFloat)int.Parse(ber[i]);
					CWertebereich w;
					w = new CWertebereich((GFloat)0 - wert, wert, (Nodes[0] as AnalogEingang).operand.wertebereich.auflösung);
					(Nodes[0] as AnalogEingang).operand.OriginalWertebereich = w;
					(Nodes[0] as AnalogEingang).SetRange(w);

					//Messbereich des C-Eingangs initialisieren
					GFloat IMax = 6;
					// This uses the same threshold as the current coefficient in GetPA: Bereich 0
					// and 1 cap the current at 6 A, and 2 and 3 cap it at 12 A.
					if (Bereich >= 2)
						IMax = 12;
					CWertebereich iBereich = new CWertebereich((GFloat)0, IMax, (Nodes[1] as AnalogEingang).operand.wertebereich.auflösung);
					(Nodes[1] as AnalogEingang).operand.OriginalWertebereich = iBereich;
					(Nodes[1] as AnalogEingang).operand.SetWertebereich(iBereich,true);
					(Nodes[1] as AnalogEingang).SetRange(iBereich);
					//Skalierung
					uint Koef = Helpers.ToUInt32(konfig[index + 2], konfig[index + 1]);
					// A zero coefficient means no scaling was stored. The inputs keep the unscaled
					// ranges just set, and StromWandlerKoefizient keeps its previous value.
					if (Koef != 0)
					{
						StromWandlerKoefizient = (GFloat)Koef;
						BereichSkalieren(this.StromWandlerKoefizient);
					}


					return true;
				}
			}
			return false;

		}

		/// <summary>
		/// Derives the displayed ranges of both inputs from their unscaled OriginalWertebereich,
		/// multiplied by the transformer coefficient with zero offset. It always starts from the
		/// originals, so calling it again with the same coefficient does not scale twice. Icon 9
		/// marks a coefficient of exactly 1 and icon 5 any other value.
		/// </summary>
		private void BereichSkalieren(GFloat StromWandlerKoefizient)
		{
			//Strombereich skalieren
			CWertebereich wb = (Nodes[1] as WertItem).operand.OriginalWertebereich;
			// A copy is scaled so that OriginalWertebereich stays unscaled for the next call and
			// for the tooltips.
			CWertebereich wbS = new CWertebereich(wb.min, wb.max, wb.auflösung);
			wbS.Skalliere(StromWandlerKoefizient.ToStdFloat(), 0); // Negative Werte nur wenn es BIPOLAR WÄREE
			(Nodes[1] as AnalogEingang).SetRange(wbS);
			(Nodes[1] as AnalogEingang).operand.OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));

			//Wirkleistungsbereich skalieren
			wb = (Nodes[0] as WertItem).operand.OriginalWertebereich;
			wbS = new CWertebereich(wb.min, wb.max, wb.auflösung);
			wbS.Skalliere(StromWandlerKoefizient.ToStdFloat(), 0); // Negative Werte nur wenn es BIPOLAR WÄREE
			(Nodes[0] as AnalogEingang).SetRange(wbS);
			(Nodes[0] as AnalogEingang).operand.OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
			
			//Diese Operation muss erst durchgeführt werden, damit die Operanden neu gesetzt sind!
			//Ansonsten stimmt die Projektierung nicht
			this.OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
			
			(Nodes[0] as AnalogEingang).SelectedImageIndex = (Nodes[0] as AnalogEingang).ImageIndex = (Nodes[1] as AnalogEingang).SelectedImageIndex = (Nodes[1] as AnalogEingang).ImageIndex = (StromWandlerKoefizient==(GFloat)1)? 9 : 5;

			SetToolTipTexteDerEingänge();
		}

		#endregion


		#region ****************************** anwenderbestimmte Interfacefunktionen *********************
		/// <summary>
		/// A value of 1 counts as no current transformer: no tooltips, icon 9 and no extra report
		/// text. Deserialisierung forces values outside (0, 1000] back to 1.
		/// </summary>
		private GFloat StromWandlerKoefizient = 1;

		/// <summary>
		/// Default 2 means 2400 W and 12 A, which matches the ranges built in the constructor.
		/// </summary>
		public int Bereich = 2;
		/// <summary>
		/// These three arrays are parallel and ordered by range. ber holds the power limit in W as
		/// text and is parsed with int.Parse.
		/// </summary>
		private string[] ber = new string[4] {"600","1200","2400","4800"};
		/// <summary>
		/// These sum to 316, 376, 536 and 560.
		/// </summary>
		private ushort[] Messbereiche = new ushort[4]{(256+ 32+ 16+ 8+ 4),(256+ 64+ 32+ 16+ 8),(512+ 8+ 16),(512+ 32+ 16)};
		private ushort[] Koefizienten = new ushort[4]{4358, 4364, 4376, 4400};

		/// <summary>
		/// Konstruktor
		/// erstellt ein Objekt der Klasse
		/// </summary> 
		public G2BI(int id) : base("G2BI1",6, id)
		{
			//Initialisierung
			int wert = Int32.Parse(ber[Bereich]);
			// Resolution is 2000 for ±2400 W and 200 for 0 to 12 A; the 12 A limit matches the
			// default Bereich 2.
			Nodes.Add(new AnalogEingang(Form1.res.GetString("txtP"),0, 9 , new CEinheit("W"), this, new CWertebereich(0-(GFloat)wert, (GFloat)wert,2000)));
			Nodes.Add(new AnalogEingang(Form1.res.GetString("txtI"),1, 9 , new CEinheit("A"), this, new CWertebereich((GFloat)0, (GFloat)12,200)));

			description = Form1.res.GetString("txt223").Replace("\\n","\n");

			//Popupmenueintrag "Messbereich einstellen ..."
			popupMenu.MenuItems.Add(Form1.res.GetString("txt50"),new System.EventHandler(this.MessbereichCallBck));

			//Popupmenueintrag "Stromwandlerverhältnis einstellen ..."
			popupMenu.MenuItems.Add(Form1.res.GetString("txt294"),new System.EventHandler(this.StromwandlerKoefCallBck));

		}

		/// <summary>
		/// Konstruktor
		/// erstellt ein Objekt dieser Klasse aus serialisierten Objekten
		/// </summary>
		/// <param name="i"></param>
		/// <param name="context"></param>
		public G2BI(SerializationInfo i, StreamingContext context) : base(i, context)
		{
			//Popupmenueintrag "Messbereich einstellen ..."
			popupMenu.MenuItems.Add(Form1.res.GetString("txt50"),new System.EventHandler(this.MessbereichCallBck));

			//Popupmenueintrag "Stromwandlerverhältnis einstellen ..."
			popupMenu.MenuItems.Add(Form1.res.GetString("txt294"),new System.EventHandler(this.StromwandlerKoefCallBck));

			// The keys "MBer" and "IWandler" must match GetObjectData. The stored Bereich is not
			// range-checked here.
			Bereich = i.GetUInt16("MBer");
			StromWandlerKoefizient = (GFloat)i.GetValue("IWandler", typeof(GFloat));
		}
		
		/// <summary>
		/// Deserialisierung
		/// Initialisiert das Items nach dem Laden aus einer Datei
		/// wird bei Remove() wieder rückgängig gemacht
		/// </summary>
		public override void Deserialisierung()
		{
			base.Deserialisierung();
			// Non-positive or oversized coefficients from a file fall back to 1 before the ranges
			// are rebuilt.
			if ((StromWandlerKoefizient <= 0) || (StromWandlerKoefizient > 1000))
				StromWandlerKoefizient = 1;
			
			// Stromwandlerkoeff. nach neuem Laden des Projekts neu setzen
			BereichSkalieren(this.StromWandlerKoefizient);
			SetToolTipTexteDerEingänge();
		}

		/// <summary>
		/// GetObjectData
		/// ISerializable
		/// Serialisiert das Objekt in einen SerializationInfo-Container
		/// </summary>
		public override void GetObjectData(SerializationInfo si, StreamingContext c)
		{	
			base.GetObjectData(si, c);
			si.AddValue("MBer",Bereich);
			si.AddValue("IWandler", (object)this.StromWandlerKoefizient);
		}

		/// <summary>
		/// MessbereichCallBck
		/// wird beim Mausklick auf den Popup-Menueintrag "Messbereich einstellen ..." aufgerufen
		/// öffnet einen MessbereichDialog
		/// </summary>
		public void MessbereichCallBck(object sender, System.EventArgs e)
		{
			Operand op = (Nodes[0] as AnalogEingang).operand;

			MessbereichDialog MD = new MessbereichDialog(Form1.res.GetString("txt350"), op as HardwareOperand, ber, Bereich, "W");
			MD.ShowDialog();

			if (MD.DialogResult == DialogResult.OK)
			{
				// Raised before Bereich or any range is changed.
				this.OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
				Bereich = MD.messbereichWahlControl1.SelectedIndex;
				GFloat wert = (GFloat)int.Parse(ber[Bereich]);
				CWertebereich w = new CWertebereich(0 - wert, wert, (Nodes[0] as AnalogEingang).operand.wertebereich.auflösung);
				op.OriginalWertebereich = w;
				op.wertebereich.max = wert;
				// The step is the width per resolution unit: with min -1200, max 1200 and
				// resolution 2000 it is 1.2.
				op.wertebereich.step = ((decimal)op.wertebereich.max - (decimal)op.wertebereich.min) / (decimal)op.wertebereich.auflösung;
				(Nodes[0] as AnalogEingang).SetRange(op.wertebereich);

				//Messbereich der Stromeingänge aktualisieren
				GFloat IMax = 6;
				if (MD.messbereichWahlControl1.SelectedIndex >= 2)
					IMax = 12;
				// The new current range replaces the original, and BereichSkalieren then applies
				// the existing coefficient to it again.
				CWertebereich iBereich = new CWertebereich((GFloat)0, IMax, (Nodes[1] as AnalogEingang).operand.wertebereich.auflösung);
				(Nodes[1] as AnalogEingang).operand.OriginalWertebereich = iBereich;
				(Nodes[1] as AnalogEingang).operand.SetWertebereich(iBereich,true);
				(Nodes[1] as AnalogEingang).SetRange(iBereich);
				
				//Strombereiche skalieren
				BereichSkalieren(this.StromWandlerKoefizient);
			}

		}

		/// <summary>
		/// StromwandlerKoefCallBck
		/// wird beim Mausklick auf den Popup-Menueintrag "Stromwandlerverhältnis einstellen ..." aufgerufen
		/// öffnet einen StromwandlerDialog
		/// </summary>
		public void StromwandlerKoefCallBck(object sender, System.EventArgs e)
		{
			StromwandlerDialog SD = new StromwandlerDialog(this.StromWandlerKoefizient);
			SD.ShowDialog();

			if (SD.DialogResult == DialogResult.OK)
			{
				this.OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
				// Stored before scaling so that the tooltips and the report see the new
				// coefficient.
				this.StromWandlerKoefizient = SD.Koefizient;
				
				//Strombereiche skalieren
				BereichSkalieren(SD.Koefizient);

				SetToolTipTexteDerEingänge();
			}
		}

		
		/// <summary>
		/// GetKlemmenNamen
		/// Gibt die Namen aller Eingänge bzw. Ausgänge in einem Array mit Strings zurück
		/// </summary>
		public override string GetKlemmenNamen(int WertIndex)
		{
			// The same terminal list is returned for every WertIndex.
			return "L1, L2, L3, i, k";
		}
		/// <summary>
		/// GetKlemmenBeschreibung
		/// Gibt die Beschreibung zu den einzelnen Eingängen bzw. Ausgängen als String zurück
		/// </summary>
		public override string GetKlemmenBeschreibung(int WertIndex)
		{
			return Form1.res.GetString("txt306");
		}

		/// <summary>
		/// GetForcenWertebereich
		/// Berechnet zu einem Wertebereich den entsprechenden ForcdatenWertebereich
		/// </summary>
		/// <param name="wertebereich"></param>
		/// <returns></returns>
		public override CWertebereich GetForcenWertebereich(Operand operand)
		{
            // The force range is the operand's current range widened by the factor 1.1.
            CWertebereich zw = operand.wertebereich * 1.1;
            return zw;
		}
		public override CWertebereich GetForcenWertebereich(Operand operand, CWertebereich wertebereich)
		{
			CWertebereich zw = wertebereich * 1.1;
			return zw;
		}

		/// <summary>
		/// SetToolTipTexteDerEingänge
		/// gibt die ToolTipTexte für die MessbereichedDresEingänge aus
		/// </summary>
		protected void SetToolTipTexteDerEingänge()
		{
			// There are exactly two inputs: node 0 for power and node 1 for current. A tooltip
			// shows the unscaled maximum with its unit only while a coefficient other than 1 is
			// set.
			for (int i=0;i<2;i++)
			{
				if (StromWandlerKoefizient != (GFloat)1)
				{
					this.Nodes[i].ToolTipText = Form1.res.GetString("txtMessbereich") +
						":" +	((AnalogEingang)Nodes[i]).operand.OriginalWertebereich.max.ToString()+
						((AnalogEingang)Nodes[i]).defaultEinheit.ToString();
				}
				else
				{
					this.Nodes[i].ToolTipText = "";
				}
			}
		}

		/// <summary>
		/// GetHardwarekonfigurationStrings()
		/// Gibt die geänderten Werte der aktuellen Konfiguration
		/// für den Hardwarekonfigurationsreport zurück.
		/// -> ArrayList von string[3]
		/// </summary>
		/// <returns>ArrayList</returns>
		public override ArrayList GetHardwarekonfigurationStrings()
		{
			ArrayList al = new ArrayList();
			string s;
			string strWandler = "";
			// Every node must be an AnalogEingang, or the foreach cast fails outside the try. Both
			// nodes built by the constructor are.
			foreach (AnalogEingang ae in Nodes)
			{
				try
				{
					// Only operands used in the project are listed. Any exception skips that node
					// without a row.
					if ((ae.operand.projekt != null) && (ae.operand.projekt.IsUsed(ae.operand)))
					{
						s = Form1.res.GetString("txtMessbereich")+ ": " + ae.operand.OriginalWertebereich.max.ToString() + ae.defaultEinheit.ToString();
						if (StromWandlerKoefizient != (GFloat)1)
						{
							// strWandler stays empty unless a coefficient other than 1 is set.
							strWandler = String.Format(Form1.res.GetString("txt379"),ae.operand.wertebereich.ToString()+ae.operand.Wert.Einheit.ToString());
						}

						// Each row is a string[3] holding the operand name, the unscaled range and
						// the scaled range text.
						al.Add(new string[3] {ae.operand.Name, s, strWandler});
					}
					
				}
				catch{}
			}
			// Header rows are added only when something is listed. After both inserts, the blank
			// separator comes first and the module row second.
			if (al.Count > 0)
			{
				al.Insert(0,GetHardwarekonfigurationString());
				al.Insert(0,new string[] {"","",""});
			}
			return al;
		}

		protected override string[] GetHardwarekonfigurationString()
		{
			string[] s = base.GetHardwarekonfigurationString ();
			// The module row's second column then names the coefficient instead of the base text.
			if (StromWandlerKoefizient != (GFloat)1)
			{
				s[1] = Form1.res.GetString("txt381")+StromWandlerKoefizient.ToString();
			}
			return s;
		}

		#endregion

		/// <summary>
		/// These IModul members forward to the inherited Modul members.
		/// </summary>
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
