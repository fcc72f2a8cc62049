/*
 * Public choice between updating the application (0) or the firmware (1).
 */
namespace EvtaVel.Datenlogger.Rohdaten
{
  //öffentliche Aufzählungen----------------------------------------------------------------------------
  //KarteAktualisierenTyp
  public enum KarteAktualisierenTyp
  {
    Applikation = 0,
    Firmware = 1
  }
}
