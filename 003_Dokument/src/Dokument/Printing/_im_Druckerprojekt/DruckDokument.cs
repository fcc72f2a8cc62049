/*
 * PrintDocument subclass that turns margin correction on for real printing and off under a
 * PreviewPrintController. It also offers a helper that measures the printer's unprintable offset.
 * Subclasses read SeitenrandKorrekturEnable in their own page handlers.
 */
using System;
using System.Drawing;
using Drawing = System.Drawing;
using System.Runtime.InteropServices;
using Printing = System.Drawing.Printing;


namespace DruckUtilities
{
	/// <summary>
	/// DPI... und Offset-Berechnungen siehe
	/// http://support.microsoft.com/support/kb/articles/Q230/0/73.asp
	/// </summary>
	public class DruckDokument : Printing.PrintDocument
	{

		private bool seitenrandKorrekturEnable;

		public DruckDokument() : base() {}

		protected override void OnBeginPrint(System.Drawing.Printing.PrintEventArgs e)
		{
			base.OnBeginPrint (e);
		}

		protected override void OnPrintPage(System.Drawing.Printing.PrintPageEventArgs e)
		{
			Rectangle r = e.MarginBounds;
			if (PrintController.GetType() != typeof(Printing.PreviewPrintController))	//Seitenrandkorrektur nur außerhalb des PreviewPrintControllers
			{
				SeitenrandKorrekturEnable = true;
			}
			else
				SeitenrandKorrekturEnable = false;
			// Handlers get a fresh args object, so Cancel and HasMorePages are copied back to e,
			// which the print controller reads to continue or stop.
			System.Drawing.Printing.PrintPageEventArgs ne = new System.Drawing.Printing.PrintPageEventArgs(e.Graphics, r, e.PageBounds, e.PageSettings);
			base.OnPrintPage (ne);
			e.Cancel = ne.Cancel;
			e.HasMorePages = ne.HasMorePages;
		}


		public bool SeitenrandKorrekturEnable
		{
			get	{ return seitenrandKorrekturEnable; }
			set { seitenrandKorrekturEnable = value; }
		}


		[DllImport("gdi32.dll")]
		private static extern int GetDeviceCaps(
			IntPtr hdc, // Handle to device context
			int capindex // Index of capability
			); //Quelle MS-KnowledgeBase

		/// <summary>
		/// Reads the physical offset of the printable area (indices 112 and 113) in device pixels
		/// and converts it to hundredths of an inch with the Graphics DPI. For example, 50 px at
		/// 600 dpi gives 8 (8.33 truncated), which is returned negated as (-8, -8) for use with
		/// Rectangle.Offset.
		/// </summary>
		public static Drawing.Point SeitenrandKorrektur(Drawing.Graphics g)
		{
			IntPtr ptr = g.GetHdc();
			int x = GetDeviceCaps(ptr, 112); int y = GetDeviceCaps(ptr, 113);
			// The HDC is released before DpiX and DpiY are read, so g is not used while the HDC is
			// held.
			g.ReleaseHdc(ptr);
			x = (int)(x * 100d / g.DpiX);
			y = (int)(y * 100d / g.DpiY);
			return new Drawing.Point(-x, -y);
		}

		protected Drawing.Point SeitenOffset(Drawing.Graphics g)
		{
			IntPtr ptr = g.GetHdc();
			int x = GetDeviceCaps(ptr, 112); int y = GetDeviceCaps(ptr, 113);
			g.ReleaseHdc(ptr);
			x = (int)(x * 100d / g.DpiX);
			y = (int)(y * 100d / g.DpiY);
			return new Drawing.Point(-x, -y);
		}
	}
}
