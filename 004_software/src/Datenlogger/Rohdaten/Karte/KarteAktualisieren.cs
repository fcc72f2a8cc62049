/*
 * Rewrites a card folder's header and data files in place, as a KarteBehandeln run that opens
 * every data file. The header check copies type, pin code and command set from the header itself,
 * so only the remaining fields must match the cached card. The update first writes the header
 * files with the type set to unknown, then refreshes each data file. It then increments the cycle
 * counter, resets the main index, runs the subclass hook for required files and writes the header
 * files again with the real type. Behandlung picks the subclass from the card type.
 */
using System;
using System.Text;

namespace EvtaVel.Datenlogger.Rohdaten
{
    using EvtaVel.Datenlogger.Rohdaten.Dateien;
    using EvtaVel.Datenlogger.Rohdaten.Sektoren;

    internal abstract class KarteAktualisieren : KarteBehandelnDatendateien
    {
        #region Felder

        private readonly KarteAktualisierenEventHandler handler;

        #endregion

        #region Konstruktoren

        public KarteAktualisieren(_Karte karte, KarteAktualisierenEventHandler handler)
            : base(karte)
        {
            this.handler = handler;
        }
        #endregion

        #region Eigenschaften

        protected override string Titel
        {
            get
            {
                return Texte.Status.GetString(typeof(KarteAktualisieren).Name);
            }
        }

        /// <summary>
        /// Appends a line with the card type, as text, to the base folder message.
        /// </summary>
        protected override string Meldung
        {
            get
            {
                return string.Format(
                    "{0}\r\n{1}: {2}",
                    base.Meldung,
                    Texte.Status.GetString(typeof(KarteTyp).Name),
                    Rohdaten.Karte.GetKarteTypAlsText(Karte.Typ));
            }
        }

        /// <summary>
        /// All data files are opened because the update loop rewrites every one of them.
        /// </summary>
        protected override ZuÖffnendeDatendateien ZuÖffnendeDatendateien
        {
            get
            {
                return ZuÖffnendeDatendateien.Alle;
            }
        }
        #endregion

        #region Methoden

        /// <summary>
        /// Also clears the card's Daten at the start of every run.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            Karte.Daten = null;
        }

        /// <summary>
        /// Copies the header's type, decrypted pin code and command set into the card before the
        /// base comparison, so those three fields always match there. The card's own values are
        /// restored afterwards, so only the remaining fields decide the result.
        /// </summary>
        protected override bool KopfsektorPrüfen(Sektoren.Kopf kopf)
        {
            KarteTyp typsave = Karte.Typ;
            Karte.Typ = kopf.KarteTyp;

            ushort pszsave = Karte.PinCode;
            // The key is bits 1 and 2 of IndexZähler plus one, giving a value from 1 to 4.
            // Example: IndexZähler 5 gives (5 & 6) >> 1 = 2, so the key is 3.
            Karte.PinCode = _Karte.PinCodeEntschlüsseln(kopf.PinCode, (byte)(((kopf.IndexZähler & 6) >> 1) + 1));

            byte befehlssatzsave = Karte.Befehlssatz;
            Karte.Befehlssatz = kopf.KarteBefehlssatz;

            bool ok = base.KopfsektorPrüfen(kopf);

            Karte.Typ = typsave;
            Karte.PinCode = pszsave;
            Karte.Befehlssatz = befehlssatzsave;
            return ok;
        }

