/*
 * A modal dialog that edits the properties of an EvtaVel project: title, version, editor, date,
 * company, description, company logo and the documentation flags. The Load handler copies the
 * values of Projekt.Eigenschaften into the controls, and buttonOK_Click writes them all back
 * before closing with DialogResult.OK. Cancel only closes the dialog, so the project stays
 * unchanged. A logo chosen through the file dialog is kept as a path in Pfad and shown as a
 * preview right away. It is loaded into the project only on OK. Both SetFirmenlogo overloads scale
 * and centre the preview in the same way.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZenlaDor
{
	public class EigenschaftenForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonAbbrechen;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPageAllgemein;
		private System.Windows.Forms.Label labelTitel;
		private System.Windows.Forms.TextBox textBoxTitel;
		private System.Windows.Forms.Label labelVersion;
		private System.Windows.Forms.TextBox textBoxVersion;
		private System.Windows.Forms.Label labelBearbeiter;
		private System.Windows.Forms.TextBox textBoxBearbeiter;
		private System.Windows.Forms.Label labelFirma;
		private System.Windows.Forms.TextBox textBoxFirma;
		private System.Windows.Forms.Label labelFirmenlogo;
		private System.Windows.Forms.Panel panelFirmenlogo;
		private System.Windows.Forms.PictureBox pictureBoxFirmenlogo;
		private System.Windows.Forms.TabPage tabPageDokumentation;
		private System.Windows.Forms.CheckBox checkBoxDokumentationAlles;
		private System.Windows.Forms.CheckBox checkBoxDokumentationÜbersicht;
		private System.Windows.Forms.Panel panelDokumentationDetails;
		private System.Windows.Forms.CheckBox checkBoxDokumentationProgramm;
		private System.Windows.Forms.CheckBox checkBoxDokumentationHardwareAnschlussplan;
		private System.Windows.Forms.Label labelFirmenlogoBild;
		private System.Windows.Forms.Label labelDatum;
		private System.Windows.Forms.DateTimePicker dateTimePickerDatum;
		private System.Windows.Forms.OpenFileDialog openFileDialogFirmenlogo;
		private System.Windows.Forms.Button buttonFirmenlogoEinfügen;
		private System.Windows.Forms.Button buttonFirmenlogoLöschen;
		private System.Windows.Forms.TabPage tabPageBeschreibung;
		private System.Windows.Forms.TextBox textBoxBeschreibung;
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public EigenschaftenForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EigenschaftenForm));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonAbbrechen = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPageAllgemein = new System.Windows.Forms.TabPage();
			this.dateTimePickerDatum = new System.Windows.Forms.DateTimePicker();
			this.labelDatum = new System.Windows.Forms.Label();
			this.buttonFirmenlogoLöschen = new System.Windows.Forms.Button();
			this.buttonFirmenlogoEinfügen = new System.Windows.Forms.Button();
			this.panelFirmenlogo = new System.Windows.Forms.Panel();
			this.labelFirmenlogoBild = new System.Windows.Forms.Label();
			this.pictureBoxFirmenlogo = new System.Windows.Forms.PictureBox();
			this.labelFirmenlogo = new System.Windows.Forms.Label();
			this.textBoxFirma = new System.Windows.Forms.TextBox();
			this.labelFirma = new System.Windows.Forms.Label();
			this.textBoxBearbeiter = new System.Windows.Forms.TextBox();
			this.labelBearbeiter = new System.Windows.Forms.Label();
			this.textBoxVersion = new System.Windows.Forms.TextBox();
			this.labelVersion = new System.Windows.Forms.Label();
			this.textBoxTitel = new System.Windows.Forms.TextBox();
			this.labelTitel = new System.Windows.Forms.Label();
			this.tabPageBeschreibung = new System.Windows.Forms.TabPage();
			this.textBoxBeschreibung = new System.Windows.Forms.TextBox();
			this.tabPageDokumentation = new System.Windows.Forms.TabPage();
			this.panelDokumentationDetails = new System.Windows.Forms.Panel();
			this.checkBoxDokumentationÜbersicht = new System.Windows.Forms.CheckBox();
			this.checkBoxDokumentationProgramm = new System.Windows.Forms.CheckBox();
			this.checkBoxDokumentationHardwareAnschlussplan = new System.Windows.Forms.CheckBox();
			this.checkBoxDokumentationAlles = new System.Windows.Forms.CheckBox();
			this.openFileDialogFirmenlogo = new System.Windows.Forms.OpenFileDialog();
			this.tabControl1.SuspendLayout();
			this.tabPageAllgemein.SuspendLayout();
			this.panelFirmenlogo.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxFirmenlogo)).BeginInit();
			this.tabPageBeschreibung.SuspendLayout();
			this.tabPageDokumentation.SuspendLayout();
			this.panelDokumentationDetails.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.AccessibleDescription = null;
			this.buttonOK.AccessibleName = null;
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.BackgroundImage = null;
			this.buttonOK.Font = null;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonAbbrechen
			// 
			this.buttonAbbrechen.AccessibleDescription = null;
			this.buttonAbbrechen.AccessibleName = null;
			resources.ApplyResources(this.buttonAbbrechen, "buttonAbbrechen");
			this.buttonAbbrechen.BackgroundImage = null;
			this.buttonAbbrechen.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonAbbrechen.Font = null;
			this.buttonAbbrechen.Name = "buttonAbbrechen";
			// 
			// tabControl1
			// 
			this.tabControl1.AccessibleDescription = null;
			this.tabControl1.AccessibleName = null;
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.BackgroundImage = null;
			this.tabControl1.Controls.Add(this.tabPageAllgemein);
			this.tabControl1.Controls.Add(this.tabPageBeschreibung);
			this.tabControl1.Controls.Add(this.tabPageDokumentation);
			this.tabControl1.Font = null;
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tabPageAllgemein
			// 
			this.tabPageAllgemein.AccessibleDescription = null;
			this.tabPageAllgemein.AccessibleName = null;
			resources.ApplyResources(this.tabPageAllgemein, "tabPageAllgemein");
			this.tabPageAllgemein.BackgroundImage = null;
			this.tabPageAllgemein.Controls.Add(this.dateTimePickerDatum);
			this.tabPageAllgemein.Controls.Add(this.labelDatum);
			this.tabPageAllgemein.Controls.Add(this.buttonFirmenlogoLöschen);
			this.tabPageAllgemein.Controls.Add(this.buttonFirmenlogoEinfügen);
			this.tabPageAllgemein.Controls.Add(this.panelFirmenlogo);
			this.tabPageAllgemein.Controls.Add(this.labelFirmenlogo);
			this.tabPageAllgemein.Controls.Add(this.textBoxFirma);
			this.tabPageAllgemein.Controls.Add(this.labelFirma);
			this.tabPageAllgemein.Controls.Add(this.textBoxBearbeiter);
			this.tabPageAllgemein.Controls.Add(this.labelBearbeiter);
			this.tabPageAllgemein.Controls.Add(this.textBoxVersion);
			this.tabPageAllgemein.Controls.Add(this.labelVersion);
			this.tabPageAllgemein.Controls.Add(this.textBoxTitel);
			this.tabPageAllgemein.Controls.Add(this.labelTitel);
			this.tabPageAllgemein.Font = null;
			this.tabPageAllgemein.Name = "tabPageAllgemein";
			this.tabPageAllgemein.UseVisualStyleBackColor = true;
			// 
			// dateTimePickerDatum
			// 
			this.dateTimePickerDatum.AccessibleDescription = null;
			this.dateTimePickerDatum.AccessibleName = null;
			resources.ApplyResources(this.dateTimePickerDatum, "dateTimePickerDatum");
			this.dateTimePickerDatum.BackgroundImage = null;
			this.dateTimePickerDatum.CalendarFont = null;
			this.dateTimePickerDatum.CustomFormat = null;
			this.dateTimePickerDatum.Font = null;
			this.dateTimePickerDatum.Name = "dateTimePickerDatum";
			// 
			// labelDatum
			// 
			this.labelDatum.AccessibleDescription = null;
			this.labelDatum.AccessibleName = null;
			resources.ApplyResources(this.labelDatum, "labelDatum");
			this.labelDatum.Font = null;
			this.labelDatum.Name = "labelDatum";
			// 
			// buttonFirmenlogoLöschen
			// 
			this.buttonFirmenlogoLöschen.AccessibleDescription = null;
			this.buttonFirmenlogoLöschen.AccessibleName = null;
			resources.ApplyResources(this.buttonFirmenlogoLöschen, "buttonFirmenlogoLöschen");
			this.buttonFirmenlogoLöschen.BackgroundImage = null;
			this.buttonFirmenlogoLöschen.Font = null;
			this.buttonFirmenlogoLöschen.Name = "buttonFirmenlogoLöschen";
			this.buttonFirmenlogoLöschen.Click += new System.EventHandler(this.buttonFirmenlogoLöschen_Click);
			// 
			// buttonFirmenlogoEinfügen
			// 
			this.buttonFirmenlogoEinfügen.AccessibleDescription = null;
			this.buttonFirmenlogoEinfügen.AccessibleName = null;
			resources.ApplyResources(this.buttonFirmenlogoEinfügen, "buttonFirmenlogoEinfügen");
			this.buttonFirmenlogoEinfügen.BackgroundImage = null;
			this.buttonFirmenlogoEinfügen.Font = null;
			this.buttonFirmenlogoEinfügen.Name = "buttonFirmenlogoEinfügen";
			this.buttonFirmenlogoEinfügen.Click += new System.EventHandler(this.buttonFirmenlogoEinfügen_Click);
			// 
			// panelFirmenlogo
			// 
			this.panelFirmenlogo.AccessibleDescription = null;
			this.panelFirmenlogo.AccessibleName = null;
			resources.ApplyResources(this.panelFirmenlogo, "panelFirmenlogo");
			this.panelFirmenlogo.BackgroundImage = null;
			this.panelFirmenlogo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelFirmenlogo.Controls.Add(this.labelFirmenlogoBild);
			this.panelFirmenlogo.Controls.Add(this.pictureBoxFirmenlogo);
			this.panelFirmenlogo.Font = null;
			this.panelFirmenlogo.Name = "panelFirmenlogo";
			// 
			// labelFirmenlogoBild
			// 
			this.labelFirmenlogoBild.AccessibleDescription = null;
			this.labelFirmenlogoBild.AccessibleName = null;
			resources.ApplyResources(this.labelFirmenlogoBild, "labelFirmenlogoBild");
			this.labelFirmenlogoBild.Font = null;
			this.labelFirmenlogoBild.Name = "labelFirmenlogoBild";
			// 
			// pictureBoxFirmenlogo
			// 
			this.pictureBoxFirmenlogo.AccessibleDescription = null;
			this.pictureBoxFirmenlogo.AccessibleName = null;
			resources.ApplyResources(this.pictureBoxFirmenlogo, "pictureBoxFirmenlogo");
			this.pictureBoxFirmenlogo.BackgroundImage = null;
			this.pictureBoxFirmenlogo.Font = null;
			this.pictureBoxFirmenlogo.ImageLocation = null;
			this.pictureBoxFirmenlogo.Name = "pictureBoxFirmenlogo";
			this.pictureBoxFirmenlogo.TabStop = false;
			// 
			// labelFirmenlogo
			// 
			this.labelFirmenlogo.AccessibleDescription = null;
			this.labelFirmenlogo.AccessibleName = null;
			resources.ApplyResources(this.labelFirmenlogo, "labelFirmenlogo");
			this.labelFirmenlogo.Font = null;
			this.labelFirmenlogo.Name = "labelFirmenlogo";
			// 
			// textBoxFirma
			// 
			this.textBoxFirma.AccessibleDescription = null;
			this.textBoxFirma.AccessibleName = null;
			resources.ApplyResources(this.textBoxFirma, "textBoxFirma");
			this.textBoxFirma.BackgroundImage = null;
			this.textBoxFirma.Font = null;
			this.textBoxFirma.Name = "textBoxFirma";
			// 
			// labelFirma
			// 
			this.labelFirma.AccessibleDescription = null;
			this.labelFirma.AccessibleName = null;
			resources.ApplyResources(this.labelFirma, "labelFirma");
			this.labelFirma.Font = null;
			this.labelFirma.Name = "labelFirma";
			// 
			// textBoxBearbeiter
			// 
			this.textBoxBearbeiter.AccessibleDescription = null;
			this.textBoxBearbeiter.AccessibleName = null;
			resources.ApplyResources(this.textBoxBearbeiter, "textBoxBearbeiter");
			this.textBoxBearbeiter.BackgroundImage = null;
			this.textBoxBearbeiter.Font = null;
			this.textBoxBearbeiter.Name = "textBoxBearbeiter";
			// 
			// labelBearbeiter
			// 
			this.labelBearbeiter.AccessibleDescription = null;
			this.labelBearbeiter.AccessibleName = null;
			resources.ApplyResources(this.labelBearbeiter, "labelBearbeiter");
			this.labelBearbeiter.Font = null;
			this.labelBearbeiter.Name = "labelBearbeiter";
			// 
			// textBoxVersion
			// 
			this.textBoxVersion.AccessibleDescription = null;
			this.textBoxVersion.AccessibleName = null;
			resources.ApplyResources(this.textBoxVersion, "textBoxVersion");
			this.textBoxVersion.BackgroundImage = null;
			this.textBoxVersion.Font = null;
			this.textBoxVersion.Name = "textBoxVersion";
			// 
			// labelVersion
			// 
			this.labelVersion.AccessibleDescription = null;
			this.labelVersion.AccessibleName = null;
			resources.ApplyResources(this.labelVersion, "labelVersion");
			this.labelVersion.Font = null;
			this.labelVersion.Name = "labelVersion";
			// 
			// textBoxTitel
			// 
			this.textBoxTitel.AccessibleDescription = null;
			this.textBoxTitel.AccessibleName = null;
			resources.ApplyResources(this.textBoxTitel, "textBoxTitel");
			this.textBoxTitel.BackgroundImage = null;
			this.textBoxTitel.Font = null;
			this.textBoxTitel.Name = "textBoxTitel";
			// 
			// labelTitel
			// 
			this.labelTitel.AccessibleDescription = null;
			this.labelTitel.AccessibleName = null;
			resources.ApplyResources(this.labelTitel, "labelTitel");
			this.labelTitel.Font = null;
			this.labelTitel.Name = "labelTitel";
			// 
			// tabPageBeschreibung
			// 
			this.tabPageBeschreibung.AccessibleDescription = null;
			this.tabPageBeschreibung.AccessibleName = null;
			resources.ApplyResources(this.tabPageBeschreibung, "tabPageBeschreibung");
			this.tabPageBeschreibung.BackgroundImage = null;
			this.tabPageBeschreibung.Controls.Add(this.textBoxBeschreibung);
			this.tabPageBeschreibung.Font = null;
			this.tabPageBeschreibung.Name = "tabPageBeschreibung";
			this.tabPageBeschreibung.UseVisualStyleBackColor = true;
			// 
			// textBoxBeschreibung
			// 
			this.textBoxBeschreibung.AcceptsReturn = true;
			this.textBoxBeschreibung.AcceptsTab = true;
			this.textBoxBeschreibung.AccessibleDescription = null;
			this.textBoxBeschreibung.AccessibleName = null;
			resources.ApplyResources(this.textBoxBeschreibung, "textBoxBeschreibung");
			this.textBoxBeschreibung.BackgroundImage = null;
			this.textBoxBeschreibung.Font = null;
			this.textBoxBeschreibung.Name = "textBoxBeschreibung";
			// 
			// tabPageDokumentation
			// 
			this.tabPageDokumentation.AccessibleDescription = null;
			this.tabPageDokumentation.AccessibleName = null;
			resources.ApplyResources(this.tabPageDokumentation, "tabPageDokumentation");
			this.tabPageDokumentation.BackgroundImage = null;
			this.tabPageDokumentation.Controls.Add(this.panelDokumentationDetails);
			this.tabPageDokumentation.Controls.Add(this.checkBoxDokumentationAlles);
			this.tabPageDokumentation.Font = null;
			this.tabPageDokumentation.Name = "tabPageDokumentation";
			this.tabPageDokumentation.UseVisualStyleBackColor = true;
			// 
			// panelDokumentationDetails
			// 
			this.panelDokumentationDetails.AccessibleDescription = null;
			this.panelDokumentationDetails.AccessibleName = null;
			resources.ApplyResources(this.panelDokumentationDetails, "panelDokumentationDetails");
			this.panelDokumentationDetails.BackgroundImage = null;
			this.panelDokumentationDetails.Controls.Add(this.checkBoxDokumentationÜbersicht);
			this.panelDokumentationDetails.Controls.Add(this.checkBoxDokumentationProgramm);
			this.panelDokumentationDetails.Controls.Add(this.checkBoxDokumentationHardwareAnschlussplan);
			this.panelDokumentationDetails.Font = null;
			this.panelDokumentationDetails.Name = "panelDokumentationDetails";
			// 
			// checkBoxDokumentationÜbersicht
			// 
			this.checkBoxDokumentationÜbersicht.AccessibleDescription = null;
			this.checkBoxDokumentationÜbersicht.AccessibleName = null;
			resources.ApplyResources(this.checkBoxDokumentationÜbersicht, "checkBoxDokumentationÜbersicht");
			this.checkBoxDokumentationÜbersicht.BackgroundImage = null;
			this.checkBoxDokumentationÜbersicht.Font = null;
			this.checkBoxDokumentationÜbersicht.Name = "checkBoxDokumentationÜbersicht";
			// 
			// checkBoxDokumentationProgramm
			// 
			this.checkBoxDokumentationProgramm.AccessibleDescription = null;
			this.checkBoxDokumentationProgramm.AccessibleName = null;
			resources.ApplyResources(this.checkBoxDokumentationProgramm, "checkBoxDokumentationProgramm");
			this.checkBoxDokumentationProgramm.BackgroundImage = null;
			this.checkBoxDokumentationProgramm.Font = null;
			this.checkBoxDokumentationProgramm.Name = "checkBoxDokumentationProgramm";
			// 
			// checkBoxDokumentationHardwareAnschlussplan
			// 
			this.checkBoxDokumentationHardwareAnschlussplan.AccessibleDescription = null;
			this.checkBoxDokumentationHardwareAnschlussplan.AccessibleName = null;
			resources.ApplyResources(this.checkBoxDokumentationHardwareAnschlussplan, "checkBoxDokumentationHardwareAnschlussplan");
			this.checkBoxDokumentationHardwareAnschlussplan.BackgroundImage = null;
			this.checkBoxDokumentationHardwareAnschlussplan.Font = null;
			this.checkBoxDokumentationHardwareAnschlussplan.Name = "checkBoxDokumentationHardwareAnschlussplan";
			// 
			// checkBoxDokumentationAlles
			// 
			this.checkBoxDokumentationAlles.AccessibleDescription = null;
			this.checkBoxDokumentationAlles.AccessibleName = null;
			resources.ApplyResources(this.checkBoxDokumentationAlles, "checkBoxDokumentationAlles");
			this.checkBoxDokumentationAlles.BackgroundImage = null;
			this.checkBoxDokumentationAlles.Font = null;
			this.checkBoxDokumentationAlles.Name = "checkBoxDokumentationAlles";
			this.checkBoxDokumentationAlles.CheckedChanged += new System.EventHandler(this.checkBoxDokumentationAlles_CheckedChanged);
			// 
			// openFileDialogFirmenlogo
			// 
			resources.ApplyResources(this.openFileDialogFirmenlogo, "openFileDialogFirmenlogo");
			this.openFileDialogFirmenlogo.FilterIndex = 2;
			this.openFileDialogFirmenlogo.FileOk += new System.ComponentModel.CancelEventHandler(this.openFileDialogFirmenlogo_FileOk);
			// 
			// EigenschaftenForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.CancelButton = this.buttonAbbrechen;
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.buttonAbbrechen);
			this.Controls.Add(this.buttonOK);
			this.Font = null;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EigenschaftenForm";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.ProjektEigenschaften_Load);
			this.tabControl1.ResumeLayout(false);
			this.tabPageAllgemein.ResumeLayout(false);
			this.tabPageAllgemein.PerformLayout();
			this.panelFirmenlogo.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxFirmenlogo)).EndInit();
			this.tabPageBeschreibung.ResumeLayout(false);
			this.tabPageBeschreibung.PerformLayout();
			this.tabPageDokumentation.ResumeLayout(false);
			this.panelDokumentationDetails.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The project whose Eigenschaften this dialog reads on load and writes on OK. It must be
		/// assigned before the form is shown, because the Load handler dereferences it with no null
		/// check.
		/// </summary>
		private EvtaVel.IProjekt projekt;
	    public EvtaVel.IProjekt Projekt {
			get { return projekt; }
			set { projekt = value; }
		}

		/// <summary>
		/// Setting checkBoxDokumentationAlles.Checked to true raises CheckedChanged, which disables
		/// the detail panel. When the value stays false, no event fires and the panel stays
		/// enabled.
		/// </summary>
		private void ProjektEigenschaften_Load(object sender, System.EventArgs e) {
			textBoxTitel.Text = projekt.Eigenschaften.Titel;
			textBoxVersion.Text = projekt.Eigenschaften.Version;
			textBoxBearbeiter.Text = projekt.Eigenschaften.Bearbeiter;
			textBoxBeschreibung.Text = projekt.Eigenschaften.sBeschreibung;
			// DateTimePicker.Value throws for dates outside MinDate..MaxDate, such as
			// DateTime.MinValue, so such a stored date falls back to the current time.
			try {
				dateTimePickerDatum.Value = projekt.Eigenschaften.Datum;
			} catch {
				dateTimePickerDatum.Value = DateTime.Now;
			}
			textBoxFirma.Text = projekt.Eigenschaften.Firma;
			SetFirmenlogo(projekt.Eigenschaften.Logo);
			checkBoxDokumentationAlles.Checked = projekt.Eigenschaften.Dokumentation.Alles;
			checkBoxDokumentationÜbersicht.Checked = projekt.Eigenschaften.Dokumentation.Übersicht;
			checkBoxDokumentationProgramm.Checked = projekt.Eigenschaften.Dokumentation.Programm;
			checkBoxDokumentationHardwareAnschlussplan.Checked = projekt.Eigenschaften.Dokumentation.HardwareAnschlussplan;
		}

		private void buttonOK_Click(object sender, System.EventArgs e) {
			projekt.Eigenschaften.Titel = textBoxTitel.Text;
			projekt.Eigenschaften.Version = textBoxVersion.Text;
			projekt.Eigenschaften.Bearbeiter = textBoxBearbeiter.Text;
			projekt.Eigenschaften.Datum = (DateTime)dateTimePickerDatum.Value;
			projekt.Eigenschaften.Firma = textBoxFirma.Text;
			projekt.Eigenschaften.sBeschreibung = textBoxBeschreibung.Text;
			// Pfad decides the logo. Null means no file was chosen this session, so the stored
			// logo is kept. After Löschen it is "", and Image.FromFile throws, so the catch clears
			// the logo. Any unreadable file clears it the same way.
			try {
				if (Pfad != null)
					projekt.Eigenschaften.Logo = Image.FromFile(Pfad);
			} catch {
				projekt.Eigenschaften.Logo = null;
			}
			// The detail flags are saved even while their panel is disabled, so their states
			// survive a round trip with Alles checked.
			projekt.Eigenschaften.Dokumentation.Alles = checkBoxDokumentationAlles.Checked;
			projekt.Eigenschaften.Dokumentation.Übersicht = checkBoxDokumentationÜbersicht.Checked;
			projekt.Eigenschaften.Dokumentation.Programm = checkBoxDokumentationProgramm.Checked;
			projekt.Eigenschaften.Dokumentation.HardwareAnschlussplan = checkBoxDokumentationHardwareAnschlussplan.Checked;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void checkBoxDokumentationAlles_CheckedChanged(object sender, System.EventArgs e) {
			panelDokumentationDetails.Enabled = !checkBoxDokumentationAlles.Checked;
		}

		/// <summary>
		/// The logo path chosen in this dialog: null until a file is picked, the file name after
		/// FileOk, and "" after Löschen. buttonOK_Click reads it to decide what happens to the
		/// stored logo.
		/// </summary>
		private string Pfad;

		/// <summary>
		/// Preselects the last chosen file. The return value of ShowDialog is ignored because the
		/// FileOk handler runs only when the user confirms a file.
		/// </summary>
		private void buttonFirmenlogoEinfügen_Click(object sender, System.EventArgs e) {
			openFileDialogFirmenlogo.FileName = Pfad;
			openFileDialogFirmenlogo.ShowDialog(this);
		}

		private void openFileDialogFirmenlogo_FileOk(object sender, System.ComponentModel.CancelEventArgs e) {
			Pfad = openFileDialogFirmenlogo.FileName;
			SetFirmenlogo(Pfad);
		}

		/// <summary>
		/// Uses "" rather than null so that OK clears the stored logo instead of keeping it.
		/// SetFirmenlogo("") fails to load anything and shows the placeholder label.
		/// </summary>
		private void buttonFirmenlogoLöschen_Click(object sender, System.EventArgs e) {
			Pfad = "";
			SetFirmenlogo(Pfad);
		}

		/// <summary>
		/// Shows an image already in memory, for example the stored project logo. A PixelFormat of
		/// 0 (Undefined) is treated like null, and the placeholder label is shown instead.
		/// </summary>
		private void SetFirmenlogo(Image image) {
			if (image != null && image.PixelFormat != 0) {
				panelFirmenlogo.DockPadding.All = 1;
				//Logo in der maximal möglichen Größe der PictureBox platzieren
				Size Zusatz;
				double ScalingFactor;
				// Images that fit are shown at full size. Otherwise the smaller of the two ratios
				// keeps the aspect: a 200x200 image in a 100x50 box gives 0.5 and 0.25, so 0.25
				// and a 50x50 result.
				if (image.Width <= pictureBoxFirmenlogo.Width && image.Height <= pictureBoxFirmenlogo.Height) //Logo ist nicht zu groß
					ScalingFactor = 1;
				else {
					double ScaleFactorWidth = (double)pictureBoxFirmenlogo.Width / image.Width;
					double ScaleFactorHeight = (double)pictureBoxFirmenlogo.Height / image.Height;
					if (ScaleFactorWidth > ScaleFactorHeight)
						ScalingFactor = ScaleFactorHeight;
					else
						ScalingFactor = ScaleFactorWidth;
				}
				// The leftover space is split between opposite padding sides, with the odd pixel
				// going right or bottom. For the 50x50 example, Zusatz is (50, 0), giving
				// Left=Right=26 and Top=Bottom=1. A leftover of 51 gives Left 26 and Right 27.
				Zusatz = new System.Drawing.Size(pictureBoxFirmenlogo.Width - (int)(image.Width * ScalingFactor), pictureBoxFirmenlogo.Height - (int)(image.Height * ScalingFactor));
				panelFirmenlogo.DockPadding.Left = 1 + Zusatz.Width / 2;
				panelFirmenlogo.DockPadding.Right = 1 + (Zusatz.Width - Zusatz.Width / 2);
				panelFirmenlogo.DockPadding.Top = 1 + Zusatz.Height / 2;
				panelFirmenlogo.DockPadding.Bottom = 1 + (Zusatz.Height - Zusatz.Height / 2);
				// Unlike the path overload, this one hands the caller's own image object to the
				// PictureBox.
				pictureBoxFirmenlogo.Image = image;
				labelFirmenlogoBild.Hide();
				pictureBoxFirmenlogo.Show();
			} else {
				labelFirmenlogoBild.Show();
				pictureBoxFirmenlogo.Hide();
			}
		}

		/// <summary>
		/// Loads the preview from a file. Any failure, whether a null or empty path, a missing file
		/// or a non-image, is caught and shows the placeholder.
		/// </summary>
		private void SetFirmenlogo(string Pfad) {
			Image Image;
			try {
				Image = Image.FromFile(Pfad);
			} catch {
				Image = null;
			}
			if (Image != null) {
				panelFirmenlogo.DockPadding.All = 1;
				//Logo in der maximal möglichen Größe der PictureBox platzieren
				Size Zusatz;
				double ScalingFactor;
				if (Image.Width <= pictureBoxFirmenlogo.Width && Image.Height <= pictureBoxFirmenlogo.Height) //Logo ist nicht zu groß
					ScalingFactor = 1;
				else {
					double ScaleFactorWidth = (double)pictureBoxFirmenlogo.Width / Image.Width;
					double ScaleFactorHeight = (double)pictureBoxFirmenlogo.Height / Image.Height;
					if (ScaleFactorWidth > ScaleFactorHeight)
						ScalingFactor = ScaleFactorHeight;
					else
						ScalingFactor = ScaleFactorWidth;
				}
				Zusatz = new System.Drawing.Size(pictureBoxFirmenlogo.Width - (int)(Image.Width * ScalingFactor), pictureBoxFirmenlogo.Height - (int)(Image.Height * ScalingFactor));
				panelFirmenlogo.DockPadding.Left = 1 + Zusatz.Width / 2;
				panelFirmenlogo.DockPadding.Right = 1 + (Zusatz.Width - Zusatz.Width / 2);
				panelFirmenlogo.DockPadding.Top = 1 + Zusatz.Height / 2;
				panelFirmenlogo.DockPadding.Bottom = 1 + (Zusatz.Height - Zusatz.Height / 2);
				// The PictureBox gets a clone so that the image loaded from the file can be
				// disposed at the end of this branch.
				pictureBoxFirmenlogo.Image = (Image)Image.Clone();
				labelFirmenlogoBild.Hide();
				pictureBoxFirmenlogo.Show();
				Image.Dispose();
			} else {
				labelFirmenlogoBild.Show();
				pictureBoxFirmenlogo.Hide();
			}
		}
	}
}
