/*
 * Holds the exceptions used while handling a card. The base type keeps the report dialog. Three
 * types derive from the folder exception, one carries no context, and one derives from the file
 * exception. Every type chains its constructors down to one that passes the message and inner
 * exception to its base. The default message is the resource text stored under the type's own
 * name, formatted with the folder and, where present, the file name.
 */
using TeleUtilities.Windows.Forms;
using Texte = EvtaVel.Datenlogger.Rohdaten.Properties.Resources;

namespace EvtaVel.Datenlogger.Rohdaten
{
    /// <summary>
    /// Keeps the report dialog of the run that failed, readable through Report.
    /// </summary>
    public class KarteBehandelnAusnahme : System.ApplicationException
    {
        private readonly ReportDialog report;

        /// <summary>
        /// The cast selects the inner-exception overload. A bare null would match both this and the
        /// string-message constructor.
        /// </summary>
        public KarteBehandelnAusnahme(ReportDialog report) : this(report, (System.Exception)null)
        {
        }

        public KarteBehandelnAusnahme(ReportDialog report, System.Exception innerException) : this(report, GetMessage(), innerException)
        {
        }

        public KarteBehandelnAusnahme(ReportDialog report, string message) : this(report, message, null)
        {
        }

        /// <summary>
        /// Every chain ends here. The report is stored after the base has taken the message and
        /// inner exception.
        /// </summary>
        public KarteBehandelnAusnahme(ReportDialog report, string message, System.Exception innerException) : base(message, innerException)
        {
            this.report = report;
        }

        public ReportDialog Report
        {
            get
            {
                return this.report;
            }
        }

        /// <summary>
        /// Subclasses that pass their own text, such as the evaluation and editing exceptions,
        /// bypass this default message.
        /// </summary>
        private static string GetMessage()
        {
            return Texte.Status.GetString(typeof(KarteBehandelnAusnahme).Name);
        }
    }

    /// <summary>
    /// Carries only a folder. The message is this type's resource text with the folder as argument
    /// 0.
    /// </summary>
    internal class OrdnerNichtGefundenAusnahme : OrdnerAusnahme
    {
        public OrdnerNichtGefundenAusnahme(string ordner) : this(ordner, (System.Exception)null)
        {
        }

        public OrdnerNichtGefundenAusnahme(string ordner, System.Exception innerException) : this(ordner, GetMessage(ordner), innerException)
        {
        }

        protected OrdnerNichtGefundenAusnahme(string ordner, string message) : this(ordner, message, null)
        {
        }

        protected OrdnerNichtGefundenAusnahme(string ordner, string message, System.Exception innerException) : base(ordner, message, innerException)
        {
        }

        private static string GetMessage(string ordner)
        {
            return string.Format(Texte.Status.GetString(typeof(OrdnerNichtGefundenAusnahme).Name), ordner);
        }
    }

    /// <summary>
    /// Same shape as the folder-not-found exception: a folder, and a message keyed by this type's
    /// name.
    /// </summary>
    internal class OrdnerKopfdateienAusnahme : OrdnerAusnahme
    {
        public OrdnerKopfdateienAusnahme(string ordner) : this(ordner, (System.Exception)null)
        {
        }

        public OrdnerKopfdateienAusnahme(string ordner, System.Exception innerException) : this(ordner, GetMessage(ordner), innerException)
        {
        }

        protected OrdnerKopfdateienAusnahme(string ordner, string message) : this(ordner, message, null)
        {
        }

        protected OrdnerKopfdateienAusnahme(string ordner, string message, System.Exception innerException) : base(ordner, message, innerException)
        {
        }

        private static string GetMessage(string ordner)
        {
            return string.Format(Texte.Status.GetString(typeof(OrdnerKopfdateienAusnahme).Name), ordner);
        }
    }

    /// <summary>
    /// Derives from the folder exception, so it carries a folder but no file name.
    /// </summary>
    internal class KarteBehandelnGeänderteKarteAusnahme : OrdnerAusnahme
    {
        public KarteBehandelnGeänderteKarteAusnahme(string ordner) : this(ordner, (System.Exception)null)
        {
        }

        public KarteBehandelnGeänderteKarteAusnahme(string ordner, System.Exception innerException) : this(ordner, GetMessage(ordner), innerException)
        {
        }

        protected KarteBehandelnGeänderteKarteAusnahme(string ordner, string message) : this(ordner, message, null)
        {
        }

        protected KarteBehandelnGeänderteKarteAusnahme(string ordner, string message, System.Exception innerException) : base(ordner, message, innerException)
        {
        }

        private static string GetMessage(string ordner)
        {
            // The folder fills argument 0 of this type's resource text.
            return string.Format(Texte.Status.GetString(typeof(KarteBehandelnGeänderteKarteAusnahme).Name), ordner);
        }
    }

    /// <summary>
    /// Has no context fields. Its default message is the resource text alone.
    /// </summary>
    internal class KarteBehandelnAbbrechenAusnahme : System.ApplicationException
    {
        public KarteBehandelnAbbrechenAusnahme() : this((System.Exception)null)
        {
        }

        public KarteBehandelnAbbrechenAusnahme(System.Exception innerException) : this(GetMessage(), innerException)
        {
        }

        /// <summary>
        /// Unlike the folder exceptions, the message constructors here are public, so callers can
        /// supply their own text.
        /// </summary>
        public KarteBehandelnAbbrechenAusnahme(string message) : this(message, null)
        {
        }

        public KarteBehandelnAbbrechenAusnahme(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        private static string GetMessage()
        {
            return Texte.Status.GetString(typeof(KarteBehandelnAbbrechenAusnahme).Name);
        }
    }

    /// <summary>
    /// Derives from the file exception, so it carries the folder and the name of the required data
    /// file.
    /// </summary>
    internal class KarteBehandelnDatendateienBenötigteDatendateiAusnahme : Dateien.DateiAusnahme
    {
        public KarteBehandelnDatendateienBenötigteDatendateiAusnahme(string ordner, string name) : this(ordner, name, (System.Exception)null)
        {
        }

        public KarteBehandelnDatendateienBenötigteDatendateiAusnahme(string ordner, string name, System.Exception innerException) : this(ordner, name, GetMessage(ordner, name), innerException)
        {
        }

        /// <summary>
        /// This message constructor is public as well, so code outside the type can override the
        /// default text.
        /// </summary>
        public KarteBehandelnDatendateienBenötigteDatendateiAusnahme(string ordner, string name, string message) : this(ordner, name, message, null)
        {
        }

        public KarteBehandelnDatendateienBenötigteDatendateiAusnahme(string ordner, string name, string message, System.Exception innerException) : base(ordner, name, message, innerException)
        {
        }

        private static string GetMessage(string ordner, string name)
        {
            // Folder and name fill arguments 0 and 1 of the resource text.
            return string.Format(Texte.Status.GetString(typeof(KarteBehandelnDatendateienBenötigteDatendateiAusnahme).Name), ordner, name);
        }
    }
}
