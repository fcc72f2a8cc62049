/*
 * Exception for a failed card read that carries the report dialog along with its message; when no
 * message is passed, the text is taken from the Texte.Status resources under this class name.
 */
using System;
using System.Text;
using TeleUtilities.Windows.Forms;

namespace EvtaVel.Datenlogger.Rohdaten
{
	public class KarteAuslesenAusnahme : KarteBehandelnAusnahme
	{
		#region Konstruktion

		/// <summary>
		/// The cast on null picks the Exception overload, since a bare null would be ambiguous with
		/// the string overload.
		/// </summary>
		public KarteAuslesenAusnahme(ReportDialog report) : this(report, (System.Exception)null ) { }
		public KarteAuslesenAusnahme(ReportDialog report, System.Exception innerException) : this( report, GetMessage(), innerException ) { }
		public KarteAuslesenAusnahme(ReportDialog report, string message) : this( report, message, null ) { }
		public KarteAuslesenAusnahme(ReportDialog report, string message, System.Exception innerException)
			: base( report, message, innerException ) { }

		#endregion Konstruktion

		#region private

		private static string GetMessage() { return Texte.Status.GetString( typeof( KarteAuslesenAusnahme ).Name ); }

		#endregion private
	}
}
