/*
 * LatchedDigitalEingang extends DigitalEingang with a latch setting of Normal, HiLatched or
 * LowLatched. The eingangKonfiguration setter stores the setting, resets the node text to the
 * operand name and picks the tree image (9, 3 or 4). Assigning through the property therefore
 * keeps text and icon in step. A context-menu entry opens a dialog to change the setting. The
 * value is serialized as an int under "EKonf", and the hardware configuration export describes it
 * as readable text.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization;

using ProgrammSpace;
using EvtaVel;
using EvtaVel.Dialoge;

namespace HardwareSpace
{
    [Serializable]
    public class LatchedDigitalEingang : DigitalEingang, ISerializable
    {
        #region Eingangskonfigurationen

        public enum EingangsKonfigurationen { Normal, HiLatched, LowLatched };
        /// <summary>
        /// Backing field. Writing it directly skips the text and image refresh that the property
        /// does.
        /// </summary>
        protected EingangsKonfigurationen EKonf;
        public EingangsKonfigurationen eingangKonfiguration
        {
            get { return EKonf; }
            set
            {
                this.EKonf = value;
                this.SetText(operand.Name);

                switch (EKonf)
                {
                    case EingangsKonfigurationen.Normal:
                        SelectedImageIndex = ImageIndex = 9;
                        break;

                    case EingangsKonfigurationen.HiLatched:
                        SelectedImageIndex = ImageIndex = 3;
                        break;

                    case EingangsKonfigurationen.LowLatched:
                        SelectedImageIndex = ImageIndex = 4;
                        break;
                }
            }
        }
        #endregion
        /// <summary>
        /// Image index 9 passed to the base matches the Normal setting assigned right after.
        /// </summary>
        public LatchedDigitalEingang(string name, int wertindex, IModul m, Color onf, Color offf)
            : base(name, wertindex, 9, m, onf, offf)
        {
            this.eingangKonfiguration = EingangsKonfigurationen.Normal;
            popupMenu.MenuItems.Add(Form1.res.GetString("txt234"), new System.EventHandler(this.LatchKonfigCallBack));
        }

        public LatchedDigitalEingang(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {
            popupMenu.MenuItems.Add(Form1.res.GetString("txt234"), new System.EventHandler(this.LatchKonfigCallBack));
            // Assigned through the property, so text and image are refreshed on load. The setter
            // reads operand.Name.
            this.eingangKonfiguration = (EingangsKonfigurationen)i.GetInt32("EKonf");
        }

        public new void GetObjectData(SerializationInfo si, StreamingContext c)
        {
            base.GetObjectData(si, c);
            // Stored as an int. The deserializing constructor casts it back to the enum.
            si.AddValue("EKonf", (int)this.eingangKonfiguration);
        }

        private void LatchKonfigCallBack(object sender, System.EventArgs e)
        {
            G2DIEingangKonfig d = new G2DIEingangKonfig(eingangKonfiguration);
            d.ShowDialog();
            if (d.DialogResult == DialogResult.OK)
            {

                // The change is announced before the setting changes. Afterwards both the operand
                // and the item report it.
                this.OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Changed));

                eingangKonfiguration = d.Konf;

                this.operand.OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
                this.OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
            }
        }

        public override System.Collections.ArrayList GetHardwarekonfigurationStrings()
        {
            try
            {
                // Only inputs that the project uses give a row. Otherwise, or on any exception,
                // the result is null.
                if (operand.projekt != null && operand.projekt.IsUsed(operand))
                {

                    string Längshaltung ="";

                    switch (this.eingangKonfiguration)
                    {
                        case EingangsKonfigurationen.HiLatched:
                            Längshaltung = "High Latched";
                            break;

                        case EingangsKonfigurationen.LowLatched:
                            Längshaltung = "Low Latched";
                            break;

                        case EingangsKonfigurationen.Normal:
                            Längshaltung = "Latch: normal";
                            break;
                    }

                    ArrayList StrListe = new ArrayList(1);
                    // One row: the operand name, the latch text and an empty third column.
                    StrListe.Add(new string[] { operand.Name, Längshaltung, ""});
                    return StrListe;
                }
            }
            catch
            {
                return null;
            }

            return null;
        }
    }
}
