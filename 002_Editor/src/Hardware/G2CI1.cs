/*
 * Models a power-measurement module with seven inputs: active, apparent and reactive power, power
 * factor, voltage, current and an inductive flag. The inputs are kept in that fixed order in
 * Nodes, and every method reaches them by that index. Bereich selects one of two measuring ranges
 * and indexes four parallel tables. StromWandlerKoefizient holds the current-transformer
 * coefficient. GetModulKonfig writes the range code and coefficient, and InitKonfig reads them
 * back from the same word layout. Range changes, coefficient changes and deserialization each
 * rebuild the power and current ranges from their unscaled originals through BereichSkalieren.
 */
namespace HardwareSpace
{
	using HardwareSpace;
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Runtime.Serialization;
	using ProgrammSpace;
	using EvtaVel;
	using EvtaVel.Dialoge;

	[Serializable]
	public class G2CI1 : Modul, ISerializable, IModul
	{
		public new const ushort Gruppe = 6;
		public new const int Version = 1;
		public const int T6_PA_HMGNOMINAL = 19;
		/// <summary>
		/// Parameter Index: Koef1
		/// </summary>
		public const int T6_PA_KOEF1 = 20;
		/// <summary>
		/// Parameter Index: Koef2
		/// </summary>
		public const int T6_PA_KOEF2 = 21;
		/// <summary>
		/// Parameter Index: KoefU
		/// </summary>
		public const int T6_PA_KOEFU = 24;
		/// <summary>
		/// Parameter Index: KoefI
		/// </summary>
		public const int T6_PA_KOEFI = 25;
		/// <summary>
		/// Parameter Index: Wirkleistung
		/// </summary>
		public const int T6_PA_WIRKLEISTUNG = 26;
		/// <summary>
		/// Parameter Index: Scheinleisung
		/// </summary>
		public const int T6_PA_SCHEINLEISTUNG = 27;
		/// <summary>
		/// Parameter Index: cos phi
		/// </summary>
		public const int T6_PA_COSPHI = 28;
		/// <summary>
		/// Parameter Index: Strom
		/// </summary>
		public const int T6_PA_IEFEKTIV = 29;
		/// <summary>
		/// Parameter Index: Spannung
		/// </summary>
		public const int T6_PA_UEFEKTIV = 30;
		/// <summary>
		/// Parameter Index: Flags 
		/// </summary>
		public const int T6_PA_FLAGS = 31;
		/// <summary>
		/// Parameter Index: Blindleistung
		/// </summary>
		public const int T6_PA_BLINDLEISTUNG = 32;
		/// <summary>
		/// Parameter Index: Kanal
		/// </summary>
		public const int T6_PA_KANAL = 33;
		/// <summary>
		/// PA 34: Modulkonfigurationsindex
		/// </summary>
		public const int T6_PA_MKONFIGINDEX = 34;

		#region IModul Members

		public new BUS Bus
		{
			get { return BUS.LowSpeedBUS; }
		}
	
		public new float LeseBusZeit
		{
			get { return 3.8f; }
		}
	
		public new float SchreibBusZeit
		{
			get { return 0.0f; }
		}
		public new int ID
		{
			get { return pID; }
		}
		#endregion
		/// <summary>
		/// Gruppe: G2CI
		/// </summary>
		public override ushort GetGruppe()
		{
			return G2CI1.Gruppe;
		}
		/// <summary>
		/// Version: 1
		/// </summary>
		public override ushort GetVersion()
		{
			return G2CI1.Version;
		}

		private GFloat StromWandlerKoefizient = 1.0f;

		/// <summary>
		/// Fills the module parameter block on top of the base block. Word 1 holds the version
		/// shifted left by 3, so version 1 gives 8. KOEF1 takes its value from Koefizienten for the
		/// current range, so Bereich 1 gives 4400. KOEFI picks one of two constants depending on
		/// whether Bereich is above 0.
		/// </summary>
		public override ushort[] GetPA(ushort ModulKonfigIndex)
		{
			ushort[] wert = GetPA();
			wert[1] = (ushort)(GetVersion() << 3);
			wert[T6_PA_KOEF1] = Koefizienten[Bereich];
			wert[T6_PA_KOEF2] = 0;
			wert[T6_PA_KOEFU] = 4989;
			if (Bereich > 0)
			{
				wert[T6_PA_KOEFI] = 4876;
			}
			else
			{
				wert[T6_PA_KOEFI] = 4870;
			}
			wert[T6_PA_HMGNOMINAL] = 1000;
			wert[T6_PA_MKONFIGINDEX] = ModulKonfigIndex;
			return wert;
		}


