/*
 * Adds a checksum layer to Sektor. Bytes 0 to 2 hold an XOR byte and two CRC bytes computed by
 * Prüfsumme over everything from byte 3 on, which includes the identifier byte at offset 3.
 * Loading a sector verifies these bytes and throws SektorPrüfsummeAusnahme on a mismatch, and
 * writing recomputes them just before the buffer is stored.
 */
using System;

using EvtaVel.Datenlogger.Rohdaten.Dateien;
namespace EvtaVel.Datenlogger.Rohdaten.Sektoren
{
	internal class SektorMitPrüfsumme : Sektor
	{
		#region Konstruktoren
		public SektorMitPrüfsumme( Datei datei )
			: this( datei, datei.Sektor )
		{
		}
		public SektorMitPrüfsumme( Datei datei, Int64 nummer )
			: base( datei, nummer )
		{
			// Checks bytes 3 to the end, the same range that Schreiben uses when computing the
			// check bytes.
			Byte[] daten = new Byte[Bytearray.Length - 3];
			Array.Copy( Bytearray, 3, daten, 0, daten.Length );

			Byte prüfsumme = base.GetByte( (Int32)Position.XOR ),
				prüfwort_hoch = base.GetByte( (Int32)Position.CRC2 ),
				prüfwort_niedrig = base.GetByte( (Int32)Position.CRC1 );

			if( !Prüfsumme.IstGültig( prüfsumme, prüfwort_hoch, prüfwort_niedrig, daten ) )
			{
				throw new SektorPrüfsummeAusnahme( Datei.Ordner, Datei.Name, Nummer );
			}
		}
		/// <summary>
		/// Starts from a zeroed buffer with no file and sets only the identifier.
		/// </summary>
		protected SektorMitPrüfsumme( Byte kennung )
		{
			this.kennung = kennung;
		}
		#endregion
		#region Private Eigenschaften
		private enum Position : int
		{
			XOR = 0,
			CRC2 = 1,
			CRC1 = 2,
			Kennung = 3
		}
		Byte xor
		{
			get { return GetByte( (Int32)Position.XOR ); }
			set { Set( value, (Int32)Position.XOR ); }
		}
		Byte crc2
		{
			get { return GetByte( (Int32)Position.CRC2 ); }
			set { Set( value, (Int32)Position.CRC2 ); }
		}
		Byte crc1
		{
			get { return GetByte( (Int32)Position.CRC1 ); }
			set { Set( value, (Int32)Position.CRC1 ); }
		}
		Byte kennung
		{
			get { return GetByte( (Int32)Position.Kennung ); }
			set { Set( value, (Int32)Position.Kennung ); }
		}
		#endregion
		#region Öffentliche Eigenschaften
		public Byte XOR
		{
			get { return xor; }
		}
		public Byte CRC2
		{
			get { return crc2; }
		}
		public Byte CRC1
		{
			get { return crc1; }
		}
		public Byte Kennung
		{
			get { return kennung; }
		}
		#endregion
		#region Methoden
		public static void Aktualisieren( Byte kennung, Datei datei )
		{
			Aktualisieren( kennung, datei, datei.Sektor );
		}
		/// <summary>
		/// Writes a sector that is zero apart from its identifier and check bytes.
		/// </summary>
		public static void Aktualisieren( Byte kennung, Datei datei, Int64 nummer )
		{
			SektorMitPrüfsumme sektor = new SektorMitPrüfsumme( kennung );
			sektor.Schreiben( datei, nummer );
		}
		/// <summary>
		/// Filling the check bytes must stay the last step before writing; any Set after the
		/// checksum is computed would leave the stored values stale.
		/// </summary>
		protected override void Schreiben( Datei datei, Int64 nummer )
		{
			Byte[] daten = new Byte[Bytearray.Length - 3];
			Array.Copy( Bytearray, 3, daten, 0, daten.Length );

			Byte prüfsumme, prüfwort_hoch, prüfwort_niedrig;
			Prüfsumme.Berechne( out prüfsumme, out prüfwort_hoch, out prüfwort_niedrig, daten );
			this.xor = prüfsumme;
			this.crc2 = prüfwort_hoch;
			this.crc1 = prüfwort_niedrig;

			base.Schreiben( datei, nummer );
		}
		#endregion
	}
}
