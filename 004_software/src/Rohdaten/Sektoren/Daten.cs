/*
 * Interprets one checksummed data sector of a card file. Fixed header fields (cycle counter,
 * 24-bit CPU serial, and a byte that packs kind and element count) are followed from byte 12 by
 * either up to 50 ten-byte entries or up to two 250-byte text elements. Elements are not stored:
 * ElementAuflistung creates a new Eintrag or Texteintrag object for each index on access, and each
 * one reads its bytes at offsets computed from its index. Text elements also hand out a Text or
 * Projektinfo view, chosen by the type bits in their first word.
 */
using System;
using System.Collections.Generic;
using EvtaVel.Datenlogger.Rohdaten.Dateien;
using EvtaVel.Datenlogger.Rohdaten;

namespace EvtaVel.Datenlogger.Rohdaten.Sektoren
{
	internal class Daten : SektorMitPrüfsumme
	{
		/// <summary>
		/// Stored in the top two bits of byte 11; value 2 (reserved) marks a sector without usable
		/// elements.
		/// </summary>
		internal enum DatenArt : byte { EinträgeOffen, EinträgeAbgeschlossen, reserved, Texteinträge }
		private readonly ElementAuflistung elemente = null;

		#region Kontruktion
		/// <summary>
		/// Uses the file's current sector number.
		/// </summary>
		public Daten(Dateien.Daten datei) : this( datei, datei.Sektor )
		{
		}
		public Daten(Dateien.Daten datei, long nummer)
			: base(datei, nummer)
		{
			// The element list exists only for kinds 0, 1 and 3; for a reserved sector Elemente is
			// null, so callers check GültigeElemente first.
			this.elemente = GültigeElemente ? new ElementAuflistung( this ) : null;
		}
		#endregion Kontruktion

		#region Eigenschaften

		#region Eigenschaften: Kennung

		/// <summary>
		/// The identifier byte is split into its top bit and its lower seven bits; for example,
		/// 0x85 gives KennungBit true and KennungWert 5.
		/// </summary>
		public bool KennungBit { get { return (this.Kennung & 0x80) != 0x00; } }
		public byte KennungWert { get { return (byte)(this.Kennung & 0x7f); } }

		#endregion Eigenschaften: Kennung
		#region Eigenschaften: Zykluszähler

		/// <summary>
		/// Byte offsets within the sector; Elemente matches the constant 12 used by the element
		/// position calculations below.
		/// </summary>
		private enum Position { Zykluszähler=4, CPUSeriennummer=8, ArtAnzahl=11, Elemente=12 }
		private uint zykluszähler { get { return GetUInt32( (int)Position.Zykluszähler ); } set { Set( value, (int)Position.Zykluszähler ); } }
		public uint Zykluszähler { get { return zykluszähler; } }

		#endregion Eigenschaften: Zykluszähler
		#region Eigenschaften: CPU=Seriennummer

		/// <summary>
		/// A 24-bit little-endian value from bytes 8 to 10; bytes 0x12, 0x34 and 0x56 give
		/// 0x563412.
		/// </summary>
		private uint cpuseriennummer
		{
			get { return (uint)(((uint)GetByte((int)Position.CPUSeriennummer + 2)<<16) + ((uint)GetByte((int)Position.CPUSeriennummer + 1)<<8) + GetByte((int)Position.CPUSeriennummer) ); }
			set
			{
				Set((byte)(value >> 16), (int)Position.CPUSeriennummer + 2);
				Set((byte)(value >> 8), (int)Position.CPUSeriennummer + 1);
				Set((byte)(value >> 0), (int)Position.CPUSeriennummer);
			}
		}
		public uint CPUSeriennummer { get { return cpuseriennummer; } }

		#endregion Eigenschaften: CPU=Seriennummer
		#region Eigenschaften: Art, Anzahl

		/// <summary>
		/// Kind is in bits 7-6 and element count in bits 5-0, so 0x45 gives Art 1
		/// (EinträgeAbgeschlossen) and Anzahl 5. The count can reach 63, which is above both
		/// element limits.
		/// </summary>
		private byte artanzahl { get { return GetByte( (int)Position.ArtAnzahl ); } set { Set( value, (int)Position.ArtAnzahl ); } }

