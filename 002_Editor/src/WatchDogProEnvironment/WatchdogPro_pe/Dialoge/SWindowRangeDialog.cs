/*
 * A modal dialog that edits the minimum and maximum of a CWertebereich. OK stays enabled only
 * while the minimum is below the maximum. On OK the dialog clones the range and writes the new
 * bounds into the copy, so the object passed in keeps its values and the caller must read the
 * wertebereich field afterwards.
 */
using System;
using System.Windows.Forms;
using EvtaVel.Controls;
using ProgrammSpace;

namespace EvtaVel.Dialoge
{
	/// <summary>
	/// Wertebereich (Minimum, Maximum) der Anlaufüberwachung ändern; nach OK steht der neue Bereich in wertebereich.
	/// </summary>
	public class SWindowRangeDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Still refers to the caller's object until OK is clicked, and after that to a modified
		/// copy.
		/// </summary>
		public CWertebereich wertebereich;
		private NumUpDown numericUpDownMin = new NumUpDown();
		private NumUpDown numericUpDownMax = new NumUpDown();
		private Button buttonOK = new Button();

		public SWindowRangeDialog(CWertebereich wertebereich)
		{
			this.wertebereich = wertebereich;
			Label labelMin = new Label();
			labelMin.Text = "Minimum";
			labelMin.SetBounds(8, 10, 80, 20);
			Label labelMax = new Label();
			labelMax.Text = "Maximum";
			labelMax.SetBounds(8, 38, 80, 20);
			numericUpDownMin.SetBounds(96, 8, 120, 20);
			numericUpDownMax.SetBounds(96, 36, 120, 20);
			foreach (NumUpDown n in new NumUpDown[] { numericUpDownMin, numericUpDownMax })
			{
				n.Minimum = -1000000000;
				n.Maximum = 1000000000;
				// The number of decimals shown follows the decimals of the range's step, limited
				// to 0..15.
				n.DecimalPlaces = Helpers.Limit(0, 15, wertebereich.DecimalStellen());
				n.ValueChanged += new EventHandler(numericUpDown_ValueChanged);
			}
			// The handler is already attached, so each assignment rechecks whether OK is allowed;
			// the check after the maximum is set sees the real pair.
			numericUpDownMin.Value = (decimal)wertebereich.min;
			numericUpDownMax.Value = (decimal)wertebereich.max;
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.SetBounds(60, 70, 75, 23);
			buttonOK.Click += new EventHandler(buttonOK_Click);
			Button buttonAbbrechen = new Button();
			buttonAbbrechen.Text = "Abbrechen";
			buttonAbbrechen.DialogResult = DialogResult.Cancel;
			buttonAbbrechen.SetBounds(141, 70, 75, 23);
			Controls.AddRange(new Control[] { labelMin, numericUpDownMin, labelMax, numericUpDownMax, buttonOK, buttonAbbrechen });
			AcceptButton = buttonOK;
			CancelButton = buttonAbbrechen;
			ClientSize = new System.Drawing.Size(224, 101);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Wertebereich";
		}

		private void numericUpDown_ValueChanged(object sender, EventArgs e)
		{
			// Equal bounds disable OK, just as reversed ones do.
			buttonOK.Enabled = numericUpDownMin.Value < numericUpDownMax.Value;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// Cloning first leaves the range passed in unchanged. Because the bounds are assigned
			// directly, the copy keeps its old step.
			wertebereich = wertebereich.Clone();
			wertebereich.min = numericUpDownMin.Value;
			wertebereich.max = numericUpDownMax.Value;
		}
	}
}
