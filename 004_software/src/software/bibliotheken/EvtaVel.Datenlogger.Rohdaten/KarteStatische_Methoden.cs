/*
 * Reads a card from a folder and wraps the result. Each Auslesen overload builds a KarteAuslesen
 * for the folder and starts it either without UI, with an owner window or with a supplied progress
 * dialog. On success it hands the resulting _Karte to a new Karte. A failed start yields null, so
 * callers must check the result before using it.
 */
using System;
using System.Windows.Forms;
using TeleUtilities.Windows.Forms;


namespace EvtaVel.Datenlogger.Rohdaten
{
  //Karte-------------------------------------------------------------------------------------------
  public partial class Karte
  {
    //öffentliche statische Methoden
    //--------------------------------------
    //Auslesen
    public static Karte Auslesen(String ordner)
    {
      KarteBehandeln behandlung = new KarteAuslesen(ordner);

      if(!behandlung.Start())
      {
        return null;
      }

      // The Karte constructor also links itself back onto behandlung.Karte.
      return new Karte(behandlung.Karte);
    }


    public static Karte Auslesen(IWin32Window owner, String ordner)
    {
      KarteBehandeln behandlung = new KarteAuslesen(ordner);

      if(!behandlung.Start(owner))
      {
        return null;
      }

      return new Karte(behandlung.Karte);
    }


    public static Karte Auslesen(FortschrittDialog fortschritt, String ordner)
    {
      KarteBehandeln behandlung = new KarteAuslesen(ordner);

      if(!behandlung.Start(fortschritt))
      {
        return null;
      }

      return new Karte(behandlung.Karte);
    }
  }
}
