using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Drawing = System.Drawing;
using Printing = System.Drawing.Printing;

namespace DruckUtilities
{
	/// <summary>
	/// Steuerelement zur Druckvorschau eines DruckDokuments.
	/// </summary>
	public class DruckVorschauControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel panelForm;
		private System.Windows.Forms.Panel panelRahmen;
		private System.Windows.Forms.PictureBox pictureBox;

		private System.ComponentModel.Container components = null;

		private Printing.PaperSize defaultdokumentpapersize = null;
		private DruckDokument dokument = null;
		private Printing.PreviewPageInfo[] seiten = null;
		private int startSeite = 0;
		private bool autoZoom = true;
		// Alle Berechnungen müssen wegen HRES und VRES immer mit Zoom durchgeführt werden.
		private double zoom = 0;
		private int spalten = 1;	//momentan nur Wert 1 möglich
		private int zeilen = 1;		// != 0 (Vertikaler Scrollbalken), == 0 (kein vertikaler Scrollbalken)
		private Drawing.Size panelFormRahmen;

		public DruckVorschauControl()
		{
			// Dieser Aufruf ist für den Windows Form-Designer erforderlich.
			InitializeComponent();
			// Double buffering with all painting in WM_PAINT avoids flicker when the page image is
			// redrawn.
			SetStyle(ControlStyles.UserPaint | ControlStyles.StandardClick | ControlStyles.Selectable
				| ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			UpdateStyles();

			seiten = null;
			startSeite = 0;
			dokument = null;
			zoom = 0d;
			spalten = 1;
			zeilen = 1;
			autoZoom = true;
			panelRahmen.Hide();
			// Thickness of the Fixed3D border. It is subtracted from the free space when fitting
			// and centring the page.
			panelFormRahmen = panelForm.Size - panelForm.ClientSize;
			// Listeners start with page 0 and zoom 0 before any document is set.
			OnStartSeiteChanged(new EventArgs());
			OnZoomChanged(new EventArgs());
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Komponenten-Designer generierter Code

		private void InitializeComponent()
		{
			this.panelForm = new System.Windows.Forms.Panel();
			this.panelRahmen = new System.Windows.Forms.Panel();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.panelForm.SuspendLayout();
			this.panelRahmen.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelForm
			// 
			this.panelForm.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.panelForm.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelForm.Controls.Add(this.panelRahmen);
			this.panelForm.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelForm.DockPadding.Left = 10;
			this.panelForm.DockPadding.Right = 10;
			this.panelForm.Location = new System.Drawing.Point(0, 0);
			this.panelForm.Name = "panelForm";
			this.panelForm.Size = new System.Drawing.Size(150, 150);
			this.panelForm.TabIndex = 0;
			// 
			// panelRahmen
			// 
			this.panelRahmen.AutoScroll = true;
			this.panelRahmen.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.panelRahmen.Controls.Add(this.pictureBox);
			this.panelRahmen.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelRahmen.DockPadding.All = 20;
			this.panelRahmen.Location = new System.Drawing.Point(10, 0);
			this.panelRahmen.Name = "panelRahmen";
			this.panelRahmen.Size = new System.Drawing.Size(126, 146);
			this.panelRahmen.TabIndex = 0;
			this.panelRahmen.Paint += new System.Windows.Forms.PaintEventHandler(this.panelRahmen_Paint);
			// 
			// pictureBox
			// 
			this.pictureBox.BackColor = System.Drawing.SystemColors.Window;
			this.pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox.Location = new System.Drawing.Point(20, 20);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(86, 106);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			// 
			// DruckVorschauControl
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.panelForm);
			this.Name = "DruckVorschauControl";
			this.panelForm.ResumeLayout(false);
			this.panelRahmen.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		//////////////////
		// Neue Methoden

		/// <summary>
		/// Das Dokument, das für die Anzeige verwendet wird.
		/// </summary>
		public DruckDokument Dokument
		{
			get
			{
				return dokument;
			}
			set
			{
				dokument = value;
				if (dokument == null)
				{
					defaultdokumentpapersize = null;
					seiten = null;
					startSeite = 0;
					zoom = 0d;
					panelRahmen.Hide();
				}
				else
				{
					defaultdokumentpapersize = dokument.DefaultPageSettings.PaperSize;
					// In landscape the preview image is wider than tall, so width and height are
					// swapped. For example, 827×1169 becomes 1169×827.
					if (dokument.DefaultPageSettings.Landscape)	//das Bild der Seite liegt quer
						defaultdokumentpapersize = new Printing.PaperSize(defaultdokumentpapersize.PaperName, defaultdokumentpapersize.Height, defaultdokumentpapersize.Width);
					Printing.PrintController c = dokument.PrintController;

					//Nachher muss der ursprüngliche PrintController wieder gesetzt sein.
					dokument.PrintController = new Printing.PreviewPrintController();
					// Renders every page into images in one pass. The document's own controller is
					// put back afterwards so later real printing is not redirected to the preview.
					dokument.Print();
					Printing.PreviewPrintController p = (Printing.PreviewPrintController)dokument.PrintController;
					startSeite = 0;
					seiten = p.GetPreviewPageInfo();
					// An image is only assigned when at least one page was produced.
					if (SeitenAnzahl > startSeite)
						pictureBox.Image = seiten[startSeite].Image;

					dokument.PrintController = c;

					BerechneAutoZoom();
					BerechneBildGröße();
					panelRahmen.Show();
				}
				OnStartSeiteChanged(new EventArgs());
				OnZoomChanged(new EventArgs());
			}
		}

		/// <summary>
		/// Die Anzahl der Seiten des aktuellen PreviewPrintDocuments nach dem Druck.
		/// </summary>
		public int SeitenAnzahl
		{
			get
			{
				if (seiten != null)
					return seiten.Length;
				else
					return 0;
			}
		}

		/// <summary>
		/// Die Startseite.
		/// </summary>
		public int StartSeite
		{
			get
			{
				return startSeite;
			}
			// Clamps the value to 0..SeitenAnzahl-1, or to 0 without pages. The event fires even
			// if the page did not change.
			set
			{
				if (SeitenAnzahl > 0)
				{
					if (value < 0)
						startSeite = 0;
					else if (value >= SeitenAnzahl)
						startSeite = SeitenAnzahl - 1;
					else
						startSeite = value;
					pictureBox.Image = seiten[startSeite].Image;
				}
				else
					startSeite = 0;
				OnStartSeiteChanged(new EventArgs());
			}
		}


		/// <summary>
		/// UserControl wird so eingestellt, dass der Seite so viel Platz wie möglich gegeben wird.
		/// </summary>
		public bool AutoZoom
		{
			get
			{
				return autoZoom;
			}
			set
			{
				autoZoom = value;
				if (autoZoom == true)
				{
					SuspendLayouts(this);
					BerechneAutoZoom();
					BerechneBildGröße();
					ResumeLayouts(this);
				}
			}
		}

		/// <summary>
		/// Zoom der Druckvorschau.
		/// </summary>
		public double Zoom
		{
			get
			{
				return zoom;
			}
			// Setting a zoom switches AutoZoom off. BerechneAutoZoom still clamps the value, so
			// setting 8 reads back as 5.0.
			set
			{
				autoZoom = false;
				zoom = value;
				SuspendLayouts(this);
				BerechneAutoZoom();
				BerechneBildGröße();
				ResumeLayouts(this);
			}
		}

		/// <summary>
		/// Anzahl der Spalten.
		/// </summary>
		public int Spalten
		{
			get
			{
				return spalten;
			}
			// Every value ends up as 1. Reassigning AutoZoom recomputes the layout only while auto
			// zoom is on.
			set
			{
				if (value < 1)
					spalten = 1;
				else if (value > 1)
					spalten = 1;
				else
					spalten = value;
				AutoZoom = AutoZoom;
			}
		}

		/// <summary>
		/// Anzahl der Zeilen.
		/// </summary>
		public int Zeilen
		{
			get
			{
				return zeilen;
			}
			// Only 0 or 1 are kept. With 0, auto zoom fits the page width and leaves vertical
			// scrolling.
			set
			{
				if (value < 0)
					zeilen = 0;
				else if (value > 1)
					zeilen = 1;
				else
					zeilen = value;
				AutoZoom = AutoZoom;
			}
		}

		/// <summary>
		/// Der Rand für die Umrandung der Seite im Format t,r,b,l
		/// </summary>
		public ScrollableControl.DockPaddingEdges Rahmen
		{
			get
			{
				return panelRahmen.DockPadding;
			}
		}

		/// <summary>
		/// Die Bildgröße in Pixel des Previews
		/// </summary>
		public Drawing.Size Papier
		{
			// Paper units times zoom, truncated. For example, 827×1169 at zoom 0.5 gives 413×584.
			get
			{
				if (defaultdokumentpapersize == null)
					return new Drawing.Size(0, 0);
				else
					return new Drawing.Size(
						(int)(defaultdokumentpapersize.Width * Zoom),
						(int)(defaultdokumentpapersize.Height * Zoom));
			}
		}


		/// <summary>
		/// Event, das ausgelöst wird, wenn sich der Wert StartSeite geändert hat.
		/// </summary>
		public event System.EventHandler StartSeiteChanged;

		/// <summary>
		/// Event, das ausgelöst wird, wenn sich der Wert Zoom geändert hat.
		/// </summary>
		public event System.EventHandler ZoomChanged;


		/// <summary>
		/// Event, das ausgelöst wird, wenn das UserControl geladen wird.
		/// </summary>
		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
		}


		/// <summary>
		/// Event, das ausgelöst wird, wenn der Benutzer das Mausrad betätigt.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// Wheel up at the top goes to the previous page and scrolls to its bottom, and wheel
			// down at the bottom goes to the next page at its top. Otherwise it scrolls by two
			// thirds of the visible height, clamped to the ends. AutoScrollPosition reads negative
			// but is set positive, hence the sign changes.
			base.OnMouseWheel (e);
			int ymax; int yclip; int yclip2; int ydiff;
			ymax = panelForm.ClientSize.Height;
			yclip = panelForm.AutoScrollMinSize.Height;
			yclip2 = ymax * 2 / 3;
			ydiff = yclip - ymax;

			if (e.Delta > 0)
			{
				if (panelForm.AutoScrollPosition.Y >= 0)
				{
					// Post-decrement: the setter gets the old page minus one and clamps it. The
					// jump to the bottom happens only if the old page was above 0.
					if (StartSeite-- > 0)
						panelForm.AutoScrollPosition = new Drawing.Point(-panelForm.AutoScrollPosition.X, ydiff);
				}
				else if (-panelForm.AutoScrollPosition.Y + yclip2 < 0)
					panelForm.AutoScrollPosition = new Drawing.Point(-panelForm.AutoScrollPosition.X, 0);
				else
					panelForm.AutoScrollPosition = new Drawing.Point(-panelForm.AutoScrollPosition.X, -panelForm.AutoScrollPosition.Y - yclip2);
			}
			else
			{
				if (panelForm.AutoScrollPosition.Y <= -ydiff)
				{
					// Post-increment: the setter clamps to the last page. The jump to the top
					// happens only if a later page existed.
					if (StartSeite++ < SeitenAnzahl - 1)
						panelForm.AutoScrollPosition = new Drawing.Point(-panelForm.AutoScrollPosition.X, 0);
				}
				else if (-panelForm.AutoScrollPosition.Y + yclip2 > ydiff)
					panelForm.AutoScrollPosition = new Drawing.Point(-panelForm.AutoScrollPosition.X, ydiff);
				else
					panelForm.AutoScrollPosition = new Drawing.Point(-panelForm.AutoScrollPosition.X, -panelForm.AutoScrollPosition.Y + yclip2);
			}
		} 


