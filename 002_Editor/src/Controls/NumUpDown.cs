using System;
using System.Windows.Forms;

namespace EvtaVel.Controls
{
	/// <summary>
	/// NumericUpDown, der einen Wert außerhalb von Minimum..Maximum auf die Grenze setzt, statt eine Ausnahme zu werfen.
	/// </summary>
	public class NumUpDown : NumericUpDown
	{
		public new decimal Value
		{
			get { return base.Value; }
			set { base.Value = Math.Max(Minimum, Math.Min(Maximum, value)); }
		}
	}
}
