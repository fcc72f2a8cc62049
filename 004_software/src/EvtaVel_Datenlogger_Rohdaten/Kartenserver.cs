using System;


namespace EvtaVel.Datenlogger.Rohdaten
{
  //öffentliche Ereignisbehandlungsroutinen-------------------------------------------------------------
  //KarteAuswertenDatenloggerEventHandler
  public delegate void KarteAuswertenDatenloggerEventHandler(Object sender, KarteAuswertenDatenloggerEventArgs e);


  //KarteAuswertenDatenloggerEventArgs
  public class KarteAuswertenDatenloggerEventArgs : EventArgs
  {
  }
}
