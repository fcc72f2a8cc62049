/*
 * Bottom-docked list with one row per CMakeError, showing the kind and the message. FromList
 * rebuilds all rows and stores each error in its row's Tag. Selecting a row hands that error to
 * its Container, if the container implements IMakeError_Behandlung.
 */
using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace EvtaVel
{
	/// <summary>
	/// Fehler und Warnungen der Syntaxprüfung; Doppelklick zeigt das fehlerhafte Element in seiner Ansicht
	/// </summary>
	public class WarningsViewContent : DockContent
	{
		private ListView liste = new ListView();

		public WarningsViewContent()
		{
			liste.Dock = DockStyle.Fill;
			liste.View = View.Details;
			liste.FullRowSelect = true;
			liste.Columns.Add("Art", 70);
			liste.Columns.Add("Meldung", 800);
			liste.SelectedIndexChanged += new EventHandler(liste_SelectedIndexChanged);
			Controls.Add(liste);
			Text = Form1.res.GetString("Error");
			HideOnClose = true;
			ShowHint = DockState.DockBottom;
		}

		public void FromList(CErrorList fehlerListe)
		{
			liste.Items.Clear();
			foreach (CMakeError fehler in fehlerListe)
			{
				ListViewItem eintrag = liste.Items.Add(Form1.res.GetString(fehler.fError ? "Error" : "Warning"));
				// Line breaks become spaces so a multi-line message stays on one row.
				eintrag.SubItems.Add(fehler.Fehlertext.Replace("\n", " "));
				eintrag.Tag = fehler;
			}
		}

		private void liste_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The event also fires when the selection empties, for example when FromList clears
			// the items.
			if (liste.SelectedItems.Count == 0)
				return;
			CMakeError fehler = (CMakeError)liste.SelectedItems[0].Tag;
			if (fehler.Container is IMakeError_Behandlung)
				(fehler.Container as IMakeError_Behandlung).MakeErrorBehandlung(this, fehler);
		}
	}
}
