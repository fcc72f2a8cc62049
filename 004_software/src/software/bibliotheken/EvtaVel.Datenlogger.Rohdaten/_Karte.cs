/*
 * Holds the internal state of one card: header values, command list, PIN and password data, and
 * the evaluation result, all exposed as plain properties for the handling classes. The constructor
 * starts every value at zero, null or an empty array. SetDaten later overwrites them in one pass
 * from a header (Kopf) and also clears any earlier evaluation result. A few setters apply rules on
 * the way in: the two dates lose their sub-second part, and the PIN is limited to four digits. The
 * PIN arrives from the header in scrambled form and is unscrambled with a factor taken from the
 * index counter. The public Karte wraps this object and is reachable through the Karte property.
 */
using System;
using TeleUtilities.Windows.Forms;
using EvtaVel.Datenlogger.Rohdaten.Sektoren;


namespace EvtaVel.Datenlogger.Rohdaten
{
  //_Karte------------------------------------------------------------------------------------------
  internal class _Karte
  {
    /// <summary>
    /// Fixed at construction and forwarded by Karte.Ordner.
    /// </summary>
    private readonly String ordner;

    private ReportDialog report;

    /// <summary>
    /// Back-reference to the public wrapper, set by the Karte constructor; it is null until the
    /// object is wrapped.
    /// </summary>
    private Karte karte;

    private Boolean defekt;
    private Boolean andererKopfsektorDefekt;
    private UInt16 anzahlDatenDateien;
    private UInt16 größeDatenDatei;
    private UInt16 anzahlFreieSektoren;
    private UInt16 hauptindex;
    private Byte indexZähler;
    private UInt32 zykluszähler;
    private UInt32 cpuSeriennummer;
    private UInt32 applikationskennung;
    private _Datum datum;
    private _Datum formatierungsdatum;
    private KarteFormat format;
    private KarteBitfeld bitfeld;
    private KarteTyp typ;
    private Byte befehlssatz;
    private KarteBefehl[] befehle;
    private UInt16 pinCode;
    private Byte zahlenAuslassen;
    private Byte anzahlWorte;
    private Byte[] passwort;
    private UInt32 polynomStart;
    private UInt32 polynomOffset;

    private KarteDatenAuswertung daten;


    //Konstruktoren
    public _Karte(String ordner)
    {
      this.ordner = ordner;

      // Values are set through the properties, so the same rules apply here as later: null dates
      // skip the sub-second clearing, and PIN 0 passes the range check.
      report = null;

      Defekt = false;
      AndererKopfsektorDefekt = false;

      AnzahlDatenDateien = 0;
      GrößeDatenDatei = 0;
      AnzahlFreieSektoren = 0;

      Hauptindex = 0;
      IndexZähler = 0;
      Zykluszähler = 0;

      Applikationskennung = 0;
      CPUSeriennummer = 0;

      Datum = null;
      Formatierungsdatum = null;

      Format = 0;
      Bitfeld = 0;

      Typ = 0;
      Befehlssatz = 0;
      // Uses empty arrays rather than null, so code reading Befehle or Passwort gets a zero-length
      // array until SetDaten fills them.
      Befehle = new KarteBefehl[0];

      PinCode = 0;
      ZahlenAuslassen = 0;

      AnzahlWorte = 0;
      Passwort = new Byte[0];

      PolynomStart = 0;
      PolynomOffset = 0;

      Daten = null;
    }


    //interne Eigenschaften
    //--------------------------------------
    //Ordner
    public String Ordner
    {
      get { return ordner; }
    }


    //Report
    public ReportDialog Report
    {
      get { return report; }
      set { report = value; }
    }


    //Karte
    public Karte Karte
    {
      get { return karte; }
      set { karte = value; }
    }


    //Defekt
    public Boolean Defekt
    {
      get { return defekt; }
      set { defekt = value; }
    }


    //AndererKopfsektorDefekt
    public Boolean AndererKopfsektorDefekt
    {
      get { return andererKopfsektorDefekt; }
      set { andererKopfsektorDefekt = value; }
    }


    //AnzahlDatenDateien
    public UInt16 AnzahlDatenDateien
    {
      get { return anzahlDatenDateien; }
      set { anzahlDatenDateien = value; }
    }


    //GrößeDatenDatei
    public UInt16 GrößeDatenDatei
    {
      get { return größeDatenDatei; }
      set { größeDatenDatei = value; }
    }


    //AnzahlFreieSektoren
    public UInt16 AnzahlFreieSektoren
    {
      get { return anzahlFreieSektoren; }
      set { anzahlFreieSektoren = value; }
    }


    //Hauptindex
    public UInt16 Hauptindex
    {
      get { return hauptindex; }
      set { hauptindex = value; }
    }


    //IndexZähler
    public Byte IndexZähler
    {
      get { return indexZähler; }
      set { indexZähler = value; }
    }


    //Zykluszähler
    public UInt32 Zykluszähler
    {
      get { return zykluszähler; }
      set { zykluszähler = value; }
    }


    //CPUSeriennummer
    public UInt32 CPUSeriennummer
    {
      get { return cpuSeriennummer; }
      set { cpuSeriennummer = value; }
    }


    //Applikationskennung
    public UInt32 Applikationskennung
    {
      get { return applikationskennung; }
      set { applikationskennung = value; }
    }


    //Datum
    public _Datum Datum
    {
      get { return datum; }
      // Clears the tenths on the passed instance itself, so the caller's _Datum changes too. A
      // value outside the Datum range makes this setter throw.
      set { if(value != null) value.ClearZehntelSekunden(); datum = value; }
    }


