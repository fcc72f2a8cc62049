using System;

namespace ProgrammSpace
{
  /// <summary>
  /// Übergabeparameter für den WertInfoEvent
  /// mit diesem Event werden alle Operandenwerte übergeben die beim Monitor angezeigt werden müssen
  /// </summary>
  public class WertInfo: EventArgs
  {
    /// <summary>
    /// Holds the value exactly as handed to the constructor.
    /// </summary>
    public GFloat Wert;
    public WertInfo(GFloat n)
    {
      Wert = n;
    }
  }
}
