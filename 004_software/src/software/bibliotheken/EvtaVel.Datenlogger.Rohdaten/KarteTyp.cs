/*
 * Byte codes for the card kind. Karte.Typ and GetKarteTypAlsText accept only these five declared
 * values.
 */
namespace EvtaVel.Datenlogger.Rohdaten
{
  //öffentliche Aufzählungen----------------------------------------------------------------------------
  //KarteTyp
  public enum KarteTyp : byte
  {
    Unbekannt = 0x00,
    Datenlogger = 0x11,
    Applikation = 0x22,
    Firmware = 0x33,
    ApplikationUndFirmware = 0x44
  }
}
