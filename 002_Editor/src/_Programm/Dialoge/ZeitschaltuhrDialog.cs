/*
 * Dialog for a time switch's trigger point: month and day come from list boxes whose index 0 means
 * every, so the other indexes equal the calendar numbers. Hour and minute each pair a number with
 * an every checkbox, and the second is a plain number. Callers read the public controls after OK,
 * as there is no Übernehmen.
 */
using System.Windows.Forms;
using ProgrammSpace;

namespace EvtaVel.Dialoge
{
	/// <summary>
	/// Schaltzeitpunkt der Zeitschaltuhr; der erste Eintrag bei Tag und Monat heißt "jeder"
	/// </summary>
	public class ZeitschaltuhrDialog : ModulDialog
	{
		public ListBox listBoxMonat, listBoxDatum;
		public NumericUpDown numericUpDownHour, numericUpDownMinute, numericUpDownSekunde;
		public CheckBox checkBoxEveryHour, checkBoxEveryMinute;

		public ZeitschaltuhrDialog(Zeitschaltuhr.Datumsangabe datum)
			: base(Form1.res.GetString("txtZeitschaltuhr"))
		{
			listBoxMonat = Liste("Monat", new object[] { "jeden Monat", "Januar", "Februar", "März", "April", "Mai", "Juni",
				"Juli", "August", "September", "Oktober", "November", "Dezember" }, datum.Monat);
			// 32 entries: index 0 for every day, then 1. to 31., so the index equals the day of
			// the month.
			object[] tage = new object[32];
			tage[0] = "jeden Tag";
			for (int i = 1; i < tage.Length; i++)
				tage[i] = i + ".";
			listBoxDatum = Liste("Tag", tage, datum.Datum);
			numericUpDownHour = Zeit("Stunde", 23, datum.Stunde, out checkBoxEveryHour, "jede Stunde");
			numericUpDownMinute = Zeit("Minute", 59, datum.Minute, out checkBoxEveryMinute, "jede Minute");
			numericUpDownSekunde = Zeile("Sekunde", new NumericUpDown { Maximum = 59, Value = datum.Sekunde });
			Knöpfe();
		}

		private ListBox Liste(string beschriftung, object[] einträge, int index)
		{
			ListBox liste = Zeile(beschriftung, new ListBox { Height = 95 });
			liste.Items.AddRange(einträge);
			liste.SelectedIndex = index;
			return liste;
		}

		/// <summary>
		/// Zahl mit Kästchen "jede": 0xFF steht für jede Stunde (Minute)
		/// </summary>
		private NumericUpDown Zeit(string beschriftung, int max, int wert, out CheckBox jede, string textJede)
		{
			// A stored 0xFF shows as 0 with the field disabled; the dialog itself never turns a
			// checked box back into 0xFF, so the caller has to.
			NumericUpDown zahl = Zeile(beschriftung, new NumericUpDown { Maximum = max, Value = wert == 0xFF ? 0 : wert, Enabled = wert != 0xFF });
			CheckBox kästchen = jede = Zeile("", new CheckBox { Text = textJede, Checked = wert == 0xFF });
			kästchen.CheckedChanged += delegate { zahl.Enabled = !kästchen.Checked; };
			return zahl;
		}
	}
}
