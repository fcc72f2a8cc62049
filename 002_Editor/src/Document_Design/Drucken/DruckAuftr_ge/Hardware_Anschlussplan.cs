/*
 * Print job definition for a project that supplies only its name, its Flag and its multi-page
 * setting, with no printing steps overridden. The shorter constructors forward to the full one,
 * which takes the resource string as name when none is given. Flag is on when the documentation
 * settings select everything or HardwareAnschlussplan.
 */
#region Using directives

using DruckUtilities.ProjektDrucker;
using System.Resources;
using EvtaVel;

#endregion
namespace ZenlaDor.DruckAufträge
{
	public class HardwareAnschlussplan:DruckAuftrag
	{
		private IProjekt projekt;
		private string name;
		public HardwareAnschlussplan(IProjekt p):this(p,null,null)
		{
		}	
		public HardwareAnschlussplan(IProjekt p, string name):this(p,name,null)
		{
		}	
		public HardwareAnschlussplan(IProjekt p, DruckAuftrag[] untergeordnete):this(p,null,untergeordnete)
		{
		}	
		public HardwareAnschlussplan(IProjekt p, string name, DruckAuftrag[] untergeordnete):base(untergeordnete)
		{
			projekt = p;
			if (name == null)
				this.name=Form1.res.GetString("DruckauftragHardwareAnschlussplan");
			else
				this.name = name;
		}
		public override bool Flag
		{
			get
			{
				return projekt.Eigenschaften.Dokumentation.Alles || projekt.Eigenschaften.Dokumentation.HardwareAnschlussplan;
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
	}
}
