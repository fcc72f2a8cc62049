/*
 * Wraps one file in a card folder as an open FileStream and checks it on construction. The file
 * must exist, must have the expected byte length when one is given, and has its read-only
 * attribute cleared before it is opened. Subclasses choose how the stream is opened through Mode,
 * Access and Share. Positions are read in units of Sektor.länge bytes through Sektor and Sektoren.
 * Dispose closes the stream and writes back the attributes recorded before the read-only flag was
 * removed.
 */
using System;
using System.IO;

namespace EvtaVel.Datenlogger.Rohdaten.Dateien
{
    using EvtaVel.Datenlogger.Rohdaten.Sektoren;

    internal abstract class Datei : IDisposable
    {
        #region Felder

        private readonly string ordner;

        private readonly string name;

        /// <summary>
        /// Expected length in bytes. A negative value, as passed by the two-argument constructor,
        /// turns the length check off.
        /// </summary>
        private long längeSoll;

        /// <summary>
        /// Attributes as found before the constructor cleared ReadOnly; Dispose writes exactly
        /// these back.
        /// </summary>
        private readonly FileAttributes originalAttribute;

        private readonly FileStream stream;

        #endregion

        #region Konstruktoren

        public Datei(string ordner, string name)
            : this(ordner, name, -1)
        {
        }

        /// <summary>
        /// Checks run in a fixed order: existence, then length, then opening. A missing file
        /// therefore reports as not found rather than as a length or access error.
        /// </summary>
        public Datei(string ordner, string name, long länge)
        {
            this.ordner = ordner;
            this.name = name;
            this.längeSoll = länge;
            FileInfo datei = new FileInfo(VollerName);
            if (!datei.Exists)
            {
                throw new DateiNichtGefundenAusnahme(this.ordner, this.name);
            }

            // Example: with länge 4096 and a 4000-byte file, the exception carries ist 4000 and
            // soll 4096, and no stream is opened.
            if (Längenkontrolle && datei.Length != längeSoll)
            {
                throw new DateiLängeAusnahme(this.ordner, this.name, datei.Length, längeSoll);
            }

            originalAttribute = datei.Attributes;
            try
            {
                // Datei als beschreibbar markieren
                File.SetAttributes(VollerName, originalAttribute & ~FileAttributes.ReadOnly);

                // Stream öffnen
                stream = datei.Open(Mode, Access, Share);
            }
            catch (Exception innerException)
            {
                // Any failure while changing attributes or opening the stream is wrapped here,
                // with the original exception kept as the inner exception.
                throw new DateiZugriffVerweigertAusnahme(
                    this.ordner,
                    this.name,
                    innerException);
            }
        }

        /// <summary>
        /// Routes finalization through Dispose, which closes the stream and restores the
        /// attributes.
        /// </summary>
        ~Datei()
        {
            Dispose();
        }
        #endregion

        #region Eigenschaften

        /// <summary>
        /// Ordner.
        /// </summary>
        /// <value>
        /// <para>Typ: <see cref="string"/></para>
        /// <para>Ordner.</para>
        /// </value>
        public string Ordner
        {
            get
            {
                return ordner;
            }
        }

        /// <summary>
        /// Name.
        /// </summary>
        /// <value>
        /// <para>Typ: <see cref="string"/></para>
        /// <para>Name.</para>
        /// </value>
        public string Name
        {
            get
            {
                return name;
            }
        }

        public string VollerName
        {
            get
            {
                return Path.Combine(ordner, name);
            }
        }

        private bool Längenkontrolle
        {
            get
            {
                return längeSoll >= 0;
            }
        }

        /// <summary>
        /// Returns the live stream length, or -1 when construction produced no stream.
        /// </summary>
        public long Länge
        {
            get
            {
                if (stream == null)
                {
                    return -1;
                }

                return stream.Length;
            }
        }

        /// <summary>
        /// The defaults open an existing file for reading while letting other handles read and
        /// write it. These virtual properties are read inside the base constructor, before a
        /// subclass constructor body has run, so overrides must not depend on subclass fields.
        /// </summary>
        protected virtual FileMode Mode
        {
            get
            {
                return FileMode.Open;
            }
        }

        protected virtual FileAccess Access
        {
            get
            {
                return FileAccess.Read;
            }
        }

        protected virtual FileShare Share
        {
            get
            {
                return FileShare.ReadWrite;
            }
        }

        /// <summary>
        /// Returns null once the stream has been closed, so callers never receive a disposed
        /// stream.
        /// </summary>
        public FileStream Stream
        {
            get
            {
                if (!Geöffnet)
                {
                    return null;
                }
                return stream;
            }
        }

        /// <summary>
        /// Datei geöffnet.
        /// </summary>
        /// <value>
        /// <para>Typ: <see cref="bool"/></para>
        /// <para>Datei geöffnet.</para>
        /// </value>
        public bool Geöffnet
        {
            get
            {
                try
                {
                    // Reading Handle throws once the FileStream is closed, and the catch also
                    // covers a null stream, so both cases yield false.
                    return stream.Handle != IntPtr.Zero;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Sektor.
        /// </summary>
        /// <value>
        /// <para>Typ: <see cref="long"/></para>
        /// <para>Sektor.</para>
        /// </value>
        public long Sektor
        {
            get
            {
                try
                {
                    // Inside this class the names Sektor and Sektoren refer to the properties, so
                    // the sector length is reached through the qualified Rohdaten.Sektoren path.
                    // Integer division truncates: a position of three sector lengths plus 10 bytes
                    // gives sector 3. A closed stream gives -1.
                    return stream.Position / Rohdaten.Sektoren.Sektor.länge;
                }
                catch
                {
                    return -1;
                }
            }

            set
            {
                try
                {
                    // Moves the stream to the first byte of sector value. Failures, such as a
                    // closed stream, are swallowed.
                    stream.Position = value * Rohdaten.Sektoren.Sektor.länge;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Anzahl der Sektoren.
        /// </summary>
        /// <value>
        /// <para>Typ: <see cref="long"/></para>
        /// <para>Anzahl der Sektoren.</para>
        /// </value>
        public long Sektoren
        {
            get
            {
                try
                {
                    // Counts whole sectors only, so a trailing partial sector is not counted. A
                    // closed stream gives -1.
                    return stream.Length / Rohdaten.Sektoren.Sektor.länge;
                }
                catch
                {
                    return -1;
                }
            }
        }
        #endregion

        #region Methoden

        public void Dispose()
        {
            // Only a constructed stream is closed, and errors while restoring the attributes are
            // swallowed. A repeated call closes an already closed stream again and rewrites the
            // same attributes.
            if (stream != null)
            {
                stream.Close();
                try
                {
                    File.SetAttributes(VollerName, originalAttribute);
                }
                catch
                {
                }
            }
        }
        #endregion
    }
}