    //Formatierungsdatum
    public _Datum Formatierungsdatum
    {
      get { return formatierungsdatum; }
      set { if(value != null) value.ClearZehntelSekunden(); formatierungsdatum = value; }
    }


    //Format
    public KarteFormat Format
    {
      get { return format; }
      set { format = value; }
    }


    //Bitfeld
    public KarteBitfeld Bitfeld
    {
      get { return bitfeld; }
      set { bitfeld = value; }
    }


    //Typ
    public KarteTyp Typ
    {
      get { return typ; }
      set { typ = value; }
    }


    //Befehlssatz
    public Byte Befehlssatz
    {
      get { return befehlssatz; }
      set { befehlssatz = value; }
    }


    //Befehle
    public KarteBefehl[] Befehle
    {
      get { return befehle; }
      set { befehle = value; }
    }


    //PinCode
    public UInt16 PinCode
    {
      get { return pinCode; }
      // Out-of-range values are stored as 0 instead of throwing, unlike Karte.PinCode, so 12345
      // becomes 0.
      set { pinCode = value < 0 || value > 9999 ? (UInt16)0 : value; }
    }


    //ZahlenAuslassen
    public Byte ZahlenAuslassen
    {
      get { return zahlenAuslassen; }
      set { zahlenAuslassen = value; }
    }


    //AnzahlWorte
    public Byte AnzahlWorte
    {
      get { return anzahlWorte; }
      set { anzahlWorte = value; }
    }


    //Passwort
    public Byte[] Passwort
    {
      get { return passwort; }
      set { passwort = value; }
    }


    //PolynomStart
    public UInt32 PolynomStart
    {
      get { return polynomStart; }
      set { polynomStart = value; }
    }


    //PolynomOffset
    public UInt32 PolynomOffset
    {
      get { return polynomOffset; }
      set { polynomOffset = value; }
    }


    //Daten
    public KarteDatenAuswertung Daten
    {
      get { return daten; }
      set { daten = value; }
    }


    //interne Methoden
    //--------------------------------------
    //SetDaten
    public void SetDaten(Kopf kopf)
    {
      // Overwrites every card field from the header, so calling it again with another Kopf
      // refreshes the whole card.
      Defekt = kopf.KarteDefekt;
      AndererKopfsektorDefekt = kopf.AndererKopfsektorDefekt;

      AnzahlDatenDateien = kopf.AnzahlDatenDateien;
      GrößeDatenDatei = kopf.GrößeDatenDatei;
      AnzahlFreieSektoren = kopf.AnzahlFreieSektoren;

      Hauptindex = kopf.Hauptindex;
      IndexZähler = kopf.IndexZähler;
      Zykluszähler = kopf.Zykluszähler;

      CPUSeriennummer = kopf.CPUSeriennummer;
      Applikationskennung = kopf.Applikationskennung;

      // Goes through the Datum setter, which clears the tenths of the converted value.
      Datum = (_Datum)kopf.Datum;
      Formatierungsdatum = (_Datum)kopf.Formatierungsdatum;

      Format = kopf.KarteFormat;
      Bitfeld = kopf.KarteBitfeld;

      Typ = kopf.KarteTyp;
      Befehlssatz = kopf.KarteBefehlssatz;
      // Raw command numbers equal to 0 become null entries in the list.
      Befehle = KarteBefehl.GetBefehlListe(kopf.KarteBefehlssatz, kopf.CPUBefehle);

      // The factor is bits 1 and 2 of IndexZähler plus one, so it ranges from 1 to 4 and is never
      // 0. For example, IndexZähler 0x05 gives (0x04 >> 1) + 1 = 3.
      PinCode = PinCodeEntschlüsseln(kopf.PinCode, (Byte)(((kopf.IndexZähler & 0x06) >> 1) + 1));
      ZahlenAuslassen = kopf.ZahlenAuslassen;

      AnzahlWorte = kopf.AnzahlWorte;

      // Fills a new array with the header's bytes, so later changes to kopf.Passwort leave the
      // card's copy untouched.
      Passwort = new Byte[kopf.Passwort.Length];
      kopf.Passwort.CopyTo(passwort, 0);

      PolynomStart = kopf.PolynomStart;
      PolynomOffset = kopf.PolynomOffset;

      // Drops any earlier evaluation result, since it belonged to the previous header data.
      Daten = null;
    }


    public static UInt16 PinCodeVerschlüsseln(UInt16 pincode, Byte code)
    {
      // Multiplies, then XORs with 0xA55A, keeping the low 16 bits. For example, PIN 1234 with
      // factor 3 gives 3702 = 0x0E76, and XOR 0xA55A gives 0xAB2C. With a PIN of at most 9999 and
      // a factor of at most 4, the product stays below 65536, so nothing is cut off.
      UInt16 result = (UInt16)((pincode * code) ^ 0xA55A);

      return result;
    }


    public static UInt16 PinCodeEntschlüsseln(UInt16 value, Byte code)
    {
      // Undoes the XOR, then divides by the factor: 0xAB2C with factor 3 gives 0x0E76 = 3702, and
      // 3702/3 = 1234. Integer division drops any remainder, and a factor of 0 throws
      // DivideByZeroException.
      UInt16 result = (UInt16)((value ^ 0xA55A) / code);

      // Results beyond four digits decode to 0. For example, 0xFFFF with factor 1 gives 0x5AA5 =
      // 23205, which is returned as 0.
      if(result < 0 || result > 9999)
      {
        return 0;
      }

      return result;
    }
  }
}
