using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace EvtaVel
{
	/// <summary>
	/// zeigt ein fehlerhaftes Element, wenn sein Fehler in der Fehlerliste gewählt wird
	/// </summary>
	public interface IMakeError_Behandlung
	{
		void MakeErrorBehandlung(object sender, CMakeError error);
	}

	/// <summary>
	/// Fehler (fError) oder Warnung der Syntaxprüfung: container ist die Ansicht (oder das Projekt),
	/// baseErrorItem der Operator oder das Modul, subErrorItem der Parameter oder Wert
	/// </summary>
	public class CMakeError
	{
		public delegate void MakeErrorDialogInteractEventHandler(string result);

		/// <summary>
		/// das gemeinsame Hinweisfenster aller Fehler
		/// </summary>
		public static Form BaloonFenster = new Form();

		public string Fehlertext;
		public bool fError;
		public object Container, BaseErrorItem, SubErrorItem;
		private string[] optionen;
		private MakeErrorDialogInteractEventHandler handler;

		static CMakeError()
		{
			BaloonFenster.FormBorderStyle = FormBorderStyle.None;
			BaloonFenster.ShowInTaskbar = false;
			BaloonFenster.StartPosition = FormStartPosition.Manual;
			BaloonFenster.AutoSize = true;
			BaloonFenster.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			BaloonFenster.BackColor = SystemColors.Info;
		}

		public CMakeError(string fehlertext, bool fError, object container, object baseErrorItem, object subErrorItem)
			: this(fehlertext, fError, container, baseErrorItem, subErrorItem, null, null)
		{
		}

		/// <param name="optionen">Antworten, die das Hinweisfenster als Knöpfe anbietet; handler erhält die gewählte</param>
		public CMakeError(string fehlertext, bool fError, object container, object baseErrorItem, object subErrorItem, string[] optionen, MakeErrorDialogInteractEventHandler handler)
		{
			Fehlertext = fehlertext;
			this.fError = fError;
			Container = container;
			BaseErrorItem = baseErrorItem;
			SubErrorItem = subErrorItem;
			this.optionen = optionen;
			this.handler = handler;
		}

		/// <summary>
		/// zeigt den Fehlertext im Hinweisfenster unter dem fehlerhaften Element
		/// </summary>
		public void ShowBaloon()
		{
			BaloonFenster.Hide();
			BaloonFenster.Controls.Clear();
			FlowLayoutPanel inhalt = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true, Padding = new Padding(4) };
			inhalt.Controls.Add(new Label { Text = Fehlertext, AutoSize = true, MaximumSize = new Size(400, 0) });
			FlowLayoutPanel knöpfe = new FlowLayoutPanel { WrapContents = false, AutoSize = true };
			foreach (string option in optionen ?? new string[0])
			{
				Button knopf = new Button { Text = option, AutoSize = true };
				knopf.Click += delegate(object sender, EventArgs e)
				{
					BaloonFenster.Hide();
					handler(((Button)sender).Text);
				};
				knöpfe.Controls.Add(knopf);
			}
			inhalt.Controls.Add(knöpfe);
			BaloonFenster.Controls.Add(inhalt);

			TreeNode knoten = (SubErrorItem ?? BaseErrorItem) as TreeNode;
			Control ort = knoten != null ? knoten.TreeView : Container as Control;
			if (knoten != null && ort != null)
				knoten.EnsureVisible();
			BaloonFenster.Location = ort == null ? Cursor.Position : ort.PointToScreen(knoten == null ? Point.Empty : new Point(knoten.Bounds.Left, knoten.Bounds.Bottom));
			BaloonFenster.Owner = Form1.form;
			BaloonFenster.Show();
		}
	}

	/// <summary>
	/// die Fehler und Warnungen der letzten Syntaxprüfung
	/// </summary>
	public class CErrorList : List<CMakeError>
	{
		/// <summary>
		/// Anzahl der Fehler (ohne Warnungen)
		/// </summary>
		public int Errors
		{
			get { return FindAll(delegate(CMakeError f) { return f.fError; }).Count; }
		}

		/// <summary>
		/// entfernt die Meldungen zu einem gelöschten Element
		/// </summary>
		public void RemoveItemsContaining(object item)
		{
			RemoveAll(delegate(CMakeError f) { return f.Container == item || f.BaseErrorItem == item || f.SubErrorItem == item; });
		}
	}
}
