/*
 * Base of the folder and file exceptions here: an ApplicationException that keeps the folder path.
 * The message comes from the Texte.Status resource named after the class, with the folder as {0}.
 * The protected constructors accept a finished message, so derived exceptions keep the folder
 * while using their own text.
 */
using System;
using System.Text;

namespace EvtaVel.Datenlogger.Rohdaten
{
    internal class OrdnerAusnahme : ApplicationException
    {
        #region Felder

        private string ordner;
        #endregion

        #region Konstruktoren

        public OrdnerAusnahme(string ordner)
            : this(ordner, (Exception)null)
        {
        }

        public OrdnerAusnahme(string ordner, Exception innerException)
            : this(ordner, GetMessage(ordner), innerException)
        {
        }

        protected OrdnerAusnahme(string ordner, string message)
            : this(ordner, message, null)
        {
        }

        protected OrdnerAusnahme(string ordner, string message, Exception innerException)
            : base(message, innerException)
        {
            this.ordner = ordner;
        }
        #endregion

        #region Eigenschaften

        public string Ordner
        {
            get
            {
                return ordner;
            }
        }
        #endregion

        #region Methoden

        private static string GetMessage(string ordner)
        {
            return string.Format(Texte.Status.GetString(typeof(OrdnerAusnahme).Name), ordner);
        }
        #endregion
    }
}
