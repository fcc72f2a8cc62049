/*
 * Represents one numbered data file in a folder. The index is turned into a three-digit file name
 * for the base file class, and the file is opened for reading and writing with no sharing.
 */
using System.IO;

namespace EvtaVel.Datenlogger.Rohdaten.Dateien
{
    internal class Daten : Datei
    {
        /// <remarks>
        /// Format: <c>D{0}.bin</c>
        /// </remarks>
        private static readonly string name = "D{0}.bin";

        private readonly ushort index;

        public Daten(string ordner, ushort index, long länge) : base(ordner, GetName(index), länge)
        {
            this.index = index;
        }

        protected override FileAccess Access
        {
            get
            {
                return FileAccess.ReadWrite;
            }
        }

        protected override FileShare Share
        {
            get
            {
                return FileShare.None;
            }
        }

        public ushort Index
        {
            get
            {
                return this.index;
            }
        }

        /// <seealso cref="name"/>
        public static string GetName(ushort index)
        {
            // The index is zero-padded to three digits, so 7 gives D007.bin. Indexes above 999
            // keep all their digits, so 1000 gives D1000.bin.
            return string.Format(name, index.ToString("000"));
        }
    }
}
