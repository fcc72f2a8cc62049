using System;
using EvtaVel;
using ProgrammSpace;
using HardwareSpace;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.Serialization;

namespace HardwareSpace
{
	/// <summary>
	/// Modul-Baustein
	/// Definiert das Verhalten des Moduls 2II
	/// </summary>
	[Serializable]
	public class G2II : Modul, ISerializable, IModul
	{
		#region ******************************* Konstanten (vom Modul vorgegeben) ***********************
		public const ushort Gruppe = 12;			// Nummer der Moduls, die im PA eingetragen werden soll
		public const int Version = 1;			// Version des Moduls

		public const int T12_PA_HMGNOMINAL = 19;	// Index des Nominalstromes
		public const int T12_PA_KOEF1 = 20;			// Index des ersten Umrechnungskoefizienten
		public const int T12_PA_KOEF2 = 21;		// Index des zweiten Umrechnungskoefizienten
		public const int T12_PA_KOEF3 = 22;		// Index des dritten Umrechnungskoefizienten
		public const int T12_PA_MKONFIGINDEX = 27; // Position an welcher der Index des Wertes in der Modulkonfig steht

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
				return 2.675f;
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

			// Version packing is as in G2BI: Version 1 gives 8.
			PA[1] = (ushort)(GetVersion() << 3);

			// The nominal value is fixed at 200 for every range; InitMessbereichVonPA reads it
			// back from this position.
			PA[T12_PA_HMGNOMINAL] = 200;
			// Bereich must be 0 to 4. InitMessbereichVonPA matches the CPU's coefficients against
			// this table.
			PA[T12_PA_KOEF1] = Koefizienten[Bereich];
			PA[T12_PA_MKONFIGINDEX] = ModulKonfigIndex;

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
			// InitKonfig recovers Bereich by searching Messbereiche for this word, so the entries
			// must stay distinct.
			KONFIG[0] = Messbereiche[Bereich];

			// Words 1 and 2 carry the input's scaling coefficient and words 3 and 4 its offset,
			// low word first. InitKonfig reassembles them with the high word as the first
			// argument.
			uint TempI = ((Nodes[0] as SkalierbarerAnalogEingang).GetSkalierungKoefizient());
			KONFIG[1] = Helpers.Low(TempI);
			KONFIG[2] = Helpers.High(TempI);

			TempI = ((Nodes[0] as SkalierbarerAnalogEingang).GetSkalierungOffset());
			KONFIG[3] = Helpers.Low(TempI);
			KONFIG[4] = Helpers.High(TempI);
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
			for (int i = 0; i < Messbereiche.Length; i++)
			{
				if (Messbereiche[i] == konfig[index])
				{
					Bereich = i;
					// ber is in mA, so dividing by 1000 gives the original range in A; for
					// example, "20" becomes 0 to 0.02 A.
					CWertebereich wb = new CWertebereich((GFloat)0, (GFloat)int.Parse(ber[i])/(GFloat)1000, (Nodes[0] as SkalierbarerAnalogEingang).operand.wertebereich.auflösung);
					(Nodes[0] as SkalierbarerAnalogEingang).operand.OriginalWertebereich = wb;

					//Skalierung
					uint Koef = Helpers.ToUInt32(konfig[index + 2], konfig[index + 1]);
					// A nonzero coefficient marks a scaled input, and only then is the offset
					// read.
					if (Koef != 0)
					{
						uint offs = Helpers.ToUInt32(konfig[index + 4], konfig[index + 3]);
						// The raw range runs from 0 to the resolution, cast to short, so the
						// resolution must not exceed 32767.
						CWertebereich wbS = new CWertebereich((GFloat)0, (short)wb.auflösung, wb.auflösung); // Negative Werte nur wenn es BIPOLAR WÄREE
						wbS.Skalliere(Koef, offs);
						(Nodes[0] as SkalierbarerAnalogEingang).SetRange(wbS);
					}
					else
						(Nodes[0] as SkalierbarerAnalogEingang).SetRange(wb);

					(Nodes[0] as SkalierbarerAnalogEingang).IsSkaliert = (Koef != 0);


					return true;
				}
			}
			return false;
		}
		#endregion

		#region ****************************** anwenderbestimmte Interfacefunktionen *********************
		/// <summary>
		/// These arrays are parallel, ordered by range, with five entries each, so Bereich is 0 to
		/// 4. ber values are mA as text, and the default Bereich 2 is 1000 mA.
		/// </summary>
		private string[] ber = new string[5]{"20","100","1000","5000","10000"};
		private ushort[] Messbereiche = new ushort[5]{4884, 4964, 4708, 4402, 4452};
		private ushort[] Koefizienten = new ushort[5]{5732, 5426, 5170, 5370, 4914};