		private DatenArt art { get { return (DatenArt)((artanzahl & 0xc0) >> 6); } set { artanzahl = (byte)((artanzahl & ~0xc0) | (((byte)value << 6) & 0xc0)); } }
		public DatenArt Art { get { return art; } }

		private byte anzahl { get { return (byte)((artanzahl & 0x3f) >> 0); } set { artanzahl = (byte)((artanzahl & ~0x3f) | ((value << 0) & 0x3f)); } }
		public byte Anzahl { get { return anzahl; } }

		#endregion Eigenschaften: Art, Anzahl
		#region Eigenschaften: Elemente

		public ElementAuflistung Elemente { get { return elemente; } }
		/// <summary>
		/// Only the reserved kind is rejected, as the two bits allow no other values.
		/// </summary>
		public bool GültigeElemente
		{
			get
			{
				switch ( Art )
				{
					case DatenArt.EinträgeOffen:
					case DatenArt.EinträgeAbgeschlossen:
					case DatenArt.Texteinträge:
						return true;
					default:
						return false;
				}
			}
		}

		#endregion Eigenschaften: Elemente

		#endregion Eigenschaften

		#region private

		#region Element

		#region Element

		/// <summary>
		/// Base for one element of a data sector; it keeps its index, which the subclasses turn
		/// into byte offsets and check against their own maximum.
		/// </summary>
		internal abstract class Element : Sektor
		{
			private readonly int elementindex = default(int);
			internal int Elementindex { get { return elementindex; } }

			public Element(Daten sektor, int elementindex)
				: base( sektor )
			{
				if(sektor == null)
					throw new ArgumentNullException("sektor");
				this.elementindex = elementindex;
			}
		}

		#endregion Element
		#region ElementAuflistung

		/// <summary>
		/// A lazy view over a sector's elements: nothing is cached, so every index access or
		/// enumeration step builds a fresh element.
		/// </summary>
		internal class ElementAuflistung : System.Collections.IEnumerable
		{
			private readonly Daten sektor = default(Daten);

			public ElementAuflistung(Daten sektor) { this.sektor = sektor; }

			#region Eigenschaften

			public Element this[int index] { get { return GetElement( index ); } }

			#endregion Eigenschaften

			#region IEnumerable Members

			public System.Collections.IEnumerator GetEnumerator() { return new ElementAuflistungEnumerator( this ); }

			#endregion
			
			#region private

			/// <summary>
			/// Returns null for the reserved kind; an index beyond the limit for the kind throws
			/// ArgumentOutOfRangeException from the element constructor.
			/// </summary>
			private Element GetElement(int index)
			{
				Element element = null;
				switch( sektor.Art )
				{
					case Daten.DatenArt.EinträgeOffen:
					case Daten.DatenArt.EinträgeAbgeschlossen:
						element = new Eintrag( sektor, index );
						break;
					case Daten.DatenArt.Texteinträge:
						element = new Texteintrag( sektor, index );
						break;
				}
				return element;
			}

			#endregion private

			#region ElementAuflistungEnumerator

			/// <summary>
			/// Walks indexes 0 to Anzahl - 1, starting at -1 so that the first MoveNext lands on 0.
			/// With Anzahl above 50 for entries or above 2 for texts, reading Current at the first
			/// excess index throws.
			/// </summary>
			private class ElementAuflistungEnumerator : System.Collections.IEnumerator
			{
				private ElementAuflistung auflistung = default(ElementAuflistung);
				private int current = default(int);

				public ElementAuflistungEnumerator(ElementAuflistung auflistung)
				{
					this.auflistung = auflistung;
					Reset();
				}

				#region IEnumerator Members

				public object Current { get { return auflistung[current]; } }

				#endregion

				#region IEnumerator Members

				public void Reset() { current = -1; }
				/// <summary>
				/// Reads Anzahl from the sector on each step, so the bound is always the stored
				/// count.
				/// </summary>
				public bool MoveNext() { return ++current < auflistung.sektor.Anzahl; }

				#endregion
			}

			#endregion ElementAuflistungEnumerator


		}
		#endregion ElementAuflistung
		#region Eintrag

		internal class Eintrag : Element
		{
			/// <summary>
			/// Offsets inside one 10-byte entry: a 4-byte date, a 2-byte packed word and a 4-byte
			/// value.
			/// </summary>
			private enum Position { Datum = 0, ZehntelTexttypTextindex = 4, Wert = 6 }
			private static readonly int maxanzahl = default(int);
			private static readonly int länge = default(int);