		/// <summary>
		/// Event, das ausgelöst wird, wenn das UserControl in der Größe verändert wird.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			SuspendLayouts(this);
			BerechneAutoZoom();
			BerechneBildGröße();
			ResumeLayouts(this);
			base.OnSizeChanged (e);
		}

		/// <summary>
		/// Suspends the whole subtree so BerechneBildGröße causes no intermediate layouts.
		/// </summary>
		private void SuspendLayouts(Control c)
		{
			c.SuspendLayout();
			foreach(Control a in c.Controls)
				SuspendLayouts(a);
		}
		/// <summary>
		/// Children are resumed before their parent, then everything is repainted.
		/// </summary>
		private void ResumeLayouts(Control c)
		{
			foreach(Control a in c.Controls)
				ResumeLayouts(a);
			c.ResumeLayout(true);
			c.Invalidate(true);
		}



		/// <summary>
		/// Event, das ausgelöst wird, wenn sich der Wert StartSeite geändert hat.
		/// </summary>
		protected virtual void OnStartSeiteChanged(System.EventArgs e)
		{
			if (StartSeiteChanged != null)
				StartSeiteChanged(this, e);
		}

		/// <summary>
		/// Event, das ausgelöst wird, wenn sich der Wert Zoom geändert hat.
		/// </summary>
		protected virtual void OnZoomChanged(System.EventArgs e)
		{
			if (ZoomChanged != null)
				ZoomChanged(this, e);
		}



		/// <summary>
		/// Needs defaultdokumentpapersize, which the Dokument setter provides.
		/// </summary>
		private void BerechneAutoZoom()
		{
			if (dokument == null)
				return;

			if (autoZoom == true)
			{
				//Größe, die von der Browserfläche für Formatdarstellung frei ist.
				int maxHR; int clipHR; int maxVR;
				maxHR = ClientSize.Width - panelFormRahmen.Width - Rahmen.Top - Rahmen.Bottom - DockPadding.Left - DockPadding.Right;
				// The same free width minus a default vertical scrollbar, for the mode with
				// vertical scrolling.
				clipHR = maxHR - new VScrollBar().Size.Width;
				maxVR = ClientSize.Height - panelFormRahmen.Height - Rahmen.Left - Rahmen.Right - DockPadding.Top - DockPadding.Bottom;

				double premaxHR; double preclipHR; double premaxVR;
				premaxHR = (double)maxHR / (double)defaultdokumentpapersize.Width;
				preclipHR = (double)clipHR / (double)defaultdokumentpapersize.Width;
				premaxVR = (double)maxVR / (double)defaultdokumentpapersize.Height;

				//Zoom wird so gesetzt, dass nirgends ein Scrollbalken nötig ist.
				if (zeilen < 1 && (premaxHR >= premaxVR))
					zoom = preclipHR;	//Zoom so einstellen, dass der Y-Scrollbalken verschoben werden kann.
				else if (premaxHR < premaxVR)
					zoom = premaxHR;	//Zoom so einstellen, dass kein Scrollbalken nötig ist, z.B. beim Drucken.
				else
					zoom = premaxVR;
			}
			// Probleme mit HRES/VRES abfangen
			if (zoom < 0.1)
				zoom = 0.1;
			else if (zoom > 5.0)
				zoom = 5.0;
			// Fires on every recalculation, even when the value is unchanged.
			OnZoomChanged(new EventArgs());
		}

		/// <summary>
		/// Makes the page plus frame the minimum scroll size and centres it with the spare space as
		/// padding. An odd remainder goes right or bottom: for example, 101 spare gives 50 and 51.
		/// </summary>
		private void BerechneBildGröße() //Bild ist dann PictureBox
		{
			if (dokument == null)
				return;

			//Falls kein Scrollen da ist, wird das Bild in den Platz zentriert.
			Drawing.Size s;
			s = (Drawing.Size)Papier;
			panelForm.Size = ClientSize - new Drawing.Size(
				DockPadding.Left + DockPadding.Right,
				DockPadding.Top + DockPadding.Bottom);
			panelForm.AutoScrollMinSize = s + new Drawing.Size(
				Rahmen.Left + Rahmen.Right, Rahmen.Top + Rahmen.Bottom);
			s = (Drawing.Size)Papier + new Drawing.Size(
				Rahmen.Left + Rahmen.Right, Rahmen.Top + Rahmen.Bottom);
			Drawing.Size panelFormPadding = panelForm.Size - panelFormRahmen - s;
			// When the page is wider than the area, a horizontal scrollbar takes height, and the
			// reverse for a vertical one.
			if (panelFormPadding.Width < 0)
				panelFormPadding.Height -= new HScrollBar().Size.Height;
			if (panelFormPadding.Height < 0)
				panelFormPadding.Width -= new VScrollBar().Size.Width;
			int size = new VScrollBar().Size.Width;
			if (panelFormPadding.Width > 0)
			{
				panelForm.DockPadding.Left = panelFormPadding.Width / 2;
				panelForm.DockPadding.Right = panelFormPadding.Width - panelFormPadding.Width / 2;
			}
			else
			{
				panelForm.DockPadding.Left = 0;
				panelForm.DockPadding.Right = 0;
			}
			if (panelFormPadding.Height > 0)
			{
				panelForm.DockPadding.Top = panelFormPadding.Height / 2;
				panelForm.DockPadding.Bottom = panelFormPadding.Height - panelFormPadding.Height / 2;
			}
			else
			{
				panelForm.DockPadding.Top = 0;
				panelForm.DockPadding.Bottom = 0;
			}
			s = pictureBox.Size;
		}

		/// <summary>
		/// Draws two ActiveCaption outlines around the page, 1 and 2 px outside, then two
		/// WindowFrame outlines shifted 2 px down-right as a shadow.
		/// </summary>
		private void panelRahmen_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Drawing.Rectangle r = new Drawing.Rectangle(
				panelRahmen.DockPadding.Left,
				panelRahmen.DockPadding.Top,
				panelRahmen.Width - panelRahmen.DockPadding.Left - panelRahmen.DockPadding.Right - 1,
				panelRahmen.Height - panelRahmen.DockPadding.Top - panelRahmen.DockPadding.Bottom - 1);

			//Schatten
			r.Location -= new Drawing.Size(1, 1);
			r.Size += new Drawing.Size(2, 2);
			e.Graphics.DrawRectangle(new Drawing.Pen(SystemColors.ActiveCaption),r);
			r.Location -= new Drawing.Size(1, 1);
			r.Size += new Drawing.Size(2, 2);
			e.Graphics.DrawRectangle(new Drawing.Pen(SystemColors.ActiveCaption),r);
			r.Location += new Drawing.Size(2, 2);
			e.Graphics.DrawRectangle(new Drawing.Pen(SystemColors.WindowFrame),r);
			r.Size -= new Drawing.Size(1, 1);
			e.Graphics.DrawRectangle(new Drawing.Pen(SystemColors.WindowFrame),r);
		}
	}
}
