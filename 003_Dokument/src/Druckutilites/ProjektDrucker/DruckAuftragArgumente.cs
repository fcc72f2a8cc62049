/*
 * Event arguments for one print pass: the Graphics to draw on, current page and page count, a Free
 * rectangle and two flags, all held as plain read/write properties.
 */
using System;
using System.Drawing;

namespace DruckUtilities.ProjektDrucker
{
    public class DruckAuftragArgumente : EventArgs
    {
        private Graphics ausgabe = null;
        /// <summary>
        /// Starts at the origin with int.MaxValue width and height, so the area has no practical
        /// bound until a handler sets it.
        /// </summary>
        private Rectangle free = new Rectangle(0, 0, int.MaxValue, int.MaxValue);
        private int seite = 0;
        private int anzahlSeiten = 0;
        /// <summary>
        /// Both flags start true, and nothing here resets them.
        /// </summary>
        private bool vorbehandlung = true;
        private bool neueSeite = true;

        public DruckAuftragArgumente()
        { }

        public Graphics Ausgabe
        {
            get { return ausgabe; }
            set { ausgabe = value; }
        }

        public int Seite
        {
            get { return seite; }
            set { seite = value; }
        }

        public int AnzahlSeiten
        {
            get { return anzahlSeiten; }
            set { anzahlSeiten = value; }
        }

        public Rectangle Free
        {
            get { return free; }
            set { free = value; }
        }

        public bool Vorbehandlung
        {
            get { return this.vorbehandlung; }
            set { vorbehandlung = value; }
        }

        public bool NeueSeite
        {
            get { return this.neueSeite; }
            set { neueSeite = value; }
        }

    }
}