		/// <summary>
		/// Must stay 0 or 1, because it indexes ber, intBereich, Messbereiche and Koefizienten,
		/// which are parallel tables for the same two ranges. The default 1 selects the 4800 W
		/// entry.
		/// </summary>
		public int Bereich = 1;
		string[] ber = new string[2] { "1200W (6A)", "4800W (12A)" };
		int[] intBereich = new int[2] { 1200, 4800 };
		ushort[] Messbereiche = new ushort[2] { 376, 560 };
		ushort[] Koefizienten = new ushort[2] { 4364, 4400 };

		/// <summary>
		/// Config words: word 0 holds the range code (376 or 560). Words 1 and 2 hold the low and
		/// high halves of the coefficient's ToStdFloat value. InitKonfig expects this exact layout.
		/// </summary>
		public override ushort[] GetModulKonfig()
		{
			ushort[] wert = base.GetModulKonfig();

			wert[0] = Messbereiche[Bereich];
			Operand Op = (Nodes[0] as WertItem).operand;

			UInt32 tmpKoef = StromWandlerKoefizient.ToStdFloat();
			wert[1] = Helpers.Low(tmpKoef);
			wert[2] = Helpers.High(tmpKoef);

			return wert;
		}

		/// <summary>
		/// Finds the range whose code equals konfig[index]. If no code matches, it returns false
		/// and leaves Bereich and all ranges as they were.
		/// </summary>
		public override bool InitKonfig(ushort[] konfig, int index, ushort[] dlTexte, int dlTextIndex)
		{
			for (int i = 0; i < Messbereiche.Length; i++)
			{
				if (Messbereiche[i] == konfig[index])
				{
					Bereich = i;
					// Power ranges are symmetric around zero. Range 0 gives -1200..1200 for P, S
					// and Q, and each keeps its input's existing resolution.
					GFloat bereichLeistung = (GFloat)intBereich[i];
					//Wirkleistung:
					CWertebereich wb = new CWertebereich((GFloat)0 - bereichLeistung, bereichLeistung, (Nodes[0] as AnalogEingang).operand.wertebereich.auflösung);
					(Nodes[0] as AnalogEingang).operand.OriginalWertebereich = wb;
					(Nodes[0] as AnalogEingang).SetRange(wb);
					//Scheinleistung:
					wb = (CWertebereich)wb.Clone();
					(Nodes[1] as AnalogEingang).operand.OriginalWertebereich = wb;
					(Nodes[1] as AnalogEingang).SetRange(wb);
					//Blindleistung:
					wb = (CWertebereich)wb.Clone();
					(Nodes[2] as AnalogEingang).operand.OriginalWertebereich = wb;
					(Nodes[2] as AnalogEingang).SetRange(wb);

					// The maximum current follows the selected range: 6 A for range 0 and 12 A for
					// range 1.
					GFloat Imax = Bereich >= 1 ? (GFloat)12 : (GFloat)6;

					//Strom:
					CWertebereich wbStrom = new CWertebereich((GFloat)0, Imax, (Nodes[5] as AnalogEingang).operand.wertebereich.auflösung);
					(Nodes[5] as AnalogEingang).operand.OriginalWertebereich = wbStrom;
					(Nodes[5] as AnalogEingang).operand.SetWertebereich(wbStrom, true);
					(Nodes[5] as AnalogEingang).SetRange(wbStrom);

					// Rebuilds the coefficient with konfig[index + 2] as the high word and
					// konfig[index + 1] as the low word, the mirror of GetModulKonfig.
					UInt32 tmpKoef = Helpers.ToUInt32(konfig[index + 2], konfig[index + 1]);
					// A stored zero keeps the current coefficient, and in that case no rescaling
					// is done.
					if (tmpKoef != 0)
					{
						StromWandlerKoefizient = (GFloat)tmpKoef;
						BereichSkalieren(StromWandlerKoefizient);
					}
					return true;
				}
			}
			return false;
		}

