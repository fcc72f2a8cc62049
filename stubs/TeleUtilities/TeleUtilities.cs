// Stand-in for the outside library TeleUtilities, which no package registry serves; written from the callers in
// 004_software. ReportDialog collects the messages, warnings and errors of a job and shows them as a list;
// FortschrittDialog is a modal progress dialog that runs Funktion on a worker thread, shows Titel and
// Beschreibung(), and has a cancel button.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace TeleUtilities.Windows.Forms
{
	public delegate string FortschrittBeschreibung();

	public delegate void FortschrittAbbrechen();

	public enum FortschrittDialogResultat { Fertig, Abbrechen, Ausnahme }

	public class ReportDialog
	{
		public readonly List<string> Einträge = new List<string>();

		public void AddMeldung(string text) { Einträge.Add("Meldung: " + text); }

		public void AddWarnung(string text) { Einträge.Add("Warnung: " + text); }

		public void AddFehler(string text) { Einträge.Add("Fehler: " + text); }

		public DialogResult ShowDialog(IWin32Window owner)
		{
			using (Form form = new Form { Text = "Report", Size = new Size(700, 400) })
			{
				ListBox liste = new ListBox { Dock = DockStyle.Fill, HorizontalScrollbar = true };
				foreach (string eintrag in Einträge)
					liste.Items.Add(eintrag.Replace("\r\n", " - "));
				form.Controls.Add(liste);
				return form.ShowDialog(owner);
			}
		}
	}

	public class FortschrittDialog : Form
	{
		private readonly Label text = new Label { Dock = DockStyle.Fill };
		private readonly Button abbrechen = new Button { Text = "Abbrechen", Dock = DockStyle.Bottom };
		private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
		private volatile FortschrittDialogResultat resultat;
		private Thread thread;

		public FortschrittDialog()
		{
			Size = new Size(450, 160);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ControlBox = false;
			Controls.Add(text);
			Controls.Add(abbrechen);
			abbrechen.Click += delegate
			{
				resultat = FortschrittDialogResultat.Abbrechen;
				abbrechen.Enabled = false;
				if (Abbrechen != null)
					Abbrechen();
			};
			timer.Tick += delegate
			{
				Text = Titel;
				if (Beschreibung != null)
					text.Text = Beschreibung();
				if (!thread.IsAlive)
				{
					timer.Stop();
					Close();
				}
			};
		}

		public string Titel { get; set; }

		public MethodInvoker Funktion { get; set; }

		public FortschrittBeschreibung Beschreibung { get; set; }

		public FortschrittAbbrechen Abbrechen { get; set; }

		public FortschrittDialogResultat Resultat { get { return resultat; } }

		public Exception Ausnahme { get; private set; }

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			thread = new Thread(Ausführen) { IsBackground = true };
			thread.Start();
			timer.Start();
		}

		private void Ausführen()
		{
			try
			{
				Funktion();
			}
			catch (Exception ex)
			{
				if (resultat != FortschrittDialogResultat.Abbrechen)
				{
					Ausnahme = ex;
					resultat = FortschrittDialogResultat.Ausnahme;
				}
			}
		}
	}
}
