/*
 * Models a single-channel voltage input module with six selectable measuring ranges, from 0.06 V
 * to 300 V, held in the parallel tables ber, dber, Koefizienten and Messbereiche indexed by
 * Bereich. The range can be chosen in a dialog, restored from the module configuration, or matched
 * from coefficient words read from the CPU parameter array. The input is scalable, and
 * GetModulKonfig exports its scaling coefficient and offset next to the range code. Bereich is
 * saved under "MBer" when the module is serialised.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.Serialization;

using EvtaVel;
using EvtaVel.Dialoge;
using EvtaVel.CpuComm;
using ProgrammSpace;

namespace HardwareSpace
{
    [Serializable()]    
    public class G2UI : Modul, ISerializable, IModul
    {
        /// <summary>
        /// Group and version numbers; GetPA packs the version into word 1 shifted left by three,
        /// giving 8.
        /// </summary>
        public const UInt16 Gruppe = 11;
        public const int Version = 1;
        /// <summary>
        /// Word offsets in the parameter array: the nominal value, three coefficient words read
        /// back by InitMessbereichVonPA, and the configuration index.
        /// </summary>
        public const int T11_PA_HMGNOMINAL = 19;
        public const int T11_PA_KOEF1 = 20;
        public const int T11_PA_KOEF2 = 21;
        public const int T11_PA_KOEF3 = 22;
        public const int T11_PA_MKONFIGINDEX = 27;

        public BUS Bus
        {
            get
            {
                return BUS.LowSpeedBUS;
            }
        }
        /// <summary>
        /// Fixed read time reported for this module, 2.675, with no write time.
        /// </summary>
        public float LeseBusZeit
        {
            get
            {
                return 2675 / 1000f;
            }
        }

        public float SchreibBusZeit
        {
            get
            {
                return 0 / 1000f;
            }
        }

        public int ID
        {
            get
            {
                return pID;
            }
        }

        public override ushort GetGruppe()
        {
            return Gruppe;
        }

        public override ushort GetVersion()
        {
            return Version;
        }

        /// <summary>
        /// Display texts of the six ranges; ber, dber, Koefizienten and Messbereiche share one
        /// index.
        /// </summary>
        private string[] ber = new string[] { "0.06", "0.150", "10", "30", "60", "300" };//0.06, 0.15V;10V,30V,60V,300V 

        private  decimal[] dber = new decimal[] { 0.06M, 0.15M, 10, 30, 60, 300 };
        private UInt16[] Koefizienten = new ushort[]{  5406,5451,4914, 5014, 4638, 4758 } ;
        private UInt16[] Messbereiche = new ushort[] {  4924, 4623 , 4452, 30, 60, 286 } ;

        /// <summary>
        /// Default range index 3, which is 30 V.
        /// </summary>
        public int Bereich = 3;

        public G2UI(int id)
            :
            base("G2UI1", 6, id)
        {
            // Parsed as an int, so the default index must point at a whole-number entry; index 3
            // yields 30.
            int maxe =int.Parse(ber[Bereich]);
            Nodes.Add(new SkalierbarerAnalogEingang("U", 0, 9, new CEinheit("V"), this, new CWertebereich(0, maxe, 200)));

            popupMenu.MenuItems.Add(Form1.res.GetString("txt50"), MessbereichCallBck);
            description = Form1.res.GetString("txt51").Replace("\\n", "\n");
        }


        public G2UI(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {
            popupMenu.MenuItems.Add(Form1.res.GetString("txt50"), MessbereichCallBck);
            Bereich = i.GetUInt16("MBer");
        }

        public override void GetObjectData(SerializationInfo si, StreamingContext c)
        {
            base.GetObjectData(si, c);
            si.AddValue("MBer", Bereich);
        }
        /// <summary>
        /// On OK, stores the new index and builds a range from 0 to the chosen value at the current
        /// resolution. The working range is replaced only when it still equals the original range;
        /// a range the user has scaled is kept, and a warning shows it with its unit. The original
        /// range is updated in both cases.
        /// </summary>
        public void MessbereichCallBck(object sender, EventArgs e)
        {
            Operand o = (Nodes[0] as SkalierbarerAnalogEingang).operand;
            MessbereichDialog mDialog = new MessbereichDialog(Form1.res.GetString("txt350"), o as HardwareOperand, ber, Bereich,"V");
            mDialog.ShowDialog();
            if (mDialog.DialogResult == DialogResult.OK)
            {
                
                OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
                Bereich = mDialog.messbereichWahlControl1.SelectedIndex;
                CWertebereich w = new CWertebereich(0, (decimal)dber[mDialog.messbereichWahlControl1.SelectedIndex], o.wertebereich.auflösung);
                if (o.wertebereich == o.OriginalWertebereich)
                {
                    o.SetWertebereich(w, true);
                    (Nodes[0] as SkalierbarerAnalogEingang).SetRange(o.wertebereich);
                }
                else
                {
                    string sWarning = String.Format(Form1.res.GetString("txt291").Replace("\\n", "\n"), o.wertebereich.ToString() + o.Wert.Einheit.Einheit) + "         ";
                    MessageBox.Show(Form1.form, sWarning, Form1.res.GetString("Warning"));
                }
                o.OriginalWertebereich = w;             
                OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
                (Nodes[0] as SkalierbarerAnalogEingang).SetToolTipText();
            }
        }
        /// <summary>
        /// The same terminal text is returned for every index, and the description is the selected
        /// range text followed by a resource suffix.
        /// </summary>
        public override string GetKlemmenNamen(int WertIndex)
        {
            return "F1, F2, F3  - E   *1";
        }
        public override string GetKlemmenBeschreibung(int WertIndex)
        {
            return ber[Bereich] + Form1.res.GetString("txt304");
        }
        /// <summary>
        /// Widens the range for forcing to 110 percent of the resolution in steps from min; a
        /// resolution of 200 gives 220 steps.
        /// </summary>
        public override CWertebereich GetForcenWertebereich(Operand operand)
        {
            UInt32 anz = (UInt32)(operand.wertebereich.auflösung * 1.1);
            CWertebereich w = new CWertebereich(operand.wertebereich.min, operand.wertebereich.min + (GFloat)(operand.wertebereich.step * anz), anz);
            return w;
        }

        public override CWertebereich GetForcenWertebereich(Operand operand, CWertebereich wertebereich)
        {
            UInt32 anz = (UInt32)(wertebereich.auflösung * 1.1);
            CWertebereich w = new CWertebereich(wertebereich.min, wertebereich.min + (GFloat)(wertebereich.step * anz), anz);
            return w;
        }

        #region HWKonfig
        /// <summary>
        /// Writes the version word, a nominal value of 200, the coefficient of the selected range
        /// into the first coefficient word, and the configuration index; the other two coefficient
        /// words keep what the base GetPA produced.
        /// </summary>
        public override ushort[] GetPA(ushort ModulKonfigIndex)
        {
            ushort[] ret = GetPA();
            ret[1] = (UInt16)(GetVersion() << 3);
            ret[T11_PA_HMGNOMINAL] = 200;
            ret[T11_PA_KOEF1] = Koefizienten[Bereich];
            ret[T11_PA_MKONFIGINDEX] = ModulKonfigIndex;
            return ret;
        }
        /// <summary>
        /// Word 0 is the range code, words 1 and 2 the input's scaling coefficient, and words 3 and
        /// 4 its offset, each split by Helpers.Low and Helpers.High. InitKonfig reads these back in
        /// the same order.
        /// </summary>
        public override ushort[] GetModulKonfig()
        {
            ushort[] ret = base.GetModulKonfig();         
            ret[0] = Messbereiche[Bereich];
            UInt32 koef = (Nodes[0] as SkalierbarerAnalogEingang).GetSkalierungKoefizient();
            ret[1] = Helpers.Low(koef);
            ret[2] = Helpers.High(koef);
            koef = (Nodes[0] as SkalierbarerAnalogEingang).GetSkalierungOffset();
            ret[3] = Helpers.Low(koef);
            ret[4] = Helpers.High(koef);
            return ret;

        }
        /// <summary>
        /// Matches the range code at index against Messbereiche and sets the original range to 0 to
        /// dber at the current resolution. Returns false when no code matches.
        /// </summary>
        public override bool InitKonfig(ushort[] konfig, int index, ushort[] dlTexte, int dlTextIndex)
        {
            for(int i=0; i<Messbereiche.Length;i++)
            {
                if(Messbereiche[i]==konfig[index])
                {
                    Bereich = i;
                    CWertebereich nw=new CWertebereich(0, dber[i],(Nodes[0] as SkalierbarerAnalogEingang).operand.wertebereich.auflösung);
                    (Nodes[0] as SkalierbarerAnalogEingang).operand.OriginalWertebereich = nw;
                    UInt32 Koef = Helpers.ToUInt32(konfig[index + 2], konfig[index + 1]);
                    // A nonzero coefficient means the input was scaled: the range is rebuilt from
                    // 0 to the resolution, scaled by the stored coefficient and offset. A zero
                    // coefficient restores the unscaled range, and IsSkaliert records which case
                    // applied.
                    if (Koef != 0)
                    {
                        UInt32 Offset = Helpers.ToUInt32(konfig[index + 4], konfig[index + 3]);
                        CWertebereich r = new CWertebereich(0, (int)nw.auflösung, nw.auflösung);
                        r.Skalliere(Koef, Offset);
                        (Nodes[0] as SkalierbarerAnalogEingang).SetRange(r);

                    }
                    else
                        (Nodes[0] as SkalierbarerAnalogEingang).SetRange(nw);
                    (Nodes[0] as SkalierbarerAnalogEingang).IsSkaliert= !(Koef==0);
                         

                    return true;
                }
            }
            return false;
        }
        #endregion
        /// <summary>
        /// Reads the nominal word and the three coefficient words. If any coefficient word,
        /// multiplied by the nominal value, equals the product for the current range's coefficient,
        /// the range is kept. Otherwise the words are searched from the last one to the first
        /// against every entry of Koefizienten, and the first match sets Bereich. For example, if
        /// the last word matches Koefizienten[2], the range becomes 10 V. When nothing matches or
        /// the read fails, nothing changes, and every path returns true.
        /// </summary>
        public override bool InitMessbereichVonPA(CPUKommunikation komm, int PAIndex)
        {
            UInt16[] buf = new UInt16[4];
            CommERROR rsp = komm.GetPartOfCPUArray(CPUKommunikation.FeldTyp.PA, ref buf, 0, 1000, PAIndex + T11_PA_HMGNOMINAL, buf.Length, CPUKommunikation.CompletedInfo.Ausgabe.Still);
            if (rsp.errorState == 0)
            {
                UInt32 fNom, fNomiv;
                const int T11_CHANNELS = 3;
                UInt32 fNBu;
                fNom = ((GFloat)(int)buf[0]).ToStdFloat();
                fNomiv = Abarbeitung.StdMUL(Abarbeitung.GAMMAFaktorToStdFloat((Int16)Koefizienten[Bereich]), fNom);

                for (int i = 0; i < T11_CHANNELS; i++)
                {
                    fNBu = Abarbeitung.StdMUL(Abarbeitung.GAMMAFaktorToStdFloat((Int16)buf[i + 1]), fNom);
                    if (fNomiv == fNBu)
                        return true;

                }
                bool found = false;
                int t = 0;
                for (int i = T11_CHANNELS - 1; i >= 0 && !found; i--)
                {
                    // t counts the coefficients tried before a match, so after the break it equals
                    // the matching index into dber.
                    t = 0;
                    fNBu = Abarbeitung.StdMUL(Abarbeitung.GAMMAFaktorToStdFloat((Int16)buf[i + 1]), fNom);
                    foreach (UInt16 value in Koefizienten)
                    {
                        fNomiv = Abarbeitung.StdMUL(Abarbeitung.GAMMAFaktorToStdFloat((Int16)value), fNom);
                        if (fNomiv == fNBu)
                        {
                            found = true;
                            break;
                        }
                        else
                            t++;
                    }
                    if (found)
                        break;

                }
                if (found)
                {
                    Bereich = t;
                   CWertebereich nw=new CWertebereich(0, dber[t],(Nodes[0] as SkalierbarerAnalogEingang).operand.wertebereich.auflösung);
                   (Nodes[0] as SkalierbarerAnalogEingang).operand.OriginalWertebereich = nw;
                   HardwareOperand ho = (Nodes[0] as SkalierbarerAnalogEingang).operand;
                   ho.SetWertebereich(nw, true);                
                   (Nodes[0] as SkalierbarerAnalogEingang).SetRange(nw);
                   return true;
                }
            }
            return true;
        }


        public override void Deserialisierung()
        {
            base.Deserialisierung();

        }

        #region IModul-Members

        void IModul.Expand()
        {
            Expand();
        }

        string IModul.Name
        {
            get
            {                
                return this.Name;
            }          
        }

        int IModul.Index
        {
            get
            {
                return Index;
            }       
        }

        TreeNodeCollection IModul.Nodes
        {
            get
            {
                return Nodes;
            }
        }

        void IModul.Remove()
        {
            Remove();
        }
        #endregion
    }
}