		public G2CI1(int id)
			: base("G2CI1", G2CI1.Gruppe, id)
		{
			// The initial ranges come from the default Bereich. P and Q start at -4800..4800, and
			// S starts at 0..4800.
			int i = intBereich[Bereich];
			Nodes.Add(new AnalogEingang(Form1.res.GetString("txtP"), 0, G2PI.Gruppe, new CEinheit("W"), this, new CWertebereich(0.0 - i, i, 2000U)));
			Nodes.Add(new AnalogEingang("S", 1, G2PI.Gruppe, new CEinheit("VA"), this, new CWertebereich(0.0, i, 2000U)));
			Nodes.Add(new AnalogEingang("Q", 2, G2PI.Gruppe, new CEinheit("VA"), this, new CWertebereich(0.0 - i, i, 2000U)));
			Nodes.Add(new AnalogEingang("Power Factor", 3, G2PI.Gruppe, new CEinheit(""), this, new CWertebereich(-1, 1, 2000U)));
			Nodes.Add(new AnalogEingang("U", 4, G2PI.Gruppe, new CEinheit("V"), this, new CWertebereich(0, 240, 1920U)));
			Nodes.Add(new AnalogEingang(Form1.res.GetString("txtI"), 5, G2PI.Gruppe, new CEinheit("A"), this, new CWertebereich(0.0, 12.0, 1000U)));
			Nodes.Add(new DigitalEingang(Form1.res.GetString("Induktiv"), 6, G2PI.Gruppe, this, Color.Green, Color.LightGray));
			description = Form1.res.GetString("txt376").Replace(@"\n", "\n");
			// The popup menu offers range selection and coefficient entry, each wired to its
			// callback below.
			popupMenu.MenuItems.Add(Form1.res.GetString("txt50"), new EventHandler(MessbereichCallBck));
			popupMenu.MenuItems.Add(Form1.res.GetString("txt294"), new EventHandler(StromwandlerKoefCallBck));
		}
		/// <summary>
		/// Adds the popup menu entries again, then restores Bereich and the coefficient saved by
		/// GetObjectData. The ranges are rescaled later, in Deserialisierung.
		/// </summary>
		public G2CI1(SerializationInfo i, StreamingContext context)
			: base(i, context)
		{
			popupMenu.MenuItems.Add(Form1.res.GetString("txt50"), new EventHandler(MessbereichCallBck));

			popupMenu.MenuItems.Add(Form1.res.GetString("txt294"), new EventHandler(StromwandlerKoefCallBck));

			Bereich = i.GetUInt16("MBer");
			StromWandlerKoefizient = (GFloat)i.GetValue("IWandler", typeof(GFloat));
		}

		public override void Deserialisierung()
		{
			// Forces S to a lower bound of 0 before the base deserialization runs, in both the
			// original and the current range, when a saved range has a negative minimum.
			if ((nodeList[1] as AnalogEingang).operand.OriginalWertebereich.min < 0)
			{
				(nodeList[1] as AnalogEingang).operand.OriginalWertebereich.min = 0;
				(nodeList[1] as AnalogEingang).operand.wertebereich.min = 0;
			}
			base.Deserialisierung();
			// Any coefficient that is not positive or is above 1000 falls back to 1.
			// BereichSkalieren then applies the checked value.
			if (StromWandlerKoefizient <= 0 || StromWandlerKoefizient > 1000)
			{
				StromWandlerKoefizient = 1;
			}
			BereichSkalieren(StromWandlerKoefizient);
			SetToolTipTexteDerEingänge();
		}

		public override void GetObjectData(SerializationInfo si, StreamingContext c)
		{
			base.GetObjectData(si, c);
			si.AddValue("MBer", Bereich);
			si.AddValue("IWandler", (object)StromWandlerKoefizient);
		}


