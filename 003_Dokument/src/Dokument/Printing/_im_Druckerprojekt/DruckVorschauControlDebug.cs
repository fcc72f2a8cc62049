/*
 * Small topmost tool window with one multiline text box for debug output. Text2 replaces its
 * content with a call-counter line followed by the message.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DruckUtilities
{
	/// <summary>
	/// Kleines Fenster zur Anzeige von Debug-Ausgaben der Druckvorschau.
	/// </summary>
	internal class DruckVorschauControlDebug : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBox1;
		private System.ComponentModel.Container components = null;
		private int aufrufe = 0;

		public DruckVorschauControlDebug()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Die verwendeten Ressourcen freigeben.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBox1.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBox1.Location = new System.Drawing.Point(0, 0);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(274, 224);
			this.textBox1.TabIndex = 0;
			this.textBox1.Text = "textBox1";
			// 
			// DruckVorschauControlDebug
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(274, 224);
			this.Controls.Add(this.textBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "DruckVorschauControlDebug";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "DruckVorschauControlDebug";
			this.TopMost = true;
			this.ResumeLayout(false);

		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			Rectangle b = DesktopBounds;

			Screen s = Screen.PrimaryScreen;
			// Places the window at the bottom right of the primary screen with a 10×20 gap. On a
			// 1920×1080 screen, a 280×250 window lands at (1630, 810).
			Location = (Point)s.Bounds.Size;
			Location -= Size;
			Location -= new Size(10, 20);
		}

		public string Text2(string s)
		{
			// The pre-increment makes the first call show 1.
			this.textBox1.Text = "Aufrufe: " + (++aufrufe) + "\r\n" + s;
			return this.textBox1.Text;
		}
	}
}
