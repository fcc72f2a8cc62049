/*
 * Defines exceptions for a data file in a folder, each holding the folder and file name and, in
 * most types, a found (ist) value and often an expected (soll) value. Every type chains its
 * constructors down to one that passes folder, name, message and inner exception to the shared
 * file-exception base, and then stores its own values. The default message is a resource text
 * looked up under the exception's own type name and filled with folder, name and the values.
 * Renaming a class therefore needs a resource entry under the new name.
 */
using Texte = EvtaVel.Datenlogger.Rohdaten.Properties.Resources;

namespace EvtaVel.Datenlogger.Rohdaten.Dateien
{
    /// <summary>
    /// Carries only the folder and file name. The public constructors build the default message,
    /// while the protected ones let a subclass supply its own text.
    /// </summary>
    internal class DatendateiKopfsektorAusnahme : DateiAusnahme
    {
        /// <summary>
        /// The cast selects the inner-exception overload. A bare null would match both this and the
        /// protected string-message constructor, which would make the call ambiguous.
        /// </summary>
        public DatendateiKopfsektorAusnahme(string ordner, string name) : this(ordner, name, (System.Exception)null)
        {
        }

        public DatendateiKopfsektorAusnahme(string ordner, string name, System.Exception innerException) : this(ordner, name, GetMessage(ordner, name), innerException)
        {
        }

        protected DatendateiKopfsektorAusnahme(string ordner, string name, string message) : this(ordner, name, message, null)
        {
        }

        protected DatendateiKopfsektorAusnahme(string ordner, string name, string message, System.Exception innerException) : base(ordner, name, message, innerException)
        {
        }

        /// <summary>
        /// The resource text for this type receives the folder as argument 0 and the name as
        /// argument 1.
        /// </summary>
        private static string GetMessage(string ordner, string name)
        {
            return string.Format(Texte.Status.GetString(typeof(DatendateiKopfsektorAusnahme).Name), ordner, name);
        }
    }

    /// <summary>
    /// Holds the found and expected values as unsigned 32-bit numbers. This matches the width of
    /// the Zykluszähler field in the data header.
    /// </summary>
    internal class DatendateiZykluszählerAusnahme : DateiAusnahme
    {
        private uint ist;
        private uint soll;

        public DatendateiZykluszählerAusnahme(string ordner, string name, uint ist, uint soll) : this(ordner, name, ist, soll, (System.Exception)null)
        {
        }

        public DatendateiZykluszählerAusnahme(string ordner, string name, uint ist, uint soll, System.Exception innerException) : this(ordner, name, ist, soll, GetMessage(ordner, name, ist, soll), innerException)
        {
        }

        protected DatendateiZykluszählerAusnahme(string ordner, string name, uint ist, uint soll, string message) : this(ordner, name, ist, soll, message, null)
        {
        }

        /// <summary>
        /// All other constructors end here. The values are stored after the base has taken folder,
        /// name and message, and Ist and Soll return them unchanged.
        /// </summary>
        protected DatendateiZykluszählerAusnahme(string ordner, string name, uint ist, uint soll, string message, System.Exception innerException) : base(ordner, name, message, innerException)
        {
            this.ist = ist;
            this.soll = soll;
        }

        public uint Ist
        {
            get
            {
                return this.ist;
            }
        }

        public uint Soll
        {
            get
            {
                return this.soll;
            }
        }

        private static string GetMessage(string ordner, string name, uint ist, uint soll)
        {
            // The values are formatted as plain decimal strings and take arguments 2 and 3, after
            // folder and name.
            return string.Format(Texte.Status.GetString(typeof(DatendateiZykluszählerAusnahme).Name), ordner, name, ist.ToString(), soll.ToString());
        }
    }

    /// <summary>
    /// Has the same shape as the cycle-counter exception but uses 16-bit values, matching the
    /// ushort Datenfile field of the data header.
    /// </summary>
    internal class DatendateiDatenfileAusnahme : DateiAusnahme
    {
        private ushort ist;
        private ushort soll;

        public DatendateiDatenfileAusnahme(string ordner, string name, ushort ist, ushort soll) : this(ordner, name, ist, soll, (System.Exception)null)
        {
        }

        public DatendateiDatenfileAusnahme(string ordner, string name, ushort ist, ushort soll, System.Exception innerException) : this(ordner, name, ist, soll, GetMessage(ordner, name, ist, soll), innerException)
        {
        }

        protected DatendateiDatenfileAusnahme(string ordner, string name, ushort ist, ushort soll, string message) : this(ordner, name, ist, soll, message, null)
        {
        }

        /// <summary>
        /// This is the end of the chain, where ist and soll are stored for the read-only getters.
        /// </summary>
        protected DatendateiDatenfileAusnahme(string ordner, string name, ushort ist, ushort soll, string message, System.Exception innerException) : base(ordner, name, message, innerException)
        {
            this.ist = ist;
            this.soll = soll;
        }

        public ushort Ist
        {
            get
            {
                return this.ist;
            }
        }

        public ushort Soll
        {
            get
            {
                return this.soll;
            }
        }

        private static string GetMessage(string ordner, string name, ushort ist, ushort soll)
        {
            // The found and expected file numbers fill arguments 2 and 3.
            return string.Format(Texte.Status.GetString(typeof(DatendateiDatenfileAusnahme).Name), ordner, name, ist.ToString(), soll.ToString());
        }
    }

