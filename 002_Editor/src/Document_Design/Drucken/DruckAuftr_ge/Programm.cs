/*
 * Print job definition for the project program, keyed to the Programm documentation setting or
 * Alles. Its name defaults to a resource string when none is given, and the shorter constructors
 * forward to the full one. BeginDruck only defers to the base class, and DruckeSeite returns false
 * without printing anything.
 */
#region Using directives

using DruckUtilities.ProjektDrucker;
using EvtaVel;
using ZenlaDor.DruckAufträge.Grundformen;

#endregion

namespace ZenlaDor.DruckAufträge
{
	public class Programm : DruckAuftrag
	{
		private IProjekt projekt;
		private string name;

		public Programm(IProjekt p):this(p,null,null)
		{
		}
		public Programm(IProjekt p, string name):this(p,name,null)
		{
		}
		public Programm(IProjekt p,DruckAuftrag[] untergeordnete):this(p,null,untergeordnete)
		{
		}
		public Programm(IProjekt p, string name,DruckAuftrag[] untergeordnete):base(untergeordnete)
		{
			projekt = p;
			if (name == null)
				this.name = Form1.res.GetString("DruckauftragProgramm");
			else
				this.name = name;
		}
		public override bool Flag
		{
			get
			{
				return projekt.Eigenschaften.Dokumentation.Alles || projekt.Eigenschaften.Dokumentation.Programm;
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

		public override void BeginDruck ()
		{
			base.BeginDruck ();
		}

		protected override bool DruckeSeite (DruckAuftragArgumente args)
		{
			return false;
		}
	}
}
