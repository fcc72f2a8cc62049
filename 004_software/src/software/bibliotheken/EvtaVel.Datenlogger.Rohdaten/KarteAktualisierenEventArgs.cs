/*
 * Immutable event data for a card update: the kind of update and the stream, both fixed at
 * construction, which only code in the same assembly can do.
 */
using System;
using System.IO;


namespace EvtaVel.Datenlogger.Rohdaten
{
  //KarteAktualisierenEventArgs (Stream steht auf Sektor 2 der Datei D001.bin)--------------------------
  public class KarteAktualisierenEventArgs : EventArgs
  {
    private readonly KarteAktualisierenTyp typ;
    private readonly Stream stream;


    //Konstruktoren
    internal KarteAktualisierenEventArgs(KarteAktualisierenTyp typ, Stream stream)
    {
      this.typ = typ;
      this.stream = stream;
    }


    //öffentliche Eigenschaften
    //--------------------------------------
    //Typ
    public KarteAktualisierenTyp Typ
    {
      get { return typ; }
    }


    //Stream
    public Stream Stream
    {
      get { return stream; }
    }
  }
}
