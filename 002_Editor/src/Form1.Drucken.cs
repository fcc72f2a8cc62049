/*
 * Prints the project documentation. It inserts page setup, preview and print entries into the
 * Datei menu. Preview and print each rebuild drucker's job list from the current project before
 * showing their dialog. Page setup works on drucker.Dokument without rebuilding the jobs.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using DruckUtilities;
using DruckUtilities.ProjektDrucker;
using ZenlaDor.DruckAufträge;
using ZenlaDor.DruckAufträge.Grundformen;

namespace EvtaVel
{
	// Hauptfenster: Drucken der Projektdokumentation
	public partial class Form1
	{
		/// <summary>
		/// Shared by all three dialogs through its Dokument, so page settings made in the setup
		/// dialog carry over to preview and print.
		/// </summary>
		public Drucker drucker;

		private void InitializeDrucken()
		{
			drucker = new Drucker();
			ToolStripItem[] items = {
				new ToolStripSeparator(),
				new ToolStripMenuItem("Seite &einrichten...", null, menuItemSeiteEinrichten_Click, "menuItemSeiteEinrichten"),
				new ToolStripMenuItem("Seiten&ansicht...", null, menuItemSeitenansicht_Click, "menuItemSeitenansicht"),
				new ToolStripMenuItem("&Drucken...", null, menuItemDrucken_Click, "menuItemDrucken") { ShortcutKeys = Keys.Control | Keys.P } };
			// The entries go just before the separator above Beenden. If that key is missing (-1)
			// or sits at index 0, i is negative and the entries are appended at the end.
			int i = menuDatei.DropDownItems.IndexOfKey("menuItemBeenden") - 1;	// vor den Trennstrich über Beenden
			if (i < 0)
				i = menuDatei.DropDownItems.Count;
			foreach (ToolStripItem item in items)
				menuDatei.DropDownItems.Insert(i++, item);
		}

		/// <summary>
		/// Baut die Druckaufträge des Projekts: Hardwareübersicht, Anschlussplan, Programmübersicht und
		/// das Programm (jeder Programmteil als Baum), jeder mit dem Kopf als Seitenauftrag.
		/// </summary>
		private void DruckaufträgeErstellen()
		{
			ArrayList teile = new ArrayList();
			// Program parts without nodes are left out; each printed part starts at its first root
			// node and uses the part's image list.
			foreach (TreeView teil in projekt.GetIProgrammTeilList())
				if (teil.Nodes.Count > 0)
					teile.Add(new TreeFull(teil.Nodes[0], teil.ImageList));
			DruckAuftrag[] aufträge = {
				new ÜbersichtHardware(projekt),
				new HardwareAnschlussplan(projekt, new DruckAuftrag[] { new HardwareAnschlussplanListe(projekt) }),
				new ÜbersichtProgramm(projekt),
				new ZenlaDor.DruckAufträge.Programm(projekt, (DruckAuftrag[])teile.ToArray(typeof(DruckAuftrag))) };
			// Cleared first so that repeated previews or prints do not pile up duplicate jobs.
			drucker.Liste.Clear();
			foreach (DruckAuftrag auftrag in aufträge)
			{
				// Each job gets its own new Kopf as its page job, built from the same project.
				auftrag.Seitenauftrag = new Kopf(projekt);
				drucker.Liste.Add(auftrag);
			}
		}

		private void menuItemSeiteEinrichten_Click(object sender, EventArgs e)
		{
			SeiteEinrichtenDialog dialog = new SeiteEinrichtenDialog();
			dialog.Dokument = drucker.Dokument;
			dialog.ShowDialog(this);
		}

		private void menuItemSeitenansicht_Click(object sender, EventArgs e)
		{
			DruckaufträgeErstellen();
			using (DruckVorschauDialog dialog = new DruckVorschauDialog())
			{
				dialog.Dokument = drucker.Dokument;
				dialog.ShowDialog(this);
			}
		}

		private void menuItemDrucken_Click(object sender, EventArgs e)
		{
			DruckaufträgeErstellen();
			DruckerAuswahlDialog dialog = new DruckerAuswahlDialog();
			dialog.Dokument = drucker.Dokument;
			// Printing happens only after the printer dialog returns OK.
			if (dialog.ShowDialog(this) == DialogResult.OK)
				drucker.Dokument.Print();
		}
	}
}
