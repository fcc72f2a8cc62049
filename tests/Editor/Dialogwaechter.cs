using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace WatchDogPRO.Tests.Editor
{
	/// <summary>
	/// Beantwortet in Tests die modalen Fenster (Meldungen, Dialoge), die der Editor öffnet, der Reihe nach
	/// mit den vorgegebenen Antworten (danach mit Abbrechen) und merkt sich ihre Titel und Texte.
	/// </summary>
	public static class Dialogwaechter
	{
		public static readonly List<string> Gezeigt = new List<string>();
		private static readonly Queue<DialogResult> antworten = new Queue<DialogResult>();
		private static Timer timer;

		public static void Beantworte(params DialogResult[] antwortenFolge)
		{
			Gezeigt.Clear();
			antworten.Clear();
			foreach (DialogResult a in antwortenFolge) antworten.Enqueue(a);
			if (timer == null)
			{
				timer = new Timer();
				timer.Interval = 50;
				timer.Tick += delegate
				{
					List<Form> offen = new List<Form>();
					foreach (Form f in Application.OpenForms) offen.Add(f);
					foreach (Form f in offen)
						if (f.Modal && f.Visible)
						{
							string text = f.Text;
							foreach (Control c in f.Controls) text += "|" + c.Text;
							FieldInfo meldung = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
							if (meldung != null) text += "|" + meldung.GetValue(f);
							Gezeigt.Add(text);
							f.DialogResult = antworten.Count > 0 ? antworten.Dequeue() : DialogResult.Cancel;
						}
				};
				timer.Start();
			}
		}
	}
}
