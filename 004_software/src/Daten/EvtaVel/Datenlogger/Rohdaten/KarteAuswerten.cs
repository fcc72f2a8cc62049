/*
 * Evaluates a card's data. Behandlung picks a concrete evaluator by card type: Datenlogger cards
 * get KarteAuswertenDatenlogger, and every other type gets one that reports an error and throws.
 * The evaluator keeps its result in Daten, which is handed to the card when handling finishes and
 * cleared on the card when handling fails. Reset drops it before a new run. The GetAusnahme
 * overrides supply KarteAuswertenAusnahme with the report dialog as the exception type for
 * failures.
 */
using System;
using TeleUtilities.Windows.Forms;
using Texte = EvtaVel.Datenlogger.Rohdaten.Properties.Resources;

namespace EvtaVel.Datenlogger.Rohdaten
{
    internal abstract class KarteAuswerten : KarteBehandelnDatendateien
    {
        private KarteDatenAuswertung daten;

        public KarteAuswerten(_Karte karte) : base(karte)
        {
        }

        protected override string Titel
        {
            get
            {
                return Texte.Status.GetString(typeof(KarteAuswerten).Name);
            }
        }

        protected override string Meldung
        {
            get
            {
                // Appends a second line to the base message, made of the card-type label from the
                // resources and the card's type as text.
                return string.Format("{0}\r\n{1}: {2}", base.Meldung, Texte.Status.GetString(typeof(KarteTyp).Name), EvtaVel.Datenlogger.Rohdaten.Karte.GetKarteTypAlsText(Karte.Typ));
            }
        }

        protected KarteDatenAuswertung Daten
        {
            get
            {
                return this.daten;
            }
            set
            {
                this.daten = value;
            }
        }

        public override void Reset()
        {
            base.Reset();

            // The base reset runs first, then the previous result is dropped so a later run cannot
            // hand over old data.
            Daten = null;
        }

        protected override void BehandlungFertig()
        {
            base.BehandlungFertig();

            // The result reaches the card only after the base has finished. It is null if the
            // concrete evaluator never set Daten.
            Karte.Daten = Daten;
        }

        protected override void BehandlungAusnahme()
        {
            base.BehandlungAusnahme();

            // Clears the card's data so it does not keep an earlier result after a failed run.
            Karte.Daten = null;
        }

        public static KarteAuswerten Behandlung(_Karte karte)
        {
            // Any type other than Datenlogger, including values with no named member, goes to
            // KarteAuswertenUnbekannt. All branches except the first behave the same.
            switch (karte.Typ)
            {
                case KarteTyp.Datenlogger:
                    return new KarteAuswertenDatenlogger(karte);
                case KarteTyp.Applikation:
                    return new KarteAuswertenUnbekannt(karte);
                case KarteTyp.Firmware:
                    return new KarteAuswertenUnbekannt(karte);
                case KarteTyp.ApplikationUndFirmware:
                    return new KarteAuswertenUnbekannt(karte);
                default:
                    return new KarteAuswertenUnbekannt(karte);
            }
        }

        protected override KarteBehandelnAusnahme GetAusnahme()
        {
            return new KarteAuswertenAusnahme(Report);
        }

        protected override KarteBehandelnAusnahme GetAusnahme(System.Exception innerException)
        {
            return new KarteAuswertenAusnahme(Report, innerException);
        }
    }

    public class KarteAuswertenAusnahme : KarteBehandelnAusnahme
    {
        public KarteAuswertenAusnahme(ReportDialog report) : this(report, (System.Exception)null)
        {
        }

        public KarteAuswertenAusnahme(ReportDialog report, System.Exception innerException) : this(report, GetMessage(), innerException)
        {
        }

        public KarteAuswertenAusnahme(ReportDialog report, string message) : this(report, message, null)
        {
        }

        public KarteAuswertenAusnahme(ReportDialog report, string message, System.Exception innerException) : base(report, message, innerException)
        {
        }

        private static string GetMessage()
        {
            return Texte.Status.GetString(typeof(KarteAuswertenAusnahme).Name);
        }
    }

    internal class KarteAuswertenUnbekannt : KarteAuswerten
    {
        public KarteAuswertenUnbekannt(_Karte karte) : base(karte)
        {
        }

        protected override void Behandeln()
        {
            // The message names the card type. It is added to the report as an error before the
            // throw, so it appears in the report whoever catches the exception.
            System.Exception ausnahme = new KarteAuswertenTypAusnahme(Karte.Typ);
            Report.AddFehler(ausnahme.Message);

            throw ausnahme;
        }
    }

    /// <summary>
    /// Base for evaluation results, keeping only the card it belongs to. Its constructor is
    /// internal, so only this assembly can create subclasses.
    /// </summary>
    public abstract class KarteDatenAuswertung
    {
        private readonly _Karte karte;

        internal KarteDatenAuswertung(_Karte karte)
        {
            this.karte = karte;
        }

        internal _Karte Karte
        {
            get
            {
                return this.karte;
            }
        }
    }

    /// <summary>
    /// Carries the card type that had no evaluator, readable through Typ.
    /// </summary>
    internal class KarteAuswertenTypAusnahme : System.ApplicationException
    {
        private KarteTyp typ;

        public KarteAuswertenTypAusnahme(KarteTyp typ) : this(typ, (System.Exception)null)
        {
        }

        public KarteAuswertenTypAusnahme(KarteTyp typ, System.Exception innerException) : this(typ, GetMessage(typ), innerException)
        {
        }

        protected KarteAuswertenTypAusnahme(KarteTyp typ, string message) : this(typ, message, null)
        {
        }

        protected KarteAuswertenTypAusnahme(KarteTyp typ, string message, System.Exception innerException) : base(message, innerException)
        {
            this.typ = typ;
        }

        public KarteTyp Typ
        {
            get
            {
                return this.typ;
            }
        }

        private static string GetMessage(KarteTyp typ)
        {
            // The resource text receives the card type as text in argument 0.
            return string.Format(Texte.Status.GetString(typeof(KarteAuswertenTypAusnahme).Name), Karte.GetKarteTypAlsText(typ));
        }
    }
}
