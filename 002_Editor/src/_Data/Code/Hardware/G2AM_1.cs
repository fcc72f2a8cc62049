/*
 * Models a mixed analog module with two voltage inputs, two current inputs, one output that is
 * either analog or switching, and an output-error signal, and converts its settings to and from
 * the word tables used to configure it. Its shared state is the three range indices U1Bereich,
 * U2Bereich and OutBereich. The context-menu dialogs change them and retune the matching tree
 * nodes through _U_Konfig and _Out_SetBereich. GetModulKonfig and GetPA encode them together with
 * each channel's scaling, and InitKonfig decodes a stored table back into them and the nodes. The
 * configuration methods and dialogs reach the channels by position in Nodes, so the order in which
 * the constructor adds them is fixed, and the ranges are serialized so a saved project restores
 * them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ProgrammSpace;
using EvtaVel;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.Serialization;

namespace HardwareSpace
{
    [Serializable]
    public class G2AM4 : Modul, ISerializable, IModul, ISensorSpannungsEingangContainer
    {
        public const ushort Gruppe = 2;
        public const int Version = 1;

        /// <summary>
        /// Value indices of the channels as used by MessbereichToString; they match the positions
        /// the constructor gives the first five nodes.
        /// </summary>
        private const ushort _U1WertIndex = 0;
        private const ushort _U2WertIndex = 1;
        private const ushort _I1WertIndex = 2;
        private const ushort _I2WertIndex = 3;
        private const ushort _AusgangWertIndex = 4;

        /// <summary>
        /// Word positions in the parameter array returned by GetPA; this class writes only the
        /// factor words 19..24 and T2_PA_MKONFIGINDEX.
        /// </summary>
        public const int T2_PA_FAKTORAUSGANG_U		= 19;
        public const int T2_PA_FAKTORAUSGANG_I		= 20;
        public const int T2_PA_FAKTOREINGANG1_U		= 21;
        public const int T2_PA_FAKTOREINGANG1_I		= 22;
        public const int T2_PA_FAKTOREINGANG2_U		= 23;
        public const int T2_PA_FAKTOREINGANG2_I		= 24;
        public const int T2_PA_FLAGS    			= 25;
        public const int T2_PA_AUSGANGIST_U			= 26;
        public const int T2_PA_AUSGANGIST_I			= 27;
        public const int T2_PA_EINGANG1_U			= 28;
        public const int T2_PA_EINGANG1_I			= 29;
        public const int T2_PA_EINGANG2_U			= 30;
        public const int T2_PA_EINGANG2_I			= 31;
        public const int T2_PA_KONFIGURATION		= 32;
        public const int T2_PA_AUSGANGSOLL_U		= 33;
        public const int T2_PA_AUSGANGSOLL_I		= 34;
        public const int T2_PA_MKONFIGINDEX		    = 35;
        public const int T2_PA_ENDADRESSE		    = 36;

        /// <summary>
        /// Word offsets within this module's slice of the configuration table: each scaling value
        /// takes two words, low word first, and word 20 holds the packed range settings.
        /// </summary>
        public const int T2_MK_SKALIERUNG_U1_K = 0;
        public const int T2_MK_SKALIERUNG_U1_D = 2;
        public const int T2_MK_SKALIERUNG_U2_K = 4;
        public const int T2_MK_SKALIERUNG_U2_D = 6;
        public const int T2_MK_SKALIERUNG_I1_K = 8;
        public const int T2_MK_SKALIERUNG_I1_D = 10;
        public const int T2_MK_SKALIERUNG_I2_K = 12;
        public const int T2_MK_SKALIERUNG_I2_D = 14;
        public const int T2_MK_SKALIERUNG_OUT_K = 16;
        public const int T2_MK_SKALIERUNG_OUT_D = 18;
        public const int T2_MK_KONFIGURATION    = 20;

        /// <summary>
        /// Display names of the voltage-input ranges; a range index 0..3 selects an entry here, in
        /// UMessbereiche and in _U_Koefizienten.
        /// </summary>
        private static string[] _sUMessbereiche = { "10 V", "24 V", "PNP", "NPN" };
        /// <summary>
        /// Display names of the output ranges, selected by OutBereich; entries 2 and 3 come from
        /// the resources.
        /// </summary>
        private static string[] _sAusgangsbereiche = { "10 V", "20 mA", Form1.res.GetString("txt348"), Form1.res.GetString("txt349") };
        public static string[] sUMessbereiche
        {
            get { return _sUMessbereiche; }
        }
        /// <summary>
        /// Step counts of the voltage ranges; _U_Konfig reads only entries 0 and 1 and divides them
        /// by 1000 for the upper limit, giving 0..10 in 10000 steps or 0..24 in 24000 steps.
        /// </summary>
        private short[] UMessbereiche = { 10000, 24000, 1000, 1000 };
        private ushort[] _U_Koefizienten =
            {   4865, 
                4865, 
                1,                           //Eingang ist digital
                1,
            };                          

        /// <summary>
        /// Output factor that GetPA writes, indexed by OutBereich.
        /// </summary>
        private ushort[] _Out_Koefizienten =
            {   4865,   //10V
                5633,   //20mA
                1,      //12V
                1,      //24V
            };                          


        public BUS Bus { get { return BUS.LowSpeedBUS; } }
        public float LeseBusZeit { get { return 5.8f; } }
        public float SchreibBusZeit { get { return 1.0f; } }
        public int ID { get { return pID; } }
        public override ushort GetGruppe()
        {
            return Gruppe;
        }
        public override ushort GetVersion()
        {
            return Version;
        }

        /// <summary>
        /// Current range indices of voltage input 1, voltage input 2 and the output; they index the
        /// arrays above without a bounds check, so they have to stay within 0..3.
        /// </summary>
        int U1Bereich = 0;
        int U2Bereich = 0;
        int OutBereich = 0;

        /// <summary>
        /// Builds the channel tree in the fixed order every Nodes[i] cast in this class relies on:
        /// 0 and 1 voltage inputs, 2 and 3 current inputs, 4 the output, 5 the output-error signal,
        /// then a group whose two inputs carry value indices 6 and 7.
        /// </summary>
        public G2AM4(int id)
            : base("G2AM4", 6, id)
        {
            Nodes.Add(new SensorSpannungsEingang(Form1.res.GetString("txtSIKanal1"), 0, 9, new CEinheit("V"), this, StandardSignalArt.Spannung));
            Nodes.Add(new SensorSpannungsEingang(Form1.res.GetString("txtSIKanal2"), 1, 9, new CEinheit("V"), this, StandardSignalArt.Spannung));
            Nodes.Add(new SensorEingang(Form1.res.GetString("txtSIKanal3"), 2, 9, new CEinheit("A"), this, StandardSignalArt.Strom));
            Nodes.Add(new SensorEingang(Form1.res.GetString("txtSIKanal4"), 3, 9, new CEinheit("A"), this, StandardSignalArt.Strom));
            // The output starts as 0..10 in 10000 steps, the same range _Out_SetBereich gives
            // OutBereich 0.
            Nodes.Add(new SensorAnalogAusgang(Form1.res.GetString("txtSIOut"), 4, 8, new CEinheit("V"), this, new CWertebereich(0, T2_MK_SKALIERUNG_I1_D, 10000), StandardSignalArt.Spannung));
            Nodes.Add(new DigitalEingang(Form1.res.GetString("txtSIOutError"), 5, 9, this, Color.Red, Color.LightGray));

            // Subgroup with two readback inputs: value 6 spans 0..24 in 24000 steps and value 7
            // spans 0..0.03 in 30000 steps.
            KnotenItem JA=new KnotenItem(Form1.res.GetString("txt230"),2);
            JA.Nodes.Add(new AnalogEingang(Form1.res.GetString("txtSIOutU"), 6, 9, new CEinheit("V"), this, new CWertebereich(0, T2_PA_FAKTOREINGANG2_I, 24000)));
            JA.Nodes.Add(new AnalogEingang(Form1.res.GetString("txtSIOutI"), 7, 9, new CEinheit("A"), this, new CWertebereich(0, 3e-2, 30000)));
            Nodes.Add(JA);

            // The entries open the range dialogs; the deserializing constructor adds the same
            // three entries, since it does not run this constructor.
            popupMenu.MenuItems.Add(Form1.res.GetString("txt345"), new EventHandler(U1InputMessbereichCallBck)); //"Spannungsbereich Eingang 1...
            popupMenu.MenuItems.Add(Form1.res.GetString("txt346"), new EventHandler(U2InputMessbereichCallBck)); //"Spannungsbereich Eingang 2...
            popupMenu.MenuItems.Add(Form1.res.GetString("txt347"), new EventHandler(OutputKonfigCallBck)); //"Ausgang...

            description = Form1.res.GetString("txt344").Replace("\\n", "\n");

        }



        /// <summary>
        /// Starts from the base parameter array and adds version, per-range factors and the
        /// configuration index; voltage and output factors follow the current range indices, while
        /// both current inputs and the output's current factor get the fixed value 5633.
        /// </summary>
        public override ushort[] GetPA(ushort ModulKonfigIndex)
        {
            ushort[] PA = GetPA();
            // The version sits in bits 3 and up of word 1, so version 1 gives 8.
            PA[1] = (ushort)(GetVersion() << 3);

            PA[T2_PA_FAKTOREINGANG1_U] = _U_Koefizienten[U1Bereich];
            PA[T2_PA_FAKTOREINGANG2_U] = _U_Koefizienten[U2Bereich];
            PA[T2_PA_FAKTOREINGANG1_I] = PA[T2_PA_FAKTOREINGANG2_I] = 5633;
            PA[T2_PA_FAKTORAUSGANG_U] = _Out_Koefizienten[OutBereich];
            PA[T2_PA_FAKTORAUSGANG_I] = 5633;

            PA[T2_PA_MKONFIGINDEX] = ModulKonfigIndex;
            return PA;
        }

        /// <summary>
        /// Encodes a range index as a 4-bit input configuration: the low two bits hold the range
        /// with 1 and 2 swapped, and for ranges 1 and 2 the item's eingangKonfiguration is added in
        /// bits 2 and 3. Example: range 2 with eingangKonfiguration 1 gives (1&lt;&lt;2)+1 = 5,
        /// range 0 gives 0, range 3 gives 3, any other value gives 0.
        /// </summary>
        int _UIn_BereichToKonfig(int UBereich, SensorSpannungsEingang item)
        {
            switch (UBereich)
            {
                case 0:
                case 3: return UBereich;
                case 1: return(((int)item.eingangKonfiguration<<2)+2);
                case 2: return (((int)item.eingangKonfiguration << 2) + 1);
            }
            return 0;
        }
        /// <summary>
        /// Decodes only the low two bits: 0 and 3 map to themselves, 1 to range 2 and 2 to range 1,
        /// so configuration 5 yields range 2.
        /// </summary>
        int _UIn_KonfigToBereich(int Konfig)
        {
            switch (Konfig & 3)
            {
                case 0:
                case 3:{return ((Konfig & 0x3));}
                case 1:{return 2;}
                case 2:{return 1;}                
            }
            return 0;
        }
        /// <summary>
        /// Swaps 1 and 2 and keeps 0 and 3, so the mapping is its own inverse; values outside 0..3
        /// give 0.
        /// </summary>
        int _Out_BereichToKonfig(int OutBereich)
        {
            switch (OutBereich)
            {
                case 0:
                case 3:{return OutBereich;}
                case 1:{return 2;}
                case 2:{return 1;}
            }
            return 0;
        }
        int _Out_KonfigToBereich(int Konfig)
        {
            return _Out_BereichToKonfig(Konfig);
        }

        /// <summary>
        /// Fills the base table with the packed ranges and the ten scaling words of nodes 0 to 4,
        /// in the layout InitKonfig reads back.
        /// </summary>
        public override ushort[] GetModulKonfig()
        {
            ushort[] konfig = base.GetModulKonfig();
            ushort k1 = (ushort)_UIn_BereichToKonfig (U1Bereich, Nodes[0] as SensorSpannungsEingang);
            // For the digital ranges 2 and 3 the input's eingangKonfiguration is ORed into bits 2
            // and 3; for range 3 this supplies bits that _UIn_BereichToKonfig leaves out, and for
            // range 2 it repeats bits already set.
            if (U1Bereich >= 2)
                k1 |= (ushort)((int)(Nodes[0] as SensorSpannungsEingang).eingangKonfiguration << 2);

            ushort k2 = (ushort)_UIn_BereichToKonfig(U2Bereich, Nodes[1] as SensorSpannungsEingang);
            if (U2Bereich >= 2)
                k2 |= (ushort)((int)(Nodes[1] as SensorSpannungsEingang).eingangKonfiguration << 2);

            // Input 1 goes to bits 0..3, input 2 to bits 4..7 and the output configuration from
            // bit 8; e.g. input 1 value 5, input 2 range 0 and output range 1 give 5 | 0 | (2<<8)
            // = 0x205.
            konfig[T2_MK_KONFIGURATION] = (ushort)(k1 | (k2 << 4) | (_Out_BereichToKonfig(OutBereich) << 8));
            // Each 32-bit coefficient and offset is split into a low word at the even offset and a
            // high word after it.
            uint v = (Nodes[0] as SensorSpannungsEingang).GetSkalierungKoefizient();
            konfig[0] = Helpers.Low(v);
            konfig[1] = Helpers.High(v);
            v = (Nodes[0] as SensorSpannungsEingang).GetSkalierungOffset();
            konfig[2] = Helpers.Low(v);
            konfig[3] = Helpers.High(v);
            v = (Nodes[1] as SensorSpannungsEingang).GetSkalierungKoefizient();
            konfig[4] = Helpers.Low(v);
            konfig[5] = Helpers.High(v);
            v = (Nodes[1] as SensorSpannungsEingang).GetSkalierungOffset();
            konfig[6] = Helpers.Low(v);
            konfig[7] = Helpers.High(v);
            v = (Nodes[2] as SensorEingang).GetSkalierungKoefizient();
            konfig[8] = Helpers.Low(v);
            konfig[9] = Helpers.High(v);
            v = (Nodes[2] as SensorEingang).GetSkalierungOffset();
            konfig[T2_MK_SKALIERUNG_I1_D] = Helpers.Low(v);
            konfig[11] = Helpers.High(v);
            v = (Nodes[3] as SensorEingang).GetSkalierungKoefizient();
            konfig[T2_MK_SKALIERUNG_I2_K] = Helpers.Low(v);
            konfig[13] = Helpers.High(v);
            v = (Nodes[3] as SensorEingang).GetSkalierungOffset();
            konfig[T2_MK_SKALIERUNG_I2_D] = Helpers.Low(v);
            konfig[15] = Helpers.High(v);
            v = (Nodes[4] as SensorAnalogAusgang).GetSkalierungKoefizient();
            konfig[T2_MK_SKALIERUNG_OUT_K] = Helpers.Low(v);
            konfig[17] = Helpers.High(v);
            v = (Nodes[4] as SensorAnalogAusgang).GetSkalierungOffset();
            konfig[T2_MK_SKALIERUNG_OUT_D] = Helpers.Low(v);
            konfig[T2_PA_FAKTORAUSGANG_U] = Helpers.High(v);

            return konfig;
        }

        /// <summary>
        /// Restores ranges and scaling from the table slice that starts at index, and returns
        /// false. The ranges are applied before _Skalieren runs, which clones each operand's
        /// OriginalWertebereich as the base for the stored scaling.
        /// </summary>
        public override bool InitKonfig(ushort[] konfig, int index, ushort[] dlTexte, int dlTextIndex)
        {
            // Bits 0..3 and 4..7 of the packed word are the two input configurations, and bits 8
            // and 9 are the output configuration.
            int k1 = konfig[index + T2_MK_KONFIGURATION]&0xf;
            int k2 = (konfig[index + T2_MK_KONFIGURATION] >> 4) & 0xf;

            U1Bereich = _UIn_KonfigToBereich (k1);
            U2Bereich = _UIn_KonfigToBereich(k2);
            // The output bits are decoded with the input mapping, which for two bits swaps 1 and 2
            // just as _Out_BereichToKonfig does.
            OutBereich =_UIn_KonfigToBereich ((konfig[index + T2_MK_KONFIGURATION] >> 8) & 0x3);

            _U_Konfig(k1, Nodes[0] as SensorSpannungsEingang);
            _U_Konfig(k2, Nodes[1] as SensorSpannungsEingang);
            _Out_SetBereich(OutBereich, Nodes[4] as SensorAnalogAusgang);

            // Input 1's scaling starts at offset 0 of the slice, and the other channels start at
            // their coefficient offsets.
            _Skalieren(Nodes[0] as SensorSpannungsEingang, konfig, index);
            _Skalieren(Nodes[1] as SensorSpannungsEingang, konfig, index + T2_MK_SKALIERUNG_U2_K);
            _Skalieren(Nodes[2] as SensorEingang, konfig, index + T2_MK_SKALIERUNG_I1_K);
            _Skalieren(Nodes[3] as SensorEingang, konfig, index + T2_MK_SKALIERUNG_I2_K);
            _Skalieren(Nodes[4] as SensorAnalogAusgang, konfig, index + T2_MK_SKALIERUNG_OUT_K);

            return false;
        }

        /// <summary>
        /// Reads a coefficient k and an offset d from four consecutive words, low word first, and
        /// applies them to a copy of the operand's original range. A zero coefficient means
        /// unscaled: the range is left as it is and IsSkaliert is cleared.
        /// </summary>
        void _Skalieren<T>(T item, ushort[] konfig, int index) where T : ISkalierbar, IWertNode
        {
            uint k = Helpers.ToUInt32(konfig[index + 1], konfig[index + 0]);
            if (k != 0)
            {
                uint d = Helpers.ToUInt32(konfig[index + 3], konfig[index + 2]);
                CWertebereich w = item.operand.OriginalWertebereich.Clone ();
                // For an analog output the stored scaling is inverted before use: k becomes the
                // fixed constant divided by the stored k, d becomes 0 minus the new k times d, and
                // the result becomes the output's eingangsWertebereich instead of its range.
                if (item.operand.art == Operand.Art.AnalogAusgang)
                {//Sonderbehandlung für Ausgänge
                    k = Abarbeitung.StdDIV(0x2710FC00, k);
                    d = Abarbeitung.StdSUB(0, Abarbeitung.StdMUL(k, d));

                    w.Skalliere(k, d);
                    (item as SensorAnalogAusgang).eingangsWertebereich = w;
                }
                else
                {
                    w.Skalliere(k, d);
                    item.SetRange(w);
                }
            }
            item.IsSkaliert = (k != 0);
        }

        //Bereitstellung des Kontextmenüs
        void U1InputMessbereichCallBck(object sender, EventArgs e)
        {
            UInputMessbereichDialog(ref U1Bereich, Nodes[0] as SensorSpannungsEingang);
        }
        void U2InputMessbereichCallBck(object sender, EventArgs e)
        {
            UInputMessbereichDialog(ref U2Bereich, Nodes[1] as SensorSpannungsEingang);
        }
        /// <summary>
        /// Shows the range dialog preselected with the current index. On OK it stores the chosen
        /// index through the ref parameter into U1Bereich or U2Bereich before reconfiguring the
        /// item, and any other result changes nothing.
        /// </summary>
        void UInputMessbereichDialog(ref int bereich, SensorSpannungsEingang item)
        {
            HardwareOperand operand = item.operand;
            EvtaVel.Dialoge.MessbereichDialog md = new EvtaVel.Dialoge.MessbereichDialog(Form1.res.GetString("txt350"), operand, sUMessbereiche, bereich, "");
            md.ShowDialog();
            if (md.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                bereich = md.messbereichWahlControl1.SelectedIndex;
                // The index is encoded first because _U_Konfig takes a configuration value; for
                // NPN (index 3) that value is 3, so bits 2 and 3 are zero and _U_Konfig sets
                // eingangKonfiguration to 0.
                _U_Konfig(_UIn_BereichToKonfig(md.messbereichWahlControl1.SelectedIndex, item), item);
                item.SetToolTipText();
            }
        }
        /// <summary>
        /// Applies a 4-bit input configuration to a voltage input between OnBeforeChange and
        /// OnChanged. Ranges 2 and 3 turn the operand into a digital input of 0..1 in one step, and
        /// ranges 0 and 1 make it analog with the limits from UMessbereiche.
        /// </summary>
        void _U_Konfig(int Konfiguration, SensorSpannungsEingang item)
        {
            OnBeforeChange(new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Changed));
            CWertebereich wB;
            HardwareOperand operand = item.operand;

            int KonfigBereich = _UIn_KonfigToBereich(Konfiguration);
            if (KonfigBereich >= 2)
            {
                wB = new CWertebereich(0, 1, 1);
                operand.art = Operand.Art.DigitalEingang;
                // Bits 2 and 3 become the input configuration, e.g. configuration 5 gives range 2
                // and eingangKonfiguration 1.
                item.eingangKonfiguration = (LatchedDigitalEingang.EingangsKonfigurationen)(Konfiguration >> 2);
            }
            else
            {
                wB = new CWertebereich(0, (GFloat)UMessbereiche[KonfigBereich] / (GFloat)1000, (uint)UMessbereiche[KonfigBereich]);
                operand.art = Operand.Art.AnalogEingang;
            }

            // The new range is applied only when the operand's range still equals (by ==) its
            // original range or the new range is digital; otherwise the user's range is kept, only
            // OriginalWertebereich changes, and a warning shows the kept range.
            if(operand.wertebereich == operand.OriginalWertebereich || wB.IsDigital())
                item.SetRange(wB, true);
            else
            {
                operand.OriginalWertebereich = wB;
                string s = String.Format(Form1.res.GetString("txt291").Replace("\\n", "\n"), operand.wertebereich.ToString() + operand.Wert.Einheit.Einheit) + "         ";
                MessageBox.Show(Form1.form, s, Form1.res.GetString("Warning"));
            }
            OnChanged(new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Changed));
        }

        /// <summary>
        /// Runs the same dialog flow for output node 4; on OK, OutBereich takes the selected index
        /// and is applied to the node.
        /// </summary>
        void OutputKonfigCallBck(object sender, EventArgs e)
        {
            HardwareOperand operand = (Nodes[4] as WertItem).operand;
            EvtaVel.Dialoge.MessbereichDialog md = new EvtaVel.Dialoge.MessbereichDialog(Form1.res.GetString("txt351"), operand, _sAusgangsbereiche, OutBereich, "");
            md.ShowDialog();
            if (md.DialogResult == DialogResult.OK)
            {
                OutBereich = md.messbereichWahlControl1.SelectedIndex;
                _Out_SetBereich(OutBereich, Nodes[4] as SensorAnalogAusgang);
                (Nodes[4] as SensorAnalogAusgang).SetToolTipText();
            }
        }

        /// <summary>
        /// Sets the output's range, unit, operand kind and signal type for a range index: 0 is
        /// 0..10 V in 10000 steps, 1 is 0..0.02 A in 20000 steps shown in mA, and 2 and 3 make it a
        /// digital output of 0..1.
        /// </summary>
        void _Out_SetBereich(int outBereich, SensorAnalogAusgang item)
        {
            OnBeforeChange(new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Changed));
            CWertebereich wB;
            String value;
            switch (outBereich)
            {
                case 0:
                    {
                        wB = new CWertebereich(0, T2_MK_SKALIERUNG_I1_D, 10000);
                        item.defaultEinheit = new CEinheit("V");
                        item.SetOperandArt(Operand.Art.AnalogAusgang);
                        item.StandardsignalArt = StandardSignalArt.Spannung;
                    } break;
                case 1:
                    {
                        wB = new CWertebereich(0, 2e-2, 20000);
                        item.defaultEinheit = new CEinheit("A",'m');
                        item.SetOperandArt(Operand.Art.AnalogAusgang);
                        item.StandardsignalArt = StandardSignalArt.Strom;
                    } break;
                case 2:
                case 3:
                    {
                        wB = new CWertebereich(0, 1, 1);
                        item.defaultEinheit = new CEinheit("");
                        item.SetOperandArt(Operand.Art.DigitalAusgang);
                    } break;
                default: wB = null; break;
            }

            // A scaled output keeps its scaling when the new range is analog, and the warning
            // names the raw range it expects; otherwise both ranges and the unit are reset to the
            // new defaults.
            if (item.IsSkaliert && !wB.IsDigital())
            {
                switch (outBereich)
                {
                    case 0: value = "[0..10]V"; break;
                    default: value = "[0..20]mA"; break;
                }
                String s = String.Format(Form1.res.GetString("txt352").Replace("\\n", "\n"), item.operand.wertebereich.ToString() + item.operand.Wert.Einheit.Einheit, value) + "         ";
                MessageBox.Show(Form1.form, s, Form1.res.GetString("Warning"));
            }
            else
            {
                //Eingangswertebreich und  Wertebereich beider Operanden weden zurückgesetzt
                item.operand.SetWertebereich(wB, true, true);
                item.SetEinheit(item.defaultEinheit);
                item.SetRange(item.operand.wertebereich);
                item.eingangsWertebereich = wB;
            }

            // In both branches OriginalWertebereich becomes the new range, which _Skalieren later
            // uses as its base.
            item.operand.OriginalWertebereich = wB;
            OnChanged(new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Changed));
        }

        /// <summary>
        /// Terminal labels for value indices 0..4; the error signal, the subgroup inputs and any
        /// other index return null.
        /// </summary>
        public override string GetKlemmenNamen(int WertIndex)
        {
                switch(WertIndex)
                {
                    case 0: return "INU1 - GND";
                    case 1: return "INU2 - GND";
                    case 2: return "INI3 - GND";
                    case 3: return "INI4 - GND";
                    case 4: return "OUT - GND";
                }
            return null;
        }
        /// <summary>
        /// Describes a terminal from the current range indices; index 5 and unknown indices return
        /// an empty string.
        /// </summary>
        public override string GetKlemmenBeschreibung(int WertIndex)
        {
            switch(WertIndex)
            {
                case 0: return SpannungseingangBeschreibung(U1Bereich);
                case 1: return SpannungseingangBeschreibung(U2Bereich);
                case 2: case 3: return Form1.res.GetString("txt355"); //"Stromeingang";
                case 4:
                    switch (OutBereich)
                    {
                        case 0: return "0..10V " + Form1.res.GetString("txt356"); //analoger Spannungsausgang";
                        case 1: return "0..20mA " + Form1.res.GetString("txt356"); //analoger Stromausgang";
                        case 2: return "12V " + Form1.res.GetString("txt357"); //Online-Ein/Ausgang";
                        case 3: return "24V " + Form1.res.GetString("txt357"); //Online-Ein/Ausgang";
                    }
                    break;
                case 6: return Form1.res.GetString("txt358"); //-230V + Ausgangsfehler";
                case 7: return Form1.res.GetString("txt359"); //-230V IST-Wert";
            }
            return "";
        }

        string SpannungseingangBeschreibung(int Bereich)
        {
            switch (Bereich)
            {
                case 0: return "10V " + Form1.res.GetString("txt353"); //Spannungseingang";
                case 1: return "24V " + Form1.res.GetString("txt353");
                case 2: return "PNP " + Form1.res.GetString("txt354"); //Digitaleingang";
                case 3: return "NPN " + Form1.res.GetString("txt354");
            }
            return "";
        }

        /// <summary>
        /// Adds the three range indices to the base data under the keys the deserializing
        /// constructor reads.
        /// </summary>
        public override void GetObjectData(SerializationInfo si, StreamingContext c)
        {
            base.GetObjectData(si, c);
            si.AddValue("U1Ber", U1Bereich);
            si.AddValue("U2Ber", U2Bereich);
            si.AddValue("OutBer", OutBereich);
        }
        /// <summary>
        /// Reads the ranges back as 16-bit values and rebuilds the context menu.
        /// </summary>
        public G2AM4(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {
            U1Bereich = i.GetUInt16("U1Ber");
            U2Bereich = i.GetUInt16("U2Ber");
            OutBereich = i.GetUInt16("OutBer");
            popupMenu.MenuItems.Add(Form1.res.GetString("txt345"), new EventHandler(U1InputMessbereichCallBck)); //"Spannungsbereich Eingang 1...
            popupMenu.MenuItems.Add(Form1.res.GetString("txt346"), new EventHandler(U2InputMessbereichCallBck)); //"Spannungsbereich Eingang 2...
            popupMenu.MenuItems.Add(Form1.res.GetString("txt347"), new EventHandler(OutputKonfigCallBck)); //"Ausgang...
        }

        #region IHardwareModul Member
        /// <summary>
        /// Widens the operand's range to 110 % of its step count, truncated, keeping min and step.
        /// Example: min 0, step 0.001 and 10000 steps give 11000 steps and an upper limit of 11.
        /// </summary>
        public override CWertebereich GetForcenWertebereich(Operand operand)
        {
            uint bereich = (uint)(operand.wertebereich.auflösung * 1.1);

            CWertebereich w = new CWertebereich(operand.wertebereich.min, operand.wertebereich.min + (GFloat)((decimal)bereich * operand.wertebereich.step), bereich);

            return w;
        }

        /// <summary>
        /// Applies the same widening to the given range; the operand argument is not read.
        /// </summary>
        public override CWertebereich GetForcenWertebereich(Operand operand, CWertebereich wertebereich)
        {
            uint bereich = (uint)(wertebereich.auflösung*1.1);

            CWertebereich w = new CWertebereich(wertebereich.min, wertebereich.min + (GFloat)((decimal)bereich * wertebereich.step), bereich);

            return w;
        }

        /// <summary>
        /// Text for a channel's range: the voltage inputs and the output by their current index,
        /// both current inputs fixed at 20mA, and anything else empty.
        /// </summary>
        public string MessbereichToString(ushort wertIndex)
        {
            switch (wertIndex)
            {
                case _U1WertIndex: return sUMessbereiche[U1Bereich];
                case _U2WertIndex: return sUMessbereiche[U2Bereich];
                case _I1WertIndex:
                case _I2WertIndex: return "20mA";

                case _AusgangWertIndex: return _sAusgangsbereiche[OutBereich];
            }
            return "";
        }
        #endregion

        /// <summary>
        /// The explicit IModul members forward to the inherited tree-node members.
        /// </summary>
        void IModul.Expand()
        {
            this.Expand();
        }
        string IModul.Name
        {
            get { return this.Name; }
        }

        int IModul.Index
        {
            get { return Index; }
        }
        System.Windows.Forms.TreeNodeCollection IModul.Nodes
        {
            get { return this.Nodes; }
        }
        void IModul.Remove()
        {
            this.Remove();
        }

    }
}
