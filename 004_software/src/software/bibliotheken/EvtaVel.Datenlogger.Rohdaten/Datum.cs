using System;


namespace EvtaVel.Datenlogger.Rohdaten
{
  //Datum-------------------------------------------------------------------------------------------
  public class Datum
  {
    //öffentliche öffentliche statische (und konstante) Felder
    //--------------------------------------
    public static readonly DateTime MinValue = new DateTime(2000, 1, 1, 0, 0, 0, 0);
    /// <summary>
    /// This upper bound matches the 10-bit month field in _Datum's packed UInt32: 1023 / 12 = 85
    /// and 1023 % 12 + 1 = 4, which gives April 2085.
    /// </summary>
    public static readonly DateTime MaxValue = new DateTime(2085, 4, 30, 23, 59, 59, 999);


    //private Felder
    private _Datum datum;


    //Konstruktoren
    //--------------------------------------
    private Datum(DateTime value)
    {
      // This passes through _Datum's DateTime conversion, which rounds milliseconds down to
      // tenths, e.g. 987 ms becomes 900 ms.
      datum = value;
    }


    //interne Eigenschaften
    //--------------------------------------
    //Datum
    internal _Datum _Datum
    {
      get { return datum; }
    }


    //öffentliche statische Methoden
    //--------------------------------------
    //Operatoren
    //C# Operatoren implizit nach und von den datentypen
    public static implicit operator Datum(DateTime value)
    {
      // A value outside the range throws instead of returning null, and the catch below does not
      // cover it.
      if(value < MinValue || value > MaxValue)
      {
        throw new ArgumentOutOfRangeException();
      }

      try
      {
        return new Datum(value);
      }
      catch
      {
        return null;
      }
    }


    public static implicit operator DateTime(Datum value)
    {
      // The value must not be null, because the property access needs an instance.
      return value._Datum;
    }
  }
}
