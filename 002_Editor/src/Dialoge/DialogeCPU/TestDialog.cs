/*
 * Shows the CPU's test array as 372 bytes (186 words) in a hex editor, where each word is shown
 * big endian. The data is read from the CPU when the dialog opens and when the read button is
 * pressed. Edits can go back to the CPU in two ways: one word at a time while the "write on
 * change" box is checked, or all words from word 96 onward with the write button. Every successful
 * write reads the whole array again, so the view matches what the CPU holds. A separate check box
 * switches the CPU's test mode and then shows the state that the CPU reports back.
 */
using System;
using System.Resources;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using EvtaVel;
using EvtaVel.CpuComm;

using Be.Windows.Forms;

namespace EvtaVel.Dialoge
{
	public class TestDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Wraps the buffer bytearray; dbp edits through this collection.
		/// </summary>
		Be.Windows.Forms.ByteCollection byteColl;
		Be.Windows.Forms.DynamicByteProvider dbp;
		private Be.Windows.Forms.HexBox hexBox1;
		private System.Windows.Forms.Button buttonLesen;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.CheckBox checkBoxTestMode;
		private System.Windows.Forms.Button buttonSchreiben;
		private System.Windows.Forms.Label label1;
		CPUKommunikation komm;
		/// <summary>
		/// 372 bytes hold the 186 words that AktualisiereTestArray requests from the CPU.
		/// </summary>
		byte[] bytearray = new byte[372];

		public TestDialog( CPUKommunikation komm )
		{
			this.komm = komm;
			// Must run before the hex box setup below, because hexBox1 is created in
			// InitializeComponent.
			InitializeComponent();
			byteColl =  new Be.Windows.Forms.ByteCollection( bytearray );
			dbp = new Be.Windows.Forms.DynamicByteProvider( byteColl );
			this.hexBox1.AddressSeparator =":";
			this.hexBox1.AddressWidth = 4;
			hexBox1.ByteProvider = dbp;
			this.hexBox1.ByteChanged += new Be.Windows.Forms.HexBox.ByteChangedEventHandler(hexBox1_ByteChanged);
			AktualisiereTestArray();
		}

