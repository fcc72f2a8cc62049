/*
 * Edits the texts of a data logger entry. A second text box appears only when text2 is not null,
 * and a phone number box only when telNr is not null. Übernehmen copies only the fields that have
 * a control.
 */
using System.Windows.Forms;

namespace EvtaVel.Dialoge
{
	/// <summary>
	/// Texte eines Datenloggers: Text1 steht vor dem Wert, Text2 dahinter; die Telefonnummer nur bei SMS (telNr != null)
	/// </summary>
	public class DLDialog : ModulDialog
	{
		public string Text1, Text2 = "", TelNr = "";
		private TextBox textBox1, textBox2;
		private ComboBox comboBoxTelNr;

		public DLDialog(string text1, string telNr, string[] telNummern)
			: this(text1, null, telNr, telNummern)
		{
		}

		public DLDialog(string text1, string text2, string telNr, string[] telNummern)
			: base(Form1.res.GetString("txt152"))
		{
			// With a single text the label does not mention the value position.
			textBox1 = Zeile(text2 == null ? "Text" : "Text vor dem Wert", Textfeld(text1));
			if (text2 != null)
				textBox2 = Zeile("Text nach dem Wert", Textfeld(text2));
			if (telNr != null)
			{
				comboBoxTelNr = Zeile("Telefonnummer", new ComboBox { Text = telNr });
				comboBoxTelNr.Items.AddRange(telNummern);
			}
			Knöpfe();
		}

		private static TextBox Textfeld(string text)
		{
			return new TextBox { Text = text, Multiline = true, Height = 60, ScrollBars = ScrollBars.Vertical };
		}

		protected override bool Übernehmen()
		{
			Text1 = textBox1.Text;
			if (textBox2 != null)
				Text2 = textBox2.Text;
			// Without a phone number box, TelNr keeps its initial empty string; the same holds for
			// Text2 without a second text box.
			if (comboBoxTelNr != null)
				TelNr = comboBoxTelNr.Text;
			return true;
		}
	}
}
