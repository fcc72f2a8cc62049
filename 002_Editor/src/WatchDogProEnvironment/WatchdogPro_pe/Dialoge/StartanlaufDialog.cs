/*
 * Shows a dialog for editing six pairs of lower and upper limits over time and drawing them
 * against a measured curve. Each limit pair is drawn as a vertical bar on a ZedGraph chart: five
 * bars sit at multiples of the interval, and the last one starts at the window start and runs on
 * to the right. Spin boxes, mouse clicks and the percentage menu items all change limits through
 * SetMin and SetMax, which also redraw the bar and set whether OK is enabled. The curve is read
 * from the CPU or from simulation data and then drawn at fixed sample times. The
 * GraphAktualisieren flag holds back chart redraws while several values change in a row.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZedGraph;
using EvtaVel;
using EvtaVel.Controls;
using ProgrammSpace;
using EvtaVel.CpuComm;

namespace EvtaVel.Dialoge
{
	/// <summary>
	/// Zusammenfassung für StartanlaufDialog.
	/// </summary>
	public partial class StartanlaufDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Number of limit pairs and bars: indices 0 to 4 sit at interval*1 to interval*5, and
		/// index 5 sits at windowStart.
		/// </summary>
		public const int LimitCount = 6;

		#region Designervariablen

		protected ZedGraphControl zedGraphControl1;


		private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// Holds the spacing of the first five bars; its ValueChanged handler moves the bars and
		/// may push the window start up.
		/// </summary>
		private System.Windows.Forms.NumericUpDown numericUpDownInterval;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Holds the X position of the last bar; its handler keeps it at no less than six
		/// intervals.
		/// </summary>
		private System.Windows.Forms.NumericUpDown numericUpDownWindowStart;

		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#endregion

		/// <summary>
		/// Startanlaufueberwachung die diesen Dialog aufgerufen hat
		/// </summary>
		private Anlaufuberwachung Operator;

		/// <summary>
		/// Die untere Grenze für die Operation. Kann >= Wertebereich.min oder decimal.MinValue sein.
		/// </summary>
		public decimal[] Min;

		/// <summary>
		/// Die obere Grenze für die Operation. Kann kleiner gleich Wertebereich.max oder decimal.MaxValue sein.
		/// </summary>
		public decimal[] Max;

		/// <summary>
		/// Das zu verwendende Intervall
		/// </summary>
		public double interval;

		/// <summary>
		/// Beginn des Fensters
		/// </summary>
		public double windowStart;

		/// <summary>
		/// Säulen auf dem Display
		/// </summary>
		private HiLowBarItem[] bars = new HiLowBarItem[LimitCount];

		/// <summary>
		/// Kurve
		/// </summary>
		private LineItem curve = new LineItem("");
		

		/// <summary>
		/// Abtastpunkte bis Firmware 3.0
		/// </summary>
		private double[] AbtastpunkteAlt = { 0.0, 1.0, 1.5, 2.2, 3.4, 5.0, 7.6, 11.4, 17.1, 25.6, 38.4, 57.7, 86.5, 130.0 };
		/// <summary>
		/// Abtastpunkte ab Firmware 3.0
		/// </summary>
		private double[] AbtastpunkteNeu = { 0.0, 0.5, 1.0, 1.5, 2.2, 3.2, 4.6, 6.7, 9.7, 14.1, 20.4, 29.6, 42.9, 62.2 };

		/// <summary>
		/// Die für die Anzeige verwendeten Abtastpunkte
		/// </summary>
		private double[] Abtastpunkte
		{ 
			get 
			{ 
				// Both tables have 14 entries, so the curve can have at most 14 points whichever
				// table fCPUCCEasy selects.
				if (fCPUCCEasy == false) return AbtastpunkteAlt; 
				  else  return AbtastpunkteNeu; 
			}
		}

		/// <summary>
		/// Grafik aktualisieren?
		/// </summary>
		private bool GraphAktualisieren = true;

		/// <summary>
		/// CPUCCEasy: Abtastpunkte ab Firmware 3.0 verwenden
		/// </summary>
		private bool fCPUCCEasy;

		/// <summary>
		/// Ist die Grafik an die Kurve angepasst?
		/// </summary>
		public bool fShowAll 
		{ 
			get { return fPrivShowAll; }
			set
			{
				fPrivShowAll = value;
				// The menu text switches so that the same item can either zoom out to the whole
				// curve or go back to the window view.
				if (fShowAll) menuItemShowAll.Text = Form1.res.GetString("txtZoomIn");
				else menuItemShowAll.Text = Form1.res.GetString("txtShowAll");
			} 
		}
		/// <summary>
		/// Backing field for fShowAll; it starts false, so the chart opens on the window view.
		/// </summary>
		private bool fPrivShowAll = false;

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		/// <summary>
		/// Its six entries, one per bar, choose which Min/Max pair the two numeric boxes show and
		/// edit.
		/// </summary>
		private System.Windows.Forms.ComboBox comboBoxWert;
		/// <summary>
		/// Edits Min of the selected bar; each change runs through SetMin, so rejected values leave
		/// the array as it was.
		/// </summary>
		private EvtaVel.Controls.NumUpDown numericUpDownMin;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;

		/// <summary>
		/// Positionen der Farbverläufe der Balken
		/// </summary>
		private float[] platzierung = { 0f, 0f, 1f, 1f };
		/// <summary>
		/// Farben der Balken
		/// </summary>
		private Color[] farben = { Color.White, Color.LimeGreen, Color.LimeGreen, Color.White };
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItemGetCurve;
		private System.Windows.Forms.MenuItem menuItemShowAll;
		private System.Windows.Forms.MenuItem menuItemGrenzwerteSetzen;
		private System.Windows.Forms.MenuItem menuItem10Pzt;
		private System.Windows.Forms.MenuItem menuItemHelp;
		private System.Windows.Forms.MenuItem menuItem20Pzt;
		private System.Windows.Forms.MenuItem menuItem30Pzt;
		private System.Windows.Forms.MenuItem menuItemLimits_Other;
		private System.Windows.Forms.Label labelHelp;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label labelValue;
		public CWertebereich wertebereich;
		/// <summary>
		/// When true, the range menu is shown and the numeric boxes use 10 decimal places.
		/// </summary>
		private bool fWertebereichVariabel = false;
		private EvtaVel.Controls.NumUpDown numericUpDownMax;
		private CEinheit einheit;
		private System.Windows.Forms.MenuItem menuItem5Pzt;
		private System.Windows.Forms.MenuItem menuItemRange;
		/// <summary>
		/// Filled by the mouse-move handler with the pointer position in chart coordinates, with Y
		/// rounded to the decimal places of the Min box.
		/// </summary>
		private double MouseX;
		private double MouseY;

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="aufrufer">Anlaufüberwachung die diesen dialog geöffnet hat</param>
		/// <param name="wertebereich">Wertebereich der Einheit</param>
		/// <param name="einheit">Physikalische Einheit des Messwerts</param>
		/// <param name="sParameterName">Der Parametername</param>
		/// <param name="HighInactive">Wenn der Wertebereich zum negativen hin ausgerichtet ist, dann true -- HighInactive = Low Value Aktiv</param>
		/// <param name="min">Untere Grenzwerte</param>
		/// <param name="max">Obere Grenzwerte</param>
		/// <param name="interval">Das zu verwendende Zeitintervall</param>
		/// <param name="windowStart">Beginn des Fensters</param>
		/// <param name="fWertebereichVariabel">Darf der Wertebereich veraendert werden?</param>
		/// <param name="fCPUCCEasy">CPUCCEasy?</param>
		public StartanlaufDialog(Anlaufuberwachung aufrufer, Rectangle bounds, CWertebereich wertebereich, CEinheit Einheit, string sParameterName, bool HighInactive, 
			decimal[] min, decimal[] max, double interval, double windowStart, bool fWertebereichVariabel, bool fCPUCCEasy)
		{
			// The order matters: the limit arrays and the CPU flag must be set before
			// InitializeComponent and before the chart is built, because AddBars and the spin box
			// handlers read them.
			Operator = aufrufer;
			// Copies, so the caller's arrays stay unchanged while the user edits; the result is
			// read back through the public Min and Max.
			Min  = (decimal[])min.Clone();
			Max  = (decimal[])max.Clone();

			this.fCPUCCEasy = fCPUCCEasy;

			// Creates every control; none of the lines below may run before this.
			InitializeComponent();

			//Bei Makro, keine Kurveneinlesung erlaubt
			menuItemGetCurve.Enabled = !aufrufer.iProgrammTeil.IsMacro;
            
			//Bereich änderbar?
			menuItemRange.Visible = fWertebereichVariabel;
			this.fWertebereichVariabel = fWertebereichVariabel;
			//Falls kein vorhandener Bereich, dann auf 0 bis 100 setzen
			if (fWertebereichVariabel && ((wertebereich.max == (GFloat)decimal.MaxValue) || (wertebereich.min == (GFloat)decimal.MinValue)))
			{
				// An open range (a decimal.MaxValue or decimal.MinValue bound) cannot be scaled,
				// so a variable range starts at 0 to 100 with an increment of 1.
				wertebereich.min = (GFloat)0;
				wertebereich.max = (GFloat)100;

				// Otherwise the step is 2% of the range, e.g. a range of 0 to 500 gives an
				// increment of 10.
				numericUpDownMax.Increment = numericUpDownMin.Increment = new decimal(1);
			}
			else ///Inkrement auf 2% des Bereiches
				numericUpDownMax.Increment = numericUpDownMin.Increment = (decimal)((wertebereich.max - wertebereich.min)/(GFloat)50);
			// The spin boxes cannot leave the range, although Min or Max may still hold
			// decimal.MinValue or decimal.MaxValue to mean no limit.
			numericUpDownMax.Minimum = numericUpDownMin.Minimum = (decimal)wertebereich.min;
            numericUpDownMax.Maximum = numericUpDownMin.Maximum = (decimal)wertebereich.max;

			this.wertebereich = wertebereich;
			einheit = Einheit;

			this.interval = interval;
			// Pairs given in reverse order are fixed here by lowering Min to Max, so that the bars
			// drawn by AddBars are never inverted.
			this.windowStart = windowStart;

			//Min immer kleiner als Max
			for (int loop = 0; loop < LimitCount; loop++)
				if (Min[loop] > Max[loop]) Min[loop] = Max[loop];

			//Kein Rechts-Klick Menü verwenden
			zedGraphControl1.ContextMenu = null;

			// The X axis shows seconds; its step is set from the interval box, which still holds
			// its designer default at this point and is corrected when the interval is loaded
			// below.
			zedGraphControl1.GraphPane.XAxis.Title.Text = Form1.res.GetString("txtTime") + " [s]";
			zedGraphControl1.GraphPane.XAxis.Scale.MajorStep = (double)numericUpDownInterval.Value;
            zedGraphControl1.GraphPane.XAxis.Scale.Format = "f1";

			//Grafik aufbereiten
			_SetGraph(wertebereich);

			//String mit Einheit erzeugen
			string einh = sParameterName;
			// The unit in brackets is added only when the unit text is not empty.
			if (Einheit.Einheit != "")
				einh += " [" + Einheit.Einheit + "]";
			zedGraphControl1.GraphPane.YAxis.Title.Text = einh;

			zedGraphControl1.GraphPane.Title.IsVisible = false;
			zedGraphControl1.GraphPane.Legend.IsVisible = false;

			//Kurve einbinden
			zedGraphControl1.GraphPane.CurveList.Add(curve);
			// The measured curve is drawn as a thick line with orange point markers.
			curve.Line.Width = 2;
			curve.Symbol.Border.Color = Color.Orange;

			//Balken
			this.AddBars();

			//Grenzen einlesen
			numericUpDownWindowStart.Value = (decimal)windowStart;
			// These two assignments can fire the ValueChanged handlers, which move bars and
			// rebuild the combo box, so they must come after AddBars has created the bars.
			numericUpDownInterval.Value = (decimal)interval;

			// Fills the six time entries and selects one, which loads that bar's limits into the
			// numeric boxes.
			this.InitComboBoxWert();

			//Anzahl Stellen der numericUpDown ändern
			byte n = (byte)Helpers.Limit(0, 15, wertebereich.DecimalStellen());
			// A variable range is not tied to a known resolution, so it gets 10 decimals;
			// otherwise the range's own count, clamped to 0–15, is used.
			if (fWertebereichVariabel) n = 10;
            numericUpDownMin.DecimalPlaces = n;
			numericUpDownMax.DecimalPlaces = n;
			
			//Controls aktivieren/deaktivieren., Online-Wert einlesen...
			ControlsEnableSetzen(Form1.form.progModus);

			//Da die Skalierung nicht bis zur Achse geht, muss das hier eingestellt werden
            zedGraphControl1.GraphPane.XAxis.CrossAuto = false;

			//Falls Dialog offen...
			if (bounds.Width != 0) this.SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height);

			//Hauptsächlich für die Kurve am Anfang...
            zedGraphControl1.AxisChange();
			// This first redraw also shows any curve that ControlsEnableSetzen read when the
			// dialog opened in a mode other than programming.
			zedGraphControl1.Refresh();
		}

		/// <summary>
		/// Grafik aufbereiten
		/// </summary>
		/// <param name="wertebereich">Aktueller Wertebereich</param>
		private void _SetGraph(CWertebereich wertebereich)
		{
			// The X axis runs from 0 to 1.3 times the window start, and the Y axis reaches one
			// sixth of the range past each end. For example, a range of 0 to 60 gives a Y axis
			// from -10 to 70.
			zedGraphControl1.GraphPane.XAxis.Scale.Min = 0;
			zedGraphControl1.GraphPane.XAxis.Scale.Max = this._GetXAxeBereich();
			double toleranz = (float)((wertebereich.max - wertebereich.min)/(GFloat)6);
			zedGraphControl1.GraphPane.YAxis.Scale.Min = (float)wertebereich.min - toleranz;
			zedGraphControl1.GraphPane.YAxis.Scale.Max = (float)wertebereich.max + toleranz;

			zedGraphControl1.AxisChange();
			zedGraphControl1.Refresh();
		}

		/// <summary>
		/// Kurve abfragen falls online oder simuliert wird
		/// </summary>
		/// <param name="mod">Aktueller Programmmodus</param>
		private void ControlsEnableSetzen(Form1.ProgModus mod)
		{
			// Editing is allowed only in programming mode. In any other mode the curve is read at
			// once, the value under the selected bar is shown, and the limit boxes, time boxes and
			// Cancel are disabled.
			bool flag = false;
			
			//Falls Programmieren
			if (mod == Form1.ProgModus.Programieren) flag = true;
					//Online, dann Kurve holen...
			else 
			{
				KurveEinlesenUndZeichnen();
				labelValue.Text = GetCurveValue(1);
			}

			numericUpDownWindowStart.Enabled = numericUpDownInterval.Enabled = numericUpDownMax.Enabled = numericUpDownMin.Enabled = buttonCancel.Enabled = flag;

			// The same menu item reads either simulation data or CPU data, so its label follows
			// the mode.
			if (mod == Form1.ProgModus.Simulation) this.menuItemGetCurve.Text = Form1.res.GetString("txt203");
			else this.menuItemGetCurve.Text = Form1.res.GetString("txt202");
		
			//Bisher keine Kurve eingelesen
			menuItemGrenzwerteSetzen.Enabled = curve.Points.Count > 0;
		}

		#region Limits

		/// <summary>
		/// Grenzwerte auf ihre Logik und grafische Anzeige prüfen
		/// </summary>
		/// <param name="min">Untere Grenze</param>
		/// <param name="max">Obere Grenze</param>
		private bool SetButtonState(decimal min, decimal max)
		{
			// OK is enabled only when min is below max and the span overlaps the range. With a
			// range of 0 to 100, min 120 and max 150 disable it because min is not below the range
			// maximum.
			buttonOK.Enabled = min < max && (GFloat)max > wertebereich.min && (GFloat)min < wertebereich.max;
			return buttonOK.Enabled;
		}

		#endregion

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null) components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StartanlaufDialog));
            this.zedGraphControl1 = new ZedGraph.ZedGraphControl();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.numericUpDownInterval = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.numericUpDownWindowStart = new System.Windows.Forms.NumericUpDown();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBoxWert = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.labelValue = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.numericUpDownMax = new EvtaVel.Controls.NumUpDown();
            this.numericUpDownMin = new EvtaVel.Controls.NumUpDown();
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.menuItemGetCurve = new System.Windows.Forms.MenuItem();
            this.menuItemShowAll = new System.Windows.Forms.MenuItem();
            this.menuItemGrenzwerteSetzen = new System.Windows.Forms.MenuItem();
            this.menuItem5Pzt = new System.Windows.Forms.MenuItem();
            this.menuItem10Pzt = new System.Windows.Forms.MenuItem();
            this.menuItem20Pzt = new System.Windows.Forms.MenuItem();
            this.menuItem30Pzt = new System.Windows.Forms.MenuItem();
            this.menuItemLimits_Other = new System.Windows.Forms.MenuItem();
            this.menuItemRange = new System.Windows.Forms.MenuItem();
            this.menuItemHelp = new System.Windows.Forms.MenuItem();
            this.labelHelp = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownInterval)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWindowStart)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMin)).BeginInit();
            this.SuspendLayout();
            // 
            // zedGraphControl1
            // 
            this.zedGraphControl1.AccessibleDescription = null;
            this.zedGraphControl1.AccessibleName = null;
            resources.ApplyResources(this.zedGraphControl1, "zedGraphControl1");
            this.zedGraphControl1.BackColor = System.Drawing.Color.Red;
            this.zedGraphControl1.BackgroundImage = null;
            this.zedGraphControl1.Font = null;
            this.zedGraphControl1.IsEnableHPan = false;
            this.zedGraphControl1.IsEnableHZoom = false;
            this.zedGraphControl1.IsEnableVPan = false;
            this.zedGraphControl1.IsEnableVZoom = false;
            this.zedGraphControl1.IsShowPointValues = true;
            this.zedGraphControl1.Name = "zedGraphControl1";
            this.zedGraphControl1.ScrollGrace = 0;
            this.zedGraphControl1.ScrollMaxX = 0;
            this.zedGraphControl1.ScrollMaxY = 0;
            this.zedGraphControl1.ScrollMaxY2 = 0;
            this.zedGraphControl1.ScrollMinX = 0;
            this.zedGraphControl1.ScrollMinY = 0;
            this.zedGraphControl1.ScrollMinY2 = 0;
            this.zedGraphControl1.TabStop = false;
            this.zedGraphControl1.PointValueEvent += new ZedGraph.ZedGraphControl.PointValueHandler(this.zedGraphControl1_PointValueEvent);
            this.zedGraphControl1.MouseDownEvent += new ZedGraph.ZedGraphControl.ZedMouseEventHandler(this.zedGraphControl1_MouseDownEvent);
            this.zedGraphControl1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.zedGraphControl1_MouseMove);
            this.zedGraphControl1.Resize += new System.EventHandler(this.zedGraphControl1_Resize);
            this.buttonOK.AccessibleDescription = null;
            this.buttonOK.AccessibleName = null;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.BackgroundImage = null;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Font = null;
            this.buttonOK.Name = "buttonOK";
            this.buttonCancel.AccessibleDescription = null;
            this.buttonCancel.AccessibleName = null;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.BackgroundImage = null;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Font = null;
            this.buttonCancel.Name = "buttonCancel";
            this.numericUpDownInterval.AccessibleDescription = null;
            this.numericUpDownInterval.AccessibleName = null;
            resources.ApplyResources(this.numericUpDownInterval, "numericUpDownInterval");
            this.numericUpDownInterval.DecimalPlaces = 1;
            this.numericUpDownInterval.Increment = new decimal(new int[] {
                                                                              1,
                                                                              0,
                                                                              0,
                                                                              65536});
            this.numericUpDownInterval.Maximum = new decimal(new int[] {
                                                                           20,
                                                                           0,
                                                                           0,
                                                                           0});
            this.numericUpDownInterval.Minimum = new decimal(new int[] {
                                                                           5,
                                                                           0,
                                                                           0,
                                                                           65536});
            this.numericUpDownInterval.Name = "numericUpDownInterval";
            this.numericUpDownInterval.Value = new decimal(new int[] {
                                                                         1,
                                                                         0,
                                                                         0,
                                                                         0});
            this.numericUpDownInterval.ValueChanged += new System.EventHandler(this.numericUpDownInterval_ValueChanged);
            this.numericUpDownInterval.Leave += new System.EventHandler(this.numericUpDownInterval_Leave);
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.label2.AccessibleDescription = null;
            this.label2.AccessibleName = null;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.numericUpDownWindowStart.AccessibleDescription = null;
            this.numericUpDownWindowStart.AccessibleName = null;
            resources.ApplyResources(this.numericUpDownWindowStart, "numericUpDownWindowStart");
            this.numericUpDownWindowStart.DecimalPlaces = 1;
            this.numericUpDownWindowStart.Maximum = new decimal(new int[] {
                                                                              120,
                                                                              0,
                                                                              0,
                                                                              0});
            this.numericUpDownWindowStart.Minimum = new decimal(new int[] {
                                                                              1,
                                                                              0,
                                                                              0,
                                                                              0});
            this.numericUpDownWindowStart.Name = "numericUpDownWindowStart";
            this.numericUpDownWindowStart.Value = new decimal(new int[] {
                                                                            10,
                                                                            0,
                                                                            0,
                                                                            0});
            this.numericUpDownWindowStart.ValueChanged += new System.EventHandler(this.numericUpDownWindowStart_ValueChanged);
            this.numericUpDownWindowStart.Leave += new System.EventHandler(this.numericUpDownWindowStart_Leave);
            this.groupBox1.AccessibleDescription = null;
            this.groupBox1.AccessibleName = null;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.BackgroundImage = null;
            this.groupBox1.Controls.Add(this.numericUpDownWindowStart);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.numericUpDownInterval);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Font = null;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            this.comboBoxWert.AccessibleDescription = null;
            this.comboBoxWert.AccessibleName = null;
            resources.ApplyResources(this.comboBoxWert, "comboBoxWert");
            this.comboBoxWert.BackgroundImage = null;
            this.comboBoxWert.Font = null;
            this.comboBoxWert.Name = "comboBoxWert";
            this.comboBoxWert.SelectedIndexChanged += new System.EventHandler(this.comboBoxWert_SelectedIndexChanged);
            this.label3.AccessibleDescription = null;
            this.label3.AccessibleName = null;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Font = null;
            this.label3.Name = "label3";
            this.label4.AccessibleDescription = null;
            this.label4.AccessibleName = null;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Font = null;
            this.label4.Name = "label4";
            this.groupBox2.AccessibleDescription = null;
            this.groupBox2.AccessibleName = null;
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.BackgroundImage = null;
            this.groupBox2.Controls.Add(this.labelValue);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.comboBoxWert);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.numericUpDownMax);
            this.groupBox2.Controls.Add(this.numericUpDownMin);
            this.groupBox2.Font = null;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            this.labelValue.AccessibleDescription = null;
            this.labelValue.AccessibleName = null;
            resources.ApplyResources(this.labelValue, "labelValue");
            this.labelValue.Font = null;
            this.labelValue.Name = "labelValue";
            this.label5.AccessibleDescription = null;
            this.label5.AccessibleName = null;
            resources.ApplyResources(this.label5, "label5");
            this.label5.Font = null;
            this.label5.Name = "label5";
            this.numericUpDownMax.AccessibleDescription = null;
            this.numericUpDownMax.AccessibleName = null;
            resources.ApplyResources(this.numericUpDownMax, "numericUpDownMax");
            this.numericUpDownMax.Font = null;
            this.numericUpDownMax.Name = "numericUpDownMax";
            this.numericUpDownMax.Value = new decimal(new int[] {
                                                                    0,
                                                                    0,
                                                                    0,
                                                                    0});
            this.numericUpDownMax.ValueChanged += new System.EventHandler(this.numericUpDownMax_ValueChanged);
            this.numericUpDownMax.Leave += new System.EventHandler(this.numericUpDownMax_Leave);
            this.numericUpDownMin.AccessibleDescription = null;
            this.numericUpDownMin.AccessibleName = null;
            resources.ApplyResources(this.numericUpDownMin, "numericUpDownMin");
            this.numericUpDownMin.Font = null;
            this.numericUpDownMin.Name = "numericUpDownMin";
            this.numericUpDownMin.Value = new decimal(new int[] {
                                                                    0,
                                                                    0,
                                                                    0,
                                                                    0});
            this.numericUpDownMin.ValueChanged += new System.EventHandler(this.numericUpDownMin_ValueChanged);
            this.numericUpDownMin.Leave += new System.EventHandler(this.numericUpDownMin_Leave);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                      this.menuItemGetCurve,
                                                                                      this.menuItemShowAll,
                                                                                      this.menuItemGrenzwerteSetzen,
                                                                                      this.menuItemRange,
                                                                                      this.menuItemHelp});
            resources.ApplyResources(this.mainMenu1, "mainMenu1");
            // 
            // menuItemGetCurve
            // 
            resources.ApplyResources(this.menuItemGetCurve, "menuItemGetCurve");
            this.menuItemGetCurve.Index = 0;
            this.menuItemGetCurve.Click += new System.EventHandler(this.menuItemGetCurve_Click);
            // 
            // menuItemShowAll
            // 
            resources.ApplyResources(this.menuItemShowAll, "menuItemShowAll");
            this.menuItemShowAll.Index = 1;
            this.menuItemShowAll.Click += new System.EventHandler(this.menuItemShowAll_Click);
            // 
            // menuItemGrenzwerteSetzen
            // 
            resources.ApplyResources(this.menuItemGrenzwerteSetzen, "menuItemGrenzwerteSetzen");
            this.menuItemGrenzwerteSetzen.Index = 2;
            this.menuItemGrenzwerteSetzen.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                                      this.menuItem5Pzt,
                                                                                                      this.menuItem10Pzt,
                                                                                                      this.menuItem20Pzt,
                                                                                                      this.menuItem30Pzt,
                                                                                                      this.menuItemLimits_Other});
            // 
            // menuItem5Pzt
            // 
            resources.ApplyResources(this.menuItem5Pzt, "menuItem5Pzt");
            this.menuItem5Pzt.Index = 0;
            this.menuItem5Pzt.Click += new System.EventHandler(this.menuItem5Pzt_Click);
            // 
            // menuItem10Pzt
            // 
            resources.ApplyResources(this.menuItem10Pzt, "menuItem10Pzt");
            this.menuItem10Pzt.Index = 1;
            this.menuItem10Pzt.Click += new System.EventHandler(this.menuItem10Pzt_Click);
            // 
            // menuItem20Pzt
            // 
            resources.ApplyResources(this.menuItem20Pzt, "menuItem20Pzt");
            this.menuItem20Pzt.Index = 2;
            this.menuItem20Pzt.Click += new System.EventHandler(this.menuItem20Pzt_Click);
            // 
            // menuItem30Pzt
            // 
            resources.ApplyResources(this.menuItem30Pzt, "menuItem30Pzt");
            this.menuItem30Pzt.Index = 3;
            this.menuItem30Pzt.Click += new System.EventHandler(this.menuItem30Pzt_Click);
            // 
            // menuItemLimits_Other
            // 
            resources.ApplyResources(this.menuItemLimits_Other, "menuItemLimits_Other");
            this.menuItemLimits_Other.Index = 4;
            this.menuItemLimits_Other.Click += new System.EventHandler(this.menuItemLimits_Other_Click);
            // 
            // menuItemRange
            // 
            resources.ApplyResources(this.menuItemRange, "menuItemRange");
            this.menuItemRange.Index = 3;
            this.menuItemRange.Click += new System.EventHandler(this.menuItemRange_Click);
            // 
            // menuItemHelp
            // 
            resources.ApplyResources(this.menuItemHelp, "menuItemHelp");
            this.menuItemHelp.Index = 4;
            this.menuItemHelp.Click += new System.EventHandler(this.menuItemHelp_Click);
            // 
            // labelHelp
            // 
            this.labelHelp.AccessibleDescription = null;
            this.labelHelp.AccessibleName = null;
            resources.ApplyResources(this.labelHelp, "labelHelp");
            this.labelHelp.BackColor = System.Drawing.Color.White;
            this.labelHelp.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(255)));
            this.labelHelp.Name = "labelHelp";
            // 
            // StartanlaufDialog
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.Dialog;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.labelHelp);
            this.Controls.Add(this.zedGraphControl1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Font = null;
            this.Menu = this.mainMenu1;
            this.Name = "StartanlaufDialog";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownInterval)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWindowStart)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMin)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

		#region Reaktionen auf Aenderungen

		/// <summary>
		/// Falls der Wert kleiner als Max und groesser als wertebereich.min ist, wird er übernommen
		/// </summary>
		/// <param name="val">Der neue Wert</param>
		/// <param name="min">Aktuelle Untere Grenze</param>
		/// <param name="max">Obere Grenze</param>
		private void SetMin(decimal val, ref decimal min, ref decimal max, int n)
		{
			// A value at or above the current max, or above the range, is not stored, but it still
			// updates OK so that the user sees the pair is invalid.
			if (val >= max || (GFloat)val > wertebereich.max)
			{
				SetButtonState(val, max);
				return;
			}
			// A value below the range is stored as decimal.MinValue, which stands for no lower
			// limit.
			if ((GFloat)val < wertebereich.min) min = decimal.MinValue;//Range Check
			else min = val;
			// The bar is drawn from val rather than from the stored min; SetBarValues caps values
			// outside the range for display.
			SetBarValues(max, val, n);
			SetButtonState(min, max);
		}

		/// <summary>
		/// Falls der Wert groesser als Min und kleiner als wertebereich.max ist, wird er übernommen
		/// </summary>
		/// <param name="val">Der neue Wert</param>
		/// <param name="min">Untere Grenze</param>
		/// <param name="max">Aktuelle Obere Grenze</param>
		private void SetMax(decimal val, ref decimal min, ref decimal max, int n)
		{
			// Mirrors SetMin: a value at or below min, or below the range, is rejected; a value
			// above the range becomes decimal.MaxValue, meaning no upper limit.
			if (val <= min || (GFloat)val < wertebereich.min)
			{
				SetButtonState(min, val);
				return;
			}
			if ((GFloat)val > wertebereich.max) max = decimal.MaxValue;//Range Check
			else max = val;
			SetBarValues(val, min, n);
			SetButtonState(min, max);
		}

		/// <summary>
		/// Wert der gegebenen Säule setzen
		/// </summary>
		/// <param name="max">Oberer Grenzwert</param>
		/// <param name="min">Unterer Grenzwert</param>
		/// <param name="index">Säulenindex</param>
		private void SetBarValues(decimal max, decimal min, int index)
		{
			// Open or out-of-range ends are drawn 20% of the range beyond the range. With a range
			// of 0 to 100, max 150 becomes a top of 120.
			if ((GFloat)max > wertebereich.max)
				max = (decimal)(wertebereich.max + (GFloat)0.2*(wertebereich.max - wertebereich.min));
			if ((GFloat)min < wertebereich.min)
				min = (decimal)(wertebereich.min - (GFloat)0.2*(wertebereich.max - wertebereich.min));
			// Anteil der oberen Säule oberhalb des wertebereich.max
			try 
			{
				// Sets where the green part of the gradient ends. Example: top 120, bottom 10 and
				// range maximum 100 give 1 - 20/110 ≈ 0.82, so the part above the range fades to
				// white.
				decimal hilf = 1 - (max - (decimal)wertebereich.max)/(max - min);
				platzierung[2] = (float)Math.Min(1,hilf);
			}
			catch {platzierung[2] = 0;}
			// Anteil der unteren Säule unterhalb von wertebereich.min
			try
			{ 
				// Sets where green starts from below; a bottom inside the range gives a negative
				// value, which is clamped to 0. When top equals bottom, the division throws and
				// the catch values are used instead.
				decimal hilf = ((decimal)wertebereich.min - min)/(max - min);
				platzierung[1] = (float)Math.Max(0,hilf);
			}
			catch {platzierung[1] = 10000;}

			// farben and platzierung are shared by all bars and changed before each new Fill is
			// built.
			bars[index].Bar.Fill = new Fill(farben, platzierung, 270.0F);

			// For a hi-low bar, Y is the top edge and Z is the bottom edge.
			bars[index].Points[0].Y = (double)max;
			bars[index].Points[0].Z = (double)min;

			this.zedGraphControl1.Invalidate();
		}

		/// <summary>
		/// Die NumericUpDown-Boxen aktualisieren
		/// </summary>
		/// <param name="n">Index im comboboxWert</param>
		private void SetWertNumBox(int n)
		{
			// Setting the boxes below fires their ValueChanged handlers, so redraws are held back
			// and the flag is then restored to its old value, not simply set to true.
			bool flag = GraphAktualisieren;
			GraphAktualisieren = false;

			//Wert in ComboBox Rand einsetzen
			comboBoxWert.SelectedIndex = n;

			//Untere und Obere Grenze üernehmen
			numericUpDownMax.Value = Max[n];
			// Max is set before Min. Each assignment goes through SetMin or SetMax against the
			// other array value, which is already in place.
			numericUpDownMin.Value = Min[n];

			numericUpDownMax.Invalidate();
			numericUpDownMin.Invalidate();
			
			// Works out OK from the stored pair, so a rejected attempt from earlier does not leave
			// OK wrong.
			SetButtonState(Min[n], Max[n]);

			//Entsprechen des Kurvenwertes einsetzen
			labelValue.Text = this.GetCurveValue(n);

			GraphAktualisieren = flag;
		}

		private string GetCurveValue(int n)
		{
			int index;
			// The X position comes from the bar of the entry now selected in comboBoxWert. Any
			// failure, such as no curve or a position past the last sample, shows "-".
			double x = bars[comboBoxWert.SelectedIndex].Points[0].X;
			try
			{
				// Interpolates between the sample just left of x and the next one, then formats
				// the result with the measurement unit.
				index = FindePunkt(x);
				float val = (float)InterpoliereLinear(curve.Points[index], curve.Points[index + 1], x);
				GFloat gf = new GFloat(val, this.einheit);
				return gf.ToString();
			}
			catch { return "-"; }
		}

		#endregion

		#region Eingabe

		/// <summary>
		/// Ab sofort verwende das angegebene Intervall
		/// </summary>
		private void numericUpDownInterval_ValueChanged(object sender, System.EventArgs e)
		{
			interval = (double)numericUpDownInterval.Value;
			// The window start must be at least six intervals. For example, with interval 2.0 and
			// window start 10, 12 >= 10, so the window start is raised to 12.
			if (interval*6 >= windowStart)
			{
				windowStart = interval*6;
				// This assignment runs the window-start handler, which moves the last bar and the
				// X axis.
				numericUpDownWindowStart.Value = (decimal)windowStart;
				fShowAll = false;
			}
			this.RecalcStep();

			// Bars 0–4 move to interval*1 to interval*5; for interval 2 that is 2, 4, 6, 8 and 10
			// seconds.
			for (byte loop=0; loop<bars.Length-1; loop++)
				bars[loop].Points[0].X = interval*(loop + 1);

			//Breite einstellen
			for (byte loop = 0; loop < bars.Length-1; loop++)
				bars[loop].width = bars[loop+1].Points[0].X - bars[loop].Points[0].X;

			// The combo box labels show the bar times, so they are rebuilt after every move.
			this.InitComboBoxWert();

			// Skipped when called during a batch update, where the caller redraws at the end.
			if (GraphAktualisieren)
			{
				this.zedGraphControl1.AxisChange();
				this.zedGraphControl1.Refresh();
			}
		}

		/// <summary>
		/// Ab sofort verwende den angegebenen Anfang des Graphen
		/// </summary>
		private void numericUpDownWindowStart_ValueChanged(object sender, System.EventArgs e)
		{
			//Nicht die volle Grafik anzeigen
			if (interval*6 >= (double)numericUpDownWindowStart.Value)
				numericUpDownWindowStart.Value = (decimal)(interval*6);
			// Any change of the window start leaves show-all mode, because the X axis is reset to
			// the window view below.
			fShowAll = false;

			//Arg, denn sonst gibt's graphische Fehler
			windowStart = (double)numericUpDownWindowStart.Value;
			// With window start 12, the X axis now ends at 15.6.
			zedGraphControl1.GraphPane.XAxis.Scale.Max = this._GetXAxeBereich();
			this.RecalcStep();

			// Only the last bar follows the window start. The widths below then make each bar
			// reach the next one, so bar 4 spans from interval*5 to the window start.
			bars[bars.Length-1].Points[0].X = windowStart;

			for (byte loop = 0; loop < bars.Length-1; loop++)
				bars[loop].width = bars[loop+1].Points[0].X - bars[loop].Points[0].X;

			this.InitComboBoxWert();

			if (GraphAktualisieren)
			{
				this.zedGraphControl1.AxisChange();
				this.zedGraphControl1.Refresh();
			}
		}

		/// <summary>
		/// Neue Grenzwerteinstellungen bezueglich des neuen Intervals der X-Werte
		/// </summary>
		private void RecalcStep()
		{
			// Grid and labels fall on every interval, so the bar positions line up with major
			// ticks.
			this.zedGraphControl1.GraphPane.XAxis.Scale.MajorStep = this.interval;
		}

		/// <summary>
		/// comboBoxWert neuaufbereiten
		/// </summary>
		private void InitComboBoxWert()
		{
			// Keeps the selection the user had, or selects the first entry if there was none,
			// after the list is rebuilt.
			int n = this.comboBoxWert.SelectedIndex;
			if (n < 0) n = 0;

			comboBoxWert.Items.Clear();
			// For example, interval 1 and window start 10 give "1.0s" to "5.0s" and then "10.0s",
			// in the same order as the bars.
			for (int loop=0; loop<5; loop++)
				comboBoxWert.Items.Add(((loop+1)*interval).ToString("N1") + "s");
			comboBoxWert.Items.Add(windowStart.ToString("N1") + "s");

			// Restoring the index fires SelectedIndexChanged, which reloads the numeric boxes.
			comboBoxWert.SelectedIndex = n;
		}

		/// <summary>
		/// Balken der Grafik hinzufügen
		/// </summary>
		private void AddBars()
		{
			// The first five X values are multiples of the interval, and the last is the window
			// start.
			double[] x = new double[LimitCount];

			//Balken-X-Werte setzen
			for (int loop=0; loop<LimitCount-1; loop++) x[loop] = interval*(loop+1);
			//Letzter Balken 
			x[LimitCount-1] = windowStart;

			//Säulen einfügen
			double[] hilf1 = {x[0]};
			// All bars start with zero top and bottom; real heights come from SetBarValues below.
			double[] hilf2 = {0};
			double[] hilf3 = {0};
			for (int loop=0; loop<LimitCount; loop++)
			{
				hilf1[0] = x[loop];
				// The same one-element array is reused for each bar, with only its X value changed
				// between calls.
				bars[loop] = zedGraphControl1.GraphPane.AddHiLowBar("", hilf1, hilf2, hilf3, 1, Color.LimeGreen);
				bars[loop].Bar.Fill = new Fill(farben, platzierung, 270.0F);
				bars[loop].Bar.Border.IsVisible = false;
				bars[loop].Bar.IsAutoSize = true;
			}

            //Säulen füllen
			for (int loop=0; loop<LimitCount; loop++) 
				SetBarValues(Max[loop], Min[loop], loop);

			//Der letzte Balken reicht bis zum Ende der Grafik
			bars[LimitCount-1].width = 10000;
		}

		/// <summary>
		/// Falls Grafik geändert wurde, reagieren
		/// </summary>
		private void zedGraphControl1_Resize(object sender, System.EventArgs e) {this.RecalcStep();}

		/// <summary>
		/// Grenzwerte des gewählten Zeitpunktes anzeigen
		/// </summary>
		private void comboBoxWert_SelectedIndexChanged(object sender, System.EventArgs e)
			{this.SetWertNumBox(this.comboBoxWert.SelectedIndex);}

		/// <summary>
		/// Wird bei jeder Änderung des Wertes in der numericUpDown-Komponente aufgerufen. Dieser wird zugewiesen, falls er im zum Wertebereich
		/// </summary>
		private void numericUpDownMin_ValueChanged(object sender, System.EventArgs e)
		{
			// Ignores changes while no time entry is selected, since there is then no bar index.
			if (comboBoxWert.SelectedIndex < 0) return;

			decimal val = numericUpDownMin.Value;
			// The array elements are passed by ref, so SetMin writes straight into Min and Max of
			// the selected bar.
			SetMin(val, ref Min[comboBoxWert.SelectedIndex], ref Max[comboBoxWert.SelectedIndex], comboBoxWert.SelectedIndex);

			if (GraphAktualisieren)
			{
				this.zedGraphControl1.AxisChange();
				this.zedGraphControl1.Refresh();
			}
		}

		/// <summary>
		/// Wird bei jeder Änderung des Wertes in der numericUpDown-Komponente aufgerufen. Dieser wird zugewiesen, falls er im zum Wertebereich
		/// </summary>
		private void numericUpDownMax_ValueChanged(object sender, System.EventArgs e)
		{
			if (comboBoxWert.SelectedIndex < 0) return;

			// Same flow as the Min box, but through SetMax.
			SetMax(numericUpDownMax.Value, ref Min[comboBoxWert.SelectedIndex], ref Max[comboBoxWert.SelectedIndex], comboBoxWert.SelectedIndex);
            
            if (GraphAktualisieren)
            {
                this.zedGraphControl1.AxisChange();
                this.zedGraphControl1.Refresh();
            }
		}


		/// <summary>
		/// Kurve einlesen und graphisch darstellen
		/// </summary>
		private void menuItemGetCurve_Click(object sender, System.EventArgs e)
		{
			// Limits from the curve can only be set once it has at least one point.
			KurveEinlesenUndZeichnen();
		
			this.zedGraphControl1.Refresh();

			this.menuItemGrenzwerteSetzen.Enabled = curve.Points.Count > 0;
		}

		/// <summary>
		/// Programmiert einlesen
		/// </summary>
		/// <returns>Programm-Array</returns>
		private ushort[] GetOnlineData()
		{
			// Reads the block of program words for this element from the program memory that
			// Abarbeitung exposes, starting at the element's program index.
			ushort[] programm = new ushort[Operator.GetProgrammLength()];
			
			int pos = Operator.CalculateProgrammIndex();
			for (ushort loop=0; loop<programm.Length; loop++)
				programm[loop] = (ushort)Abarbeitung.ReadInt16FromProg(pos + loop);
			return programm;
		}

		/// <summary>
		/// Simulationsprogramm einlesen
		/// </summary>
		/// <returns>Programm-Array</returns>
		private ushort[] GetSimData()
		{
			// Uses the same reading path as GetOnlineData; its result feeds KurveZeichnen in
			// simulation mode.
			ushort[] programm = new ushort[Operator.GetProgrammLength()];
			
			int pos = Operator.CalculateProgrammIndex();
			for (ushort loop=0; loop<programm.Length; loop++)
				programm[loop] = (ushort)Abarbeitung.ReadInt16FromProg(pos + loop);
			return programm;
		}

		/// <summary>
		/// Kurve zeichnen
		/// </summary>
		/// <param name="programm">Programm-Array</param>
		private void KurveZeichnen(ushort[] programm)
		{
			//Kurve löschen
			(curve.Points as PointPairList).Clear(); 

			//Kurve zeichnen
			float hilf;
			int i=0;
			// Word 18 gives how many points to draw. Each point's value is in a pair of words
			// taken from the last 28 words of the program.
			for (; i<programm[18]; i++)
			{
				// Low word first, then high word. For point 0, the low word is at Length-28 and
				// the high word at Length-27, giving (high << 16) + low, which is placed at the
				// matching sample time.
				hilf = ((uint)programm[1 + 2*i + (programm.Length-28)]<<16) + programm[2*i + (programm.Length-28)];
				(curve.Points as PointPairList).Add(this.Abtastpunkte[i], hilf);
			}
		}

		/// <summary>
		/// KurveEinlesenUndZeichnen
		/// </summary>
		private void KurveEinlesenUndZeichnen()
		{
			// The CPU read fills programm in place; data is later replaced by the program built
			// locally.
			short progLength = (short)Operator.GetProgrammLength();
			ushort[] programm = new ushort[progLength];

			//Daten über online-Verbindung einlesen
			if (Form1.form.progModus == Form1.ProgModus.Programieren ||
				Form1.form.progModus == Form1.ProgModus.Online)
			{
				ushort[] data = new ushort[progLength];

				// Shows a wait cursor on the form and the chart while the read blocks.
				this.zedGraphControl1.Cursor = this.Cursor = Cursors.WaitCursor;
				// Reads this element's program words from the CPU, starting at the element's
				// program index.
				CommERROR val = Form1.form.komm.GetCPUArray(CPUKommunikation.FeldTyp.Programm, ref programm, 1000, Operator.CalculateProgrammIndex());
				this.zedGraphControl1.Cursor = this.Cursor = Cursors.Arrow;
				if (val.errorState == CommERROR.ERRORs.OK)
				{
					//Ist das Programm auf der CPU mit dem von WatchDogPRO uebereinstimmend?
					data = Operator.Make();
					// If any of the first 8 words differ from the locally built program, a warning
					// is shown and the chart keeps its old curve.
					for (int n=0; n<8; n++)
						if (programm[n] != data[n]) 
						{
							MessageBox.Show(this, Form1.res.GetString("txt206").Replace(@"\n", "\n"), Form1.res.GetString("txt123"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
							return;
						}
				}
				else 
				{
					//kein Logging
					MessageBox.Show(this, Form1.res.GetString("txt204").Replace(@"\n", "\n") + val.ToString(), Form1.res.GetString("Fehler"), 
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					// On a communication error the message includes the error, and the curve is
					// not redrawn.
					return;
				}
			}
			//Simulations-Daten einlesen
            else programm = this.GetSimData();

			// Reached only after a successful read or in simulation.
			this.KurveZeichnen(programm);
		}

		/// <summary>
		/// Ganze Kurve anzeigen, bzw. Rueckfall auf eingestellte Werte
		/// </summary>
		private void menuItemShowAll_Click(object sender, System.EventArgs e)
		{
			//Icon Alles anzeigen / zurueck
			fShowAll = !fShowAll;

			//Falls Alles anzeigen
			if (fShowAll == true)
			{
				//Zum letzten Punkt springen
				int index = curve.Points.Count;
				// Uses the last curve point; with no curve it uses index 0, which is time 0.
				index = index > 0 ? index - 1 : 0;
				// Example: 14 points from the newer table give 62.2 × 1.05 ≈ 65.3. If that is
				// below 1.1 times the window start, the normal window range is used instead.
				double x = Abtastpunkte[index]*1.05;
				if (x < windowStart*1.1) x = this._GetXAxeBereich();

				zedGraphControl1.GraphPane.XAxis.Scale.Max = x;
			}
				//Rückfall
			else zedGraphControl1.GraphPane.XAxis.Scale.Max = this._GetXAxeBereich();

			this.RecalcStep();
			this.zedGraphControl1.AxisChange();
			this.zedGraphControl1.Refresh();
		}

		/// <summary>
		/// Neue Grenzwerte setzen, die sich an der Oberkante der Kurve befinden. 
		/// </summary>
		/// <param name="MinToleranz">Toleranz unten</param>
		/// <param name="MaxToleranz">Toleranz oben</param>
		private void SetValues(decimal MinToleranz, decimal MaxToleranz)
		{
			string msg;
			// Limits can only be written in programming mode. The user may switch the main form to
			// its first mode entry, after which the controls are enabled again; cancelling leaves
			// everything as it was.
			if (Form1.form.progModus != Form1.ProgModus.Programieren)
			{
				//Messagebox, zurueck oder Abbruch?
				msg = string.Format(Form1.res.GetString("txt200").Replace(@"\n", "\n"), Form1.form.progModus, Form1.ProgModus.Programieren);
				if (MessageBox.Show(this, msg, Form1.res.GetString("txt201"), MessageBoxButtons.OKCancel) == DialogResult.OK)
				{
					Form1.form.comboBoxItem_Modus.ComboBox.SelectedIndex = 0;

					ControlsEnableSetzen(Form1.form.progModus);
				}
				else return;
			}

            double x;
			// The tolerances are fractions of the range. For example, 0.10 with a range of 0 to
			// 200 gives 20 below the lowest and 20 above the highest curve value.
			decimal minTol = MinToleranz*(decimal)(wertebereich.max - wertebereich.min);
			decimal maxTol = MaxToleranz*(decimal)(wertebereich.max - wertebereich.min);
			// Redraws are held back while all six pairs change and are done once at the end.
			bool flag = GraphAktualisieren;
			GraphAktualisieren = false;

			//bars = X_Werte
			for (int n=0; n<bars.Length-1; n++)
			{
				// Each of the first five bars takes the curve extremes between its own time and
				// the next bar's time.
				x = bars[n].Points[0].X;
				decimal min, max;
				// If a span lies outside the curve, the update stops here; pairs already changed
				// are kept, and the boxes and chart are refreshed.
				try {GetCurveWertebereich(x, bars[n+1].Points[0].X, out min, out max);}
				catch 
				{
					SetWertNumBox(this.comboBoxWert.SelectedIndex);
					GraphAktualisieren = flag;
					this.zedGraphControl1.AxisChange();
					this.zedGraphControl1.Refresh();
					return;
				}
				// Min is set, then Max, then Min again, so that no order of old and new values
				// gets blocked. Example: old pair 50..60, new 60..100. The first SetMin(60) is
				// rejected because 60 >= 60, SetMax(100) is accepted, and the second SetMin(60)
				// then succeeds.
				SetMin(Helpers.Limit((decimal)wertebereich.min, (decimal)wertebereich.max, min - minTol), ref Min[n], ref Max[n], n);
				SetMax(Helpers.Limit((decimal)wertebereich.min, (decimal)wertebereich.max, max + maxTol), ref Min[n], ref Max[n], n);
				SetMin(Helpers.Limit((decimal)wertebereich.min, (decimal)wertebereich.max, min - minTol), ref Min[n], ref Max[n], n);
			}
			// The last bar covers the curve from the window start to its last sample.
			x = bars[bars.Length-1].Points[0].X;
			decimal mn, mx;
			try {GetCurveWertebereich(x, curve.Points[curve.Points.Count-1].X, out mn, out mx);}
			catch 
			{
				SetWertNumBox(this.comboBoxWert.SelectedIndex);
				GraphAktualisieren = flag;
				this.zedGraphControl1.AxisChange();
				this.zedGraphControl1.Refresh();
				return;
			}
			SetMin(Helpers.Limit((decimal)wertebereich.min, (decimal)wertebereich.max, mn - minTol), ref Min[bars.Length-1], ref Max[bars.Length-1], bars.Length-1);
			SetMax(Helpers.Limit((decimal)wertebereich.min, (decimal)wertebereich.max, mx + maxTol), ref Min[bars.Length-1], ref Max[bars.Length-1], bars.Length-1);
			SetMin(Helpers.Limit((decimal)wertebereich.min, (decimal)wertebereich.max, mn - minTol), ref Min[bars.Length-1], ref Max[bars.Length-1], bars.Length-1);
            
			//X-Wert neu zurueck
			bars[bars.Length-1].Points[0].X = x;
            // Writes the stored pair straight into the last bar, so decimal.MinValue or
            // decimal.MaxValue from SetMin or SetMax end up as its edges.
            bars[bars.Length-1].Points[0].Y = (double)Max[bars.Length-1];
			bars[bars.Length-1].Points[0].Z = (double)Min[bars.Length-1];

			// Reloads the boxes for the selected entry so that they show the new limits.
			SetWertNumBox(this.comboBoxWert.SelectedIndex);
			GraphAktualisieren = flag;
			this.zedGraphControl1.AxisChange();
			this.zedGraphControl1.Refresh();
		}

		/// <summary>
		/// Finde den Index des Abtastpunktes links von x
		/// </summary>
		/// <param name="x">Zu suchender Punkt</param>
		/// <returns>Index des gefundenen Punktes</returns>
		private int FindePunkt(double x)
		{
			// Returns the index of the sample at or left of x that still has a next curve point.
			// An exact hit on the last point steps back one. Example with the newer table and x =
			// 2.0: 2.2 at index 4 is the first larger value, so 3 (time 1.5) is returned. If x is
			// past the curve, an exception is thrown.
			for (int loop=0; loop<Abtastpunkte.Length; loop++)
			{
				//Falls x in die Menge der Abtastpunkte fällt
				if (x == Abtastpunkte[loop])
				{
					//Falls der letzte, dann Index zurück
					if (loop < curve.Points.Count - 1)
						return loop;
					else return loop - 1;
				}
				//Falls Punkt kleiner ist als alle weiteren, dann liegt er zwischen dem jetzigen und dem unteren Punkt
				if ((x < Abtastpunkte[loop]) && (loop < curve.Points.Count))
					return loop - 1;
			}

			//x liegt ausserhalb der Kurve
			throw new Exception();
		}

		/// <summary>
		/// Errechne Y = m*(x - xp) + yp
		/// </summary>
		/// <param name="p1">Punkt links</param>
		/// <param name="p2">Punkt rechts</param>
		/// <param name="x">X-Koordinate</param>
		/// <returns>Y-Wert zum X-Wert ((m*(x - xp) + yp))</returns>
		private decimal InterpoliereLinear(PointPair p1, PointPair p2, double x)
			{ return (decimal)(p1.Y + (x - p1.X)*(p2.Y - p1.Y)/(p2.X - p1.X)); }

		/// <summary>
		/// Lese den Wertebereich aus
		/// </summary>
		/// <param name="x1">X1 links</param>
		/// <param name="x2">X2 rechts</param>
		/// <param name="min">Output: minimaler Wert</param>
		/// <param name="max">Output: maximaler Wert</param>
		private void GetCurveWertebereich(double x1, double x2, out decimal min, out decimal max)
		{
			// Starts with the interpolated values at both ends. Example: points (1.5, 10) and
			// (2.2, 24) give 10 + 0.5 × 14 / 0.7 = 20 at x = 2.0.
			int i = FindePunkt(x1);
			min = max = InterpoliereLinear(curve.Points[i], curve.Points[i+1], x1);

			int j = FindePunkt(x2);
			decimal valJ = InterpoliereLinear(curve.Points[j], curve.Points[j+1], x2);
			min = Math.Min(min, valJ);
			max = Math.Max(max, valJ);

			// Adds the samples between the two ends; with i = 2 and j = 5, points 3, 4 and 5 are
			// checked.
			for (int loop=0; loop<j-i; loop++)
			{
				min = Math.Min(min, (decimal)curve.Points[i+loop+1].Y);
				max = Math.Max(max, (decimal)curve.Points[i+loop+1].Y);
			}
		}

		/// <summary>
		/// Zusätzliche Grenzwertvorgaben zuerst in Prozent, dann als absolute Zahl
		/// </summary>
		private void menuItemLimits_Other_Click(object sender, System.EventArgs e)
		{
			// The lower input is negated before use. An entry v gives a lower limit at the curve
			// minimum + v% of the range, so v = -10 places it 10% below.
			GrenzwerteSetzen dlg = new GrenzwerteSetzen();            
			if(dlg.ShowDialog(this) == DialogResult.OK)
				// absolute Grenzwerte berechnen
				this.SetValues(-1*dlg.numericUpDownMin.Value/100, dlg.numericUpDownMax.Value/100);
		}

		/// <summary>
		/// Grenzen um 10% setzen
		/// </summary>
		private void menuItem10Pzt_Click(object sender, System.EventArgs e)
			{this.SetValues(new decimal(0.10), new decimal(0.10));}
		/// <summary>
		/// Grenzen um 20% setzen
		/// </summary>
		private void menuItem20Pzt_Click(object sender, System.EventArgs e)
			{this.SetValues(new decimal(0.20), new decimal(0.20));}
		/// <summary>
		/// Grenzen um 30% setzen
		/// </summary>
		private void menuItem30Pzt_Click(object sender, System.EventArgs e)
			{this.SetValues(new decimal(0.30), new decimal(0.30));}

		/// <summary>
		/// Grenzen um 5% setzen
		/// </summary>
		private void menuItem5Pzt_Click(object sender, System.EventArgs e)
			{this.SetValues(new decimal(0.050), new decimal(0.050));}

		/// <summary>
		/// Ablese welche Koordinaten Mouse innerhalb eines Graphen hat
		/// </summary>
		private void zedGraphControl1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			//Transformation von Pixel auf Eingabewert
			this.zedGraphControl1.GraphPane.ReverseTransform(new PointF(e.X,e.Y), out MouseX, out MouseY);
			// Rounding to the box's decimal places keeps the value in a form the numeric box can
			// show.
			MouseY = Math.Round(MouseY, this.numericUpDownMin.DecimalPlaces);
		}

		/// <summary>
		/// Zeit und Wert des Punktes unter der Maus anzeigen
		/// </summary>
		private string zedGraphControl1_PointValueEvent(ZedGraphControl sender, GraphPane pane, CurveItem curve, int iPt)
		{
			// The tooltip shows the time with one decimal, e.g. "2.2s: ", followed by the value
			// with its unit.
			PointPair p = curve.Points[iPt];
			return p.X.ToString("N1") + "s: " + new GFloat((float)p.Y, einheit).ToString();
		}

		/// <summary>
		/// Hilfe aufrufen
		/// </summary>
		private void menuItemHelp_Click(object sender, System.EventArgs e)
		{
			System.Reflection.Assembly aktAssembly = System.Reflection.Assembly.GetExecutingAssembly();
			// The help file is in a language-dependent subfolder next to the executable and is
			// opened with hh.exe at a fixed topic map id; if it fails to start, the error text is
			// shown.
			string pfad = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + Form1.res.GetString("txtHilfePfad") + @"\"; 
			string parameters = @"-mapid 629 ms-its:" + pfad + "WatchdogProEnvironment.chm";
			try 
			{System.Diagnostics.Process.Start("hh.exe", parameters);}
			catch (Exception e1) {MessageBox.Show(this, e1.Message);}
		}

		/// <summary>
		/// Ausblenden des LabelHelp
		/// </summary>
		private bool zedGraphControl1_MouseDownEvent(ZedGraph.ZedGraphControl sender, MouseEventArgs e) 
		{
			//Ausbleden
			this.labelHelp.Visible = false;
			
			//Transformation von Pixel auf Eingabewert
			double datenX, datenY;
			// Converts the click from pixels to time and value on the chart axes.
			this.zedGraphControl1.GraphPane.ReverseTransform(new PointF(e.X,e.Y), out datenX, out datenY);

			//Useless, wenn nicht innerhalb der Achsen
			int index;
			// Clicks outside the axes, or at negative time, are not handled, so ZedGraph processes
			// them as usual.
			if ((datenX > this.zedGraphControl1.GraphPane.XAxis.Scale.Max) ||
				(datenX < 0) ||
				(datenY > this.zedGraphControl1.GraphPane.YAxis.Scale.Max) ||
				(datenY < this.zedGraphControl1.GraphPane.YAxis.Scale.Min))
				return false;
			
			//Index nach GetValueIndex(x) ermitteln
			index = this.GetValueIndex(datenX);
			// A negative index means the click was left of the first bar.
			if (index < 0) return false;

			// rest = datenX % interval
			double rest = Math.IEEERemainder(datenX, interval);

			//Falls Eingabe erlaubt ist
			if (numericUpDownMax.Enabled == true)
			{
				//Je nach gewählter Maustaste den Maximalen oder Minimalen Wert festlegen
				if (e.Button == MouseButtons.Left)
					this.SetMin((decimal)datenY, ref Min[index], ref Max[index], index);
				else if (e.Button == MouseButtons.Right)
					this.SetMax((decimal)datenY, ref Min[index], ref Max[index], index);

				// A left click sets the lower limit and a right click the upper limit of the bar
				// under the pointer, but only when editing is enabled.
				if (this.GraphAktualisieren)
				{
					this.zedGraphControl1.AxisChange();
					this.zedGraphControl1.Refresh();
				}
			}
			
			//Grenzen setzen
			SetWertNumBox(index);

			// Returning true stops ZedGraph from handling this click further.
			return true;
		}

		/// <summary>
		/// Welcher Wert am nächsten ist
		/// </summary>
		/// <param name="X">X-Wert</param>
		/// <returns>Index des Grenzwertarrays</returns>
		private int GetValueIndex(double X)
		{
			// Example with interval 1 and window start 10: X = 2.5 gives 1, because bar 1 is at 2
			// and bar 2 at 3. X = 7 gives 4, X = 12 gives 5, and X = 0.5 gives -1.
			if (X >= bars[5].Points[0].X) return 5;
			for (int loop=0; loop<5; loop++)
				if (bars[loop].Points[0].X <= X && X <= bars[loop+1].Points[0].X) return loop;
			return -1;
		}


		/// <summary>
		/// Bei Leave ruft der Wert nochmal intern den Zwischenspeicher auf, womit er automatisch den Wert
		/// nur eintraegt falls er zwischen min und max ist.
		/// </summary>
		private void numericUpDownInterval_Leave(object sender, System.EventArgs e)
        {
            // Reading Value makes the control parse any text that is still being typed, so the
            // value is applied and clamped when focus leaves.
            decimal hilf = numericUpDownInterval.Value;
        }
	
		/// <summary>
		/// Bei Leave ruft der Wert nochmal intern den Zwischenspeicher auf, womit er automatisch den Wert
		/// nur eintraegt falls er zwischen min und max ist.
		/// </summary>
		private void numericUpDownWindowStart_Leave(object sender, System.EventArgs e)
        {
            decimal hilf = numericUpDownWindowStart.Value;
        }

		/// <summary>
		/// Bei Leave ruft der Wert nochmal intern den Zwischenspeicher auf, womit er automatisch den Wert
		/// nur eintraegt falls er zwischen min und max ist.
		/// </summary>
		private void numericUpDownMax_Leave(object sender, System.EventArgs e)
		{
			// If the pair is invalid, focus stays in the box until the user corrects it.
			if (!this.SetButtonState(this.numericUpDownMin.Value, this.numericUpDownMax.Value))
			{
				this.numericUpDownMax.Select();
				return;
			}
			// Assigning the value to itself commits any text still being typed through the normal
			// ValueChanged path.
			this.numericUpDownMax.Value = this.numericUpDownMax.Value;
		}
		/// <summary>
		/// Bei Leave ruft der Wert nochmal intern den Zwischenspeicher auf, womit er automatisch den Wert
		/// nur eintraegt falls er zwischen min und max ist.
		/// </summary>
		private void numericUpDownMin_Leave(object sender, System.EventArgs e)
		{
			if (!this.SetButtonState(this.numericUpDownMin.Value, this.numericUpDownMax.Value))
			{
				this.numericUpDownMin.Select();
				return;
			}
			this.numericUpDownMin.Value = this.numericUpDownMin.Value;
		}

		#endregion

		/// <summary>
		/// Gibt den aktuellen Bereich der Graphenachse zurück
		/// </summary>
		private double _GetXAxeBereich() {return windowStart*1.3d;}

		/// <summary>
		/// Erlaube die Änderung des Wertebereiches
		/// </summary>
		private void menuItemRange_Click(object sender, EventArgs e)
		{
			// The new range replaces the current one only when the user confirms the dialog.
			SWindowRangeDialog dlg = new SWindowRangeDialog(wertebereich);
			
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				wertebereich = dlg.wertebereich;

				//decimal für die alten limits aufbraäuchen
				decimal[] oldMax = (decimal[])Max.Clone();
				decimal[] oldMin = (decimal[])Min.Clone();
				
				for (int loop = 0; loop < oldMin.Length; loop++)
				{
					// Old limits are moved so that SetMin and SetMax accept them against the new
					// range. A max above the range is pushed 10000 past it, so that SetMax stores
					// it as decimal.MaxValue; the same applies to min with decimal.MinValue.
					if (oldMax[loop] <= (decimal)wertebereich.min) oldMax[loop] = (decimal)wertebereich.max;
					if (oldMax[loop] >  (decimal)wertebereich.max) oldMax[loop] = (decimal)(wertebereich.max + (GFloat)10000);
					if (oldMin[loop] >= (decimal)wertebereich.max) oldMin[loop] = (decimal)wertebereich.min;
					if (oldMin[loop] <  (decimal)wertebereich.min) oldMin[loop] = (decimal)(wertebereich.min - (GFloat)10000);
				}

				//grafik hat temporär keine Aktualisierung notwendig
				bool flag = GraphAktualisieren;
				// Spin box bounds change first, so that values inside the new range can be shown.
				GraphAktualisieren = false;
				numericUpDownMax.Minimum = numericUpDownMin.Minimum = (decimal)wertebereich.min;
				numericUpDownMax.Maximum = numericUpDownMin.Maximum = (decimal)wertebereich.max;

				//grafik aktualisieren, Grenzwerte auf Plausibilität prüfen
				this._SetGraph(wertebereich);
				// For each pair, min is set first and then max.
				for (int i = 0; i < Min.Length; i++)
				{
					SetMin(oldMin[i], ref Min[i], ref Max[i], i);
					SetMax(oldMax[i], ref Min[i], ref Max[i], i);

					// Only the selected bar's values are written back into the numeric boxes.
					if (i != comboBoxWert.SelectedIndex) continue;
					this.numericUpDownMax.Value = oldMax[i];
					this.numericUpDownMin.Value = oldMin[i];
				}

				// Restores the earlier redraw setting; no final redraw happens here beyond the one
				// done by _SetGraph.
				this.GraphAktualisieren = flag;
			}
		}
	}
}
