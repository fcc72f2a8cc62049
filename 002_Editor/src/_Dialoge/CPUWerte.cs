/*
 * Shows a tabbed dialog with a connected CPU's serial number, clock, status text, measured
 * voltages, currents and temperature, cycle times, memory-card state and version numbers, all read
 * through the passed CPUKommunikation. The constructor pauses the main form's watch via
 * Form1.form.fWatchSuspend and does a first read. After that, timer1 repeats the read every second
 * for as long as ccomm.CPUgefunden stays true. A failed date/time read clears that flag, which
 * stops the polling. A static flag keeps reads from overlapping, and OnClosed releases the watch
 * and stops the timer.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using EvtaVel.CpuComm;

namespace EvtaVel.Dialoge
{
	public class CPUWerte : System.Windows.Forms.Form
	{
        /// <summary>
        /// Counts live dialogs: it goes up in the constructor and down in Dispose, but only when
        /// components is non-null.
        /// </summary>
        public static int InstanceCounter;
        public enum CPUWerteTab { Werte, MMC, Status, Version};
		/// <summary>
		/// Shared by every instance: set while LesenUndAktualisieren runs and cleared before each
		/// of its returns, so a tick that arrives during a read (for example while progress output
		/// pumps the UI) returns at once.
		/// </summary>
		public static bool LesenUndAktualisierenAktiv = false;
        /// <summary>
        /// Copied from ccomm.Status.PINCodeFehlt after each read; while set, the status refresh,
        /// the PA read and therefore all value, memory-card and version updates are skipped.
        /// </summary>
        public bool PINInaktiv;
        private StringBuilder ErrorLog = new StringBuilder();

        #region Programm
		public CPUWerte(CPUKommunikation ccomm, System.Windows.Forms.Form Parent)
		{
            InstanceCounter++;
            this.ccomm = ccomm;
			InitializeComponent();
            // Reset in OnClosed; the two must stay paired or the main form's watch stays
            // suspended.
            Form1.form.fWatchSuspend = true;
            if (!Form1.optionen.fDebug)                             // Debug - Seite entfernen, falls inaktiv
            {
                // Debug is the last page, so removing it leaves the indices of the other pages
                // unchanged; LesenUndAktualisieren relies on Version being index 1.
                tabControl1.TabPages.Remove(Debug);
            }

			Anwendungsfenster = Parent;
			if (ccomm != null)
			{
				// Set before the first read so the timer keeps polling unless that read fails and
				// clears it again.
				ccomm.CPUgefunden = true;
				// Runs before any SelectedTab change, so SelectedIndex is still 0 (Values) and the
				// read is not skipped by the Version-page check.
				LesenUndAktualisieren();
                // With the PIN missing, the Version page is chosen instead of Values; while it is
                // selected, later ticks do no reads.
                if (ccomm.Status.PINCodeFehlt)
                {
                    tabControl1.SelectedTab = Version;
                    return;
                }
                tabControl1.SelectedTab = Values;
            }
        }

        // Konstruktor, bei dem das initiale Register angegeben werden kann
        public CPUWerte(CPUKommunikation ccomm, System.Windows.Forms.Form Parent, CPUWerteTab Tab)
            : this(ccomm, Parent)
        {
            // The chained constructor has already read and chosen a page, so this switch overrides
            // that choice, including the Version page picked for a missing PIN.
            switch (Tab)
            {
                case CPUWerteTab.MMC:
                    tabControl1.SelectedTab = MMCSlot;
                    break;
                case CPUWerteTab.Status:
                    tabControl1.SelectedTab = Status;
                    break;
                case CPUWerteTab.Version:
                    tabControl1.SelectedTab = Version;
                    break;
                default:
                    tabControl1.SelectedTab = Values;
                    break;
            }
        }

        /// <summary>
        /// Stopping and disposing timer1 here keeps ticks from reaching a closed form.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            Form1.form.fWatchSuspend = false;
            base.OnClosed(e);
            timer1.Stop();
            timer1.Dispose();
            Dispose(true);
        }
        
        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
                    InstanceCounter--;
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

        #region Vom Designer generierter Code
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label1a;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label2a;
        private System.Windows.Forms.Label label3a;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4a;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5a;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label6a;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label7a;
        private System.Windows.Forms.Label label8a;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button buttonShowLog;
        private System.Windows.Forms.Button buttonClearLog;
        private CPUKommunikation ccomm;
        private System.Windows.Forms.Label label9a;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label10a;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label labelMMCFeld;
        private System.Windows.Forms.Label label11a;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12a;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13a;
        private System.Windows.Forms.Label label13;
        private Form Anwendungsfenster;
        private System.Windows.Forms.TabPage Values;
        private System.Windows.Forms.TabPage MMCSlot;
        private System.Windows.Forms.TabPage Status;
        private System.Windows.Forms.TabPage Version;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label14a;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label15a;
        private System.Windows.Forms.Label label16a;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label17a;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage Debug;
        private System.Windows.Forms.Label label24a;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Label label25a;
        private System.Windows.Forms.Label label25;
		#endregion
		#region Sonstige Methoden

        /// <summary>
        /// Fires every 1000 ms; once a read has set CPUgefunden to false, nothing more is read
        /// until something sets it again.
        /// </summary>
        private void timer1_Tick(object sender, System.EventArgs e)
		{
			if (ccomm != null && ccomm.CPUgefunden)
			{
				LesenUndAktualisieren();
			}
		}

		/// <summary>
		/// timer1 is created already enabled, so ticks begin once the message loop runs; its first
		/// tick comes after the constructor's initial read.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CPUWerte));
            this.label1 = new System.Windows.Forms.Label();
            this.label1a = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label2a = new System.Windows.Forms.Label();
            this.label3a = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.buttonClose = new System.Windows.Forms.Button();
            this.label4a = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5a = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label6a = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label7a = new System.Windows.Forms.Label();
            this.label8a = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.Values = new System.Windows.Forms.TabPage();
            this.label24a = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.label17a = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.Version = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label16a = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label14a = new System.Windows.Forms.Label();
            this.label15a = new System.Windows.Forms.Label();
            this.label25a = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.MMCSlot = new System.Windows.Forms.TabPage();
            this.label10a = new System.Windows.Forms.Label();
            this.labelMMCFeld = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label9a = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11a = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12a = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label13a = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.Status = new System.Windows.Forms.TabPage();
            this.buttonShowLog = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.buttonClearLog = new System.Windows.Forms.Button();
            this.Debug = new System.Windows.Forms.TabPage();
            this.label18 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.tabControl1.SuspendLayout();
            this.Values.SuspendLayout();
            this.Version.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.MMCSlot.SuspendLayout();
            this.Status.SuspendLayout();
            this.Debug.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label1a
            // 
            resources.ApplyResources(this.label1a, "label1a");
            this.label1a.Name = "label1a";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label2a
            // 
            resources.ApplyResources(this.label2a, "label2a");
            this.label2a.Name = "label2a";
            // 
            // label3a
            // 
            resources.ApplyResources(this.label3a, "label3a");
            this.label3a.Name = "label3a";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.BackgroundImage = null;
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Font = null;
            this.buttonClose.Name = "buttonClose";
            // 
            // label4a
            // 
            resources.ApplyResources(this.label4a, "label4a");
            this.label4a.Name = "label4a";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5a
            // 
            resources.ApplyResources(this.label5a, "label5a");
            this.label5a.Name = "label5a";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label6a
            // 
            resources.ApplyResources(this.label6a, "label6a");
            this.label6a.Name = "label6a";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label7a
            // 
            resources.ApplyResources(this.label7a, "label7a");
            this.label7a.Name = "label7a";
            // 
            // label8a
            // 
            resources.ApplyResources(this.label8a, "label8a");
            this.label8a.Name = "label8a";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.BackgroundImage = null;
            this.tabControl1.Controls.Add(this.Values);
            this.tabControl1.Controls.Add(this.Version);
            this.tabControl1.Controls.Add(this.MMCSlot);
            this.tabControl1.Controls.Add(this.Status);
            this.tabControl1.Controls.Add(this.Debug);
            this.tabControl1.Font = null;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // Values
            // 
            resources.ApplyResources(this.Values, "Values");
            this.Values.BackgroundImage = null;
            this.Values.Controls.Add(this.label24a);
            this.Values.Controls.Add(this.label24);
            this.Values.Controls.Add(this.label6a);
            this.Values.Controls.Add(this.label7a);
            this.Values.Controls.Add(this.label4a);
            this.Values.Controls.Add(this.label2a);
            this.Values.Controls.Add(this.label2);
            this.Values.Controls.Add(this.label1a);
            this.Values.Controls.Add(this.label6);
            this.Values.Controls.Add(this.label1);
            this.Values.Controls.Add(this.label5a);
            this.Values.Controls.Add(this.label4);
            this.Values.Controls.Add(this.label8);
            this.Values.Controls.Add(this.label8a);
            this.Values.Controls.Add(this.label7);
            this.Values.Controls.Add(this.label5);
            this.Values.Controls.Add(this.label3);
            this.Values.Controls.Add(this.label3a);
            this.Values.Controls.Add(this.label17a);
            this.Values.Controls.Add(this.label17);
            this.Values.Font = null;
            this.Values.Name = "Values";
            this.Values.UseVisualStyleBackColor = true;
            // 
            // label24a
            // 
            resources.ApplyResources(this.label24a, "label24a");
            this.label24a.Name = "label24a";
            // 
            // label24
            // 
            resources.ApplyResources(this.label24, "label24");
            this.label24.Name = "label24";
            // 
            // label17a
            // 
            resources.ApplyResources(this.label17a, "label17a");
            this.label17a.Name = "label17a";
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // Version
            // 
            resources.ApplyResources(this.Version, "Version");
            this.Version.BackgroundImage = null;
            this.Version.Controls.Add(this.groupBox2);
            this.Version.Controls.Add(this.groupBox1);
            this.Version.Font = null;
            this.Version.Name = "Version";
            this.Version.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.BackgroundImage = null;
            this.groupBox2.Controls.Add(this.label16a);
            this.groupBox2.Controls.Add(this.label16);
            this.groupBox2.Font = null;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label16a
            // 
            resources.ApplyResources(this.label16a, "label16a");
            this.label16a.Font = null;
            this.label16a.Name = "label16a";
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Font = null;
            this.label16.Name = "label16";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.BackgroundImage = null;
            this.groupBox1.Controls.Add(this.label14a);
            this.groupBox1.Controls.Add(this.label15a);
            this.groupBox1.Controls.Add(this.label25a);
            this.groupBox1.Controls.Add(this.label25);
            this.groupBox1.Controls.Add(this.label14);
            this.groupBox1.Controls.Add(this.label15);
            this.groupBox1.Font = null;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label14a
            // 
            resources.ApplyResources(this.label14a, "label14a");
            this.label14a.Font = null;
            this.label14a.Name = "label14a";
            // 
            // label15a
            // 
            resources.ApplyResources(this.label15a, "label15a");
            this.label15a.Font = null;
            this.label15a.Name = "label15a";
            // 
            // label25a
            // 
            resources.ApplyResources(this.label25a, "label25a");
            this.label25a.Font = null;
            this.label25a.Name = "label25a";
            // 
            // label25
            // 
            resources.ApplyResources(this.label25, "label25");
            this.label25.Font = null;
            this.label25.Name = "label25";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Font = null;
            this.label14.Name = "label14";
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Font = null;
            this.label15.Name = "label15";
            // 
            // MMCSlot
            // 
            resources.ApplyResources(this.MMCSlot, "MMCSlot");
            this.MMCSlot.BackgroundImage = null;
            this.MMCSlot.Controls.Add(this.label10a);
            this.MMCSlot.Controls.Add(this.labelMMCFeld);
            this.MMCSlot.Controls.Add(this.progressBar1);
            this.MMCSlot.Controls.Add(this.label9a);
            this.MMCSlot.Controls.Add(this.label9);
            this.MMCSlot.Controls.Add(this.label10);
            this.MMCSlot.Controls.Add(this.label11a);
            this.MMCSlot.Controls.Add(this.label11);
            this.MMCSlot.Controls.Add(this.label12a);
            this.MMCSlot.Controls.Add(this.label12);
            this.MMCSlot.Controls.Add(this.label13a);
            this.MMCSlot.Controls.Add(this.label13);
            this.MMCSlot.Font = null;
            this.MMCSlot.Name = "MMCSlot";
            this.MMCSlot.UseVisualStyleBackColor = true;
            // 
            // label10a
            // 
            resources.ApplyResources(this.label10a, "label10a");
            this.label10a.Name = "label10a";
            // 
            // labelMMCFeld
            // 
            resources.ApplyResources(this.labelMMCFeld, "labelMMCFeld");
            this.labelMMCFeld.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.labelMMCFeld.Name = "labelMMCFeld";
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.BackgroundImage = null;
            this.progressBar1.Font = null;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Step = 30;
            // 
            // label9a
            // 
            resources.ApplyResources(this.label9a, "label9a");
            this.label9a.Name = "label9a";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label11a
            // 
            resources.ApplyResources(this.label11a, "label11a");
            this.label11a.Name = "label11a";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label12a
            // 
            resources.ApplyResources(this.label12a, "label12a");
            this.label12a.Name = "label12a";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label13a
            // 
            resources.ApplyResources(this.label13a, "label13a");
            this.label13a.Name = "label13a";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // Status
            // 
            resources.ApplyResources(this.Status, "Status");
            this.Status.BackgroundImage = null;
            this.Status.Controls.Add(this.buttonShowLog);
            this.Status.Controls.Add(this.textBox1);
            this.Status.Controls.Add(this.buttonClearLog);
            this.Status.Font = null;
            this.Status.Name = "Status";
            this.Status.UseVisualStyleBackColor = true;
            // 
            // buttonShowLog
            // 
            resources.ApplyResources(this.buttonShowLog, "buttonShowLog");
            this.buttonShowLog.BackgroundImage = null;
            this.buttonShowLog.Font = null;
            this.buttonShowLog.Name = "buttonShowLog";
            this.buttonShowLog.Click += new System.EventHandler(this.buttonShowLog_Click);
            // 
            // textBox1
            // 
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.BackColor = System.Drawing.SystemColors.Control;
            this.textBox1.BackgroundImage = null;
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBox1.Cursor = System.Windows.Forms.Cursors.Default;
            this.textBox1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.textBox1.HideSelection = false;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            // 
            // buttonClearLog
            // 
            resources.ApplyResources(this.buttonClearLog, "buttonClearLog");
            this.buttonClearLog.BackgroundImage = null;
            this.buttonClearLog.Font = null;
            this.buttonClearLog.Name = "buttonClearLog";
            this.buttonClearLog.Click += new System.EventHandler(this.buttonClearLog_Click);
            // 
            // Debug
            // 
            resources.ApplyResources(this.Debug, "Debug");
            this.Debug.BackgroundImage = null;
            this.Debug.Controls.Add(this.label18);
            this.Debug.Controls.Add(this.label19);
            this.Debug.Controls.Add(this.label20);
            this.Debug.Controls.Add(this.label21);
            this.Debug.Controls.Add(this.label22);
            this.Debug.Controls.Add(this.label23);
            this.Debug.Font = null;
            this.Debug.Name = "Debug";
            this.Debug.UseVisualStyleBackColor = true;
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            // 
            // label20
            // 
            resources.ApplyResources(this.label20, "label20");
            this.label20.Name = "label20";
            // 
            // label21
            // 
            resources.ApplyResources(this.label21, "label21");
            this.label21.Name = "label21";
            // 
            // label22
            // 
            resources.ApplyResources(this.label22, "label22");
            this.label22.Name = "label22";
            // 
            // label23
            // 
            resources.ApplyResources(this.label23, "label23");
            this.label23.Name = "label23";
            // 
            // CPUWerte
            // 
            this.AcceptButton = this.buttonClose;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.buttonClose);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CPUWerte";
            this.ShowInTaskbar = false;
            this.tabControl1.ResumeLayout(false);
            this.Values.ResumeLayout(false);
            this.Version.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.MMCSlot.ResumeLayout(false);
            this.Status.ResumeLayout(false);
            this.Status.PerformLayout();
            this.Debug.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		/// <summary>
		/// Reads the serial number, date/time and the PA block from the CPU and writes them into
		/// the labels of all pages; the date/time read decides whether the CPU still counts as
		/// found.
		/// </summary>
		protected void LesenUndAktualisieren()
		{
			if (LesenUndAktualisierenAktiv)
			{
				return;
			}
			LesenUndAktualisierenAktiv = true;
            ushort[] bfr = new ushort[60];        // Puffer zum Lesen und temp. Schreiben
            bool LeseErfolg = false;

            // Index 1 is the Version page (pages are added as Values, Version, MMCSlot, Status,
            // Debug), so no CPU traffic happens while it is shown.
            if (tabControl1.SelectedIndex == 1)
			{
				LesenUndAktualisierenAktiv = false;
				return;
			}
			Anwendungsfenster.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			 
			ushort[] buffer = new ushort[4];

            if (ccomm.GetCPUArray(CPUKommunikation.FeldTyp.SerienNr, ref buffer).errorState == CommERROR.ERRORs.OK)
            {
                // Low word first: buffer {0x1234, 0x0001} gives 0x00011234 = 70196, formatted
                // "0000070196" and shown as "070196" + "0000" = "0701960000".
                uint serno = (uint)(buffer[0] + (buffer[1] << 16));
                string s = serno.ToString("0000000000");
                this.label16a.Text = s.Substring(4, 6) + s.Substring(0, 4);
            }
 
            // Systemzeit / Datum 
            if (ccomm.GetCPUArray(CPUKommunikation.FeldTyp.DatumZeit, ref buffer, 100, 0, CPUKommunikation.CompletedInfo.Ausgabe.ProgressBar, 0).errorState != CommERROR.ERRORs.OK)
			{
				// Treated as the CPU being gone: polling stops via CPUgefunden, the status text is
				// shown and the memory-card text is cleared.
				label3a.Text = Form1.res.GetString("txt213");
				ccomm.CPUgefunden = false;
				LesenUndAktualisierenAktiv = false;

				this.label2a.Text = ccomm.Status.ToString();
				this.labelMMCFeld.Text = "";
                Anwendungsfenster.Cursor = System.Windows.Forms.Cursors.Arrow;
				return;
			}

			DateTime dateTime;
            // buffer[0] is years after 2000, buffer[1] holds month (high byte) and day (low byte),
            // buffer[2] the hour in its low byte, buffer[3] minute and second; for example
            // buffer[1] = 0x0305 gives month 3, day 5.
            try { dateTime = new DateTime(2000 + buffer[0], (buffer[1] >> 8), (buffer[1] & 0x00FF), (buffer[2] & 0x00FF), (buffer[3] >> 8), (buffer[3] & 0x00FF)); }
            catch
            {
                // Out-of-range fields such as month 0 make the constructor throw, so a fixed
                // fallback is displayed instead.
                dateTime = new DateTime(2000, 1, 1);
                Anwendungsfenster.Cursor = System.Windows.Forms.Cursors.Arrow;
            }
            label3a.Text = dateTime.ToString("D") + "    " + dateTime.ToString("T");
			 
            if (!PINInaktiv)
            {
                // Once PINInaktiv is set, this refresh is no longer called, so the flag stays set
                // unless ccomm.Status is changed elsewhere.
                ccomm.Status.Aktualisiere(ccomm);
            }
            PINInaktiv = ccomm.Status.PINCodeFehlt;
            label1a.Text = ccomm.Status.Schalter.ToString();
            label2a.ForeColor = ccomm.Status.KritischerFehler ? Color.Red : Color.Black;

            label2a.Text = ccomm.Status.ToString();
            if (!PINInaktiv)
            {
                if (ccomm.GetPartOfCPUArray(CPUKommunikation.FeldTyp.PA, ref bfr, 300, 3, 45,
                    CPUKommunikation.CompletedInfo.Ausgabe.ProgressBar).errorState == CommERROR.ERRORs.OK)
                {
                    // Gates the memory-card and version section below, so those labels keep their
                    // old values when this read fails.
                    LeseErfolg = true;
                    this.label4a.Text = Math.Round(HardwareSpace.CPU.GetCPUValue(bfr, 11), 1).ToString("N1") + "V";
                    this.label5a.Text = Math.Round(HardwareSpace.CPU.GetCPUValue(bfr, 12), 2).ToString("N2") + "V";
                    this.label6a.Text = HardwareSpace.CPU.GetCPUValue(bfr, 10).ToString("N3") + "A";
                    this.label7a.Text = HardwareSpace.CPU.GetCPUValue(bfr, 9).ToString("N3") + "A";
                    this.label8a.Text = HardwareSpace.CPU.GetCPUValue(bfr, 8).ToString("N1") + "°C";

                    // Cycle times come in tenths of a millisecond: raw 57 becomes 5.7 ms; a
                    // maximum of 0 shows "-" on Values but "0 ms" on the Debug page.
                    Decimal Zeit = (Decimal)HardwareSpace.CPU.ReadMaxZykluszeit(bfr) / 10; 
                    this.label17a.Text = Zeit > 0 ? Zeit.ToString() + " ms" : "-";
                    label18.Text = Zeit.ToString() + " ms";

                    label21.Text = ((Decimal)HardwareSpace.CPU.ReadZykluszeit(bfr) / 10).ToString() + " ms";
                    // The same mean cycle time is written to both the Values page and the Debug
                    // page.
                    this.label24a.Text = label22.Text = ((Decimal)HardwareSpace.CPU.ReadMittelZykluszeit(bfr) / 10).ToString() + " ms";
                }

                textBox1.Text = ccomm.Status.GetStatusText();
                textBox1.ForeColor = ccomm.Status.KritischerFehler ? Color.Red : Color.Black;
            }
            Anwendungsfenster.Cursor = System.Windows.Forms.Cursors.Arrow;
//////////////////////////////////////////////////
// MMC Slot:    
			int MMCType = 0;
			labelMMCFeld.Text = "";
            if (LeseErfolg)
            {
                // The card type is the high byte of word 43; values other than 0x11 to 0x44 add
                // the aborted-cold-start text only when bit 1 of word 28 is clear.
                MMCType = (bfr[43] & 0xFF00) >> 8;
                switch (MMCType)
                {
                    case 0x11: labelMMCFeld.Text += Form1.res.GetString("txt329") + "\n";
                        break;
                    case 0x22: labelMMCFeld.Text += Form1.res.GetString("txt326") + "\n";
                        break;
                    case 0x33: labelMMCFeld.Text += Form1.res.GetString("txt327") + "\n";
                        break;
                    case 0x44: labelMMCFeld.Text += Form1.res.GetString("txt328") + "\n";
                        break;
                    default: if ((bfr[28] & 0x0002) == 0)
                            labelMMCFeld.Text += Form1.res.GetString("txt330") + "\n";        // Kaltstart abgebrochen
                        break;
                }

                // Any of the low four bits of word 29 adds this message.
                if ((bfr[29] & 0x000F) != 0)
                {
                    labelMMCFeld.Text += Form1.res.GetString("txt238") + "\n"; 
                }

                if ((bfr[29] & 0x2000) != 0)
                {
                    labelMMCFeld.Text += Form1.res.GetString("txt237") + "\n";  
                }
                if ((bfr[29] & 0x8000) != 0)
                {
                    labelMMCFeld.Text += Form1.res.GetString("txt406") + "\n";  
                }
                // Sizes are shown only when bit 1 of word 28 is set, bit 4 of word 28 is clear and
                // bit 13 of word 29 is clear; otherwise all three displays are reset.
                if (((bfr[28] & 0x0002) != 0) &&
                    ((bfr[28] & 0x0010) == 0) &&
                    ((bfr[29] & 0x2000) == 0))
                {
                    // Capacity in bytes is word 31 × word 32 × 512; for example 2048 × 32 × 512 =
                    // 33,554,432 bytes, shown as "32.0 MB".
                    long size = (long)bfr[31] * bfr[32] * 512;
                    label9a.Text = ((float)size / (1024f * 1024f)).ToString("N1") + " MB";
                    // Bit 8 of word 29 marks the card as full: used space is shown equal to
                    // capacity and the bar is set to 100.
                    if ((bfr[29] & 0x0100) != 0)
                    {
                        labelMMCFeld.Text += Form1.res.GetString("txt236") + "\n"; 
                        label10a.Text = label9a.Text;
                        progressBar1.Value = 100;
                    }
                    else
                    {
                        // Used bytes are (word 33 − 1) × 8 MiB + word 34 × 512; words 2 and 2048
                        // give 9 MiB, and a word 33 of 0 would go negative and is clamped to 0.
                        long datasize = ((long)bfr[33] - 1) * 8 * 1024 * 1024 + bfr[34] * 512;
                        if (datasize < 0)
                        {
                            datasize = 0;
                        }
                        label10a.Text = ((decimal)datasize / (1024 * 1024)).ToString("N1") + " MB";
                        // With the 32 MiB capacity above this gives 9 × 100 / 32 = 28 by integer
                        // division; the size check avoids dividing by zero.
                        progressBar1.Value = size > 0 ? (int)(datasize * 100 / size) : 0;
                    }
                }
                else
                {
                    label9a.Text = "-";
                    label10a.Text = "-";
                    progressBar1.Value = 0;
                }
                label11a.Text = bfr[35] + Form1.res.GetString("txt239");
                label12a.Text = bfr[36] + Form1.res.GetString("txt239");
                label13a.Text = bfr[37].ToString();

                // The used-space, counter and progress details are visible only for card type
                // 0x11.
                this.label10.Visible = label10a.Visible = label11.Visible = label11a.Visible = label12.Visible = label12a.Visible = label13.Visible = label13a.Visible = progressBar1.Visible = MMCType == 0x11; 


                // Versionsnummern
                this.label14a.Text = HardwareSpace.Modul.VersionsNrToString((byte)(bfr[4] >> 8), bfr[15]);   // Main
                // The main version uses the high byte of word 4 and word 15; the sub version uses
                // the low bytes of words 4 and 5.
                this.label15a.Text = HardwareSpace.Modul.VersionsNrToString((byte)(bfr[4] & 0xFF), (byte)(bfr[5] & 0xFF));   // Sub
                // Only when both bits 8 and 9 of word 39 are set is the name without "MMC" shown.
                this.label25a.Text = (bfr[39] & 0x300) == 0x300 ? "G4WDCU" : "G4WDCU MMC";
            }
			LesenUndAktualisierenAktiv = false;
		}

		private void buttonShowLog_Click(object sender, EventArgs e)
		{
			try 
			{
				// Opens the log file with the shell's associated program; any failure, such as a
				// missing file, shows message txt315.
				System.Diagnostics.Process.Start(Path.Combine(Application.StartupPath, "CPUErrorLog.txt"));
			} 
			catch 
			{
                MessageBox.Show(this, Form1.res.GetString("txt315"), Form1.res.GetString("NameDerAnwendung"));
			}
		}

		private void buttonClearLog_Click(object sender, EventArgs e)
		{
			try 
			{
				// OpenWrite creates the file if it is absent, and SetLength(0) then empties it;
				// all errors are ignored.
				FileStream Log = File.OpenWrite(Path.Combine(Application.StartupPath, "CPUErrorLog.txt"));
				Log.SetLength(0);
				Log.Close();
			} 
			catch { }
		}
		#endregion
    }
}