		public int Bereich = 2;

		/// <summary>
		/// Konstruktor
		/// erstellt ein Objekt der Klasse
		/// </summary> 
		public G2II(int id) : base("G2II1", 6, id)
		{
			//Initialisierung
                int tmpkoeff = int.Parse(ber[Bereich]) /1000;
			// Integer division applies: with the default "1000" the range is 0 to 1 A, with
			// resolution 1000 / 5 = 200.
			Nodes.Add(new SkalierbarerAnalogEingang(Form1.res.GetString("txtI"), 0, 9, new CEinheit("A"), this, new CWertebereich((GFloat)0, (GFloat)tmpkoeff, 1000 /5)));

			//Popupmenueintrag "Messbereich einstellen ..."
			popupMenu.MenuItems.Add(Form1.res.GetString("txt50"),new System.EventHandler(this.MessbereichCallBck));

			description = Form1.res.GetString("txt52").Replace("\\n","\n");

		}

		/// <summary>
		/// Konstruktor
		/// erstellt ein Objekt dieser Klasse aus serialisierten Objekten
		/// </summary>
		/// <param name="i"></param>
		/// <param name="context"></param>
		public G2II(SerializationInfo i, StreamingContext context) : base(i, context)
		{
			//Popupmenueintrag "Messbereich einstellen ..."
			popupMenu.MenuItems.Add(Form1.res.GetString("txt50"),new System.EventHandler(this.MessbereichCallBck));

			// Only Bereich is kept at module level; the key must match GetObjectData.
			Bereich = i.GetUInt16("MBer");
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
		}

		/// <summary>
		/// MessbereichCallBck
		/// wird beim Mausklick auf den Popup-Menueintrag "Messbereich einstellen ..." aufgerufen
		/// öffnet einen MessbereichDialog
		/// </summary>
		public void MessbereichCallBck(object sender, System.EventArgs e)
		{
			Operand op = (Nodes[0] as SkalierbarerAnalogEingang).operand;

			EvtaVel.Dialoge.MessbereichDialog MD = new EvtaVel.Dialoge.MessbereichDialog(Form1.res.GetString("txt350"), op as HardwareOperand, ber, Bereich, "mA");
			MD.ShowDialog();

			if (MD.DialogResult == DialogResult.OK)
			{
				// Raised before Bereich changes.
				OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Changed));

				Bereich = MD.messbereichWahlControl1.SelectedIndex;
                // The new limit comes from the selected text and Bereich from its index; both
                // refer to ber, which the dialog received.
                CWertebereich tempOriginal = new CWertebereich((GFloat)0, (GFloat)(decimal.Parse(MD.messbereichWahlControl1.SelectedItem.ToString()) / 1000), op.wertebereich.auflösung);
                // A range the user has set differs from the original. In that case it is kept, and
                // only a warning showing its values appears.
                if (op.wertebereich == op.OriginalWertebereich)
				{
                    op.SetWertebereich(tempOriginal,true);
					(Nodes[0] as SkalierbarerAnalogEingang).SetRange(op.wertebereich);
				}
				else
				{
                    string message = String.Format((Form1.res.GetString("txt291").Replace("\\n","\n")), op.wertebereich.ToString()+op.Wert.Einheit.Einheit) + "         ";
					MessageBox.Show(Form1.form, message, Form1.res.GetString("Warning"));
				}

