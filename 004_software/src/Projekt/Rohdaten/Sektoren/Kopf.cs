/*
 * Maps the header sector, sector 0 of a Dateien.Kopf file, onto named fields at fixed byte offsets
 * of the 512-byte buffer inherited from Sektor. Reading uses the public constructor: the base
 * class first checks the checksum in bytes 0 to 2, and then any sector whose identifier byte is
 * not kennung is rejected. Writing goes the other way. Aktualisieren builds a header from a
 * _Karte, which writes each field into a zeroed buffer, and Schreiben then fills in the checksum
 * and stores the sector at position 0. Kopf keeps no state of its own, since every property reads
 * or writes the buffer directly.
 */
using System;

using EvtaVel.Datenlogger.Rohdaten.Dateien;
namespace EvtaVel.Datenlogger.Rohdaten.Sektoren
{
	internal class Kopf : SektorMitPrüfsumme
	{
		#region Private Konstanten
		internal static readonly Byte kennung; // Konstante = 0xaa
		/// <summary>
		/// These are element counts, not byte sizes. The command table holds 16 UInt16 values, 32
		/// bytes at offsets 28 to 59, and the password holds 16 bytes at offsets 62 to 77, which is
		/// why the next offsets in Position are 60 and 78.
		/// </summary>
		private static readonly Int32 anzahlcpubefehle, längepasswort;
		#endregion

		#region Konstruktoren
		static Kopf()
		{
			kennung = 0xaa;
			anzahlcpubefehle = 16;
			längepasswort = 16;
		}
		/// <summary>
		/// Reads sector 0 of the file. The base constructor has already thrown
		/// SektorPrüfsummeAusnahme if the checksum fails, so the identifier check below only runs
		/// on a sector with a valid checksum.
		/// </summary>
		public Kopf( Dateien.Kopf datei )
			: base( datei, 0 )
		{
			if( Kennung != kennung )
			{
				throw new SektorKennungAusnahme( Datei.Ordner, Datei.Name, Nummer, Kennung, kennung );
			}
		}
		/// <summary>
		/// Builds a header in memory for writing. base(kennung) starts from a zeroed buffer with no
		/// file attached and number -1, and each assignment below writes into that buffer. A
		/// missing Datum or Formatierungsdatum is stored as 0, and so is the weekday when Datum is
		/// missing.
		/// </summary>
		protected Kopf( _Karte karte )
			: base( kennung )
		{
			applikationskennung = karte.Applikationskennung;
			hauptindex = karte.Hauptindex;
			datum = karte.Datum != null ? (UInt32)karte.Datum : 0;
			indexzähler = karte.IndexZähler;
			datumwochentag = karte.Datum != null ? (Byte)karte.Datum.Wochentag : (Byte)0;
			kartebefehlssatz = karte.Befehlssatz;
			kartetyp = karte.Typ;
			anzahldatendateien = karte.AnzahlDatenDateien;
			größedatendatei = karte.GrößeDatenDatei;
			karteformat = karte.Format;
			andererkopfsektordefekt = karte.AndererKopfsektorDefekt;
			kartedefekt = karte.Defekt;
			// At most 16 entries of the returned array are stored; slots past a shorter array stay
			// 0 because the buffer started zeroed.
			cpubefehle = KarteBefehl.GetBefehlNummern( karte.Befehle );
			zahlenauslassen = karte.ZahlenAuslassen;
			anzahlworte = karte.AnzahlWorte;
			// The password follows the same rule: up to 16 bytes are stored and the rest stays 0.
			passwort = karte.Passwort;
			// The key comes from bits 1 and 2 of the index counter plus one, so it ranges from 1
			// to 4. For IndexZähler 5: 5 & 0x06 = 4, shifted right gives 2, plus one gives 3. The
			// stored pin therefore depends on the counter written into the same header.
			pincode = _Karte.PinCodeVerschlüsseln( karte.PinCode, (Byte)( ( ( karte.IndexZähler & 0x06 ) >> 1 ) + 1 ) );
			polynomstart = karte.PolynomStart;
			polynomoffset = karte.PolynomOffset;
			anzahlfreiesektoren = karte.AnzahlFreieSektoren;
			zykluszähler = karte.Zykluszähler;
			formatierungsdatum = karte.Formatierungsdatum != null ? (UInt32)karte.Formatierungsdatum : 0;
			kartebitfeld = karte.Bitfeld;
			cpuseriennummer = karte.CPUSeriennummer;
		}
		#endregion
		#region Private Eigenschaften
		/// <summary>
		/// Byte offsets of each field inside the sector; offsets 0 to 3 belong to the checksum and
		/// identifier of SektorMitPrüfsumme. Multi-byte fields are little-endian, as encoded by
		/// Sektor's Get and Set helpers.
		/// </summary>
		private enum Position : int
		{
			Applikationskennung = 4,
			Hauptindex = 8,
			Datum = 12,
			IndexZähler = 16,
			DatumWochentag = 17,
			KarteBefehlssatz = 18,
			KarteTyp = 19,
			AnzahlDatenDateien = 20,
			GrößeDatenDatei = 22,
			KarteFormat = 24,
			AndererKopfsektorDefekt = 26,
			KarteDefekt = 27,
			CPUBefehle = 28,
			ZahlenAuslassen = 60,
			AnzahlWorte = 61,
			Passwort = 62,
			PinCode = 78,
			PolynomStart = 80,
			PolynomOffset = 84,
			AnzahlFreieSektoren = 88,
			Zykluszähler = 90,
			Formatierungsdatum = 94,
			KarteBitfeld = 98,
			CPUSeriennummer = 100
		}
		#endregion

