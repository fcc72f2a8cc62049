/*
 * Ordered collection of print jobs owned either by a Drucker (top level) or by a parent job. Add
 * appends a job and wires its sibling links; for a job-owned list it also sets the job's parent
 * link and the parent's first-child link. Clear undoes these links for every entry. The indexer
 * and the first-job getters return null instead of throwing.
 */
using System;
using System.Collections;

namespace DruckUtilities.ProjektDrucker
{
	public class DruckListe : IEnumerable
	{
		private DruckListe() { liste = new ArrayList(); }
		internal DruckListe(Drucker d) : this() { drucker = d; }
		internal DruckListe(DruckAuftrag a) : this() { auftrag = a; }

		public int Anzahl { get { return liste.Count; } }
		public DruckAuftrag ErsterAuftrag
		{
			get
			{
				if (liste.Count > 0)
					return liste[0] as DruckAuftrag;
				else
					return null;
			}
		}

		public DruckAuftrag ErsterAusführbarerAuftrag
		{
			get
			{
				// Returns the first job whose Flag is true, using NächsterAuftrag to skip the
				// others. The result is null for an empty list or when no job qualifies.
				DruckAuftrag d = ErsterAuftrag;
				if (d != null)
					if (!d.Flag)
						d = d.NächsterAuftrag;
				return d;
			}
		}

		public DruckAuftrag this[int index]
		{
			get
			{
				if (index >= 0 && index < Anzahl)
					return (DruckAuftrag)liste[index];
				else
					return null;
			}
		}

		public int Add(DruckAuftrag a)
		{
			// A job belongs to at most one list; a set Drucker or parent marks it as taken.
			if (a.Drucker != null || a.Übergeordneter != null)
				throw new Exception("Dieser Druckauftrag ist bereits einer Auflistung zugewiesen");

			a._Drucker = drucker;

			//Liste bearbeiten
			int i = liste.Add(a);

			//Nachbarn holen
			DruckAuftrag voriger = (i - 1) >= 0 ? liste[i - 1] as DruckAuftrag : null;
			DruckAuftrag nächster = (i + 1) < liste.Count ? liste[i + 1] as DruckAuftrag : null;

			//Referenzen in allen DruckAufträgen aktualisieren
			if (voriger != null)
			{
				a._Voriger = voriger;
				voriger._Nächster = a;
			}
			else 
				a._Voriger = null;
			if (nächster != null)
			{
				a._Nächster = nächster;
				nächster._Voriger = a;
			}
			else
				a._Nächster = null;

			//Referenz zu übergeordnetem DruckAuftrag und umgekehrt eintragen
			if (auftrag != null)
			{
				a._Übergeordneter = auftrag;
				// Only the first child is stored on the parent; the other children are reached
				// through Nächster.
				if (i == 0)
					auftrag._Untergeordneter = a;
			}
			return i;
		}

		public void Clear()
		{
			// Entries are unlinked so they can be added to another list afterwards.
			foreach (DruckAuftrag a in liste)
			{
				a._Drucker = null;
				a._Übergeordneter = null;
				a._Voriger = null;
				a._Nächster = null;
			}
			if (auftrag != null)
				auftrag._Untergeordneter = null;
			liste.Clear();
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return liste.GetEnumerator();
		}


		private Drucker drucker;
		private DruckAuftrag auftrag;
		private ArrayList liste;
	}
}
