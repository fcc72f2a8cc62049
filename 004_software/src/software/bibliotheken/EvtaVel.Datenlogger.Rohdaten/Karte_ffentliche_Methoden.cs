/*
 * Runs the card operations on the internal _Karte behind this wrapper. Evaluation, editing and
 * updating each come in three overloads that differ only in how the handling is started: with no
 * UI, with an owner window, or with a supplied progress dialog. Every overload builds a
 * KarteBehandeln and returns the Boolean result of Start unchanged. Auswerten and Aktualisieren
 * get it from a static Behandlung factory, while Bearbeiten uses a constructor. GetKarteTypAlsText
 * maps a card type to its display text.
 */
using System;
using System.Windows.Forms;
using TeleUtilities;
using TeleUtilities.Windows.Forms;


namespace EvtaVel.Datenlogger.Rohdaten
{
  //Karte-------------------------------------------------------------------------------------------
  public partial class Karte
  {
    //öffentliche Methoden
    //--------------------------------------
    //Auswerten
    public Boolean Auswerten()
    {
      // Passes the internal card rather than this wrapper, so the handling works directly on the
      // shared state.
      KarteBehandeln behandlung = KarteAuswerten.Behandlung(karte);

      return behandlung.Start();
    }


    public Boolean Auswerten(IWin32Window owner)
    {
      KarteBehandeln behandlung = KarteAuswerten.Behandlung(karte);

      return behandlung.Start(owner);
    }


    public Boolean Auswerten(FortschrittDialog fortschritt)
    {
      KarteBehandeln behandlung = KarteAuswerten.Behandlung(karte);

      return behandlung.Start(fortschritt);
    }


    //Bearbeiten
    public Boolean Bearbeiten()
    {
      KarteBehandeln behandlung = new KarteBearbeiten(karte);

      return behandlung.Start();
    }


    public Boolean Bearbeiten(IWin32Window owner)
    {
      KarteBehandeln behandlung = new KarteBearbeiten(karte);

      return behandlung.Start(owner);
    }


    public Boolean Bearbeiten(FortschrittDialog fortschritt)
    {
      KarteBehandeln behandlung = new KarteBearbeiten(karte);

      return behandlung.Start(fortschritt);
    }


    //Aktualisieren
    public Boolean Aktualisieren(KarteAktualisierenEventHandler handler)
    {
      // The caller's handler goes to the factory together with the card.
      KarteBehandeln behandlung = KarteAktualisieren.Behandlung(karte, handler);

      return behandlung.Start();
    }


    public Boolean Aktualisieren(IWin32Window owner, KarteAktualisierenEventHandler handler)
    {
      KarteBehandeln behandlung = KarteAktualisieren.Behandlung(karte, handler);

      return behandlung.Start(owner);
    }


    public Boolean Aktualisieren(FortschrittDialog fortschritt, KarteAktualisierenEventHandler handler)
    {
      KarteBehandeln behandlung = KarteAktualisieren.Behandlung(karte, handler);

      return behandlung.Start(fortschritt);
    }


    //GetKarteTypAlsText
    public static String GetKarteTypAlsText(KarteTyp typ)
    {
      // Undefined values fall back to the Unbekannt key. For example, Firmware gives
      // "KarteTyp.Firmware", while (KarteTyp)0x55 gives "KarteTyp.Unbekannt".
      String name = Enum.IsDefined(typeof(KarteTyp), typ) ? String.Format("KarteTyp.{0}", typ.ToString()) : "KarteTyp.Unbekannt";

      return Texte.Status.GetString(name);
    }
  }
}
