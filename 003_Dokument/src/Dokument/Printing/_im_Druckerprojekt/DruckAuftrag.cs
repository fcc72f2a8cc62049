/*
 * Abstract node of a print-job tree. Each job owns a DruckListe of child jobs, and that list sets
 * the parent, first-child and sibling links through the internal setters. Folgender walks one
 * root's tree in pre-order, and NächsterAuftrag skips siblings whose Flag is false. Drucker calls
 * BeginDruck on a top-level job and then calls DruckeAuftrag once per pass, reading true as "this
 * job needs another page".
 */
using Drawing = System.Drawing;

namespace DruckUtilities.ProjektDrucker
{
	public abstract class DruckAuftrag
	{
		private DruckListe liste;

		public DruckAuftrag() : this(null) {}
		public DruckAuftrag(DruckAuftrag[] untergeordnete)
		{
			// The list is bound to this job before any children are added, so each Add makes this
			// job their parent and makes the first child its Untergeordneter.
			liste = new DruckListe(this);
			if (untergeordnete != null)
				foreach(DruckAuftrag a in untergeordnete)
					liste.Add(a);
		}

		//Bestimmt, ob der Auftrag ausgeführt wird oder nicht.
		public virtual bool Flag	{ get { return false; } }
		//Ja = Seitenanzahl wird vor dem Druck selbständig ermittelt.
		public virtual bool AutoMehrseitig	{ get { return false; } }
		//Für wenn HauptName benötigt wird.
		public virtual string Name { get { return ""; } }

		public DruckListe Liste
		{
			get	{ return liste; }
		}

		private Drucker drucker;
		internal Drucker _Drucker
		{
			set { drucker = value; }
		}
		public Drucker Drucker
		{
			get	{ return drucker; }
		}

		private object aktEintrag;
		protected object AktEintrag
		{
			get	
			{
				return aktEintrag;
			}
			set
			{
				aktEintrag = value;
			}
		}
		protected virtual object StartEintrag
		{
			get
			{
				return null;
			}
		}

		private DruckAuftrag voriger;
		internal DruckAuftrag _Voriger
		{
			set { voriger = value; }
		}
		public DruckAuftrag Voriger
		{
			get	{ return voriger; }
		}

		private DruckAuftrag nächster;
		internal DruckAuftrag _Nächster
		{
			set { nächster = value; }
		}
		public DruckAuftrag Nächster
		{
			get	{ return nächster; }
		}

		private DruckAuftrag übergeordneter;
		internal DruckAuftrag _Übergeordneter
		{
			set { übergeordneter = value; }
		}
		public DruckAuftrag Übergeordneter
		{
			get	{ return übergeordneter; }
		}

		private DruckAuftrag untergeordneter;
		internal DruckAuftrag _Untergeordneter
		{
			set { untergeordneter = value; }
		}
		public DruckAuftrag Untergeordneter
		{
			get	{ return untergeordneter; }
		}


		/// <summary>
		/// Follows sibling links past jobs whose Flag is false. With siblings A (false) then B
		/// (true) after this job, the result is B; the result is null if no sibling qualifies.
		/// </summary>
		public DruckAuftrag NächsterAuftrag
		{
			get
			{
				DruckAuftrag d = Nächster;
				if (d != null)
					while (!d.Flag)
					{
						d = d.NächsterAuftrag;
						if (d == null)
							break;
					}
				return d;
			}
		}

		/// <summary>
		/// Returns the first child if there is one, else the sibling of the nearest job on the way
		/// up that has one. It never leaves the root, so a childless root gives null.
		/// </summary>
		public DruckAuftrag Folgender
		{
			get
			{
				DruckAuftrag d = this;
				if (d.Untergeordneter != null)
					return d.Untergeordneter;
				while (d.Übergeordneter != null)
				{
					if (d.Nächster != null)
						return d.Nächster;
					else
						d = d.Übergeordneter;
				}
				return null;
			}
		}

		public DruckAuftrag Übergeordnetster
		{
			get
			{
				DruckAuftrag d = this;
				while (d.Übergeordneter != null)
					d = d.Übergeordneter;
				return d;
			}
		}


		private DruckAuftrag seitenauftrag;
		/// <summary>
		/// The getter always reads the root's field, so every job in a tree sees the same page job.
		/// The setter stores the page job on this job and makes this job its parent.
		/// </summary>
		public DruckAuftrag Seitenauftrag
		{
			get
			{
				DruckAuftrag d = this;
				while (d.Übergeordneter != null)
					d = d.Übergeordneter;
				return d.seitenauftrag;
			}
			set
			{
				seitenauftrag = value;
				seitenauftrag._Übergeordneter = this;
			}
		}


		/// <summary>
		/// The default start recurses into each child, so the whole subtree is reset.
		/// </summary>
		public virtual void BeginDruck()
		{
			if (Liste.Anzahl > 0)
				foreach(DruckAuftrag a in Liste)
					a.BeginDruck();
		}

		public virtual bool DruckeAuftrag(DruckAuftragArgumente args)
		{
			return DruckeSeite(args);
		}

		protected virtual bool DruckeSeite(DruckAuftragArgumente args)
		{
			return false;
		}

	}
}