		/// <summary>
		/// Nach dem Ende benutzte Ressournen aufräumen
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TestDialog));
			this.hexBox1 = new Be.Windows.Forms.HexBox();
			this.buttonLesen = new System.Windows.Forms.Button();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.checkBoxTestMode = new System.Windows.Forms.CheckBox();
			this.buttonSchreiben = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// hexBox1
			// 
			this.hexBox1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.hexBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.hexBox1.LineInfoVisible = true;
			this.hexBox1.Location = new System.Drawing.Point(0, 0);
			this.hexBox1.Name = "hexBox1";
			this.hexBox1.SelectionLength = 0;
			this.hexBox1.SelectionStart = -1;
			this.hexBox1.ShadowSelectionColor = System.Drawing.Color.FromArgb(((System.Byte)(100)), ((System.Byte)(60)), ((System.Byte)(188)), ((System.Byte)(255)));
			this.hexBox1.Size = new System.Drawing.Size(424, 345);
			this.hexBox1.TabIndex = 0;
			// 
			// buttonLesen
			// 
			this.buttonLesen.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.buttonLesen.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.buttonLesen.Location = new System.Drawing.Point(88, 368);
			this.buttonLesen.Name = "buttonLesen";
			this.buttonLesen.Size = new System.Drawing.Size(64, 32);
			this.buttonLesen.TabIndex = 1;
			this.buttonLesen.Text = "lesen";
			this.buttonLesen.Click += new System.EventHandler(this.buttonLesen_Click);
			// 
			// checkBox1
			// 
			this.checkBox1.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.checkBox1.Location = new System.Drawing.Point(227, 360);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(96, 48);
			this.checkBox1.TabIndex = 2;
			this.checkBox1.Text = "Bei Änderung schreiben";
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonOK.Location = new System.Drawing.Point(328, 368);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(80, 32);
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Text = "OK";
			// 
			// checkBoxTestMode
			// 
			this.checkBoxTestMode.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.checkBoxTestMode.Location = new System.Drawing.Point(8, 368);
			this.checkBoxTestMode.Name = "checkBoxTestMode";
			this.checkBoxTestMode.Size = new System.Drawing.Size(80, 32);
			this.checkBoxTestMode.TabIndex = 4;
			this.checkBoxTestMode.Text = "Test Mode";
			this.checkBoxTestMode.CheckStateChanged += new System.EventHandler(this.checkBoxTestMode_CheckStateChanged);
			// 
			// buttonSchreiben
			// 
			this.buttonSchreiben.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.buttonSchreiben.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(198)), ((System.Byte)(155)), ((System.Byte)(155)));
			this.buttonSchreiben.Location = new System.Drawing.Point(160, 368);
			this.buttonSchreiben.Name = "buttonSchreiben";
			this.buttonSchreiben.Size = new System.Drawing.Size(64, 32);
			this.buttonSchreiben.TabIndex = 1;
			this.buttonSchreiben.Text = "schreiben";
			this.buttonSchreiben.Click += new System.EventHandler(this.buttonSchreiben_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 344);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(416, 16);
			this.label1.TabIndex = 5;
			this.label1.Text = "Die Daten sind als Worte dargestellt(big endian) um leichter lesbar zu sein.";
			// 
			// TestDialog
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonOK;
			this.ClientSize = new System.Drawing.Size(424, 405);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.checkBoxTestMode);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.buttonLesen);
			this.Controls.Add(this.hexBox1);
			this.Controls.Add(this.buttonSchreiben);
			this.DockPadding.Bottom = 60;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(0, 200);
			this.Name = "TestDialog";
			this.ShowInTaskbar = false;
			this.Text = "Test Array";
			this.ResumeLayout(false);
		}
		#endregion

		private void buttonLesen_Click(object sender, System.EventArgs e)
		{
			AktualisiereTestArray();
		}

		private void hexBox1_ByteChanged(object sender, Be.Windows.Forms.HexBox.ByteChangedEventArgs e)
		{
			if( this.checkBox1.Checked )
			{
				ushort[] data = new ushort[1];
				// The hex box reports a byte index, and the CPU array is addressed by word. For
				// example, byte 201 gives word 100, which is rebuilt from bytes 200 and 201.
				Int64 index = e.index / 2;
				// Words 0 to 95 are never written from here; the write button also starts at word
				// 96.
				if(index < 96)
					return;
				data[0] = Helpers.ToUInt16( hexBox1.ByteProvider.ReadByte( index * 2 ), hexBox1.ByteProvider.ReadByte( index * 2 + 1 ) );
				// Daten in cpu schreben 
				if( !komm.SetCPUArray( CPUKommunikation.FeldTyp.TestArray, data, 300, (int)index ) )
				{
					MessageBox.Show( this, "Fehler bei schreiben des Test Arrays!", Form1.res.GetString("txt212"), MessageBoxButtons.OK, MessageBoxIcon.Error );
					return;
				}
				// Reads everything back so the view shows what the CPU accepted. This happens only
				// after a successful write.
				AktualisiereTestArray();
			}
			return;
		}

		private bool AktualisiereTestArray()
		{
			ushort[] arr = new ushort[186];
			// Requests all 186 words from offset 0 with a timeout of 1000. On failure the hex box
			// keeps its previous content.
			if( komm.GetCPUArray( CPUKommunikation.FeldTyp.TestArray, ref arr, 1000, 0 ).errorState != CommERROR.ERRORs.OK )
			{
				MessageBox.Show( this, "Fehler beim lesen des Arrays!", Form1.res.GetString("txt212"), MessageBoxButtons.OK, MessageBoxIcon.Error );
				return false;
			}
			// Replaces the provider's whole content instead of overwriting it in place. The new
			// bytes come from ToByteArray with the big endian flag that the label mentions.
			dbp.DeleteBytes(0, dbp.Length);
			dbp.InsertBytes( 0, Helpers.ToByteArray( arr, true ) );
			hexBox1.Invalidate();
			return true;
		}

		private void checkBoxTestMode_CheckStateChanged(object sender, System.EventArgs e)
		{
			ushort[] val = new ushort[2];
			// Sends 1 to switch test mode on and 0 to switch it off.
			val[ 0 ] = (ushort)(this.checkBoxTestMode.Checked ? 1 : 0);
			if( !komm.SetCPUArray( CPUKommunikation.FeldTyp.TestModSet, val, 300 ) )
			{
				MessageBox.Show( this, "Fehler beim setzen des TestMode Arrays!", Form1.res.GetString("txt212"), MessageBoxButtons.OK, MessageBoxIcon.Error );
				this.checkBoxTestMode.Checked=false;
				return;
			}
			if( komm.GetCPUArray( CPUKommunikation.FeldTyp.TestModSet, ref val, 1000 ).errorState != CommERROR.ERRORs.OK )
			{
				MessageBox.Show( this, "Fehler beim lesen des Test Zustandes!", Form1.res.GetString("txt212"), MessageBoxButtons.OK, MessageBoxIcon.Error );
				this.checkBoxTestMode.Checked=false;
				return;
			}
			// The check box finally shows bit 0 of the value read back from the CPU, not the value
			// that was sent.
			this.checkBoxTestMode.Checked = (val[ 0 ] & 1) > 0;
		}

		private void buttonSchreiben_Click(object sender, System.EventArgs e)
		{
			ushort[] data = Helpers.ToWordArray( dbp.Bytes.GetBytes(), true );
			// Daten in cpu schreben 
			if( !komm.SetCPUArray( CPUKommunikation.FeldTyp.TestArray, Helpers.ArraySubset( data, 96, 90 ), 1000, 96 ) )
			{
				MessageBox.Show( this, "Fehler bei schreiben des Test Arrays!", Form1.res.GetString("txt212"), MessageBoxButtons.OK, MessageBoxIcon.Error );
				return;
			}
			AktualisiereTestArray();
		}
	}
}
