using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Be.Windows.Forms;
using EvtaVel;
using EvtaVel.Controls;
using EvtaVel.CpuComm;
using EvtaVel.Dialoge;
using HardwareSpace;
using ProgrammSpace;
using WatchDogPRO.Tests.Editor;
using Xunit;
using FeldTyp = EvtaVel.CpuComm.CPUKommunikation.FeldTyp;

namespace WatchDogPRO.Tests.Cpu
{
	/// <summary>
	/// Die Jobs des CPU-Menüs gegen die Stand-in-CPU (TCP/IP auf 127.0.0.1).
	/// </summary>
	public class CPUTests
	{
		static void Klick(string text)
		{
			ToolStripMenuItem cpu = (ToolStripMenuItem)Feld(Form1.form, "menuCPU");
			foreach (ToolStripItem item in cpu.DropDownItems)
				if (item.Text.Replace("&", "") == text)
				{
					item.PerformClick();
					return;
				}
			Assert.True(false, text);
		}

		static object Feld(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		static string Statuszeile
		{
			get { return ((ToolStripStatusLabel)Feld(Form1.form, "statusLabelCPU")).Text; }
		}

		static string Text(string key)
		{
			return Form1.res.GetString(key).Replace("\\n", "\n");
		}

		static Form1 Verbinden()
		{
			Form1 form = new Form1();
			Form1.optionen.Verbindung = CPUKommunikation.KommunikationsArten.TCPIP;
			Form1.optionen.Port = "127.0.0.1";
			Klick("Verbinden");
			return form;
		}

		/// <summary>CPU, G2DI 1, G2DO 1 und ein UND: DO1 = DI1 und DI2</summary>
		static CProjekt Projekt(out IModul cpu)
		{
			CProjekt projekt = new CProjekt();
			Form1.form.ProjektAnzeigen(projekt);
			projekt.AddModul(cpu = ModulList.GetModul(0x0001, 0));
			IModul di = ModulList.GetModul(0x0301, 0), dout = ModulList.GetModul(0x0401, 0);
			projekt.AddModul(di);
			projekt.AddModul(dout);
			Operator(projekt, 10, dout.GetOperand(0), di.GetOperand(0), di.GetOperand(1));
			return projekt;
		}

		static IOperator Operator(CProjekt projekt, int id, params Operand[] operanden)
		{
			IOperator op = OperatorList.GetOperator(id);
			projekt.AddOperator(op, (IProgrammTeil)projekt.GetIProgrammTeilList()[0], null);
			for (int i = 0; i < operanden.Length; i++)
				((TreeItem)((TreeItem)op).Nodes[i]).SetOperand(operanden[i]);
			return op;
		}

		static ushort[] Programm(IProjekt projekt)
		{
			ushort[] pa, konfig, programm, dlTexte;
			uint[] konstanten;
			Assert.True(projekt.Kompilieren(out pa, out konfig, out programm, out konstanten, out dlTexte));
			return programm;
		}

		static ushort[] AusDerCPU(FeldTyp typ, int anfang, int länge)
		{
			ushort[] worte = new ushort[länge];
			Assert.Equal(CommERROR.ERRORs.OK, Form1.form.komm.GetPartOfCPUArray(typ, ref worte, 0, 1000, anfang, länge, CPUKommunikation.CompletedInfo.Ausgabe.Still).errorState);
			return worte;
		}

		/// <summary>lädt das Projekt in die CPU und startet sie nicht</summary>
		static void Laden()
		{
			Dialogwaechter.Beantworte(DialogResult.No);
			Klick("Projekt in die CPU laden");
		}

		[Fact]
		public void VerbindenZeigtDenZustandFragtDenFehlendenPINUndSetztEinenNeuen()
		{
			using (new StandIn("--pin 1234"))
			{
				Form1 form;
				using (Ausfüller.PIN("1234"))
					form = Verbinden();
				Assert.True(form.komm.online);
				Assert.False(form.komm.Status.PINCodeFehlt);
				Assert.Equal("Stop", Statuszeile);

				using (Ausfüller.PIN("4321"))
					Klick("PIN-Code ändern...");
				Assert.Equal(0x8000 | 4321, AusDerCPU(FeldTyp.PINCode, 0, 1)[0]);

				Klick("Trennen");
				Assert.False(form.komm.online);
				Assert.Equal("Offline", Statuszeile);
				form.Dispose();
			}
		}

		[Fact]
		public void VerbindenAnEinerNeuenSchnittstelleWechseltDenPort()
		{
			using (new StandIn(""))
			using (Form1 form = Verbinden())
			{
				CPUKommunikation komm = form.komm;
				Form1.optionen.Port = "localhost";
				Klick("Verbinden");
				Assert.Same(komm, form.komm);
				Assert.True(form.komm.online);
				Assert.Equal("Stop", Statuszeile);
				Klick("Trennen");
			}
		}

		[Fact]
		public void ProjektLädtInDieCPUMitDenFragenNachStopUndRun()
		{
			using (new StandIn(""))
			using (Form1 form = Verbinden())
			{
				IModul cpu;
				CProjekt projekt = Projekt(out cpu);
				Klick("Run");
				Assert.Equal("Run", Statuszeile);

				Dialogwaechter.Beantworte(DialogResult.Yes, DialogResult.Yes);
				Klick("Projekt in die CPU laden");

				Assert.Equal(2, Dialogwaechter.Gezeigt.Count);
				Assert.Contains(Text("txt18"), Dialogwaechter.Gezeigt[0]);
				Assert.Contains(Text("txt22"), Dialogwaechter.Gezeigt[1]);
				ushort[] programm = Programm(projekt);
				Assert.Equal(programm, AusDerCPU(FeldTyp.Programm, 0, programm.Length));
				Assert.Equal(projekt.GetBenötigteModule(), AusDerCPU(FeldTyp.BenötigteModule, 0, 400));
				Assert.Equal("Run", Statuszeile);
				Klick("Trennen");
			}
		}

		[Fact]
		public void ProjektAusDerCPUHatDieselbenOperatorenUndModule()
		{
			using (new StandIn(""))
			using (Form1 form = Verbinden())
			{
				IModul cpu;
				CProjekt original = Projekt(out cpu);
				Operator(original, 22, cpu.GetOperand(4), new Konstante((GFloat)2.5), cpu.GetOperand(0));
				original.Eigenschaften.Titel = "Pumpenstation";
				Laden();

				Dialogwaechter.Beantworte(DialogResult.No);
				Klick("Projekt aus der CPU lesen");

				Assert.NotSame(original, form.projekt);
				Assert.Equal("Pumpenstation", form.projekt.Eigenschaften.Titel);
				Assert.Equal(original.GetBenötigteModule(), form.projekt.GetBenötigteModule());
				Assert.Equal(Programm(original), Programm(form.projekt));
				Klick("Trennen");
			}
		}

		[Fact]
		public void HardwareEinlesenErgänztDieModuleUndBietetFehlendeZumEntfernenAn()
		{
			using (new StandIn("--module 0x0301,0x0401"))
			using (Form1 form = Verbinden())
			using (new Ausfüller(f => Knopf(f, "entfernen") != null && Klicke(Knopf(f, "entfernen"))))
			{
				form.projekt.AddModul(ModulList.GetModul(0x0001, 0));
				form.projekt.AddModul(ModulList.GetModul(0x0405, 0));

				Klick("Hardware einlesen");

				Assert.NotNull(form.projekt.FindModul(0x0301));
				Assert.NotNull(form.projekt.FindModul(0x0401));
				Assert.Null(form.projekt.FindModul(0x0405));
				Assert.Equal(3, form.projekt.GetModulCount());
				Klick("Trennen");
			}
		}

		static Button Knopf(Control c, string wert)
		{
			foreach (Control k in c.Controls)
			{
				Button b = k is Button && (k.Tag as string) == wert ? (Button)k : Knopf(k, wert);
				if (b != null) return b;
			}
			return null;
		}

		static bool Klicke(Button knopf)
		{
			knopf.PerformClick();
			return true;
		}

		[Fact]
		public void ForcenImOnlineModusSchreibtDasForceArrayDerCPU()
		{
			using (new StandIn(""))
			using (Form1 form = Verbinden())
			{
				IModul cpu;
				IModul dout = Projekt(out cpu).FindModul(0x0401);
				form.Show();
				form.comboBoxItem_Modus.SelectedItem = Form1.ProgModus.Online;
				dout.GetOperand(0).GetOperandContextMenu().MenuItems[0].PerformClick();
				ForcenControl forcen = (ForcenControl)((Control)Feld(form, "forcenView")).Controls[0];
				((Button)forcen.Controls.Find("button1", false)[0]).PerformClick();
				// 1 Eintrag: PA-Wort des Ausgangs (PAIndex + 2 * WertIndex 0), Wert 1,0 als Standardfloat
				Assert.Equal(new ushort[] { 1, dout.PAIndex, 0, 0xFC00, 0x2710 }, AusDerCPU(FeldTyp.ForceArray, 0, 5));

				forcen.ContextMenu.MenuItems[0].PerformClick();
				Assert.Equal(0, AusDerCPU(FeldTyp.ForceArray, 0, 1)[0]);
				form.comboBoxItem_Modus.SelectedItem = Form1.ProgModus.Programieren;
				Klick("Trennen");
			}
		}

		[Fact]
		public void RunStopUndResetSchaltenDieCPUUndResetLöschtIhrenFehler()
		{
			using (new StandIn("--fehler 8"))
			using (Form1 form = Verbinden())
			{
				Assert.Contains(Text("CPUFehlerText0"), Statuszeile);
				Klick("Run");
				Assert.True(form.komm.Status.Run);
				Assert.StartsWith("Run", Statuszeile);
				Klick("Stop");
				Assert.False(form.komm.Status.Run);
				Klick("Reset");
				Assert.Equal("Stop", Statuszeile);
				Klick("Trennen");
			}
			File.Delete(Path.Combine(Application.StartupPath, "CPUErrorLog.txt"));
		}

		[Fact]
		public void CPUWerteZeigenDieWerteDerCPU()
		{
			using (new StandIn(""))
			using (Form1 form = Verbinden())
			{
				Dictionary<string, string> werte = new Dictionary<string, string>();
				using (new Ausfüller(f =>
				{
					if (!(f is CPUWerte)) return false;
					foreach (string name in new[] { "label1a", "label4a", "label5a", "label6a", "label8a", "label17a", "label16a", "textBox1", "labelMMCFeld" })
						werte[name] = f.Controls.Find(name, true)[0].Text;
					return false;
				}))
					Klick("CPU-Werte...");
				Assert.Equal("RemoteStop", werte["label1a"]);
				Assert.Equal(24.0m.ToString("N1") + "V", werte["label4a"]);
				Assert.Equal(3.0m.ToString("N2") + "V", werte["label5a"]);
				Assert.Equal(0.12m.ToString("N3") + "A", werte["label6a"]);
				Assert.Equal(25.0m.ToString("N1") + "°C", werte["label8a"]);
				Assert.Equal(3.2m + " ms", werte["label17a"]);
				Assert.Equal("5678901234", werte["label16a"]);
				Assert.Equal(Text("txt216"), werte["textBox1"]);
				Assert.Equal(Text("txt330"), werte["labelMMCFeld"].TrimEnd());
				Klick("Trennen");
			}
		}

		[Fact]
		public void TestdialogZeigtDasTestarrayDerCPU()
		{
			using (new StandIn(""))
			using (Form1 form = Verbinden())
			{
				form.komm.SetCPUArray(FeldTyp.TestArray, new ushort[] { 0x1234, 0xABCD }, -1, 100);
				List<byte> gezeigt = new List<byte>();
				Icon icon = null;
				using (new Ausfüller(f =>
				{
					if (!(f is TestDialog)) return false;
					icon = f.Icon;
					IByteProvider bytes = ((HexBox)f.Controls.Find("hexBox1", true)[0]).ByteProvider;
					for (long i = 0; i < bytes.Length; i++) gezeigt.Add(bytes.ReadByte(i));
					return false;
				}))
					Klick("Test-Array...");
				Assert.Equal(16, icon.Width);
				Assert.Equal(372, gezeigt.Count);
				Assert.Equal(new byte[] { 0x12, 0x34, 0xAB, 0xCD }, gezeigt.GetRange(200, 4).ToArray());
				Klick("Trennen");
			}
		}

		[Fact]
		public void AnlaufkurveKommtAusDemProgrammDerCPU()
		{
			using (new StandIn(""))
			using (Form1 form = Verbinden())
			{
				IModul cpu;
				CProjekt projekt = Projekt(out cpu);
				IOperator anlauf = Operator(projekt, 21, cpu.GetOperand(5), cpu.GetOperand(HardwareSpace.CPU.TempWertIndex), cpu.GetOperand(1));
				Laden();
				// die CPU hat 3 Messpunkte aufgezeichnet: Anzahl in Wort 18, Punkte ab Wort Länge-28
				int index = ((Operator)anlauf).CalculateProgrammIndex();
				Assert.True(form.komm.SetCPUArray(FeldTyp.Programm, new ushort[] { 3, 0, 20, 0, 22, 0, 27, 0 }, -1, index + 18));

				ZedGraph.PointPairList kurve = null;
				using (new Ausfüller(f =>
				{
					if (!(f is StartanlaufDialog)) return false;
					((MenuItem)Feld(f, "menuItemGetCurve")).PerformClick();
					kurve = (ZedGraph.PointPairList)((ZedGraph.LineItem)Feld(f, "curve")).Points;
					return false;
				}))
				{
					ContextMenu menü = anlauf.GetPopupMenu();
					menü.MenuItems[menü.MenuItems.Count - 1].PerformClick();
				}
				Assert.Equal(new double[] { 0.0, 1.0, 1.5 }, new[] { kurve[0].X, kurve[1].X, kurve[2].X });
				Assert.Equal(new double[] { 20, 22, 27 }, new[] { kurve[0].Y, kurve[1].Y, kurve[2].Y });
				Klick("Trennen");
			}
		}

		[Fact]
		public void ZeitrelaisZeigtOnlineDieRestzeitAusDerCPU()
		{
			using (new StandIn(""))
			using (Form1 form = Verbinden())
			{
				IModul cpu;
				CProjekt projekt = Projekt(out cpu);
				IOperator relais = Operator(projekt, 22, cpu.GetOperand(4), new Konstante((GFloat)20), cpu.GetOperand(0));
				Laden();
				ushort timer = AusDerCPU(FeldTyp.Programm, ((Operator)relais).CalculateProgrammIndex() + 18, 1)[0];
				Assert.True(form.komm.SetCPUArray(FeldTyp.Timerwerte, new ushort[] { 125, 0 }, -1, timer * 2));

				projekt.progModus = Form1.ProgModus.Online;
				string text = "";
				for (int i = 0; i < 200 && text == ""; i++)
				{
					text = ((IZeitFunktion)relais).GetRestzeitText();
					Application.DoEvents();
					System.Threading.Thread.Sleep(50);
				}
				Assert.Equal(Text("txt397") + "12.5s", text);
				projekt.progModus = Form1.ProgModus.Programieren;
				Klick("Trennen");
			}
		}

		[Fact]
		public void SchweigendeCPUGibtZeitüberschreitungUndDieVerbindungGehtDanachWeiter()
		{
			using (StandIn standIn = new StandIn(""))
			using (Form1 form = Verbinden())
			{
				ushort[] status = new ushort[4];
				// Trennen, während ein Aufruf auf die schweigende CPU wartet, gibt ihm einen Fehler zurück
				standIn.Anhalten(true);
				SynchronizationContext.Current.Post(delegate { Klick("Trennen"); }, null);
				Assert.NotEqual(CommERROR.ERRORs.OK, form.komm.GetCPUArray(FeldTyp.Status, ref status).errorState);
				standIn.Anhalten(false);
				Klick("Verbinden");

				standIn.Anhalten(true);
				CommERROR fehler = form.komm.GetCPUArray(FeldTyp.Status, ref status);
				Assert.Equal(CommERROR.ERRORs.TimeOut, fehler.errorState);
				Assert.Equal(Text("txt8"), fehler.ToString());
				standIn.Anhalten(false);
				Assert.Equal(CommERROR.ERRORs.OK, form.komm.GetCPUArray(FeldTyp.Status, ref status).errorState);
				Assert.Equal(2, status[0]);
				Klick("Trennen");
			}
		}

		[Fact]
		public void AntwortMitFalschemIndexWirdVerworfen()
		{
			TcpListener cpu = new TcpListener(IPAddress.Loopback, 5000);
			cpu.Start();
			new Thread(delegate()
			{
				using (TcpClient client = cpu.AcceptTcpClient())
				{
					// antwortet auf jede Anfrage mit 24 Worten 0x5555, aber für den Index dahinter
					NetworkStream s = client.GetStream();
					byte[] rx = new byte[100], tx = new byte[100];
					while (s.Read(rx, 0, 2) == 2 && s.Read(rx, 2, 2 * (rx[1] & 0x3F) + 1) > 0)
					{
						tx[0] = rx[0];
						tx[1] = 26;
						tx[2] = (byte)(rx[2] + 1);
						tx[3] = rx[3];
						for (int i = 4; i < 52; i++) tx[i] = 0x55;
						CRC.CRCsGenerieren(tx);
						s.Write(tx, 0, 55);
					}
				}
			}) { IsBackground = true }.Start();
			try
			{
				using (Form1 form = Verbinden())
				{
					Assert.True(form.komm.online);
					Assert.Equal(Text("txt10"), Statuszeile);
					ushort[] status = new ushort[4];
					Assert.Equal(CommERROR.ERRORs.IndexFehler, form.komm.GetCPUArray(FeldTyp.Status, ref status).errorState);
					Assert.Equal(new ushort[4], status);
					Klick("Trennen");
				}
			}
			finally
			{
				cpu.Stop();
			}
		}

		[Fact]
		public void LeseauftragOhneWorteBeendetDieVerbindungNicht()
		{
			using (new StandIn(""))
			using (Form1 form = Verbinden())
			{
				ushort[] leer = new ushort[0];
				Assert.Equal(CommERROR.ERRORs.OK, form.komm.GetCPUArray(FeldTyp.Status, ref leer).errorState);
				Klick("Run");
				Assert.Equal("Run", Statuszeile);
				Klick("Trennen");
			}
		}

		[Fact]
		public void WartendeAufträgeLaufenNachIhrerPriorität()
		{
			using (StandIn standIn = new StandIn(""))
			using (Form1 form = Verbinden())
			{
				ushort[] wort = { 1 };
				standIn.Anhalten(true);
				List<CPUKommunikation.CommInfo> aufträge = new List<CPUKommunikation.CommInfo>();
				aufträge.Add(form.komm.WriteCPUArray(FeldTyp.ForceArray, wort, 0, 1, 5000, CPUKommunikation.CompletedInfo.Ausgabe.Still, 0));
				Thread.Sleep(300);
				aufträge.Add(form.komm.WriteCPUArray(FeldTyp.Konfiguration, wort, 0, 1, -1, CPUKommunikation.CompletedInfo.Ausgabe.Still, 2));
				aufträge.Add(form.komm.WriteCPUArray(FeldTyp.Konstanten, wort, 0, 1, -1, CPUKommunikation.CompletedInfo.Ausgabe.Still, 0));
				aufträge.Add(form.komm.WriteCPUArray(FeldTyp.MMCTabelle, wort, 0, 1, -1, CPUKommunikation.CompletedInfo.Ausgabe.Still, 1));
				standIn.Anhalten(false);
				List<string> geschrieben = new List<string>();
				for (int i = 0; i < 100 && geschrieben.Count < 4; i++)
				{
					Thread.Sleep(50);
					lock (standIn.Ausgabe) geschrieben = standIn.Ausgabe.FindAll(z => z.StartsWith("Feld"));
				}
				Assert.Equal(new[] { "Feld 10 wird geschrieben", "Feld 4 wird geschrieben", "Feld 18 wird geschrieben", "Feld 8 wird geschrieben" }, geschrieben);
				Klick("Trennen");
			}
		}
	}
}
