/*
 * The editor's main window. It holds the current project, the CPU connection and the working mode,
 * and other classes reach it through the static form field. The constructor builds the designer
 * controls, then runs the partial initializers, which add their menu entries and handlers.
 * ProjektAnzeigen swaps in a project and rebuilds every program view. SyntaxCheck compiles the
 * project and fills the warnings view, and the mode switch relies on it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using ProgrammSpace;
using EvtaVel.CpuComm;
using WeifenLuo.WinFormsUI.Docking;

namespace EvtaVel
{
	/// <summary>
	/// Das Hauptfenster des Editors WatchDog PRO.
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Order matters: the mode combo box lists these values in this order, and it starts at
		/// index 0, Programieren.
		/// </summary>
		public enum ProgModus
		{
			Programieren,
			Simulation,
			Online
		}

		public delegate void OnStatusBarMessageEventHandler(object sender, string text);

		public static ResourceManager res = new ResourceManager(typeof(Form1));
		/// <summary>
		/// Set at the start of the constructor, so it refers to the last Form1 created.
		/// </summary>
		public static Form1 form;
		public static Optionen optionen = new Optionen();
		public static object DragedItem;
		public static bool Variablenverfolgung = false;
		/// <summary>
		/// Named formats for dragging operators, operands and modules; DataFormats.GetFormat
		/// registers each name on first use.
		/// </summary>
		public static DataFormats.Format OperatorFormat = DataFormats.GetFormat("WatchDogPRO.Operator");
		public static DataFormats.Format OperandFormat = DataFormats.GetFormat("WatchDogPRO.Operand");
		public static DataFormats.Format ModulFormat = DataFormats.GetFormat("WatchDogPRO.Modul");

		public IProjekt projekt;
		public CPUKommunikation komm;
		/// <summary>
		/// The window's mode. projekt.progModus is kept separately; the mode handler sets both, and
		/// the timer tick resyncs the combo box when they differ.
		/// </summary>
		public ProgModus progModus = ProgModus.Programieren;
		/// <summary>
		/// True only in Online mode with a connection; while fWatchSuspend is set, CPU values are
		/// not read.
		/// </summary>
		public bool fWatch = false;
		public bool fWatchSuspend = false;
		public bool fSimulationLauft = false;
		public ushort ProgrammIndex = 0;

		public SaveFileDialog saveFileDialog1;
		public OpenFileDialog openFileDialog1;
		public ImageList imageList1;
		public DockPanel dockPanel1;
		public ToolStripComboBox comboBoxItem_Modus;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem menuDatei;
		private ToolStripMenuItem menuBearbeiten;
		private ToolStripMenuItem menuAnsicht;
		private ToolStripMenuItem menuProjekt;
		private ToolStripMenuItem menuCPU;
		private ToolStripMenuItem menuExtras;
		private ToolStrip toolStrip1;
		private StatusStrip statusStrip1;
		private ToolStripStatusLabel statusLabel;

		public Form1()
		{
			// Assigned before InitializeComponent so that code run during construction can already
			// reach the window through form.
			form = this;
			InitializeComponent();
			Text = res.GetString("NameDerAnwendung");
			InitializeProgramm();
			InitializeDrucken();
			InitializeCPU();
			InitializeSimulation();
		}

		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new Form1());
		}

		/// <summary>
		/// Während ein Text im Baum bearbeitet wird, gehören die Tasten (Entf, Strg+C, ...) dem Textfeld.
		/// </summary>
		public void StartTextEdit()
		{
			// Disabling the whole menu strip stops menu shortcuts from acting on the tree;
			// EndTextEdit must follow to enable it again.
			menuStrip1.Enabled = false;
		}

		public void EndTextEdit()
		{
			menuStrip1.Enabled = true;
		}

		/// <summary>
		/// Übernimmt ein Projekt (neu, geöffnet, nach Undo/Redo oder von der CPU gelesen) in das Fenster.
		/// </summary>
		public void ProjektAnzeigen(IProjekt neu)
		{
			// Disposing a control disposes its children. When the same project is shown again,
			// each view's controls are detached first so they survive.
			foreach (ProgrammViewContent inhalt in programmAnsichten)
			{
				if (neu == projekt)
					inhalt.Controls.Clear();
				inhalt.Dispose();
			}
			programmAnsichten.Clear();
			projekt = neu;
			// Programieren is also written to the project, so the mode handler sees no change and
			// does not run the syntax check.
			projekt.progModus = ProgModus.Programieren;	// auch eine in der Simulation gespeicherte Datei: Fenster und Projekt beginnen im Programmieren
			comboBoxItem_Modus.SelectedItem = ProgModus.Programieren;
			// forcenView is passed by ref, so Initialisiere may replace it.
			projekt.Initialisiere(ref forcenView);
			hardwareAnsicht.SetView(projekt.GetHardwareView());
			foreach (IProgrammTeil ipt in projekt.GetIProgrammTeilList())
				AnsichtZeigen(ipt);
			programmAnsichten[0].Show(dockPanel1);
			projekt.RegisterViewsForStatusEvents(new OnStatusBarMessageEventHandler(StatusBarMessage));
			projekt.ProjektGeändert += new ProjektGeändertEventHandler(Projekt_Geändert);
			operatorenAnsicht.MacrosAnzeigen(projekt.GetMacroBibliothek());
			warningsAnsicht.FromList(projekt.MakeErrors);
			TitelAnzeigen(false);
		}

		/// <summary>
		/// Kompiliert das Projekt und listet Fehler und Warnungen; true, wenn es fehlerfrei ist
		/// </summary>
		public bool SyntaxCheck()
		{
			bool ok = projekt.Kompilieren();
			warningsAnsicht.FromList(projekt.MakeErrors);
			// Warnings are the entries that are not errors: Count 5 with Errors 2 reads "2 Fehler,
			// 3 Warnungen".
			StatusBarMessage(this, "Syntaxcheck: " + projekt.MakeErrors.Errors + " Fehler, " + (projekt.MakeErrors.Count - projekt.MakeErrors.Errors) + " Warnungen");
			// The warnings view opens only when there is something to list and it is hidden.
			if (projekt.MakeErrors.Count > 0 && !warningsAnsicht.Visible)
				warningsAnsicht.Show(dockPanel1);
			return ok;
		}

		/// <summary>
		/// lädt die Hilfedatei des Operators in das Hilfefenster
		/// </summary>
		public void KontextHilfeAnzeigen(IOperator item)
		{
			// The help file sits in a Hilfe folder next to the assembly file, named by
			// OperatorList for the operator's ID. If the file is missing, only the operator name
			// is shown.
			string datei = Path.Combine(Path.Combine(Path.GetDirectoryName(new Uri(typeof(Form1).Assembly.CodeBase).LocalPath), "Hilfe"), OperatorList.GetHilfeFileName(item.GetID()));
			hilfeFenster.Text = "Hilfe: " + item.Name;
			if (File.Exists(datei))
				hilfeText.LoadFile(datei);
			else
				hilfeText.Text = item.Name;
		}

		public void DeleteMacroInput(MacroAufruf op, int index, string name)
		{
			// Afterwards the views of all program parts are refreshed, not only the part holding
			// op.
			projekt.DeleteMacroInput(op, index, name);
			foreach (ProgrammView view in projekt.GetIProgrammTeilList())
				view.ControlsAktualisieren();
		}

		private void StatusBarMessage(object sender, string text)
		{
			statusLabel.Text = text;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// dockPanel1 is added first, which puts it at the front of the z-order; WinForms docks it
		/// last, so it fills whatever space the strips leave.
		/// </summary>
		private void InitializeComponent()
		{
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.menuDatei = new System.Windows.Forms.ToolStripMenuItem();
			this.menuBearbeiten = new System.Windows.Forms.ToolStripMenuItem();
			this.menuAnsicht = new System.Windows.Forms.ToolStripMenuItem();
			this.menuProjekt = new System.Windows.Forms.ToolStripMenuItem();
			this.menuCPU = new System.Windows.Forms.ToolStripMenuItem();
			this.menuExtras = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.comboBoxItem_Modus = new System.Windows.Forms.ToolStripComboBox();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.dockPanel1 = new WeifenLuo.WinFormsUI.Docking.DockPanel();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.imageList1 = new System.Windows.Forms.ImageList();
			this.toolStrip1.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.menuDatei,
			this.menuBearbeiten,
			this.menuAnsicht,
			this.menuProjekt,
			this.menuCPU,
			this.menuExtras});
			this.menuStrip1.Name = "menuStrip1";
			this.menuDatei.Text = "&Datei";
			this.menuBearbeiten.Text = "&Bearbeiten";
			this.menuAnsicht.Text = "&Ansicht";
			this.menuProjekt.Text = "&Projekt";
			this.menuCPU.Text = "&CPU";
			this.menuExtras.Text = "E&xtras";
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.comboBoxItem_Modus});
			this.toolStrip1.Name = "toolStrip1";
			// 
			// comboBoxItem_Modus
			// 
			this.comboBoxItem_Modus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxItem_Modus.Items.AddRange(new object[] {
			ProgModus.Programieren,
			ProgModus.Simulation,
			ProgModus.Online});
			this.comboBoxItem_Modus.SelectedIndex = 0;
			this.comboBoxItem_Modus.Name = "comboBoxItem_Modus";
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.statusLabel});
			this.statusStrip1.Name = "statusStrip1";
			// 
			// dockPanel1
			// 
			this.dockPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dockPanel1.Name = "dockPanel1";
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.Filter = "WatchDog PRO (*.wdp)|*.wdp";
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Filter = "WatchDog PRO (*.wdp)|*.wdp";
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(64, 16);
			// 
			// Form1
			// 
			this.ClientSize = new System.Drawing.Size(1200, 760);
			this.Controls.Add(this.dockPanel1);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.menuStrip1);
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "Form1";
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
