/*
 * Edits a card. After the base handling, it stamps the card with the current time and rewrites the
 * header of each header file from the card's values, increasing the card's index counter once per
 * file. While a header is being checked, the card is temporarily switched to that header's command
 * set, so the base check sees this value.
 */
using System;
using TeleUtilities.Windows.Forms;
using Texte = EvtaVel.Datenlogger.Rohdaten.Properties.Resources;

namespace EvtaVel.Datenlogger.Rohdaten
{
    internal class KarteBearbeiten : KarteBehandeln
    {
        public KarteBearbeiten(_Karte karte) : base(karte)
        {
        }

        protected override string Titel
        {
            get
            {
                return Texte.Status.GetString(typeof(KarteBearbeiten).Name);
            }
        }

        protected override bool KopfsektorPrüfen(Sektoren.Kopf kopf)
        {
            // The current command set is saved, the header's command set is swapped in for the
            // base check, and the saved value is put back afterwards.
            byte befehlssatz = Karte.Befehlssatz;

            Karte.Befehlssatz = kopf.KarteBefehlssatz;

            bool kopfsektor_prüfen = base.KopfsektorPrüfen(kopf);

            Karte.Befehlssatz = befehlssatz;

            return kopfsektor_prüfen;
        }

        protected override void Behandeln()
        {
            base.Behandeln();

            // The timestamp is set once before the loop, so every header written below gets the
            // same date.
            Karte.Datum = DateTime.Now;

            foreach (Dateien.Kopf kopf in Kopfdateien)
            {
                if (kopf != null)
                {
                    Dateiname = kopf.Name;

                    // Incremented before each update, once per non-null header file. Null entries
                    // are skipped and do not change the counter.
                    ++Karte.IndexZähler;

                    Sektoren.Kopf.Aktualisieren(Karte, kopf);

                    // Cleared after each file so that Dateiname only names the file currently
                    // being written.
                    Dateiname = null;
                }
            }
        }

        protected override KarteBehandelnAusnahme GetAusnahme()
        {
            return new KarteBearbeitenAusnahme(Report);
        }

        protected override KarteBehandelnAusnahme GetAusnahme(System.Exception innerException)
        {
            return new KarteBearbeitenAusnahme(Report, innerException);
        }
    }

    public class KarteBearbeitenAusnahme : KarteBehandelnAusnahme
    {
        public KarteBearbeitenAusnahme(ReportDialog report) : this(report, (System.Exception)null)
        {
        }

        public KarteBearbeitenAusnahme(ReportDialog report, System.Exception innerException) : this(report, GetMessage(), innerException)
        {
        }

        public KarteBearbeitenAusnahme(ReportDialog report, string message) : this(report, message, null)
        {
        }

        public KarteBearbeitenAusnahme(ReportDialog report, string message, System.Exception innerException) : base(report, message, innerException)
        {
        }

        private static string GetMessage()
        {
            return Texte.Status.GetString(typeof(KarteBearbeitenAusnahme).Name);
        }
    }
}
