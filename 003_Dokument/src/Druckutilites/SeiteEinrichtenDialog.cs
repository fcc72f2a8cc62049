/*
 * Runs a PageSetupDialog only when a DruckDokument is attached. When the region is metric and the
 * code is not running on Mono, it converts the margins before the dialog and back again after a
 * cancel.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using System.Drawing.Printing;

namespace DruckUtilities
{
    public class SeiteEinrichtenDialog:CommonDialog
    {
        private PageSetupDialog dialog = null;
        private DruckDokument dokument = null;


        public SeiteEinrichtenDialog()
        {
            dialog = new PageSetupDialog();
        }

        public DruckDokument Dokument
        {
            get { 
               return dokument; 
            }
            set { 
                dokument = value;
                // Setting the document also gives its page settings to the inner dialog, so
                // Dokument must be set before ShowDialog.
                dialog.Document = dokument;
            }
        }

        public override void Reset()
        {
        }

        protected override bool RunDialog(System.IntPtr hwndOwner)
        {
            // With no document attached, returns false and shows nothing.
            if ( dokument== null )
                return false;
            //Mono rechnet die Ränder selbst in mm um
            bool metrisch = RegionInfo.CurrentRegion.IsMetric && Type.GetType("Mono.Runtime") == null;

            // Margins are held in hundredths of an inch and are turned into tenths of a millimetre
            // for display, so 100 becomes 254.
            if (metrisch)
            {
                dialog.PageSettings.Margins 
                    = Umrechnung.inch2mm(dialog.PageSettings.Margins);
            }

            DialogResult res = dialog.ShowDialog();

            if (res == DialogResult.OK)
            {
                return true;

            }
            // Only a cancel gets the reverse conversion. On OK the margins stay as the dialog left
            // them.
            if (metrisch)
            {
                dialog.PageSettings.Margins
                    = Umrechnung.mm2inch(dialog.PageSettings.Margins);
            }
            return false;
        }
    }
}