		#region Öffentliche Eigenschaften
		/// <summary>
		/// Picks the newer of two headers by their 8-bit index counters, treating 0 as newer than
		/// 255 so the counter can wrap. For example, 3 against 2 gives the first header, 255
		/// against 0 gives the one holding 0, and equal counters give kopfB. Only the exact pair
		/// 255 and 0 counts as a wrap, so 254 against 0 still picks 254. A null header loses to a
		/// non-null one, and two nulls give null.
		/// </summary>
		public static Kopf SucheAktuelleren( Kopf kopfA, Kopf kopfB )
		{
			if( kopfA != null && kopfB != null )
			{
				if( kopfA.IndexZähler > kopfB.IndexZähler )
				{
					if( kopfA.IndexZähler == 255 && kopfB.IndexZähler == 0 )
						return kopfB;

					return kopfA;
				}
				else
				{
					if( kopfB.IndexZähler == 255 && kopfA.IndexZähler == 0 )
						return kopfA;

					return kopfB;
				}
			}
			else if( kopfA != null )
				return kopfA;
			else if( kopfB != null )
				return kopfB;
			else
				return null;
		}

		/// <summary>
		/// Each private property reads or writes its field directly in the sector buffer at its
		/// Position offset. The public property beside it exposes only a getter, so a header read
		/// from a file cannot be changed through it.
		/// </summary>
		private UInt32 applikationskennung
		{
			get { return GetUInt32( (Int32)Position.Applikationskennung ); }
			set { Set( value, (Int32)Position.Applikationskennung ); }
		}
		public UInt32 Applikationskennung
		{
			get { return this.applikationskennung; }
		}
		UInt16 hauptindex
		{
			get { return GetUInt16( (Int32)Position.Hauptindex ); }
			set { Set( value, (Int32)Position.Hauptindex ); }
		}
		public UInt16 Hauptindex
		{
			get { return this.hauptindex; }
		}
		UInt32 datum
		{
			get { return GetUInt32( (Int32)Position.Datum ); }
			set { Set( value, (Int32)Position.Datum ); }
		}
		public UInt32 Datum
		{
			get { return this.datum; }
		}
		Byte indexzähler
		{
			get { return GetByte( (Int32)Position.IndexZähler ); }
			set { Set( value, (Int32)Position.IndexZähler ); }
		}
		public Byte IndexZähler
		{
			get { return this.indexzähler; }
		}
		Byte datumwochentag
		{
			get { return GetByte( (Int32)Position.DatumWochentag ); }
			set { Set( value, (Int32)Position.DatumWochentag ); }
		}
		public Byte DatumWochentag
		{
			get { return this.datumwochentag; }
		}
		Byte kartebefehlssatz
		{
			get { return GetByte( (Int32)Position.KarteBefehlssatz ); }
			set { Set( value, (Int32)Position.KarteBefehlssatz ); }
		}
		public Byte KarteBefehlssatz
		{
			get { return this.kartebefehlssatz; }
		}
		KarteTyp kartetyp
		{
			get { return (KarteTyp)GetByte( (Int32)Position.KarteTyp ); }
			set { Set( (Byte)value, (Int32)Position.KarteTyp ); }
		}
		public KarteTyp KarteTyp
		{
			get { return this.kartetyp; }
		}
		UInt16 anzahldatendateien
		{
			get { return GetUInt16( (Int32)Position.AnzahlDatenDateien ); }
			set { Set( value, (Int32)Position.AnzahlDatenDateien ); }
		}
		public UInt16 AnzahlDatenDateien
		{
			get { return this.anzahldatendateien; }
		}
		UInt16 größedatendatei
		{
			get { return GetUInt16( (Int32)Position.GrößeDatenDatei ); }
			set { Set( value, (Int32)Position.GrößeDatenDatei ); }
		}
		public UInt16 GrößeDatenDatei
		{
			get { return this.größedatendatei; }
		}
		KarteFormat karteformat
		{
			get { return (KarteFormat)GetUInt16( (Int32)Position.KarteFormat ); }
			set { Set( (UInt16)value, (Int32)Position.KarteFormat ); }
		}
		public KarteFormat KarteFormat
		{
			get { return this.karteformat; }
		}
		Boolean andererkopfsektordefekt
		{
			get { return GetBoolean( (Int32)Position.AndererKopfsektorDefekt ); }
			set { Set( value, (Int32)Position.AndererKopfsektorDefekt ); }
		}
		public Boolean AndererKopfsektorDefekt
		{
			get { return this.andererkopfsektordefekt; }
		}
		Boolean kartedefekt
		{
			get { return GetBoolean( (Int32)Position.KarteDefekt ); }
			set { Set( value, (Int32)Position.KarteDefekt ); }
		}
		public Boolean KarteDefekt
		{
			get { return this.kartedefekt; }
		}
		UInt16[] cpubefehle
		{
			get { return GetUInt16Array( (Int32)Position.CPUBefehle, anzahlcpubefehle ); }
			set { Set( value, (Int32)Position.CPUBefehle, anzahlcpubefehle ); }
		}
		/// <summary>
		/// Each read builds a new array, so changing the returned array does not change the sector;
		/// the same holds for Passwort.
		/// </summary>
		public UInt16[] CPUBefehle
		{
			get { return cpubefehle; }
		}
		Byte zahlenauslassen
		{
			get { return GetByte( (Int32)Position.ZahlenAuslassen ); }
			set { Set( value, (Int32)Position.ZahlenAuslassen ); }
		}
		public Byte ZahlenAuslassen
		{
			get { return this.zahlenauslassen; }
		}
		Byte anzahlworte
		{
			get { return GetByte( (Int32)Position.AnzahlWorte ); }
			set { Set( value, (Int32)Position.AnzahlWorte ); }
		}
		public Byte AnzahlWorte
		{
			get { return this.anzahlworte; }
		}
		Byte[] passwort
		{
			get { return GetByteArray( (Int32)Position.Passwort, längepasswort ); }
			set { Set( value, (Int32)Position.Passwort, längepasswort ); }
		}
		public Byte[] Passwort
		{
			get { return passwort; }
		}
		UInt16 pincode
		{
			get { return GetUInt16( (Int32)Position.PinCode ); }
			set { Set( value, (Int32)Position.PinCode ); }
		}
		public UInt16 PinCode
		{
			get { return this.pincode; }
		}
		UInt32 polynomstart
		{
			get { return GetUInt32( (Int32)Position.PolynomStart ); }
			set { Set( value, (Int32)Position.PolynomStart ); }
		}
		public UInt32 PolynomStart
		{
			get { return this.polynomstart; }
		}
		UInt32 polynomoffset
		{
			get { return GetUInt32( (Int32)Position.PolynomOffset ); }
			set { Set( value, (Int32)Position.PolynomOffset ); }
		}
		public UInt32 PolynomOffset
		{
			get { return this.polynomoffset; }
		}
		UInt16 anzahlfreiesektoren
		{
			get { return GetUInt16( (Int32)Position.AnzahlFreieSektoren ); }
			set { Set( value, (Int32)Position.AnzahlFreieSektoren ); }
		}
		public UInt16 AnzahlFreieSektoren
		{
			get { return this.anzahlfreiesektoren; }
		}
		UInt32 zykluszähler
		{
			get { return GetUInt32( (Int32)Position.Zykluszähler ); }
			set { Set( value, (Int32)Position.Zykluszähler ); }
		}
		public UInt32 Zykluszähler
		{
			get { return this.zykluszähler; }
		}
		UInt32 formatierungsdatum
		{
			get { return GetUInt32( (Int32)Position.Formatierungsdatum ); }
			set { Set( value, (Int32)Position.Formatierungsdatum ); }
		}
		public UInt32 Formatierungsdatum
		{
			get { return this.formatierungsdatum; }
		}
		KarteBitfeld kartebitfeld
		{
			get { return (KarteBitfeld)GetUInt16( (Int32)Position.KarteBitfeld ); }
			set { Set( (UInt16)value, (Int32)Position.KarteBitfeld ); }
		}
		public KarteBitfeld KarteBitfeld
		{
			get { return this.kartebitfeld; }
		}
		UInt32 cpuseriennummer
		{
			get { return GetUInt32( (Int32)Position.CPUSeriennummer ); }
			set { Set( value, (Int32)Position.CPUSeriennummer ); }
		}
		public uint CPUSeriennummer
		{
			get { return this.cpuseriennummer; }
		}
		#endregion
		#region Methoden
		/// <summary>
		/// Overwrites sector 0 of datei with a header built from karte. The Schreiben override
		/// fills the checksum bytes before the buffer reaches the stream.
		/// </summary>
		public static void Aktualisieren( _Karte karte, Dateien.Kopf datei )
		{
			Kopf kopf = new Kopf( karte );
			kopf.Schreiben( datei, 0 );
		}
		#endregion
	}
}
