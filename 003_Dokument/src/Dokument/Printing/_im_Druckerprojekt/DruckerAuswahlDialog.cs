using System;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace DruckUtilities
{
	/// <summary>
	/// DruckerAuswahlDialog verwendet einen PrintDialog, der speziell
	/// für das Drucken eines Dokumentes gedacht ist.
	/// 
	/// Die Objekte Drucker und DruckDokument werden separat behandelt,
	/// da mehrere Objekte des Drucker in der Lage sein müssen, dasselbe
	/// DruckDokument zu drucken.
	/// </summary>
	public class DruckerAuswahlDialog : System.Windows.Forms.CommonDialog
	{
		private DruckDokument	dokument;
		private	PrintDialog		dialog;
		
		public DruckerAuswahlDialog()
		{
			dialog = new PrintDialog();
		}

		public DruckDokument Dokument
		{
			get
			{
				return dokument;
			}
			set
			{
				// The PrintDialog writes the chosen printer into this document's PrinterSettings.
				dialog.Document = (PrintDocument)( dokument = value );
			}
		}

		/// <summary>
		/// Nothing is reset, so settings remain between calls.
		/// </summary>
		public override void Reset()
		{
		}

		protected override bool RunDialog(IntPtr hwndOwner)
		{
			// hwndOwner is not passed on. Only OK counts as success.
			DialogResult result = dialog.ShowDialog();
			
			if( result == DialogResult.OK )
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
