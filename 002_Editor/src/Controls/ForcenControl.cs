/*
 * Shows and edits the forced value of one operand, in one of three modes: a toggle button for
 * two-state values, a scroll bar paired with a number box for ranged analog values, or a free
 * number box for Merker operands and zero-resolution ranges. The constructor subscribes to the
 * operand and builds the controls. ConfigControl then picks the mode and calls SetRange, which
 * sets the limits, shows only that mode's controls and loads operand.Wert through the Value
 * setter. User edits write into PrivValue and restart a 50 ms timer whose tick raises
 * OnValueChanged. fValueChanging stops the scroll bar and the analog box from re-triggering each
 * other.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using HardwareSpace;
using ProgrammSpace;

#endregion

namespace EvtaVel.Controls
{
	public class ForcenControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.HScrollBar hScrollBar1;
		private System.Windows.Forms.Label labelEinheit;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.NumericUpDown numericUpDownAnalog;
		private System.Windows.Forms.NumericUpDown numericUpDownMerker;
		/// <summary>
		/// timer1 (analog) and timer2 (Merker) delay OnValueChanged: each edit restarts its timer,
		/// so a burst of edits gives one notification once the edits stop.
		/// </summary>
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Timer timer2;
		private System.Windows.Forms.Panel panel1;
		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set by ConfigControl; decides which controls ConfigControlView shows, how SetRange sets
		/// limits, and how the Value setter and SetWidth behave.
		/// </summary>
		private Modes Mode;
		public delegate void ValueChanged(object sender);
		private ValueChanged valueChangedHandler;
		public event ValueChanged OnValueChanged
		{
			add { valueChangedHandler += value; }
			remove { valueChangedHandler -= value; }
		}
		public Color ONFarbe;
		public Color OFFFarbe;
		public Operand operand;
		private GFloat PrivValue = (GFloat)0;
		/// <summary>
		/// Setting Value only updates the current mode's controls and raises no OnValueChanged;
		/// SetRange raises it itself afterwards.
		/// </summary>
		public GFloat Value
		{
			get
			{
				return PrivValue;
			}
			set
			{
				PrivValue = value;
				switch (Mode)
				{
					case Modes.Digital:
						SetButtonState((bool)PrivValue);
						break;
					case Modes.Analog:
						{
							// While set, the box and scroll bar handlers return early, so updating
							// them from code neither writes back into PrivValue nor restarts
							// timer1.
							fValueChanging = true;
							//PrivValue is always within the max and min of the numbericUpDownAnalog
							numericUpDownAnalog.Value = GFloatAble(Helpers.Limit(numericUpDownAnalog.Minimum, numericUpDownAnalog.Maximum, (decimal)PrivValue));
							try
							{
								//in der Mitte der Boundings
								int s = (int)((numericUpDownAnalog.Value - numericUpDownAnalog.Minimum) / numericUpDownAnalog.Increment);
								hScrollBar1.Value = Helpers.Limit(hScrollBar1.Minimum, hScrollBar1.Maximum, s);
							}
							catch
							{
								double s = ((double)numericUpDownAnalog.Value - (double)numericUpDownAnalog.Minimum) / (double)numericUpDownAnalog.Increment;
								hScrollBar1.Value = (int)Helpers.Limit(hScrollBar1.Minimum, hScrollBar1.Maximum, s);
							}
							fValueChanging = false;

						}
						break;
					case Modes.Merker:
						numericUpDownMerker.Value = Helpers.Limit(numericUpDownMerker.Minimum, numericUpDownMerker.Maximum, (decimal)PrivValue);
						SetMerkerIncrement();
						break;
				}
			}
		}
		/// <summary>
		/// Scales the Merker step with the value's size, e.g. 50000 / 3276 ≈ 15.3, Log10 ≈ 1.18,
		/// floored to 1, step 10; magnitudes below 32760, zero included (Log10 gives negative
		/// infinity), get step 1, and an exception leaves the step unchanged.
		/// </summary>
		private void SetMerkerIncrement()
		{
			try
			{
				double log = Math.Log10(Math.Abs((double)numericUpDownMerker.Value / 3276.0));
				if (log < 0) log = 0;
				log = Math.Floor(log);
				numericUpDownMerker.Increment = Math.Round((decimal)Math.Pow(10, log));
			}
			catch
			{ }
		}
		/// <summary>
		/// Round-trips the value through a unit-less GFloat, so the analog box holds the value as
		/// GFloat converts it back to decimal.
		/// </summary>
		private decimal GFloatAble(decimal value)
		{
			GFloat g = new GFloat(value, new CEinheit(""));
			return (decimal)g;
		}

		/// <summary>
		/// ConfigControl must follow InitializeComponent because it writes to the labels and boxes;
		/// Dispose removes the Changed subscription made here.
		/// </summary>
		public ForcenControl(Operand operand)
		{
			this.operand = operand;
			operand.Changed += new ItemChangeEvntHandler(operand_Changed);
			InitializeComponent();
			ConfigControl(operand);
		}
		protected virtual void ConfigControl(Operand operand)
		{
			// A two-state range such as min 0, max 1, resolution 1 becomes a button; Merker
			// operands or a forcing range with resolution 0 get the Merker box; all others are
			// analog.
			if (operand.OriginalWertebereich.max - operand.OriginalWertebereich.min == 1 && operand.OriginalWertebereich.auflösung == 1)//Bool Wert
			{
				Mode = Modes.Digital;
			}
			else if (operand.art == Operand.Art.Merker || operand.GetForcenWertebereich().auflösung == 0)//Merker
			{
				Mode = Modes.Merker;
			}
			else//Analoger Wert
			{
				Mode = Modes.Analog;
			}
			if (Mode == Modes.Digital)
			{
				if (operand.IsHardwareOperand)
				{
					// Hardware operands reuse the on/off colors of the control belonging to the
					// module node at WertIndex.
					ModControl c = ((operand as HardwareOperand).modul.Nodes[(int)operand.WertIndex] as WertItem).control;
					ONFarbe = c.ONFarbe;
					OFFFarbe = c.OFFFarbe;
				}
				else
				{
					ONFarbe = Color.GreenYellow;
				}
			}
			labelEinheit.Text = operand.Wert.Einheit.Einheit;
			labelName.Text = operand.GetTreeItemText();
			// SetRange also shows the mode's controls, loads operand.Wert and notifies listeners,
			// so a call from operand_Changed refreshes the whole control.
			SetRange(operand.GetForcenWertebereich());
		}
		public void ConfigControlView()
		{
			switch (Mode)
			{
				case Modes.Digital:
					button1.Show();
					numericUpDownAnalog.Hide();
					numericUpDownMerker.Hide();
					labelEinheit.Hide();
					hScrollBar1.Hide();
					break;
				case Modes.Analog:
					button1.Hide();
					numericUpDownAnalog.Show();
					numericUpDownMerker.Hide();
					hScrollBar1.Show();
					labelEinheit.Show();
					labelEinheit.Left = numericUpDownAnalog.Left + numericUpDownAnalog.Width;
					break;
				case Modes.Merker:
					button1.Hide();
					numericUpDownAnalog.Hide();
					numericUpDownMerker.Show();
					hScrollBar1.Hide();
					labelEinheit.Show();
					labelEinheit.Left = numericUpDownMerker.Left + numericUpDownMerker.Width;
					break;
			}
			Invalidate(true);
		}
		public void SetRange(CWertebereich bereich)
		{
			switch (Mode)
			{
				case Modes.Analog:
					// Scroll bar Maximum is auflösung counted in steps of Increment, matching the
					// step arithmetic in the Value setter and bar_ValueChanged.
					hScrollBar1.Maximum = (int)bereich.auflösung;
					int dp = (int)((GFloat)bereich.step).DecimalStellen();
					// DecimalPlaces rejects negative counts, so a negative result from
					// DecimalStellen is clamped to 0.
					if (dp < 0) dp = 0;
					numericUpDownAnalog.DecimalPlaces = dp;
					// If a bound or the step cannot be converted or accepted, the box falls back
					// to the widest decimal range or a step of 1.
					try
					{
						numericUpDownAnalog.Minimum = (decimal)bereich.min;
					}
					catch
					{
						numericUpDownAnalog.Minimum = decimal.MinValue;
					}
					try
					{
						numericUpDownAnalog.Maximum = (decimal)bereich.max;
					}
					catch
					{
						numericUpDownAnalog.Maximum = decimal.MaxValue;
					}
					try
					{
						numericUpDownAnalog.Increment = bereich.step;
					}
					catch
					{
						numericUpDownAnalog.Increment = 1;
					}
					// Resetting to Minimum gives the box a value inside the new limits before
					// Value = operand.Wert clamps and loads the real one.
					numericUpDownAnalog.Value = numericUpDownAnalog.Minimum;
					break;
				case Modes.Merker:
					// Merker boxes take any decimal; their step comes from SetMerkerIncrement and
					// their decimal places from numericUpDownMerker_ValueChanged.
					numericUpDownMerker.Minimum = decimal.MinValue;
					numericUpDownMerker.Maximum = decimal.MaxValue;
					numericUpDownMerker.Increment = 1;
					numericUpDownMerker.DecimalPlaces = 1;
					break;
				case Modes.Digital:
				default:
					break;
			}
			ConfigControlView();
			Value = operand.Wert;
			if (valueChangedHandler != null) valueChangedHandler(this);
		}
		protected override void Dispose(bool disposing)
		{
			// Without this removal the operand keeps calling ConfigControl on a disposed control;
			// a new delegate with the same target and method removes the earlier one.
			operand.Changed -= new ItemChangeEvntHandler(operand_Changed);
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Vom Komponenten-Designer generierter Code
		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ForcenControl));
			this.button1 = new System.Windows.Forms.Button();
			this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
			this.numericUpDownAnalog = new System.Windows.Forms.NumericUpDown();
			this.labelEinheit = new System.Windows.Forms.Label();
			this.labelName = new System.Windows.Forms.Label();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.numericUpDownMerker = new System.Windows.Forms.NumericUpDown();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.timer2 = new System.Windows.Forms.Timer(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownAnalog)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMerker)).BeginInit();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.Cursor = System.Windows.Forms.Cursors.Hand;
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// hScrollBar1
			// 
			this.hScrollBar1.Cursor = System.Windows.Forms.Cursors.Arrow;
			resources.ApplyResources(this.hScrollBar1, "hScrollBar1");
			this.hScrollBar1.LargeChange = 1;
			this.hScrollBar1.Name = "hScrollBar1";
			this.hScrollBar1.ValueChanged += new System.EventHandler(this.bar_ValueChanged);
			// 
			// numericUpDownAnalog
			// 
			resources.ApplyResources(this.numericUpDownAnalog, "numericUpDownAnalog");
			this.numericUpDownAnalog.Name = "numericUpDownAnalog";
			this.numericUpDownAnalog.Enter += new System.EventHandler(this.numericUpDown_Enter);
			this.numericUpDownAnalog.ValueChanged += new System.EventHandler(this.numericUpDownAnalog_ValueChanged);
			this.numericUpDownAnalog.Leave += new System.EventHandler(this.numericUpDown_Leave);
			// 
			// labelEinheit
			// 
			this.labelEinheit.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.labelEinheit, "labelEinheit");
			this.labelEinheit.Name = "labelEinheit";
			// 
			// labelName
			// 
			resources.ApplyResources(this.labelName, "labelName");
			this.labelName.BackColor = System.Drawing.Color.Transparent;
			this.labelName.Name = "labelName";
			this.labelName.MouseLeave += new System.EventHandler(this.labelName_Leave);
			this.labelName.MouseDown += new System.Windows.Forms.MouseEventHandler(this.labelName_MouseDown);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItem1});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			resources.ApplyResources(this.menuItem1, "menuItem1");
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// numericUpDownMerker
			// 
			resources.ApplyResources(this.numericUpDownMerker, "numericUpDownMerker");
			this.numericUpDownMerker.Name = "numericUpDownMerker";
			this.numericUpDownMerker.Enter += new System.EventHandler(this.numericUpDown_Enter);
			this.numericUpDownMerker.ValueChanged += new System.EventHandler(this.numericUpDownMerker_ValueChanged);
			this.numericUpDownMerker.Leave += new System.EventHandler(this.numericUpDown_Leave);
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// timer2
			// 
			this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.labelName,
																				 this.labelEinheit});
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// ForcenControl
			// 
			this.ContextMenu = this.contextMenu1;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.numericUpDownAnalog,
																		  this.button1,
																		  this.hScrollBar1,
																		  this.numericUpDownMerker,
																		  this.panel1});
			this.Name = "ForcenControl";
			resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownAnalog)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMerker)).EndInit();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			// Asks the hosting ForcenViewContent to stop forcing this operand; with any other
			// parent nothing happens.
			if (this.Parent is ForcenViewContent)
			{
				(this.Parent as ForcenViewContent).RemoveForced(operand);
			}
		}

		private void labelName_Leave(object sender, System.EventArgs e)
		{
			labelName.BackColor = SystemColors.Control;
			labelName.ForeColor = SystemColors.ControlText;
		}

		private void labelName_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Pressing on the name highlights it in caption colors until the mouse leaves the
			// label.
			labelName.BackColor = SystemColors.ActiveCaption;
			labelName.ForeColor = SystemColors.ActiveCaptionText;
		}


		//Change Value
		private void button1_Click(object sender, System.EventArgs e)
		{
			// Toggles between 0 and 1 from the current value and notifies listeners at once,
			// bypassing the timers.
			PrivValue = (GFloat)((bool)Value ? 0 : 1);
			SetButtonState((bool)PrivValue);
			if (valueChangedHandler != null)
			{
				valueChangedHandler(this);
			}
		}
		private void SetButtonState(bool Wert)
		{
			if (Wert)
			{
				button1.BackColor = this.ONFarbe;
				button1.FlatStyle = FlatStyle.Popup;
			}
			else
			{
				button1.BackColor = this.OFFFarbe;
				button1.FlatStyle = FlatStyle.Standard;
			}
		}

		/// <summary>
		/// True while code moves one analog control to match the other.
		/// </summary>
		private bool fValueChanging;
		private void bar_ValueChanged(object sender, System.EventArgs e)
		{
			if (fValueChanging)return;
			fValueChanging = true;
			// Value from position is Minimum + position × Increment, e.g. Minimum -10, Increment
			// 0.5, position 4 gives -8.
			numericUpDownAnalog.Value = GFloatAble(numericUpDownAnalog.Minimum + hScrollBar1.Value * numericUpDownAnalog.Increment);
			PrivValue.SetWert(numericUpDownAnalog.Value);
			timer1.Stop();
			timer1.Interval = 50;
			timer1.Start();
			fValueChanging = false;
		}
		private void numericUpDownAnalog_ValueChanged(object sender, System.EventArgs e)
		{
			if (fValueChanging)return;
			fValueChanging = true;
			//beschränken auf die im Nachkommastellen übliche genauigkeit
			numericUpDownAnalog.Value = GFloatAble(Math.Round(numericUpDownAnalog.Value, numericUpDownAnalog.DecimalPlaces));
			try
			{
				int s = (int)((numericUpDownAnalog.Value - numericUpDownAnalog.Minimum) / numericUpDownAnalog.Increment);
				hScrollBar1.Value = Helpers.Limit(hScrollBar1.Minimum, hScrollBar1.Maximum, s);
			}
			catch
			{
				double s = ((double)numericUpDownAnalog.Value - (double)numericUpDownAnalog.Minimum) / (double)numericUpDownAnalog.Increment;
				hScrollBar1.Value = (int)Helpers.Limit(hScrollBar1.Minimum, hScrollBar1.Maximum, s);
			}
			PrivValue.SetWert(numericUpDownAnalog.Value);
			timer1.Stop();
			timer1.Interval = 50;
			timer1.Start();
			fValueChanging = false;
		}
		private void numericUpDownMerker_ValueChanged(object sender, System.EventArgs e)
		{
			// Stores the typed value, then writes back what PrivValue holds; NumericUpDown raises
			// ValueChanged again only when that differs, so reruns stop once the round trip is
			// stable.
			PrivValue.SetWert(this.numericUpDownMerker.Value);
			numericUpDownMerker.Value = (decimal)PrivValue;
			int dp = (int)PrivValue.DecimalStellen();
			if (dp < 0) dp = 0;
			// Decimal places follow the value itself, clamped at 0 as in SetRange.
			numericUpDownMerker.DecimalPlaces = dp;

			timer2.Stop();
			timer2.Interval = 50;
			timer2.Start();
			SetMerkerIncrement();
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			timer1.Stop();
			if (valueChangedHandler != null)
			{
				valueChangedHandler(this);
			}
		}

		private void timer2_Tick(object sender, System.EventArgs e)
		{
			timer2.Stop();
			if (valueChangedHandler != null)
			{
				// Before notifying, a Merker operand that belongs to a project sets the project's
				// MerkerAktualisierungsart to Both; with no listener nothing happens.
				if (this.operand.art == Operand.Art.Merker)
				{
					if (this.operand.projekt != null)
					{
						this.operand.projekt.MerkerAktualisierungsart = Merker.AktualisierungsOptionen.Both;
					}
				}
				valueChangedHandler(this);
			}
		}

		private void operand_Changed(object sender, ItemChangedInfo info)
		{
			// Only Changed notifications rebuild the control; other kinds are ignored.
			if (info.art == ItemChangedInfo.Art.Changed)
			{
				ConfigControl(operand);
			}
		}

		private void numericUpDown_Enter(object sender, System.EventArgs e)
		{
			// Entering and leaving either number box bracket the edit with the main form's
			// StartTextEdit and EndTextEdit.
			Form1.form.StartTextEdit();
		}

		private void numericUpDown_Leave(object sender, System.EventArgs e)
		{

			decimal i = numericUpDownMerker.Value;
			decimal i1 = numericUpDownAnalog.Value;

			Form1.form.EndTextEdit();
		}

		/// <summary>
		/// Analog and Merker layouts use one row of height 26 when wider than 350 or 260, otherwise
		/// two rows of height 36 with the name on top; Digital keeps its resource layout.
		/// </summary>
		public void SetWidth(int width)
		{
			switch (Mode)
			{
				case Modes.Digital:
					break;
				case Modes.Analog:
					if (width > 350)
					{
						this.Height = 26;
						labelName.SetBounds(0,0,149,25);
						hScrollBar1.SetBounds(152, 8, 104, 13);
						numericUpDownAnalog.SetBounds(256, 2, 72, 20);
						labelEinheit.SetBounds(numericUpDownAnalog.Left + numericUpDownAnalog.Width, 0, 30, 22);
					}
					else
					{
						this.Height = 36;
						labelName.SetBounds(0,0,400,14);
						hScrollBar1.SetBounds(4, 22, 104, 13);
						numericUpDownAnalog.SetBounds(108, 16, 72, 20);
						labelEinheit.SetBounds(numericUpDownAnalog.Left + numericUpDownAnalog.Width, 18, 30, 14);

					}
					break;
				case Modes.Merker:
					if (width > 260)
					{
						this.Height = 26;
						labelName.SetBounds(0,0,149,25);
						numericUpDownMerker.SetBounds(152, 2, 104, 20);
						labelEinheit.SetBounds(numericUpDownAnalog.Left + numericUpDownAnalog.Width, 00, 30, 22);
					}
					else
					{
						this.Height = 36;
						labelName.SetBounds(0,0,400,14);
						numericUpDownMerker.SetBounds(3, 16, 104, 20);
						labelEinheit.SetBounds(numericUpDownAnalog.Left + numericUpDownAnalog.Width, 17, 30, 14);
					}
					// Places the unit label directly after the Merker box in both layouts.
					labelEinheit.Left = numericUpDownMerker.Left + numericUpDownMerker.Width;
					break;
			}
		}
		private enum Modes
		{
			Digital,
			Analog,
			Merker
		}
	}
}
