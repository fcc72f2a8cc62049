/*
 * Describes one card command by its command-set byte and 16-bit number, and turns it into display
 * text from the Texte.Status resources. The known text is looked up under a key built from both
 * values in hex. When that lookup yields null, the command counts as unknown and a generic format
 * text is filled in instead. The two static helpers convert between command arrays and raw number
 * arrays, using 0 to mark an empty slot.
 */
using System;


namespace EvtaVel.Datenlogger.Rohdaten
{
  //KarteBefehl-------------------------------------------------------------------------------------
  public class KarteBefehl
  {
    private Byte satz;
    private UInt16 nummer;


    //Konstruktoren
    internal KarteBefehl(Byte satz, UInt16 nummer)
    {
      this.satz = satz;
      this.nummer = nummer;
    }


    //öffentliche Eigenschaften
    //--------------------------------------
    //Satz
    public Byte Satz
    {
      get { return satz; }
    }


    //Nummer
    public UInt16 Nummer
    {
      get { return nummer; }
    }


    //private Eigenschaften
    //--------------------------------------
    //textbekannt
    private String textbekannt
    {
      // Builds the key from both values in hex: satz 1 with nummer 0x51 gives "KarteBefehl010051".
      // The lookup runs again on each access.
      get { return Texte.Status.GetString(String.Format("KarteBefehl{0}{1}", satz.ToString("X2"), nummer.ToString("X4"))); }
    }


    //textunbekannt
    private String textunbekannt
    {
      // Passes the set and the number in hex as format arguments 0 and 1.
      get { return String.Format(Texte.Status.GetString("KarteBefehlUnbekannt"), satz.ToString("X2"), nummer.ToString("X4")); }
    }


    //öffentliche Eigenschaften
    //--------------------------------------
    //Text
    public String Text
    {
      get { return Bekannt ? textbekannt : textunbekannt; }
    }


    //Bekannt
    public Boolean Bekannt
    {
      // Costs one resource lookup per call, and Text repeats that lookup when the command is
      // known.
      get { return textbekannt != null; }
    }


    //öffentliche virtuelle Methoden
    //--------------------------------------
    //ToString
    public override String ToString()
    {
      return Text;
    }


    //interne statische Methoden
    //--------------------------------------
    //GetBefehlNummern
    internal static UInt16[] GetBefehlNummern(KarteBefehl[] befehle)
    {
      UInt16[] result = new UInt16[befehle.Length];

      for(Int32 i = 0; i < befehle.Length; i++)
      {
        // Null entries become 0, the same marker GetBefehlListe turns back into null, so a round
        // trip keeps empty slots.
        result[i] = befehle[i] != null ? befehle[i].Nummer : (UInt16)0;
      }

      return result;
    }


    //GetBefehlListe
    internal static KarteBefehl[] GetBefehlListe(Byte satz, UInt16[] nummern)
    {
      KarteBefehl[] result = new KarteBefehl[nummern.Length];

      for(Int32 i = 0; i < nummern.Length; i++)
      {
        // Every non-zero number gets the same set byte. For example, {0x51, 0} with satz 1 gives
        // one command followed by one null.
        result[i] = nummern[i] != 0 ? new KarteBefehl(satz, nummern[i]) : null;
      }

      return result;
    }
  }
}
