using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace WatchDogPRO.Tests.CPU
{
	/// <summary>
	/// Startet die Stand-in-CPU (stubs/CpuStandIn) als Kindprozess auf 127.0.0.1:5000 und beendet sie wieder.
	/// </summary>
	public sealed class StandIn : IDisposable
	{
		readonly Process prozess;

		public StandIn(string argumente)
		{
			string exe = Path.Combine(Path.GetDirectoryName(new Uri(typeof(StandIn).Assembly.CodeBase).LocalPath), "../../../stubs/CpuStandIn/bin/Debug/CpuStandIn.exe");
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" 5000 " + argumente);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			ManualResetEvent bereit = new ManualResetEvent(false);
			prozess = new Process { StartInfo = info };
			prozess.OutputDataReceived += delegate(object s, DataReceivedEventArgs e) { if (e.Data != null && e.Data.StartsWith("CPU-Stand-in")) bereit.Set(); };
			prozess.Start();
			prozess.BeginOutputReadLine();
			while (!bereit.WaitOne(100))
				if (prozess.HasExited) throw new Exception("Die Stand-in-CPU startet nicht (Port 5000 belegt?)");
		}

		/// <summary>hält die Stand-in-CPU an (sie antwortet nicht mehr) bzw. lässt sie weiterlaufen</summary>
		public void Anhalten(bool anhalten)
		{
			Process.Start("kill", (anhalten ? "-STOP " : "-CONT ") + prozess.Id).WaitForExit();
		}

		public void Dispose()
		{
			prozess.Kill();
			prozess.WaitForExit();
		}
	}

	/// <summary>
	/// Füllt modale Dialoge aus, bevor der Dialogwaechter sie beantwortet: als Nachrichtenfilter läuft er vor
	/// jedem Timer. Die Handlung gibt true zurück, wenn sie den Dialog erledigt hat.
	/// </summary>
	public sealed class Ausfüller : IMessageFilter, IDisposable
	{
		readonly Func<Form, bool> handlung;
		readonly List<Form> erledigt = new List<Form>();

		public Ausfüller(Func<Form, bool> handlung)
		{
			this.handlung = handlung;
			Application.AddMessageFilter(this);
		}

		public static Ausfüller PIN(string pin)
		{
			return new Ausfüller(f =>
			{
				if (!(f is EvtaVel.Dialoge.PINDialog)) return false;
				foreach (Control c in f.Controls) if (c is TextBox) c.Text = pin;
				return true;
			});
		}

		public bool PreFilterMessage(ref Message m)
		{
			List<Form> offen = new List<Form>();
			foreach (Form f in Application.OpenForms) offen.Add(f);
			foreach (Form f in offen)
				if (f.Modal && f.Visible && !erledigt.Contains(f) && handlung(f)) erledigt.Add(f);
			return false;
		}

		public void Dispose()
		{
			Application.RemoveMessageFilter(this);
		}
	}
}