		public void MessbereichCallBck(object sender, EventArgs e)
		{
			Operand o = (Nodes[0] as AnalogEingang).operand;

			MessbereichDialog dlgMessb = new MessbereichDialog(Form1.res.GetString("txt350"), o as HardwareOperand, ber, Bereich, "");
			DialogResult res = dlgMessb.ShowDialog();
			if (res == DialogResult.OK)
			{
				OnBeforeChange(new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Changed));

				Bereich = dlgMessb.messbereichWahlControl1.SelectedIndex;
				int bereichStrom = intBereich[Bereich];
				CWertebereich wb;
				//Wirkleistung:
				wb = new CWertebereich(0.0 - bereichStrom, bereichStrom, (Nodes[0] as AnalogEingang).operand.wertebereich.auflösung);
				o.OriginalWertebereich = wb;
				// Only max is replaced here, and step is computed from the existing min. With min
				// -4800, max 4800 and resolution 2000, step is 9600 / 2000 = 4.8.
				o.wertebereich.max = bereichStrom;
				o.wertebereich.step = ((decimal)o.wertebereich.max - (decimal)o.wertebereich.min) / (decimal)o.wertebereich.auflösung;
				(Nodes[0] as AnalogEingang).SetRange((CWertebereich)o.wertebereich);

				//Scheinleistung:
				Operand op = (Nodes[1] as AnalogEingang).operand;
				// S gets a fresh original range that starts at 0, while Q gets a clone of the
				// symmetric P range.
				op.OriginalWertebereich = new CWertebereich(0.0, bereichStrom, wb.auflösung);
				op.wertebereich.max = bereichStrom;
				op.wertebereich.step = ((decimal)op.wertebereich.max - (decimal)op.wertebereich.min) / (decimal)op.wertebereich.auflösung;
				(Nodes[1] as AnalogEingang).SetRange((CWertebereich)op.wertebereich);

				//Blindleistung:
				op = (Nodes[2] as AnalogEingang).operand;
				op.OriginalWertebereich = ((CWertebereich)wb.Clone());
				op.wertebereich.max = bereichStrom;
				op.wertebereich.step = ((decimal)op.wertebereich.max - (decimal)op.wertebereich.min) / (decimal)op.wertebereich.auflösung;
				(Nodes[2] as AnalogEingang).SetRange((CWertebereich)op.wertebereich);

				// This tests the dialog index again, so index 0 gives 6 A and index 1 gives 12 A,
				// the same as in InitKonfig.
				GFloat Imax = dlgMessb.messbereichWahlControl1.SelectedIndex > 0 ? (GFloat)12 : (GFloat)6;

				//Strom:
				CWertebereich wbStrom = new CWertebereich(0, Imax, (Nodes[5] as AnalogEingang).operand.wertebereich.auflösung);
				//Original:
				(Nodes[5] as AnalogEingang).operand.OriginalWertebereich = wbStrom;
				//Gefored:
				(Nodes[5] as AnalogEingang).operand.SetWertebereich(wbStrom, true);
				//Argument:
				(Nodes[5] as AnalogEingang).SetRange(wbStrom);

				// Applies the kept coefficient to the new originals, so a range change does not
				// drop the transformer scaling.
				BereichSkalieren(StromWandlerKoefizient);
			}
		}

