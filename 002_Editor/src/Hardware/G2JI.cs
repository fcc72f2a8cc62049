/*
 * Models a three-channel current input module in the hardware tree, with a selectable 1 A or 5 A
 * measuring range and an optional current-transformer coefficient that scales all three inputs
 * together. The field bereich indexes the paired tables Messbereiche, Koefizienten, Bereiche and
 * dBereiche. The range is set from one of three sources: the range dialog when the module is first
 * added, a stored module configuration in InitKonfig, or parameter words read from the CPU in
 * InitMessbereichVonPA. After the range is set, BereichSkalieren applies the coefficient to it.
 * GetPA and GetModulKonfig write the chosen range code and coefficient back out.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Runtime.Serialization;

using EvtaVel;
using EvtaVel.Dialoge;
using EvtaVel.CpuComm;
using ProgrammSpace;

namespace HardwareSpace
{
    /// <summary>
    /// AI3K
    /// </summary>
    [Serializable()]    
    public class G2JI : Modul, ISerializable, IModul
    {
        /// <summary>
        /// Group and version numbers returned by GetGruppe and GetVersion; GetPA packs the version
        /// into word 1 shifted left by three, so version 1 gives 8.
        /// </summary>
        public const UInt16 Gruppe = 10;
        public const int Version = 1;
        /// <summary>
        /// Word offsets inside the parameter array: InitMessbereichVonPA reads two words starting
        /// at the nominal offset, and GetPA writes the factor and the configuration index.
        /// </summary>
        public const int T10_PA_HMGNOMINAL = 19;
        public const int T10_PA_FAKTOR = 20;
        public const int T10_PA_MKONFIGINDEX = 24;

        /// <summary>
        /// Transformer coefficient applied to the original range of every input; 1 means unscaled,
        /// which also selects icon 9 and an empty tooltip.
        /// </summary>
        GFloat StromWandlerKoefizient = 1;
        /// <summary>
        /// Index into the four range tables; 0 is 1 A and 1 is 5 A.
        /// </summary>
        private int bereich;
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
        /// Starts from the base parameter words and overwrites the version word, the factor for the
        /// current range and the configuration index passed in by the caller.
        /// </summary>
        public override ushort[] GetPA(ushort ModulKonfigIndex)
        {
            ushort[] ret = GetPA();
            ret[1] = (UInt16)(GetVersion() << 3);
            ret[T10_PA_FAKTOR] = Koefizienten[bereich];
            ret[T10_PA_MKONFIGINDEX] = ModulKonfigIndex;
            return ret;
        }

        /// <summary>
        /// Word 0 carries the range code, and words 1 and 2 carry the ratio of scaled to original
        /// maximum as a standard float split by Helpers.Low and Helpers.High. InitKonfig reads
        /// these same slots back; for example, a 0 to 5 A original range scaled to 0 to 500 stores
        /// a ratio of 100.
        /// </summary>
        public override ushort[] GetModulKonfig()
        {
            ushort[] ret = base.GetModulKonfig();
            ret[0] = Messbereiche[bereich];
            Operand o = (Nodes[0] as WertItem).operand;
            UInt32 koef = (o.wertebereich.max / o.OriginalWertebereich.max).ToStdFloat();
            ret[1] = Helpers.Low(koef);
            ret[2] = Helpers.High(koef);
            return ret;
        }

        /// <summary>
        /// Both tables run parallel to Bereiche and dBereiche, so every entry at one index belongs
        /// to the same range.
        /// </summary>
        private UInt16[] Koefizienten = new ushort[] { 4658, 5370 };
        private UInt16[] Messbereiche = new ushort[] { 4708, 4402 };

        string[] Bereiche = new string[] { "1A", "5A" }; // bereiche wenn StromWandlerKoefizient == 1
        decimal[] dBereiche = new decimal[] { 1, 5 };    // Werte müssen stetig steigend sein !!!!! 
        /// <summary>
        /// Creates inputs I1 to I3 on channels 0 to 2 in amperes, each 0 to 5 at resolution 200,
        /// and adds the popup entry that opens the transformer dialog.
        /// </summary>
        public G2JI(int id)
            :
            base("G2JI1", 6, id)
        {
            Nodes.Add(new AnalogEingang("I1", 0, 9, new CEinheit("A"), this,new CWertebereich(0, 5, 200)));
            Nodes.Add(new AnalogEingang("I2", 1, 9, new CEinheit("A"), this, new CWertebereich(0, 5, 200)));
            Nodes.Add(new AnalogEingang("I3", 2, 9, new CEinheit("A"), this, new CWertebereich(0, 5, 200)));
            description = Form1.res.GetString("txt280").Replace("\\n", "\n"); ;
            popupMenu.MenuItems.Add(Form1.res.GetString("txt294"), StromwandlerKoefCallBck);
        }


        /// <summary>
        /// The deserialising constructor must add the popup entry too, because it is used instead
        /// of the id constructor; the coefficient is restored under the key "IWandler" written by
        /// GetObjectData.
        /// </summary>
        public G2JI(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {
            popupMenu.MenuItems.Add(Form1.res.GetString("txt294"), StromwandlerKoefCallBck);
            StromWandlerKoefizient = (GFloat)i.GetValue("IWandler", typeof(GFloat));
          
        }
        /// <summary>
        /// A coefficient outside 0 to 1000 is reset to 1, so only a stored 0 skips rescaling; every
        /// other value is applied to the restored ranges before the tooltips are rebuilt.
        /// </summary>
        public override void Deserialisierung()
        {
            base.Deserialisierung();
            if (StromWandlerKoefizient < 0 || StromWandlerKoefizient > 1000)
                StromWandlerKoefizient = 1;
            if (StromWandlerKoefizient > 0)
                BereichSkalieren(StromWandlerKoefizient);
            

            SetToolTipTexteDerEingänge();
        }

        public override void GetObjectData(SerializationInfo si, StreamingContext c)
        {
            base.GetObjectData(si, c);
            si.AddValue("IWandler", (object)StromWandlerKoefizient);
        }
        /// <summary>
        /// Looks for the configuration word at index in Messbereiche; a match selects the range,
        /// resets every input's original range to 0 to 1 or 0 to 5, and applies the coefficient
        /// read from the next two words. Returns false when no code matches, leaving the module
        /// unchanged.
        /// </summary>
        public override bool InitKonfig(ushort[] konfig, int index, ushort[] dlTexte, int dlTextIndex)
        {
            for (int i = 0; i < Messbereiche.Length; i++)
            {
                if (Messbereiche[i] == konfig[index])
                {
                    bereich = i;          
                    CWertebereich w = new CWertebereich(0, (decimal)dBereiche[i], (Nodes[0] as WertItem).operand.wertebereich.auflösung);
                    // This local shadows the field; it holds the two configuration words joined in
                    // the order that GetModulKonfig split them, and is then converted and stored
                    // in the field.
                    UInt32 StromWandlerKoefizient = Helpers.ToUInt32(konfig[index + 2], konfig[index + 1]);
                    this.StromWandlerKoefizient = (GFloat)StromWandlerKoefizient;
                    foreach (WertItem w1 in Nodes)
                    {
                        w1.operand.OriginalWertebereich = w;
                    }
                    BereichSkalieren(this.StromWandlerKoefizient);                    
                    return true;
                }
            }
            return false;
        }
        public override string GetKlemmenNamen(int WertIndex)
        {
            switch (WertIndex)
            {             
                case 0:
                    return "I1, K"; 
                case 1:
                    return "I2, K"; 
                case 2:
                    return "I3, K";
            }
            return null;
        }
        public override string GetKlemmenBeschreibung(int WertIndex)
        {
            switch (WertIndex)
            {                
                case 0:
                    return Form1.res.GetString("txt303");
                case 1:
                    return Form1.res.GetString("txt303a");
                case 2:
                    return Form1.res.GetString("txt303b");
            }
            return "";
        }
        /// <summary>
        /// Opens the transformer dialog preset with the current coefficient; on OK it announces the
        /// change first, then stores the new value and rescales all inputs.
        /// </summary>
        public void StromwandlerKoefCallBck(object sender, EventArgs e)
        {
            StromwandlerDialog sd = new StromwandlerDialog(StromWandlerKoefizient);
            sd.ShowDialog();
            if (sd.DialogResult == DialogResult.OK)
            {
                OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
                StromWandlerKoefizient = sd.Koefizient;
                BereichSkalieren(sd.Koefizient);
                SetToolTipTexteDerEingänge(); 
            }
        }
        /// <summary>
        /// Copies the original range of input 0, scales it by the coefficient with offset 0, and
        /// applies it to all three inputs, so every channel always shares input 0's original range.
        /// It switches the icons and raises change events for each operand and for the module.
        /// </summary>
        private void BereichSkalieren(GFloat StromWandlerKoefizient)
        {
            WertItem w = Nodes[0] as WertItem;
            CWertebereich w1 = new CWertebereich(w.operand.OriginalWertebereich.min, w.operand.OriginalWertebereich.max, w.operand.OriginalWertebereich.auflösung);
            w1.Skalliere(StromWandlerKoefizient.ToStdFloat(), 0);
            for (int i = 0; i < 3; i++)
            {
                (Nodes[i] as AnalogEingang).SetRange(w1);
                (Nodes[i] as AnalogEingang).SelectedImageIndex = (Nodes[i] as AnalogEingang).ImageIndex = (StromWandlerKoefizient == 1 ? 9 : 5);
                (Nodes[i] as AnalogEingang).operand.OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
            }
            OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));            
            SetToolTipTexteDerEingänge();
        }
        /// <summary>
        /// Widens the range for forcing to 110 percent of the resolution in steps from min; a
        /// resolution of 200 gives 220 steps. The two overloads differ only in whether the
        /// operand's own range or a given range is used.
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

        /// <summary>
        /// When a coefficient is set, each tooltip shows the measuring range as the original
        /// maximum plus unit; otherwise the tooltip is cleared.
        /// </summary>
        protected void SetToolTipTexteDerEingänge() 
        {
            for (int i = 0; i < 3; i++)
            {
                if (StromWandlerKoefizient != 1)
                    Nodes[i].ToolTipText = Form1.res.GetString("txtMessbereich") + ":" + (Nodes[i] as AnalogEingang).operand.OriginalWertebereich.max.ToString() + (Nodes[i] as AnalogEingang).defaultEinheit.ToString();
                else
                    Nodes[i].ToolTipText = "";
            }

        }
        /// <summary>
        /// Collects the rows of each input; only when at least one exists does it prepend the
        /// module's own row and then a blank three-column row, so the blank row ends up first.
        /// </summary>
        public override System.Collections.ArrayList GetHardwarekonfigurationStrings()
        {
            ArrayList strings = new ArrayList();
            ArrayList moduleStrings;
            foreach (WertItem element in Nodes)
            {
                moduleStrings = element.GetHardwarekonfigurationStrings();
                if (moduleStrings != null && moduleStrings.Count > 0)
                    strings.AddRange(moduleStrings);
            }
            if (strings.Count > 0)
            {
                strings.Insert(0, GetHardwarekonfigurationString());
                strings.Insert(0, new string[] { "", "", "" });
            }
            return strings;
        }
       
        /// <summary>
        /// Replaces the second column with the transformer label and coefficient whenever the
        /// coefficient is not 1.
        /// </summary>
        protected override string[] GetHardwarekonfigurationString()
        {
            string[] ss = base.GetHardwarekonfigurationString();
            if (StromWandlerKoefizient != 1)
                ss[1] = Form1.res.GetString("txt381") + StromWandlerKoefizient.ToString();
            return ss;
        }

        /// <summary>
        /// ID is read before base.AddToTree runs. An ID of 0 asks the user for the range; otherwise
        /// bereich is derived from the original maximum, 5 giving 1 and 1 giving 0, and any other
        /// value leaves bereich unchanged.
        /// </summary>
        public override void  AddToTree(HardwareView tree)
        {
            bool _SetBereichFirst = ID == 0;
            base.AddToTree(tree);
            if (_SetBereichFirst)
                _SetBereich();
            else
            {
                if ((Nodes[0] as WertItem).operand.OriginalWertebereich.max == 5)
                    bereich = 1;
                else if ((Nodes[0] as WertItem).operand.OriginalWertebereich.max == 1)
                    bereich = 0;
               
            }
            
            SetToolTipTexteDerEingänge();
        }
        /// <summary>
        /// Offers the range dialog with 5 A (index 1) preselected; on OK, both the current and
        /// original range of every input become 0 to the chosen value at input 0's resolution, with
        /// no transformer scaling applied here.
        /// </summary>
        private void _SetBereich()
        {
            MessbereichDialog mDialog = new MessbereichDialog(Form1.res.GetString("txt350"), (Nodes[0] as WertItem).operand, Bereiche,1,"A");
            mDialog.ShowDialog();
            if (mDialog.DialogResult == DialogResult.OK)
            {
                OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
                bereich = mDialog.messbereichWahlControl1.SelectedIndex;
                CWertebereich w = new CWertebereich(0, (decimal)dBereiche[this.bereich], (Nodes[0] as WertItem).operand.wertebereich.auflösung);
                foreach (WertItem w1 in Nodes)
                {
                    w1.SetRange(w);
                    w1.operand.OriginalWertebereich = w;                   
                }
                OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
            }
        }

        /// <summary>
        /// Reads the nominal word and the factor word from the CPU parameter array and multiplies
        /// the nominal value by the converted factor. The product is compared with 1 and 5 to pick
        /// the range. If neither matches, it falls back to the last entry, 5 A. Either way the
        /// current coefficient is reapplied. A failed read leaves everything unchanged, and every
        /// path returns true.
        /// </summary>
        public override bool InitMessbereichVonPA(CPUKommunikation komm, int PAIndex)
        {
            UInt16[] buf = new UInt16[2];

            CommERROR rsp = komm.GetPartOfCPUArray(CPUKommunikation.FeldTyp.PA, ref buf, 0, 1000, PAIndex + T10_PA_HMGNOMINAL, buf.Length, CPUKommunikation.CompletedInfo.Ausgabe.Still);
            if (rsp.errorState == 0)
            {
                UInt32 fNomiv;
                UInt32 fNom = ((GFloat)(int)buf[0]).ToStdFloat();
                fNomiv = Abarbeitung.StdMUL(Abarbeitung.GAMMAFaktorToStdFloat((Int16)buf[1]), fNom);

                for (int i = 0; i < Messbereiche.Length; i++)
                {
                    if ((GFloat)dBereiche[i] == (GFloat)fNomiv)
                    {
                        bereich = i;                         
                        CWertebereich w = new CWertebereich(0, (decimal)dBereiche[bereich], (Nodes[0] as WertItem).operand.wertebereich.auflösung);
                        foreach (WertItem w1 in Nodes)
                        {
                            w1.operand.OriginalWertebereich = w;
                            w1.SetRange(w);
                        }
                        BereichSkalieren(StromWandlerKoefizient);                 
                        return true;
                    }
                }               
                 bereich = Messbereiche.Length - 1;
                CWertebereich w2 = new CWertebereich(0, (decimal)dBereiche[bereich], (Nodes[0] as WertItem).operand.wertebereich.auflösung);
                foreach (WertItem w3 in Nodes)
                {
                    w3.operand.OriginalWertebereich = w2;
                    w3.SetRange(w2);
                }
                BereichSkalieren(StromWandlerKoefizient); 
                return true;
            }
           
            return true;
        }       
        #region IModul-Members

        /// <summary>
        /// Explicit interface members forward to the inherited tree node members.
        /// </summary>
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
