using System;


namespace EvtaVel.Datenlogger.Rohdaten
{
  //öffentliche Ereignisbehandlungsroutinen-------------------------------------------------------------
  //KarteAktualisierenEventHandler
  public delegate void KarteAktualisierenEventHandler(Object sender, KarteAktualisierenEventArgs e);
}
