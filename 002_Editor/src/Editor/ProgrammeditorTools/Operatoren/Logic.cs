/*
 * Defines editor operator blocks that lay out their input and output tree nodes, report pin
 * counts, ID and image, and emit program words through Make, which each class adjusts before or
 * after calling the base Operator.Make. DEC and Mux set operand ranges and units.
 * Anlaufuberwachung keeps six min/max limit pairs, an interval and a window start, writes them as
 * a run of project constants referenced from its program words, and reads them back from program
 * and constant arrays or from serialized data. ZeitrelaiBasis is the shared base of R, E, We, Wa
 * and Ip; it caches a timer index and a time value that GetRestzeitText fills, through
 * asynchronous CPU reads online or directly from the simulation, and Make clears both caches.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;
using ZedGraph;
using EvtaVel;
using EvtaVel.CpuComm;
using EvtaVel.Dialoge;
using static EvtaVel.CpuComm.CPUKommunikation;

namespace ProgrammSpace
{
    /// <summary>
    /// A single analog node that is both read and written, plus a logic enable input. That is why
    /// GetNrOutputs reports zero while GetNrInputs reports two.
    /// </summary>
    [Serializable()]
    public class DEC : Operator, ISerializable, IOperator
    {
        public const int Image = 26;
        public const int ID = 19;
        public new const int Version = 1;



        public DEC()
            : base(Form1.res.GetString("txt106"), Image)
        {
            Nodes.Add(new TreeItem(Form1.res.GetString("InOut") + ":", TreeItem.TTreeItemDataFlow.InOut, TreeItem.TTreeItemDataTypes.Analog, 27, true));
            Nodes.Add(new LogicInputTreeItem(Form1.res.GetString("TInput") + ":", LogicInputTreeItem.LogicInputTyp.Enable, true, false));
        }

        /// <summary>
        /// Rebuilds the block from a compiled program array, where index is the start of this
        /// block's words. Only bit 0x0010 of the sixth word (index + 5) is read back; it becomes
        /// the last argument of the enable input.
        /// </summary>
        public DEC(ushort[] programm, int index)
             : base(Form1.res.GetString("txt106"), Image)
        {
            Nodes.Add(new TreeItem(Form1.res.GetString("InOut") + ":", TreeItem.TTreeItemDataFlow.InOut, TreeItem.TTreeItemDataTypes.Analog, 27, true));
            Nodes.Add(new LogicInputTreeItem(Form1.res.GetString("TInput") + ":", LogicInputTreeItem.LogicInputTyp.Enable, true, (programm[index + 5] & 0x0010) != 0));
        }


        public DEC(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        

        /// <summary>
        /// The base restore may not keep the node's data flow, so the first node is forced back to
        /// InOut after it runs.
        /// </summary>
        public override void Deserialisierung()
        {
            base.Deserialisierung();
            ((TreeItem)Nodes[0]).DataFlow = TreeItem.TTreeItemDataFlow.InOut;
        }

        public override int GetNrInputs()
        {
            return 2;
        }

        public override int GetNrOutputs()
        {
            return 0;
        }

        public override int GetID()
        {
            return ID;
        }

        public override int GetImage()
        {
            return Image;
        }

        /// <summary>
        /// The fixed value range is set on the in-out operand before base.Make, so the base build
        /// already sees the narrowed range.
        /// </summary>
        public override ushort[] Make()
        {
            ((TreeItem)Nodes[0]).operand.SetWertebereich(new CWertebereich(0x80007F00u, 0x7FFF7F00u),false);
            return base.Make();
        }



        #region IOperator Members

        /// <summary>
        /// The explicit IOperator members only forward to the inherited Name, Nodes and Index, so
        /// code that holds an IOperator sees the same values as code that holds the class.
        /// </summary>
        string IOperator.Name
        {
            get { return this.Name; }
        }

        TreeNodeCollection IOperator.Nodes
        {
            get { return this.Nodes; }
        }
        int IOperator.Index
        {
            get { return this.Index; }
        }

        #endregion

    }

    /// <summary>
    /// Node order matters to Make: 0 is the output, 1 is Select, 2 and 3 are the two data inputs x
    /// and y. Make checks only nodes 2 and 3 for digital ranges and reads units only from nodes 2
    /// and 3.
    /// </summary>
    [Serializable()]
    public class Mux : Operator, ISerializable, IOperator
    {
        public const int Image = 81;
        public const int ID = 20;
        public new const int Version = 1;

        public Mux()
            : base(Form1.res.GetString("txt227"), Image)
        {
            Nodes.Add(new TreeItem(Form1.res.GetString("Output") + ":", TreeItem.TTreeItemDataFlow.Output, TreeItem.TTreeItemDataTypes.Typenlos, 1, true));
            Nodes.Add(new TreeItem("Select:", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Typenlos, 84, true));
            Nodes.Add(new TreeItem("x:", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Typenlos, 47, true));
            Nodes.Add(new TreeItem("y:", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Typenlos, 48, true));
        }



        public Mux(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        
        public override int GetNrInputs()
        {
            return 3;
        }

        public override int GetNrOutputs()
        {
            return 1;
        }

        public override int GetID()
        {
            return ID;
        }

        public override int GetImage()
        {
            return Image;
        }

        /// <summary>
        /// Make checks nodes 2 and 3. It reports an error for each data input whose range is not
        /// digital while the output operand is digital, so with a digital output and two analog
        /// inputs the error is added twice.
        /// </summary>
        public override ushort[] Make()
        {
            for (int i = 2; i < Nodes.Count; i++)
            {
                if (!((TreeItem)Nodes[i]).operand.wertebereich.IsDigital() && ((TreeItem)Nodes[0]).operand.IsDigital())
                    AddError(Form1.res.GetString("txt243").Replace("\\n", "\n"), true, iProgrammTeil, MacroKopieVom, MacroKopieVom.Nodes[0]);
            }
            // The output takes a unit only when both data inputs agree. For example, x and y both
            // in one unit give the output that unit, while two different units leave the output
            // with an empty unit.
            if (((TreeItem)Nodes[2]).operand.Wert.Einheit == ((TreeItem)Nodes[3]).operand.Wert.Einheit)
                ((TreeItem)Nodes[0]).operand.SetEinheit(((TreeItem)Nodes[2]).operand.Wert.Einheit);
            else
                ((TreeItem)Nodes[0]).operand.SetEinheit(new CEinheit(""));
            return base.Make();
        }
        #region IOperator Members

        string IOperator.Name
        {
            get { return this.Name; }
        }

        TreeNodeCollection IOperator.Nodes
        {
            get { return this.Nodes; }
        }
        int IOperator.Index
        {
            get { return this.Index; }
        }

        #endregion
    }

    /// <summary>
    /// Program words at offset PrIndexKonfig hold the config bit, and PrIndexKonstantenIndex holds
    /// where this block's constants start. The constants are laid out as interval, windowStart,
    /// then Minimum[i], Maximum[i] for each i, which gives 2 + 6 * 2 = 14 entries.
    /// </summary>
    [Serializable()]
    public class Anlaufuberwachung : Operator, ISerializable, IOperator
    {
        #region Constructor
        public const int Image = 78;
        public const int ID = 21;
        public new const int Version = 1;


        public const int PrIndexKonfig = 11;
        public const int PrIndexKonstantenIndex = 12;
        public const int PrIndexAbtastIndex = 18;
        public const int PrIndexAufzeichnung = 19;

        /// <summary>
        /// Stored as bit 0x8000 of the config word, shown as the check mark of a menu item, and
        /// passed to the dialog.
        /// </summary>
        private bool HighBeiRuhe;

        /// <summary>
        /// Position of the toggle item inside popupMenu, recorded when the menu is built, so
        /// popupOutput can update its check mark later.
        /// </summary>
        private int OutputKonfigMenuIndex;

        /// <summary>
        /// Static, so the dialog reopens at the last bounds used by any instance of this class.
        /// </summary>
        static Rectangle dialogBounds;

        /// <summary>
        /// Set after limits are loaded from program constants. It stops the next input range change
        /// from overwriting those limits once, and Input_Changed clears it again.
        /// </summary>
        private bool _GrenzwerteAusCUInitialisiert;
        /// <summary>
        /// Last input range seen by Input_Changed, used to notice when the input operand's range
        /// really changes.
        /// </summary>
        CWertebereich InWertebereich;

        CWertebereich _anzeigeWertebereich;
        /// <summary>
        /// When the translated input is a Merker, the getter compiles the project first so the
        /// operand's range is current. If that range reaches past the signed 16-bit span (max &gt;=
        /// 0x8000 or min &lt;= -0x8000) and the stored display range is missing or also that wide,
        /// the user is told and the operand's range is adopted. Otherwise the stored range is
        /// returned unchanged, and it can be null.
        /// </summary>
        protected CWertebereich anzeigeWertebereich
        {
            get
            {
                Operand op = ((TreeItem)Nodes[1]).operand.Translate();
                if (op.art == Operand.Art.Merker)
                {
                    GetProjekt().Kompilieren();
                    if (op.wertebereich.max >= 0x8000 || op.wertebereich.min <= -0x8000)
                    {
                        if (_anzeigeWertebereich == null || _anzeigeWertebereich.max >= 0x8000 || _anzeigeWertebereich.min <= -0x8000)
                        {
                            MessageBox.Show(Form1.form, Form1.res.GetString("txt373").Replace("\\n", "\n"), GetName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                            anzeigeWertebereich = op.wertebereich;
                        }
                    }
                }
                return _anzeigeWertebereich;
            }
            set
            {
                // The setter stores a clone, so later changes to the source range object don't
                // reach the display range.
                _anzeigeWertebereich = value.Clone();
            }
        }

        

        /// <summary>
        /// Every limit starts at decimal.MaxValue until Input_Changed, the dialog, the program
        /// constants or deserialization replace it. The arrays must keep six entries each, because
        /// Make and the program constructor step through Minimum.Length pairs.
        /// </summary>
        private decimal[] Minimum = new decimal[] { 79228162514264337593543950335m, 79228162514264337593543950335m, 79228162514264337593543950335m, 79228162514264337593543950335m, 79228162514264337593543950335m, 79228162514264337593543950335m };
        private decimal[] Maximum = new decimal[] { 79228162514264337593543950335m, 79228162514264337593543950335m, 79228162514264337593543950335m, 79228162514264337593543950335m, 79228162514264337593543950335m, 79228162514264337593543950335m };
        private double interval = 0.5;
        private double windowStart = 1.0;

        public Anlaufuberwachung()
            : base(Form1.res.GetString("txt199"), Image)
        {
            Konstruieren();
            KonstruierenMenu();
        }

        /// <summary>
        /// Reads back a compiled block. kIndex comes from the program word at
        /// PrIndexKonstantenIndex. For example, kIndex 40 gives the interval from constant 40,
        /// windowStart from 41, Minimum[0] and Maximum[0] from 42 and 43, and the last pair from 52
        /// and 53. Each constant is converted through GFloat.
        /// </summary>
        public Anlaufuberwachung(ushort[] programm, int index, uint[] konstanten)
            : base(Form1.res.GetString("txt199"), Image)
        {
            Konstruieren();
            // The config bit is read before KonstruierenMenu so the toggle item's check mark
            // starts with the stored state.
            HighBeiRuhe = (programm[index + PrIndexKonfig] & 0x8000) > 0;
            KonstruierenMenu();
            
            int kIndex = programm[index + PrIndexKonstantenIndex];
            interval = (float)(GFloat)konstanten[kIndex];
            windowStart = (float)(GFloat)konstanten[kIndex+1];
            for (int i = 0; i < Minimum.Length; i++)
            {
                Minimum[i] = (decimal)(GFloat)konstanten[kIndex + 2 + (i * 2)];
                Maximum[i] = (decimal)(GFloat)konstanten[kIndex + 3 + (i * 2)];
            }
            _GrenzwerteAusCUInitialisiert = true;
        }


        public Anlaufuberwachung(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

            HighBeiRuhe = info.GetBoolean("HBR");
            KonstruierenMenu();
            // Limits are first read as decimal arrays. If that fails, the same keys are read as
            // double arrays and each element is converted to decimal.
            try
            {
                Minimum = (decimal[])info.GetValue("Min", typeof(decimal[]));
                Maximum = (decimal[])info.GetValue("Max", typeof(decimal[]));
            }
            catch
            {
                Minimum = Array.ConvertAll((double[])info.GetValue("Min", typeof(double[])), x => (decimal)x);
                Maximum = Array.ConvertAll((double[])info.GetValue("Max", typeof(double[])), x => (decimal)x);
            }
            interval = info.GetDouble("itvl");
            windowStart = info.GetDouble("wst");
            // A missing or unreadable "aWb" entry is ignored, which leaves the display range null
            // until Input_Changed or the getter sets it.
            try
            {
                _anzeigeWertebereich = (CWertebereich)info.GetValue("aWb", typeof(CWertebereich));
            }
            catch
            {
            }

        }
        /// <summary>
        /// Re-attaches the input change handler and takes the current input range as the baseline,
        /// so Input_Changed only reacts to later changes.
        /// </summary>
        public override void Initialisierung()
        {
            base.Initialisierung();
            ((TreeItem)Nodes[1]).Changed += new ItemChangeEvntHandler(Input_Changed);
            InWertebereich = ((TreeItem)Nodes[1]).operand.wertebereich;
        }

        /// <summary>
        /// Writes the same keys the serialization constructor reads: limits, interval, window
        /// start, config flag and display range.
        /// </summary>
        public new void GetObjectData(SerializationInfo si, StreamingContext c)
        {
            base.GetObjectData(si, c);
            si.AddValue("Min", Minimum);
            si.AddValue("Max", Maximum);
            si.AddValue("itvl", interval);
            si.AddValue("wst", windowStart);
            si.AddValue("HBR", HighBeiRuhe);
            si.AddValue("aWb", _anzeigeWertebereich);
        }
        #endregion


        #region Konstruktor benötigte funktionen

        /// <summary>
        /// Node 1 is a SWindowInputTreeITem. The rest of the class reads its operand for ranges,
        /// units and the constant check, so the order output, input, Start must stay as it is.
        /// </summary>
        private void Konstruieren()
        {
            Nodes.Add(new TreeItem(Form1.res.GetString("Output") + ":", TreeItem.TTreeItemDataFlow.Output, TreeItem.TTreeItemDataTypes.Digital, 1, true));
            Nodes.Add(new SWindowInputTreeITem(Form1.res.GetString("Input") + ":", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Analog, 7, true));
            Nodes.Add(new TreeItem("Start:", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Digital, 79, true));
            ((TreeItem)Nodes[1]).Changed += new ItemChangeEvntHandler(Input_Changed);
        }

        /// <summary>
        /// The separator, the toggle item, then the properties item. GetPopupMenu relies on the
        /// properties item being last.
        /// </summary>
        private void KonstruierenMenu()
        {
            popupMenu.MenuItems.Add("-");
            popupMenu.MenuItems.Add(Form1.res.GetString("txt207"), new EventHandler(popupOutput));
            OutputKonfigMenuIndex = popupMenu.MenuItems.Count - 1;
            popupMenu.MenuItems[OutputKonfigMenuIndex].Checked = HighBeiRuhe;
            popupMenu.MenuItems.Add("S.Wind. " + Form1.res.GetString("Eigenschaften"), new EventHandler(popupEigenschaften));
        }
        #endregion

        #region Operator Members

        public override int GetNrInputs()
        {
            return 2;
        }

        public override int GetNrOutputs()
        {
            return 1;
        }

        public override int GetID()
        {
            return ID;
        }

        public override int GetImage()
        {
            return Image;
        }
        #endregion

        /// <summary>
        /// In programming mode the shared popupMenu is used, and its last item (properties) is
        /// enabled only when an input operand is assigned. In other modes a new menu is built with
        /// one item that opens the same dialog, and that item is left out for macro program parts.
        /// </summary>
        public override ContextMenu GetPopupMenu()
        {
            ContextMenu pop;
            if (this.GetProgModus() == Form1.ProgModus.Programieren)
            {
                pop = popupMenu;
                MenuItem mi = pop.MenuItems[pop.MenuItems.Count - 1];
                mi.Enabled = !(((TreeItem)Nodes[1]).operand.art == Operand.Art.Nichts);
                pop.MenuItems.Add(mi);
            }
            else
            {
                pop = new ContextMenu();
                if (!iProgrammTeil.IsMacro)
                {
                    MenuItem mi = new MenuItem(Form1.res.GetString("txtKurveZeigen"), new EventHandler(popupEigenschaften));
                    mi.Enabled = !(((TreeItem)Nodes[1]).operand.art == Operand.Art.Nichts);
                    pop.MenuItems.Add(mi);
                }
            }
            return pop;
        }

        /// <summary>
        /// OnBeforeChange runs before the flag flips, and the input operand raises a change
        /// afterwards, so the edit is seen both before and after it happens.
        /// </summary>
        private void popupOutput(object sender, EventArgs e)
        {
            OnBeforeChange(this, new ItemChangedInfo(ItemChangedInfo.Art.Changed));
            this.HighBeiRuhe = !HighBeiRuhe;
            popupMenu.MenuItems[OutputKonfigMenuIndex].Checked = HighBeiRuhe;
            ((TreeItem)Nodes[1]).operand.OnChanged( new ItemChangedInfo(ItemChangedInfo.Art.Changed));
        }

        /// <summary>
        /// Opens the dialog with the current limits. It also passes whether the input range exceeds
        /// the signed 16-bit span and whether the CPU version is at least 0x200. Results are taken
        /// only in programming mode after OK, and the dialog bounds are kept in every case.
        /// </summary>
        private void popupEigenschaften(object sender, EventArgs e)
        {
            Operand operand = ((TreeItem)Nodes[1]).operand;
            if (operand.art != Operand.Art.Nichts)
            {
                CWertebereich ww = this.anzeigeWertebereich;
                StartanlaufDialog samDialog = new StartanlaufDialog(this, dialogBounds, ww, operand.Wert.Einheit, operand.Name, HighBeiRuhe,
                     Minimum, Maximum, interval, windowStart, operand.wertebereich.max >= 0x8000 || operand.wertebereich.min <= -0x8000, 
                     GetProjekt().GetCPU().GetVersion() >= 0x200);
                samDialog.ShowDialog(Form1.form);
                if ( GetProgModus() == Form1.ProgModus.Programieren && samDialog.DialogResult == DialogResult.OK)
                {
                    OnBeforeChange(this, new ItemChangedInfo(ItemChangedInfo.Art.Changed));
                    this.anzeigeWertebereich = samDialog.wertebereich;
                    this.Minimum = samDialog.Min;
                    this.Maximum = samDialog.Max;
                    this.interval = samDialog.interval;
                    this.windowStart = samDialog.windowStart;
                    operand.OnChanged( new ItemChangedInfo(ItemChangedInfo.Art.Changed));
                }
                dialogBounds = samDialog.Bounds;
            }
        }

        /// <summary>
        /// A constant input adds an error but the build goes on. The constant index is the list
        /// count before the 14 values are appended; for example, with 100 constants present the
        /// program word holds 100 and this block's constants fill 100 to 113.
        /// </summary>
        public override ushort[] Make()
        {
            if (((TreeItem)(Nodes[1])).operand.art == Operand.Art.Konstante)
                AddError(Form1.res.GetString("txt209"), true, iProgrammTeil, MacroKopieVom, MacroKopieVom.Nodes[1]);
            ushort[] prog = base.Make();

            prog[PrIndexKonfig] = (ushort)(HighBeiRuhe ? 0x8000 : 0);
            prog[PrIndexKonstantenIndex] = (ushort)(GetProjekt().KonstantenList.Count);
            GetProjekt().KonstantenList.Add(new Konstante((GFloat)interval));
            GetProjekt().KonstantenList.Add(new Konstante((GFloat)windowStart));
            for (int i = 0; i < Minimum.Length; i++)
            {
                GetProjekt().KonstantenList.Add(new Konstante((GFloat)Minimum[i]));
                GetProjekt().KonstantenList.Add(new Konstante((GFloat)Maximum[i]));
            }
            return prog;
        }
        /// <summary>
        /// Reacts only when the input operand's range object differs from the cached one. It caches
        /// the new range and sets the display range from it, and unless limits were just loaded
        /// from program constants, every min/max pair is reset to the range's min and max. The load
        /// flag is cleared either way. An Add event always refreshes both ranges.
        /// </summary>
        private void Input_Changed(object sender, ItemChangedInfo info)
        {
            if (Nodes.Count >= 1 && ((TreeItem)(Nodes[1])).operand != null && InWertebereich != ((TreeItem)(Nodes[1])).operand.wertebereich)
            {
                InWertebereich = anzeigeWertebereich = ((TreeItem)(Nodes[1])).operand.wertebereich;
                if (!_GrenzwerteAusCUInitialisiert)
                {
                    for (int i = 0; i < Minimum.Length; i++)
                    {
                        Minimum[i] = (decimal)InWertebereich.min;
                        Maximum[i] = (decimal)InWertebereich.max;
                    }
                }
                _GrenzwerteAusCUInitialisiert = false;
            }
            if (info.art == ItemChangedInfo.Art.Add)
                InWertebereich = anzeigeWertebereich = ((TreeItem)(Nodes[1])).operand.wertebereich;
        }

        /// <summary>
        /// An interval below 1.0 raises the minimum firmware to major version 2, sub 0, when the
        /// base requires less. For example, an interval of 0.5 with a base result of 1.x gives 2.0.
        /// A base result of 2 or higher is left unchanged.
        /// </summary>
        public override void GetMinimalFirmwareVersion(out uint hauptVersion, out uint subVersion)
        {
            base.GetMinimalFirmwareVersion(out hauptVersion, out subVersion);
            if (interval < 1.0 && hauptVersion < 2)
            {
                hauptVersion = 2;
                subVersion = 0;
            }  
        }
        #region IOperator Members

        string IOperator.Name
        {
            get { return this.Name; }
        }

        TreeNodeCollection IOperator.Nodes
        {
            get { return this.Nodes; }
        }
        int IOperator.Index
        {
            get { return this.Index; }
        }

        #endregion
    }

    /// <summary>
    /// Shared base of the timer-style blocks. TimerIndex is null when unknown, -1 while an online
    /// read of it is pending, and otherwise the index of the block's timer value. _zeitWert holds
    /// the last time value read.
    /// </summary>
    [Serializable()]
    public class ZeitrelaiBasis : Operator, ISerializable, IOperator
    {
        private decimal? _zeitWert;
        protected int? TimerIndex;

        /// <summary>
        /// Default layout: output, time, input, with Halt and Reset as optional items that the menu
        /// item toggles.
        /// </summary>
        public ZeitrelaiBasis(string text, int image)
            : base(text, image)
        {
            Nodes.Add(new TreeItem(Form1.res.GetString("Output") + ":", TreeItem.TTreeItemDataFlow.Output, TreeItem.TTreeItemDataTypes.Digital, 1, true));
            Nodes.Add(new TimeTreeItem("Time:", 55, true));
            Nodes.Add(new TreeItem(Form1.res.GetString("Input") + ":", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Digital, 7, true));
            OptionalItems.Add(new TreeItem("Halt:", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Digital, 29, false));
            OptionalItems.Add(new TreeItem("Reset:", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Digital, 30, false));

            popupMenu.MenuItems.Add("-");
            ViewOptionalMenuItems = new MenuItem(Form1.res.GetString("txt178"), new EventHandler(popupViewOptionalMenuItems));
            popupMenu.MenuItems.Add(ViewOptionalMenuItems);
        }
        /// <summary>
        /// The unused int parameter only selects this overload, which adds the menu but no nodes,
        /// so a derived class such as Ip can add its own node layout.
        /// </summary>
        public ZeitrelaiBasis(string text, int image, int Leervariable)
            : base(text, image)
        {
            popupMenu.MenuItems.Add("-");
            ViewOptionalMenuItems = new MenuItem(Form1.res.GetString("txt178"), new EventHandler(popupViewOptionalMenuItems));
            popupMenu.MenuItems.Add(ViewOptionalMenuItems);
        }

        

        /// <summary>
        /// Rebuilds the optional-items menu item and restores its checked state from
        /// "HaltResSichtbar", which GetObjectData writes.
        /// </summary>
        public ZeitrelaiBasis(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {
            this.popupMenu.MenuItems.Add("-");
            this.ViewOptionalMenuItems = new MenuItem(Form1.res.GetString("txt178"), new EventHandler(popupViewOptionalMenuItems));
            popupMenu.MenuItems.Add(ViewOptionalMenuItems);
            ViewOptionalMenuItems.Checked = i.GetBoolean("HaltResSichtbar");
        }

        public new void GetObjectData(SerializationInfo si, StreamingContext c)
        {
            base.GetObjectData(si, c);
            si.AddValue("HaltResSichtbar", ViewOptionalMenuItems.Checked);
        }

        #region Zeitrelai Member
        /// <summary>
        /// Returns 4 for every derived class, Ip included, because no class here overrides it.
        /// </summary>
        public override int GetNrInputs()
        {
            return 4;
        }

        public override int GetNrOutputs()
        {
            return 1;
        }

        /// <summary>
        /// The base reports 0 for ID and image; each derived class replaces both with its own
        /// constants.
        /// </summary>
        public override int GetID()
        {
            return 0;
        }

        public override int GetImage()
        {
            return 0;
        }

        /// <summary>
        /// Clears the cached time and timer index on this block and on the block it was copied from
        /// as a macro, so the first remaining-time request after a build reads the timer index
        /// again. The output is then given a 0 to 1 range before the base build.
        /// </summary>
        public override ushort[] Make()
        {
            _zeitWert = null;
            TimerIndex = null;
            if (MacroKopieVom != null)
            {
                (MacroKopieVom as ZeitrelaiBasis)._zeitWert = (decimal?)null;
                (MacroKopieVom as ZeitrelaiBasis).TimerIndex = (int?)null;
            }
            ((TreeItem)Nodes[0]).operand.SetWertebereich(new CWertebereich((GFloat)0, (GFloat)1, 1), false);
            return base.Make();
        }

        public virtual string ZeitName
        {
            get { return Form1.res.GetString("txt397"); }
        }
        public decimal? ZeitWert
        {
            get { return _zeitWert; }
            protected set { _zeitWert = value; }
        }

        /// <summary>
        /// Completion callback for both CPU reads in GetRestzeitText. A failed read changes
        /// nothing. A program read stores the timer index from the first word. A timer read
        /// combines two words into a 32-bit value and divides it by 10; for example, a combined 125
        /// gives 12.5.
        /// </summary>
        protected void _TimerGelesenCB(ushort[] array, CommERROR resultat, FeldTyp typ)
        {
            if ( resultat.errorState != CommERROR.ERRORs.OK ) 
                return;
            if (typ == FeldTyp.Programm)
            {
                TimerIndex = (int)array[0];
            }
            else
            {
                ZeitWert = (decimal)Helpers.ToUInt32(array[1], array[0]) / 10;
                if (ZeitWert < 0 && ZeitWert != null)
                    ZeitWert = 0;
            }
        }

        /// <summary>
        /// Formats seconds as days, hours and minutes when each is non-zero, followed by seconds.
        /// Under 30 seconds one decimal of tenths is added. For example, 12.34 gives "12.3s", 90
        /// gives "1m,30s", 3600.5 gives "1h,0s", and 0 gives "0s"; null gives an empty string.
        /// </summary>
        protected string ZeitWertToString(decimal? zeit)
        {
            if ( zeit == null )
                return "";
            TimeSpan t = TimeSpan.FromSeconds((double)(decimal)zeit);
            string erg = "";
            if (t.Days > 0)
                erg += t.Days.ToString() + "d,";
            if (t.Hours > 0)
                erg += t.Hours.ToString() + "h,";
            if (t.Minutes > 0)
                erg += t.Minutes.ToString() + "m,";
            if (t.TotalSeconds > 0)
            {
                erg += t.Seconds.ToString();
                if (t.TotalSeconds < 30)
                    erg += "." + (t.Milliseconds / 100).ToString();
                erg += "s";
            }
            else
                erg += "0s";
            return erg;
        }

        /// <summary>
        /// Offset from ProgrammIndex of the program word that holds this block's timer index; a
        /// derived class can override it.
        /// </summary>
        protected virtual int TimerPAIndex { get { return 18; } }

        /// <summary>
        /// Online, the first call starts an asynchronous read of the timer index and marks it
        /// pending with -1, so later calls don't queue further reads. Once the index is known, each
        /// call queues a read of the two timer words and returns text built from the value of an
        /// earlier completed read, if any. In simulation, the index and value are read directly. In
        /// any other mode, and while nothing is known yet, it returns an empty string.
        /// </summary>
        public virtual string GetRestzeitText()
        {
            Form1.ProgModus progModus = this.GetProgModus();
            switch (progModus)
            {
                case Form1.ProgModus.Online:
                    if ( TimerIndex == null )
                    {
                        if (Form1.form.komm.ReadCPUArray(FeldTyp.Programm, ProgrammIndex + TimerPAIndex, 1, 2000, CompletedInfo.Ausgabe.Still, _TimerGelesenCB, 0))
                            TimerIndex = -1; // Es warten jetzt schon andere Blöcke auf diesen
                    }
                    else if (TimerIndex >= 0)
                    {
                        // The timer area is read at TimerIndex * 2 because each timer value takes
                        // two words.
                        Form1.form.komm.ReadCPUArray(FeldTyp.Timerwerte, TimerIndex.Value * 2, 2, 2000, CompletedInfo.Ausgabe.Still, _TimerGelesenCB, 0);
                        if ( ZeitWert != null )
                            return ZeitName + ZeitWertToString(ZeitWert);
                    }
                    break;
                case Form1.ProgModus.Simulation:
                    if (TimerIndex == null)
                        TimerIndex = Abarbeitung.ReadInt16FromProg(ProgrammIndex + TimerPAIndex);
                    if (TimerIndex >= 0)
                    {
                        // The simulation value uses the same scaling by 10 as the online callback,
                        // so both modes show the same time.
                        ZeitWert = (decimal)Abarbeitung.ReadTimerValue(TimerIndex.Value) / 10;
                        return ZeitName + ZeitWertToString(ZeitWert);
                    }
                    break;
            }
            return "";
        }


        #endregion

        #region IOperator Members

        string IOperator.Name
        {
            get { return this.Name; }
        }

        TreeNodeCollection IOperator.Nodes
        {
            get { return this.Nodes; }
        }
        int IOperator.Index
        {
            get { return this.Index; }
        }

        #endregion
    }

    /// <summary>
    /// Inherits all nodes, menu, build and time display from ZeitrelaiBasis and only sets its own
    /// caption, ID 22 and image 32.
    /// </summary>
    [Serializable()]
    public class R : ZeitrelaiBasis, ISerializable, IOperator, IZeitFunktion
    {
        public const int Image = 32;
        public const int ID = 22;
        public new const int Version = 1;

        public R()
            : base(Form1.res.GetString("txt107"), Image)
        {
        }

        public R(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {
        }

        public override int GetID()
        {
            return ID;
        }

        public override int GetImage()
        {
            return Image;
        }
        #region IOperator Members

        string IOperator.Name
        {
            get { return this.Name; }
        }

        TreeNodeCollection IOperator.Nodes
        {
            get { return this.Nodes; }
        }
        int IOperator.Index
        {
            get { return this.Index; }
        }

        #endregion
        /// <summary>
        /// The IZeitFunktion tooltip setter forwards to the inherited ToolTipText.
        /// </summary>
        string IZeitFunktion.ToolTipText
        {
            set { this.ToolTipText = value; }
        }
    }

    /// <summary>
    /// Same as the other ZeitrelaiBasis subclasses except for its caption, ID 23 and image 31.
    /// </summary>
    [Serializable()]
    public class E : ZeitrelaiBasis, ISerializable, IOperator, IZeitFunktion
    {
        public const int Image = 31;
        public const int ID = 23;
        public new const int Version = 1;

        public E()
            : base(Form1.res.GetString("txt108"), Image)
        {
        }



        public E(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {
        }

        public override int GetID()
        {
            return ID;
        }

        public override int GetImage()
        {
            return Image;
        }
        #region IOperator Members

        string IOperator.Name
        {
            get { return this.Name; }
        }

        TreeNodeCollection IOperator.Nodes
        {
            get { return this.Nodes; }
        }
        int IOperator.Index
        {
            get { return this.Index; }
        }

        #endregion
        string IZeitFunktion.ToolTipText
        {
            set { this.ToolTipText = value; }
        }
    }


    /// <summary>
    /// Same as the other ZeitrelaiBasis subclasses except for its caption, ID 24 and image 33.
    /// </summary>
    [Serializable()]
    public class We : ZeitrelaiBasis, ISerializable, IOperator, IZeitFunktion
    {
        public const int Image = 33;
        public const int ID = 24;
        public new const int Version = 1;

        public We()
            : base(Form1.res.GetString("txt109"), Image)
        {
        }



        public We(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {
        }

        public override int GetID()
        {
            return ID;
        }

        public override int GetImage()
        {
            return Image;
        }
        #region IOperator Members

        string IOperator.Name
        {
            get { return this.Name; }
        }

        TreeNodeCollection IOperator.Nodes
        {
            get { return this.Nodes; }
        }
        int IOperator.Index
        {
            get { return this.Index; }
        }

        #endregion
        string IZeitFunktion.ToolTipText
        {
            set { this.ToolTipText = value; }
        }
    }

    /// <summary>
    /// Same as the other ZeitrelaiBasis subclasses except for its caption, ID 25 and image 34.
    /// </summary>
    [Serializable()]
    public class Wa : ZeitrelaiBasis, ISerializable, IOperator, IZeitFunktion
    {
        public const int Image = 34;
        public const int ID = 25;
        public new const int Version = 1;

        public Wa()
            : base(Form1.res.GetString("txt110"), Image)
        {
        }



        public Wa(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {
        }


        public override int GetID()
        {
            return ID;
        }

        public override int GetImage()
        {
            return Image;
        }
        #region IOperator Members

        string IOperator.Name
        {
            get { return this.Name; }
        }

        TreeNodeCollection IOperator.Nodes
        {
            get { return this.Nodes; }
        }
        int IOperator.Index
        {
            get { return this.Index; }
        }

        #endregion
        string IZeitFunktion.ToolTipText
        {
            set { this.ToolTipText = value; }
        }
    }


    /// <summary>
    /// Uses the node-less base constructor, so its layout is output, two time nodes and optional
    /// Halt and Reset, with no digital input node. It also gives the time label a text that depends
    /// on the output state.
    /// </summary>
    [Serializable()]
    public class Ip : ZeitrelaiBasis, ISerializable, IOperator, IZeitFunktion
    {
        public const int Image = 35;
        public const int ID = 26;
        public new const int Version = 1;

        /// <summary>
        /// The base overload that adds no nodes is chosen here, so the default layout isn't added
        /// before this one.
        /// </summary>
        public Ip()
            : base(Form1.res.GetString("txt111"), Image, 0)
        {
            Nodes.Add(new TreeItem(Form1.res.GetString("Output") + ":", TreeItem.TTreeItemDataFlow.Output, TreeItem.TTreeItemDataTypes.Digital, 1, true));
            Nodes.Add(new TimeTreeItem("Pause Time:", 36, true));
            Nodes.Add(new TimeTreeItem("Pulse Time:", 37, true));
            OptionalItems.Add(new TreeItem("Halt:", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Digital, 29, false));
            OptionalItems.Add(new TreeItem("Reset:", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Digital, 30, false));
        }



        public Ip(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {
        }

        public override int GetID()
        {
            return ID;
        }

        public override int GetImage()
        {
            return Image;
        }

        /// <summary>
        /// The label is the base time text with its colons removed, followed by "Pulse: " when the
        /// output operand's value is non-zero and "Pause: " when it is zero.
        /// </summary>
        public override string ZeitName
        {
            get {
                string n = Form1.res.GetString("txt397").Replace(":","") + ( (((TreeItem)Nodes[0]).operand.Wert != 0) ? "Pulse: " : "Pause: ");
                return n; }
        }

        #region IOperator Members

        string IOperator.Name
        {
            get { return this.Name; }
        }

        TreeNodeCollection IOperator.Nodes
        {
            get { return this.Nodes; }
        }
        int IOperator.Index
        {
            get { return this.Index; }
        }
        #endregion
        string IZeitFunktion.ToolTipText
        {
            set { this.ToolTipText = value; }
        }
    }

}
