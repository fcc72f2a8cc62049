/*
 * Base for jobs that work on a card folder. One fixed sequence checks the folder, opens the
 * original and secondary header files and compares the more recent header with the card's cached
 * values. It then runs the subclass Behandeln step and closes the files. The three Start overloads
 * run that sequence without a dialog, under a new modal FortschrittDialog, or inside a dialog that
 * is already running, and turn failures into the exception from GetAusnahme. Cancellation is read
 * from the dialog's result and raised by CheckAbbruch between steps. A ReportDialog collects
 * messages, warnings and errors and is handed to the card when the run ends.
 */
using System;
using System.Windows.Forms;
using System.Text;

namespace EvtaVel.Datenlogger.Rohdaten
{
    using TeleUtilities.Windows.Forms;

    using EvtaVel.Datenlogger.Rohdaten.Dateien;

    internal abstract class KarteBehandeln
    {
        #region Felder

        private readonly _Karte karte;

        /// <summary>
        /// Recreated by every Reset, so each Start collects into a fresh report.
        /// </summary>
        private ReportDialog report;

        private FortschrittDialog fortschritt;

        /// <summary>
        /// Abort callback of an outer dialog, saved while this job installs its own and restored
        /// afterwards.
        /// </summary>
        private FortschrittAbbrechen basefortschrittabbrechen;

        private readonly string ordner;

        private string dateiname;

        private ushort indexdatei;

        private ushort anzahldateien;

        private long indexsektor;

        private long anzahlsektoren;

        /// <summary>
        /// Index 0 holds the original header file and index 1 the secondary one; either may be null
        /// when it could not be opened.
        /// </summary>
        private Dateien.Kopf[] kopfdateien;

        #endregion

        #region Konstruktoren

        public KarteBehandeln(_Karte karte)
        {
            this.karte = karte;

            // Copied once. Later changes to Karte.Ordner are not seen by Ordner or the progress
            // text, though other steps read Karte.Ordner directly.
            ordner = this.karte.Ordner;
        }

        #endregion

        #region Eigenschaften

        public _Karte Karte
        {
            get
            {
                return karte;
            }
        }

        protected ReportDialog Report
        {
            get
            {
                return report;
            }
        }

        protected FortschrittDialog Fortschritt
        {
            get
            {
                return fortschritt;
            }
        }

        protected virtual string Titel
        {
            get
            {
                return Texte.Status.GetString(typeof(KarteBehandeln).Name);
            }
        }

        protected virtual string Meldung
        {
            get
            {
                return string.Format(
                    "{0}\r\n{1}: {2}",
                    Titel,
                    Texte.Status.GetString("Ordner"),
                    Karte.Ordner);
            }
        }

        /// <summary>
        /// True only while a dialog exists and reports a cancel. With no dialog the run can never
        /// be cancelled.
        /// </summary>
        protected virtual bool Abbruch
        {
            get
            {
                return Fortschritt != null &&
                    Fortschritt.Resultat == FortschrittDialogResultat.Abbrechen;
            }
        }

        protected Dateien.Kopf[] Kopfdateien
        {
            get
            {
                return kopfdateien;
            }
        }

        /// <summary>
        /// Pfad zum Kartenordner.
        /// </summary>
        /// <value>
        /// <para>Typ: <see cref="string"/></para>
        /// <para>Pfad zum Kartenordner.</para>
        /// </value>
        protected string Ordner
        {
            get
            {
                return ordner;
            }
        }

        protected string Dateiname
        {
            get
            {
                return dateiname;
            }

            // Setting a file name resets all four progress counters, so counters must be set after
            // the name, not before.
            set
            {
                indexdatei = 0;
                anzahldateien = 0;
                indexsektor = 0;
                anzahlsektoren = 0;
                dateiname = value;
            }
        }

        protected ushort IndexDatei
        {
            get
            {
                return indexdatei;
            }

            set
            {
                indexdatei = value;
            }
        }

        protected ushort AnzahlDateien
        {
            get
            {
                return anzahldateien;
            }

            set
            {
                anzahldateien = value;
            }
        }

        protected long IndexSektor
        {
            get
            {
                return indexsektor;
            }

            set
            {
                indexsektor = value;
            }
        }

        protected long AnzahlSektoren
        {
            get
            {
                return anzahlsektoren;
            }

            set
            {
                anzahlsektoren = value;
            }
        }

        #endregion

        #region Methoden

        /// <summary>
        /// Clears per-run state. Because the report is replaced, the previous run's report survives
        /// only where it was handed to the card.
        /// </summary>
        public virtual void Reset()
        {
            report = new ReportDialog();
            fortschritt = null;
            basefortschrittabbrechen = null;
            kopfdateien = null;
            Dateiname = null;
            indexdatei = 0;
            anzahldateien = 0;
        }

