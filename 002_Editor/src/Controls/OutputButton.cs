/*
 * Two-state button whose value is kept as a bool and exposed as a GFloat; the setter only changes
 * the colour. The button starts flat and disabled. Only Input mode enables it, so that a click
 * flips the value.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using ProgrammSpace;

namespace EvtaVel.Controls
{
    public class OutputButton : ModControl
    {
        #region Member

        /// <summary>
        /// Any GFloat assigned to Value is reduced to true or false. Reading it back returns the
        /// GFloat conversion of that bool.
        /// </summary>
        private bool PrivValue = false;

        #endregion

        #region Eigenschaften

        public override GFloat Value
        {
            get
            {
                return (GFloat)PrivValue;
            }
            set
            {
                PrivValue = (bool)value;
                if (PrivValue)
                {
                    button.BackColor = ONFarbe;
                }
                else
                {
                    button.BackColor = this.OFFFarbe;
                }
            }
        } //Value

        #endregion

        public System.Windows.Forms.Button button = new System.Windows.Forms.Button();

        /// <summary>
        /// Stays flat and disabled until _SetVisibility enables it in Input mode.
        /// </summary>
        public OutputButton()
        {
            button.SetBounds(0, 0, 10, 17);
            button.FlatStyle = FlatStyle.Flat;
            button.Enabled = false;
            button.Click += new EventHandler(button_Click);
            this.Controls.Add(button);
        }

        #region Protected Routinen

        /// <summary>
        /// Modes other than None, Input and Indicator return without change.
        /// </summary>
        private void _SetVisibility(Modus mode)
        {
            switch (mode)
            {
                default: return;

                case Modus.None:
                    this.Visible = false;
                    break;

                case Modus.Input:
                case Modus.Indicator:
                    button.Enabled = mode == Modus.Input;
                    break;
            }
        }

        #endregion

        #region Eventbehandler

        /// <summary>
        /// Flips the value before raising Click, so subscribers see the new state.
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

        #endregion

        /// <summary>
        /// Reapplies the enabled state from mod after each bounds change. A moved control is left
        /// hidden.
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
