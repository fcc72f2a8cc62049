/*
 * Reports a file whose byte length differs from the expected one and keeps both values. The
 * message is the resource named after this class, formatted with folder, name, actual length and
 * expected length as {0} to {3}. Datei throws it before opening, with the length on disk as Ist
 * and the length it was given as Soll.
 */
using System;
using System.Text;

namespace EvtaVel.Datenlogger.Rohdaten.Dateien
{
    internal class DateiLängeAusnahme : DateiAusnahme
    {
        #region Felder

        private long ist;

        private long soll;
        #endregion

        #region Konstruktoren

        public DateiLängeAusnahme(string ordner, string name, long ist, long soll)
            : this(ordner, name, ist, soll, (Exception)null)
        {
        }

        public DateiLängeAusnahme(string ordner, string name, long ist, long soll, Exception innerException)
            : this(ordner, name, ist, soll, GetMessage(ordner, name, ist, soll), innerException)
        {
        }

        protected DateiLängeAusnahme(string ordner, string name, long ist, long soll, string message)
            : this(ordner, name, ist, soll, message, null)
        {
        }

        protected DateiLängeAusnahme(string ordner, string name, long ist, long soll, string message, Exception innerException)
            : base(ordner, name, message, innerException)
        {
            this.ist = ist;
            this.soll = soll;
        }
        #endregion

        #region Eigenschaften

        public long Ist
        {
            get
            {
                return ist;
            }
        }

        public long Soll
        {
            get
            {
                return soll;
            }
        }

        #endregion

        #region Methoden
        /// <summary>
        /// The lengths are passed as long values, so the resource text can apply numeric format
        /// specifiers to {2} and {3}.
        /// </summary>
        private static string GetMessage(string ordner, string name, long ist, long soll)
        {
            return string.Format(Texte.Status.GetString(typeof(DateiLängeAusnahme).Name), ordner, name, ist, soll);
        }
        #endregion
    }
}
