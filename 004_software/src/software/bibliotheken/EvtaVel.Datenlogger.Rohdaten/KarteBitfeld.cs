using System;


namespace EvtaVel.Datenlogger.Rohdaten
{
  //interne Aufzählungen--------------------------------------------------------------------------------
  //KarteBitfeld (Bitfeld des Kartenkopfs, wird unverändert übernommen)
  [Flags]
  internal enum KarteBitfeld : ushort
  {
  }
}
