/*
 * Dialog for the name and parameter count of a new macro. On OK the name must not be blank or
 * already used in the project, and the count must parse as 0 to 31.
 */
using System.Windows.Forms;

namespace EvtaVel.Dialoge
{
	/// <summary>
	/// Name und Anzahl der Parameter eines neuen Makros
	/// </summary>
	public class MakroDialog : ModulDialog
	{
		private IProjekt projekt;
		public TextBox textBoxName;
		public NumericUpDown numericUpDownParameter;

		public MakroDialog(IProjekt projekt)
			: base("Neues Makro")
		{
			this.projekt = projekt;
			textBoxName = Zeile("Name", new TextBox());
			numericUpDownParameter = Zeile("Anzahl Parameter", new NumericUpDown { Maximum = 31 });
			Knöpfe();
		}

		protected override bool Übernehmen()
		{
			if (textBoxName.Text.Trim().Length == 0)
				return Fehler(Form1.res.GetString("txt62"));
			if (projekt.IsMacroNameVorhanden(textBoxName.Text))
				return Fehler(string.Format(Form1.res.GetString("txt286").Replace("\\n", "\n"), textBoxName.Text));
			int anzahl; // Mono übernimmt eine getippte Zahl erst beim Verlassen des Feldes
			if (!int.TryParse(numericUpDownParameter.Text, out anzahl) || anzahl < 0 || anzahl > 31)
				return Fehler(Form1.res.GetString("txt62"));
			// Written back so that callers reading numericUpDownParameter.Value get the number
			// that was typed, even before the field was left.
			numericUpDownParameter.Value = anzahl;
			return true;
		}
	}
}
