using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace WatchDogPRO.Tests.Hardware
{
	/// <summary>
	/// Bedient in Tests die modalen Dialoge der Reihe nach: füllt sie aus und drückt OK
	/// (ohne Schritt: Abbrechen); merkt sich ihre Titel.
	/// </summary>
	public static class Dialoghand
	{
		public static readonly List<string> Gezeigt = new List<string>();
		static readonly Queue<Action<Form>> schritte = new Queue<Action<Form>>();
		static Timer timer;

		public static void Bediene(params Action<Form>[] folge)
		{
			Gezeigt.Clear();
			schritte.Clear();
			foreach (Action<Form> s in folge) schritte.Enqueue(s);
			Wächter(false);
			if (timer != null) { timer.Start(); return; }
			timer = new Timer { Interval = 50 };
			timer.Tick += delegate
			{
				foreach (Form f in new List<Form>(EnumerateOpen()))
					if (f.Modal && f.Visible)
					{
						string text = f.Text;
						FieldInfo meldung = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
						if (meldung != null) text += "|" + meldung.GetValue(f);
						Gezeigt.Add(text);
						if (schritte.Count == 0) { f.DialogResult = DialogResult.Cancel; continue; }
						try { schritte.Dequeue()(f); }
						catch (Exception e) { Gezeigt.Add(e.Message); }
						if (f.DialogResult == DialogResult.None) f.DialogResult = DialogResult.Cancel;
					}
			};
			timer.Start();
		}

		/// <summary>gibt die modalen Fenster wieder dem Dialogwaechter der anderen Tests</summary>
		public static void Ende()
		{
			if (timer != null) timer.Stop();
			Wächter(true);
		}

		static void Wächter(bool an)
		{
			Timer t = (Timer)typeof(Editor.Dialogwaechter).GetField("timer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			if (t != null) t.Enabled = an;
		}

		static IEnumerable<Form> EnumerateOpen()
		{
			foreach (Form f in Application.OpenForms) yield return f;
		}

		/// <summary>beantwortet eine Meldung</summary>
		public static Action<Form> Antwort(DialogResult antwort)
		{
			return f => f.DialogResult = antwort;
		}

		/// <summary>setzt die Steuerelemente (Name, Beschriftung davor oder Nummer der Eingabe) und drückt OK</summary>
		public static Action<Form> OK(params object[] nameWert)
		{
			return f =>
			{
				for (int i = 0; i < nameWert.Length; i += 2)
					Setze(f, nameWert[i], nameWert[i + 1]);
				Knopf(f, "OK").PerformClick();
			};
		}

		/// <summary>das Steuerelement mit diesem Namen oder hinter der Beschriftung mit diesem Text</summary>
		static void Setze(Form f, object name, object wert)
		{
			Control c = null;
			int n = name is int ? (int)name : -1;
			foreach (Control k in f.Controls)
				if (!(k is Label || k is Button) && n-- == 0) c = k;
			Control[] gefunden = name is string ? f.Controls.Find((string)name, true) : new Control[0];
			if (gefunden.Length > 0) c = gefunden[0];
			for (int i = 0; c == null; i++)
				if (f.Controls[i] is Label && f.Controls[i].Text == (string)name) c = f.Controls[i + 1];
			if (c is NumericUpDown) ((NumericUpDown)c).Value = Convert.ToDecimal(wert);
			else if (c is ListControl) ((ListControl)c).SelectedIndex = (int)wert;
			else c.Text = (string)wert;
		}

		public static Button Knopf(Form f, string text)
		{
			foreach (Control c in f.Controls)
				if (c is Button && (c.Text == text || c.Name == text)) return (Button)c;
			throw new ArgumentException(text);
		}
	}
}
