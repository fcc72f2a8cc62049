/*
 * Component that prints a DruckAuftrag tree through a private PrintDocument subclass. At
 * BeginPrint it picks the first top-level job whose Flag is true, or else StandardAuftrag, and
 * resets the shared args. Each PrintPage call goes through DruckeAuftrag, which draws the page
 * job, lets the current job draw, and then advances through children, siblings and the next
 * top-level job. Jobs with AutoMehrseitig get a counting pass first that fills AnzahlSeiten. Under
 * Mono, landscape pages are printed on swapped portrait paper and rendered as bitmaps.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Drawing = System.Drawing;
using Printing = System.Drawing.Printing;


namespace DruckUtilities.ProjektDrucker
{
	public class Drucker : Component
	{
		private class DruckDokument : DruckUtilities.DruckDokument
		{
			private Drucker drucker;
			private Printing.PageSettings querSeite;

			public DruckDokument(Drucker d) { drucker = d; }

			protected override void OnBeginPrint(System.Drawing.Printing.PrintEventArgs e)
			{
				base.OnBeginPrint(e);
				// Without an executable job or a StandardAuftrag, BeginDruck returns false and the
				// whole print is cancelled.
				e.Cancel = !drucker.BeginDruck();
				//Mono tauscht im Querformat PageBounds und das Bild der Vorschau nicht, und CUPS dreht die Folgeseiten: dort wird quer liegendes Papier im Hochformat bedruckt
				if (!e.Cancel && DefaultPageSettings.Landscape && System.Type.GetType("Mono.Runtime") != null)
				{
					// For the run, a clone with swapped paper width and height in portrait is
					// used. The original settings are kept in querSeite and restored in
					// OnEndPrint.
					querSeite = DefaultPageSettings;
					DefaultPageSettings = (Printing.PageSettings)querSeite.Clone();
					DefaultPageSettings.PaperSize = new Printing.PaperSize(querSeite.PaperSize.PaperName, querSeite.PaperSize.Height, querSeite.PaperSize.Width);
					DefaultPageSettings.Landscape = false;
				}
			}

			protected override void OnEndPrint(System.Drawing.Printing.PrintEventArgs e)
			{
				if (querSeite != null)
					DefaultPageSettings = querSeite;
				querSeite = null;
				base.OnEndPrint(e);
			}

			protected override void OnPrintPage(System.Drawing.Printing.PrintPageEventArgs e)
			{
				base.OnPrintPage (e);
				//Mono (libgdiplus) setzt Text im PostScript des Druckers falsch: dort wird die Seite als Bild mit 300 dpi gedruckt.
				if (SeitenrandKorrekturEnable && System.Type.GetType("Mono.Runtime") != null)
				{
					// PageBounds is in hundredths of an inch, so three pixels per unit gives 300
					// dpi; an 850×1100 page becomes a 2550×3300 bitmap. Correction is passed as
					// false because the drawing goes to the bitmap, not the device.
					using (Bitmap bild = new Bitmap(e.PageBounds.Width * 3, e.PageBounds.Height * 3))
					{
						using (Graphics g = Graphics.FromImage(bild))
						{
							g.Clear(Color.White);
							g.ScaleTransform(3, 3);
							e.HasMorePages = drucker.DruckeAuftrag(false, new Printing.PrintPageEventArgs(g, e.MarginBounds, e.PageBounds, e.PageSettings));
						}
						e.Graphics.DrawImage(bild, e.PageBounds);
					}
				}
				else
					e.HasMorePages = drucker.DruckeAuftrag(SeitenrandKorrekturEnable, e);
			}
		}

		private DruckDokument dokument;
		public DruckUtilities.DruckDokument Dokument
		{
			get
			{
				return dokument;
			}
		}

		private DruckListe liste;
		public DruckListe Liste
		{
			get
			{
				return liste;
			}
		}

		/// <summary>
		/// Per-print state carried across PrintPage calls: page number, page count, free rectangle,
		/// output Graphics, and the new-page and counting flags.
		/// </summary>
		private DruckAuftragArgumente args;
		private DruckAuftrag aktAuftrag;
		private DruckAuftrag standardAuftrag;
		public DruckAuftrag StandardAuftrag
		{
			get
			{
				return standardAuftrag;
			}
			set
			{
				standardAuftrag = value;
			}
		}

		public Drucker()
		{
			dokument = new DruckDokument(this);
			liste = new DruckListe(this);
			args = new DruckAuftragArgumente();
		}

		private bool BeginDruck()
		{
			aktAuftrag = liste.ErsterAusführbarerAuftrag;
			if (aktAuftrag == null)
			{
				if (StandardAuftrag == null)
					return false;
				aktAuftrag = StandardAuftrag;
			}
			aktAuftrag.BeginDruck();

			args.AnzahlSeiten = 0;
			args.Seite = 1;
			// Jobs with AutoMehrseitig get a counting pass on the first page before anything is
			// printed for real.
			args.Vorbehandlung = aktAuftrag.AutoMehrseitig;
			args.NeueSeite = true;
			return true;
		}

		private bool DruckeAuftrag(bool korrektur, Printing.PrintPageEventArgs e)
		{
			args.Ausgabe = e.Graphics;
			bool next;
			Rectangle r = e.MarginBounds;
			// For real printing, the margin rectangle is moved by the negated physical offset of
			// the printable area.
			if (korrektur)
				r.Offset(DruckDokument.SeitenrandKorrektur(args.Ausgabe));

			// The counting pass runs the page job and the current job until the job reports no
			// more pages, then does the same for each later job in Folgender order; Seite ends as
			// the total. For example, a single job returning true twice and then false gives Seite
			// 3, so AnzahlSeiten is 3.
			if (args.Vorbehandlung == true)
			{
				//Seitenzählung durchführen
				DruckAuftragArgumente myargs = args;
				myargs.Seite = 1;
				myargs.Free = r;
				DruckeSeitenauftrag(aktAuftrag, myargs);
				while (aktAuftrag.DruckeAuftrag(myargs))
				{
					myargs.Seite++;
					myargs.Free = r;
					DruckeSeitenauftrag(aktAuftrag, myargs);
				}
				while (aktAuftrag.Folgender != null)
				{
					aktAuftrag = aktAuftrag.Folgender;
					while (aktAuftrag.DruckeAuftrag(myargs))
					{
						myargs.Seite++;
						myargs.Free = r;
						DruckeSeitenauftrag(aktAuftrag, myargs);
					}
				}

				// Climbs back to the root and stores the count. Seite is set to 0 so that the next
				// increment numbers the first real page 1, and the jobs are restarted with
				// BeginDruck.
				if (aktAuftrag.Folgender == null)
				{
					while (aktAuftrag.Übergeordneter != null)
						aktAuftrag = aktAuftrag.Übergeordneter;
				}
				args.AnzahlSeiten = myargs.Seite;
				args.Seite = 0;
				args.Vorbehandlung = false;
				aktAuftrag.BeginDruck();
			}
			// Runs once per physical page: the page number advances, Free is reset to the margin
			// rectangle, and the page job is drawn before the content.
			if (args.NeueSeite == true)
			{
				args.Seite++;
				args.Free = r;
				DruckeSeitenauftrag(aktAuftrag, args);
				args.NeueSeite = false;
			}
			next = aktAuftrag.DruckeAuftrag(args);
			// True keeps the current job for the next page. Otherwise the same page continues with
			// the first child, or else with the next sibling of this job or of an ancestor, each
			// by recursion.
			if (next == true)
				args.NeueSeite = true;
			else if (aktAuftrag.Untergeordneter != null)
			{
				aktAuftrag = aktAuftrag.Untergeordneter;
				next = DruckeAuftrag(korrektur, e);
			}
			else if (aktAuftrag.Übergeordneter != null)
			{
				while (true)
				{
					if (aktAuftrag.Nächster != null)
					{
						aktAuftrag = aktAuftrag.Nächster;
						next = DruckeAuftrag(korrektur, e);
						break;
					}
					else
					{
						aktAuftrag = aktAuftrag.Übergeordneter;
						if (aktAuftrag.Übergeordneter == null)
						{
							// At the root, switching to the next top-level job with Flag true
							// resets the counters and returns true, so that job begins on a fresh
							// page. If there is no such job, next stays false and printing ends.
							if (aktAuftrag.NächsterAuftrag != null)
							{
								aktAuftrag = aktAuftrag.NächsterAuftrag;
								next = true;
								aktAuftrag.BeginDruck();
								args.AnzahlSeiten = 0;
								args.Seite = 0;
								args.Vorbehandlung = aktAuftrag.AutoMehrseitig;
								args.NeueSeite = true;
								break;
							}
						}
					}
					if (aktAuftrag.Übergeordneter == null)
						break;
				}
			}
			else if (aktAuftrag.NächsterAuftrag != null)
			{
				// A childless top-level job hands over to the next executable top-level job the
				// same way, and page numbering restarts at 1.
				aktAuftrag = aktAuftrag.NächsterAuftrag;
				next = true;
				aktAuftrag.BeginDruck();
				args.AnzahlSeiten = 0;
				args.Seite = 0;
				args.Vorbehandlung = aktAuftrag.AutoMehrseitig;
				args.NeueSeite = true;
			}
			return next;
		}

		private void DruckeSeitenauftrag(DruckAuftrag auftrag, DruckAuftragArgumente args)
		{
			if (auftrag.Seitenauftrag != null)
			{
				// Walks from the page job in Folgender order until null, ignoring each return
				// value.
				for (auftrag = auftrag.Seitenauftrag; auftrag != null; auftrag = auftrag.Folgender)
				{
					auftrag.DruckeAuftrag(args);
				}
			}
		}


	}
}
