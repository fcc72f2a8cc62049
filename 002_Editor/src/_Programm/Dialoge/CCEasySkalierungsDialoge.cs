/*
 * Dialogs for scaling a CCEasy channel. The abstract base lays out the decimals, unit and the
 * input and output ranges, then validates them in Übernehmen and builds two CWertebereich objects.
 * The input and output subclasses differ only in which side is a fixed-point integer in
 * hundredths: they convert it to decimal with two places for display and back to hundredths when
 * the values are taken over.
 */
using System.Windows.Forms;
using HardwareSpace;
using ProgrammSpace;

namespace EvtaVel.Dialoge
{
	/// <summary>
	/// Skalierung eines CCEasy-Kanals: Nachkommastellen, Einheit (max. 9 Zeichen), Eingangs- und Ausgangsbereich.
	/// Die ganzzahlige Seite hat 2 Nachkommastellen.
	/// </summary>
	public abstract class CCEasySkalierungsDialog : ModulDialog
	{
		public int decimals;
		public string sEinheit;
		protected NumericUpDown inMin, inMax, outMin, outMax;
		protected CWertebereich ein, aus;
		NumericUpDown nachkomma;
		TextBox einheit;

		protected CCEasySkalierungsDialog(string text, string sEinheit, int? decimals, decimal inMin, decimal inMax, int inStellen, decimal outMin, decimal outMax, int outStellen)
			: base(text)
		{
			// A null value for decimals starts the field at 2; the range allowed is 0 to 4.
			nachkomma = Zahl("Nachkommastellen", decimals ?? 2, 0);
			nachkomma.Minimum = 0;
			nachkomma.Maximum = 4;
			einheit = Zeile("Einheit", new TextBox { Text = sEinheit, MaxLength = 9 });
			this.inMin = Zahl("Eingang von", inMin, inStellen);
			this.inMax = Zahl("Eingang bis", inMax, inStellen);
			this.outMin = Zahl("Ausgang von", outMin, outStellen);
			this.outMax = Zahl("Ausgang bis", outMax, outStellen);
			Knöpfe();
		}

		protected override bool Übernehmen()
		{
			// Equal or reversed bounds are rejected and nothing is taken over.
			if (inMax.Value <= inMin.Value || outMax.Value <= outMin.Value)
				return Fehler(Form1.res.GetString("txt325"));
			decimals = (int)nachkomma.Value;
			sEinheit = einheit.Text;
			// The resolution is 100 times 10 to the power of decimals, so 2 decimals give 100 *
			// 100 = 10000 steps.
			uint auflösung = (uint)(100 * CCEasyHelpers.Get100Pr(decimals));
			ein = new CWertebereich(inMin.Value, inMax.Value, auflösung);
			aus = new CWertebereich(outMin.Value, outMax.Value, auflösung);
			return true;
		}
	}

	public class CCEasyInputSkalierungsDialog : CCEasySkalierungsDialog
	{
		public int MinIn, MaxIn;
		public decimal? MinOut, MaxOut;
		public CWertebereich Eingangsbereich, ausgangsbereich;

		/// <summary>
		/// The raw integers are hundredths, so minIn 1234 is shown as 12.34 with 2 places; the
		/// decimal side uses 4 places and shows 0 when null.
		/// </summary>
		public CCEasyInputSkalierungsDialog(string text, string sEinheit, int? decimals, int minIn, int maxIn, decimal? minOut, decimal? maxOut)
			: base(text, sEinheit, decimals, CCEasyHelpers.Int32ToDecimal(minIn, 2), CCEasyHelpers.Int32ToDecimal(maxIn, 2), 2, minOut ?? 0, maxOut ?? 0, 4)
		{
		}

		protected override bool Übernehmen()
		{
			if (!base.Übernehmen())
				return false;
			// Converts back to hundredths: 12.34 becomes 1234.
			MinIn = (int)(inMin.Value * 100);
			MaxIn = (int)(inMax.Value * 100);
			MinOut = outMin.Value;
			MaxOut = outMax.Value;
			Eingangsbereich = ein;
			ausgangsbereich = aus;
			return true;
		}
	}

	public class CCEasyOutputSkalierungsDialog : CCEasySkalierungsDialog
	{
		public decimal? MinIn, MaxIn;
		public int MinOut, MaxOut;
		public CWertebereich eingangsbereich, bereich;

		/// <summary>
		/// Mirror of the input dialog: here the output side is the integer in hundredths and the
		/// input side is decimal with 4 places.
		/// </summary>
		public CCEasyOutputSkalierungsDialog(string text, string sEinheit, int? decimals, decimal? minIn, decimal? maxIn, int minOut, int maxOut)
			: base(text, sEinheit, decimals, minIn ?? 0, maxIn ?? 0, 4, CCEasyHelpers.Int32ToDecimal(minOut, 2), CCEasyHelpers.Int32ToDecimal(maxOut, 2), 2)
		{
		}

		protected override bool Übernehmen()
		{
			if (!base.Übernehmen())
				return false;
			MinIn = inMin.Value;
			MaxIn = inMax.Value;
			MinOut = (int)(outMin.Value * 100);
			MaxOut = (int)(outMax.Value * 100);
			eingangsbereich = ein;
			bereich = aus;
			return true;
		}
	}
}
