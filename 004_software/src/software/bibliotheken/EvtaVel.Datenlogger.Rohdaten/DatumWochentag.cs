/*
 * Numbers weekdays as bytes from Monday = 1 to Sunday = 7; _Datum.Wochentag maps DayOfWeek onto
 * these values.
 */
namespace EvtaVel.Datenlogger.Rohdaten
{
  //interne Aufzählungen--------------------------------------------------------------------------------
  //DatumWochentag
  internal enum DatumWochentag : byte
  {
    Monntag = 1,
    Dienstag = 2,
    Mittwoch = 3,
    Donnerstag = 4,
    Freitag = 5,
    Samstag = 6,
    Sonntag = 7
  }
}
