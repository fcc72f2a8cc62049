/*
 * These tests build small programs in the shared main window Form1.form, switch its mode, and
 * check the results of simulation, online reading and forcing. Each test gets a fresh project with
 * an input module di and an output module dout, and adds operators and markers to the first
 * program part of that project. Simulation time only moves when SimulationsZyklus is called with a
 * step in milliseconds, except in the first test, which waits on the window's own timing. Helpers
 * read private fields by reflection and write marker values straight into Abarbeitung.Merker. The
 * constructor and Dispose both select programming mode, so no test starts with a simulation left
 * over from the previous one.
 */
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;
using EvtaVel;
using EvtaVel.Controls;
using EvtaVel.CpuComm;
using EvtaVel.Dialoge;
using HardwareSpace;
using ProgrammSpace;
using WatchDogPRO.Tests.Cpu;
using WatchDogPRO.Tests.Editor;
using WatchDogPRO.Tests.Hardware;
using WatchDogPRO.Tests.Modell;
using Xunit;

namespace WatchDogPRO.Tests.Simulation
{
	/// <summary>
	/// Simulation, Online-Beobachtung und Forcen aus dem Hauptfenster (Projekt: CPU, G2DI, G2DO);
	/// die Regeln des Programmzyklus an kompilierten Projekten.
	/// </summary>
	public class SimulationTests : System.IDisposable
	{
		/// <summary>
		/// Op adds every operator to the first program part of this project, and M adds every
		/// marker there.
		/// </summary>
		readonly CProjekt projekt;
		/// <summary>
		/// Ein writes to the operands of di and Aus reads the operands of dout.
		/// </summary>
		readonly IModul di, dout;

		public SimulationTests()
		{
			// Form1.form is static, so one window is reused across tests and a new one is made
			// only when none exists or the last one was disposed.
			if (Form1.form == null || Form1.form.IsDisposed)
				new Form1();
			Form1.form.Show();
			projekt = KompilierenTests.NeuesProjekt(out di, out dout);
			Modus(Form1.ProgModus.Programieren);
		}

		public void Dispose()
		{
			Modus(Form1.ProgModus.Programieren);
		}

		static void Modus(Form1.ProgModus modus)
		{
			// Selecting the mode in the combo box runs the window's own change handling. In
			// FehlerhaftesProgrammBleibtImProgrammieren that handling sets the selection back to
			// programming.
			Form1.form.comboBoxItem_Modus.SelectedItem = modus;
		}

		IOperator Op(int id, params Operand[] operanden)
		{
			return Op(null, id, operanden);
		}

		/// <summary>fügt den Operator vor vor ein (null: am Ende) und verbindet seine Parameter der Reihe nach</summary>
		IOperator Op(TreeItem vor, int id, params Operand[] operanden)
		{
			IOperator op = OperatorList.GetOperator(id);
			projekt.AddOperator(op, (IProgrammTeil)projekt.GetIProgrammTeilList()[0], vor);
			// A null entry leaves that parameter unconnected, so position i in operanden always
			// matches parameter i.
			for (int i = 0; i < operanden.Length; i++)
				if (operanden[i] != null)
					Parameter(op, i).SetOperand(operanden[i]);
			return op;
		}

