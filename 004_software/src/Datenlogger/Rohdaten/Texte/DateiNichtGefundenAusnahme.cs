/*
 * Raised by Datei when the file does not exist. It adds no data to DateiAusnahme and only chooses
 * its own resource text, with the folder as {0} and the file name as {1}. The protected
 * constructors let subclasses pass a different message.
 */
using System;
using System.Text;

namespace EvtaVel.Datenlogger.Rohdaten.Dateien
{
    internal class DateiNichtGefundenAusnahme : DateiAusnahme
    {
        #region Felder
        #endregion

        #region Konstruktoren

        public DateiNichtGefundenAusnahme(string ordner, string name)
            : this(ordner, name, (Exception)null)
        {
        }

        public DateiNichtGefundenAusnahme(string ordner, string name, Exception innerException)
            : this(ordner, name, GetMessage(ordner, name), innerException)
        {
        }

        protected DateiNichtGefundenAusnahme(string ordner, string name, string message)
            : this(ordner, name, message, null)
        {
        }

        protected DateiNichtGefundenAusnahme(string ordner, string name, string message, Exception innerException)
            : base(ordner, name, message, innerException)
        {
        }
        #endregion

        #region Membermethoden

        private static string GetMessage(string ordner, string name)
        {
            return string.Format(Texte.Status.GetString(typeof(DateiNichtGefundenAusnahme).Name), ordner, name);
        }
        #endregion
    }
}
