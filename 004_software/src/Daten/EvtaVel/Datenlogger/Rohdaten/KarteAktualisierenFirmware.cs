/*
 * Updates a firmware card using data file 1 only. After the base handling, it sets the card's main
 * index to 1, sets the file's sector to 2 and passes the file's stream to the registered handler.
 * It then rewrites both header copies with file index 1.
 */
namespace EvtaVel.Datenlogger.Rohdaten
{
    internal class KarteAktualisierenFirmware : KarteAktualisieren
    {
        public KarteAktualisierenFirmware(_Karte karte, KarteAktualisierenEventHandler handler) : base(karte, handler)
        {
        }

        protected override ushort[] IndexBenötigteDatendateien
        {
            get
            {
                // A single required file, number 1, so Datendateien[0] below refers to it.
                return new ushort[] { 1 };
            }
        }

        protected override void BenötigteDatendateienBehandeln()
        {
            base.BenötigteDatendateienBehandeln();

            Karte.Hauptindex = 1;

            EvtaVel.Datenlogger.Rohdaten.Dateien.Daten datei = Datendateien[0];

            if (datei != null)
            {
                Dateiname = datei.Name;
                Report.AddMeldung(datei.Name);

                // Sectors 0 and 1 hold the two header copies, so the handler starts after them.
                datei.Sektor = 2;

                OnBenötigteDatendateiBehandeln(new KarteAktualisierenEventArgs(KarteAktualisierenTyp.Firmware, datei.Stream));

                // Both copies are rewritten after the handler has run, each with identifier flag
                // false and a reset bitfield.
                Sektoren.Datenkopf.Aktualisieren(true, Karte, datei, false, 1, EvtaVel.Datenlogger.Rohdaten.Dateien.DatenBitfeld.Reset);
                Sektoren.Datenkopf.Aktualisieren(false, Karte, datei, false, 1, EvtaVel.Datenlogger.Rohdaten.Dateien.DatenBitfeld.Reset);
            }

            // Runs even when the file was absent, so a pending cancellation is still honoured.
            CheckAbbruch();
        }
    }
}