		/// <summary>
		/// On OK it calls OnBeforeChange, stores the new coefficient and rescales the inputs. The
		/// tooltips are refreshed here and again inside BereichSkalieren.
		/// </summary>
		public void StromwandlerKoefCallBck(object sender, EventArgs e)
		{
			StromwandlerDialog dlg = new StromwandlerDialog(StromWandlerKoefizient);
			dlg.ShowDialog();
			if (dlg.DialogResult == DialogResult.OK)
			{
				OnBeforeChange(new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Changed));
				StromWandlerKoefizient = dlg.Koefizient;
				BereichSkalieren(dlg.Koefizient);
				SetToolTipTexteDerEingänge();
			}
		}

		/// <summary>
		/// Every scaled range is built from OriginalWertebereich and never from the current range,
		/// so repeated calls do not compound the scaling. The parameter hides the field, so every
		/// use of the coefficient below refers to the argument.
		/// </summary>
		private void BereichSkalieren(GFloat StromWandlerKoefizient)
		{
			Operand o2 = (Nodes[5] as WertItem).operand;
			CWertebereich wbStrom = new CWertebereich(o2.OriginalWertebereich.min, o2.OriginalWertebereich.max, o2.OriginalWertebereich.auflösung);
			wbStrom.Skalliere(StromWandlerKoefizient.ToStdFloat(), 0);
			(Nodes[5] as AnalogEingang).SetRange(wbStrom);
			(Nodes[5] as AnalogEingang).operand.OnChanged(new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Changed));
			OnChanged(new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Changed));

			Operand o = (Nodes[0] as WertItem).operand;
			CWertebereich wbWirk = new CWertebereich(o.OriginalWertebereich.min, o.OriginalWertebereich.max, o.OriginalWertebereich.auflösung);
			wbWirk.Skalliere(StromWandlerKoefizient.ToStdFloat(), 0);
			(Nodes[0] as AnalogEingang).SetRange(wbWirk);
			(Nodes[0] as AnalogEingang).operand.OnChanged(new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Changed));

			// S is scaled from 0 up to P's original maximum. Q reuses a clone of P's scaled range.
			CWertebereich wbScheinleistung = new CWertebereich(0.0, o.OriginalWertebereich.max, o.OriginalWertebereich.auflösung);
			wbScheinleistung.Skalliere(StromWandlerKoefizient.ToStdFloat(), 0);
			(Nodes[1] as AnalogEingang).SetRange(wbScheinleistung);
			(Nodes[1] as AnalogEingang).operand.OnChanged(new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Changed));
			OnChanged(new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Changed));

			wbWirk = (CWertebereich)wbWirk.Clone();
			(Nodes[2] as AnalogEingang).SetRange(wbWirk);
			(Nodes[2] as AnalogEingang).operand.OnChanged(new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Changed));
			OnChanged(new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Changed));

			(Nodes[0] as AnalogEingang).SelectedImageIndex = (Nodes[1] as AnalogEingang).SelectedImageIndex = (Nodes[2] as AnalogEingang).SelectedImageIndex = (Nodes[5] as AnalogEingang).SelectedImageIndex =
				(Nodes[0] as AnalogEingang).ImageIndex = (Nodes[1] as AnalogEingang).ImageIndex = (Nodes[2] as AnalogEingang).ImageIndex = (Nodes[5] as AnalogEingang).ImageIndex = StromWandlerKoefizient == (GFloat)1 ? 9 : 5;
			SetToolTipTexteDerEingänge();
		}

		/// <summary>
		/// Returns the same terminal list for every WertIndex.
		/// </summary>
		public override string GetKlemmenNamen(int WertIndex)
		{
			return "L1, L2, L3, i, k";
		}

		public override string GetKlemmenBeschreibung(int WertIndex)
		{
			return Form1.res.GetString("txt306");
		}

		/// <summary>
		/// The power factor (WertIndex 3) keeps its range for forcing. Every other value gets its
		/// range multiplied by 1.1.
		/// </summary>
		public override ProgrammSpace.CWertebereich GetForcenWertebereich(ProgrammSpace.Operand operand)
		{
			if (operand.WertIndex == 3)
				return operand.wertebereich;
			else
				return operand.wertebereich * 1.1;
		}

		public override ProgrammSpace.CWertebereich GetForcenWertebereich(ProgrammSpace.Operand operand, ProgrammSpace.CWertebereich wertebereich)
		{
			if (operand.WertIndex == 3)
				return wertebereich;
			else
				return wertebereich * 1.1;
		}
		/// <summary>
		/// The tooltips show the original, unscaled maximum with its unit for P, S, Q and I, but
		/// only when the coefficient differs from 1. Otherwise they are cleared.
		/// </summary>
		protected void SetToolTipTexteDerEingänge()
		{
			for (int i = 0; i < 3; i++)
			{
				if (StromWandlerKoefizient != 1)
				{
					Nodes[i].ToolTipText = Form1.res.GetString("txtMessbereich") + ":" + ((AnalogEingang)Nodes[i]).operand.OriginalWertebereich.max.ToString() + ((AnalogEingang)Nodes[i]).defaultEinheit.ToString();
				}
				else
				{
					Nodes[i].ToolTipText = "";
				}
			}
			if (StromWandlerKoefizient != 1)
			{
				Nodes[5].ToolTipText = Form1.res.GetString("txtMessbereich") + ":" + ((AnalogEingang)Nodes[5]).operand.OriginalWertebereich.max.ToString() + ((AnalogEingang)Nodes[5]).defaultEinheit.ToString();
			}
			else
			{
				Nodes[5].ToolTipText = "";
			}
		}
		/// <summary>
		/// Raises the base requirement to at least firmware 1.10. A base of 1.5 becomes 1.10, while
		/// 2.0 or 1.12 stays as it is.
		/// </summary>
		public override void GetMinimalFirmwareVersion(out UInt32 hauptVersion, out UInt32 subVersion)
		{
			base.GetMinimalFirmwareVersion(out hauptVersion, out subVersion);
			if (hauptVersion < 1 || (hauptVersion == 1 && subVersion < 10))
			{
				hauptVersion = 1;
				subVersion = 10;
			}
		}


		#region IModul Members

		/// <summary>
		/// The explicit IModul members forward to the inherited tree-node members.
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