		/// <summary>Parameter i des Operators; nach den sichtbaren die optionalen</summary>
		static TreeItem Parameter(IOperator op, int i)
		{
			ArrayList optional = (ArrayList)typeof(Operator).GetField("OptionalItems", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(op);
			// For example, an operator with three visible nodes maps i = 3 to optional[0]. This is
			// how a parameter is reached after AddInput, or a hysteresis value is set.
			return (TreeItem)(i < op.Nodes.Count ? op.Nodes[i] : optional[i - op.Nodes.Count]);
		}

		Merker M()
		{
			Merker m = projekt.NewMerker();
			// Registering the marker gives it the WertIndex that Setze and the assertions use to
			// index Abarbeitung.Merker.
			projekt.AddMerker((IProgrammTeil)projekt.GetIProgrammTeilList()[0], m);
			return m;
		}

		static Operand K(decimal wert)
		{
			return new ProgrammKonstante((GFloat)wert);
		}

		static void Zyklen(int n, int ms)
		{
			// Each call is one cycle that advances the simulation clock by ms. The timer tests
			// count their times in these 100 ms steps.
			for (int i = 0; i < n; i++)
				Form1.form.SimulationsZyklus(ms);
		}

		void Ein(int k, bool wert)
		{
			di.GetOperand(k).SetWert((GFloat)wert);
		}

		decimal Aus(int k)
		{
			// The result is a decimal, so appending it to a string gives "0" or "1". The pattern
			// assertions are built this way.
			return dout.GetOperand(k).Wert;
		}

		static void Setze(Merker m, decimal wert)
		{
			// The marker's raw standard-float bits are written into the runtime array, and the
			// next cycle reads them from there.
			Abarbeitung.Merker[m.WertIndex] = ((GFloat)wert).ToStdFloat();
		}

		static ModControl Knopf(IModul modul, int k)
		{
			return modul.FindWertItem(modul.GetOperand(k)).control;
		}

		/// <summary>ein Eintrag des Projekt-Menüs, nach dem Öffnen des Menüs</summary>
		static ToolStripMenuItem ProjektMenü(string name)
		{
			// The project menu is found by its position, so reordering the main menu breaks this
			// lookup.
			ToolStripMenuItem menü = (ToolStripMenuItem)Form1.form.MainMenuStrip.Items[3];
			// Opening and closing the drop-down runs the menu's opening handling before Enabled is
			// read.
			menü.ShowDropDown();
			menü.HideDropDown();
			return (ToolStripMenuItem)menü.DropDownItems[name];
		}

		static ForcenViewContent ForcenAnsicht
		{
			get { return (ForcenViewContent)typeof(Form1).GetField("forcenView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form1.form); }
		}

		[Fact]
		public void SimulationLäuftImTaktDesHauptfenstersUndZeigtDieWerte()
		{
			IOperator und = Op(10, dout.GetOperand(0), di.GetOperand(0), di.GetOperand(1));
			Modus(Form1.ProgModus.Simulation);
			Assert.Equal(Form1.ProgModus.Simulation, projekt.progModus);
			Assert.True(Form1.form.fSimulationLauft);

			Ein(0, true);
			Ein(1, true);
			// Here the window's own clock drives the simulation, not Zyklen. The loop pumps
			// messages for at most about 2 s (100 × 20 ms) until output 0 becomes nonzero.
			for (int i = 0; i < 100 && Aus(0) == 0; i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			Assert.Equal(1m, Aus(0));
			Assert.EndsWith("(true)", Parameter(und, 0).label.Text);
			Assert.Equal(1m, (decimal)Knopf(dout, 0).Value);

			Modus(Form1.ProgModus.Programieren);
			Assert.False(Form1.form.fSimulationLauft);
			// In programming mode the parameter's value label is hidden again.
			Assert.False(Parameter(und, 0).label.Visible);
		}

		[Fact]
		public void FehlerhaftesProgrammBleibtImProgrammieren()
		{
			// Only one input of und-style operator 10 is connected here. The answered dialog is
			// the one that comes when the switch to simulation fails.
			Op(10, dout.GetOperand(0), di.GetOperand(0));
			Dialogwaechter.Beantworte();
			Modus(Form1.ProgModus.Simulation);
			Assert.Equal(Form1.ProgModus.Programieren, projekt.progModus);
			Assert.Equal(Form1.ProgModus.Programieren, Form1.form.comboBoxItem_Modus.SelectedItem);
			Assert.False(Form1.form.fSimulationLauft);
		}

		[Fact]
		public void EingabeknöpfeSetzenDieEingängeUndAusgangsknöpfeDieAusgänge()
		{
			Op(10, dout.GetOperand(0), di.GetOperand(0), di.GetOperand(1));
			((TreeNode)di).Expand();
			((TreeNode)dout).Expand();
			Modus(Form1.ProgModus.Simulation);
			InputButton e0 = (InputButton)Knopf(di, 0), e1 = (InputButton)Knopf(di, 1);
			OutputButton a0 = (OutputButton)Knopf(dout, 0), a1 = (OutputButton)Knopf(dout, 1);

			e0.button.PerformClick();
			e1.button.PerformClick();
			Zyklen(1, 100);
			// After both input buttons are clicked, output 0 is true. Clicking e1 again turns
			// input 1 off, and output 0 falls.
			Assert.True((bool)a0.Value);
			e1.button.PerformClick();
			Zyklen(1, 100);
			Assert.False((bool)a0.Value);

			// The output button sets output 1 directly, even though no operator writes that
			// output.
			a1.button.PerformClick();
			Zyklen(1, 100);
			Assert.True((bool)a1.Value);
			Assert.Equal(1m, Aus(1));
		}

		[Fact]
		public void OnlineZeigtProzessabbildUndMerkerDerCPU()
		{
			Merker m = M();
			Op(0, m, di.GetOperand(2));
			using (new StandIn(""))
			{
				// The connection type and port are set before online mode is selected, because the
				// new CPUKommunikation is built from them.
				Form1.optionen.Verbindung = CPUKommunikation.KommunikationsArten.TCPIP;
				Form1.optionen.Port = "127.0.0.1";
				Form1.form.komm = new CPUKommunikation(Form1.optionen.Verbindung, Form1.optionen.Port);
				Modus(Form1.ProgModus.Online);
				// DI 2 = 1 (Standardfloat ab PA-Wort PAIndex + 2 * 2, Low zuerst); Merker = 7,5
				Assert.True(Form1.form.komm.SetCPUArray(CPUKommunikation.FeldTyp.PA, new ushort[] { 0xFC00, 0x2710 }, -1, di.PAIndex + 4));
				// Each marker value takes two words, so the marker's word offset is 2 * WertIndex.
				Assert.True(Form1.form.komm.SetCPUArray(CPUKommunikation.FeldTyp.Merker, new ushort[] { 0xFD00, 0x1D4C }, -1, 2 * m.WertIndex));

				Form1.form.fWatchSuspend = true;
				// While fWatchSuspend is set, CPUWerteLesen leaves the values unchanged, so DI 2
				// still reads 0.
				Form1.form.CPUWerteLesen();
				Assert.Equal(0m, (decimal)di.GetOperand(2).Wert);
				Form1.form.fWatchSuspend = false;
				Form1.form.CPUWerteLesen();
				Assert.True(Form1.form.fWatch);
				Assert.Equal(1m, (decimal)di.GetOperand(2).Wert);
				Assert.Equal(7.5m, (decimal)m.Wert);
				Assert.Equal(25.0m, (decimal)projekt.GetCPU().GetOperand(HardwareSpace.CPU.TempWertIndex).Wert);
				Modus(Form1.ProgModus.Programieren);
				Form1.form.komm.Close();
				// The connection is closed and replaced with a default instance, so later tests do
				// not use it.
				Form1.form.komm = new CPUKommunikation();
			}
		}

		[Fact]
		public void ForcenHältDenAusgangUndBleibtImProjekt()
		{
			Op(10, dout.GetOperand(0), di.GetOperand(0), di.GetOperand(1));
			Modus(Form1.ProgModus.Simulation);
			Ein(0, true);
			Ein(1, true);
			Zyklen(1, 100);

			// The first entry of the operand's context menu opens forcing for that operand in the
			// docked view.
			dout.GetOperand(0).GetOperandContextMenu().MenuItems[0].PerformClick();
			ForcenControl forcen = (ForcenControl)ForcenAnsicht.Controls[0];
			Assert.Same(dout.GetOperand(0), forcen.operand);
			((Button)forcen.Controls.Find("button1", false)[0]).PerformClick();
			Zyklen(3, 100);
			// Both inputs are true, yet the forced output stays 0 over three cycles.
			Assert.Equal(0m, Aus(0));

			Modus(Form1.ProgModus.Programieren);
			string datei = Path.GetTempFileName();
			using (Stream stream = File.Create(datei))
				new SoapFormatter().Serialize(stream, projekt);
			// The two No answers go to the dialogs that come up while the project is reopened.
			Dialogwaechter.Beantworte(DialogResult.No, DialogResult.No);
			Form1.form.ProjektÖffnen(datei);
			File.Delete(datei);
			// The reopened project holds new objects, so the output is looked up again by the
			// module's GrID. The forced state and its control must have been carried through the
			// saved file.
			Operand ausgang = Form1.form.projekt.FindModul(dout.GetGrID()).GetOperand(0);
			Assert.True(ausgang.IsForced);
			Assert.Same(ausgang, ((ForcenControl)ForcenAnsicht.Controls[0]).operand);

			((ForcenControl)ForcenAnsicht.Controls[0]).ContextMenu.MenuItems[0].PerformClick();
			Assert.False(ausgang.IsForced);
			Assert.Empty(ForcenAnsicht.Controls);
		}

		[Fact]
		public void GeforcterMerkerWirktAlsEingang()
		{
			Merker m = M();
			Op(0, dout.GetOperand(0), m);
			Op(0, m, di.GetOperand(0));
			Modus(Form1.ProgModus.Simulation);
			Form1.form.Forcen(m);
			NumericUpDown wert = (NumericUpDown)ForcenAnsicht.Controls[0].Controls.Find("numericUpDownMerker", false)[0];
			wert.Value = 1;
			for (int i = 0; i < 10; i++)
			{
				Application.DoEvents();	// das ForcenControl meldet den Wert nach 50 ms
				System.Threading.Thread.Sleep(20);
			}
			// Input 0 is false, so output 0 can only read 1 because the forced value of m is used
			// as the input.
			Zyklen(2, 100);
			Assert.Equal(1m, Aus(0));
			Assert.Equal(1m, (decimal)m.Wert);
			ForcenAnsicht.RemoveForced(m);
			Zyklen(2, 100);
			// Once the forcing is removed, the cycle writes m from input 0 again, and output 0
			// returns to 0.
			Assert.Equal(0m, Aus(0));
		}

		[Fact]
		public void AnalogerForcewertLiegtMitZahlenfeldUndEinheitImAngedocktenFenster()
		{
			IModul ui = ModulList.GetModul(0x0B04, 0);
			projekt.AddModul(ui);
			Modus(Form1.ProgModus.Simulation);
			Zyklen(1, 100);	// der Wert aus dem Prozessabbild behält seine Einheit
			Form1.form.Forcen(ui.GetOperand(0));
			Control zahl = ForcenAnsicht.Controls[0].Controls.Find("numericUpDownAnalog", false)[0];
			Assert.True(zahl.Visible);
			// The number field's right edge lies inside the docked window's client area, so the
			// field is not cut off.
			Assert.InRange(zahl.Right, 1, ForcenAnsicht.ClientSize.Width);
			Assert.Equal("V", ForcenAnsicht.Controls[0].Controls.Find("labelEinheit", true)[0].Text);
		}

		[Fact]
		public void HaftmerkerBehaltenIhrenWertÜberDenNeustartDerSimulation()
		{
			Merker haft = M(), normal = M();
			haft.Haftmerker = true;
			Op(18, haft, di.GetOperand(0));
			Op(18, normal, di.GetOperand(0));
			Modus(Form1.ProgModus.Simulation);
			Ein(0, true);
			Zyklen(3, 100);
			// With input 0 true, operator 18 adds one per cycle, so three cycles give 3.
			Assert.Equal(3m, (decimal)haft.Wert);

			Modus(Form1.ProgModus.Programieren);
			Modus(Form1.ProgModus.Simulation);
			Ein(0, true);
			Zyklen(1, 100);
			// The retained marker carries on from 3 to 4 after the restart. The normal marker
			// starts again and reaches 1.
			Assert.Equal(4m, (decimal)haft.Wert);
			Assert.Equal(1m, (decimal)normal.Wert);
		}

		[Fact]
		public void HaftmerkerwerteLassenSichZurücksetzen()
		{
			Merker haft = M();
			haft.Haftmerker = true;
			Op(18, haft, di.GetOperand(0));
			// Before any simulation run there are no retained values to reset, so the entry is
			// disabled.
			Assert.False(ProjektMenü("menuItemHaftmerkerReset").Enabled);
			Modus(Form1.ProgModus.Simulation);
			Ein(0, true);
			Zyklen(2, 100);
			Modus(Form1.ProgModus.Programieren);

			ToolStripMenuItem reset = ProjektMenü("menuItemHaftmerkerReset");
			Assert.True(reset.Enabled);
			reset.PerformClick();
			Assert.False(projekt.IsHaftmerkerWertInitialisiert);
			Modus(Form1.ProgModus.Simulation);
			Ein(0, true);
			Zyklen(1, 100);
			// After the reset the retained marker counts from zero again, so one cycle gives 1.
			Assert.Equal(1m, (decimal)haft.Wert);
		}

		[Fact]
		public void InDerSimulationGespeichertesProjektSimuliertNachDemÖffnen()
		{
			Op(10, dout.GetOperand(0), di.GetOperand(0), di.GetOperand(1));
			Modus(Form1.ProgModus.Simulation);
			string datei = Path.GetTempFileName();
			using (Stream stream = File.Create(datei))
				new SoapFormatter().Serialize(stream, projekt);
			Modus(Form1.ProgModus.Programieren);
			Dialogwaechter.Beantworte(DialogResult.No, DialogResult.No);
			Form1.form.ProjektÖffnen(datei);
			File.Delete(datei);
			// A project saved during simulation opens in programming mode, and must be switched
			// back before it simulates.
			Assert.Equal(Form1.ProgModus.Programieren, Form1.form.projekt.progModus);

			Modus(Form1.ProgModus.Simulation);
			IModul e = Form1.form.projekt.FindModul(di.GetGrID()), a = Form1.form.projekt.FindModul(dout.GetGrID());
			e.GetOperand(0).SetWert((GFloat)true);
			e.GetOperand(1).SetWert((GFloat)true);
			Zyklen(1, 100);
			Assert.Equal(1m, (decimal)a.GetOperand(0).Wert);
		}

		[Fact]
		public void ZeitrelaisZeigtInDerSimulationSeineRestzeit()
		{
			IOperator relais = Op(22, dout.GetOperand(0), new Konstante((GFloat)0.5m), di.GetOperand(0));
			Modus(Form1.ProgModus.Simulation);
			Ein(0, true);
			Zyklen(1, 100);
			Ein(0, false);
			Zyklen(3, 100);
			// The falling edge is seen in the first of the three cycles at time 0. Two more cycles
			// make 200 ms, which leaves 0.5 − 0.2 = 0.3 s, shown with a dot and a trailing "s".
			Assert.Equal(Form1.res.GetString("txt397") + "0.3s", ((IZeitFunktion)relais).GetRestzeitText());
		}

		[Fact]
		public void LogikUndVergleicheRechnenAusIhrenEingängen()
		{
			Merker x = M(), gleich = M(), größer = M();
			IOperator und = Op(10, dout.GetOperand(0), di.GetOperand(0), di.GetOperand(1));
			((LogicInputTreeItem)Parameter(und, 2)).InvertiereCallBack(null, null);
			Op(12, dout.GetOperand(1), di.GetOperand(0), di.GetOperand(1));
			Op(13, dout.GetOperand(2), di.GetOperand(0));
			Op(1, gleich, x, K(2));
			Op(3, größer, x, new Konstante((GFloat)1.5m));
			Modus(Form1.ProgModus.Simulation);

			Ein(0, true);
			Setze(x, 2);
			Zyklen(1, 100);
			Assert.Equal(new[] { 1m, 1m, 0m }, new[] { Aus(0), Aus(1), Aus(2) });
			// Compare results are stored as raw standard floats, GFloat.STDEINS or 0.
			Assert.Equal(GFloat.STDEINS, Abarbeitung.Merker[gleich.WertIndex]);
			Assert.Equal(GFloat.STDEINS, Abarbeitung.Merker[größer.WertIndex]);

			Ein(1, true);
			Setze(x, 1);
			Zyklen(1, 100);
			Assert.Equal(new[] { 0m, 0m, 0m }, new[] { Aus(0), Aus(1), Aus(2) });
			Assert.Equal(0u, Abarbeitung.Merker[gleich.WertIndex]);
			Assert.Equal(0u, Abarbeitung.Merker[größer.WertIndex]);
		}

		[Fact]
		public void ArithmetikUndZuweisungRechnenImStandardfloat()
		{
			Merker summe = M(), quotient = M(), null0 = M(), a = M(), b = M();
			IOperator plus = Op(14, summe, K(1.5m), K(2));
			((Operator)plus).AddInput(1);
			// AddInput makes a third summand, which is reached as parameter 3 after the visible
			// nodes. The sum is 1.5 + 2 + 3.25 = 6.75.
			Parameter(plus, 3).SetOperand(new Konstante((GFloat)3.25m));
			Op(17, quotient, K(7), K(2));
			// Dividing by zero stores GFloat.MAXNR instead of failing.
			Op(17, null0, K(7), K(0));
			IOperator zuweisung = Op(0, a, summe);
			((TreeItem)zuweisung).popupMenu.MenuItems[((TreeItem)zuweisung).popupMenu.MenuItems.Count - 2].PerformClick();
			Parameter(zuweisung, 1).SetOperand(b);
			Modus(Form1.ProgModus.Simulation);
			Zyklen(1, 100);

			Assert.Equal(6.75m, (decimal)summe.Wert);
			Assert.Equal(3.5m, (decimal)quotient.Wert);
			Assert.Equal(GFloat.MAXNR, Abarbeitung.Merker[null0.WertIndex]);
			Assert.Equal(6.75m, (decimal)a.Wert);
			Assert.Equal(6.75m, (decimal)b.Wert);
		}

		[Fact]
		public void ZeitrelaisSchaltenNachIhrerZeit()
		{
			Op(23, dout.GetOperand(0), K(1), di.GetOperand(0));
			Op(22, dout.GetOperand(1), K(0.5m), di.GetOperand(0));
			Op(26, dout.GetOperand(2), K(0.3m), K(0.2m));
			Modus(Form1.ProgModus.Simulation);
			Ein(0, true);
			string ip = "";
			// der Zyklus, der die Flanke sieht, ist der Zeitpunkt 0
			for (int i = 0; i <= 10; i++)
			{
				Zyklen(1, 100);
				ip += Aus(2);
				// Output 0 switches on at i = 10, which is 1 s after the edge cycle. Output 1 is
				// on at once and, after input 0 falls, goes off at i = 5, which is 0.5 s later.
				Assert.Equal(i == 10 ? 1m : 0m, Aus(0));
				Assert.Equal(1m, Aus(1));
			}
			// The pattern repeats every five cycles, which is 0.3 s + 0.2 s: two cycles on and
			// three off.
			Assert.Equal("11000110001", ip);

			Ein(0, false);
			for (int i = 0; i <= 5; i++)
			{
				Zyklen(1, 100);
				Assert.Equal(0m, Aus(0));
				Assert.Equal(i == 5 ? 0m : 1m, Aus(1));
			}
		}

		[Fact]
		public void TimerUndZeitschaltuhrLaufenMitDerSimulationsuhr()
		{
			Merker zeit = M();
			IOperator timer = Op(28, zeit, di.GetOperand(0), di.GetOperand(1));
			Zeitschaltuhr uhr = (Zeitschaltuhr)Op(30, dout.GetOperand(0));
			uhr.Zeit.Stunde = 12;
			uhr.Zeit.Minute = 0;
			uhr.Zeit.Sekunde = 0;
			Dialoghand.Bediene(f =>
			{
				((SimulationszeitDialog)f).checkBoxSystemzeit.Checked = false;
				((SimulationszeitDialog)f).dateTimePicker.Value = new System.DateTime(2024, 5, 1, 11, 59, 59);
				// The simulation clock is set to one second before the switching time 12:00:00,
				// with system time turned off.
				Dialoghand.Knopf(f, "OK").PerformClick();
			});
			ProjektMenü("menuItemSimulationszeit").PerformClick();
			Dialoghand.Ende();
			Modus(Form1.ProgModus.Simulation);

			Ein(0, true);
			Zyklen(9, 100);
			Assert.Equal(0m, Aus(0));
			Zyklen(1, 100);
			// The first nine cycles reach only 0.9 s, and the tenth reaches 12:00:00. Ten more
			// cycles later the output is off again.
			Assert.Equal(1m, Aus(0));
			Zyklen(10, 100);
			Assert.Equal(0m, Aus(0));
			Assert.Equal(2m, (decimal)zeit.Wert);

			Ein(0, false);
			Zyklen(2, 100);
			// The timer holds its 2 s while input 0 is false, and input 1 resets it to 0.
			Assert.Equal(2m, (decimal)zeit.Wert);
			Ein(1, true);
			Zyklen(1, 100);
			Assert.Equal(0m, (decimal)zeit.Wert);
		}

		[Fact]
		public void ZählerUndFlankenReagierenAufSteigendeFlanken()
		{
			Merker zähler = M();
			Op(27, zähler, di.GetOperand(0), di.GetOperand(1), di.GetOperand(2));
			Op(38, dout.GetOperand(0), di.GetOperand(0));
			Op(45, dout.GetOperand(1), di.GetOperand(0), di.GetOperand(3));
			Op(46, dout.GetOperand(2), di.GetOperand(0));
			Modus(Form1.ProgModus.Simulation);

			string flanke = "", rs = "", t = "";
			foreach (bool ein in new[] { true, true, false, true, false, false })
			{
				Ein(0, ein);
				Zyklen(1, 100);
				flanke += Aus(0);
				rs += Aus(1);
				t += Aus(2);
			}
			Assert.Equal("100100", flanke);
			Assert.Equal("111111", rs);
			Assert.Equal("111000", t);
			// The count rises only on the two rising edges of input 0. Output 0 likewise pulses
			// only on those cycles.
			Assert.Equal(2m, (decimal)zähler.Wert);

			Ein(1, true);
			Ein(0, true);
			Ein(3, true);
			Zyklen(1, 100);
			// With input 1 true, the same rising edge lowers the count from 2 to 1. Input 3 clears
			// output 1, and input 2 then sets the count to 0.
			Assert.Equal(1m, (decimal)zähler.Wert);
			Assert.Equal(0m, Aus(1));
			Ein(2, true);
			Zyklen(1, 100);
			Assert.Equal(0m, (decimal)zähler.Wert);
		}

		[Fact]
		public void SprungÜberspringtOperatorenUndWhileWiederholtSie()
		{
			Merker übersprungen = M(), n = M(), weiter = M();
			Jump sprung = (Jump)Op(31, di.GetOperand(0));
			// Inserting before jumpLabel puts this operator between the jump and its label. It
			// runs only while input 0 is false, so its value stays at 2 once the jump is taken.
			Op(sprung.jumpLabel, 18, übersprungen, K(1));
			Op(5, weiter, n, K(5));
			Op(32, weiter);
			Op(18, n, K(1));
			Op(5, weiter, n, K(5));
			Op(35);
			Modus(Form1.ProgModus.Simulation);

			Zyklen(2, 100);
			Assert.Equal(2m, (decimal)übersprungen.Wert);
			Assert.Equal(5m, (decimal)n.Wert);
			Ein(0, true);
			Zyklen(2, 100);
			Assert.Equal(2m, (decimal)übersprungen.Wert);
		}

		[Fact]
		public void FensterUndÜberschreitungMitHysterese()
		{
			Merker x = M();
			Op(9, dout.GetOperand(0), x, K(5), K(10));
			IOperator over = Op(7, dout.GetOperand(1), x, K(10));
			Parameter(over, 3).SetOperand(K(5));
			Modus(Form1.ProgModus.Simulation);

			string fenster = "", über = "";
			foreach (decimal wert in new[] { 4m, 5m, 8m, 10m, 12m, 7m, 4m })
			{
				Setze(x, wert);
				Zyklen(1, 100);
				fenster += Aus(0);
				über += Aus(1);
			}
			// The window includes both bounds 5 and 10.
			Assert.Equal("0111010", fenster);
			// The output switches on only above 10, stays on at 7, and goes off at 4, below the
			// value 5 set on parameter 3.
			Assert.Equal("0000110", über);
		}
	}
}
