/*
 * Models a digital output in the configuration tree as a HardwareOperand with range (0, 1, 1),
 * plus an OutputButton drawn beside the tree node. Values flow both ways. A click on the button
 * writes its value into the operand and calls SetValueToPA, and a WertGeaendert event from the
 * operand updates the button. The on and off colours live on the control and are serialized from
 * it, so the control must exist before GetObjectData runs. ChangeModus sets the button's mode for
 * each program mode. The SubControlsAktualisieren overloads place the button and show it only
 * outside programming mode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization;
using ProgrammSpace;

namespace HardwareSpace
{
	/// <summary>
	/// Ein DO im Konfigurationsbaum
	/// </summary>
	[Serializable]
	public class DigitalAusgang : WertItem, ISerializable
	{
        public DigitalAusgang(string name, int wertindex, int imageIndex, IModul m, Color onf, Color offf)
            : base(name, HardwareItem.Typen.Output, imageIndex)
        {

            // Created before the colour casts and the Click hookup below, which all use it.
            control = new EvtaVel.Controls.OutputButton();

            operand = new HardwareOperand(name, Operand.Art.DigitalAusgang,
                m, wertindex, new CWertebereich(0, 1, 1));

            operand.ItemSelectionChanged += new Operand.ItemSelectionChangedEventHandler(OnOperandSelectionChanged);
            operand.WertGeaendert += new Operand.WertGeaendertEventHandler(OnOperandWertGeändert);

            ((EvtaVel.Controls.OutputButton)control).ONFarbe = onf;
            ((EvtaVel.Controls.OutputButton)control).OFFFarbe = offf;

            control.Click += new System.EventHandler(control_Click);
        
        }

        
        public DigitalAusgang(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {
            // Rebuilt on load because only its colours are stored. For the same reason, the
            // operand and click handlers are wired again.
            control = new EvtaVel.Controls.OutputButton();
            operand.ItemSelectionChanged += new Operand.ItemSelectionChangedEventHandler(OnOperandSelectionChanged);
            operand.WertGeaendert += new Operand.WertGeaendertEventHandler(OnOperandWertGeändert);

            control.Click += new System.EventHandler(control_Click);

            ((EvtaVel.Controls.OutputButton)control).ONFarbe = (Color)i.GetValue("ONFarbe", typeof(Color));
            ((EvtaVel.Controls.OutputButton)control).OFFFarbe = (Color)i.GetValue("OFFFarbe", typeof(Color));
        }

        /// <summary>
        /// The keys must match the GetValue calls in the deserializing constructor. The colours are
        /// read from the button, so they reflect its current settings.
        /// </summary>
        public new void GetObjectData(SerializationInfo si, StreamingContext c)
        {
            base.GetObjectData(si, c);

            si.AddValue("ONFarbe", ((EvtaVel.Controls.OutputButton)control).ONFarbe);

            si.AddValue("OFFFarbe", ((EvtaVel.Controls.OutputButton)control).OFFFarbe);
       }

        public override void ChangeModus(EvtaVel.Form1.ProgModus mod)
        {
            // Programming sets mode None, simulation lets the button take input, and online mode
            // only indicates the value.
            switch (mod)
            {
                case EvtaVel.Form1.ProgModus.Programieren:
                    this.SubControlsAktualisieren(false);
                    this.control.mod = EvtaVel.Controls.ModControl.Modus.None;
                    break;
                case EvtaVel.Form1.ProgModus.Simulation:
                    this.control.mod = EvtaVel.Controls.ModControl.Modus.Input;
                    this.SubControlsAktualisieren(true);
                    break;
                case EvtaVel.Form1.ProgModus.Online:
                    this.control.mod = EvtaVel.Controls.ModControl.Modus.Indicator;
                    this.SubControlsAktualisieren(true);
                    break;
            }
        }

        public override void SubControlRegistrieren(TreeView tree)
        {
            tree.Controls.Add(this.control);
        }

        public override void SubControlsAktualisieren()
        {
            // Example: a visible node in Simulation gives v true. The button is then placed 20 px
            // right of the node, 10 px wide and as tall as the node.
            bool v = GetProgModus() != EvtaVel.Form1.ProgModus.Programieren && IsVisible;
            // Hidden first, so it stays hidden whenever v is false.
            control.Visible = false;
            if (v)
            {
                control.SetBounds(Bounds.Right + 20, Bounds.Top, 10, Bounds.Height);
                control.Visible = v;
            }
        }

        public override void SubControlsAktualisieren(bool enable)
        {
            if (enable)
            {
                control.Visible = GetProgModus() != EvtaVel.Form1.ProgModus.Programieren && IsVisible;
                if (control.Visible)
                {
                    control.SetBounds(Bounds.Right + 20, Bounds.Top, 10, Bounds.Height);
                }
                // The button value is refreshed from the operand even when the button stays
                // hidden.
                control.Value = operand.Wert;
            }
        }

        void control_Click(object sender, EventArgs e)
        {
            operand.Wert = ((EvtaVel.Controls.OutputButton)control).Value;
            // Sends the new value out only after the operand holds it.
            operand.SetValueToPA();
        }

        public override void OnOperandWertGeändert(object sender, WertInfo info)
        {
            // Keeps the button in step when the operand changes from elsewhere.
            control.Value = info.Wert;
        }

	}

}
