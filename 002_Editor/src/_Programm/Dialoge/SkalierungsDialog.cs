/*
 * Lets the user map a value range onto a new minimum, maximum and SI unit. The constructor shows
 * the original range and unit in a label and the current ones in the text boxes. OK validates the
 * inputs, builds a range over 0 to the original resolution and scales it to the entered bounds.
 * Callers read wertebereich and einheit, which only OK or the reset button assign, and should use
 * them only when DialogResult is OK.
 */
using System;
using System.Windows.Forms;
using ProgrammSpace;

namespace EvtaVel.Dialoge
{ 
    public class SkalierungsDialog : System.Windows.Forms.Form
    {
        public CWertebereich wertebereich;
        public CWertebereich originalWertebereich;
        public CEinheit einheit;
        public CEinheit originalEinheit;
        /// <summary>
        /// Resolution copied from the original range; it sizes the range built in buttonOK_Click.
        /// </summary>
        uint aufloesung;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonAbbrechen;
        private System.Windows.Forms.Label labelMeldung;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TextBox textBoxMin;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBoxMax;
        private System.Windows.Forms.TextBox textBoxEinheit;
        private System.Windows.Forms.Button buttonRucksetzen;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// The wertebereich and einheit parameters only fill the text boxes; the fields of the same
        /// names stay unassigned here.
        /// </summary>
        public SkalierungsDialog(CWertebereich OriginalWertebereich, CWertebereich wertebereich, CEinheit OriginalEinheit, CEinheit einheit)
        {
            InitializeComponent();
            this.originalWertebereich = OriginalWertebereich;
            this.originalEinheit = OriginalEinheit;
            this.labelMeldung.Text = "";
            this.label1.Text = OriginalWertebereich.ToString()+OriginalEinheit.ToString();
            this.aufloesung = OriginalWertebereich.auflösung;
            this.textBoxMin.Text = wertebereich.min.ToString();
            this.textBoxMax.Text = wertebereich.max.ToString();
            this.textBoxEinheit.Text = einheit.ToString();
            textBoxMin.Select();
        }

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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SkalierungsDialog));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonAbbrechen = new System.Windows.Forms.Button();
            this.labelMeldung = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.textBoxMax = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.textBoxMin = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxEinheit = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.buttonRucksetzen = new System.Windows.Forms.Button();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.AccessibleDescription = null;
            this.buttonOK.AccessibleName = null;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.BackColor = System.Drawing.SystemColors.Control;
            this.buttonOK.BackgroundImage = null;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonAbbrechen
            // 
            this.buttonAbbrechen.AccessibleDescription = null;
            this.buttonAbbrechen.AccessibleName = null;
            resources.ApplyResources(this.buttonAbbrechen, "buttonAbbrechen");
            this.buttonAbbrechen.BackColor = System.Drawing.SystemColors.Control;
            this.buttonAbbrechen.BackgroundImage = null;
            this.buttonAbbrechen.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonAbbrechen.Name = "buttonAbbrechen";
            this.buttonAbbrechen.UseVisualStyleBackColor = false;
            // 
            // labelMeldung
            // 
            this.labelMeldung.AccessibleDescription = null;
            this.labelMeldung.AccessibleName = null;
            resources.ApplyResources(this.labelMeldung, "labelMeldung");
            this.labelMeldung.Font = null;
            this.labelMeldung.Name = "labelMeldung";
            // 
            // panel2
            // 
            this.panel2.AccessibleDescription = null;
            this.panel2.AccessibleName = null;
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.BackgroundImage = null;
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.textBoxMax);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.panel1);
            this.panel2.Controls.Add(this.textBoxMin);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.textBoxEinheit);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.label4);
            this.panel2.Font = null;
            this.panel2.Name = "panel2";
            // 
            // textBoxMax
            // 
            this.textBoxMax.AccessibleDescription = null;
            this.textBoxMax.AccessibleName = null;
            resources.ApplyResources(this.textBoxMax, "textBoxMax");
            this.textBoxMax.BackColor = System.Drawing.Color.White;
            this.textBoxMax.BackgroundImage = null;
            this.textBoxMax.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxMax.Name = "textBoxMax";
            this.textBoxMax.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SkalierungsDialog_KeyDown);
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // panel1
            // 
            this.panel1.AccessibleDescription = null;
            this.panel1.AccessibleName = null;
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Font = null;
            this.panel1.Name = "panel1";
            // 
            // textBoxMin
            // 
            this.textBoxMin.AccessibleDescription = null;
            this.textBoxMin.AccessibleName = null;
            resources.ApplyResources(this.textBoxMin, "textBoxMin");
            this.textBoxMin.BackColor = System.Drawing.Color.White;
            this.textBoxMin.BackgroundImage = null;
            this.textBoxMin.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxMin.Name = "textBoxMin";
            this.textBoxMin.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SkalierungsDialog_KeyDown);
            // 
            // label3
            // 
            this.label3.AccessibleDescription = null;
            this.label3.AccessibleName = null;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // textBoxEinheit
            // 
            this.textBoxEinheit.AccessibleDescription = null;
            this.textBoxEinheit.AccessibleName = null;
            resources.ApplyResources(this.textBoxEinheit, "textBoxEinheit");
            this.textBoxEinheit.BackColor = System.Drawing.Color.White;
            this.textBoxEinheit.BackgroundImage = null;
            this.textBoxEinheit.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxEinheit.Name = "textBoxEinheit";
            this.textBoxEinheit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SkalierungsDialog_KeyDown);
            // 
            // label2
            // 
            this.label2.AccessibleDescription = null;
            this.label2.AccessibleName = null;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label4
            // 
            this.label4.AccessibleDescription = null;
            this.label4.AccessibleName = null;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // buttonRucksetzen
            // 
            this.buttonRucksetzen.AccessibleDescription = null;
            this.buttonRucksetzen.AccessibleName = null;
            resources.ApplyResources(this.buttonRucksetzen, "buttonRucksetzen");
            this.buttonRucksetzen.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRucksetzen.BackgroundImage = null;
            this.buttonRucksetzen.Name = "buttonRucksetzen";
            this.buttonRucksetzen.UseVisualStyleBackColor = false;
            this.buttonRucksetzen.Click += new System.EventHandler(this.buttonRucksetzen_Click);
            // 
            // SkalierungsDialog
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.LightGray;
            this.BackgroundImage = null;
            this.CancelButton = this.buttonAbbrechen;
            this.Controls.Add(this.labelMeldung);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonAbbrechen);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.buttonRucksetzen);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "SkalierungsDialog";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SkalierungsDialog_KeyDown);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            textBoxMin.ForeColor = System.Drawing.Color.Black;
            textBoxMax.ForeColor = System.Drawing.Color.Black;
            textBoxEinheit.ForeColor = System.Drawing.Color.Black;
            labelMeldung.ForeColor = System.Drawing.Color.Black;
            GFloat min,max;
            string s;
            if(!GFloat.ParseStringForGFloat(textBoxMin.Text, out min, out s))
            {
                textBoxMin.ForeColor = labelMeldung.ForeColor = System.Drawing.Color.Red;
                textBoxMin.Focus();
                labelMeldung.Text =s;
                return;
            }
            // A bound must be a bare number; any unit attached to it is rejected.
            if(min.Einheit.Einheit!="")
            {
                textBoxMin.ForeColor = labelMeldung.ForeColor = System.Drawing.Color.Red;
                textBoxMin.Focus();
                labelMeldung.Text = Form1.res.GetString("txt289");
                return; 
            }
            if(!GFloat.ParseStringForGFloat(textBoxMax.Text, out max, out s))
            {
                textBoxMax.ForeColor = labelMeldung.ForeColor = System.Drawing.Color.Red;
                textBoxMax.Focus();
                labelMeldung.Text =s;
                return;
            }
            if(max.Einheit.Einheit!="")
            {
                textBoxMax.ForeColor = labelMeldung.ForeColor = System.Drawing.Color.Red;
                textBoxMax.Focus();
                labelMeldung.Text = Form1.res.GetString("txt289");
                return;
            }
            // The unit text must pass CEinheit.IsSI before a CEinheit is built from it.
            if(!CEinheit.IsSI(textBoxEinheit.Text))
            {
                textBoxEinheit.ForeColor = labelMeldung.ForeColor = System.Drawing.Color.Red;
                textBoxEinheit.Focus();
                labelMeldung.Text = Form1.res.GetString("txt290");
                return;
            }
            // einheit and wertebereich are assigned here even if the step check below then keeps
            // the dialog open.
            einheit = new CEinheit(textBoxEinheit.Text);

            // The range starts as 0 to the original resolution, and Skalliere then receives max
            // first and min second.
            wertebereich = new CWertebereich((GFloat)0, (GFloat)(int)originalWertebereich.auflösung, aufloesung);
            wertebereich.Skalliere(max, min);

            // A step of zero or less means the bounds give no usable scale.
            if(wertebereich.step<=0)
            {
                labelMeldung.ForeColor = System.Drawing.Color.Red;
                labelMeldung.Text = Form1.res.GetString("txt325");
                textBoxMax.ForeColor = labelMeldung.ForeColor = System.Drawing.Color.Red;
                textBoxMax.Focus();
                return;
            }
            else if(wertebereich.min!=min || wertebereich.max!=max)
            {
                // If Skalliere changed either bound, the adjusted values go back into the boxes
                // and the dialog stays open for another OK.
                labelMeldung.ForeColor = System.Drawing.Color.Red;
                // The resource text may hold a literal backslash-n, which becomes a real line
                // break here.
                labelMeldung.Text = Form1.res.GetString("txt292").Replace("\\n","\n");
                textBoxMin.Text = wertebereich.min.ToString();
                textBoxMax.Text = wertebereich.max.ToString();
            }
            else
            {
                // Closes with OK only when the entered bounds came through scaling unchanged.
                DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
            }
            
        }

        /// <summary>
        /// Wired to the form and to all three text boxes, so Return runs the OK logic and Escape
        /// cancels from any of them.
        /// </summary>
        private void SkalierungsDialog_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if(e.KeyCode==Keys.Return)
                buttonOK_Click(sender, e);
            if(e.KeyCode==Keys.Escape)
            {
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.Close();
            }
        }

        private void buttonRucksetzen_Click(object sender, System.EventArgs e)
        {
            // Restores the original objects by reference, not as copies, and leaves the dialog
            // open.
            wertebereich = originalWertebereich;
            einheit      = originalEinheit;
            this.labelMeldung.Text = "";
            this.label1.Text = originalWertebereich.ToString()+originalEinheit.ToString();
            this.aufloesung = originalWertebereich.auflösung;
            this.textBoxMin.Text = wertebereich.min.ToString();
            this.textBoxMax.Text = wertebereich.max.ToString();
            this.textBoxEinheit.Text = originalEinheit.ToString();
        }
    }
}
