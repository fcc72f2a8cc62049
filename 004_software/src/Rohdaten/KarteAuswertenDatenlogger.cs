/*
 * Evaluates the data files of a card. Every file slot is visited in order, its data header sector
 * is read (original first, copy as fallback) and checked against the card, then its data sectors
 * are checked against the current session and their elements added to it. The sitzung field
 * carries a session across files, so consecutive files with the same application ID and CPU serial
 * number land in one session. Faults in single headers or sectors become report warnings rather
 * than aborting, and CheckAbbruch is polled after each file, header read and sector. Reset has to
 * run before evaluation, since it creates the result object that daten casts to.
 */
using System;
using EvtaVel.Datenlogger.Rohdaten.Dateien;
using EvtaVel.Datenlogger.Rohdaten.Sektoren;

namespace EvtaVel.Datenlogger.Rohdaten
{
	internal class KarteAuswertenDatenlogger : KarteAuswerten
	{
		/// <summary>
		/// Session currently being filled; null means the next valid header opens a new one.
		/// </summary>
		private KarteDatenAuswertungDatenlogger.Sitzung sitzung = null;

		public KarteAuswertenDatenlogger(_Karte karte) : base( karte ) { }

		/// <summary>
		/// Null if Daten holds another type, for example before Reset has run.
		/// </summary>
		private KarteDatenAuswertungDatenlogger daten { get { return Daten as KarteDatenAuswertungDatenlogger; } }
		protected override ZuÖffnendeDatendateien ZuÖffnendeDatendateien { get { return EvtaVel.Datenlogger.Rohdaten.ZuÖffnendeDatendateien.Benutzte; } }

		#region overrides

		public override void Reset()
		{
			base.Reset();
			Daten = new KarteDatenAuswertungDatenlogger( Karte );
			sitzung = null;
		}

		protected override void DatendateienBehandeln()
		{
			base.DatendateienBehandeln();
			// The index is zero-based, while file names and IndexDatei use index + 1.
			for(ushort Datendateiindex = 0; Datendateiindex < Datendateien.Length; Datendateiindex++)
			{
				DatendateiBehandeln(Datendateiindex);
				CheckAbbruch();
			}

			// Cleared so that no file name remains shown after the last file.
			Dateiname = null;
		}

		#endregion overrides
		
		#region private

		#region Datendateien

		/// <summary>
		/// Updates the progress fields for the slot even when the file is missing, reporting zero
		/// sectors and returning false; for example, slot 0 with no file shows the name for file 1.
		/// </summary>
		private bool DatendateiBehandeln(ushort index)
		{
			bool behandelt = false;
			if(index>Datendateien.Length)
			{
				Dateiname = Dateien.Daten.GetName((ushort) (index + 1));
				IndexDatei = (ushort)(index + 1);
				AnzahlSektoren = 0;
			}
			else
			{
				Dateien.Daten datei = Datendateien[index];
				if(datei == null)
				{
					Dateiname = Dateien.Daten.GetName((ushort) (index + 1));
					IndexDatei = (ushort)(index + 1);
					AnzahlSektoren = 0;
				}
				else
				{
					Dateiname = datei.Name;
					IndexDatei = datei.Index;
					AnzahlSektoren = datei.Sektoren;

					behandelt = DatendateiBehandeln(datei);
				}
			}
			return behandelt;
		}

		private bool DatendateiBehandeln(Dateien.Daten datei)
		{
			bool behandelt = false;

			Report.AddMeldung(datei.Name);

			Datenkopf kopf = null;
			if(kopf == null)
			{
				// A failed read returns null after a warning, so the copy is tried next.
				kopf = DatenkopfsektorAusDatendatei(datei, true);
				CheckAbbruch();
			}
			if(kopf == null)
			{
				kopf = DatenkopfsektorAusDatendatei(datei, false);
				CheckAbbruch();
			}
			// An invalid header only skips this file; DatendateienBehandeln still moves on to the
			// next slot.
			if(DatenkopfsektorPrüfen(datei, kopf))
			{
				#region Konfiguration prüfen    // see if configuration was changed from last sektor loaded
				// A header whose application ID or CPU serial number differs from the running
				// session drops that session, so a new one is opened below.
				if(sitzung != null)
				{
					if(sitzung.Applikationskennung != kopf.Applikationskennung || sitzung.CPUSeriennummer != kopf.CPUSeriennummer)
						sitzung = null;
				}
				#endregion Konfiguration prüfen
				#region leaving: Datenhandling / entering: reset data handling
				if(sitzung == null)
					sitzung = daten.Sitzungen.Add( kopf );
				else
					sitzung.Add( kopf );
				#endregion
				DatensektorenBehandeln(datei);
				behandelt = true;
			}

			return behandelt;
		}

