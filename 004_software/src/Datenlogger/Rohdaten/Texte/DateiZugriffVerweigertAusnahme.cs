/*
 * Raised by Datei when clearing the read-only attribute or opening the stream fails, with the
 * original exception kept as the inner exception. Its message is the resource named after this
 * class, with the folder as {0} and the file name as {1}.
 */
using System;
using System.Text;

namespace EvtaVel.Datenlogger.Rohdaten.Dateien
{
    internal class DateiZugriffVerweigertAusnahme : DateiAusnahme
    {
        #region Felder
        #endregion

        #region Konstruktoren

        public DateiZugriffVerweigertAusnahme(string ordner, string name)
            : this(ordner, name, (Exception)null)
        {
        }

        public DateiZugriffVerweigertAusnahme(string ordner, string name, Exception innerException)
            : this(ordner, name, GetMessage(ordner, name), innerException)
        {
        }

        protected DateiZugriffVerweigertAusnahme(string ordner, string name, string message)
            : this(ordner, name, message, null)
        {
        }

        protected DateiZugriffVerweigertAusnahme(string ordner, string name, string message, Exception innerException)
            : base(ordner, name, message, innerException)
        {
        }
        #endregion

        #region Methoden
        private static string GetMessage(string ordner, string name)
        {
            return string.Format(Texte.Status.GetString(typeof(DateiZugriffVerweigertAusnahme).Name), ordner, name);
        }
        #endregion
    }
}
