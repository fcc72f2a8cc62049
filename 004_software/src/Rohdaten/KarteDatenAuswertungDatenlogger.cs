/*
 * Result of evaluating a data logger card: a read-only list of sessions, each holding entries,
 * texts and project infos that the evaluation adds through internal methods. A session starts from
 * a data header and keeps the sector identifier it expects next, which InkrementierKennung
 * advances from the identifier of each sector read. Outside the assembly everything is read-only.
 * Each item class copies the fields of its sector counterpart and has an internal IstGültig test.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EvtaVel.Datenlogger.Rohdaten
{
	public class KarteDatenAuswertungDatenlogger : KarteDatenAuswertung
	{
		// Nummern wie sie der Editor schreibt (Projekt.GetDLText)
		public enum ProjektinfoTyp { Dateiname = 0, Ordner = 1, Datum = 2, Kommentar = 3, PinCode = 4, Titel = 5, Autor = 6, Firma = 7, VersionOberfläche = 8 }

		private readonly SitzungAuflistung sitzungen = new SitzungAuflistung();

		internal KarteDatenAuswertungDatenlogger(_Karte karte) : base( karte ) { }

		public SitzungAuflistung Sitzungen { get { return sitzungen; } }

		#region SitzungAuflistung

		public class SitzungAuflistung : ReadOnlyCollection<Sitzung>
		{
			/// <summary>
			/// Backed by a plain list that only Add grows through Items; the public view stays
			/// read-only.
			/// </summary>
			internal SitzungAuflistung() : base( new List<Sitzung>() ) { }

			internal Sitzung Add(Sektoren.Datenkopf kopf)
			{
				Sitzung sitzung = new Sitzung( kopf );
				Items.Add( sitzung );
				return sitzung;
			}
		}

		#endregion SitzungAuflistung
		#region Sitzung

		// Aufzeichnung einer Applikation auf einer CPU, über eine oder mehrere Datendateien.
		// Die Kennung der Datensektoren einer Datei beginnt nach der Kennung des Datenkopfs und zählt 1..127; beim Überlauf kippt Bit 7.
		public class Sitzung
		{
			private readonly uint applikationskennung, cpuseriennummer, zykluszähler;
			private byte kennung;
			private readonly List<Eintrag> einträge = new List<Eintrag>();
			private readonly List<Texteintrag> texteinträge = new List<Texteintrag>();
			private readonly List<Projektinfo> projektinfos = new List<Projektinfo>();

			internal Sitzung(Sektoren.Datenkopf kopf)
			{
				applikationskennung = kopf.Applikationskennung;
				cpuseriennummer = kopf.CPUSeriennummer;
				zykluszähler = kopf.Zykluszähler;
				Add( kopf );
			}

			public uint Applikationskennung { get { return applikationskennung; } }
			public uint CPUSeriennummer { get { return cpuseriennummer; } }
			/// <summary>
			/// Lower 24 bits of the serial number: 0x12345678 gives 0x345678.
			/// </summary>
			internal uint CPUSeriennummer3 { get { return cpuseriennummer & 0xFFFFFF; } }
			internal uint Zykluszähler { get { return zykluszähler; } }
			internal byte Kennung { get { return kennung; } }
			internal byte NächsteKennung { get { return Folge( kennung ); } }
			public ReadOnlyCollection<Eintrag> Einträge { get { return einträge.AsReadOnly(); } }
			public ReadOnlyCollection<Texteintrag> Texteinträge { get { return texteinträge.AsReadOnly(); } }
			public ReadOnlyCollection<Projektinfo> Projektinfos { get { return projektinfos.AsReadOnly(); } }

			/// <summary>
			/// The first data sector after a header is expected to carry the header's identifier
			/// plus one.
			/// </summary>
			internal void Add(Sektoren.Datenkopf kopf) { kennung = Folge( kopf.Kennung ); }
			internal void InkrementierKennung(byte kennungDesSektors) { kennung = Folge( kennungDesSektors ); }
			internal void AddEintrag(Eintrag eintrag) { einträge.Add( eintrag ); }
			internal void AddTexteintrag(Texteintrag texteintrag) { texteinträge.Add( texteintrag ); }
			internal void AddProjektinfo(Projektinfo projektinfo) { projektinfos.Add( projektinfo ); }

			/// <summary>
			/// Worked values: 0x05 gives 0x06, 0x7F gives 0x81, and 0xFF gives 0x01. From 0x80 to
			/// 0xFE it simply adds one.
			/// </summary>
			private static byte Folge(byte kennung)
			{ return (byte)((kennung & 0x7F) == 0x7F ? ((kennung ^ 0x80) & 0x80) | 1 : kennung + 1); }
		}

		#endregion Sitzung
		#region Eintrag

		public class Eintrag
		{
			private readonly _Datum datum;
			private readonly ushort texttyptextindex;
			private readonly uint wert;

			internal Eintrag(Sektoren.Daten.Eintrag eintrag)
			{
				// Adds the sector's tenths of a second to the date when there is one; without a
				// date the entry is still built, with IstGültig false.
				datum = eintrag.Datum;
				if(datum != null)
					datum.AddZehntelsekunden( eintrag.Zehntel );
				texttyptextindex = eintrag.TexttypTextindex;
				wert = eintrag.Wert;
			}

			public Datum Datum { get { return datum; } }
			public ushort TexttypTextindex { get { return texttyptextindex; } }
			public uint Wert { get { return wert; } }
			internal bool IstGültig { get { return datum != null; } }
		}

		#endregion Eintrag
		#region Texteintrag

		public class Texteintrag
		{
			private readonly ushort index;
			private readonly string textvorne, texthinten;

			internal Texteintrag(Sektoren.Daten.Texteintrag.Text text)
			{
				index = text.Index;
				textvorne = text.TextVorne;
				texthinten = text.TextHinten;
			}

			public ushort Index { get { return index; } }
			public string TextVorne { get { return textvorne; } }
			public string TextHinten { get { return texthinten; } }
			/// <summary>
			/// Valid when either text is non-empty; the front text must not be null, while the back
			/// text may be.
			/// </summary>
			internal bool IstGültig { get { return textvorne.Length > 0 || !String.IsNullOrEmpty( texthinten ); } }
		}

		#endregion Texteintrag
		#region Projektinfo

		public class Projektinfo
		{
			private readonly ProjektinfoTyp typ;
			/// <summary>
			/// The kind of object depends on the type; for a Datum info, Beispiel unboxes it as
			/// long ticks.
			/// </summary>
			private readonly object wert;

			internal Projektinfo(Sektoren.Daten.Texteintrag.Projektinfo projektinfo)
			{
				typ = projektinfo.Typ;
				wert = projektinfo.Wert;
			}

			public ProjektinfoTyp Typ { get { return typ; } }
			public object Wert { get { return wert; } }
			internal bool IstGültig { get { return wert != null; } }
		}

		#endregion Projektinfo
	}
}
