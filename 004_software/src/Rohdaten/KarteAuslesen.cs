/*
 * Reads a card's folder: both header files are read, the more recent usable header is chosen with
 * Kopf.SucheAktuelleren and handed to the card, and failures are raised as KarteAuslesenAusnahme
 * bound to the report.
 */
using System;
using EvtaVel.Datenlogger.Rohdaten;
using EvtaVel.Datenlogger.Rohdaten.Sektoren;
using EvtaVel.Datenlogger.Rohdaten.Dateien;
using TeleUtilities;

namespace EvtaVel.Datenlogger.Rohdaten
{
	internal class KarteAuslesen : KarteBehandeln
	{
		protected override string Titel { get { return Texte.Status.GetString(typeof(KarteAuslesen).Name); } }

		public KarteAuslesen(string ordner) : base( new _Karte(ordner) ) { }

		#region overrides

		protected override void KopfdateienPrüfen()
		{
			Sektoren.Kopf kopfO = KopfsektorAusKopfdatei( true );
			Sektoren.Kopf kopfK = KopfsektorAusKopfdatei( false );

			Sektoren.Kopf kopf = Sektoren.Kopf.SucheAktuelleren(kopfO, kopfK);
			// Null means no usable header was found; the message is recorded in the report and
			// then the same exception is thrown, which stops the read before Karte.SetDaten.
			if(kopf == null)
			{
				Exception exception = new OrdnerKopfdateienAusnahme( Karte.Ordner );
				Report.AddFehler( exception.Message );
				throw exception;
			}
			Karte.SetDaten( kopf );
		}

		protected override KarteBehandelnAusnahme GetAusnahme() { return new KarteAuslesenAusnahme( Report ); }
		protected override KarteBehandelnAusnahme GetAusnahme(Exception innerException) { return new KarteAuslesenAusnahme( Report, innerException ); }

		#endregion overrides

	}
}
