/*
 * Shows one analog value of a WertItem in two forms: an input form with a horizontal scrollbar, a
 * NumericUpDown and a unit label, and an indicator form with a vertical fill bar and a read-only
 * text box. The two forms sit in the same area, and _SetVisibility shows one or the other by mode.
 * Values set in code go through the Value setter, which only mirrors them into the child controls.
 * Edits by the user go through ChangeValue, which snaps the value to the step grid and passes it
 * on to base.Value. Both paths set fChangingValue so that the ValueChanged events raised by the
 * children do not feed back in.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;

using ProgrammSpace;
using HardwareSpace;

namespace EvtaVel.Controls
{
    //
    //
    // ScrollbarControl als UserControl
    //
    //
    public class AnalogControl : ModControl
    {
        const int TextBreite = 80;
        const int NumboxBreite = 62;
        const int BarBreite = 75;
        const int ControlHeight = 19;
        /// <summary>
        /// Reentrancy guard shared by the Value setter, ChangeValue and both ValueChanged handlers;
        /// while it is true, each of them returns at once.
        /// </summary>
        protected bool fChangingValue = false;
        NumericUpDown numbox = new NumericUpDown();
        HScrollBar bar = new HScrollBar();
        TextBox textbox = new TextBox();
        RangeBar rangebar = new RangeBar();
        Label labelEinheit = new Label();
        int RangeBarBreite = 8;
        /// <summary>
        /// Holds the displayed value and its unit; the setters change it in place through SetWert
        /// and never replace it.
        /// </summary>
        [NonSerialized] private GFloat PrivValue = 0;
        private WertItem host;

        #region Initialisierung


        public AnalogControl(WertItem item)
        {
            host = item;
            // The unit must be copied before the label text is read from Value a few lines below.
            this.PrivValue.Einheit = item.operand.Wert.Einheit;

            this.Height = ControlHeight;

            bar.SmallChange = 1;
            bar.Minimum = 0;
            bar.LargeChange = 1;
            bar.ValueChanged += new EventHandler(bar_ValueChanged);
            // The bar sits in the lower part of the 19-pixel row, at y=7 with height 11, and is 75
            // wide; the numeric box starts one pixel to its right at x=76.
            bar.SetBounds(bar.Bounds.X,
                        (int)(this.Height * 0.4),
                        BarBreite,
                        (int)(((double)this.Height * 0.6)));
            bar.Cursor = Cursors.Hand;

            numbox.ValueChanged += new EventHandler(numeric_ValueChanged);
            numbox.Leave += new EventHandler(numbox_Leave);
            numbox.Enter += new EventHandler(numbox_Enter);
            this.numbox.Font = new System.Drawing.Font(numbox.Font.FontFamily, 8);
            numbox.SetBounds(bar.Bounds.Right + 1,
                             0,
                             NumboxBreite,
                             this.Bounds.Height - 1,
                             BoundsSpecified.All);

            // The range bar and the text box overlap the scrollbar area; this works because
            // _SetVisibility never shows both sets at once.
            rangebar.SetBounds(rangebar.Bounds.X,
                               rangebar.Bounds.Y,
                               RangeBarBreite,
                               this.Bounds.Height - 1);

            this.textbox.SetBounds(rangebar.Bounds.Right + 1,
                         this.Bounds.Top - 1,
                         TextBreite,
                         this.Bounds.Height - 1);
            this.textbox.Font = new System.Drawing.Font(this.textbox.Font.FontFamily, 8);
            textbox.ReadOnly = true;
            this.labelEinheit.SetBounds(numbox.Bounds.Right,
                                        this.Bounds.Top + 2,
                                        50,
                                        this.Bounds.Height - 2);
            this.labelEinheit.Text = this.Value.Einheit.Einheit;

            // Without a value range, the numeric box keeps its default limits and no starting
            // value is set.
            if (host.operand.wertebereich != null)
            {
                SetRange(host.operand.wertebereich);
            }

            this.Controls.Add(this.bar);
            this.Controls.Add(this.numbox);
            this.Controls.Add(this.rangebar);
            this.Controls.Add(this.textbox);
            this.Controls.Add(this.labelEinheit);

        }

        #endregion

        #region Eigenschaften

        public override GFloat Value
        {
            get
            {
                return PrivValue;
            }
            set
            {
                // A set made during another update is dropped silently.
                if (fChangingValue) return;
                fChangingValue = true;

                PrivValue.SetWert(value);
                decimal dval = (decimal)PrivValue;
                // A value outside the numeric box limits leaves the box and the scrollbar
                // unchanged, but the range bar and the text still receive it.
                if ((numbox.Minimum <= dval) && (numbox.Maximum >= dval))
                {
                    numbox.Value = dval;
                    if (bar.Visible)
                    {
                        // A missing or zero step counts as 1, so the position division below
                        // cannot divide by zero.
                        decimal step = host.operand.wertebereich != null ? host.operand.wertebereich.step : 0;
                        if (step == 0) step = 1;
                        int pos;

                        // For very wide ranges, the offset from the minimum is taken in GFloat
                        // before the conversion to decimal.
                        if ((numbox.Minimum < -32760) || (numbox.Maximum > 32760))  //Bei Virtuellen Schalter
                        {
                            // Example: minimum 0, step 0.5 and value 2.3 give 4.6, which rounds to
                            // position 5.
                            pos = (int)Math.Round((decimal)(PrivValue - (GFloat)numbox.Minimum) / step);
                        }
                        else  //Bei Grenzen
                        {
                            pos = (int)Math.Round((dval - numbox.Minimum) / step);
                        }
                        // A position beyond bar.Maximum makes the assignment throw; the exception
                        // is swallowed and the bar keeps its old position.
                        try
                        {
                            bar.Value = pos;
                        }
                        catch (Exception) { }
                    }
                }
                rangebar.Value = dval;
                textbox.Text = PrivValue.ToString(numbox.DecimalPlaces);
                rangebar.Invalidate();
                fChangingValue = false;
            }
        }

        #endregion

        #region Funktionsroutinen

        /// <summary>
        /// The range bar gets the limits of bereich, while the numeric box and the scrollbar get
        /// the range returned by GetForcenWertebereich. SetSimRange must run first so that the
        /// final Value assignment is checked against the new limits.
        /// </summary>
        public override void SetRange(CWertebereich bereich)
        {
            rangebar.Minimum = (decimal)bereich.min;
            rangebar.Maximum = (decimal)bereich.max;
            SetSimRange(HardwareOperand.GetForcenWertebereich(host.operand, bereich));
            Value = bereich.min;
        }

        #endregion

        #region Ereignisroutinen

        /// <summary>
        /// Turns the scrollbar position back into a value: numbox.Minimum plus position times step.
        /// Example: minimum 10, step 0.5 and position 4 give 12.
        /// </summary>
        private void bar_ValueChanged(object sender, System.EventArgs e)
        {
            if (fChangingValue) return;
            GFloat value = new GFloat(numbox.Minimum + (decimal)bar.Value * host.operand.wertebereich.step, new CEinheit(""), true);

            if (Value != value)
            {
                ChangeValue(value);
            }
        }

        /// <summary>
        /// Typed or spun edits go straight to ChangeValue, which may snap them to the grid and
        /// write the result back into the box.
        /// </summary>
        private void numeric_ValueChanged(object sender, System.EventArgs e)
        {
            if (fChangingValue) return;
            ChangeValue((GFloat)numbox.Value);
        }

        #endregion

        #region Protected Routinen

        private void _SetVisibility(Modus mode)
        {
            switch (mode)
            {
                // Indicator mode shows only the fill bar and the read-only text.
                case Modus.Indicator:
                    this.bar.Hide();
                    this.numbox.Hide();
                    this.labelEinheit.Hide();

                    this.rangebar.Show();
                    this.textbox.Text = this.PrivValue.ToString();
                    this.textbox.BackColor = this.BackColor;
                    this.textbox.Show();
                    break;

                case Modus.Input:
                    this.bar.Show();
                    this.numbox.Show();
                    this.labelEinheit.Show();

                    this.rangebar.Hide();
                    this.textbox.Hide();
                    break;

                // Only this mode hides the control itself; the other modes change only the
                // children.
                case Modus.None:
                    this.Visible = false;
                    break;
            }
        }

        protected void SetSimRange(CWertebereich bereich)
        {
            numbox.Minimum = (decimal)bereich.min;
            numbox.Maximum = (decimal)bereich.max;

            // auflösung becomes the number of scrollbar positions, so that position times step
            // spans the range.
            bar.Maximum = (int)(bereich.auflösung);
            numbox.Increment = bereich.step;
            numbox.SetBounds(bar.Bounds.Right + 1,
                             0,
                             NumboxBreite,
                             this.Bounds.Height - 1,
                             BoundsSpecified.All);

            int dec = bereich.DecimalStellen();
            // NumericUpDown does not accept negative DecimalPlaces, so the value is clamped to 0.
            if (dec < 0)
            {
                dec = 0;
            }
            numbox.DecimalPlaces = dec;
            this.Value = bereich.min;
        }
        #endregion
        #region Padding

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handlers are detached before the children are disposed, so that no event
                // reaches this control during teardown.
                if (this.numbox != null)
                {
                    this.bar.ValueChanged -= new System.EventHandler(this.bar_ValueChanged);
                    this.numbox.ValueChanged -= new System.EventHandler(this.numeric_ValueChanged);
                    this.numbox.Leave -= new System.EventHandler(this.numbox_Leave);
                    this.numbox.Enter -= new System.EventHandler(this.numbox_Enter);

                    this.bar.Dispose();
                    this.numbox.Dispose();
                    this.rangebar.Dispose();
                    this.textbox.Dispose();
                    this.labelEinheit.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public class RangeBar : UserControl
        {
            public decimal Minimum = 0;
            public decimal Maximum = 100;
            public decimal Value = 0;

            /// <summary>
            /// Draws a vertical level gauge: empty space in white on top, and the filled part as a
            /// gradient from the level down to the bottom.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);

                Graphics g = e.Graphics;

                Rectangle r;
                r = new Rectangle(Bounds.X, this.Bounds.Y,
                    this.Width, this.Height);

                // Any value outside Minimum..Maximum paints the whole bar red, and no level is
                // drawn.
                if ((this.Value < this.Minimum) || (this.Value > this.Maximum))
                {
                    g.FillRectangle(new SolidBrush(Color.Red), r);
                    return;
                }
                else
                {
                    r.Height -= 1;
                    r.Width -= 1;
                    g.DrawRectangle(new Pen(Color.Black), r);
                }

                int pos;
                // With equal limits, the only in-range value is the minimum itself, so the level
                // is 0 and there is no division by zero.
                if (Maximum == Minimum)
                {
                    pos = 0;
                }
                else
                {
                    // Example: height 18 becomes 17 above, so the scale is 16 pixels; a value of
                    // 50 in the range 0..100 gives pos 8.
                    pos = (int)((Value - Minimum) * (r.Height - 1) / (Maximum - Minimum));
                }

                r.X += 1;
                r.Width -= 1;
                r.Y += 1;
                r.Height -= 1;
                // Continuing the example: the inner height is 16, so the fill starts at
                // y=16-8+1=9.
                r.Y = r.Height - pos + 1;

                LinearGradientBrush myfillBrush = new LinearGradientBrush(r, Color.DarkOrchid, Color.CornflowerBlue, LinearGradientMode.Vertical);
                g.FillRectangle(myfillBrush, r);

                // The white area covers the rows from 1 up to just above the fill start, hiding
                // the space above the level.
                r.Height = r.Y - 1;
                r.Y = 1;

                g.FillRectangle(new SolidBrush(Color.White), r);
            }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                base.OnMouseDown(e);
                // A right click on the gauge builds the same context menu as a right click on the
                // parent control.
                if (e.Button == MouseButtons.Right)
                {
                    (this.Parent as AnalogControl).SetContextMenu();
                }
            }

        }

        private void numbox_Leave(object sender, System.EventArgs e)
        {
            decimal val = numbox.Value;
            Form1.form.EndTextEdit();
        }

        private void numbox_Enter(object sender, System.EventArgs e)
        {
            Form1.form.StartTextEdit();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Right)
            {
                SetContextMenu();
            }
        }

        public override void SetEinheit(CEinheit einheit)
        {
            this.labelEinheit.Text = einheit.Einheit;
            this.PrivValue.Einheit = einheit;
            this.Update();
        }

        /// <summary>
        /// Handles user edits. It snaps in-range values to minimum plus a whole number of steps,
        /// updates every child and then passes the result to base.Value. Out-of-range values are
        /// passed on unchanged and make the gauge paint red.
        /// </summary>
        protected void ChangeValue(GFloat value)
        {
            if (fChangingValue) return;
            fChangingValue = true;

            decimal dval = (decimal)value;
            try
            {
                GFloat newcause;
                if ((numbox.Minimum <= dval) && (numbox.Maximum >= dval))
                {
                    // Unlike the Value setter, this reads the step from wertebereich with no null
                    // check.
                    decimal step = host.operand.wertebereich.step;
                    if (step == 0) step = 1;
                    int pos;

                    if ((numbox.Minimum < -32760) || (numbox.Maximum > 32760))  //Bei Virtuellen Schalter
                    {
                        pos = (int)Math.Round((decimal)(value - (GFloat)numbox.Minimum) / step);
                        // Example: minimum 0, step 0.5 and value 2.3 give position 5 and the
                        // snapped value 2.5.
                        newcause = (GFloat)numbox.Minimum + (GFloat)((decimal)pos * step);
                    }
                    else  //Bei Sonstigen Berechnung
                    {
                        pos = (int)Math.Round((dval - numbox.Minimum) / step);
                        newcause = (GFloat)(numbox.Minimum + (decimal)pos * step);
                    }
                    try
                    {
                        bar.Value = pos;
                    }
                    catch (Exception) { }
                    // The snapped value is written back, so a typed 2.3 appears as 2.5; the guard
                    // keeps this from raising ChangeValue again.
                    numbox.Value = dval = (decimal)newcause;
                }
                else
                {
                    newcause = value;
                }
                rangebar.Value = dval;

                // PrivValue must hold the new value before base.Value is set.
                PrivValue.SetWert(newcause);

                textbox.Text = newcause.ToString();

                base.Value = newcause;
            }
            catch { }
            rangebar.Invalidate();
            fChangingValue = false;
        }
        #endregion

        #region ContextMenu

        /// <summary>
        /// Anhängen der ContextMenus an eine View
        /// </summary>
        public void SetContextMenu()
        {
            try
            {
                // Any exception here, such as a TreeView that is not a HardwareView, leaves the
                // existing context menu as it was.
                this.host.TreeView.ContextMenu = ((this.host.TreeView as HardwareView).GetContextMenu(this.host));
            }
            catch { }
        }

        #endregion

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (x != Left || y != Top) // nur beim Verschieben (Mono ruft dies auch beim Einblenden)
                Visible = false;
            base.SetBoundsCore(x, y, width, height, specified);
            // The children are set again for the current mode after every bounds change, because
            // the move above may have hidden the control.
            _SetVisibility(mod);
        }
    }
}
