/*
 * Base form for the small module dialogs: a derived constructor adds its rows top to bottom
 * through Zeile, Auswahl or Zahl. Each row puts a label at the left and the control at a fixed
 * column, then moves the running y down. Knöpfe is then called last to place OK and Abbrechen
 * below the final row and size the window to fit. Derived classes override Übernehmen to check and
 * copy the input, and Fehler shows a warning and returns false so it can be returned directly.
 */
using System.Drawing;
using System.Windows.Forms;
using HardwareSpace;

namespace EvtaVel.Dialoge
{
	/// <summary>
	/// Grundform der kleinen Moduldialoge: Zeilen aus Beschriftung und Eingabefeld, darunter OK und Abbrechen.
	/// </summary>
	public class ModulDialog : Form
	{
		/// <summary>
		/// Top of the next row in pixels; each Zeile advances it by the control's height plus 8.
		/// </summary>
		int y = 12;

		public ModulDialog(string titel)
		{
			Text = titel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}

		protected T Zeile<T>(string beschriftung, T control) where T : Control
		{
			Controls.Add(new Label { Text = beschriftung, Location = new Point(12, y + 3), Size = new Size(150, 16) });
			control.SetBounds(170, y, 150, control.Height);
			Controls.Add(control);
			y += control.Height + 8;
			return control;
		}

		protected ComboBox Auswahl(string beschriftung, object[] einträge, int index)
		{
			ComboBox auswahl = Zeile(beschriftung, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
			auswahl.Items.AddRange(einträge);
			auswahl.SelectedIndex = index;
			return auswahl;
		}

		protected NumericUpDown Zahl(string beschriftung, decimal wert, int stellen)
		{
			return Zeile(beschriftung, new NumericUpDown { Minimum = -1000000, Maximum = 1000000, DecimalPlaces = stellen, Value = wert });
		}

		protected static object[] Signale(StandardSignalArt art)
		{
			return art == StandardSignalArt.Strom ? new object[] { "0 - 20 mA", "4 - 20 mA" } : new object[] { "0 - 10 V", "2 - 10 V" };
		}

		/// <summary>
		/// zuletzt aufrufen: OK übernimmt die Eingaben (Übernehmen), Abbrechen verwirft sie
		/// </summary>
		protected void Knöpfe()
		{
			Button ok = new Button { Text = "OK", Location = new Point(164, y + 4) };
			Button abbrechen = new Button { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Location = new Point(245, y + 4) };
			// Only OK sets DialogResult, and only when Übernehmen returns true, so a failed check
			// keeps the form open; Abbrechen closes through its own DialogResult.
			ok.Click += delegate { if (Übernehmen()) DialogResult = DialogResult.OK; };
			Controls.Add(ok);
			Controls.Add(abbrechen);
			AcceptButton = ok;
			CancelButton = abbrechen;
			ClientSize = new Size(332, y + 40);
		}

		/// <summary>
		/// liest die Eingaben in die Ergebnisfelder; false lässt den Dialog offen
		/// </summary>
		protected virtual bool Übernehmen()
		{
			return true;
		}

		protected bool Fehler(string text)
		{
			MessageBox.Show(this, text, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return false;
		}
	}
}
