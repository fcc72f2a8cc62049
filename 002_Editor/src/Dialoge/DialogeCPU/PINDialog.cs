/*
 * A small fixed-size dialog built entirely in code, with a prompt label, a masked text box and OK
 * and Cancel buttons. PINCode is recomputed on every keystroke, so it always reflects the current
 * text.
 */
using System;
using System.Windows.Forms;

namespace EvtaVel.Dialoge
{
	/// <summary>
	/// Fragt den PIN-Code der CPU ab. PINCode ist -1, solange die Eingabe keine PIN (0..32767) ist;
	/// Bit 15 kennzeichnet beim Senden eine neue PIN.
	/// </summary>
	public class PINDialog : System.Windows.Forms.Form
	{
		public int PINCode = -1;
		private System.Windows.Forms.TextBox textBoxPIN = new TextBox();

		public PINDialog(string text)
		{
			Label label = new Label();
			label.Text = text;
			label.SetBounds(8, 8, 264, 40);
			textBoxPIN.PasswordChar = '*';
			textBoxPIN.SetBounds(8, 52, 264, 20);
			textBoxPIN.TextChanged += new EventHandler(textBoxPIN_TextChanged);
			Button buttonOK = new Button();
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.SetBounds(116, 84, 75, 23);
			Button buttonAbbrechen = new Button();
			buttonAbbrechen.Text = "Abbrechen";
			buttonAbbrechen.DialogResult = DialogResult.Cancel;
			buttonAbbrechen.SetBounds(197, 84, 75, 23);
			Controls.AddRange(new Control[] { label, textBoxPIN, buttonOK, buttonAbbrechen });
			// Enter and Escape close the dialog with OK or Cancel.
			AcceptButton = buttonOK;
			CancelButton = buttonAbbrechen;
			ClientSize = new System.Drawing.Size(280, 115);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "PIN";
		}

		private void textBoxPIN_TextChanged(object sender, EventArgs e)
		{
			ushort pin;
			// Only text that parses as 0..32767 counts. For example, "1234" gives 1234, while
			// "40000", "abc" or an empty box give -1. Because OK is never disabled, a caller must
			// still check for -1 after OK.
			PINCode = ushort.TryParse(textBoxPIN.Text, out pin) && pin < 0x8000 ? pin : -1;
		}
	}
}
