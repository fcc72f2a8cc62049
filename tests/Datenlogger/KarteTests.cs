using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvtaVel.Datenlogger.Rohdaten;
using Xunit;

namespace WatchDogPRO.Tests.Rohdaten
{
	public class KarteTests : IDisposable
	{
		private readonly string ordner = Path.Combine(Path.GetTempPath(), "wd-karte-" + Guid.NewGuid().ToString("N"));

		public KarteTests()
		{
			Kartenordner.Erzeugen(ordner);
		}

		public void Dispose()
		{
			Directory.Delete(ordner, true);
		}

		private string Datei(string name)
		{
			return Path.Combine(ordner, name);
		}

		[Fact]
		public void AuslesenLiestDenKartenkopf()
		{
			Karte karte = Karte.Auslesen(ordner);
			Assert.Equal(KarteTyp.Datenlogger, karte.Typ);
			Assert.Equal(1234, karte.PinCode);
			Assert.Equal(7u, karte.Zykluszähler);
			Assert.Equal(2, karte.Hauptindex);
			Assert.Equal(Kartenordner.Datum, (DateTime)karte.Datum);
			Assert.Equal("Befehl 0051 (Befehlssatz 01)", karte.Befehle[0].Text);
			Assert.Null(karte.Befehle[1]);
		}

		[Fact]
		public void AuslesenMitFortschrittDialog()
		{
			Assert.Equal(KarteTyp.Datenlogger, Karte.Auslesen((IWin32Window)null, ordner).Typ);
		}

		[Fact]
		public void AuswertenLiefertDieSitzungen()
		{
			Karte karte = Karte.Auslesen(ordner);
			Assert.True(karte.Auswerten());
			var sitzungen = ((KarteDatenAuswertungDatenlogger)karte.Daten).Sitzungen;
			Assert.Equal(2, sitzungen.Count);
			var sitzung = sitzungen[0];
			Assert.Equal(new uint[] { 21, 22, 1, 23, 24, 25 }, sitzung.Einträge.Select(e => e.Wert));
			Assert.Equal(Kartenordner.Datum.AddSeconds(2.9), (DateTime)sitzung.Einträge[2].Datum);
			Assert.Equal(new[] { "Temp=|°C", "Alarm|" }, sitzung.Texteinträge.Select(t => t.TextVorne + "|" + t.TextHinten));
			Assert.Equal("Projekt.wdp", sitzung.Projektinfos[0].Wert);
			Assert.Equal(Kartenordner.Datum.Ticks, sitzung.Projektinfos[1].Wert);
			Assert.Equal(0x99u, sitzungen[1].Applikationskennung);
			Assert.Equal(new uint[] { 30 }, sitzungen[1].Einträge.Select(e => e.Wert));
		}

		[Fact]
		public void BearbeitenSchreibtDieBefehleInBeideKopfdateien()
		{
			Karte karte = Karte.Auslesen(ordner);
			karte.Befehle[1] = Karte.definierteBefehle[1][0];
			Assert.True(karte.Bearbeiten());
			Assert.True(karte.Auswerten());
			File.Delete(Datei("KOPF.bin"));
			Karte kopie = Karte.Auslesen(ordner);
			Assert.Equal(0x51, kopie.Befehle[1].Nummer);
			Assert.Equal(1234, kopie.PinCode);
		}

		[Fact]
		public void AktualisierenSetztDieKarteFürDenDatenloggerZurück()
		{
			Assert.True(Karte.Auslesen(ordner).Aktualisieren(null));
			Karte karte = Karte.Auslesen(ordner);
			Assert.Equal(KarteTyp.Datenlogger, karte.Typ);
			Assert.Equal(8u, karte.Zykluszähler);
			Assert.Equal(1, karte.Hauptindex);
			Assert.Equal(0u, karte.Applikationskennung);
			Assert.True(karte.Auswerten());
			Assert.Empty(((KarteDatenAuswertungDatenlogger)karte.Daten).Sitzungen);
		}

