// Stand-in for the outside docking library WeifenLuo.WinFormsUI.Docking (DockPanel Suite), which no
// package registry serves. Only the members that WatchDog PRO uses: a DockContent is a Form that
// Show(dockPanel, state) places into the DockPanel, docked left, right or bottom, or as a tab of the
// documents filling the middle.
using System;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
	[Flags]
	public enum DockAreas
	{
		Float = 1, DockLeft = 2, DockRight = 4, DockTop = 8, DockBottom = 16, Document = 32
	}

	public enum DockState
	{
		Unknown, Float, DockTop, DockLeft, DockBottom, DockRight, Document, Hidden
	}

	public class DockPanel : Panel
	{
		private readonly TabControl dokumente = new TabControl();

		public DockPanel()
		{
			dokumente.Dock = DockStyle.Fill;
			dokumente.SelectedIndexChanged += delegate { if (ActiveDocument != null) ActiveDocument.Activate(); };
			Controls.Add(dokumente);
		}

		public DockContent ActiveAutoHideContent { get; set; }

		public DockContent ActiveDocument
		{
			get { return dokumente.SelectedTab == null ? null : (DockContent)dokumente.SelectedTab.Tag; }
		}

		internal void Platzieren(DockContent inhalt, DockState state)
		{
			Entfernen(inhalt);
			inhalt.TopLevel = false;
			inhalt.FormBorderStyle = FormBorderStyle.None;
			// A Float state here becomes a document tab inside the panel, unlike DockPanel Suite,
			// which shows floating content in a separate float window.
			if (state == DockState.Document || state == DockState.Unknown || state == DockState.Float)
			{
				TabPage seite = new TabPage(inhalt.Text);
				seite.Tag = inhalt;
				inhalt.Dock = DockStyle.Fill;
				seite.Controls.Add(inhalt);
				dokumente.TabPages.Add(seite);
				dokumente.SelectedTab = seite;
				inhalt.TextChanged += delegate { seite.Text = inhalt.Text; };
			}
			else
			{
				inhalt.Dock = state == DockState.DockLeft ? DockStyle.Left : state == DockState.DockRight ? DockStyle.Right
					: state == DockState.DockTop ? DockStyle.Top : DockStyle.Bottom;
				if (inhalt.Dock == DockStyle.Left || inhalt.Dock == DockStyle.Right) inhalt.Width = Math.Max(inhalt.Width, 220);
				else inhalt.Height = Math.Min(Math.Max(inhalt.Height, 120), 200);
				Splitter trenner = new Splitter();
				trenner.Dock = inhalt.Dock;
				Controls.Add(trenner);
				Controls.Add(inhalt);
				trenner.Tag = inhalt;
				dokumente.SendToBack();
				dokumente.BringToFront();
			}
			inhalt.Visible = true;
		}

		internal void Entfernen(DockContent inhalt)
		{
			foreach (TabPage seite in dokumente.TabPages)
				if (seite.Tag == inhalt) { seite.Controls.Remove(inhalt); dokumente.TabPages.Remove(seite); seite.Dispose(); break; }
			foreach (Control c in Controls)
				if (c is Splitter && c.Tag == inhalt) { Controls.Remove(c); c.Dispose(); break; }
			if (inhalt.Parent == this) Controls.Remove(inhalt);
		}
	}

	public class DockContent : Form
	{
		public DockContent()
		{
			DockAreas = DockAreas.Document | DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom | DockAreas.Float;
		}

		/// <summary>
		/// CloseButton is only stored here and changes nothing, since this stub draws no close
		/// button on its tabs, unlike DockPanel Suite.
		/// </summary>
		public bool CloseButton { get; set; }
		public bool HideOnClose { get; set; }
		public DockAreas DockAreas { get; set; }
		public DockState ShowHint { get; set; }
		public DockPanel DockPanel { get; private set; }
		public DockState DockState { get; private set; }

		public void Show(DockPanel dockPanel)
		{
			Show(dockPanel, ShowHint == DockState.Unknown ? DockState.Document : ShowHint);
		}

		public void Show(DockPanel dockPanel, DockState dockState)
		{
			if (DockPanel == dockPanel && DockState == dockState && Parent != null)
			{
				// schon an seinem Platz: nur zeigen, als Dokument seine Seite wählen
				TabPage seite = Parent as TabPage;
				if (seite != null) ((TabControl)seite.Parent).SelectedTab = seite;
				Visible = true;
				return;
			}
			DockPanel = dockPanel;
			DockState = dockState;
			// DockAreas is never checked in this stub, so any state is accepted, unlike DockPanel
			// Suite, which throws for a state that the content's DockAreas does not allow.
			dockPanel.Platzieren(this, dockState);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (HideOnClose && e.CloseReason == CloseReason.UserClosing) { e.Cancel = true; Hide(); }
			base.OnFormClosing(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && DockPanel != null) DockPanel.Entfernen(this);
			base.Dispose(disposing);
		}
	}
}