        protected override void DatendateienBehandeln()
        {
            base.DatendateienBehandeln();

            // Aktuelle Kartendaten einstellen
            Karte.CPUSeriennummer = 0;
            // The serial number and application id are zeroed and both dates set to now before the
            // first header write, so that write carries these values.
            Karte.Applikationskennung = 0;
            Karte.Formatierungsdatum = DateTime.Now;
            Karte.Datum = DateTime.Now;
            
            // Kopfdateien aktualisieren
            KopfdateienBehandeln(false);
            // A cancel here leaves the header files written with the unknown type and the data
            // files untouched.
            CheckAbbruch();

            // Daten-/Ereignisdateien aktualisieren
            foreach (Dateien.Daten datei in Datendateien)
            {
                // Null slots are files that failed to open; they got a warning and are skipped.
                if (datei != null)
                {
                    // Setting the name also resets the progress counters, so each file starts with
                    // no file or sector counts shown.
                    Dateiname = datei.Name;

                    // Datenkopf aktualisieren
                    Datenkopf.Aktualisieren(true, Karte, datei, false, 2, DatenBitfeld.Reset);
                    // The two calls differ only in their first flag; both pass DatenBitfeld.Reset
                    // for the same file.
                    Datenkopf.Aktualisieren(false, Karte, datei, false, 2, DatenBitfeld.Reset);

                    Sektor.Aktualisieren((Datei)datei);
                    Sektor.Aktualisieren((Datei)datei);
                    Sektor.Aktualisieren((Datei)datei);
                    Sektor.Aktualisieren((Datei)datei);

                    CheckAbbruch();
                }
            }

            // Hauptindex aktualisieren
            Karte.Zykluszähler += 1;
            // After all data files are rewritten, the cycle counter rises by one and the main
            // index restarts at 1. Both dates are refreshed again for the closing header write.
            Karte.Hauptindex = 1;

            Karte.Formatierungsdatum = DateTime.Now;
            Karte.Datum = DateTime.Now;
            
            // Benötigte Datendateien aktualisieren
            BenötigteDatendateienBehandeln();

            // Kopfdateien aktualisieren
            KopfdateienBehandeln(true);
            CheckAbbruch();

            // Clears the file name and counters so the progress text no longer names the last
            // file.
            Dateiname = null;
        }

        /// <summary>
        /// With ende false the headers are written with type Unbekannt; with ende true they get the
        /// real type. Either way the card's type is restored afterwards.
        /// </summary>
        private void KopfdateienBehandeln(bool ende)
        {
            // Kartentyp kurzfristig zwischenspeichern
            KarteTyp typsave = Karte.Typ;

            // Kartentyp ggf. auf unbekannt setzen (Anfang)
            if (!ende)
            {
                Karte.Typ = KarteTyp.Unbekannt;
            }

            // Kopfdateien aktualisieren
            foreach (Dateien.Kopf kopf in Kopfdateien)
            {
                if (kopf != null)
                {
                    Dateiname = kopf.Name;
                    // IndexZähler rises by one for each existing header file. A full update with
                    // both headers adds 4, so 10 becomes 14.
                    Karte.IndexZähler++;
                    Sektoren.Kopf.Aktualisieren(Karte, kopf);
                }
            }

            // Kartentyp ggf. wiederherstellen
            Karte.Typ = typsave;
        }

        /// <summary>
        /// Hook run between the main index reset and the final header write; the base does nothing.
        /// </summary>
        protected virtual void BenötigteDatendateienBehandeln()
        {
        }

        /// <summary>
        /// Passes the card's Karte and the event data to the handler. A handler exception is
        /// recorded as an error in the report and then rethrown.
        /// </summary>
        protected virtual void OnBenötigteDatendateiBehandeln(KarteAktualisierenEventArgs e)
        {
            if (handler != null)
            {
                try
                {
                    handler(Karte.Karte, e);
                }
                catch (Exception ex)
                {
                    Report.AddFehler(ex.Message);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Datenlogger and Firmware cards get their own subclasses; Applikation,
        /// ApplikationUndFirmware and any other type get KarteAktualisierenUnbekannt.
        /// </summary>
        public static KarteAktualisieren Behandlung(_Karte karte, KarteAktualisierenEventHandler handler)
        {
            switch (karte.Typ)
            {
                case KarteTyp.Datenlogger:
                    return new KarteAktualisierenDatenlogger(karte, handler);
                case KarteTyp.Applikation:
                    return new KarteAktualisierenUnbekannt(karte, handler);
                case KarteTyp.Firmware:
                    return new KarteAktualisierenFirmware(karte, handler);
                case KarteTyp.ApplikationUndFirmware:
                    return new KarteAktualisierenUnbekannt(karte, handler);
                default:
                    return new KarteAktualisierenUnbekannt(karte, handler);
            }
        }

        /// <summary>
        /// Failures of an update are reported as KarteAktualisierenAusnahme, carrying the run's
        /// report.
        /// </summary>
        protected override KarteBehandelnAusnahme GetAusnahme()
        {
            return new KarteAktualisierenAusnahme(Report);
        }

        protected override KarteBehandelnAusnahme GetAusnahme(Exception innerException)
        {
            return new KarteAktualisierenAusnahme(Report, innerException);
        }
        #endregion
    }
}