		[Fact]
		public void AktualisierenAufFirmwareLässtDenHandlerDasAbbildSchreiben()
		{
			Karte karte = Karte.Auslesen(ordner);
			karte.Typ = KarteTyp.Firmware;
			KarteAktualisierenTyp typ = KarteAktualisierenTyp.Applikation;
			Assert.True(karte.Aktualisieren((sender, e) => { typ = e.Typ; e.Stream.Write(new byte[] { 1, 2, 3 }, 0, 3); }));
			Assert.Equal(KarteAktualisierenTyp.Firmware, typ);
			Assert.Equal(KarteTyp.Firmware, Karte.Auslesen(ordner).Typ);
			Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Datei("D001.bin")).Skip(1024).Take(3));
		}

		[Fact]
		public void AktualisierenLehntEinenUnbekanntenTypAbOhneZuSchreiben()
		{
			byte[] vorher = File.ReadAllBytes(Datei("KOPF.bin"));
			Karte karte = Karte.Auslesen(ordner);
			Assert.Throws<ArgumentOutOfRangeException>(() => karte.Typ = (KarteTyp)0x99);
			karte.Typ = KarteTyp.Applikation;
			Assert.IsType<KarteAktualisierenTypAusnahme>(Assert.Throws<KarteAktualisierenAusnahme>(() => karte.Aktualisieren(null)).InnerException);
			Assert.Equal(vorher, File.ReadAllBytes(Datei("KOPF.bin")));
		}

		[Fact]
		public void AuslesenOhneOrdnerScheitert()
		{
			Assert.IsType<OrdnerNichtGefundenAusnahme>(Assert.Throws<KarteAuslesenAusnahme>(() => Karte.Auslesen(Datei("fehlt"))).InnerException);
		}

		[Fact]
		public void AuslesenNimmtDieKopieWennDasOriginalDefektIst()
		{
			byte[] kopf = File.ReadAllBytes(Datei("KOPF.bin"));
			kopf[50] ^= 0xFF;
			File.WriteAllBytes(Datei("KOPF.bin"), kopf);
			Karte karte = Karte.Auslesen(ordner);
			Assert.Equal(4, karte._Karte.IndexZähler);
			Assert.Contains(karte.Report.Einträge, e => e.StartsWith("Warnung: Prüfsummenfehler im Sektor 0 der Datei KOPF.bin"));
		}

		[Fact]
		public void AuslesenMeldetEinZuKurzesOriginalUndNimmtDieKopie()
		{
			File.WriteAllBytes(Datei("KOPF.bin"), new byte[100]);
			Karte karte = Karte.Auslesen(ordner);
			Assert.Equal(4, karte._Karte.IndexZähler);
			Assert.Contains("Warnung: Die Datei KOPF.bin im Ordner " + ordner + " ist 100 Bytes lang statt 512 Bytes.", karte.Report.Einträge);
		}

		[Fact]
		public void AuswertenErkenntEineSeitDemAuslesenGeänderteKarte()
		{
			Karte karte = Karte.Auslesen(ordner);
			File.WriteAllBytes(Datei("KOPF.bin"), Kartenordner.Kopf(11, 0x11));
			Assert.IsType<KarteBehandelnGeänderteKarteAusnahme>(Assert.Throws<KarteAuswertenAusnahme>(() => karte.Auswerten()).InnerException);
		}

		[Fact]
		public void AuswertenLehntEineKarteAnderenTypsAb()
		{
			File.WriteAllBytes(Datei("KOPF.bin"), Kartenordner.Kopf(5, 0x33));
			Karte karte = Karte.Auslesen(ordner);
			Assert.IsType<KarteAuswertenTypAusnahme>(Assert.Throws<KarteAuswertenAusnahme>(() => karte.Auswerten()).InnerException);
		}

		[Fact]
		public void AuswertenÜberspringtEineDatendateiFalscherLänge()
		{
			File.WriteAllBytes(Datei("D002.bin"), new byte[5 * 512]);
			Karte karte = Karte.Auslesen(ordner);
			Assert.True(karte.Auswerten());
			Assert.Single(((KarteDatenAuswertungDatenlogger)karte.Daten).Sitzungen);
			Assert.Contains("Warnung: Die Datei D002.bin im Ordner " + ordner + " ist 2560 Bytes lang statt 4096 Bytes.", karte.Report.Einträge);
		}
	}
}
