/*
 * Lays out and draws a framed title block along the bottom edge of the free print area, filled
 * from the project's properties, then shrinks that area to what lies above it. The constructors
 * set the name and, once, the fonts, pens, string formats and fixed label texts. Each
 * DruckeAuftrag call refills the per-page texts, computes every rectangle measured from the top of
 * args.Free, shifts them all down by one amount, and draws only when args.Vorbehandlung is false.
 * The rectangles are shared fields placed relative to earlier ones, so the order in which they are
 * computed matters.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;

using DruckUtilities.ProjektDrucker;

namespace ZenlaDor.DruckAufträge
{
	public class Kopf : DruckAuftrag
	{
		#region Instanzdaten

		/// <summary>
		/// Supplies the title, version, company, editor, date and logo read on every DruckeAuftrag
		/// call.
		/// </summary>
		private EvtaVel.IProjekt projekt;

		private string name;

		private Brush brushBlack;
		private Pen penRahmen1;
		private Pen penRahmen3;
		private Pen penTextRahmen;
		private Font fontKopf;
		private Font fontText;
		private Font fontAuftrag;
		private Font fontTitel;
		private StringFormat sfNormal;
		private StringFormat sfZentriert;

		/// <summary>
		/// Width is always the full width of args.Free; the height is known only after the bottom
		/// table row has been placed.
		/// </summary>
		private Size szKopf;

		private Rectangle rTitelText;
		private string sTitelText;
		private Rectangle rAuftrag;
		private string sAuftrag;
		private Rectangle rTitel;
		private string sTitel;

		private Rectangle rVersionText;
		private string sVersionText;
		private Rectangle rVersion;
		private string sVersion;

		private Rectangle rSeiteText;
		private string sSeiteText;
		private Rectangle rSeite;
		private string sSeite;

		private Rectangle rTabA1;
		private Rectangle rTabB1;
		private Rectangle rTabC1;
		private Rectangle rTabA2;
		private Rectangle rTabB2;
		private Rectangle rTabC2;
		private Rectangle rTabA3;
		private Rectangle rTabB3;
		private Rectangle rTabC3;
		private string sTabA1;
		private string sTabB1;
		private string sTabC1;
		private string sTabA2;
		private string sTabB2;
		private string sTabC2;
		private string sTabA3;
		private string sTabB3;
		private string sTabC3;

		private Rectangle rFirmaText;
		private string sFirmaText;
		private Rectangle rFirma;
		private string sFirma;

		/// <summary>
		/// Outer thick frame of the block, starting 2 px above and left of rTitelText; the grid
		/// lines are drawn inside it.
		/// </summary>
		private Rectangle rGitternetz;

		#endregion

		#region öffentliche Schnittstelle

		public Kopf(EvtaVel.IProjekt p)
			: this(p, null, null)
		{ }

		public Kopf(EvtaVel.IProjekt p, string name)
			: this(p, name, null)
		{ }

		public Kopf(EvtaVel.IProjekt p, DruckAuftrag[] untergeordnete)
			: this(p, null, untergeordnete)
		{ }

		/// <summary>
		/// All other constructors chain here, so a null name always falls back to the resource
		/// text.
		/// </summary>
		public Kopf(EvtaVel.IProjekt p, string name, DruckAuftrag[] untergeordnete)
			: base(untergeordnete)
		{
			projekt = p;
			if (name == null)
				this.name = EvtaVel.Form1.res.GetString("DruckauftragKopf");
			else
				this.name = name;

			InitialisiereFelder();
		}

        public override bool Flag
		{
			get
			{
				return true;
			}
		}

        public override bool AutoMehrseitig
		{
			get
			{
				return false;
			}
		}

		public override string Name
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// Label texts come from resources and stay fixed; the empty ones are overwritten per page
		/// in DruckeAuftrag, and sTabA1, sTabB3, sTabC3 and sTabA3 stay empty.
		/// </summary>
		private void InitialisiereFelder()
		{
			brushBlack = Brushes.Black;
			penRahmen1 = new Pen(brushBlack, 1);
			penRahmen3 = new Pen(brushBlack, 3);
			penTextRahmen = Pens.Red;
			fontKopf = new Font("Arial", 10);
			fontText = new Font("Times New Roman", 10);
			fontAuftrag = new Font("Times New Roman", 14);
			fontTitel = new Font("Times New Roman", 18);
			sfNormal = new StringFormat(StringFormatFlags.FitBlackBox);
			sfNormal.Trimming = StringTrimming.EllipsisCharacter;
			sfZentriert = new StringFormat(StringFormatFlags.FitBlackBox);
			sfZentriert.Alignment = StringAlignment.Center;
			sfZentriert.LineAlignment = StringAlignment.Center;
			sfZentriert.Trimming = StringTrimming.EllipsisCharacter;

			sTitelText = EvtaVel.Form1.res.GetString("DruckauftragKopfTitelText");
			sAuftrag = "";
			sTitel = "";
			sFirmaText = EvtaVel.Form1.res.GetString("DruckauftragKopfFirmaText");
			sFirma = "";
			sVersionText = EvtaVel.Form1.res.GetString("DruckauftragKopfVersionText");
			sVersion = "";
			sSeiteText = EvtaVel.Form1.res.GetString("DruckauftragKopfSeiteText");
			sSeite = "";
			sTabA1 = "";
			sTabB1 = EvtaVel.Form1.res.GetString("DruckauftragKopfTabB1");
			sTabC1 = EvtaVel.Form1.res.GetString("DruckauftragKopfTabC1");
			sTabA2 = EvtaVel.Form1.res.GetString("DruckauftragKopfTabA2");
			sTabB2 = "";
			sTabC2 = "";
			sTabA3 = "";
			sTabB3 = "";
			sTabC3 = "";
		}

		#endregion

        public override bool DruckeAuftrag(DruckAuftragArgumente args)
        {
			// Initialisierung
			sTitel = projekt.Eigenschaften.Titel;
			sAuftrag = Übergeordnetster.Name;
			sVersion = projekt.Eigenschaften.Version;
			// Gives, for example, "3/12" for page 3 of 12.
			sSeite = args.Seite + "/" + args.AnzahlSeiten;
			sFirma = projekt.Eigenschaften.Firma;
			sTabB2 = projekt.Eigenschaften.Bearbeiter;
			sTabC2 = projekt.Eigenschaften.Datum.ToShortDateString();

			szKopf = new Size(args.Free.Width, 0);

			int firmaBreite;
			// Caps the company column at 164 px. With a width of 800, 800/4 = 200 > 164 gives 164;
			// with 400, 100 is not above 164, so (400 - 9) / 4 = 97.
			if (szKopf.Width / 4 > 164)
				firmaBreite = 164;
			else
				firmaBreite = (szKopf.Width - 9) / 4;
			rFirmaText = new Rectangle(
				args.Free.Right - 3 - firmaBreite,
				args.Free.Y + 3,
				firmaBreite,
				fontKopf.Height);
			// The title box takes the width left of the company column: for width 800, 800 - 9 -
			// 165 = 626. It starts on the first row and is moved down below that row next.
			rTitel = new Rectangle(
				args.Free.X + 3,
				args.Free.Y + 3,
				szKopf.Width - 9 - (rFirmaText.Width + 1),
				(2 * fontTitel.Height) + 1);
			// The label gets a third of the title width (626 / 3 = 208) and rAuftrag the rest
			// minus 1 px (417).
			rTitelText = new Rectangle(
				rTitel.X,
				rTitel.Y,
				rTitel.Width / 3,
				fontKopf.Height);
			rAuftrag = new Rectangle(
				rTitel.X + (rTitelText.Width + 1),
				rTitel.Y,
				rTitel.Width - (rTitelText.Width + 1),
				fontAuftrag.Height);
			// Moves the title below the taller of the two first-row boxes, so the large title font
			// never overlaps them.
			if (rAuftrag.Height > rTitelText.Height)
				rTitel.Offset(0, rAuftrag.Height + 1);
			else
				rTitel.Offset(0, rTitelText.Height + 1);

			// One row height, the taller of the two fonts, is used for every label/value pair so
			// they line up.
			int h;
			if (fontText.Height >= fontKopf.Height)
				h = fontText.Height;
			else
				h = fontKopf.Height;
			// Page, page label, version and version label are placed right to left from
			// rTitel.Right, each as wide as its measured text plus 1 px, with a 25 px gap between
			// the page label and the version value.
			SizeF measure = args.Ausgabe.MeasureString(sSeite, fontText);
			rSeite = new Rectangle(
				rTitel.Right - ((int)measure.Width + 1),
				rTitel.Bottom + 1,
				(int)measure.Width + 1,
				h);
			measure = args.Ausgabe.MeasureString(sSeiteText, fontKopf);
			rSeiteText = new Rectangle(
				rSeite.Left - ((int)measure.Width + 1),
				rTitel.Bottom + 1,
				(int)measure.Width + 1,
				h);
			measure = args.Ausgabe.MeasureString(sVersion, fontText);
			rVersion = new Rectangle(
				rSeiteText.Left - 25 - ((int)measure.Width + 1),
				rTitel.Bottom + 1,
				(int)measure.Width + 1,
				h);
			measure = args.Ausgabe.MeasureString(sVersionText, fontKopf);
			rVersionText = new Rectangle(
				rVersion.Left - ((int)measure.Width + 1),
				rTitel.Bottom + 1,
				(int)measure.Width + 1,
				h);
			// If the version texts would start left of the block, the label is pinned to the left
			// edge and the value is narrowed so the 25 px gap before the page label is kept.
			if (rVersionText.X < rTitelText.X)
			{
				rVersionText.X = rTitelText.X;
				rVersion.X = rVersionText.Right;
				rVersion.Width = rSeiteText.Left - 25 - rVersion.X;
			}
			// Three table columns take 20 %, 50 % and the remainder of the title width, with 2 px
			// gaps: for 626 that is 125, 313 and 626 - 442 = 184.
			rTabA1 = new Rectangle(
				rTitelText.X,
				rVersionText.Bottom + 4,
				rTitel.Width * 2 / 10,
				h);
			rTabB1 = new Rectangle(
				rTabA1.Right + 2,
				rVersionText.Bottom + 4,
				rTitel.Width * 5 / 10,
				h);
			rTabC1 = new Rectangle(
				rTabB1.Right + 2,
				rVersionText.Bottom + 4,
				rTitel.Width - (rTabA1.Width + 2 + rTabB1.Width + 2),
				h);
			// Rows 2 and 3 are copies of the row above, shifted down by one row height plus 2 px.
			rTabA2 = rTabA1;
			rTabA2.Offset(0, h + 2);
			rTabA3 = rTabA2;
			rTabA3.Offset(0, h + 2);
			rTabB2 = rTabB1;
			rTabB2.Offset(0, h + 2);
			rTabB3 = rTabB2;
			rTabB3.Offset(0, h + 2);
			rTabC2 = rTabC1;
			rTabC2.Offset(0, h + 2);
			rTabC3 = rTabC2;
			rTabC3.Offset(0, h + 2);
			// The company area lies under its label, 1 px inside on each side, and reaches down to
			// 1 px above the bottom of the last table row.
			rFirma = new Rectangle(
				rFirmaText.X + 1,
				rFirmaText.Bottom + 2,
				rFirmaText.Width - 2,
				rTabA3.Bottom - (rFirmaText.Bottom + 2) - 1);
			// Adds a 3 px bottom margin, matching the 3 px top margin used for the first row.
			szKopf.Height = rTabA3.Bottom - args.Free.Y + 3;

			rGitternetz = new Rectangle(
				rTitelText.X - 2,
				rTitelText.Y - 2,
				szKopf.Width - 2,
				szKopf.Height - 2);

			// Alles korrekt angeordnen
			int diff = args.Free.Height - szKopf.Height;
			rTitelText.Offset(0, diff);
			rAuftrag.Offset(0, diff);
			rTitel.Offset(0, diff);
			rVersionText.Offset(0, diff);
			rVersion.Offset(0, diff);
			rSeiteText.Offset(0, diff);
			rSeite.Offset(0, diff);
			rTabA1.Offset(0, diff);
			rTabB1.Offset(0, diff);
			rTabC1.Offset(0, diff);
			rTabA2.Offset(0, diff);
			rTabB2.Offset(0, diff);
			rTabC2.Offset(0, diff);
			rTabA3.Offset(0, diff);
			rTabB3.Offset(0, diff);
			rTabC3.Offset(0, diff);
			rFirmaText.Offset(0, diff);
			rFirma.Offset(0, diff);
			rGitternetz.Offset(0, diff);

			// Rahmen zeichnen...
		    if (!args.Vorbehandlung)
		    {
            	args.Ausgabe.DrawString(sTitelText, fontKopf, brushBlack, rTitelText, sfNormal);
            	args.Ausgabe.DrawString(sAuftrag, fontAuftrag, brushBlack, rAuftrag, sfNormal);
            	args.Ausgabe.DrawString(sTitel, fontTitel, brushBlack, rTitel, sfZentriert);
            	if (sVersion != "")
            	{
            	    args.Ausgabe.DrawString(sVersionText, fontKopf, brushBlack, rVersionText, sfNormal);
            	    args.Ausgabe.DrawString(sVersion, fontText, brushBlack, rVersion, sfNormal);
            	}
            	args.Ausgabe.DrawString(sSeiteText, fontKopf, brushBlack, rSeiteText, sfNormal);
            	args.Ausgabe.DrawString(sSeite, fontText, brushBlack, rSeite, sfNormal);
			    args.Ausgabe.DrawString(sFirmaText, fontKopf, brushBlack, rFirmaText, sfNormal);
			
			    // Works on a clone so that disposing it after drawing leaves the project's logo
			    // intact; a null logo or a failing clone falls through to printing the company
			    // text.
			    Image img;
			    try
			    {
				    img = (Image)projekt.Eigenschaften.Logo.Clone();
			    }
			    catch
			    {
				    img = null;
			    }
			    if (img != null)
			    {
				    double factor;
				    // The scale is 1 if the logo fits, else the smaller of the two ratios, which
				    // keeps the aspect ratio. A 320x80 logo in a 160x60 box gives fx 0.5 and fy
				    // 0.75, so factor 0.5 and size 160x40.
				    if ((img.Width <= rFirma.Width) && (img.Height <= rFirma.Height))
					    factor = 1;
				    else
				    {
					    double fx, fy;
					    fx = (double)rFirma.Width / (double)img.Width;
					    fy = (double)rFirma.Height / (double)img.Height;
					    if (fx > fy)
						    factor = fy;
					    else
						    factor = fx;
				    }
				    Size s;
				    // s is the unused space; half of it is added to the position so the logo is
				    // centered. In the example s is (0, 20), so Y moves down 10 and the size
				    // becomes 160x40.
				    s = new Size(
					    rFirma.Width - (int)(img.Width * factor),
					    rFirma.Height - (int)(img.Height * factor));
				    rFirma.X += s.Width / 2;
				    rFirma.Y += s.Height / 2;
				    rFirma.Size -= s;
				    args.Ausgabe.DrawImage(img, rFirma);
				    img.Dispose();
			    }
			    else
				    args.Ausgabe.DrawString(sFirma, fontText, brushBlack, rFirma, sfZentriert);

                args.Ausgabe.DrawString(sTabA1, fontKopf, brushBlack, rTabA1, sfNormal);
                args.Ausgabe.DrawString(sTabB1, fontKopf, brushBlack, rTabB1, sfNormal);
                args.Ausgabe.DrawString(sTabC1, fontKopf, brushBlack, rTabC1, sfNormal);
                args.Ausgabe.DrawString(sTabA2, fontKopf, brushBlack, rTabA2, sfNormal);
                args.Ausgabe.DrawString(sTabB2, fontText, brushBlack, rTabB2, sfNormal);
                args.Ausgabe.DrawString(sTabC2, fontText, brushBlack, rTabC2, sfNormal);
                args.Ausgabe.DrawString(sTabA3, fontKopf, brushBlack, rTabA3, sfNormal);
                args.Ausgabe.DrawString(sTabB3, fontText, brushBlack, rTabB3, sfNormal);
                args.Ausgabe.DrawString(sTabC3, fontText, brushBlack, rTabC3, sfNormal);

                args.Ausgabe.DrawRectangle(penRahmen3, rGitternetz);
                args.Ausgabe.DrawRectangle(penRahmen1, args.Free);
                // A thick vertical line separates the company column, and a thick horizontal line
                // separates the title area from the table; thin lines divide the table rows.
                args.Ausgabe.DrawLine(penRahmen3, rFirmaText.X - 2, rGitternetz.Y, rFirmaText.X - 2, rGitternetz.Bottom);
                args.Ausgabe.DrawLine(penRahmen3, rGitternetz.X, rTabA1.Y - 2, rFirmaText.X - 2, rTabA1.Y - 2);
                args.Ausgabe.DrawLine(penRahmen1, rGitternetz.X, rTabA2.Y - 1, rFirmaText.X - 2, rTabA2.Y - 1);
                args.Ausgabe.DrawLine(penRahmen1, rGitternetz.X, rTabA3.Y - 1, rFirmaText.X - 2, rTabA3.Y - 1);

                // Thin vertical lines between the table columns run from the top of the table to
                // the bottom of the frame.
                args.Ausgabe.DrawLine(penRahmen1, rTabB1.X - 1, rTabA1.Y - 2, rTabB1.X - 1, rGitternetz.Bottom);
                args.Ausgabe.DrawLine(penRahmen1, rTabC1.X - 1, rTabA1.Y - 2, rTabC1.X - 1, rGitternetz.Bottom);
            }
			// Druckbereich noch freilassen
			args.Free = new Rectangle(
				args.Free.X + 5,
				args.Free.Y + 10,
				args.Free.Width - 10,
				diff - 20);

			// Returns false on every call, whether or not anything was drawn.
			return false;
		}
	}
}
