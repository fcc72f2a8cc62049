/*
 * Extends the card job with the folder's data files. Behandeln opens them in the way
 * ZuÖffnendeDatendateien chooses, then checks that every index listed in
 * IndexBenötigteDatendateien was opened, then runs the subclass's DatendateienBehandeln. Data
 * files sit in an array sized to the card's data file count and are addressed by 1-based index.
 * Schließen disposes them after the header files.
 */
using System;

namespace EvtaVel.Datenlogger.Rohdaten
{
    using EvtaVel.Datenlogger.Rohdaten.Dateien;

    internal abstract class KarteBehandelnDatendateien : KarteBehandeln
    {
        #region Felder

        /// <summary>
        /// The slot at index - 1 holds data file index; slots for unopened files stay null.
        /// </summary>
        private Daten[] datendateien;

        #endregion

        #region Konstruktoren

        public KarteBehandelnDatendateien(_Karte karte)
            : base(karte)
        {
        }
        #endregion

        #region Eigenschaften

        protected Daten[] Datendateien
        {
            get
            {
                return datendateien;
            }
        }

        protected virtual ZuÖffnendeDatendateien ZuÖffnendeDatendateien
        {
            get
            {
                return ZuÖffnendeDatendateien.Keine;
            }
        }

        /// <summary>
        /// By default no file is required, so DatendateienPrüfen checks nothing.
        /// </summary>
        protected virtual ushort[] IndexBenötigteDatendateien
        {
            get
            {
                return new ushort[0];
            }
        }
        #endregion

        #region Methoden

        public override void Reset()
        {
            base.Reset();
            datendateien = null;
        }

        protected override void Behandeln()
        {
            base.Behandeln();
            DatendateienÖffnen();
            CheckAbbruch();

            DatendateienPrüfen();
            CheckAbbruch();

            DatendateienBehandeln();
            CheckAbbruch();
        }

        protected virtual void DatendateienÖffnen()
        {
            // The array length and the progress count both come from the card. A count of 0 gives
            // an empty array and opens nothing.
            datendateien = new Daten[Karte.AnzahlDatenDateien];
            AnzahlDateien = Karte.AnzahlDatenDateien;

            switch (ZuÖffnendeDatendateien)
            {
                // Opens only the listed indexes; a null list opens none.
                case ZuÖffnendeDatendateien.Benötigte:
                    if (IndexBenötigteDatendateien != null)
                    {
                        foreach (ushort index in IndexBenötigteDatendateien)
                        {
                            DatendateiÖffnen(index);
                            CheckAbbruch();
                        }
                    }
                    break;
                case ZuÖffnendeDatendateien.Benutzte:
                    // A Hauptindex of 0 falls through to opening all files. Otherwise files 1 to
                    // Hauptindex are opened; for example, Hauptindex 3 opens files 1, 2 and 3.
                    if (Karte.Hauptindex == 0)
                    {
                        goto case ZuÖffnendeDatendateien.Alle;
                    }

                    for (ushort index = 1; index <= Karte.Hauptindex; index++)
                    {
                        DatendateiÖffnen(index);
                        CheckAbbruch();
                    }
                    break;
                case ZuÖffnendeDatendateien.Alle:
                    for (ushort index = 1; index <= Karte.AnzahlDatenDateien; index++)
                    {
                        DatendateiÖffnen(index);
                        CheckAbbruch();
                    }
                    break;
                case ZuÖffnendeDatendateien.Keine:
                    break;
            }
            Dateiname = null;
        }

        private bool DatendateiÖffnen(ushort index)
        {
            bool ok = false;

            try
            {
                Dateiname = Daten.GetName(index);

                // Indexes outside 1..AnzahlDatenDateien are skipped with no warning and leave ok
                // false. Open failures, such as a wrong length, become warnings.
                if (index >= 1 && index <= Karte.AnzahlDatenDateien)
                {
                    // The expected length is GrößeDatenDatei sectors times Sektor.länge bytes; for
                    // example, 8 sectors means 8 × länge bytes. A file of any other size fails
                    // Datei's length check.
                    Datendateien[index - 1] = new Daten(Karte.Ordner, index, Karte.GrößeDatenDatei * Sektoren.Sektor.länge);
                    ok = true;
                }
            }
            catch (Exception ex)
            {
                Report.AddWarnung(ex.Message);
            }

            return ok;
        }

        /// <summary>
        /// Only the required indexes are checked, whichever mode opened the files.
        /// </summary>
        protected virtual void DatendateienPrüfen()
        {
            if (IndexBenötigteDatendateien != null)
            {
                foreach (ushort index in IndexBenötigteDatendateien)
                {
                    DatendateiPrüfen(index);
                }
            }
            Dateiname = null;
        }

        /// <summary>
        /// Unlike opening, a missing or out-of-range required file is an error that stops the run;
        /// it is recorded before being rethrown. The method returns true or throws.
        /// </summary>
        private bool DatendateiPrüfen(ushort index)
        {
            bool ok = false;

            try
            {
                Dateiname = Daten.GetName(index);
                if (index < 1 || index > Karte.AnzahlDatenDateien)
                {
                    throw new KarteBehandelnDatendateienBenötigteDatendateiAusnahme(Karte.Ordner, Dateiname);
                }

                if (Datendateien[index - 1] == null)
                {
                    throw new KarteBehandelnDatendateienBenötigteDatendateiAusnahme(Karte.Ordner, Dateiname);
                }
                ok = true;
            }
            catch (Exception ex)
            {
                Report.AddFehler(ex.Message);
                throw ex;
            }

            return ok;
        }

        protected virtual void DatendateienBehandeln()
        {
        }

        /// <summary>
        /// The base closes the header files first, then the data files are disposed.
        /// </summary>
        protected override void Schließen()
        {
            base.Schließen();
            if (Datendateien != null)
            {
                foreach (Datei datei in Datendateien)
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
        #endregion
    }
}
