/*
 * Exception for a failure tied to one file in a folder; it adds the file name to OrdnerAusnahme.
 * The public constructors build the message from the resource named after this class, with the
 * folder as {0} and the name as {1}. The protected ones take a ready message, so subclasses can
 * supply their own text.
 */
using System;
using System.Text;

namespace EvtaVel.Datenlogger.Rohdaten.Dateien
{
    internal class DateiAusnahme : OrdnerAusnahme
    {
        #region Felder

        private string name;
        #endregion

        #region Konstruktoren

        public DateiAusnahme(string ordner, string name)
            : this(ordner, name, (Exception)null)
        {
        }

        public DateiAusnahme(string ordner, string name, Exception innerException)
            : this(ordner, name, GetMessage(ordner, name), innerException)
        {
        }

        protected DateiAusnahme(string ordner, string name, string message)
            : this(ordner, name, message, null)
        {
        }

        protected DateiAusnahme(string ordner, string name, string message, Exception innerException)
            : base(ordner, message, innerException)
        {
            this.name = name;
        }
        #endregion

        #region Eigenschaften
        public string Name
        {
            get
            {
                return name;
            }
        }
        #endregion

        #region Membermethoden

        private static string GetMessage(string ordner, string name)
        {
            return string.Format(Texte.Status.GetString(typeof(DateiAusnahme).Name), ordner, name);
        }
        #endregion
    }
}
