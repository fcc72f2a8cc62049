/*
 * Integer conversions between hundredths of an inch and tenths of a millimetre, for single values
 * and for all four sides of a Margins.
 */
using System.Drawing.Printing;

namespace DruckUtilities
{
    class Umrechnung
    {

        public static int inch2mm(int inch)
        {
            return inch * 254 / 100;
        }

        /// <summary>
        /// Changes the passed Margins in place and returns the same instance.
        /// </summary>
        public static Margins inch2mm(Margins margins)
        {
            margins.Left = inch2mm(margins.Left);
            margins.Right = inch2mm(margins.Right);
            margins.Top = inch2mm(margins.Top);
            margins.Bottom = inch2mm(margins.Bottom);
            return margins;
        }

        public static int mm2inch(int mm)
        {
            // Integer division truncates, so a round trip can lose a unit: 33 gives 83, which
            // converts back to 32.
            return mm * 100 / 254;
        }

        public static Margins mm2inch(Margins margins)
        {
            margins.Left = mm2inch(margins.Left);
            margins.Right = mm2inch(margins.Right);
            margins.Top = mm2inch(margins.Top);
            margins.Bottom = mm2inch(margins.Bottom);
            return margins;
        }

    }
}
