/*
 * Holds one 512-byte sector of a Datei as a byte buffer and provides the little-endian readers and
 * writers that subclasses use to map fields onto it. A sector is either loaded from the file
 * stream at a given number, or started empty and later written by Schreiben, which also records
 * the file and number. Both paths position the file by assigning datei.Sektor before touching
 * datei.Stream, and both wrap any failure in DateiZugriffVerweigertAusnahme.
 */
using System;
using System.IO;

using EvtaVel.Datenlogger.Rohdaten.Dateien;
namespace EvtaVel.Datenlogger.Rohdaten.Sektoren
{
	internal class Sektor
	{
		#region Öffentliche Konstanten
		public static readonly Int32 länge;
		#endregion
		#region Private Felder
		Datei datei;
		Int64 nummer;
		readonly Byte[] bytearray;
		#endregion

		#region Konstruktoren
		static Sektor()
		{
			länge = 512;
		}
		public Sektor( Datei datei )
			: this( datei, datei.Sektor )
		{
		}
		public Sektor( Datei datei, Int64 nummer )
		{
			try
			{
				this.datei = datei;
				this.nummer = nummer;
				this.datei.Sektor = this.nummer;

				// The reader is left undisposed, since disposing a BinaryReader would also close
				// datei.Stream. ReadBytes returns fewer bytes when the stream ends early, so the
				// buffer can be shorter than länge.
				BinaryReader br = new BinaryReader( datei.Stream );
				bytearray = br.ReadBytes( länge );
			}
			catch( Exception fehler )
			{
				throw new DateiZugriffVerweigertAusnahme( datei.Ordner, datei.Name, fehler );
			}
		}
		protected Sektor()
			: this( new Byte[länge] )
		{
		}
		/// <summary>
		/// Shares the other sector's buffer instead of copying it, so writes through either object
		/// show in both. A null argument leaves a null buffer, no file and number -1.
		/// </summary>
		protected Sektor( Sektor sektor )
			: this( sektor != null ? sektor.Bytearray : null )
		{
			if( sektor != null )
			{
				datei = sektor.Datei;
				nummer = sektor.Nummer;
			}
		}
		Sektor( Byte[] bytearray )
		{
			datei = null;
			nummer = -1;

			this.bytearray = bytearray;
		}
		#endregion
		#region Properties
		public Datei Datei
		{
			get { return datei; }
		}
		public Int64 Nummer
		{
			get { return nummer; }
		}
		protected Byte[] Bytearray
		{
			get { return bytearray; }
		}
		#endregion
		#region Methoden
		public static void Aktualisieren( Datei datei )
		{
			Aktualisieren( datei, datei.Sektor );
		}
		/// <summary>
		/// Overwrites the given sector with 512 zero bytes.
		/// </summary>
		public static void Aktualisieren( Datei datei, Int64 nummer )
		{
			Sektor sektor = new Sektor();
			sektor.Schreiben( datei, nummer );
		}
		/// <summary>
		/// Records the target file and number, positions the stream and writes the whole buffer.
		/// Subclasses override this method to fill derived bytes first.
		/// </summary>
		protected virtual void Schreiben( Datei datei, Int64 nummer )
		{
			this.datei = datei;
			this.nummer = nummer;
			this.datei.Sektor = this.nummer;

			try
			{
				BinaryWriter bw = new BinaryWriter( this.datei.Stream );
				bw.Write( bytearray );
			}
			catch( Exception fehler )
			{
				throw new DateiZugriffVerweigertAusnahme( this.datei.Ordner, this.datei.Name, fehler );
			}
		}

