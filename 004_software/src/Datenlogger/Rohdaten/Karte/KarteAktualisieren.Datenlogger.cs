/*
 * The update variant chosen for Datenlogger cards; it adds nothing to KarteAktualisieren and only
 * passes the card and handler on.
 */
namespace EvtaVel.Datenlogger.Rohdaten
{
    using EvtaVel.Datenlogger.Rohdaten.Sektoren;

    internal class KarteAktualisierenDatenlogger : KarteAktualisieren
    {
        #region Felder
        #endregion

        #region Konstruktoren

        public KarteAktualisierenDatenlogger(_Karte karte, KarteAktualisierenEventHandler handler)
            : base(karte, handler)
        {
        }
        #endregion

        #region Eigenschaften
        #endregion

        #region Methoden
        #endregion
    }
}
