using System;
using System.Reflection;
using System.Windows.Forms;
using EvtaVel;
using HardwareSpace;
using ProgrammSpace;
using Xunit;
using D = WatchDogPRO.Tests.Hardware.Dialoghand;

namespace WatchDogPRO.Tests.Hardware
{
	public class HardwareTests : IDisposable
	{
		Form fenster = new Form();

		public void Dispose()
		{
			D.Ende();
			Form1.DragedItem = null;
			fenster.Dispose();
		}

		HardwareView Projekt()
		{
			Form1 form = Form1.form == null || Form1.form.IsDisposed ? new Form1() : Form1.form;
			CProjekt projekt = new CProjekt();
			form.ProjektAnzeigen(projekt);
			HardwareView view = projekt.GetHardwareView();
			fenster.Controls.Add(view);
			fenster.Show();
			fenster.Activate();
			Application.DoEvents();
			return view;
		}

		/// <summary>zieht ein Modul aus der Palette in den Hardwarebaum</summary>
		static IModul Ziehen(HardwareView view, int gruppe, int version)
		{
			IModul modul = ModulList.GetModul(gruppe << 8, version);
			Form1.DragedItem = modul;
			DragEventArgs e = new DragEventArgs(null, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
			Aufrufen(view, "OnDragOver", e);
			Assert.Equal(DragDropEffects.Copy, e.Effect);
			Aufrufen(view, "OnDragDrop", e);
			return modul;
		}

		static void Aufrufen(object ziel, string methode, params object[] args)
		{
			ziel.GetType().GetMethod(methode, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ziel, args);
		}

		/// <summary>wählt den Eintrag des Kontextmenüs eines Knotens</summary>
		static void Menü(HardwareView view, TreeNode knoten, string schlüssel)
		{
			view.SelectedNode = knoten;
			foreach (MenuItem m in view.GetContextMenu((HardwareItem)knoten).MenuItems)
				if (m.Text == Form1.res.GetString(schlüssel)) { m.PerformClick(); return; }
			throw new ArgumentException(schlüssel);
		}

		static void Taste(HardwareView view, TreeNode knoten, Keys taste)
		{
			view.SelectedNode = knoten;
			Aufrufen(view, "OnKeyDown", new KeyEventArgs(taste));
		}

		[Fact]
		public void ModuleHinzufügenAdressierenLöschenKopieren()
		{
			HardwareView view = Projekt();
			D.Bediene(D.Antwort(DialogResult.OK), D.OK(0, 1), D.OK("Feldbustyp", 2));
			IModul cpu = Ziehen(view, 0, 0x200);
			Ziehen(view, 0, 0x200);
			IModul di = Ziehen(view, 3, 1), am = Ziehen(view, 2, 1), di2 = Ziehen(view, 3, 1), ji = Ziehen(view, 10, 1), fbc = Ziehen(view, 20, 1);
			Assert.Equal(Form1.res.GetString("Error") + "|" + Form1.res.GetString("txt139").Replace(@"\n", "\n"), D.Gezeigt[0]);
			Assert.Equal(new[] { 1, 1, 2, 3, 4, 5 }, new[] { cpu.ID, di.ID, am.ID, di2.ID, ji.ID, fbc.ID });
			Assert.Equal(new object[] { cpu, am, di, di2, ji, fbc }, view.GetModulArray());
			Assert.Equal("I1      [0..5.000]A", ji.Nodes[0].Text);
			Assert.Equal("G2FBC (5)  ProfibusDP-V1", ((TreeNode)fbc).Text);

			Form1.DragedItem = OperatorList.GetOperator(10);
			System.Drawing.Point p = view.PointToScreen(di.Nodes[0].Bounds.Location);
			DragEventArgs über = new DragEventArgs(null, 0, p.X + 2, p.Y + 2, DragDropEffects.Copy, DragDropEffects.Copy);
			Aufrufen(view, "OnDragOver", über);
			Assert.Equal(DragDropEffects.None, über.Effect);

			D.Bediene(D.OK(0, 2), D.OK(0, 3), D.OK(0, 6));
			Menü(view, (TreeNode)di, "txt39");
			Assert.Equal(new[] { "Moduladresse G2DI4", Form1.res.GetString("txt42"), Form1.res.GetString("txt42") }, D.Gezeigt);
			Assert.Equal("G2DI4 (6)", ((TreeNode)di).Text);
			Assert.Same(di, view.Nodes[3]);

			D.Bediene(D.Antwort(DialogResult.Yes));
			Taste(view, (TreeNode)di2, Keys.Delete);
			Assert.StartsWith(Form1.res.GetString("txt45") + "|" + Form1.res.GetString("txt43"), D.Gezeigt[0]);
			Assert.Null(view.FindModul(0x0303));

			Taste(view, (TreeNode)am, Keys.Control | Keys.C);
			Taste(view, (TreeNode)am, Keys.Control | Keys.V);
			IModul kopie = view.FindModul(0x0201);
			Assert.Equal("G2AM4 (1)", ((TreeNode)kopie).Text);
			Assert.NotSame(am, kopie);

			D.Bediene(D.Antwort(DialogResult.Yes));
			Taste(view, (TreeNode)kopie, Keys.Control | Keys.X);
			Assert.Null(view.FindModul(0x0201));

			Taste(view, di.Nodes[0], Keys.Control | Keys.C);
			Assert.Equal("Eingang1", ((Operand)Clipboard.GetDataObject().GetData(Form1.OperandFormat.Name)).Name);
		}

		/// <summary>F2, Namen eintippen, Enter</summary>
		static void Umbenennen(HardwareView view, TreeNode knoten, string name)
		{
			Taste(view, knoten, Keys.F2);
			TextBox feld = Eingabefeld(view);
			Assert.Equal(((WertItem)knoten).operand.Name, feld.Text);
			feld.Text = name;
			knoten.EndEdit(false);
		}

		static TextBox Eingabefeld(HardwareView view)
		{
			TextBox feld = null;
			for (int i = 0; i < 100 && feld == null; i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(5);
				foreach (Control c in view.Controls)
					if (c is TextBox && c.Visible) feld = (TextBox)c;
			}
			Assert.NotNull(feld);
			return feld;
		}

		static Operand Op(TreeNode knoten)
		{
			return ((WertItem)knoten).operand;
		}

		static string B(TreeNode knoten)
		{
			CWertebereich w = Op(knoten).wertebereich;
			return Zahl(w.min) + ".." + Zahl(w.max);
		}

		static string Zahl(GFloat z)
		{
			return ((decimal)z).ToString("0.######", System.Globalization.CultureInfo.InvariantCulture);
		}

		[Fact]
		public void EinUndAusgängeUmbenennenUndZurücksetzen()
		{
			HardwareView view = Projekt();
			D.Bediene();
			IModul cpu = Ziehen(view, 0, 0x200), di = Ziehen(view, 3, 1);
			Umbenennen(view, di.Nodes[0], " Pumpe ");
			Assert.Equal("Pumpe", Op(di.Nodes[0]).Name);
			Assert.Equal("Pumpe", di.Nodes[0].Text);

			D.Bediene(D.Antwort(DialogResult.OK));
			Umbenennen(view, di.Nodes[1], "Pumpe");
			Assert.StartsWith(Form1.res.GetString("txt30") + "Pumpe" + Form1.res.GetString("txt31") + "G2DI4", D.Gezeigt[0].Split('|')[1]);
			Assert.Equal("Eingang2", Op(di.Nodes[1]).Name);
			Assert.Equal("Eingang2", Eingabefeld(view).Text);
			di.Nodes[1].EndEdit(true);
			Assert.Equal("Eingang2", di.Nodes[1].Text);

			Umbenennen(view, cpu.Nodes[0], "Pumpe");
			Assert.Equal("Pumpe", Op(cpu.Nodes[0]).Name);
			Menü(view, di.Nodes[0], "txt36");
			Assert.Equal("Eingang1", Op(di.Nodes[0]).Name);
			Assert.Equal("Eingang1", di.Nodes[0].Text);

			TreeNode cc = cpu.Nodes[9].Nodes[1];
			D.Bediene(D.Antwort(DialogResult.OK));
			Umbenennen(view, cc, "Durchfluss");
			Assert.Equal("Name|" + string.Format(Form1.res.GetString("txt407"), "Durchfluss"), D.Gezeigt[0]);
			Assert.Equal("Durchflus", Op(cc).Name);
		}

		static ushort[] Konfig(IModul modul)
		{
			return modul.GetModulKonfig();
		}

		[Fact]
		public void SkalierungGehtAlsKoeffizientUndOffsetInDieKonfiguration()
		{
			HardwareView view = Projekt();
			D.Bediene();
			IModul cpu = Ziehen(view, 0, 0x200), ii = Ziehen(view, 12, 1), am = Ziehen(view, 2, 1);

			D.Bediene(D.OK("textBoxMin", "0", "textBoxMax", "100", "textBoxEinheit", "%"));
			Menü(view, ii.Nodes[0], "txt288");
			Assert.Equal(new ushort[] { 0xFC00, 0x1388, 0, 0 }, new[] { Konfig(ii)[1], Konfig(ii)[2], Konfig(ii)[3], Konfig(ii)[4] });
			Assert.EndsWith("%", ii.Nodes[0].Text);
			Assert.Equal(5, ii.Nodes[0].ImageIndex);

			D.Bediene(D.OK(0, 0, "Wert bei Signalanfang", 0, "Wert bei Signalende", 100, "Einheit", "°C"),
				D.OK(0, 1, "Wert bei Signalanfang", 0, "Wert bei Signalende", 100, "Einheit", "%"),
				D.OK(0, 0, "Wert bei Signalanfang", 0, "Wert bei Signalende", 100));
			Menü(view, am.Nodes[0], "txt288");
			Menü(view, am.Nodes[2], "txt288");
			Menü(view, am.Nodes[4], "txt288");
			Assert.Equal(new ushort[] { 0xFD00, 0x2710, 0, 0 }, new[] { Konfig(am)[0], Konfig(am)[1], Konfig(am)[2], Konfig(am)[3] });
			Assert.Equal("0..100", B(am.Nodes[0]));
			Assert.EndsWith("°C", am.Nodes[0].Text);
			Assert.Equal("-25..100", B(am.Nodes[2]));
			Assert.Equal(new ushort[] { 0xFD00, 0x9E58 }, new[] { Konfig(am)[10], Konfig(am)[11] });
			Assert.Equal(new ushort[] { 0xFB00, 0x2710, 0, 0 }, new[] { Konfig(am)[16], Konfig(am)[17], Konfig(am)[18], Konfig(am)[19] });

			TreeNode ein = cpu.Nodes[9].Nodes[1], aus = cpu.Nodes[9].Nodes[11];
			D.Bediene(D.OK("Nachkommastellen", 1, "Einheit", "bar", "Ausgang bis", 16), D.OK("Eingang bis", 50, "Ausgang bis", 10));
			Menü(view, ein, "txt288");
			Menü(view, aus, "txt288");
			ushort[] k = Konfig(cpu);
			Assert.Equal(new ushort[] { 0, 0, 0xFD00, 0x3E80, 1 }, new[] { k[3], k[4], k[5], k[6], k[83] });
			Assert.Equal(new ushort[] { 0, 0, 0xFE00, 0x1388, 2 }, new[] { k[43], k[44], k[45], k[46], k[93] });
			Assert.Equal("0..16", B(ein));
			Assert.Equal(5, ein.ImageIndex);

			// aus der CPU gelesen hat der skalierte Ausgang wieder seine Bereiche
			ushort[] pa, konfig, programm, dlTexte;
			uint[] konstanten;
			Assert.True(Form1.form.projekt.Kompilieren(out pa, out konfig, out programm, out konstanten, out dlTexte));
			int konfigIndex = 0;
			IModul gelesen = ModulList.GetModul(0x0001, 0x200, konfig, ref konfigIndex, dlTexte);
			Assert.Equal(aus.ToolTipText, gelesen.Nodes[9].Nodes[11].ToolTipText);
		}

		[Fact]
		public void SkalierungsdialogPrüftUndSetztZurück()
		{
			HardwareView view = Projekt();
			D.Bediene();
			IModul ui = Ziehen(view, 11, 1);
			D.Bediene(D.OK(), D.OK("textBoxEinheit", "Grad"), f => { D.Knopf(f, "buttonRucksetzen").PerformClick(); D.Knopf(f, "OK").PerformClick(); });
			Menü(view, ui.Nodes[0], "txt288");
			Assert.Equal(new ushort[] { 0, 0 }, new[] { Konfig(ui)[1], Konfig(ui)[2] });
			Assert.Equal(9, ui.Nodes[0].ImageIndex);
			Menü(view, ui.Nodes[0], "txt288");
			Assert.Equal("V", Op(ui.Nodes[0]).Wert.Einheit.Einheit);
			D.Bediene(D.OK("textBoxMax", "3"), f => { D.Knopf(f, "buttonRucksetzen").PerformClick(); D.Knopf(f, "OK").PerformClick(); });
			Menü(view, ui.Nodes[0], "txt288");
			Assert.Equal("0..3", B(ui.Nodes[0]));
			Assert.Equal(5, ui.Nodes[0].ImageIndex);
			Menü(view, ui.Nodes[0], "txt288");
			Assert.Equal("0..30", B(ui.Nodes[0]));
			Assert.Equal(9, ui.Nodes[0].ImageIndex);
		}

		[Fact]
		public void MessbereicheUndStromwandlerGehenInDieKonfiguration()
		{
			HardwareView view = Projekt();
			D.Bediene(D.OK(0, 0));
			IModul bi = Ziehen(view, 14, 1), ii = Ziehen(view, 12, 1), ui = Ziehen(view, 11, 1), ci = Ziehen(view, 6, 1), ji = Ziehen(view, 10, 1), am = Ziehen(view, 2, 1);
			Assert.Equal("I1      [0..1.0000]A", ji.Nodes[0].Text);

			D.Bediene(D.OK(0, 3), D.OK(0, 3), D.OK(0, 4), D.OK(0, 0), D.OK(0, 1), D.OK(0, 2), D.OK(0, 1));
			Menü(view, (TreeNode)bi, "txt50");
			Menü(view, (TreeNode)ii, "txt50");
			Menü(view, (TreeNode)ui, "txt50");
			Menü(view, (TreeNode)ci, "txt50");
			Menü(view, (TreeNode)am, "txt345");
			Menü(view, (TreeNode)am, "txt346");
			Menü(view, (TreeNode)am, "txt347");
			Assert.Equal(new ushort[] { 560, 4402, 60, 376 }, new[] { Konfig(bi)[0], Konfig(ii)[0], Konfig(ui)[0], Konfig(ci)[0] });
			Assert.Equal(new ushort[] { 4400, 5370, 4638, 4364 }, new[] { bi.GetPA(0)[20], ii.GetPA(0)[20], ui.GetPA(0)[20], ci.GetPA(0)[20] });
			Assert.Equal("P      [-4800..4800]W", bi.Nodes[0].Text);
			Assert.Equal("0..5", B(ii.Nodes[0]));
			Assert.Equal("0..60", B(ui.Nodes[0]));
			Assert.Equal(new[] { "-1200..1200", "0..1200" }, new[] { B(ci.Nodes[0]), B(ci.Nodes[1]) });
			((WertItem)ci.Nodes[1]).Reset();
			Assert.Equal(0m, (decimal)Op(ci.Nodes[1]).Wert);
			Assert.Equal(2 | 1 << 4 | 2 << 8, Konfig(am)[20]);
			Assert.Equal(4865, am.GetPA(0)[G2AM4.T2_PA_FAKTOREINGANG1_U]);
			Assert.Equal(new ushort[] { 1, 5633 }, new[] { am.GetPA(0)[G2AM4.T2_PA_FAKTOREINGANG2_U], am.GetPA(0)[G2AM4.T2_PA_FAKTORAUSGANG_U] });
			Assert.Equal(Operand.Art.DigitalEingang, Op(am.Nodes[1]).art);
			Assert.True(Op(am.Nodes[1]).IsDigital());
			Assert.Equal("0..0.02", B(am.Nodes[4]));

			D.Bediene(D.OK(0, 10), D.OK(0, 100), D.OK(0, 2));
			Menü(view, (TreeNode)bi, "txt294");
			Menü(view, (TreeNode)ji, "txt294");
			Menü(view, (TreeNode)ci, "txt294");
			Assert.Equal(new ushort[] { 0xFD00, 0x2710 }, new[] { Konfig(bi)[1], Konfig(bi)[2] });
			Assert.Equal(new ushort[] { 0xFE00, 0x2710 }, new[] { Konfig(ji)[1], Konfig(ji)[2] });
			Assert.Equal(new ushort[] { 0xFC00, 0x4E20 }, new[] { Konfig(ci)[1], Konfig(ci)[2] });
			Assert.Equal(new[] { "-48000..48000", "0..120" }, new[] { B(bi.Nodes[0]), B(bi.Nodes[1]) });
			Assert.Equal("0..100", B(ji.Nodes[2]));
			Assert.Equal(new[] { "-2400..2400", "0..2400", "0..12" }, new[] { B(ci.Nodes[0]), B(ci.Nodes[1]), B(ci.Nodes[5]) });
		}

		[Fact]
		public void EingängeLatchenUndModemEinstellen()
		{
			HardwareView view = Projekt();
			D.Bediene(D.OK(0, 2));
			IModul cpu = Ziehen(view, 0, 0x200), di = Ziehen(view, 3, 1), am = Ziehen(view, 2, 1);
			Menü(view, (TreeNode)am, "txt345");
			D.Bediene(D.OK("Latch", 1), D.OK("Latch", 2), D.OK("Latch", 1), D.OK("Modemtreiber", 1, "PIN (-1 = keine)", 1234));
			Menü(view, cpu.Nodes[1], "txt234");
			Menü(view, di.Nodes[3], "txt234");
			Menü(view, am.Nodes[0], "txt234");
			Menü(view, cpu.Nodes[7], "txt270");
			Assert.Equal(new ushort[] { 1 << 2, 1, 1234 }, new[] { Konfig(cpu)[0], Konfig(cpu)[1], Konfig(cpu)[2] });
			Assert.Equal(2 << 6, Konfig(di)[0]);
			Assert.Equal(2 << 6, di.GetPA(0)[G2DI.T3_PA_KONFIGKOPIE]);
			Assert.Equal(1 | 1 << 2, Konfig(am)[G2AM4.T2_MK_KONFIGURATION] & 0xF);
			Assert.Equal(new[] { 3, 4, 3 }, new[] { cpu.Nodes[1].ImageIndex, di.Nodes[3].ImageIndex, am.Nodes[0].ImageIndex });

			D.Bediene(D.OK("PIN (-1 = keine)", -1));
			Menü(view, cpu.Nodes[7], "txt270");
			Assert.Equal(0xFFFF, Konfig(cpu)[2]);
		}

		[Fact]
		public void FeldbuskanäleHinzufügenEinstellenEntfernen()
		{
			HardwareView view = Projekt();
			D.Bediene(D.OK("Feldbustyp", 0));
			IModul fbc = Ziehen(view, 20, 1);
			TreeNode ein = fbc.Nodes[0], aus = fbc.Nodes[1];
			Assert.Equal("Eingang0 (8193)", ein.Nodes[0].Text);
			Menü(view, ein, "txt97");
			Menü(view, ein, "txt97");
			Menü(view, aus, "txt363");
			Assert.Equal(new[] { "Eingang1 (8194)", "Eingang2 (8195)", "Ausgang1 (8249)" }, new[] { ein.Nodes[1].Text, ein.Nodes[2].Text, aus.Nodes[1].Text });

			D.Bediene(D.OK("Datentyp", 1, "Feldbusadresse", 1));
			Menü(view, ein.Nodes[1], "txt362");
			Assert.Equal("Eingang1 (8196)", ein.Nodes[1].Text);
			ushort[] k = Konfig(fbc);
			Assert.Equal(new ushort[] { 1 | 2 << 4 | 1 << 8, 1 | 4 << 8, 3, 1 << 12, 1, 56 << 8, 57, 32 }, new[] { k[1], k[29], k[30], k[14], k[15], k[56], k[57], k[85] });

			Menü(view, ein, "txt367");
			Assert.Equal(1, ein.Nodes.Count);
			Assert.Equal(new ushort[] { 1, 1 }, new[] { Konfig(fbc)[1], Konfig(fbc)[29] });
		}

		/// <summary>speichert das Projekt in eine Datei und öffnet sie im Hauptfenster wieder</summary>
		static HardwareView SpeichernUndÖffnen(HardwareView view, params Action<Form>[] fragen)
		{
			string datei = System.IO.Path.GetTempFileName();
			CProjekt projekt = (CProjekt)view.GetProjekt();
			projekt.Datei = datei;
			Assert.True(projekt.Save(Form1.form.saveFileDialog1));
			D.Bediene(fragen);
			Form1.form.ProjektÖffnen(datei);
			System.IO.File.Delete(datei);
			Assert.NotSame(projekt, Form1.form.projekt);
			return Form1.form.projekt.GetHardwareView();
		}

		/// <summary>Texte und Bilder aller Knoten, dazu die Konfiguration jedes Moduls</summary>
		static string Stand(HardwareView view)
		{
			string s = "";
			foreach (IModul m in view.Nodes)
				s += Stand((TreeNode)m, "") + string.Join(",", m.GetModulKonfig()) + "\n";
			return s;
		}

		static string Stand(TreeNode knoten, string einzug)
		{
			string s = einzug + knoten.Text + " " + knoten.ImageIndex + "\n";
			foreach (TreeNode k in knoten.Nodes)
				s += Stand(k, einzug + "  ");
			return s;
		}

		[Fact]
		public void SpeichernUndÖffnenBehältJedeModuleinstellung()
		{
			HardwareView view = Projekt();
			D.Bediene(D.OK(0, 0), D.OK("Feldbustyp", 3), D.OK(0, 7), D.OK(0, 2), D.OK(0, 1), D.OK("Latch", 1), D.OK("Latch", 2),
				D.OK(0, 0, "Wert bei Signalanfang", 0, "Wert bei Signalende", 100, "Einheit", "°C"), D.OK(0, 3),
				D.OK("textBoxMin", "0", "textBoxMax", "100", "textBoxEinheit", "%"), D.OK(0, 1), D.OK(0, 5), D.OK(0, 6),
				D.OK("Datentyp", 1, "Feldbusadresse", 1), D.OK("Modemtreiber", 1, "PIN (-1 = keine)", 1234),
				D.OK("Nachkommastellen", 1, "Einheit", "bar", "Ausgang bis", 16), D.OK(0, 0, "Wert bei Signalende", 50));
			IModul cpu = Ziehen(view, 0, 0x200), di = Ziehen(view, 3, 1), am = Ziehen(view, 2, 1), ii = Ziehen(view, 12, 1), bi = Ziehen(view, 14, 1), ji = Ziehen(view, 10, 1), fbc = Ziehen(view, 20, 1);
			Menü(view, (TreeNode)di, "txt39");
			Menü(view, (TreeNode)am, "txt346");
			Menü(view, (TreeNode)am, "txt347");
			Menü(view, am.Nodes[1], "txt234");
			Menü(view, di.Nodes[2], "txt234");
			Menü(view, am.Nodes[0], "txt288");
			Menü(view, (TreeNode)ii, "txt50");
			Menü(view, ii.Nodes[0], "txt288");
			Menü(view, (TreeNode)bi, "txt50");
			Menü(view, (TreeNode)bi, "txt294");
			Menü(view, (TreeNode)ji, "txt294");
			Menü(view, fbc.Nodes[0], "txt97");
			Menü(view, fbc.Nodes[0].Nodes[1], "txt362");
			Menü(view, cpu.Nodes[7], "txt270");
			Menü(view, cpu.Nodes[9].Nodes[1], "txt288");
			Menü(view, am.Nodes[4], "txt288");
			Umbenennen(view, di.Nodes[0], "Pumpe");
			Assert.Equal(17, D.Gezeigt.Count);
			string vorher = Stand(view);

			Assert.Equal(vorher, Stand(SpeichernUndÖffnen(view)));
			D.Bediene();
			Assert.True(Form1.form.projekt.Kompilieren(), string.Join("|", D.Gezeigt));
			Assert.Equal(0, ((CProjekt)Form1.form.projekt).MakeErrors.Errors);
		}

		[Fact]
		public void AlteCPUWirdBeimÖffnenAufWunschErsetzt()
		{
			HardwareView view = Projekt();
			D.Bediene();
			Ziehen(view, 0, 0);
			Ziehen(view, 3, 1);
			view = SpeichernUndÖffnen(view, D.Antwort(DialogResult.No));
			Assert.Equal(Form1.res.GetString("txt405a") + "|" + Form1.res.GetString("txt405").Replace("\\n", "\n"), D.Gezeigt[0]);
			Assert.Equal(typeof(CPU), view.Nodes[0].GetType());

			view = SpeichernUndÖffnen(view, D.Antwort(DialogResult.Yes));
			Assert.Equal(typeof(CPU_CCEasy), view.Nodes[0].GetType());
			Assert.Equal(new[] { "G4WDCU", "G2DI4 (1)" }, new[] { view.Nodes[0].Text, view.Nodes[1].Text });
		}
	}
}
