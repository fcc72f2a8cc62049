/*
 * Builds the printed hardware overview. BeginDruck fills a new Drucker list with a heading, an
 * empty row, a tree of the CPU when the project has modules, and a row with the module count.
 * DruckeSeite prints these entries in order across pages, starting from AktEintrag.
 */
using System.Text;
using EvtaVel;
using HardwareSpace;
using DruckUtilities;
using DruckUtilities.ProjektDrucker;
using ZenlaDor.DruckAufträge.Grundformen;

namespace ZenlaDor.DruckAufträge
{
	public class ÜbersichtHardware : DruckAuftrag
	{
		#region private fields

		private IProjekt projekt;
		private string name;
		private Drucker liste;
		#endregion

		#region construction

		public ÜbersichtHardware( IProjekt p )
			: this( p, null,  null )
		{
		}

		public ÜbersichtHardware( IProjekt p, string name )
			: this( p, name, null )
		{
		}

		public ÜbersichtHardware( IProjekt p, DruckAuftrag[] untergeordnete )
			: this( p, null, untergeordnete )
		{ 
		}

        public ÜbersichtHardware(IProjekt p, string name, DruckAuftrag[] untergeordnete)
			: base( untergeordnete )
		{
			projekt = p;
			if( name == null )
				this.name = Form1.res.GetString("DruckauftragUebersichthardware");
			else
				this.name = name;
		}
		#endregion

		#region properties
		public override bool Flag
		{
			get
			{
				// The job is selected when either the "all" or the "overview" documentation option
				// is set in the project.
				return projekt.Eigenschaften.Dokumentation.Alles || projekt.Eigenschaften.Dokumentation.Übersicht;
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
				object aktEintrag = null;
				// Stays null until BeginDruck has created the list.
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
            liste.Liste.Add(new Grundformen.Überschrift(name));
            liste.Liste.Add(new Grundformen.Zeile("", ""));
            // The CPU tree is added only when at least one module exists. The module count row
            // below is printed in every case, even when the count is 0.
            if (projekt.GetModulCount() > 0)
            {
                // GetCPU's result is cast to CPU, so it has to be of that type here.
                liste.Liste.Add(new Grundformen.TreeLight((CPU)projekt.GetCPU()));
            }
            liste.Liste.Add(new Grundformen.Zeile(Form1.res.GetString("DruckauftragUebersichthardwareAnzahlmodule"), projekt.GetModulCount().ToString()));
			AktEintrag = StartEintrag; // erster Eintrag
		}

		protected override bool DruckeSeite( DruckAuftragArgumente args )
		{
			DruckAuftrag auftrag = AktEintrag as DruckAuftrag;

			while( auftrag != null )
			{				
				// An entry that returns true stops the walk and remains current, so the next page
				// continues from that entry.
				if( auftrag.DruckeAuftrag( args ) )
					break;
				auftrag = auftrag.Nächster;
			}
			AktEintrag = auftrag;
			// Returns false once every entry has been printed.
			if( AktEintrag != null )
				return true;
			else
				return false;
		}
		#endregion
	}
}
