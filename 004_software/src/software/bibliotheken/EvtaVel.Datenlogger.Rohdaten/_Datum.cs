/*
 * Holds a card timestamp as a DateTime and converts it to and from the card's packed 32-bit form,
 * Datum and DateTime. The packed layout keeps months since January 2000 in bits 22 to 31, the day
 * in bits 17 to 21, the hour in 12 to 16, the minute in 6 to 11 and the second in 0 to 5;
 * milliseconds are not stored. Building from a DateTime keeps only whole tenths of a second.
 * Instances are mutable: AddZehntelsekunden and ClearZehntelSekunden change the held value in
 * place and keep it within Datum.MinValue and Datum.MaxValue.
 */
using System;
using EvtaVel.Datenlogger.Rohdaten;


namespace EvtaVel.Datenlogger.Rohdaten
{
  //_Datum------------------------------------------------------------------------------------------
  internal class _Datum
  {
    //private-Felder
    private DateTime datetime;


    //Konstruktoren
    //--------------------------------------
    private _Datum(DateTime value)
    {
      // Truncates to tenths by integer division, so 456 ms becomes 400 ms.
      datetime = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second, (value.Millisecond / 100) * 100);
    }


    private _Datum(UInt32 value)
    {
      // Example: 0x038AA51E has month field 14, which gives year 14/12+2000 = 2001 and month
      // 14%12+1 = 3, followed by day 5 and time 10:20:30. The 10-bit month field tops out at 1023,
      // which is April 2085, the same month as Datum.MaxValue. Field combinations that DateTime
      // rejects, such as day 0 or seconds 60 to 63, throw here.
      datetime = new DateTime
        (
          (Int32)((value & 0xFFC00000) >> 22) / 12 + 2000,
          (Int32)((value & 0xFFC00000) >> 22) % 12 + 1,
          (Int32)((value & 0x003E0000) >> 17),
          (Int32)((value & 0x0001F000) >> 12),
          (Int32)((value & 0x00000FC0) >>  6),
          (Int32)((value & 0x0000003F) >>  0)
        );
    }


    //interne Eigenschaften
    //--------------------------------------
    //Wochentag
    public DatumWochentag Wochentag
    {
      get
      {
        // DayOfWeek counts Sunday as 0, so each day is mapped explicitly onto the Monday = 1 to
        // Sunday = 7 numbering.
        switch(datetime.DayOfWeek)
        {
          case DayOfWeek.Monday: return DatumWochentag.Monntag;
          case DayOfWeek.Tuesday: return DatumWochentag.Dienstag;
          case DayOfWeek.Wednesday: return DatumWochentag.Mittwoch;
          case DayOfWeek.Thursday: return DatumWochentag.Donnerstag;
          case DayOfWeek.Friday: return DatumWochentag.Freitag;
          case DayOfWeek.Saturday: return DatumWochentag.Samstag;
          case DayOfWeek.Sunday: return DatumWochentag.Sonntag;
          default: return 0;
        }
      }
    }


    //öffentliche statische Methoden
    //--------------------------------------
    //Operatoren
    //C# Operatoren implizit nach und von den datentypen
    public static implicit operator Datum(_Datum value)
    {
      // Null passes through as null. Otherwise the DateTime goes through Datum's conversion, which
      // throws outside Datum's range.
      if(value != null)
      {
        return value.datetime;
      }

      return null;
    }

    public static implicit operator _Datum(Datum value)
    {
      // Hands back the _Datum held by the Datum itself, so changes made through it reach that
      // Datum. The argument must not be null.
      return value._Datum;
    }

    public static implicit operator _Datum(DateTime value)
    {
      return new _Datum(value);
    }

    public static implicit operator DateTime(_Datum value)
    {
      return value.datetime;
    }

    public static implicit operator UInt32(_Datum value)
    {
      // Inverse of the UInt32 constructor: 2001-03-05 10:20:30 packs to (1*12+2)<<22 + 5<<17 +
      // 10<<12 + 20<<6 + 30 = 0x038AA51E. Milliseconds are dropped.
      return (UInt32)
        (
          ((value.datetime.Year - 2000) * 12 << 22) +
          ((value.datetime.Month - 1) << 22) +
          ((value.datetime.Day) << 17) +
          ((value.datetime.Hour) << 12) +
          ((value.datetime.Minute) << 6) +
          ((value.datetime.Second << 0))
        );
    }

    public static implicit operator _Datum(UInt32 value)
    {
      // Field combinations that are not a valid date yield null instead of an exception.
      try
      {
        return new _Datum(value);
      }
      catch
      {
        return null;
      }
    }


    //öffentliche Methoden
    //--------------------------------------
    //AddZehntelsekunden
    public void AddZehntelsekunden(double value)
    {
      // The argument is in tenths of a second, so 12.5 adds 1250 ms. If the result falls outside
      // the Datum range, the method throws and the old value stays.
      DateTime temp = datetime.AddMilliseconds(value * 100);

      if(temp < Datum.MinValue || temp > Datum.MaxValue)
      {
        throw new ArgumentOutOfRangeException();
      }

      datetime = temp;
    }


    //ClearZehntelsekunden
    public void ClearZehntelSekunden()
    {
      // Drops the millisecond part to reach a whole second. It throws only when the held value
      // already lies outside the Datum range, for example a DateTime before 2000 converted without
      // a check.
      DateTime temp = datetime.AddMilliseconds(-datetime.Millisecond);

      if(temp < Datum.MinValue || temp > Datum.MaxValue)
      {
        throw new ArgumentOutOfRangeException();
      }

      datetime = temp;
    }


    //Equals
    public static Boolean Equals(_Datum datum1, _Datum datum2)
    {
      // Two nulls count as equal, and one null against a value counts as unequal. Otherwise the
      // DateTime values are compared, tenths included.
      Boolean result = false;

      if(datum1 != null && datum2 != null)
      {
        result = datum1.datetime == datum2.datetime;
      }
      else if(datum1 == null && datum2 == null)
      {
        result = true;
      }

      return result;
    }
  }
}
