/*
 * Models a data-logger input in the configuration tree, backed by a HardwareOperand and a
 * ModControl. For SMS logging inputs, a context-menu entry opens a modem dialog that edits the PIN
 * and the modem type. Both values travel through ISerializable under the keys "PIN" and
 * "ModemTyp". The deserializing constructor does not add that menu entry, so Deserialisierung adds
 * it once the operand is known again. The hardware configuration export yields a row only for SMS
 * inputs that the project uses.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.Serialization;
using ProgrammSpace;
using EvtaVel;
using EvtaVel.Dialoge;

namespace HardwareSpace
{
	/// <summary>
	/// Ein DL-Eingang im Konfigurationsbaum vom Typ SMS oder MMC
	/// </summary>
	[Serializable]
    public class DLEingang : WertItem, ISerializable
	{
        /// <summary>
        /// Index into ModemDialog.Treiber, read when the configuration rows are built. It is stored
        /// as a 16-bit value.
        /// </summary>
        public short ModemTyp = 0;
        /// <summary>
        /// Stays -1 until the modem dialog supplies a PIN.
        /// </summary>
        public short PIN = -1;


        public DLEingang(string name, int wertindex, int imageIndex, IModul m, Operand.Art art)
            : base(name, HardwareItem.Typen.Input, imageIndex)
        {

            control = new EvtaVel.Controls.ModControl();

            operand = new HardwareOperand(name, art, m, wertindex);

            operand.ItemSelectionChanged += new Operand.ItemSelectionChangedEventHandler(OnOperandSelectionChanged);

            // Only SMS logging inputs get the PIN/modem menu entry. Other kinds have no such
            // settings here.
            if (art == Operand.Art.SMSLog)
            {
                popupMenu.MenuItems.Add(Form1.res.GetString("txt270"), new System.EventHandler(this.PINNummerEditCallBack));
            }

        }

        public DLEingang(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {

            control = new EvtaVel.Controls.ModControl();

            PIN = i.GetInt16("PIN");
            ModemTyp = i.GetInt16("ModemTyp");
        }

        private void PINNummerEditCallBack(object sender, System.EventArgs e)
        {
            ModemDialog d = new ModemDialog(PIN, ModemTyp);
            if (d.ShowDialog(Form1.form) == DialogResult.OK)
            {

                // The edit is bracketed by OnBeforeChange and OnChanged, so listeners can see the
                // state before and after PIN and ModemTyp change.
                OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
                PIN = (short)d.PIN;
                ModemTyp = (short)d.ModemIndex;
                OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
            }
        }

        #region ISerializable Members

        /// <summary>
        /// The keys and 16-bit types written here must match the GetInt16 reads in the
        /// deserializing constructor.
        /// </summary>
        public new void GetObjectData(SerializationInfo si, StreamingContext c)
        {
            base.GetObjectData(si, c);
            si.AddValue("PIN", PIN);
            si.AddValue("ModemTyp", ModemTyp);
        }

        #endregion

        public override bool Editierbar()
        {
            return false;
        }


        public override void Deserialisierung(IModul modul)
        {
            base.Deserialisierung(modul);
            // Repeats the constructor's SMS check, because after loading the menu entry is missing
            // until this point.
            if (this.operand != null && this.operand.art == Operand.Art.SMSLog)
            {
                popupMenu.MenuItems.Add(Form1.res.GetString("txt270"), new System.EventHandler(this.PINNummerEditCallBack));
            }
        }

        public override System.Collections.ArrayList GetHardwarekonfigurationStrings()
        {
            string Modemtyp, Einstellungen;
            try
            {
                if (operand.projekt != null && operand.projekt.IsUsed(operand))
                {

                    Modemtyp = "";
                    Einstellungen = "";

                    switch (this.operand.art)
                    {
                        case Operand.Art.SMSLog:
                            // ModemTyp indexes the driver names. An index outside that table
                            // throws, and the catch below turns this into a null result.
                            Modemtyp = ModemDialog.Treiber[(int)this.ModemTyp];
                            break;

                        case Operand.Art.MMCLog:
                        default:
                            return null;
                    }

                    ArrayList StrListe = new ArrayList(1);
                    // One row: the operand name, the driver name and an empty settings column.
                    StrListe.Add(new string[] { operand.Name, Modemtyp, Einstellungen});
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
