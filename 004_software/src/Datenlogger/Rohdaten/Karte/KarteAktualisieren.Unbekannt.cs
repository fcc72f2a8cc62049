/*
 * Card update step that always fails: Behandeln writes a type error naming the card's type into
 * the report and then throws it. Both exception classes take their message from the Status table
 * with their own class name as key. The type exception formats the card type as text into it,
 * while KarteAktualisierenAusnahme hands the report and an optional inner exception on to
 * KarteBehandelnAusnahme.
 */
using TeleUtilities.Windows.Forms;

namespace EvtaVel.Datenlogger.Rohdaten
{
    internal class KarteAktualisierenUnbekannt : KarteAktualisieren
    {
        public KarteAktualisierenUnbekannt(_Karte karte, KarteAktualisierenEventHandler handler)
            : base(karte, handler)
        {
        }

        protected override void Behandeln()
        {
            System.Exception ausnahme = new KarteAktualisierenTypAusnahme(Karte.Typ);
            Report.AddFehler(ausnahme.Message);

            throw ausnahme;
        }
    }

    internal class KarteAktualisierenTypAusnahme : System.ApplicationException
    {
        public KarteAktualisierenTypAusnahme(KarteTyp typ)
            : base(string.Format(Texte.Status.GetString(typeof(KarteAktualisierenTypAusnahme).Name), Karte.GetKarteTypAlsText(typ)))
        {
        }
    }

    public class KarteAktualisierenAusnahme : KarteBehandelnAusnahme
    {
        public KarteAktualisierenAusnahme(ReportDialog report)
            : this(report, null)
        {
        }

        public KarteAktualisierenAusnahme(ReportDialog report, System.Exception innerException)
            : base(report, Texte.Status.GetString(typeof(KarteAktualisierenAusnahme).Name), innerException)
        {
        }
    }
}
