using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace WatchDogPRO.Tests.Cpu
{
	/// <summary>
	/// Startet die Stand-in-CPU (stubs/CpuStandIn) als Kindprozess auf 127.0.0.1:5000 und beendet sie wieder.
	/// </summary>
	public sealed class StandIn : IDisposable
	{
		readonly Process prozess;
		/// <summary>die Zeilen, die die Stand-in-CPU ausgibt</summary>
		public readonly List<string> Ausgabe = new List<string>();

		public StandIn(string argumente)
		{
			string exe = Path.Combine(Path.GetDirectoryName(new Uri(typeof(StandIn).Assembly.CodeBase).LocalPath), "../../../stubs/CpuStandIn/bin/Debug/CpuStandIn.exe");
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" 5000 " + argumente);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			ManualResetEvent bereit = new ManualResetEvent(false);
			prozess = new Process { StartInfo = info };
			prozess.OutputDataReceived += delegate(object s, DataReceivedEventArgs e)
			{
				if (e.Data == null) return;
				lock (Ausgabe) Ausgabe.Add(e.Data);
				if (e.Data.StartsWith("CPU-Stand-in")) bereit.Set();
			};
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
	/// Bedient, solange er besteht, statt des Dialogwaechters die modalen Fenster: die Handlung füllt und schließt
	/// die ihren (true), die übrigen werden abgebrochen.
	/// </summary>
	public sealed class Ausfüller : IDisposable
	{
		readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
		readonly System.Windows.Forms.Timer wächter = (System.Windows.Forms.Timer)typeof(Editor.Dialogwaechter).GetField("timer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		readonly List<Form> erledigt = new List<Form>();

		public Ausfüller(Func<Form, bool> handlung)
		{
			if (wächter != null) wächter.Stop();
			timer.Tick += delegate
			{
				List<Form> offen = new List<Form>();
				foreach (Form f in Application.OpenForms) offen.Add(f);
				foreach (Form f in offen)
					if (f.Modal && f.Visible && !erledigt.Contains(f))
					{
						erledigt.Add(f);
						if (!handlung(f)) f.DialogResult = DialogResult.Cancel;
					}
			};
			timer.Start();
		}

		public static Ausfüller PIN(string pin)
		{
			return new Ausfüller(f =>
			{
				if (!(f is EvtaVel.Dialoge.PINDialog)) return false;
				foreach (Control c in f.Controls) if (c is TextBox) c.Text = pin;
				f.DialogResult = DialogResult.OK;
				return true;
			});
		}

		public void Dispose()
		{
			timer.Dispose();
			if (wächter != null) wächter.Start();
		}
	}
}