		protected Boolean GetBoolean( Int32 pos )
		{
			return bytearray[pos] != 0 ? true : false;
		}
		protected Byte GetByte( Int32 pos )
		{
			return bytearray[pos];
		}
		/// <summary>
		/// Copies länge bytes starting at pos; positions past the end of the buffer read as 0
		/// instead of throwing.
		/// </summary>
		protected Byte[] GetByteArray( Int32 pos, Int32 länge )
		{
			Byte[] bytearray = new Byte[länge];

			for( Int32 i = 0; i < länge; i++ )
			{
				if( pos + i <= this.bytearray.Length - 1 )
					bytearray[i] = GetByte( pos + i );
			}

			return bytearray;
		}
		protected Char GetChar( Int32 pos )
		{
			return (Char)GetByte( pos );
		}
		protected Int16 GetInt16( Int32 pos )
		{
			return (Int16)GetUInt16( pos );
		}
		/// <summary>
		/// Little-endian: bytes 0x34 and 0x12 at pos and pos+1 give 0x12 * 256 + 0x34 = 0x1234.
		/// </summary>
		protected UInt16 GetUInt16( Int32 pos )
		{
			return (UInt16)( bytearray[pos + 1] * 256 + bytearray[pos] );
		}
		/// <summary>
		/// A position where a whole UInt16 no longer fits leaves 0 in the result.
		/// </summary>
		protected UInt16[] GetUInt16Array( Int32 pos, Int32 länge )
		{
			UInt16[] bytearray = new UInt16[länge];

			for( Int32 i = 0; i < länge; i++ )
			{
				if( pos + i * 2 <= this.bytearray.Length - 2 )
					bytearray[i] = GetUInt16( pos + i * 2 );
			}

			return bytearray;
		}
		protected Int32 GetInt32( Int32 pos )
		{
			return (Int32)GetUInt32( pos );
		}
		protected UInt32 GetUInt32( Int32 pos )
		{
			return (UInt32)( bytearray[pos + 3] * 16777216u + bytearray[pos + 2] * 65536u + bytearray[pos + 1] * 256u + bytearray[pos] );
		}
		protected Int64 GetInt64( Int32 pos )
		{
			return (Int64)GetUInt64( pos );
		}
		protected UInt64 GetUInt64( Int32 pos )
		{
			return (UInt64)( bytearray[pos + 7] * 72057594037927936ul + bytearray[pos + 6] * 281474976710656ul + bytearray[pos + 5] * 1099511627776ul + bytearray[pos + 4] * 4294967296ul + bytearray[pos + 3] * 16777216ul + bytearray[pos + 2] * 65536ul + bytearray[pos + 1] * 256ul + bytearray[pos] );
		}
		/// <summary>
		/// Reads at most länge bytes and stops at the first zero byte or at the end of the buffer.
		/// Each byte becomes the char with the same code, so values above 127 turn into Latin-1
		/// characters.
		/// </summary>
		protected String GetString( Int32 pos, Int32 länge )
		{
			String string_ = "";

			while( pos < Bytearray.Length && länge > 0 )
			{
				Char portionbyte = GetChar( pos );

				pos++;
				länge--;

				if( portionbyte == '\0' )
				{
					string_ += "";
					break;
				}
				else
					string_ += portionbyte;
			}

			return string_;
		}

		/// <summary>
		/// True is stored as 0xff, and GetBoolean reads any nonzero byte as true.
		/// </summary>
		protected void Set( Boolean value, Int32 pos )
		{
			Bytearray[pos] = (Byte)( value == true ? 0xff : 0x00 );
		}
		protected void Set( Byte value, Int32 pos )
		{
			bytearray[pos] = (Byte)( value / 1 );
		}
		/// <summary>
		/// Writes at most the array's length. Bytes of the field beyond a shorter array keep their
		/// old value, and bytes past the end of the buffer are skipped.
		/// </summary>
		protected void Set( Byte[] array, Int32 pos, Int32 länge )
		{
			if( länge > array.Length )
				länge = array.Length;

			for( Int32 i = 0; i < länge; i++ )
				if( pos + i <= this.bytearray.Length - 1 )
					Set( array[i], pos + i );
		}
		protected void Set( Char value, Int32 pos )
		{
			Set( (Byte)value, pos );
		}
		protected void Set( Int16 value, Int32 pos )
		{
			Set( (UInt16)value, pos );
		}
		/// <summary>
		/// Casting to Byte keeps the low 8 bits, so 0x1234 / 256 puts 0x12 at pos+1 and 0x1234
		/// itself puts 0x34 at pos.
		/// </summary>
		protected void Set( UInt16 value, Int32 pos )
		{
			bytearray[pos + 1] = (Byte)( value / 256 );
			bytearray[pos] = (Byte)( value / 1 );
		}
		protected void Set( UInt16[] array, Int32 pos, Int32 länge )
		{
			if( länge > array.Length )
				länge = array.Length;

			for( Int32 i = 0; i < länge; i++ )
				if( pos + i * 2 <= this.bytearray.Length - 2 )
					Set( array[i], pos + i * 2 );
		}
		protected void Set( Int32 value, Int32 pos )
		{
			Set( (UInt32)value, pos );
		}
		/// <summary>
		/// Uses the same little-endian order over four bytes, with each quotient cut to its low
		/// byte, so 0x01020304 yields 04, 03, 02, 01 from pos upward.
		/// </summary>
		protected void Set( UInt32 value, Int32 pos )
		{
			bytearray[pos + 3] = (Byte)( value / 16777216 );
			bytearray[pos + 2] = (Byte)( value / 65536 );
			bytearray[pos + 1] = (Byte)( value / 256 );
			bytearray[pos] = (Byte)( value / 1 );
		}
		protected void Set( Int64 value, Int32 pos )
		{
			Set( (UInt64)value, pos );
		}
		protected void Set( UInt64 value, Int32 pos )
		{
			bytearray[pos + 7] = (Byte)( value / 72057594037927936 );
			bytearray[pos + 6] = (Byte)( value / 281474976710656 );
			bytearray[pos + 5] = (Byte)( value / 1099511627776 );
			bytearray[pos + 4] = (Byte)( value / 4294967296 );
			bytearray[pos + 3] = (Byte)( value / 16777216 );
			bytearray[pos + 2] = (Byte)( value / 65536 );
			bytearray[pos + 1] = (Byte)( value / 256 );
			bytearray[pos] = (Byte)( value / 1 );
		}
		/// <summary>
		/// Writes one byte per character, cut to the low byte, with no terminator, and stops
		/// silently at the end of the buffer.
		/// </summary>
		protected void Set( String value, Int32 pos )
		{
			foreach( Char zeichen in value )
				if( pos < bytearray.Length )
					Set( zeichen, pos++ );
		}
		#endregion
	}
}
