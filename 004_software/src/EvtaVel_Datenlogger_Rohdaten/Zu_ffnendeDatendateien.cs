/*
 * Internal four-way choice, from Keine to Alle, of which data files to open.
 */
namespace EvtaVel.Datenlogger.Rohdaten
{
  //interne Aufzählungen--------------------------------------------------------------------------------
  //ZuÖffnendeDatendateien
  internal enum ZuÖffnendeDatendateien
  {
    Keine,
    Benötigte,
    Benutzte,
    Alle
  }
}