        /// <summary>
        /// Runs synchronously with no dialog. Abbruch stays false, so CheckAbbruch never throws,
        /// and the result is either true or the wrapped exception.
        /// </summary>
        public bool Start()
        {
            Reset();
            try
            {
                Funktion();

                BehandlungFertig();
            }
            catch (Exception ex)
            {
                BehandlungAusnahme();
                throw GetAusnahme(ex);
            }
            return true;
        }

        /// <summary>
        /// The new dialog is given Funktion, the Beschreibung callback for its progress text and
        /// the Abbrechen callback. Its result after closing decides between finishing, returning
        /// false on cancel, or throwing the exception it recorded.
        /// </summary>
        public bool Start(IWin32Window owner)
        {
            Reset();
            fortschritt = new FortschrittDialog();
            fortschritt.Titel = Titel;

            fortschritt.Funktion = Funktion;
            fortschritt.Beschreibung = Beschreibung;
            Fortschritt.Abbrechen = Abbrechen;

            fortschritt.ShowDialog(owner);

            // Any result other than finished or cancelled is treated like an exception.
            switch (fortschritt.Resultat)
            {
                case FortschrittDialogResultat.Fertig:
                    BehandlungFertig();
                    break;
                case FortschrittDialogResultat.Abbrechen:
                    BehandlungAbbruch();
                    return false;
                case FortschrittDialogResultat.Ausnahme:
                default:
                    BehandlungAusnahme();
                    throw GetAusnahme(fortschritt.Ausnahme);
            }
            return true;
        }

        /// <summary>
        /// Runs inside a dialog that is already showing another job. The dialog's title gets this
        /// job's title appended, and its description and abort callback are replaced for the run
        /// and put back afterwards. A null dialog is allowed; nothing is swapped then.
        /// </summary>
        public bool Start(FortschrittDialog fortschritt)
        {
            Reset();
            string titelsave = null;
            FortschrittBeschreibung beschreibungsave = null;
            basefortschrittabbrechen = null;

            this.fortschritt = fortschritt;

            try
            {
                if (this.fortschritt != null)
                {
                    titelsave = this.fortschritt.Titel;
                    beschreibungsave = this.fortschritt.Beschreibung;
                    basefortschrittabbrechen = Fortschritt.Abbrechen;

                    // Example: an outer title "Export" becomes "Export - " followed by this job's
                    // Titel.
                    this.fortschritt.Titel = string.Format("{0} - {1}", titelsave, Titel);
                    this.fortschritt.Beschreibung = Beschreibung;
                    Fortschritt.Abbrechen = Abbrechen;
                }

                try
                {
                    Funktion();
                }
                catch (KarteBehandelnAbbrechenAusnahme)
                {
                    // A cancel exception is swallowed only when the dialog really reports a
                    // cancel; otherwise it goes on to the outer catch and is wrapped.
                    if (!Abbruch)
                    {
                        throw;
                    }
                }

                if (this.fortschritt != null)
                {
                    this.fortschritt.Titel = titelsave;
                    this.fortschritt.Beschreibung = beschreibungsave;
                    Fortschritt.Abbrechen = basefortschrittabbrechen;
                }

                // On a cancel, after BehandlungAbbruch, the cancel is passed to the outer job's
                // saved abort callback. With none saved, Application.ExitThread ends the current
                // thread's message loop instead.
                if (Abbruch)
                {
                    BehandlungAbbruch();
                    if (basefortschrittabbrechen != null)
                    {
                        basefortschrittabbrechen();
                    }
                    else
                    {
                        Application.ExitThread();
                    }
                }
                else
                {
                    BehandlungFertig();
                }
            }
            catch (Exception ex)
            {
                // Restores the outer dialog just as the normal path does, before the error is
                // wrapped.
                if (this.fortschritt != null)
                {
                    this.fortschritt.Titel = titelsave;
                    this.fortschritt.Beschreibung = beschreibungsave;
                    Fortschritt.Abbrechen = basefortschrittabbrechen;
                }

                BehandlungAusnahme();
                throw GetAusnahme(ex);
            }
            return true;
        }

        /// <summary>
        /// Each step is followed by CheckAbbruch, so a cancel takes effect at the next step
        /// boundary. On any failure the files are closed before the rethrow. If the final
        /// CheckAbbruch throws, Schließen runs a second time, which Datei.Dispose tolerates.
        /// </summary>
        private void Funktion()
        {
            try
            {
                Report.AddMeldung(Meldung);

                OrdnerPrüfen();
                CheckAbbruch();

                KopfdateienÖffnen();
                CheckAbbruch();
                KopfdateienPrüfen();
                CheckAbbruch();

                Behandeln();
                CheckAbbruch();

                Schließen();
                CheckAbbruch();
            }
            catch (Exception ex)
            {
                Schließen();

                throw ex;
            }
        }

