using System.Reflection;
using System.Windows.Forms;
using EvtaVel;
using EvtaVel.CpuComm;
using HardwareSpace;
using ProgrammSpace;
using WatchDogPRO.Tests.Editor;
using Xunit;
using FeldTyp = EvtaVel.CpuComm.CPUKommunikation.FeldTyp;

namespace WatchDogPRO.Tests.CPU
{
	/// <summary>
	/// Die Jobs des CPU-Menüs gegen die Stand-in-CPU (TCP/IP auf 127.0.0.1).
	/// </summary>
	public class CPUTests
	{
		static void Klick(string text)
		{
			ToolStripMenuItem cpu = (ToolStripMenuItem)typeof(Form1).GetField("menuCPU", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form1.form);
			foreach (ToolStripItem item in cpu.DropDownItems)
				if (item.Text.Replace("&", "") == text)
				{
					item.PerformClick();
					return;
				}
			Assert.True(false, text);
		}

		static string Statuszeile
		{
			get { return ((ToolStripStatusLabel)typeof(Form1).GetField("statusLabelCPU", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form1.form)).Text; }
		}

		static Form1 Verbinden()
		{
			Form1 form = new Form1();
			Form1.optionen.Verbindung = CPUKommunikation.KommunikationsArten.TCPIP;
			Form1.optionen.Port = "127.0.0.1";
			Klick("Verbinden");
			return form;
		}

		[Fact]
		public void VerbindenZeigtDenZustandUndFragtDenFehlendenPIN()
		{
			using (new StandIn("--pin 1234"))
			using (Ausfüller.PIN("1234"))
			{
				Dialogwaechter.Beantworte(DialogResult.OK);
				Form1 form = Verbinden();
				Assert.True(form.komm.online);
				Assert.False(form.komm.Status.PINCodeFehlt);
				Assert.Equal("Stop", Statuszeile);
				Klick("Trennen");
				Assert.False(form.komm.online);
				Assert.Equal("Offline", Statuszeile);
			}
		}
	}
}
