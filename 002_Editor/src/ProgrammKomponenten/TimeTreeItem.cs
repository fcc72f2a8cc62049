/*
 * An analog input item for time values in seconds. Make checks a set operand's unit: a missing
 * unit is an error except for markers, and any other unit than "s" is an error. Constants are also
 * checked for more than one decimal and for negative values before base.Make encodes them.
 * OnWertGeaendert offers to round a newly entered value to one decimal in programming mode.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

using EvtaVel;

namespace ProgrammSpace
{
	/// <summary>
	/// Zusammenfassung für TimeTreeItem.
	/// </summary>
	[Serializable] public class TimeTreeItem : TreeItem, ISerializable
	{
		public TimeTreeItem(string name, int ImageIndex, bool obligatorisch) 
			: base (name, TTreeItemDataFlow.Input, TTreeItemDataTypes.Analog, ImageIndex, obligatorisch)
		{
		}

		public TimeTreeItem (SerializationInfo i, StreamingContext context): base(i, context)
		{}


		public override ushort[] Make()
		{
			if (operand.art != Operand.Art.Nichts)
			{
				if (operand.Wert.Einheit.Einheit == "")
				{
					if (operand.art != Operand.Art.Merker)
					{
						string szFormat = Form1.res.GetString("txt144").Replace("\\n", "\n");
						string szMeldung = String.Format(szFormat, "s");
						// Errors are located through MacroKopieVom.Parent and MacroKopieVom.
						AddError(szMeldung, false, (iProgrammTeil as object), MacroKopieVom.Parent, MacroKopieVom);
					}
				}
				else if (operand.Wert.Einheit.Einheit != "s")
				{
					string szFormat = Form1.res.GetString("txt143").Replace("\\n", "\n");
					string szMeldung = String.Format(szFormat, "s");
					AddError(szMeldung, false, (iProgrammTeil as object), MacroKopieVom.Parent, MacroKopieVom);
				}
			}
			
			if (operand.art == Operand.Art.Konstante || operand.art == Operand.Art.ProgrammKonstante)
			{
				decimal wert = (decimal)operand.Wert;
				// Truncates to one decimal to detect extra precision. For example, 1.25 gives
				// Truncate(12.5) / 10 = 1.2, which differs, so the message shows 1.2.
				decimal truncValue = Math.Truncate(wert * 10) / (decimal)10;
				if (wert != truncValue)
				{
					string szFormat = Form1.res.GetString("txt175").Replace("\\n", "\n");
					string szMeldung = String.Format(szFormat, truncValue);
					AddError(szMeldung, false, (iProgrammTeil as object), MacroKopieVom.Parent, MacroKopieVom);
				}
				
				// Unlike the other checks, this AddError passes true.
				if (wert < 0)
				{
					AddError(Form1.res.GetString("txt333").Replace("\\n", "\n"), true, (iProgrammTeil as object), MacroKopieVom.Parent, MacroKopieVom);
				}
			}
			
			ushort[] result = base.Make();
			
			return result;
		}
		
		public override void OnWertGeaendert(object sender, WertInfo info)
		{
			decimal wert = (decimal)info.Wert;
			// Math.Round on a decimal rounds halves to even, so 1.25 becomes 1.2 and 1.35 becomes
			// 1.4.
			decimal gerundet = Math.Round(wert, 1);
			if (wert != gerundet && GetProgModus () == Form1.ProgModus.Programieren)
			{
				string szMeldung = String.Format(Form1.res.GetString("txt174").Replace("\\n", "\n"), wert, gerundet);
				if (MessageBox.Show(Form1.form, szMeldung, Form1.res.GetString("txt173"), MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					// On Yes, the rounded value with unit "s" replaces both info.Wert and the
					// operand's value. The base handler then runs in every case.
					info.Wert = (GFloat)gerundet;
					info.Wert.Einheit = new CEinheit("s");
					operand.Wert = info.Wert;
				}
			}
			base.OnWertGeaendert (sender, info);
		}

	}
}
