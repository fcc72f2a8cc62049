/*
 * Lays out printable items one after another in the free area of the current page: headings,
 * two-column rows, wrapped text blocks, tree nodes and node lists, and tables with column headers.
 * The leaf items measure their text against args.Free and return true without drawing when it does
 * not fit. Otherwise they move the top of args.Free down by the height they used and draw only
 * when args.Vorbehandlung is false, so the same call can serve as a dry run that checks fit. Items
 * that can run over several pages keep their position in AktEintrag, return true while content
 * remains, and reset to StartEintrag when finished. The tree lists and StringTabelle build smaller
 * items per node or row and call DruckeAuftrag on them with the same shared args.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using DruckUtilities.ProjektDrucker;

namespace ZenlaDor.DruckAufträge.Grundformen
{
	/// <summary>
	/// Centered heading of at most two lines, with half a line of space above the text and a
	/// quarter line below it.
	/// </summary>
	class Überschrift:DruckAuftrag
	{
		Rectangle r;
		Rectangle rr;
		string s;
		StringFormat sf;
		Font font;
		Brush brush;
		Pen penTextRahmen;
		
		public Überschrift(string s)
		{
			this.s=s;
			sf=new StringFormat(StringFormatFlags.FitBlackBox);
			sf.Trimming=StringTrimming.EllipsisCharacter;
			font=new Font("Arial",12);
			brush=Brushes.Black;
			penTextRahmen=Pens.Red;
		}
		
		override protected bool DruckeSeite(DruckAuftragArgumente args)
		{
			int abstand;
			SizeF textsize;
			
			// The side margin is two ninths of the free width, e.g. Width 900 gives 300, then 200,
			// leaving a centered text box 500 wide.
			abstand=args.Free.Width/3;
			abstand=abstand*2/3;
			r=new Rectangle(args.Free.X+abstand,args.Free.Y,args.Free.Width-2*abstand,font.Height*2);
			// Measuring against a box only two lines high, with EllipsisCharacter trimming, caps
			// the heading at two lines and ends longer text with an ellipsis.
			textsize=args.Ausgabe.MeasureString(s,font,r.Size,sf);
			r.Height=2*font.Height;
			while(r.Height>(int)textsize.Height && r.Height >font.Height)
			{
				r.Height-=font.Height;
			}
			// The final text height comes from the measurement: one minus a pixel when it is under
			// two lines, otherwise the measured height.
			if((int)textsize.Height < 2*font.Height)
			{
				r.Height=(int)textsize.Height -1;
			}
			else
			{
				r.Height=(int)textsize.Height;
			}
			// rr is the heading's whole slot: the text height plus three quarters of a line, two
			// of which go above the text because r is shifted down by 2*abstand.
			rr=r;
			abstand=font.Height/4;
			rr.Height+=3*abstand;
			r.Offset(0,2*abstand);

			textsize=args.Ausgabe.MeasureString(s,font,r.Size.Width,sf);
			
			// Space consumed is the slot plus one pixel; if the page cannot hold it, nothing
			// changes and true is returned.
			abstand=rr.Height+1;
			if(abstand>args.Free.Height)
			{
				return true;
			}
			args.Free=new Rectangle(args.Free.X,args.Free.Y+abstand,args.Free.Width,args.Free.Height-abstand);
			// Keeps the heading with the item that follows: Nächster is tried as a dry run below
			// the heading, and if it does not fit, true is returned so the heading is not left
			// alone at the bottom of a page.
			if(Nächster!=null)
			{
				Rectangle temp=args.Free;
				bool oldVor=args.Vorbehandlung;
				args.Vorbehandlung=true;
				bool voll=Nächster.DruckeAuftrag(args);
				args.Vorbehandlung=oldVor;
				if(voll)
				{
					return true;
				}
				// Puts the free area back to just below the heading, so the following item can
				// later print there for real.
				args.Free=temp;
			}
			if(!args.Vorbehandlung)
			{
				args.Ausgabe.DrawString(s,font,brush,r,sf);
			}
			return false;
		}
	}

	/// <summary>
	/// Two-column row: the label s1 goes in the left third of the width, the value s2 in the right
	/// two thirds, and both wrap inside their column.
	/// </summary>
	class Zeile:DruckAuftrag
	{
		Rectangle r1;
		Rectangle r2;
		string s1;
		string s2;
		StringFormat sf;
		Font font1;
		Font font2;
		Brush brush1;
		Brush brush2;
		Pen penTextRahmen;
		
		public Zeile(string s1,string s2)
		{
			this.s1=s1;
			this.s2=s2;
			sf=new StringFormat(StringFormatFlags.FitBlackBox);
			font1=new Font("Arial",10);
			font2=new Font("Times New Roman",10);
			brush1=Brushes.Black;
			brush2=Brushes.Black;
			penTextRahmen=Pens.Red;
		}
		
		override protected bool DruckeSeite(DruckAuftragArgumente args)
		{
			int h;
			SizeF text1size;
			SizeF text2size;
			
			// Example: Width 600 gives h=200, so the label box is 200 wide at the left edge and
			// the value box is 400 wide, ending at the right edge.
			h=args.Free.Width/3;
			r1=new Rectangle(args.Free.X,args.Free.Y,h,font1.Height);
			r2=new Rectangle(args.Free.Right-2*h,args.Free.Y,2*h,font2.Height);
			// Only when a third is wider than 120 are both boxes moved 10 right and narrowed by
			// 20, giving 10 pixels of padding on each side.
			if(h>120)
			{
				r1.Offset(10,0);
				r1.Width-=20;
				r2.Offset(10,0);
				r2.Width-=20;
			}
			text1size=args.Ausgabe.MeasureString(s1,font1,r1.Width,sf);
			text2size=args.Ausgabe.MeasureString(s2,font2,r2.Width,sf);
			// Each box is at least one line of its font high and grows to the measured wrapped
			// height minus one; the row then takes the taller box plus one pixel.
			if(r1.Height<(int)text1size.Height-1)
			{
				r1.Height=(int)text1size.Height-1;
			}
			if(r2.Height<(int)text2size.Height-1)
			{
				r2.Height=(int)text2size.Height-1;
			}
			if(r1.Height>r2.Height)
			{
				h=r1.Height+1;
			}
			else
			{
				h=r2.Height+1;
			}
			if(h>args.Free.Height)
			{
				return true;
			}
			args.Free=new Rectangle(args.Free.X,args.Free.Y+h,args.Free.Width,args.Free.Height-h);
			if(!args.Vorbehandlung)
			{
				args.Ausgabe.DrawString(s1,font1,brush1,r1);
				args.Ausgabe.DrawString(s2,font2,brush2,r2);
			}
			return false;
		}
	}

	/// <summary>
	/// Two-column row whose value text may continue onto following pages; AktEintrag is the index
	/// in s2 of the first character not yet printed.
	/// </summary>
	class ZeileTextumbruch:DruckAuftrag
	{
		Rectangle r1;
		Rectangle r2;
		string s1;
		string s2;
		StringFormat sf;
		Font font1;
		Font font2;
		Brush brush1;
		Brush brush2;
		Pen penTextRahmen;
		
		public ZeileTextumbruch(string s1,string s2)
		{
			this.s1=s1;
			this.s2=s2;
			sf=new StringFormat(StringFormatFlags.FitBlackBox);
			font1=new Font("Arial",10);
			font2=new Font("Times New Roman",10);
			brush1=Brushes.Black;
			brush2=Brushes.Black;
			penTextRahmen=Pens.Red;
			AktEintrag=StartEintrag;
		}
		
		/// <summary>
		/// Character offset 0 means the row has not started, so the label is printed only with the
		/// first part.
		/// </summary>
		protected override object StartEintrag
		{
			get
			{
				return 0;
			}
		}

		protected override bool DruckeSeite(DruckAuftragArgumente args)
		{
			int h;
			int textanfang;
			int laengeAbgedruckt;
			string s1neu;
			string s2neu;
			SizeF text1size;
			SizeF text2size;
			
			h=args.Free.Width/3;
			r1=new Rectangle(args.Free.X,args.Free.Y,h,font1.Height);
			r2=new Rectangle(args.Free.Right-2*h,args.Free.Y,2*h,font2.Height);
			if(h>120)
			{
				r1.Offset(10,0);
				r1.Width-=20;
				r2.Offset(10,0);
				r2.Width-=20;
			}

			if((int)AktEintrag==0)
			{
				s1neu=s1;
			}
			else
			{
				s1neu="";
			}
			s2neu=s2.Substring((int)AktEintrag,s2.Length-(int)AktEintrag);
			
			text1size=args.Ausgabe.MeasureString(s1neu,font1,r1.Width,sf);
			
			// Allows the value all the free height minus one line and asks MeasureString how many
			// characters fit; the count goes into laengeAbgedruckt.
			Size total=new Size(r2.Width,args.Free.Height-font2.Height);
			args.Ausgabe.MeasureString(s2neu,font2,total,sf,out laengeAbgedruckt,out textanfang);
			// Only the part that fits is kept, and it is measured again below to get the height of
			// the value box.
			s2neu=s2.Substring((int)AktEintrag,laengeAbgedruckt);
			
			text2size=args.Ausgabe.MeasureString(s2neu,font2,r2.Width,sf);
			
			if(r1.Height<(int)text1size.Height-1)
			{
				r1.Height=(int)text1size.Height-1;
			}
			if(r2.Height<(int)text2size.Height-1)
			{
				r2.Height=(int)text2size.Height-1;
			}
			if(r1.Height>r2.Height)
			{
				h=r1.Height+1;
			}
			else
			{
				h=r2.Height+1;
			}
			if(h>args.Free.Height)
			{
				return true;
			}
			// The offset moves on only after the part has been placed, so a part that did not fit
			// is tried again from the same character on the next page.
			AktEintrag=(int)AktEintrag+laengeAbgedruckt;
			args.Free=new Rectangle(args.Free.X,args.Free.Y+h,args.Free.Width,args.Free.Height-h);
			if(!args.Vorbehandlung)
			{
				args.Ausgabe.DrawString(s1neu,font1,brush1,r1);
				args.Ausgabe.DrawString(s2neu,font2,brush2,r2);
			}
			// Characters left over means the row continues on the next page; otherwise the offset
			// returns to 0 so the item can be printed again from the start.
			if((int)AktEintrag<s2.Length)
			{
				return true;
			}
			else
			{
				AktEintrag=StartEintrag;
				return false;
			}
		}
	}

	
	/// <summary>
	/// Prints a single tree node: an optional icon from the image list, indentation of stufe steps,
	/// then the node text cut off with an ellipsis.
	/// </summary>
	class TreeNode:DruckAuftrag
	{
		Rectangle rp;
		Rectangle ri;
		Rectangle rn;
		System.Windows.Forms.TreeNode n;
		string ntext;
		int stufe;
		ImageList imgl;
		StringFormat sf;
		Font font;
		Brush brush;
		Pen penTextRahmen;
		
		public TreeNode(System.Windows.Forms.TreeNode n,int stufe):this(n,stufe,null)
		{
		}
		
		public TreeNode(System.Windows.Forms.TreeNode n,int stufe,ImageList imgl)
		{
			this.n=n;
			this.ntext=n.Text;
			this.stufe=stufe;
			this.imgl=imgl;
			sf=new StringFormat(StringFormatFlags.FitBlackBox);
			sf.Trimming=StringTrimming.EllipsisCharacter;
			font=new Font("Times New Roman",10);
			brush=Brushes.Black;
			penTextRahmen=Pens.Red;
			// Tree items marked as PermanentMerker get a bracketed resource text appended after
			// some spaces.
			if(this.n is ProgrammSpace.TreeItem)
			{
				switch(((ProgrammSpace.TreeItem)n).druckAtribut)
				{
					case ProgrammSpace.TreeItem.DruckAtribute.Normal:
						break;
					case ProgrammSpace.TreeItem.DruckAtribute.PermanentMerker:
						ntext+=string.Format("          [{0}]",EvtaVel.Form1.res.GetString("txt147"));
						break;
				}
			}
		}

		protected override bool DruckeSeite(DruckAuftragArgumente args)
		{
			rn=args.Free;
			if(imgl!=null)
			{
				// With an image list, the icon box is the image size minus one pixel, and one
				// indentation step (rp) is that width plus two, e.g. 16x16 images give a 15x15
				// icon and a 17-pixel step.
				rp=ri=new Rectangle(args.Free.X,args.Free.Y,imgl.ImageSize.Width-1,imgl.ImageSize.Height-1);
				rp.Width=rp.Width+2;
			}
			else
			{
				ri=new Rectangle(args.Free.X,args.Free.Y,0,0);
				rp=new Rectangle(args.Free.X,args.Free.Y,font.Height,font.Height);
			}
			rn.X+=ri.Width+2;
			rn.Width-=ri.Width+2;
			SizeF textsize;
			int h;
			
			textsize=args.Ausgabe.MeasureString(ntext,font,rn.Width,sf);
			rn.Height=(int)textsize.Height-1;
			
			// Counts the stufe field down to zero, so the indentation is applied only on the first
			// call for this instance. Example for 16x16 images and stufe 2: the icon ends up at
			// X+34 and the text at X+51.
			while(stufe > 0)
			{
				stufe--;
				ri.X+=rp.Width;
				rn.X+=rp.Width;
				rn.Width-=rp.Width;
			}

			// The row is as high as the taller of icon and text, plus one pixel.
			if(ri.Height>rn.Height)
			{
				h=ri.Height+1;
			}
			else
			{
				h=rn.Height+1;
			}
			if(h>args.Free.Height)
			{
				return true;
			}
			args.Free=new Rectangle(args.Free.X,args.Free.Y+h,args.Free.Width,args.Free.Height-h);
			if(!args.Vorbehandlung)
			{
				if(imgl!=null)
				{
					// The icon is drawn only when the node's ImageIndex is a valid index in the
					// list; otherwise the text prints without one.
					if(n.ImageIndex>=0 && n.ImageIndex<imgl.Images.Count)
					{
						args.Ausgabe.DrawImage(imgl.Images[n.ImageIndex],ri);
					}
				}
				args.Ausgabe.DrawString(ntext,font,brush,rn,sf);
			}
			return false;
		}
	}

	/// <summary>
	/// Prints the start node and its following siblings, one Zeile row each; AktEintrag is the next
	/// node to print.
	/// </summary>
	class TreeLight:DruckAuftrag
	{
		System.Windows.Forms.TreeNode startKnoten;
		
		public TreeLight(System.Windows.Forms.TreeNode startKnoten)
		{
			this.startKnoten=startKnoten;
			AktEintrag=StartEintrag;
		}
		
		protected override object StartEintrag
		{
			get
			{
				return startKnoten;
			}
		}

		protected override bool DruckeSeite(DruckAuftragArgumente args)
		{
			DruckAuftrag druckEintrag;
			System.Windows.Forms.TreeNode n;
			bool erster;
			
			n=AktEintrag as System.Windows.Forms.TreeNode;
			erster=true;
			while(n!=null)
			{
				// The first row overall gets the list label, the first row on a continuation page
				// gets the continuation label, and every other row gets an empty label.
				if(n==StartEintrag)
				{
					druckEintrag=new Zeile(EvtaVel.Form1.res.GetString("DruckauftragTreelightListe"),n.Text);
				}
				else if(erster)
				{
					druckEintrag=new Zeile(EvtaVel.Form1.res.GetString("DruckauftragTreelightListeforts"),n.Text);
				}
				else
				{
					druckEintrag=new Zeile("",n.Text);
				}
				// When a row does not fit, the loop stops with n still on that node, so it becomes
				// the first row of the next page.
				if(druckEintrag.DruckeAuftrag(args))
				{
					break;
				}
				n=n.NextNode;
				erster=false;
			}
			// Running off the end of the sibling chain leaves n null, which ends the list and
			// resets it to the start node.
			AktEintrag=n;
			if(AktEintrag!=null)
			{
				return true;
			}
			else
			{
				AktEintrag=StartEintrag;
				return false;
			}
		}
	}

	/// <summary>
	/// Prints nodes in depth-first order, parents before children, starting at AktEintrag and
	/// continuing until the walk comes back up past the top-level nodes.
	/// </summary>
	class TreeFull:DruckAuftrag
	{
		System.Windows.Forms.TreeNode startKnoten;
		int einrückung;
		ImageList imgl;
		
		public TreeFull(System.Windows.Forms.TreeNode startKnoten):this(startKnoten,0,null)
		{
		}
		
		public TreeFull(System.Windows.Forms.TreeNode startKnoten,ImageList imgl):this(startKnoten,0,imgl)
		{
		}
		
		public TreeFull(System.Windows.Forms.TreeNode startKnoten,int einrückung):this(startKnoten,einrückung,null)
		{
		}

		public TreeFull(System.Windows.Forms.TreeNode startKnoten,int einrückung,ImageList imgl)
		{
			this.startKnoten=startKnoten;
			this.einrückung=einrückung;
			this.imgl=imgl;
			AktEintrag=StartEintrag;
		}
		
		protected override object StartEintrag
		{
			get
			{
				return startKnoten;
			}
		}

		protected override bool DruckeSeite(DruckAuftragArgumente args)
		{
			int stufe;
			DruckAuftrag druckEintrag;
			System.Windows.Forms.TreeNode n;
			
			n=AktEintrag as System.Windows.Forms.TreeNode;
			// The indentation starts at einrückung plus the number of ancestors of the current
			// node, e.g. einrückung 1 for a node two levels below a root gives 3; AktEintrag must
			// not be null here.
			stufe=einrückung;
			
			for(n=AktEintrag as System.Windows.Forms.TreeNode;n.Parent!=null;n=n.Parent)
			{
				stufe++;
			}
			
			n=AktEintrag as System.Windows.Forms.TreeNode;
			while(n!=null)
			{
				druckEintrag=new TreeNode(n,stufe,imgl);
				if(druckEintrag.DruckeAuftrag(args))
				{
					break;
				}
				// Going down to the first child adds one indentation step.
				if(n.FirstNode!=null)
				{
					stufe++;
					n=n.FirstNode;
				}
				else
				{
					// With no next sibling, climbs up one step per parent until a parent has a
					// next sibling or a root is reached; NextNode of the last root is null, which
					// ends the walk.
					while(n.NextNode==null && n.Parent!=null)
					{
						stufe--;
						n=n.Parent;
					}
					n=n.NextNode;
				}
			}
			// n is the node that did not fit, or null once the walk is done, and that decides
			// between continuing on the next page and resetting to the start node.
			AktEintrag=n;
			if(AktEintrag!=null)
			{
				return true;
			}
			else
			{
				AktEintrag=StartEintrag;
				return false;
			}
		}
	}

	/// <summary>
	/// Paragraph of wrapped text across the full free width; it is placed only as a whole, never
	/// split across pages.
	/// </summary>
	class Textblock:DruckAuftrag
	{
		Rectangle r;
		string s;
		StringFormat sf;
		Font font;
		Brush brush;
		Pen penTextRahmen;
		
		public Textblock(string s)
		{
			this.s=s;
			sf=new StringFormat(StringFormatFlags.FitBlackBox);
			font=new Font("Times New Roman",10);
			brush=Brushes.Black;
			penTextRahmen=Pens.Red;
		}
		
		protected override bool DruckeSeite(DruckAuftragArgumente args)
		{
			r=new Rectangle(args.Free.X,args.Free.Y,args.Free.Width,font.Height);
			SizeF textsize;
			{
				Rectangle rand=args.Free;
				// Free areas wider than 120 get 10 pixels of padding on each side.
				if(rand.Width>120)
				{
					r.Offset(10,0);
					r.Width-=20;
				}
				textsize=args.Ausgabe.MeasureString(s,font,r.Width,sf);
			}
			// The block uses its measured height minus one, and one pixel more is taken from the
			// free area.
			r.Height=(int)textsize.Height-1;
			if(r.Height>args.Free.Height)
			{
				return true;
			}
			args.Free=new Rectangle(args.Free.X,args.Free.Y+(r.Height+1),args.Free.Width,args.Free.Height-(r.Height+1));
			if(!args.Vorbehandlung)
			{
				args.Ausgabe.DrawString(s,font,brush,r);
			}
			return false;
		}
	}

	/// <summary>
	/// Table of strings printed row by row with a column header; the header is repeated on every
	/// page, and AktEintrag is the index of the next row to print.
	/// </summary>
	class StringTabelle:DruckAuftrag
	{
		/// <summary>
		/// Describes one printed column: its header name, its relative width, and which position in
		/// a table row supplies its text.
		/// </summary>
		public class Spalte
		{
			string name;
			int breite;
			int tabellenpos;
			
			public Spalte(string name,int breite,int tabellenpos)
			{
				this.name=name;
				this.breite=breite;
				this.tabellenpos=tabellenpos;
			}
			
			public string Name
			{
				get{return name;}
			}
			
			/// <summary>
			/// Widths are relative: each column receives its share of the sum of all widths.
			/// </summary>
			public int Breite
			{
				get{return breite;}
			}
			
			/// <summary>
			/// A position outside the row leaves the cell empty and prints only its frame.
			/// </summary>
			public int Tabellenpos
			{
				get{return tabellenpos;}
			}
		}
		
		string überschrift;
		bool gitternetz;
		string[,] tabelle;
		Spalte[] spalten;
		int startindex;
		
		
		public StringTabelle(string überschrift,string[,] tabelle,params Spalte[] spalten):this(überschrift,true,tabelle,spalten)
		{
		}
		
		public StringTabelle(string überschrift,bool gitternetz,string[,] tabelle,params Spalte[] spalten)
		{
			this.überschrift=überschrift;
			this.gitternetz=gitternetz;
			this.tabelle=tabelle;
			this.spalten=spalten;
			startindex=0;
			AktEintrag=StartEintrag;
		}
		
		protected override object StartEintrag
		{
			get
			{
				return startindex;
			}
		}

		protected override bool DruckeSeite(DruckAuftragArgumente args)
		{
			DruckAuftrag auftrag;
			int index;
			
			index=(int)AktEintrag;
			bool first;
			// Each pass copies row index out of the two-dimensional table into a string array and
			// builds a Tabellenzeile for it.
			for(first=true;index<tabelle.GetLength(0);first=false)
			{
				string[] zeile=new string[tabelle.GetLength(1)];
				for(int s=0;s<tabelle.GetLength(1);s++)
				{
					zeile[s]=tabelle[index,s];
				}
				auftrag=new Tabellenzeile(gitternetz,spalten,zeile);
				// Before the first row on a page, header and first row are tried together as a dry
				// run, so a header never ends up on a page without any row.
				if(first)
				{
					DruckAuftrag ueberschr;
					if(überschrift!=null)
					{
						if(index==0)
						{
							ueberschr=new Tabellenüberschrift(string.Format("{0}",überschrift,EvtaVel.Form1.res.GetString("")),gitternetz,spalten);
						}
						else
						{
							// On later pages the title gets a continuation text appended.
							ueberschr=new Tabellenüberschrift(string.Format("{0} {1}",überschrift,EvtaVel.Form1.res.GetString("DruckauftragForts")),gitternetz,spalten);
						}
					}
					else
					{
						ueberschr=new Tabellenüberschrift(null,gitternetz,spalten);
					}
					bool oldVor=args.Vorbehandlung;
					args.Vorbehandlung=true;
					Rectangle rand=args.Free;
					if(ueberschr!=null && ueberschr.DruckeAuftrag(args))
					{
						//Da nur vorbehandlung passiert falls Überschrift nicht mehr drauf passt
						//entsteht eine Endlosschleife
						//Also Ausbruch:
						args.Vorbehandlung=oldVor;
						args.Free=rand;
						break;
					}
					if(auftrag.DruckeAuftrag(args))
					{
						//Da nur vorbehandlung passiert falls Tabelle nicht mehr drauf passt
						//entsteht eine Endlosschleife
						//Also Ausbruch:
						args.Vorbehandlung=oldVor;
						args.Free=rand;
						break;
					}
					// After the dry run the earlier mode and free area are restored, and the
					// header is printed for real; the row itself follows below.
					args.Vorbehandlung=oldVor;
					args.Free=rand;
					if(ueberschr!=null)
					{
						ueberschr.DruckeAuftrag(args);
					}
				}
				// A row that does not fit ends the page with index still on it, so it prints first
				// on the next page.
				if(auftrag.DruckeAuftrag(args))
				{
					break;
				}
				index++;
			}
			// Rows left over make the table continue on the next page; an empty table prints
			// nothing and finishes at once.
			if(index<tabelle.GetLength(0))
			{
				AktEintrag=index;
				return true;
			}
			else
			{
				AktEintrag=StartEintrag;
				// After the last row, one pixel is taken from the free area as a gap below the
				// table.
				args.Free=new Rectangle(args.Free.X,args.Free.Y+1,args.Free.Width,args.Free.Height-1);
				return false;
			}
		}
	}
	
	/// <summary>
	/// One table row: each column's text wraps inside its cell, and every cell takes the height of
	/// the tallest one.
	/// </summary>
	class Tabellenzeile:DruckAuftrag
	{
		bool gitternetz;
		StringTabelle.Spalte[] spalten;
		string[] texte;
		Rectangle[] rahmen;
		StringFormat sf;
		Font font;
		Brush brush;
		Pen penRahmen;
		Pen penTextrahmen;
		
		public Tabellenzeile(bool gitternetz,StringTabelle.Spalte[] spalten,params string[] texte)
		{
			this.gitternetz=gitternetz;
			this.spalten=spalten;
			this.texte=texte;
			rahmen=new Rectangle[this.spalten.Length];
			sf=new StringFormat(StringFormatFlags.FitBlackBox);
			font=new Font("Times New Roman",10);
			brush=Brushes.Black;
			penRahmen=Pens.Black;
			penTextrahmen=Pens.Red;
		}
		
		protected override bool DruckeSeite(DruckAuftragArgumente args)
		{
			{
				int gesamtbreite=0;
				foreach(StringTabelle.Spalte s in spalten)
				{
					gesamtbreite+=s.Breite;
				}

				{
					Rectangle rand=args.Free;
					int randbreite=rand.Width-10;
					// Scales relative widths to the free width minus a 5-pixel margin on each
					// side, e.g. Width 610 with widths 1 and 2 gives faktor 200 and cells 200 and
					// 400 wide.
					float faktor=(float)randbreite/(float)gesamtbreite;
					int höhezeile;
					
					höhezeile=font.Height;
					//Rahmen aller Spalten mit gleicher Höhe ausrechnen
					//und dabei Höhe der Zeile bestimmen
					for(int s=0;s<spalten.Length;s++)
					{
						if(s>0)
						{
							rahmen[s]=new Rectangle(rahmen[s-1].Right,args.Free.Y,(int)(spalten[s].Breite*faktor),höhezeile);
						}
						else
						{
							rahmen[s]=new Rectangle(args.Free.X+5,args.Free.Y,(int)(spalten[s].Breite*faktor),höhezeile);
						}
						// Only columns whose Tabellenpos lies inside texte are measured; the row
						// is at least one font height tall.
						if(spalten[s].Tabellenpos>=0 && spalten[s].Tabellenpos<texte.Length)
						{
							SizeF textsize=args.Ausgabe.MeasureString(texte[spalten[s].Tabellenpos],font,rahmen[s].Width,sf);
							if(höhezeile < textsize.Height)
							{
								höhezeile=(int)textsize.Height;
							}
						}
					}
					// Frames are placed at args.Free.Y before the fit check, but they are drawn
					// only after the row is known to fit.
					if(höhezeile > args.Free.Height)
					{
						return true;
					}
					args.Free=new Rectangle(args.Free.X,args.Free.Y+höhezeile,args.Free.Width,args.Free.Height-höhezeile);
					if(!args.Vorbehandlung)
					{
						for(int s=0;s<spalten.Length;s++)
						{
							// Cells that scale to zero width are skipped; with gitternetz set each
							// cell also gets a frame.
							if(rahmen[s].Width>0)
							{
								rahmen[s].Height=höhezeile;
								if(gitternetz)
								{
									args.Ausgabe.DrawRectangle(penRahmen,rahmen[s]);
								}
								if(spalten[s].Tabellenpos>=0 && spalten[s].Tabellenpos<texte.Length)
								{
									args.Ausgabe.DrawString(texte[spalten[s].Tabellenpos],font,brush,rahmen[s],sf);
								}
							}
						}
					}
					return false;
				}
			}
		}
	}

	/// <summary>
	/// Table header: an optional Überschrift title, then the column names bold and centered in
	/// boxes, then a 4-pixel strip below them.
	/// </summary>
	class Tabellenüberschrift:DruckAuftrag
	{
		string text;
		bool gitternetz;
		StringTabelle.Spalte[] spalten;
		Rectangle[] rahmen;
		StringFormat sf;
		Font font;
		Brush brush;
		Pen penRahmen;
		Pen penTextrahmen;
		
		public Tabellenüberschrift(string text,bool gitternetz,StringTabelle.Spalte[] spalten)
		{
			this.text=text;
			this.gitternetz=gitternetz;
			this.spalten=spalten;
			rahmen=new Rectangle[this.spalten.Length];
			sf=new StringFormat(StringFormatFlags.FitBlackBox);
			sf.Alignment=StringAlignment.Center;
			sf.LineAlignment=StringAlignment.Center;
			font=new Font("Arial",10,FontStyle.Bold);
			brush=Brushes.Black;
			penRahmen=Pens.Black;
			penTextrahmen=Pens.Red;
		}
		
		protected override bool DruckeSeite(DruckAuftragArgumente args)
		{
			//Überschrift nochmal drucken?
			bool oldVor=args.Vorbehandlung;
			Rectangle oldRand=args.Free;
			// Everything up to the fit decision runs as a dry run, so the title only moves
			// args.Free and the boxes below are placed under it.
			args.Vorbehandlung=true;
			DruckAuftrag ueber=null;
			if(text!=null)
			{
				ueber=new Überschrift(text);
				if(ueber.DruckeAuftrag(args))
				{
					args.Vorbehandlung=oldVor;
					args.Free=oldRand;
					return true;
				}
			}
			//Gesamtbreite der Spalten berechnen
			int gesamtbreite=0;
			foreach(StringTabelle.Spalte s in spalten)
			{
				gesamtbreite+=s.Breite;
			}

			{
				Rectangle rand=args.Free;
				int randbreite=rand.Width-10;
				float faktor=(float)randbreite/(float)gesamtbreite;
				int höhezeile;
				
				höhezeile=0;
				//Rahmen aller Spalten mit gleicher Höhe ausrechnen
				//und dabei Höhe der Zeile bestimmen
				for(int s=0;s<spalten.Length;s++)
				{
					// The boxes use the same scaling as Tabellenzeile, so header cells line up
					// with the row cells.
					if(s>0)
					{
						rahmen[s]=new Rectangle(rahmen[s-1].Right,args.Free.Y,(int)(spalten[s].Breite*faktor),höhezeile);
					}
					else
					{
						rahmen[s]=new Rectangle(args.Free.X+5,args.Free.Y,(int)(spalten[s].Breite*faktor),höhezeile);
					}
					SizeF textsize=args.Ausgabe.MeasureString(spalten[s].Name,font,rahmen[s].Width,sf);
					if(höhezeile < textsize.Height)
					{
						höhezeile=(int)textsize.Height;
					}
				}
				// The height is the tallest column name plus one font height plus 4 pixels for the
				// strip, e.g. font height 16 and single-line names give 36.
				if(höhezeile>0)
				{
					//STriche für die Spaltenbreiten einplanen
					höhezeile+=font.Height;//Platz für STrich unter Text und STrich über der nächsten Zeile einplanen
					//die Höhe der beiden Striche kommt aber weiter unten drauf
					//ausserdem ein wenig Platz zwischen Text und nächster Spalte
					höhezeile+=4;
				}
				else
				{
					// When no name yields any height, such as when there are no columns, nothing
					// is printed, not even the title, and the free area is left as it was.
					args.Vorbehandlung=oldVor;
					args.Free=oldRand;
					return false;
				}
				if(höhezeile > args.Free.Height)
				{
					args.Vorbehandlung=oldVor;
					args.Free=oldRand;
					return true;
				}
				//Cool durchlaufen lassen, damit STriche da sind, und neuen Rand schaffen
				args.Vorbehandlung=oldVor;
				args.Free=new Rectangle(args.Free.X,args.Free.Y+höhezeile,args.Free.Width,args.Free.Height-höhezeile);
				if(!args.Vorbehandlung)
				{
					// For real printing the title is printed from the original free area again; it
					// uses the same height as in the dry run, so the boxes placed earlier stay
					// below it.
					args.Free=oldRand;
					//Überschrift drucken
					if(ueber!=null)
					{
						ueber.DruckeAuftrag(args);
					}
					args.Free=new Rectangle(args.Free.X,args.Free.Y+höhezeile,args.Free.Width,args.Free.Height-höhezeile);
					for(int s=0;s<spalten.Length;s++)
					{
						if(rahmen[s].Width>0)
						{
							// The name box is the full height minus the 4-pixel strip, and the
							// name is centered in it both ways; the strip box is then drawn right
							// below it.
							rahmen[s].Height=höhezeile-4;
							if(gitternetz)
							{
								args.Ausgabe.DrawRectangle(penRahmen,rahmen[s]);
							}
							args.Ausgabe.DrawString(spalten[s].Name,font,brush,rahmen[s],sf);
							//STrich drüber
							rahmen[s].Offset(0,rahmen[s].Height);
							rahmen[s].Height=4;
							if(gitternetz)
							{
								args.Ausgabe.DrawRectangle(penRahmen,rahmen[s]);
							}
						}
					}
				}
				return false;
			}
		}
	}
}
