/*
 * Console example that reads a data card folder and prints its header fields, then evaluates it
 * and lists each session with its project infos, text entries and log entries. With -muster a
 * sample card is written to the folder first, and the folder is always the last argument. The exit
 * code is 0 on success, 1 on KarteBehandelnAusnahme and 2 on wrong arguments. Once the card was
 * read, its report lines not starting with "Meldung" are printed however the method ends.
 */
using System;
using System.Linq;
using EvtaVel.Datenlogger.Rohdaten;

namespace Beispiel
{
	// Aufruf: Beispiel.exe <Kartenordner>, oder Beispiel.exe -muster <Ordner> (schreibt vorher eine Musterkarte dorthin)
	internal static class Programm
	{
		private static int Main(string[] args)
		{
			if (args.Length == 2 && args[0] == "-muster")
				WatchDogPRO.Tests.Rohdaten.Kartenordner.Erzeugen(args[1]);
			else if (args.Length != 1)
			{
				Console.WriteLine("Aufruf: Beispiel.exe [-muster] <Kartenordner>");
				return 2;
			}
			Karte karte = null;
			try
			{
				karte = Karte.Auslesen(args[args.Length - 1]);
				Console.WriteLine("Karte {0}: {1}, Datum {2}, formatiert {3}", karte.Ordner, Karte.GetKarteTypAlsText(karte.Typ), Text(karte.Datum), Text(karte.Formatierungsdatum));
				Console.WriteLine("Datendateien {0} zu {1} Sektoren, Hauptindex {2}, freie Sektoren {3}, Zykluszähler {4}, Defekt {5}", karte.AnzahlDatenDateien, karte.GrößeDatenDatei, karte.Hauptindex, karte.AnzahlFreieSektoren, karte.Zykluszähler, karte.Defekt);
				Console.WriteLine("Applikation 0x{0:X8}, CPU 0x{1:X8}, PIN {2}, Befehlssatz {3}: {4}", karte.Applikationskennung, karte.CPUSeriennummer, karte.PinCode, karte.Befehlssatz, string.Join(", ", karte.Befehle.Where(b => b != null)));
				karte.Auswerten();
				int nummer = 0;
				// The cast requires Daten to be the data logger evaluation after Auswerten; any
				// other kind throws InvalidCastException, which the catch below does not handle.
				foreach (KarteDatenAuswertungDatenlogger.Sitzung sitzung in ((KarteDatenAuswertungDatenlogger)karte.Daten).Sitzungen)
				{
					Console.WriteLine("Sitzung {0}: Applikation 0x{1:X8}, CPU 0x{2:X8}", ++nummer, sitzung.Applikationskennung, sitzung.CPUSeriennummer);
					foreach (KarteDatenAuswertungDatenlogger.Projektinfo info in sitzung.Projektinfos)
						Console.WriteLine("  {0}: {1}", info.Typ, info.Typ == KarteDatenAuswertungDatenlogger.ProjektinfoTyp.Datum ? Text(new DateTime((long)info.Wert)) : info.Wert);
					foreach (KarteDatenAuswertungDatenlogger.Texteintrag text in sitzung.Texteinträge)
						Console.WriteLine("  Text 0x{0:X3}: \"{1}\" Wert \"{2}\"", text.Index, text.TextVorne, text.TextHinten);
					foreach (KarteDatenAuswertungDatenlogger.Eintrag eintrag in sitzung.Einträge)
					{
						// Entries are matched to the text entry with the same index, giving front
						// text, value, back text; without a match only the raw value is printed.
						KarteDatenAuswertungDatenlogger.Texteintrag text = sitzung.Texteinträge.FirstOrDefault(t => t.Index == eintrag.TexttypTextindex);
						Console.WriteLine("  {0}  0x{1:X3}  {2}", Text(eintrag.Datum), eintrag.TexttypTextindex, text != null ? text.TextVorne + eintrag.Wert + text.TextHinten : eintrag.Wert.ToString());
					}
				}
				return 0;
			}
			catch (KarteBehandelnAusnahme ausnahme)
			{
				Console.WriteLine("{0} {1}", ausnahme.Message, ausnahme.InnerException != null ? ausnahme.InnerException.Message : "");
				return 1;
			}
			finally
			{
				if (karte != null)
					foreach (string eintrag in karte.Report.Einträge.Where(e => !e.StartsWith("Meldung")))
						Console.WriteLine(eintrag);
			}
		}

		private static string Text(Datum datum)
		{
			return datum != null ? ((DateTime)datum).ToString("dd.MM.yyyy HH:mm:ss.f") : "-";
		}
	}
}