			/// <summary>
			/// Fifty entries of 10 bytes fill offsets 12 to 511, the same extent as two text
			/// elements of 250 bytes.
			/// </summary>
			static Eintrag()
			{
				maxanzahl = 50;
				länge = 10;
			}

			#region Konstruktion

			public Eintrag(Daten sektor, int elementindex) : base( sektor, elementindex )
			{
				#region CheckElementindex
				if(!(Elementindex >= 0 && Elementindex < maxanzahl))
					throw new ArgumentOutOfRangeException( "elementindex", Elementindex, null );
				#endregion CheckElementindex
			}

			#endregion Konstruktion

			#region Eigenschaften

			#region Eigenschaften: Datum

			private uint datum { get { return GetUInt32( GetPosition( Position.Datum ) ); } }
			public uint Datum { get { return datum; } }

			#endregion Eigenschaften: Datum
			#region Eigenschaften: Zehntel (device)

			private ushort zehnteltexttyptextindex { get { return GetUInt16( GetPosition( Position.ZehntelTexttypTextindex ) ); } }

			/// <summary>
			/// Top four bits of the packed word; 0x3405 gives Zehntel 3.
			/// </summary>
			private byte zehntel { get { return (byte)((zehnteltexttyptextindex & 0xf000) >> 12); } }
			public byte Zehntel { get { return zehntel; } }

			#endregion Eigenschaften: Zehntel (device)
			#region Eigenschaften: Texttyp, Textindex

			// ssss ttt iiiiiiiii
			// s...Zehntel (1/10 s)
			// t...Texttyp:
			//		000: Systemtexteintrag
			//		001: Texteintrag
			//		010: Projektinfo
			// i...Textindex, mit Typ Systemtext, Text oder Projektinfo

			private Texteintrag.TexteintragTypIndex texttyptextindex { get { return new Texteintrag.TexteintragTypIndex( zehnteltexttyptextindex ); } }

			/// <summary>
			/// The whole packed word is passed, and TexteintragTypIndex masks off the Zehntel bits,
			/// so 0x3405 gives TypIndex 0x405, Texttyp Projektinfo and Textindex 5.
			/// </summary>
			public ushort TexttypTextindex { get { return texttyptextindex.TypIndex; } }
			public Texteintrag.TexteintragTyp Texttyp { get { return texttyptextindex.Typ; } }
			public ushort Textindex { get { return texttyptextindex.Index; } }

			#endregion Eigenschaften: Texttyp, Textindex
			#region Eigenschaften: Wert

			private uint wert { get { return GetUInt32( GetPosition( Position.Wert ) ); } }
			public uint Wert { get { return wert; } }

			#endregion Eigenschaften: Wert

			#endregion Eigenschaften

			#region private

			/// <summary>
			/// Entry 0 starts at byte 12 and entry 3 at 12 + 3 * 10 = 42, so the Wert of entry 3 is
			/// read at 48.
			/// </summary>
			private int GetPosition(Position position)
			{ return 12 + Elementindex * länge + (int)position; }

			#endregion private
		}
		#endregion Eintrag
		#region Texteintrag

		internal class Texteintrag : Element
		{
			#region Texteintrag.TexteintragTypIndex

			// 0000 ttt iiiiiiiii
			// t     Texttyp:
			//			000: Systemtexteintrag
			//			001: Texteintrag
			//			010: Projektinfo
			// i     Textindex, mit Typ Systemtext, Text oder Projektinfo
			internal class TexteintragTypIndex
			{
				private readonly ushort typindex = default(ushort);

				public TexteintragTypIndex(ushort typindex) { this.typindex = typindex; }

				#region Eigenschaften

				/// <summary>
				/// Keeps bits 0-11, that is type and index together; Typ is bits 9-11 and Index is
				/// bits 0-8. For example, 0x0205 gives Typ 1 (Texteintrag) and Index 5.
				/// </summary>
				public ushort TypIndex { get { return (ushort)((typindex & 0x0FFF) >> 0); } }
				public TexteintragTyp Typ { get { return (Daten.Texteintrag.TexteintragTyp)(((typindex & 0x0E00) >> 9) & 0x07); } }
				public ushort Index { get { return (ushort)((typindex & 0x01FF) >> 0); } }