		private Datenkopf DatenkopfsektorAusDatendatei(Dateien.Daten datei, bool original)
		{
			try
			{
				if(datei != null)
				{
					IndexSektor = Datenkopf.GetSektornummer( original );
					return new Datenkopf( datei, original );
				}
			}
			catch ( Exception exception ) { Report.AddWarnung( exception.Message ); }
			return null;
		}

		/// <summary>
		/// Checks run in order, and the first mismatch is thrown and caught here as a warning, so
		/// only one reason is reported per file. If bit 0 of DatenfileBitfeld is clear, a warning
		/// is added but the header stays valid.
		/// </summary>
		protected virtual bool DatenkopfsektorPrüfen(Dateien.Daten datei, Datenkopf kopf)
		{
			bool gültig = false;
			try
			{
				if(kopf == null)
					throw new DatendateiKopfsektorAusnahme( datei.Ordner, datei.Name );
				if(kopf.Zykluszähler != Karte.Zykluszähler)
					throw new DatendateiZykluszählerAusnahme( kopf.Datei.Ordner, kopf.Datei.Name, kopf.Zykluszähler, Karte.Zykluszähler );
				if(kopf.Datenfile != datei.Index)
					throw new DatendateiDatenfileAusnahme( kopf.Datei.Ordner, kopf.Datei.Name, kopf.Datenfile, datei.Index );
				if(kopf.KarteTyp != Karte.Typ)
					throw new DatendateiKarteTypAusnahme( kopf.Datei.Ordner, kopf.Datei.Name, kopf.KarteTyp, Karte.Typ );
				if(kopf.Applikationskennung == 0x00000000)
					throw new DatendateiApplikationskennungAusnahme( kopf.Datei.Ordner, kopf.Datei.Name, kopf.Applikationskennung );
				if(kopf.CPUSeriennummer == 0x00000000)
					throw new DatendateiCPUSeriennummerAusnahme( kopf.Datei.Ordner, kopf.Datei.Name, kopf.CPUSeriennummer );
				gültig = true;
                if(((ushort)kopf.DatenfileBitfeld & 0x0001) == 0x0000)
					Report.AddWarnung( new DatendateiTexteGeschriebenAusnahme( kopf.Datei.Ordner, kopf.Datei.Name ).Message );
            }
			catch(Exception exception)
			{
				Report.AddWarnung(exception.Message);
			}
			return gültig;
		}

		private void DatensektorenBehandeln(Dateien.Daten datei)
		{
			Sektoren.Daten sektor = null;
			Sektoren.Daten speicher = null;
			// Counts consecutive failed sectors; each sector that passes its checks resets it, and
			// three in a row end the file.
			int fehleranzahl = 0;
			datei.Sektor = 0x0002;
			while(datei.Sektor < datei.Sektoren)
			{
				IndexSektor = datei.Sektor;
				try
				{
					sektor = new Sektoren.Daten( datei );
					// A sector may also carry the session's next identifier, except while an open
					// sector is buffered in speicher.
					if(sektor.Kennung != sitzung.Kennung)
						if(sektor.Kennung != sitzung.NächsteKennung || speicher != null)
							throw new SektorKennungAusnahme( sektor.Datei.Ordner, sektor.Datei.Name, sektor.Nummer, sektor.Kennung, sitzung.Kennung );
					if(sektor.Zykluszähler != sitzung.Zykluszähler)
						throw new DatensektorZykluszählerAusnahme( sektor.Datei.Ordner, sektor.Datei.Name, sektor.Nummer, sektor.Zykluszähler, sitzung.Zykluszähler );
					if(sektor.CPUSeriennummer != sitzung.CPUSeriennummer3)
						throw new DatensektorCPUSeriennummerAusnahme( sektor.Datei.Ordner, sektor.Datei.Name, sektor.Nummer, sektor.CPUSeriennummer, sitzung.CPUSeriennummer3);
					if(sektor.GültigeElemente)
					{
						// The first open sector is held in speicher and the loop continues without
						// the error reset or CheckAbbruch. A second open sector decides which of
						// the two is used and ends the file; for example, with Anzahl 12 buffered
						// and a new sector with Anzahl 7, the buffered one is processed.
						if(sektor.Art == Sektoren.Daten.DatenArt.EinträgeOffen)
						{
							if(speicher == null)
							{
								speicher = sektor;
								sektor = null;
								continue;
							}
							if(sektor.Anzahl >= speicher.Anzahl) DatensektorBehandeln(sektor);	// bugfix remanent memory false elements
							else DatensektorBehandeln(speicher);
							sektor = null;
							speicher = null;
							break;
						}
						DatensektorBehandeln(sektor);
					}
					sektor = null;
					speicher = null;
					fehleranzahl = 0;
				}
				catch(Exception exception)
				{
					Report.AddWarnung(exception.Message);
					// With an open sector buffered, any fault processes that buffer and ends the
					// file instead of counting an error.
					if(speicher != null)
					{
						DatensektorBehandeln(speicher);
						speicher = null;
						break;
					}
					else
						fehleranzahl++;
				}
				CheckAbbruch();
				if(fehleranzahl >= 3) break;
			}

			// Covers files that end while an open sector is still buffered.
			if(speicher != null)
			{
				DatensektorBehandeln(speicher);
			}
		}

