/*
 * Flag bits (ushort) for a data file: TexteGeschrieben is bit 0, and Reset, being zero, means that
 * no flag is set.
 */
using System;


namespace EvtaVel.Datenlogger.Rohdaten.Dateien
{
  //interne Aufzählungen--------------------------------------------------------------------------------
  //DatenBitfeld
  [Flags]
  internal enum DatenBitfeld : ushort
  {
    TexteGeschrieben = 0x0001,
    Reset = 0x0000
  }
}