				/// <summary>
				/// Systemtexteintrag and Texteintrag count as text; Projektinfo and any undefined
				/// type value do not.
				/// </summary>
				public bool IstText
				{
					get
					{
						bool istText = default(bool);
						switch( Typ )
						{
							case TexteintragTyp.Systemtexteintrag:
							case TexteintragTyp.Texteintrag:
								istText = true;
								break;
							case TexteintragTyp.Projektinfo:
							default:
								istText = false;
								break;
						}
						return istText;
					}
				}

				#endregion Eigenschaften
			}

			#endregion Texteintrag.TexteintragTypIndex
			#region Texteintrag.TexteintragDaten

			internal abstract class TexteintragDaten : Sektor
			{
				private readonly Texteintrag texteintrag = null;

				#region Konstruktion

				public TexteintragDaten(Texteintrag texteintrag) : base( texteintrag )
				{
					if(texteintrag == null)
						throw new ArgumentNullException("texteintrag");
					this.texteintrag = texteintrag;
				}

				#endregion Konstruktion

				#region Eigenschaften

				protected Texteintrag Texteintrag { get { return texteintrag; } }
				/// <summary>
				/// Start of the payload, 12 bytes into the owning text element.
				/// </summary>
				protected int Startposition { get { return Texteintrag.GetPosition( Position.Daten ); } }

				#endregion Eigenschaften
			}

			#endregion Texteintrag.TexteintragDaten
		
			#region Texteintrag

			#region Texteintrag

			internal class Text : Daten.Texteintrag.TexteintragDaten
			{
				public Text(Daten.Texteintrag texteintrag)
					: base( texteintrag )
				{
				}

				#region Eigenschaften

				#region Eigenschaften: Zeiger

				/// <summary>
				/// Split position, clamped to the payload length of 238 bytes.
				/// </summary>
				private int zeiger
				{
					get
					{
						if(Texteintrag.Zeiger < längedaten)
							return Texteintrag.Zeiger;
						else
							return längedaten;
					}
				}

				#endregion Eigenschaften: Zeiger
				#region Eigenschaften: Index

				private ushort index { get { return Texteintrag.TypIndex; } }
				public ushort Index { get { return index; } }

				#endregion Eigenschaften: Index
				#region Eigenschaften: TextVorne, TextHinten

				private string textvorne { get { return GetString( Startposition, zeiger ); } }
				/// <summary>
				/// The payload is split at Zeiger: with Zeiger 100, TextVorne is bytes 0 to 99 and
				/// TextHinten is the remaining 138. With Zeiger 238 or more, TextVorne takes all
				/// 238 bytes and TextHinten is null.
				/// </summary>
				private string texthinten
				{
					get
					{
						if(Texteintrag.Zeiger < längedaten)
							return GetString( Startposition + zeiger, längedaten - zeiger );
						else
							return null;
					}
				}

				public string TextVorne { get { return textvorne; } }
				public string TextHinten { get { return texthinten; } }

				#endregion Eigenschaften: TextVorne, TextHinten

				#endregion Eigenschaften

			}

			#endregion Texteintrag
			#region Projektinfo

			internal class Projektinfo : Daten.Texteintrag.TexteintragDaten
			{
				public Projektinfo(Daten.Texteintrag texteintrag)
					: base( texteintrag )
				{
				}

				#region Eigenschaften

				#region Eigenschaften: Typ

				/// <summary>
				/// The 9-bit index of the text element selects the project info kind.
				/// </summary>
				private KarteDatenAuswertungDatenlogger.ProjektinfoTyp typ { get { return (KarteDatenAuswertungDatenlogger.ProjektinfoTyp)Texteintrag.Index; } }
				public KarteDatenAuswertungDatenlogger.ProjektinfoTyp Typ { get { return typ; } }

				#endregion Eigenschaften: Typ
				#region Eigenschaften: Wert

				private object wert { get { return GetWert(); } }
				public object Wert { get { return wert; } }

