/*
 * Bit flags (ushort) copied from the card header into _Karte.Format. The seven bits, 1 through 64,
 * may be set in any combination.
 */
using System;


namespace EvtaVel.Datenlogger.Rohdaten
{
  //interne Aufzählungen--------------------------------------------------------------------------------
  //KarteFormat
  [Flags]
  internal enum KarteFormat : ushort
  {
    PartitionError = 1,
    SecError = 2,
    Fat12Error = 4,
    DirectoryError = 8,
    KorrDat = 16,
    FormBeg = 32,
    CVoll = 64
  }
}