    /// <summary>
    /// Compares card types instead of numbers, so both values are KarteTyp enum values.
    /// </summary>
    internal class DatendateiKarteTypAusnahme : DateiAusnahme
    {
        private KarteTyp ist;
        private KarteTyp soll;

        public DatendateiKarteTypAusnahme(string ordner, string name, KarteTyp ist, KarteTyp soll) : this(ordner, name, ist, soll, (System.Exception)null)
        {
        }

        public DatendateiKarteTypAusnahme(string ordner, string name, KarteTyp ist, KarteTyp soll, System.Exception innerException) : this(ordner, name, ist, soll, GetMessage(ordner, name, ist, soll), innerException)
        {
        }

        protected DatendateiKarteTypAusnahme(string ordner, string name, KarteTyp ist, KarteTyp soll, string message) : this(ordner, name, ist, soll, message, null)
        {
        }

        protected DatendateiKarteTypAusnahme(string ordner, string name, KarteTyp ist, KarteTyp soll, string message, System.Exception innerException) : base(ordner, name, message, innerException)
        {
            this.ist = ist;
            this.soll = soll;
        }

        public KarteTyp Ist
        {
            get
            {
                return this.ist;
            }
        }

        public KarteTyp Soll
        {
            get
            {
                return this.soll;
            }
        }

        private static string GetMessage(string ordner, string name, KarteTyp ist, KarteTyp soll)
        {
            // Both card types are turned into text through Karte.GetKarteTypAlsText, not the
            // enum's own ToString, before they fill arguments 2 and 3.
            return string.Format(Texte.Status.GetString(typeof(DatendateiKarteTypAusnahme).Name), ordner, name, Karte.GetKarteTypAlsText(ist), Karte.GetKarteTypAlsText(soll));
        }
    }

    /// <summary>
    /// Carries only a found value. No expected value is stored, and none appears in the message.
    /// </summary>
    internal class DatendateiApplikationskennungAusnahme : DateiAusnahme
    {
        private uint ist;

        public DatendateiApplikationskennungAusnahme(string ordner, string name, uint ist) : this(ordner, name, ist, (System.Exception)null)
        {
        }

        public DatendateiApplikationskennungAusnahme(string ordner, string name, uint ist, System.Exception innerException) : this(ordner, name, ist, GetMessage(ordner, name, ist), innerException)
        {
        }

        protected DatendateiApplikationskennungAusnahme(string ordner, string name, uint ist, string message) : this(ordner, name, ist, message, null)
        {
        }

        protected DatendateiApplikationskennungAusnahme(string ordner, string name, uint ist, string message, System.Exception innerException) : base(ordner, name, message, innerException)
        {
            this.ist = ist;
        }

        public uint Ist
        {
            get
            {
                return this.ist;
            }
        }

        private static string GetMessage(string ordner, string name, uint ist)
        {
            // The found value fills argument 2 after folder and name.
            return string.Format(Texte.Status.GetString(typeof(DatendateiApplikationskennungAusnahme).Name), ordner, name, ist.ToString());
        }
    }

    /// <summary>
    /// Follows the same pattern as the application exception: a single found 32-bit value and no
    /// expected value.
    /// </summary>
    internal class DatendateiCPUSeriennummerAusnahme : DateiAusnahme
    {
        private uint ist;

        public DatendateiCPUSeriennummerAusnahme(string ordner, string name, uint ist) : this(ordner, name, ist, (System.Exception)null)
        {
        }

        public DatendateiCPUSeriennummerAusnahme(string ordner, string name, uint ist, System.Exception innerException) : this(ordner, name, ist, GetMessage(ordner, name, ist), innerException)
        {
        }

        protected DatendateiCPUSeriennummerAusnahme(string ordner, string name, uint ist, string message) : this(ordner, name, ist, message, null)
        {
        }

        protected DatendateiCPUSeriennummerAusnahme(string ordner, string name, uint ist, string message, System.Exception innerException) : base(ordner, name, message, innerException)
        {
            this.ist = ist;
        }

        public uint Ist
        {
            get
            {
                return this.ist;
            }
        }

        private static string GetMessage(string ordner, string name, uint ist)
        {
            // The found serial number is formatted as a decimal string and fills argument 2.
            return string.Format(Texte.Status.GetString(typeof(DatendateiCPUSeriennummerAusnahme).Name), ordner, name, ist.ToString());
        }
    }

    /// <summary>
    /// Like the header-sector exception, it carries only folder and name, with no values.
    /// </summary>
    internal class DatendateiTexteGeschriebenAusnahme : DateiAusnahme
    {
        public DatendateiTexteGeschriebenAusnahme(string ordner, string name) : this(ordner, name, (System.Exception)null)
        {
        }

        public DatendateiTexteGeschriebenAusnahme(string ordner, string name, System.Exception innerException) : this(ordner, name, GetMessage(ordner, name), innerException)
        {
        }

        protected DatendateiTexteGeschriebenAusnahme(string ordner, string name, string message) : this(ordner, name, message, null)
        {
        }

        protected DatendateiTexteGeschriebenAusnahme(string ordner, string name, string message, System.Exception innerException) : base(ordner, name, message, innerException)
        {
        }

        private static string GetMessage(string ordner, string name)
        {
            // Arguments 0 and 1 are folder and name. The type name selects the resource text.
            return string.Format(Texte.Status.GetString(typeof(DatendateiTexteGeschriebenAusnahme).Name), ordner, name);
        }
    }
}
