/*
 * Reads and writes the header sector of a data file, which is kept twice: the original in sector 0
 * and a copy in sector 1. Reading loads the chosen sector through the checksummed sector base and
 * rejects it when the low seven bits of its identifier byte differ from kennungwert. Each field is
 * a pair: a private property that reads or writes bytes at a fixed Position offset, and a public
 * read-only getter. Aktualisieren builds a fresh header from the card's current values and writes
 * it to one of the two sectors, so updating both copies takes two calls.
 */
using EvtaVel.Datenlogger.Rohdaten.Dateien;

namespace EvtaVel.Datenlogger.Rohdaten.Sektoren
{
    /// <remarks>
    /// Je ein Datenkopfsektor steht im Sektor <c>0</c> und <c>1</c>.
    /// <code>
    /// +------+------------------------------------+
    /// | Byte | Beschreibung                       |
    /// +------+------------------------------------+
    /// |  4-7 | Applikationskennung                |
    /// +------+------------------------------------+
    /// |  8-9 | Fileindex                          |
    /// +------+------------------------------------+
    /// | 12-15| Datum                              |
    /// +------+------------------------------------+
    /// |   17 | KarteTyp                           |
    /// +------+------------------------------------+
    /// | 18-19| Datenfile                          |
    /// +------+------------------------------------+
    /// | 20-23| Formatierungsdatum                 |
    /// +------+------------------------------------+
    /// | 24-25| DatenfileBitfeld                   |
    /// +------+------------------------------------+
    /// | 26-29| CPU_Seriennummer                   |
    /// +------+------------------------------------+
    /// | 30-33| Zykluszähler                       |
    /// +------+------------------------------------+
    /// </code>
    /// </remarks>
    internal class Datenkopf : SektorMitPrüfsumme
    {
        /// <summary>
        /// This is the expected value of the identifier's low seven bits. Bit 7 is not compared;
        /// KennungBit reports it on its own.
        /// </summary>
        public static readonly byte kennungwert = 0;

        /// <summary>
        /// Byte offsets passed to the base getters and Set. Changing a value moves where that field
        /// is both read and written.
        /// </summary>
        private enum Position
        {
            Applikationskennung = 4,
            Fileindex = 8,
            Datum = 12,
            KarteTyp = 17,
            Datenfile = 18,
            Formatierungsdatum = 20,
            DatenfileBitfeld = 24,
            CPUSeriennummer = 26,
            Zykluszähler = 30
        }

        /// <seealso cref="Datenkopf(Daten, bool)"/>
        public Datenkopf(Dateien.Daten datei) : this(datei, true)
        {
        }

        /// <exception cref="SektorKennungAusnahme">Wenn die Kennung falsch ist.</exception>
        /// <seealso cref="GetSektornummer"/>
        /// <seealso cref="KennungWert"/>
        public Datenkopf(Dateien.Daten datei, bool original) : base(datei, GetSektornummer(original))
        {
            // At this point the base constructor has loaded sector 0 or 1. A non-zero identifier
            // value aborts construction, and the sector number, found and expected values go into
            // the exception.
            if (this.KennungWert != kennungwert)
            {
                throw new SektorKennungAusnahme(Datei.Ordner, Datei.Name, Nummer, KennungWert, kennungwert);
            }
        }

        /// <summary>
        /// Builds a header in memory rather than reading one. Passing true stores identifier byte
        /// 0x00 and false stores 0x80; in both cases the low seven bits are 0, so a later read
        /// passes the identifier check.
        /// </summary>
        protected Datenkopf(bool kennungbit, uint applikationskennung, ushort fileindex, uint datum, KarteTyp kartetyp, ushort datenfile, uint formatierungsdatum, DatenBitfeld datenfilebitfeld, uint cpuseriennummer, uint zykluszähler) : base((byte)(kennungbit ? 0x00 : 0x80))
        {
            // Each assignment goes through a private setter that writes the value into the sector
            // bytes at its Position offset.
            this.applikationskennung = applikationskennung;
            this.fileindex = fileindex;
            this.datum = datum;
            this.kartetyp = kartetyp;
            this.datenfile = datenfile;
            this.formatierungsdatum = formatierungsdatum;
            this.datenfilebitfeld = datenfilebitfeld;
            this.cpuseriennummer = cpuseriennummer;
            this.zykluszähler = zykluszähler;
        }

        /// <seealso cref="Kennung"/>
        /// <seealso cref="KennungWert"/>
        public bool KennungBit
        {
            get
            {
                // True when bit 7 of the identifier byte is set: 0x80 gives true and 0x00 gives
                // false.
                return ((this.Kennung & 0x80) == 0 ? false : true);
            }
        }