				/// <summary>
				/// Text kinds read the whole 238-byte payload, Datum reads an Int64 and PinCode a
				/// UInt16 from the payload start; any other kind yields null.
				/// </summary>
				private object GetWert()
				{
					object wert = default(object);
					switch ( Typ )
					{
						case KarteDatenAuswertungDatenlogger.ProjektinfoTyp.Dateiname:
						case KarteDatenAuswertungDatenlogger.ProjektinfoTyp.Ordner:
						case KarteDatenAuswertungDatenlogger.ProjektinfoTyp.Kommentar:
						case KarteDatenAuswertungDatenlogger.ProjektinfoTyp.Titel:
						case KarteDatenAuswertungDatenlogger.ProjektinfoTyp.Autor:
						case KarteDatenAuswertungDatenlogger.ProjektinfoTyp.Firma:
							wert = GetString( Startposition, längedaten );
							break;
						case KarteDatenAuswertungDatenlogger.ProjektinfoTyp.Datum:
							wert = GetInt64( Startposition );
							break;
						case KarteDatenAuswertungDatenlogger.ProjektinfoTyp.PinCode:
							wert = GetUInt16( Startposition );
							break;
						case KarteDatenAuswertungDatenlogger.ProjektinfoTyp.VersionOberfläche:
							wert = GetString( Startposition, längedaten );
							break;
					}
					return wert;
				}

				#endregion Eigenschaften: Wert

				#endregion Eigenschaften
			}

			#endregion Projektinfo

			#region Texteintrag

			internal enum TexteintragTyp : ushort { Systemtexteintrag, Texteintrag, Projektinfo }
			/// <summary>
			/// Offsets inside one text element: the type word at 0, the split byte at 2 and the
			/// payload from 12.
			/// </summary>
			private enum Position { TypIndex=0, Zeiger=2, Daten=12 }
			private static readonly int maxanzahl = default(int);
			private static readonly int länge = default(int);
			private static readonly int längedaten = default(int);

			/// <summary>
			/// 250 is 12 header bytes plus 238 payload bytes, so two elements span bytes 12 to 511
			/// of the sector.
			/// </summary>
			static Texteintrag()
			{
				maxanzahl = 2;
				länge = 250;
				längedaten = 238;
			}

			#region Konstruktion

			public Texteintrag(Daten sektor, int elementindex)
				: base( sektor, elementindex )
			{
				#region CheckElementindex
				if(!(Elementindex >= 0 && Elementindex < maxanzahl))
					throw new ArgumentOutOfRangeException( "elementindex", Elementindex, null );
				#endregion CheckElementindex
			}

			#endregion Konstruktion

			#region Eigenschaften

			#region Eigenschaften: TypIndex

			private TexteintragTypIndex typindex { get { return new TexteintragTypIndex( GetUInt16( GetPosition( Position.TypIndex ) ) ); } }

			public ushort TypIndex { get { return typindex.TypIndex; } }
			public TexteintragTyp Typ { get { return typindex.Typ; } }
			public ushort Index { get { return typindex.Index; } }

			#endregion Eigenschaften: TypIndex
			#region Eigenschaften: Zeiger

			private byte zeiger { get { return GetByte( GetPosition( Position.Zeiger ) ); } }
			public byte Zeiger { get { return zeiger; } }

			#endregion Eigenschaften: Zeiger
			#region Eigenschaften: Daten

			private TexteintragDaten daten { get { return GetTexteintragDaten(); } }
			public TexteintragDaten Daten { get { return daten; } }
		
			#endregion Eigenschaften: Daten

			#endregion Eigenschaften

			#region private

			/// <summary>
			/// Element 1 starts at 12 + 250 = 262, so its payload begins at 274.
			/// </summary>
			private int GetPosition(Position position)
			{ return 12 + Elementindex * länge + (int)position; }

			/// <summary>
			/// Undefined type values give null, which DatenelementBehandeln then skips.
			/// </summary>
			private TexteintragDaten GetTexteintragDaten()
			{
				TexteintragDaten texteintragdaten = null;
				switch( Typ )
				{
					case TexteintragTyp.Systemtexteintrag:
					case TexteintragTyp.Texteintrag:
						texteintragdaten = new Text( this );
						break;
					case TexteintragTyp.Projektinfo:
						texteintragdaten = new Projektinfo( this );
						break;
				}
				return texteintragdaten;
			}

			#endregion private

			#endregion Texteintrag

			#endregion Texteintrag
		}
		#endregion Texteintrag

		#endregion Element
		
		#endregion private

	}
}
