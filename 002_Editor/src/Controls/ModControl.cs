/*
 * Base control for value editors and displays: the Value setter only passes the new value to
 * OnValueChanged subscribers, and a mode change calls an overridable hook. Subclasses override
 * Value, OnModChanged, SetRange and SetEinheit to supply real behaviour.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using ProgrammSpace;

using EvtaVel.Controls;

namespace EvtaVel.Controls
{
    public class ModControl : System.Windows.Forms.UserControl
    {
        public enum Modus { None, Input, Indicator };

        public delegate void ValueChanged(object sender, ValueInfo info);

        public class ValueInfo : EventArgs
        {
            public GFloat Value;

            public ValueInfo(GFloat v)
            {
                Value = v;
            }
        }

        public virtual GFloat Value
        {
            get { return (GFloat)0; }
            // Nothing is stored here and the getter always returns 0, so a subclass must override
            // both accessors to keep a value; the event fires only when handlers are attached.
            set
            {
                if (OnValueChanged != null)
                    OnValueChanged(this,new ValueInfo(value));
            }
        }

        private Modus PrivMod = Modus.None;
        public Modus mod
        {
            get
            {
                return PrivMod;
            }
            set
            {
                PrivMod = value;
                // The hook runs on every assignment, even when the mode does not change.
                OnModChanged(PrivMod);
            }
        }

        public Color ONFarbe = Color.Lime;
        public Color OFFFarbe = Color.FromArgb(0,64,0);

        protected virtual void OnModChanged(Modus m)
        {
        }

        // X11 kennt keine Fenster der Breite 0: Mono gäbe dem Platzhalter sonst wieder 150 x 150
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            base.SetBoundsCore(x, y, Math.Max(width, 1), height, specified);
        }

        public virtual void SetRange(CWertebereich bereich)
        {
            // Assigning through the property raises OnValueChanged with the range minimum.
            Value = bereich.min;
        }

        public event ValueChanged OnValueChanged;

        public virtual void SetEinheit(ProgrammSpace.CEinheit einheit)
        {
        }
    }
}
