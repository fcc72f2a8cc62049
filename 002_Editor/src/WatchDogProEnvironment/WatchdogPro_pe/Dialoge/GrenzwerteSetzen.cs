/*
 * A fixed-layout modal dialog that asks for a lower and an upper limit in percent. It preloads -10
 * and +10. After it closes, the caller reads the two public NumericUpDown fields; the dialog does
 * not check that the lower limit stays below the upper one.
 */
using System;
using System.Windows.Forms;

namespace EvtaVel.Dialoge
{
	/// <summary>
	/// Toleranzen in Prozent des Wertebereiches, um die die Grenzwerte unter und über die Kurve gelegt werden.
	/// </summary>
	public class GrenzwerteSetzen : System.Windows.Forms.Form
	{
		/// <summary>
		/// Public so that the caller can read the chosen percentages after ShowDialog returns.
		/// </summary>
		public System.Windows.Forms.NumericUpDown numericUpDownMin = new NumericUpDown();
		public System.Windows.Forms.NumericUpDown numericUpDownMax = new NumericUpDown();

		public GrenzwerteSetzen()
		{
			Label labelMin = new Label();
			labelMin.Text = "Untere Grenze [%]";
			labelMin.SetBounds(8, 10, 120, 20);
			numericUpDownMin.SetBounds(136, 8, 80, 20);
			// Negative percentages are allowed down to -100; the upper end stays at the
			// NumericUpDown default of 100.
			numericUpDownMin.Minimum = -100;
			numericUpDownMin.Value = -10;
			Label labelMax = new Label();
			labelMax.Text = "Obere Grenze [%]";
			labelMax.SetBounds(8, 38, 120, 20);
			numericUpDownMax.SetBounds(136, 36, 80, 20);
			numericUpDownMax.Minimum = -100;
			numericUpDownMax.Value = 10;
			Button buttonOK = new Button();
			buttonOK.Text = "OK";
			// Setting DialogResult on the button closes the modal form with that result, without a
			// click handler.
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.SetBounds(60, 70, 75, 23);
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
			Text = "Grenzwerte setzen";
		}
	}
}
