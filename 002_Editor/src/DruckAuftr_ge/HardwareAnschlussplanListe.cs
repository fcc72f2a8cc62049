/*
 * Builds the printout of the hardware connection plan. BeginDruck fills a fresh Drucker list with
 * one three-column table taken from the project's connection plan strings, followed by one text
 * block for each non-empty line of the accompanying text. Nothing is added when the table has no
 * rows. DruckeSeite then walks that list page by page from AktEintrag, so BeginDruck must run
 * first.
 */
using System;
using System.Text;
using EvtaVel;
using DruckUtilities;
using DruckUtilities.ProjektDrucker;
using ZenlaDor.DruckAufträge.Grundformen;

namespace ZenlaDor.DruckAufträge
{
	public class HardwareAnschlussplanListe : DruckAuftrag
	{
		#region private fields

		private IProjekt projekt;
		private string name;
		private Drucker liste;
		#endregion

		#region construction

		public HardwareAnschlussplanListe( IProjekt p )
			: this( p, null,  null )
		{
		}

		public HardwareAnschlussplanListe( IProjekt p, string name )
			: this( p, name, null )
		{
		}

		public HardwareAnschlussplanListe( IProjekt p, DruckAuftrag[] untergeordnete )
			: this( p, null, untergeordnete )
		{ 
		}

		/// <summary>
		/// When no name is given, the name falls back to a localized resource string.
		/// </summary>
		public HardwareAnschlussplanListe( IProjekt p, string name, DruckAuftrag[] untergeordnete )
			: base( untergeordnete )
		{
			projekt = p;
			if( name == null )
				this.name = Form1.res.GetString("DruckauftragHardwareAnschlussplanListe");
			else
				this.name = name;
		}
		#endregion

		#region properties
		public override bool Flag
		{
			get
			{
				// Always true, so this job does not depend on any project setting.
				return true;
			}
		}
		public override bool AutoMehrseitig
		{
			get
			{
				return true;
			}
		}
		public override string Name
		{
			get
			{
				return name;
			}
		}

		protected override object StartEintrag
		{
			get
			{
				// Before BeginDruck has built the list this is null, and printing then has no
				// entries.
				object aktEintrag = null;
				if( liste != null )
				{
					aktEintrag = liste.Liste.ErsterAuftrag;
				}
				return aktEintrag;
			}
		}
		#endregion

		#region methods
		public override void BeginDruck()
		{
			base.BeginDruck();
			liste = new Drucker();
            string text;
            string[,] daten = projekt.GetAnschlußplanStrings(out text);
            // With zero rows the list stays empty, and DruckeSeite returns false at once.
            if (daten.GetLength(0) > 0)
			{
                liste.Liste.Add(new StringTabelle( name, daten, new StringTabelle.Spalte(Form1.res.GetString("DruckauftragHardwareAnschlussplanEinAusgang"), 2, 0),
                                                                new StringTabelle.Spalte(Form1.res.GetString("DruckauftragHardwareAnschlussplanKlemme"), 1, 1),
																new StringTabelle.Spalte(Form1.res.GetString("DruckauftragHardwareAnschlussplanBeschreibung"), 3, 2) ) );
                // Splits on CRLF, CR or LF and drops empty entries, so blank lines produce no text
                // blocks.
                string[] lines = text.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string line in lines)
                    liste.Liste.Add(new Textblock(line));
            }
			// Starts each print run at the list's first entry.
			AktEintrag = StartEintrag; // erster Eintrag
		}

		protected override bool DruckeSeite( DruckAuftragArgumente args )
		{
			DruckAuftrag auftrag = AktEintrag as DruckAuftrag;

			// Prints entries in order until one of them returns true from DruckeAuftrag. That
			// entry stays current, so the next call resumes with it.
			while( auftrag != null )
			{				
				if( auftrag.DruckeAuftrag( args ) )
					break;
				auftrag = auftrag.Nächster;
			}
			AktEintrag = auftrag;
			// True means an entry is still pending, so another page is needed.
			if( AktEintrag != null )
				return true;
			else
				return false;
		}
		#endregion
	}
}