        /// <seealso cref="Kennung"/>
        /// <seealso cref="kennungwert"/>
        public byte KennungWert
        {
            get
            {
                // Clears bit 7, so 0x85 gives 5 and both 0x80 and 0x00 give 0.
                return (byte)(this.Kennung & 0x7F);
            }
        }

        private uint applikationskennung
        {
            get
            {
                return GetUInt32((int)Position.Applikationskennung);
            }
            set
            {
                this.Set(value, (int)Position.Applikationskennung);
            }
        }
        public uint Applikationskennung
        {
            get
            {
                return this.applikationskennung;
            }
        }

        private ushort fileindex
        {
            get
            {
                return this.GetUInt16((int)Position.Fileindex);
            }
            set
            {
                this.Set(value, (int)Position.Fileindex);
            }
        }
        public ushort Fileindex
        {
            get
            {
                return this.fileindex;
            }
        }

        private uint datum
        {
            get
            {
                return this.GetUInt32((int)Position.Datum);
            }
            set
            {
                this.Set(value, (int)Position.Datum);
            }
        }
        public uint Datum
        {
            get
            {
                return this.datum;
            }
        }

        private KarteTyp kartetyp
        {
            get
            {
                // The single byte at offset 17 is cast straight to KarteTyp. Byte values without a
                // named member pass through as they are.
                return (KarteTyp)this.GetByte((int)Position.KarteTyp);
            }
            set
            {
                this.Set((byte)value, (int)Position.KarteTyp);
            }
        }
        public KarteTyp KarteTyp
        {
            get
            {
                return this.kartetyp;
            }
        }

        private ushort datenfile
        {
            get
            {
                return GetUInt16((int)Position.Datenfile);
            }
            set
            {
                this.Set(value, (int)Position.Datenfile);
            }
        }
        public ushort Datenfile
        {
            get
            {
                return this.datenfile;
            }
        }

        private uint formatierungsdatum
        {
            get
            {
                return this.GetUInt32((int)Position.Formatierungsdatum);
            }
            set
            {
                this.Set(value, (int)Position.Formatierungsdatum);
            }
        }
        public uint Formatierungsdatum
        {
            get
            {
                return this.formatierungsdatum;
            }
        }

        private DatenBitfeld datenfilebitfeld
        {
            get
            {
                // The 16 bits at offset 24 are read and cast to DatenBitfeld.
                return (DatenBitfeld)this.GetUInt16((int)Position.DatenfileBitfeld);
            }
            set
            {
                this.Set((ushort)value, (int)Position.DatenfileBitfeld);
            }
        }
        public DatenBitfeld DatenfileBitfeld
        {
            get
            {
                return this.datenfilebitfeld;
            }
        }

        private uint cpuseriennummer
        {
            get
            {
                return this.GetUInt32((int)Position.CPUSeriennummer);
            }
            set
            {
                this.Set(value, (int)Position.CPUSeriennummer);
            }
        }
        public uint CPUSeriennummer
        {
            get
            {
                return this.cpuseriennummer;
            }
        }

        private uint zykluszähler
        {
            get
            {
                return this.GetUInt32((int)Position.Zykluszähler);
            }
            set
            {
                this.Set(value, (int)Position.Zykluszähler);
            }
        }
        public uint Zykluszähler
        {
            get
            {
                return this.zykluszähler;
            }
        }

        /// <summary>
        /// Wählt den Sektor des Kopfsektors innerhalb der Datei.
        /// </summary>
        /// <returns><c>0</c> für den ersten Sektor und <c>1</c> für den zweiten Sektor.</returns>
        public static long GetSektornummer(bool original)
        {
            // The original header lives in sector 0 and its copy in sector 1.
            return (original ? 0 : 1);
        }

        /// <seealso cref="Sektor.Schreiben"/>
        /// <seealso cref="Datenkopf(bool, uint, ushort, uint, KarteTyp, ushort, uint, DatenBitfeld, uint, uint)"/>
        public static void Aktualisieren(bool original, _Karte karte, Dateien.Daten datei, bool kennungbit, ushort fileindex, DatenBitfeld datenfilebitfeld)
        {
            // Application id, date, card type, formatting date, CPU serial number and cycle
            // counter come from the card. Both dates are narrowed with an explicit uint cast, and
            // the Datenfile field is set to the file's own index.
            Datenkopf kopfsektor = new Datenkopf(kennungbit, karte.Applikationskennung, fileindex, (uint)karte.Datum, karte.Typ, datei.Index, (uint)karte.Formatierungsdatum, datenfilebitfeld, karte.CPUSeriennummer, karte.Zykluszähler);
            // Only the sector chosen by original is written. The other copy keeps its old content
            // until a second call.
            kopfsektor.Schreiben(datei, GetSektornummer(original));
        }
    }
}