		private bool DatensektorBehandeln(Sektoren.Daten sektor)
		{
			bool behandelt = true;
			int anzahl = 0;
			foreach(Sektoren.Daten.Element element in sektor.Elemente)
			{
				DatenelementBehandeln(element);
				anzahl++;
			}
			// Passes the sector identifier to the session after all its elements; this method
			// always returns true.
			sitzung.InkrementierKennung(sektor.Kennung);
			return behandelt;
		}

		/// <summary>
		/// Wraps each raw element in its evaluation type and passes only those whose IstGültig is
		/// true to the matching hook. A text element whose Daten is null, or any other element
		/// type, yields false.
		/// </summary>
		private bool DatenelementBehandeln(Sektoren.Daten.Element datenelement)
		{
			bool behandelt = default(bool);
			if(datenelement is Sektoren.Daten.Eintrag)
			{
				KarteDatenAuswertungDatenlogger.Eintrag eintrag = new KarteDatenAuswertungDatenlogger.Eintrag( datenelement as Sektoren.Daten.Eintrag );
				if(eintrag.IstGültig)
					behandelt = EintragBehandeln( eintrag );
			}
			else if(datenelement is Sektoren.Daten.Texteintrag)
			{
				Sektoren.Daten.Texteintrag.TexteintragDaten texteintragDaten = (datenelement as Sektoren.Daten.Texteintrag).Daten;
				if(texteintragDaten is Sektoren.Daten.Texteintrag.Text)
				{
					KarteDatenAuswertungDatenlogger.Texteintrag texteintrag = new KarteDatenAuswertungDatenlogger.Texteintrag( texteintragDaten as Sektoren.Daten.Texteintrag.Text );
					if(texteintrag.IstGültig)
						behandelt = TexteintragBehandeln( texteintrag );
				}
				else if(texteintragDaten is Sektoren.Daten.Texteintrag.Projektinfo)
				{
					KarteDatenAuswertungDatenlogger.Projektinfo projektinfo = new KarteDatenAuswertungDatenlogger.Projektinfo( texteintragDaten as Sektoren.Daten.Texteintrag.Projektinfo );
					if(projektinfo.IstGültig)
						behandelt = ProjektinfoBehandeln( projektinfo );
				}
			}
			return behandelt;
		}

		/// <summary>
		/// Virtual, so a subclass can replace it; the base version adds a non-null entry to the
		/// current session and reports true. The two hooks below follow the same pattern.
		/// </summary>
		protected virtual bool EintragBehandeln(KarteDatenAuswertungDatenlogger.Eintrag element)
		{
			bool behandelt = false;
			if(element != null)
			{
				sitzung.AddEintrag( element );
				behandelt = true;
			}
			return behandelt;
		}

		protected virtual bool TexteintragBehandeln(KarteDatenAuswertungDatenlogger.Texteintrag element)
		{
			bool behandelt = false;
			if(element != null)
			{
				sitzung.AddTexteintrag( element );
				behandelt = true;
			}
			return behandelt;
		}

		protected virtual bool ProjektinfoBehandeln(KarteDatenAuswertungDatenlogger.Projektinfo element)
		{
			bool behandelt = false;
			if(element != null)
			{
				sitzung.AddProjektinfo( element );
				behandelt = true;
			}
			return behandelt;
		}

		#endregion Datendateien

		#endregion private

	}
}
