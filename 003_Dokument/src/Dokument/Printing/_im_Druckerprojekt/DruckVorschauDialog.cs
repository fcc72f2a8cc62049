/*
 * Print preview window: a toolstrip with back, page label, forward, zoom and close sits above a
 * DruckVorschauControl that fills the rest. The buttons only change the control's StartSeite, and
 * the label is refreshed solely from its StartSeiteChanged event. Zoom entries after the first are
 * parsed from their own text.
 */
using System;
using System.Windows.Forms;

namespace DruckUtilities
{
	/// <summary>
	/// Fenster der Druckvorschau: DruckVorschauControl mit Blättern, Seitenzähler und Zoom.
	/// </summary>
	public class DruckVorschauDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ToolStrip toolStrip;
		private System.Windows.Forms.ToolStripButton buttonZurück;
		private System.Windows.Forms.ToolStripLabel labelSeite;
		private System.Windows.Forms.ToolStripButton buttonVor;
		private System.Windows.Forms.ToolStripComboBox comboBoxZoom;
		private System.Windows.Forms.ToolStripButton buttonSchließen;
		private DruckVorschauControl vorschau;

		public DruckVorschauDialog()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.buttonZurück = new System.Windows.Forms.ToolStripButton();
			this.labelSeite = new System.Windows.Forms.ToolStripLabel();
			this.buttonVor = new System.Windows.Forms.ToolStripButton();
			this.comboBoxZoom = new System.Windows.Forms.ToolStripComboBox();
			this.buttonSchließen = new System.Windows.Forms.ToolStripButton();
			this.vorschau = new DruckVorschauControl();
			this.toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip
			// 
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.buttonZurück,
			this.labelSeite,
			this.buttonVor,
			new System.Windows.Forms.ToolStripSeparator(),
			this.comboBoxZoom,
			new System.Windows.Forms.ToolStripSeparator(),
			this.buttonSchließen});
			this.toolStrip.Name = "toolStrip";
			this.buttonZurück.Text = "<";
			this.buttonZurück.ToolTipText = "Vorige Seite";
			this.buttonZurück.Click += new System.EventHandler(this.buttonZurück_Click);
			this.buttonVor.Text = ">";
			this.buttonVor.ToolTipText = "Nächste Seite";
			this.buttonVor.Click += new System.EventHandler(this.buttonVor_Click);
			this.comboBoxZoom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxZoom.Items.AddRange(new object[] { "Ganze Seite", "50 %", "75 %", "100 %", "150 %", "200 %" });
			this.comboBoxZoom.SelectedIndex = 0;
			this.comboBoxZoom.SelectedIndexChanged += new System.EventHandler(this.comboBoxZoom_SelectedIndexChanged);
			this.buttonSchließen.Text = "Schließen";
			this.buttonSchließen.Click += new System.EventHandler(this.buttonSchließen_Click);
			// 
			// vorschau
			// 
			this.vorschau.Dock = System.Windows.Forms.DockStyle.Fill;
			this.vorschau.Name = "vorschau";
			this.vorschau.StartSeiteChanged += new System.EventHandler(this.vorschau_StartSeiteChanged);
			// 
			// DruckVorschauDialog
			// 
			this.ClientSize = new System.Drawing.Size(640, 720);
			this.Controls.Add(this.vorschau);
			this.Controls.Add(this.toolStrip);
			this.Name = "DruckVorschauDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Seitenansicht";
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Das Dokument der Vorschau; beim Setzen wird es in die Vorschau gedruckt.
		/// </summary>
		public DruckDokument Dokument
		{
			get { return vorschau.Dokument; }
			set { vorschau.Dokument = value; }
		}

		private void vorschau_StartSeiteChanged(object sender, System.EventArgs e)
		{
			// Shows 0 / 0 for an empty document, otherwise the one-based page: StartSeite 0 of 3
			// pages gives Seite 1 / 3.
			labelSeite.Text = string.Format("Seite {0} / {1}", vorschau.SeitenAnzahl > 0 ? vorschau.StartSeite + 1 : 0, vorschau.SeitenAnzahl);
		}

		private void buttonZurück_Click(object sender, System.EventArgs e)
		{
			vorschau.StartSeite--;
		}

		private void buttonVor_Click(object sender, System.EventArgs e)
		{
			vorschau.StartSeite++;
		}

		private void comboBoxZoom_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (comboBoxZoom.SelectedIndex == 0)
				vorschau.AutoZoom = true;
			else
				vorschau.Zoom = int.Parse(comboBoxZoom.Text.Split(' ')[0]) / 100d;
		}

		private void buttonSchließen_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
