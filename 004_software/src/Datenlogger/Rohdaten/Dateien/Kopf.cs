/*
 * Header file of a card, one class for both the original and the copy, chosen by the flag and
 * sized by Sektor.länge. It is opened read-write with no sharing, so no other handle can open the
 * same file at the same time.
 */
using System.IO;

namespace EvtaVel.Datenlogger.Rohdaten.Dateien
{
    /// <remarks>
    /// Kopfdatei der Karte: Original <c>KOPF.bin</c>, Kopie <c>KOPIE.bin</c>; der Kopfsektor steht im Sektor <c>0</c>.
    /// </remarks>
    internal class Kopf : Datei
    {
        public Kopf(string ordner, bool original) : base(ordner, GetName(original), EvtaVel.Datenlogger.Rohdaten.Sektoren.Sektor.länge)
        {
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

        public static string GetName(bool original)
        {
            return original ? "KOPF.bin" : "KOPIE.bin";
        }
    }
}