        /// <summary>
        /// A missing folder is recorded as an error and thrown, stopping the run before any file is
        /// opened.
        /// </summary>
        protected virtual void OrdnerPrüfen()
        {
            System.IO.DirectoryInfo ordner = new System.IO.DirectoryInfo(Karte.Ordner);
            if (!ordner.Exists)
            {
                Exception ex = new OrdnerNichtGefundenAusnahme(ordner.FullName);
                Report.AddFehler(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Both header files are tried, because |= on bool evaluates its right side even when
        /// gefunden is already true. The run fails only if neither opens; a single failure is only
        /// a warning.
        /// </summary>
        protected virtual void KopfdateienÖffnen()
        {
            kopfdateien = new Dateien.Kopf[2];
            bool gefunden = false;

            gefunden |= KopfdateiÖffnen(true);
            CheckAbbruch();

            gefunden |= KopfdateiÖffnen(false);
            CheckAbbruch();

            if (!gefunden)
            {
                Exception ex = new OrdnerKopfdateienAusnahme(Karte.Ordner);
                Report.AddFehler(ex.Message);
                throw ex;
            }
            Dateiname = null;
        }

        private bool KopfdateiÖffnen(bool original)
        {
            bool ok = false;

            try
            {
                // The name is set first, so the progress text shows the file being opened.
                Dateiname = Dateien.Kopf.GetName(original);
                Kopfdateien[original ? 0 : 1] = new Dateien.Kopf(Karte.Ordner, original);
                ok = true;
            }
            catch (Exception ex)
            {
                Report.AddWarnung(ex.Message);
            }

            return ok;
        }

        /// <summary>
        /// The more recent of the two headers, as chosen by Sektoren.Kopf.SucheAktuelleren, must
        /// match the card. A mismatch or a null result is reported as a changed card.
        /// </summary>
        protected virtual void KopfdateienPrüfen()
        {
            Sektoren.Kopf kopforiginal = KopfsektorAusKopfdatei(true);
            Sektoren.Kopf kopfsekundär = KopfsektorAusKopfdatei(false);

            Sektoren.Kopf kopf = Sektoren.Kopf.SucheAktuelleren(kopforiginal, kopfsekundär);

            if (!KopfsektorPrüfen(kopf))
            {
                Exception ex = new KarteBehandelnGeänderteKarteAusnahme(Karte.Ordner);
                Report.AddFehler(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Returns null for a missing file or a read error; a read error becomes a warning. The
        /// finally clears Dateiname on every exit.
        /// </summary>
        protected Sektoren.Kopf KopfsektorAusKopfdatei(bool original)
        {
            try
            {
                Dateien.Kopf kopfdatei = Kopfdateien[original ? 0 : 1];
                if (kopfdatei != null)
                {
                    Dateiname = kopfdatei.Name;
                    Report.AddMeldung(kopfdatei.Name);
                    return new Sektoren.Kopf(kopfdatei);
                }
            }
            catch (Exception ex)
            {
                Report.AddWarnung(ex.Message);
            }
            finally
            {
                Dateiname = null;
            }
            return null;
        }

        /// <summary>
        /// Compares each field cached in Karte with the header and stops at the first difference; a
        /// null header fails. Dates are compared through _Datum.Equals after casting the header
        /// values.
        /// </summary>
        protected virtual bool KopfsektorPrüfen(Sektoren.Kopf kopf)
        {
            if (kopf == null)
            {
                return false;
            }

            if (Karte.Defekt != kopf.KarteDefekt)
            {
                return false;
            }

            if (Karte.AndererKopfsektorDefekt != kopf.AndererKopfsektorDefekt)
            {
                return false;
            }

            if (Karte.AnzahlDatenDateien != kopf.AnzahlDatenDateien)
            {
                return false;
            }

            if (Karte.GrößeDatenDatei != kopf.GrößeDatenDatei)
            {
                return false;
            }

            if (Karte.AnzahlFreieSektoren != kopf.AnzahlFreieSektoren)
            {
                return false;
            }

            if (Karte.Hauptindex != kopf.Hauptindex)
            {
                return false;
            }

            if (Karte.IndexZähler != kopf.IndexZähler)
            {
                return false;
            }

            if (Karte.Zykluszähler != kopf.Zykluszähler)
            {
                return false;
            }

            if (Karte.CPUSeriennummer != kopf.CPUSeriennummer)
            {
                return false;
            }

            if (Karte.Applikationskennung != kopf.Applikationskennung)
            {
                return false;
            }

            if (!_Datum.Equals(Karte.Datum, (_Datum)kopf.Datum))
            {
                return false;
            }

            if (!_Datum.Equals(Karte.Formatierungsdatum, (_Datum)kopf.Formatierungsdatum))
            {
                return false;
            }

            if (Karte.Format != kopf.KarteFormat)
            {
                return false;
            }

            if (Karte.Bitfeld != kopf.KarteBitfeld)
            {
                return false;
            }

            if (Karte.Typ != kopf.KarteTyp)
            {
                return false;
            }

            if (Karte.Befehlssatz != kopf.KarteBefehlssatz)
            {
                return false;
            }
            // The stored pin is decrypted with key ((IndexZähler & 6) >> 1) + 1 before the
            // comparison. For example, IndexZähler 2 gives 2 & 6 = 2, shifted to 1, so the key is
            // 2.
            if (Karte.PinCode != _Karte.PinCodeEntschlüsseln(kopf.PinCode, (byte)(((kopf.IndexZähler & 6) >> 1) + 1)))
            {
                return false;
            }

            if (Karte.ZahlenAuslassen != kopf.ZahlenAuslassen)
            {
                return false;
            }

            if (Karte.AnzahlWorte != kopf.AnzahlWorte)
            {
                return false;
            }

            if (Karte.PolynomStart != kopf.PolynomStart)
            {
                return false;
            }

            if (Karte.PolynomOffset != kopf.PolynomOffset)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Step for subclasses, run after the header check and before Schließen.
        /// </summary>
        protected virtual void Behandeln()
        {
        }

        /// <summary>
        /// Dateiname is set for each file, so the progress text shows which file is being closed.
        /// </summary>
        protected virtual void Schließen()
        {
            if (Kopfdateien != null)
            {
                foreach (Datei datei in Kopfdateien)
                {
                    if (datei != null)
                    {
                        Dateiname = datei.Name;
                        datei.Dispose();
                    }
                }
            }
            Dateiname = null;
        }

        /// <summary>
        /// Hands the run's report to the card after success. BehandlungAusnahme does the same after
        /// a failure; BehandlungAbbruch does not.
        /// </summary>
        protected virtual void BehandlungFertig()
        {
            Karte.Report = Report;
        }

        protected virtual void BehandlungAbbruch()
        {
        }

        protected virtual void BehandlungAusnahme()
        {
            Karte.Report = Report;
        }

        /// <summary>
        /// Builds up to three lines: the folder, then the file, then the sector. The file line gets
        /// "(index/count)" only when both values are above zero, and the sector line appears only
        /// under the same rule. Example: file 2 of 5 at sector 10 of 100 gives "(2/5)" and
        /// "10/100". The labels come from Texte.Status.
        /// </summary>
        protected virtual string Beschreibung()
        {
            string text = "";

            if (Ordner != null)
            {
                text += string.Format("{0}: {1}", Texte.Status.GetString("Ordner"), Ordner);
            }

            if (Dateiname != null)
            {
                text += string.Format("\r\n{0}: {1}", Texte.Status.GetString("Datei"), Dateiname);
                if (IndexDatei > 0 && AnzahlDateien > 0)
                {
                    text += string.Format(" ({0}/{1})", IndexDatei, AnzahlDateien);
                }

                if (IndexSektor > 0 && AnzahlSektoren > 0)
                {
                    text += string.Format("\r\n{0}: {1}/{2}", Texte.Status.GetString("Sektor"), IndexSektor, AnzahlSektoren);
                }
            }
            return text;
        }

        /// <summary>
        /// Abort callback handed to the dialog; it does nothing here.
        /// </summary>
        protected virtual void Abbrechen()
        {
        }

        /// <summary>
        /// Records the cancel as a message, not an error, then throws so Funktion unwinds and
        /// closes the files.
        /// </summary>
        protected virtual void CheckAbbruch()
        {
            if (Abbruch)
            {
                Exception ex = new KarteBehandelnAbbrechenAusnahme();
                Report.AddMeldung(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Subclasses override both overloads to wrap failures in their own exception type; the
        /// report travels with the exception.
        /// </summary>
        protected virtual KarteBehandelnAusnahme GetAusnahme()
        {
            return new KarteBehandelnAusnahme(Report);
        }

        protected virtual KarteBehandelnAusnahme GetAusnahme(Exception innerException)
        {
            return new KarteBehandelnAusnahme(Report, innerException);
        }
        #endregion
    }
}
