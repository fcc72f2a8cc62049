/*
 * Displays an analog WertItem value read-only, as the RangeBar gauge from AnalogControl plus a
 * text box. SetRange sets the gauge limits from the operand's range, and the Value setter pushes
 * each new value into the gauge and the text. ChangeValue does the same and also hands the value
 * to the base class. The fChangingValue flag keeps either path from running while the other is
 * active. In Input mode both children are hidden.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using ProgrammSpace;
using HardwareSpace;
using System.Resources;

namespace EvtaVel.Controls
{
    //
    //
    // AnalogOutControl als UserControl
    //
    //
    public class AnalogOutControl : ModControl
    {
        TextBox textbox = new TextBox();
        AnalogControl.RangeBar rangebar = new AnalogControl.RangeBar();
        int RangeBarBreite = 8;
        int TextBreite = 80;
        int ControlHeight = 19;

        /// <summary>
        /// The number and unit on display. The unit comes from the operand in the constructor and
        /// later from SetEinheit.
        /// </summary>
        [NonSerialized] private GFloat PrivValue = 0;
        private WertItem host;
        protected bool fChangingValue = false;

        #region Initialisierung


        /// <summary>
        /// Places the gauge at x 0, 8 pixels wide, with the text box one pixel to its right. The
        /// range is applied only when the operand has one, before the children are added.
        /// </summary>
        public AnalogOutControl(WertItem item)
        {
            host = item;
            this.PrivValue.Einheit = item.operand.Wert.Einheit;

            this.Height = ControlHeight;

            rangebar.SetBounds(rangebar.Bounds.X,
                               rangebar.Bounds.Y,
                               RangeBarBreite,
                               this.Bounds.Height - 1);

            this.textbox.SetBounds(rangebar.Bounds.Right + 1,
                         this.Bounds.Top - 1,
                         TextBreite,
                         this.Bounds.Height - 1);
            this.textbox.Font = new System.Drawing.Font(this.textbox.Font.FontFamily, 8);

            if (host.operand.wertebereich != null)
            {
                SetRange(host.operand.wertebereich);
            }

            this.Controls.Add(this.rangebar);
            this.Controls.Add(this.textbox);
        }

        #endregion

        #region Eigenschaften

        /// <summary>
        /// No range check is needed here: a value outside the gauge limits just makes the gauge
        /// paint red.
        /// </summary>
        public override GFloat Value
        {
            get
            {
                return PrivValue;
            }
            set
            {
                if (fChangingValue) return;
                fChangingValue = true;

                PrivValue.SetWert(value);
                decimal dval = (decimal)PrivValue;
                rangebar.Value = dval;
                textbox.Text = PrivValue.ToString();
                rangebar.Invalidate();
                fChangingValue = false;
            }
        }

        #endregion

        #region Funktionsroutinen

        /// <summary>
        /// The gauge gets the limits of bereich. SetSimRange then sets Value to the minimum of the
        /// range from HardwareOperand.GetForcenWertebereich, and the last line overwrites that with
        /// bereich.min.
        /// </summary>
        public override void SetRange(CWertebereich bereich)
        {
            rangebar.Minimum = (decimal)bereich.min;
            rangebar.Maximum = (decimal)bereich.max;
            SetSimRange(HardwareOperand.GetForcenWertebereich(host.operand, bereich));
            Value = bereich.min;
        }

        #endregion


        #region Protected Routinen

        /// <summary>
        /// Modes other than the three listed return unchanged. In Indicator mode the text is
        /// refreshed only when the text box was hidden, so an already visible box keeps the text
        /// the setter wrote.
        /// </summary>
        private void _SetVisibility(Modus mode)
        {
            switch (mode)
            {
                default: return;

                case Modus.Indicator:
                    if (!this.rangebar.Visible)
                    {
                        this.rangebar.Show();
                    }
                    if (!this.textbox.Visible)
                    {
                        this.textbox.Text = this.PrivValue.ToString();
                        this.textbox.Show();
                    }
                    break;

                case Modus.Input:
                    this.rangebar.Hide();
                    this.textbox.Hide();
                    break;

                case Modus.None:
                    this.Visible = false;
                    break;
            }
        }

        protected void SetSimRange(CWertebereich bereich)
        {
            int dec = bereich.DecimalStellen();
            if (dec < 0)
            {
                dec = 0;
            }
            this.Value = bereich.min;
        }

        #endregion
        #region Padding

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.rangebar != null)
                {
                    this.rangebar.Dispose();
                    this.textbox.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Like the setter, but it also assigns base.Value. A throw inside the try skips the rest
        /// of it, and the flag is cleared afterwards either way.
        /// </summary>
        protected void ChangeValue(GFloat value)
        {
            if (fChangingValue) return;
            fChangingValue = true;

            PrivValue.SetWert(value);
            decimal dval = (decimal)PrivValue;
            try
            {
                rangebar.Value = dval;
                textbox.Text = PrivValue.ToString();
                base.Value = PrivValue;
            }
            catch { }
            rangebar.Invalidate();
            fChangingValue = false;
        }

        /// <summary>
        /// Changes only the stored value's unit; the text box shows the new unit after the next
        /// value update.
        /// </summary>
        public override void SetEinheit(CEinheit einheit)
        {
            this.PrivValue.Einheit = einheit;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Right)
            {
                SetContextMenu();
            }
        }
        #endregion
        #region ContextMenu

        /// <summary>
        /// Anhängen der ContextMenus an eine View
        /// </summary>
        public void SetContextMenu()
        {
            // Any exception, including one from a null cast result, is ignored and leaves the menu
            // unchanged.
            try
            {
                this.host.TreeView.ContextMenu = ((this.host.TreeView as HardwareView).GetContextMenu(this.host));
            }
            catch { }
        }

        #endregion

        /// <summary>
        /// After a move the control is hidden. _SetVisibility switches only the children and never
        /// sets Visible back to true.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (x != Left || y != Top) // nur beim Verschieben (Mono ruft dies auch beim Einblenden)
                Visible = false;
            base.SetBoundsCore(x, y, width, height, specified);
            _SetVisibility(mod);
        }
    }
}