				// The original range is updated in either case.
				op.OriginalWertebereich = tempOriginal;
				OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));

				(Nodes[0] as SkalierbarerAnalogEingang).SetToolTipText();


			}
		}



		/// <summary>
		/// GetKlemmenNamen
		/// Gibt die Namen aller Eingänge bzw. Ausgänge in einem Array mit Strings zurück
		/// </summary>
		public override string GetKlemmenNamen(int WertIndex)
		{
			return "I1, I2, I3  - K   *1";
		}
		/// <summary>
		/// GetKlemmenBeschreibung
		/// Gibt die Beschreibung zu den einzelnen Eingängen bzw. Ausgängen als String zurück
		/// </summary>
		public override string GetKlemmenBeschreibung(int WertIndex)
		{
			// The range text comes straight from ber, in mA.
			return ber[Bereich] + Form1.res.GetString("txt305");
		}

		/// <summary>
		/// GetForcenWertebereich
		/// Berechnet zu einem Wertebereich den entsprechenden ForcdatenWertebereich
		/// </summary>
		/// <param name="wertebereich"></param>
		/// <returns></returns>
		public override CWertebereich GetForcenWertebereich(Operand operand)
		{
			// The force range extends 10 % past the resolution, with the fraction truncated. For
			// example, 200 steps become 220, so 0 to 1 A with step 0.005 widens to 0 to 1.1 A.
			uint ForceDataMax = (uint)(operand.wertebereich.auflösung * 1.1);

			CWertebereich zw = new CWertebereich(operand.wertebereich.min, operand.wertebereich.min + (GFloat)(operand.wertebereich.step * ForceDataMax), ForceDataMax);
			return zw;

		}
		public override CWertebereich GetForcenWertebereich(Operand operand, CWertebereich wertebereich)
		{
			uint ForceDataMax = (uint)(wertebereich.auflösung * 1.1);

			CWertebereich zw = new CWertebereich(wertebereich.min, wertebereich.min + (GFloat)(wertebereich.step * ForceDataMax), ForceDataMax);
			return zw;
		}

		/// <summary>
		/// InitMessbereichVonPA
		/// Liest einen PA aus der CPU aus und ermittelt daraus den vorhandenen Messbereich
		/// </summary>
		/// <param name="komm"></param>
		/// <param name="PAIndex"></param>
		/// <returns></returns>
		public override bool InitMessbereichVonPA(EvtaVel.CpuComm.CPUKommunikation komm, int PAIndex)
		{
			ushort[] PA = new ushort[4];
			// Reads four words starting at the nominal value: PA[0] is the nominal, and PA[1] to
			// PA[3] are the coefficients at KOEF1 to KOEF3.
			EvtaVel.CpuComm.CommERROR commErr = komm.GetPartOfCPUArray(EvtaVel.CpuComm.CPUKommunikation.FeldTyp.PA, ref PA, 0, 1000, PAIndex + T12_PA_HMGNOMINAL, PA.Length, EvtaVel.CpuComm.CPUKommunikation.CompletedInfo.Ausgabe.Still );
			if (commErr.errorState == EvtaVel.CpuComm.CommERROR.ERRORs.OK)
			{
				

				GFloat min = (GFloat)(int)PA[0];
				uint iN = min.ToStdFloat();

				//Koeffizienten initialisieren
				uint iPA = Abarbeitung.StdMUL(Abarbeitung.GAMMAFaktorToStdFloat((short)Koefizienten[Bereich]) , iN);

				// If any of the three slots matches the current Bereich, that range is confirmed
				// and nothing changes.
				for (int i = 0; i < 3; i++)
				{
					uint iSta = Abarbeitung.StdMUL(Abarbeitung.GAMMAFaktorToStdFloat((short)PA[i + 1]), iN);



					if (iPA == iSta)
					{
						return true;
					}

				}

				bool found = false;
				int normBereich = 0;

				// Otherwise the slots are searched from KOEF3 down to KOEF1. The first slot
				// matching any table entry decides, and normBereich then holds that entry's index.
				for (int i = 2; (i >= 0) && (!found); i--)
				{
					// Reset per slot so the count always starts at table index 0.
					normBereich = 0;
					uint iMB = Abarbeitung.StdMUL(Abarbeitung.GAMMAFaktorToStdFloat((short)PA[i + 1]), iN);
					foreach (ushort wert in Koefizienten)
					{
						uint iMBc = Abarbeitung.StdMUL(Abarbeitung.GAMMAFaktorToStdFloat((short)wert), iN);
						if (iMBc == iMB)
						{
							found = true;
							break;
						}
						else
						{
							normBereich++;
						}
					}
					if (found)
						break;
				}

				// With no match, or after a communication error, Bereich is left unchanged and
				// false is returned.
				if (found)
				{
					Bereich = normBereich;
                    CWertebereich tempOriginal = new CWertebereich((GFloat)0, (GFloat)int.Parse(ber[normBereich]) / (GFloat)1000, (Nodes[0] as SkalierbarerAnalogEingang).operand.wertebereich.auflösung);
					(Nodes[0] as SkalierbarerAnalogEingang).operand.OriginalWertebereich = tempOriginal;
                    (Nodes[0] as SkalierbarerAnalogEingang).operand.SetWertebereich(tempOriginal,true);
					(Nodes[0] as SkalierbarerAnalogEingang).SetRange(tempOriginal);

					return true;
				}
			}
			return false;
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
