/*
 * Toggle button for a two-state value. Clicking flips Value between 0 and 1, and the setter
 * colours the button with ONFarbe or OFFFarbe. The display mode decides whether the button can be
 * clicked.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using ProgrammSpace;

namespace EvtaVel.Controls
{
    public class InputButton : ModControl
    {
        public System.Windows.Forms.Button button = new System.Windows.Forms.Button();
        private GFloat PrivValue = 0;

        public InputButton()
        {
            button.SetBounds(0, 0, 10, 17);
            button.Click += new EventHandler(button_Click);
            this.Controls.Add(button);
        }

        #region Kapseln

        public override GFloat Value
        {
            get
            {
                return PrivValue;
            }
            // On uses the Popup style and off uses Standard. This overrides the style
            // _SetVisibility chose until its next run.
            set
            {
                PrivValue = value;
                if ((bool)PrivValue)
                {
                    button.BackColor = ONFarbe;
                    button.FlatStyle = FlatStyle.Popup;
                }
                else
                {
                    button.BackColor = this.OFFFarbe;
                    button.FlatStyle = FlatStyle.Standard;
                }
            }
        } //Value

        #endregion

        /// <summary>
        /// Input makes the button clickable with a hand cursor; Indicator disables it with the flat
        /// style; None hides the whole control.
        /// </summary>
        private void _SetVisibility(Modus mode)
        {
            switch (mode)
            {
                case Modus.Input:
                    this.button.FlatStyle = FlatStyle.Standard;
                    this.button.Cursor = Cursors.Hand;
                    this.button.Enabled = true;
                    break;

                case Modus.Indicator:
                    this.button.FlatStyle = FlatStyle.Flat;
                    this.button.Cursor = Cursors.Default;
                    this.button.Enabled = false;
                    break;

                case Modus.None:
                    this.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// Reapplies the button style from mod after each bounds change. After a move, Visible is
        /// left false.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (x != Left || y != Top) // nur beim Verschieben (Mono ruft dies auch beim Einblenden)
                Visible = false;
            base.SetBoundsCore(x, y, width, height, specified);
            _SetVisibility(mod);
        }

        /// <summary>
        /// Value is flipped before OnClick, so Click subscribers read the new state.
        /// </summary>
        private void button_Click(object sender, EventArgs e)
        {
            if ((bool)Value)
            {
                Value = (GFloat)0;

            }
            else
            {
                Value = (GFloat)1;
            }
            this.OnClick(e);
        }
    }
}
