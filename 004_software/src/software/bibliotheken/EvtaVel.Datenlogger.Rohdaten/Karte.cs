/*
 * Exposes a public view of a card whose state lives in an internal _Karte. Almost every property
 * simply forwards to it, and only Typ, Befehlssatz and PinCode can be written. The internal
 * constructor links the pair both ways, so code holding the _Karte can reach its wrapper through
 * _Karte.Karte. Two setters check input before forwarding: Typ must be a declared KarteTyp, and
 * PinCode must fit in four decimal digits. The static definierteBefehle table lists known commands
 * per command set, indexed by set number; set 0 has no entry and set 1 holds command 0x51.
 */
using System;
using System.Windows.Forms;
using TeleUtilities.Windows.Forms;


namespace EvtaVel.Datenlogger.Rohdaten
{
  //Karte-------------------------------------------------------------------------------------------
  public partial class Karte
  {
    //Liste der definierten Befehle, sortiert nach Befehlssatz
    public static readonly KarteBefehl[][] definierteBefehle = new KarteBefehl[][]
      {
        null,
        new KarteBefehl[]
          {
            new KarteBefehl(1, 0x51)
          }
      };


    /// <summary>
    /// Holds the shared internal state. Every property below reads or writes through it, so the
    /// wrapper keeps no card data of its own.
    /// </summary>
    private readonly _Karte karte;


    //Konstruktoren
    //--------------------------------------
    static Karte()
    {
    }


    internal Karte(_Karte karte)
    {
      this.karte = karte;
      // Registers this wrapper on the internal object. A second wrapper built on the same _Karte
      // would replace this back-reference.
      karte.Karte = this;
    }


    //interne Eigenschaften
    //--------------------------------------
    //Karte
    internal _Karte _Karte
    {
      get { return karte; }
    }


    //öffentliche Eigenschaften
    //--------------------------------------
    //Ordner
    public String Ordner
    {
      get { return _Karte.Ordner; }
    }


    //Report
    public ReportDialog Report
    {
      get { return _Karte.Report; }
    }


    //Defekt
    public Boolean Defekt
    {
      get { return _Karte.Defekt; }
    }


    //AndererKopfsektorDefekt
    public Boolean AndererKopfsektorDefekt
    {
      get { return _Karte.AndererKopfsektorDefekt; }
    }


    //AnzahlDatenDateien
    public UInt16 AnzahlDatenDateien
    {
      get { return _Karte.AnzahlDatenDateien; }
    }


    //GrößeDatenDatei
    public UInt16 GrößeDatenDatei
    {
      get { return _Karte.GrößeDatenDatei; }
    }


    //AnzahlFreieSektoren
    public UInt16 AnzahlFreieSektoren
    {
      get { return _Karte.AnzahlFreieSektoren; }
    }


    //Hauptindex
    public UInt16 Hauptindex
    {
      get { return _Karte.Hauptindex; }
    }


    //Zykluszähler
    public UInt32 Zykluszähler
    {
      get { return _Karte.Zykluszähler; }
    }


    //CPUSeriennummer
    public UInt32 CPUSeriennummer
    {
      get { return _Karte.CPUSeriennummer; }
    }


    //Applikationskennung
    public UInt32 Applikationskennung
    {
      get { return _Karte.Applikationskennung; }
    }


    //Datum
    public Datum Datum
    {
      get { return _Karte.Datum; }
    }


    //Formatierungsdatum
    public Datum Formatierungsdatum
    {
      get { return _Karte.Formatierungsdatum; }
    }


    //Kartentyp
    public KarteTyp Typ
    {
      get { return _Karte.Typ; }
      // Rejects values with no declared member, such as (KarteTyp)0x55, so only the five listed
      // card types reach _Karte.
      set { if(!Enum.IsDefined(typeof(KarteTyp), value)) throw new ArgumentOutOfRangeException("Typ"); _Karte.Typ = value; }
    }


    //Befehlssatz
    public Byte Befehlssatz
    {
      get { return _Karte.Befehlssatz; }
      set { _Karte.Befehlssatz = value; }
    }


    //Befehle
    public KarteBefehl[] Befehle
    {
      // Returns the array held by _Karte itself, so changes the caller makes to its elements show
      // up in the card.
      get { return _Karte.Befehle; }
    }


    //PinCode
    public UInt16 PinCode
    {
      get { return _Karte.PinCode; }
      // Values above 9999 throw here, whereas the _Karte setter would quietly store 0 for them.
      set { if(value < 0 || value > 9999) throw new ArgumentOutOfRangeException("PinCode"); _Karte.PinCode = value; }
    }


    //Daten
    public KarteDatenAuswertung Daten
    {
    get { return _Karte.Daten; }
    }
  }
}
