/*
 * Edits a FeldbusItem's operand value with one of two editors. A NumericUpDown handles ranges on a
 * step grid; a free-text box parsed as GFloat is used when the range resolution is 0 or at least
 * 1000000000 (_fFloat). SetRange and SetSimRange decide that mode and configure the numeric box,
 * and _SetVisibility then shows one editor for the current mode. User input from either editor
 * goes through ChangeValue, which snaps grid values and assigns base.Value; the Value setter only
 * refreshes the displays. fChangingValue stops updates made from code from re-entering these
 * handlers.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;

using ProgrammSpace;
using HardwareSpace;

namespace EvtaVel.Controls
{
    public class FeldbusControl : ModControl
    {
        private const int NumboxBreite = 80;
        private const int TextBoxBreite = 120;
        private const int ControlHeight = 19;

        private TextBox textbox = new TextBox();
        private NumericUpDown numbox = new NumericUpDown();
        [NonSerialized] private GFloat PrivValue = 0;
        /// <summary>
        /// SetSimRange recomputes this from the forced range, so its result replaces the one
        /// SetRange computed.
        /// </summary>
        private bool _fFloat = false;
        private FeldbusItem host;
        protected bool fChangingValue = false;

        /// <summary>
        /// Both editors sit at (0,0), and _SetVisibility shows one of them. The control is hidden
        /// after construction and stays hidden until its Visible is set, because _SetVisibility
        /// only switches the editors.
        /// </summary>
        public FeldbusControl(FeldbusItem item)
        {
            host = item;
            this.PrivValue.Einheit = item.operand.Wert.Einheit;

            this.Height = ControlHeight;

            numbox.ValueChanged += new EventHandler(numeric_ValueChanged);
            numbox.Leave += new EventHandler(numbox_Leave);
            numbox.Enter += new EventHandler(numbox_Enter);
            this.numbox.Font = new System.Drawing.Font(this.numbox.Font.FontFamily, 8);

            numbox.SetBounds(0,
                             0,
                             NumboxBreite,
                             this.Bounds.Height - 1,
                             BoundsSpecified.All);

            this.textbox.Enter += new EventHandler(textbox_Enter);
            this.textbox.AcceptsReturn = true;
            this.textbox.KeyDown += new KeyEventHandler(textbox_KeyDown);
            this.textbox.Leave += new EventHandler(textbox_Leave);
            this.textbox.SetBounds(0,
                         0,
                         TextBoxBreite,
                         this.Bounds.Height - 1);
            this.textbox.Font = new System.Drawing.Font(this.textbox.Font.FontFamily, 8);
            if (host.operand.wertebereich != null)
            {
                SetRange(host.operand.wertebereich);
            }
            this.Hide();
            this.Controls.Add(this.numbox);
            this.Controls.Add(this.textbox);
        }

        #region Eigenschaften

        /// <summary>
        /// In-range values also go to the numeric box. The text always gets the value, formatted
        /// with the numeric box's decimal places, which is 10 in free-text mode.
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
                if ((this.numbox.Minimum <= dval) && (this.numbox.Maximum >= dval))
                {
                    this.numbox.Value = dval;
                }
                this.textbox.Text = PrivValue.ToString(numbox.DecimalPlaces);
                fChangingValue = false;
            }
        }

        #endregion

        #region Funktionsroutinen

        public override void SetRange(CWertebereich bereich)
        {
            // Value is set twice: SetSimRange sets it to the forced range's minimum, then the next
            // line sets bereich.min.
            _fFloat = bereich.auflösung >= 1000000000 || bereich.auflösung == 0;
            SetSimRange(HardwareOperand.GetForcenWertebereich(host.operand, bereich));
            Value = bereich.min;
        }

        #endregion

        #region Ereignisroutinen

        /// <summary>
        /// Moving focus to the tree view raises the text box's Leave event, which commits the text
        /// through textbox_Leave.
        /// </summary>
        private void textbox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyData)
            {
                case Keys.Enter:
                    host.TreeView.Select();
                    break;
            }
        }

        /// <summary>
        /// Parsed text is committed through ChangeValue. On a parse error a message box shows the
        /// parser's message. Retry restarts text editing and returns without calling EndTextEdit;
        /// Cancel puts the current value back into the text box before EndTextEdit.
        /// </summary>
        private void textbox_Leave(object sender, System.EventArgs e)
        {
            string what;
            GFloat val;

            if (GFloat.ParseStringForGFloat(this.textbox.Text, out val, out what))
            {
                ChangeValue(val);
            }
            else
            {
                if (MessageBox.Show(this, what, Form1.res.GetString("txt62"), MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) == DialogResult.Retry)
                {
                    Form1.form.StartTextEdit();
                    return;
                }
                else
                {
                    textbox.Text = this.Value.ToString();
                }
            }
            Form1.form.EndTextEdit();
        }

        private void textbox_Enter(object sender, System.EventArgs e)
        {
            if (fChangingValue) return;
            Form1.form.StartTextEdit();
        }

        private void numeric_ValueChanged(object sender, System.EventArgs e)
        {
            if (fChangingValue) return;
            ChangeValue((GFloat)numbox.Value);
        }
        #endregion

        #region Protected Routinen

        /// <summary>
        /// Indicator shows a read-only grey text box. Input shows the editable text box in
        /// free-text mode and the numeric box otherwise. None hides the whole control.
        /// </summary>
        private void _SetVisibility(Modus mode)
        {
            switch (mode)
            {
                case Modus.Indicator:
                    this.numbox.Hide();

                    this.textbox.Text = this.PrivValue.ToString();
                    this.textbox.ReadOnly = true;
                    this.textbox.BackColor = Color.Gainsboro;
                    this.textbox.Show();
                    break;

                case Modus.Input:
                    if (_fFloat)
                    {
                        this.numbox.Hide();
                        this.textbox.Text = this.PrivValue.ToString();
                        this.textbox.ReadOnly = false;
                        this.textbox.Show();
                    }
                    else
                    {
                        this.textbox.Hide();
                        this.numbox.Show();
                    }
                    break;

                case Modus.None:
                    this.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// Reapplies the editor choice from mod after each bounds change. A moved control stays
        /// hidden, because this code never sets Visible back to true.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (x != Left || y != Top) // nur beim Verschieben (Mono ruft dies auch beim Einblenden)
                Visible = false;
            base.SetBoundsCore(x, y, width, height, specified);
            _SetVisibility(mod);
        }

        /// <summary>
        /// In free-text mode the numeric box steps by 1 with 10 decimal places. Otherwise it uses
        /// the range's step and decimal places, clamped at 0 because DecimalPlaces rejects negative
        /// values. The limits are set before the final Value assignment so that its range check
        /// uses them.
        /// </summary>
        protected void SetSimRange(CWertebereich bereich)
        {
            _fFloat = bereich.auflösung >= 1000000000 || bereich.auflösung == 0;
            numbox.Minimum = (decimal)bereich.min;
            numbox.Maximum = (decimal)bereich.max;

            if (_fFloat)
            {
                numbox.Increment = 1;
                numbox.DecimalPlaces = 10;
            }
            else
            {
                numbox.Increment = bereich.step;
                int dec = bereich.DecimalStellen();
                if (dec < 0)
                {
                    dec = 0;
                }
                numbox.DecimalPlaces = dec;
            }
            this.Value = bereich.min;
        }
        #endregion
        #region Padding

        /// <summary>
        /// Only when disposing is true: detaches the numeric box handlers and disposes both
        /// editors.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.numbox != null)
                {
                    this.numbox.ValueChanged -= new System.EventHandler(this.numeric_ValueChanged);
                    this.numbox.Leave -= new System.EventHandler(this.numbox_Leave);
                    this.numbox.Enter -= new System.EventHandler(this.numbox_Enter);
                    this.numbox.Dispose();
                    this.textbox.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Right)
            {
                SetContextMenu();
            }
        }

        /// <summary>
        /// Enter and Leave bracket numeric-box editing with StartTextEdit and EndTextEdit.
        /// </summary>
        private void numbox_Leave(object sender, System.EventArgs e)
        {
            decimal val = numbox.Value;
            Form1.form.EndTextEdit();
        }

        private void numbox_Enter(object sender, System.EventArgs e)
        {
            Form1.form.StartTextEdit();
        }

        /// <summary>
        /// Changes only the unit, then forces an immediate repaint of invalidated areas.
        /// </summary>
        public override void SetEinheit(CEinheit einheit)
        {
            this.PrivValue.Einheit = einheit;
            this.Update();
        }

        /// <summary>
        /// Free-text values inside the numeric limits are stored as typed; other in-range values
        /// are snapped to whole steps from the minimum. Example with minimum 0 and step 2: input 7
        /// is 3.5 steps, and Math.Round on decimal rounds that to the even 4, so 8 is stored; input
        /// 5 is 2.5 steps, giving 2, so 4 is stored. Out-of-range values are stored unchanged and
        /// leave the numeric box alone.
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
                    if (_fFloat)
                    {
                        newcause = value;
                    }
                    else
                    {
                        decimal step = host.operand.wertebereich.step;
                        if ((step == 0)) step = 1;
                        // When either limit lies beyond ±32767, the offset is subtracted as GFloat
                        // before the division; otherwise decimal arithmetic is used throughout.
                        if ((numbox.Minimum < -32767) || (numbox.Maximum > 32767))  //Bei Virtuellen Schaltern
                        {
                            int nws = (int)Math.Round((decimal)(value - (GFloat)numbox.Minimum) / step);
                            newcause = (GFloat)numbox.Minimum + (GFloat)((decimal)nws * step);
                        }
                        else  //Sonstige Berechnung
                        {
                            int nws = (int)Math.Round((dval - numbox.Minimum) / step);
                            newcause = (GFloat)(numbox.Minimum + (decimal)nws * step);
                        }
                    }
                    // The numeric box shows the snapped value. Its ValueChanged handler returns
                    // early because the flag is still set.
                    numbox.Value = dval = (decimal)newcause;
                }
                else
                {
                    newcause = value;
                }
                PrivValue.SetWert(newcause);

                textbox.Text = newcause.ToString();

                base.Value = newcause;
            }
            catch { }
            // Cleared after the try, so the flag resets even when a step above threw.
            fChangingValue = false;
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
    }
}
