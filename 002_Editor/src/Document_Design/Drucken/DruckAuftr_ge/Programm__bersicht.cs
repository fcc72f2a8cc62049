/*
 * Prints a short program summary. BeginDruck builds a Drucker list holding a heading with the
 * job's name plus rows for the operator count and the cycle time in ms, and points AktEintrag at
 * the list's first entry. DruckeSeite then prints entries from there. BeginDruck must run first,
 * because StartEintrag is null until the list exists.
 */
#region Using directives

using DruckUtilities.ProjektDrucker;
using EvtaVel;
using ZenlaDor.DruckAufträge.Grundformen;

#endregion

namespace ZenlaDor.DruckAufträge
{
	public class ÜbersichtProgramm:DruckAuftrag
	{
		private IProjekt projekt;
		private string name;
		private Drucker liste;
		public ÜbersichtProgramm(IProjekt p):this(p,null,null)
		{
		}	
		public ÜbersichtProgramm(IProjekt p, string name):this(p,name,null)
		{
		}	
		public ÜbersichtProgramm(IProjekt p,DruckAuftrag[] untergeordnete):this(p,null,untergeordnete)
		{
		}	
		public ÜbersichtProgramm(IProjekt p, string name,DruckAuftrag[] untergeordnete):base(untergeordnete)
		{
			projekt = p;
			if (name == null)
				this.name = Form1.res.GetString("DruckauftragUebersichtprogramm");
			else
				this.name = name;
		}
		public override bool Flag
		{
			get
			{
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
				object erster = null;
				if (liste != null)
					erster = liste.Liste.ErsterAuftrag;
				return erster;
			}
		}
		public override void BeginDruck()
		{
			base.BeginDruck ();
			string s = "";
			liste = new Drucker();
			liste.Liste.Add(new Überschrift(this.Name));
            
			// The row is added in finally, so a project query that throws still yields a row
			// showing "-".
			try
			{
				s = projekt.GetOperatorCount(false).ToString();
			}
			catch
			{
				s = "-";
			}
			finally
			{
				liste.Liste.Add(new Zeile(Form1.res.GetString("DruckauftragUebersichtprogrammAnzahloperatoren"), s));
			}
			
			try
			{
				s = projekt.GetZykluszeit().ToString() + " ms";
			}
			catch
			{
				s = "-";
			}
			finally
			{
				liste.Liste.Add(new Zeile(Form1.res.GetString("DruckauftragUebersichtprogrammZykluszeit"), s));
			}

			AktEintrag = this.StartEintrag;
		}
		protected override bool DruckeSeite (DruckAuftragArgumente args)
		{
			// Walks the entries from AktEintrag through Nächster; the first whose DruckeAuftrag
			// returns true becomes the resume point and makes this return true, while running off
			// the end stores null and returns false.
			DruckAuftrag d = AktEintrag as DruckAuftrag;
			while(d != null)
			{
				if(d.DruckeAuftrag(args))
					break;
				d = d.Nächster;
			}
			//NaechstesElement
			AktEintrag = d;

			if (AktEintrag != null)
				return true;
			else 
				return false;
		}
	}
}
