/*
 * Defines the operator blocks of a program editor: two range comparators (Under, Window), the
 * gates AND, OR, XOR and NOT, the arithmetic blocks Plus, Minus, Multiplikation and Division, and
 * INC. Each constructor fills Nodes with TreeItems in a fixed order, output first at index 0 and
 * inputs after it, and Make reads those nodes back by index. Make checks units and constant
 * values, sets the output's value range and unit, and then returns the words that base.Make
 * produces. Some classes also have a constructor that rebuilds the block from a ushort[] program
 * at a given index. The serialization constructors rebuild the context menu entries that the
 * normal constructors create.
 */
using System;
using EvtaVel;
using System.Windows.Forms;
using System.Runtime.Serialization;

namespace ProgrammSpace {
    /// <summary>
    /// Comparator with a digital output at Nodes[0], an analog input at Nodes[1] and Min at
    /// Nodes[2]; Max, Delay, Start and an enable input start in OptionalItems rather than in Nodes.
    /// </summary>
    [Serializable()]
    public class Under : ProgrammSpace.Operator, ISerializable, IOperator {
        /// <summary>
        /// Image and ID are what GetImage and GetID return; every class in this file has its own
        /// ID, numbered 8 to 18 in declaration order.
        /// </summary>
        public const int Image = 5;
        public const int ID = 8;
        public const int Version = 2;

        /// <summary>
        /// Make reads the fixed nodes by position, so the order Output, Input, Min must be kept.
        /// </summary>
        public Under()
            : base(Form1.res.GetString("txt92"), Image)
        {
            Nodes.Add(new TreeItem(Form1.res.GetString("Output") + ":",
                TreeItem.TTreeItemDataFlow.Output, 
                TreeItem.TTreeItemDataTypes.Digital, 1, true));
            Nodes.Add(new TreeItem(Form1.res.GetString("Input") + ":",
                TreeItem.TTreeItemDataFlow.Input,
                TreeItem.TTreeItemDataTypes.Analog, 7, true));
            Nodes.Add(new TreeItem("Min:",
                TreeItem.TTreeItemDataFlow.Input,
                TreeItem.TTreeItemDataTypes.Analog, 6, true));

            // Max must stay the first optional item, because Make falls back to OptionalItems[0]
            // to find it.
            OptionalItems.Add(new TreeItem("Max:",
                TreeItem.TTreeItemDataFlow.Input,
                TreeItem.TTreeItemDataTypes.Analog, 46, false));
            OptionalItems.Add(new TimeTreeItem("Delay:", 43, false));
            OptionalItems.Add(new TimeTreeItem("Start:", 94, false));
            OptionalItems.Add(new LogicInputTreeItem(Form1.res.GetString("TInput") + ":",
                LogicInputTreeItem.LogicInputTyp.Enable, false, false));

            // The separator and the toggle entry are appended to the inherited popupMenu; the
            // entry is kept in ViewOptionalMenuItems so that its Checked state can be serialized.
            popupMenu.MenuItems.Add("-");
            ViewOptionalMenuItems = new MenuItem(Form1.res.GetString("txt186"), new EventHandler(popupViewOptionalMenuItems));
            popupMenu.MenuItems.Add(ViewOptionalMenuItems);
        
        }

        /// <summary>
        /// The menu entries are created in code rather than read from the stream, so they are built
        /// again here before the saved Checked state is applied.
        /// </summary>
        public Under(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {
            popupMenu.MenuItems.Add("-");
            ViewOptionalMenuItems = new MenuItem(Form1.res.GetString("txt186"), new EventHandler(popupViewOptionalMenuItems));
            popupMenu.MenuItems.Add(ViewOptionalMenuItems);
            // The key must match the one written in GetObjectData, or GetBoolean fails for this
            // block.
            ViewOptionalMenuItems.Checked = i.GetBoolean("OptSichtbar");
        }

        /// <summary>
        /// Because Under lists ISerializable in its own base list, the interface call made by the
        /// formatter maps to this hiding method, which writes the base data and then the toggle
        /// state.
        /// </summary>
        public new void GetObjectData (SerializationInfo si, StreamingContext c) 
        {
            base.GetObjectData(si, c);
            si.AddValue("OptSichtbar", ViewOptionalMenuItems.Checked);
        }

        /// <summary>
        /// Six inputs: Input and Min, plus the four optional items Max, Delay, Start and the enable
        /// input.
        /// </summary>
        public override int GetNrInputs()
        {
            return 6;
        }

        public override int GetNrOutputs()
        {
            return 1;
        }
        public override int GetID()
        {
            return (int)ID;
        }
        public override int GetImage()
        {
            return (int)Image;
        }

        /// <summary>
        /// Checks units and constant values for Input, Min and Max, fixes the digital output range,
        /// and then hands over to base.Make for the encoded words.
        /// </summary>
        public override ushort[] Make()
        {
            // initialize Wertebereiche and perform typechecking
            TreeItem ti1 = (TreeItem)base.Nodes[1], ti2 = (TreeItem)base.Nodes[2], ti3;
            // When Nodes holds more than the three fixed nodes, the code treats Nodes[3] as Max;
            // otherwise Max is read from OptionalItems, where the constructor placed it.
            if (base.Nodes.Count > 3)
            {
                ti3 = (TreeItem)base.Nodes[3];
            }
            else
            {
                ti3 = (TreeItem)OptionalItems[0];                
            }
            // Compatibilitätsüberprüfung
            if (!ti2.operand.Wert.Einheit.IsCompatible(ti1.operand.Wert.Einheit))
            {
                // The resource text receives both operand names; escaped "\n" pairs in the
                // resource become real line breaks.
                string str = string.Format(Form1.res.GetString("txt141")
                    .Replace("\\n", "\n"), ti2.operand.Name, ti1.operand.Name);
                AddError(str, true, this.iProgrammTeil, MacroKopieVom, ti2.MacroKopieVom);
            }
            // Max is only unit-checked when something is assigned to it, that is, when its art is
            // not Nichts; Min is always checked.
            if(ti3.operand.art != Operand.Art.Nichts && !ti3.operand.Wert.Einheit.IsCompatible(ti1.operand.Wert.Einheit))
            {
                string str = string.Format(Form1.res.GetString("txt141")
                    .Replace("\\n", "\n"), ti3.operand.Name, ti1.operand.Name);
                AddError(str, true, this.iProgrammTeil, MacroKopieVom, ti3.MacroKopieVom);
            }
            // Wertebereiche  
            CheckWertebereich(this, ti1, ti2);
            // Input is checked against both Min and Max; the output is then given a 0-to-1 range
            // because it is digital.
            CheckWertebereich(this, ti1, ti3);
            ((TreeItem)base.Nodes[0]).operand.SetWertebereich(new CWertebereich((GFloat)0, (GFloat)1, 1u), false);
            // Zusatzchecks            
            if (ti2.operand.art == Operand.Art.Konstante && ti2.operand.Wert == ti1.operand.wertebereich.min)
                MeldeFehler(ti2, ti1);
            // A Min constant equal to the lowest value of the input's range was reported above
            // through MeldeFehler; this check compares the two constants: Min 10 with Max 5 is an
            // error, while Min 5 with Max 5 passes because the test is a strict >.
            if(ti2.operand.art == Operand.Art.Konstante && ti3.operand.art == Operand.Art.Konstante &&
                ti2.operand.Wert > ti3.operand.Wert)
                AddError(Form1.res.GetString("txt93"), true, this.iProgrammTeil, MacroKopieVom, ti3.MacroKopieVom);
            // The returned words come from base.Make after the output range above has been set.
            return base.Make();
        }

        #region IOperator Member

        /// <summary>
        /// The explicit IOperator members only forward to the inherited Name, Nodes and Index; the
        /// other classes in this file repeat the same three members.
        /// </summary>
        string IOperator.Name
        {
            get
            {
                return base.Name;
            }
        }

        System.Windows.Forms.TreeNodeCollection IOperator.Nodes
        {
            get
            {
                return Nodes;
            }
        }

        int IOperator.Index
        {
            get
            {
                return base.Index;
            }
        }

        #endregion
    }
    /// <summary>
    /// Window comparator: like Under, but Max is a fixed node at Nodes[3], so only Delay, Start and
    /// the enable input are optional.
    /// </summary>
    [Serializable()]
    public class Window : ProgrammSpace.Operator, IOperator, ISerializable
    {
        public const int Image = 8;
        public const int ID = 9;
        public const int Version = 2;

        public Window()
            : base(Form1.res.GetString("txt94"), Image)
        {
            Nodes.Add(new TreeItem(Form1.res.GetString("Output") + ":",
                TreeItem.TTreeItemDataFlow.Output,
                TreeItem.TTreeItemDataTypes.Digital, 1, true));
            Nodes.Add(new TreeItem(Form1.res.GetString("Input") + ":",
                TreeItem.TTreeItemDataFlow.Input,
               TreeItem.TTreeItemDataTypes.Analog, 7, true));
            Nodes.Add(new TreeItem("Min:",
                TreeItem.TTreeItemDataFlow.Input,
                TreeItem.TTreeItemDataTypes.Analog, 6, true));
            // Because Max is always present in Nodes, Window.Make reads Nodes[3] directly and does
            // not fall back to OptionalItems.
            Nodes.Add(new TreeItem("Max:",
                TreeItem.TTreeItemDataFlow.Input,
                TreeItem.TTreeItemDataTypes.Analog, 2, true));

            OptionalItems.Add(new TimeTreeItem("Delay:", 43, false));
            OptionalItems.Add(new TimeTreeItem("Start:", 94, false));
            OptionalItems.Add(new LogicInputTreeItem(Form1.res.GetString("TInput") + ":",
                LogicInputTreeItem.LogicInputTyp.Enable, false, false));

            popupMenu.MenuItems.Add("-");
            ViewOptionalMenuItems = new MenuItem(Form1.res.GetString("txt186"), new EventHandler(popupViewOptionalMenuItems));
            popupMenu.MenuItems.Add(ViewOptionalMenuItems);
        }

        /// <summary>
        /// Rebuilds the separator and the toggle entry and restores their Checked state under the
        /// same "OptSichtbar" key that Under uses.
        /// </summary>
        public Window(SerializationInfo i, StreamingContext context)
            : base(i, context) 
        {            
            popupMenu.MenuItems.Add("-");
            ViewOptionalMenuItems = new MenuItem(Form1.res.GetString("txt186"), new EventHandler(popupViewOptionalMenuItems));
            popupMenu.MenuItems.Add(ViewOptionalMenuItems);
            ViewOptionalMenuItems.Checked = i.GetBoolean("OptSichtbar");
        }

        /// <summary>
        /// Hides the base method and is mapped to ISerializable the same way as in Under; the key
        /// must match the one read by the serialization constructor.
        /// </summary>
        public new void GetObjectData(SerializationInfo si, StreamingContext c)
        {
            base.GetObjectData(si, c);
            si.AddValue("OptSichtbar", ViewOptionalMenuItems.Checked);
        }

        /// <summary>
        /// Six inputs: Input, Min and Max, plus the optional Delay, Start and enable input.
        /// </summary>
        public override int GetNrInputs()
        {
            return 6;
        }

        public override int GetNrOutputs()
        {
            return 1;
        }
        public override int GetID()
        {
            return (int)ID;
        }
        public override int GetImage()
        {
            return (int)Image;
        }

        /// <summary>
        /// Both bounds are always unit-checked against Input, since Max cannot be left out here as
        /// it can in Under.
        /// </summary>
        public override ushort[] Make()
        {
            // ti1 is Input, ti2 is Min and ti3 is Max, all fixed positions from the constructor.
            TreeItem ti1 = (TreeItem)base.Nodes[1], ti2 = (TreeItem)base.Nodes[2], ti3 = (TreeItem)base.Nodes[3];
            // Compatibilitätsüberprüfung
            if (!ti3.operand.Wert.Einheit.IsCompatible(ti1.operand.Wert.Einheit))
            {
                string str = string.Format(Form1.res.GetString("txt141")
                    .Replace("\\n", "\n"), ti3.operand.Name, ti1.operand.Name);
                AddError(str, true, this.iProgrammTeil, MacroKopieVom, ti3.MacroKopieVom);
            }
            if (!ti2.operand.Wert.Einheit.IsCompatible(ti1.operand.Wert.Einheit))
            {
                string str = string.Format(Form1.res.GetString("txt141")
                    .Replace("\\n", "\n"), ti2.operand.Name, ti1.operand.Name);
                AddError(str, true, this.iProgrammTeil, MacroKopieVom, ti2.MacroKopieVom);
            }
            // Wertebereiche
            CheckWertebereich(this, ti1, ti2); CheckWertebereich(this, ti1, ti3);
            ((TreeItem)base.Nodes[0]).operand.SetWertebereich(new CWertebereich((GFloat)0, (GFloat)1, 1u), false);
            // Zusatzchecks 
            if (ti3.operand.art == Operand.Art.Konstante && ti3.operand.Wert == ti1.operand.wertebereich.max)
                MeldeFehler(ti3, ti1);
            // Each constant bound that equals the matching end of the input's range is reported:
            // Max against the range maximum, Min against the range minimum.
            if (ti2.operand.art == Operand.Art.Konstante && ti2.operand.Wert == ti1.operand.wertebereich.min)
                MeldeFehler(ti2, ti1);
            // Unlike Under, equal bounds also fail: with Min 5 and Max 5 the >= test is true and
            // the error is added at Max.
            if(ti2.operand.art == Operand.Art.Konstante && ti3.operand.art == Operand.Art.Konstante &&
                ti2.operand.Wert >= ti3.operand.Wert)
                AddError(Form1.res.GetString("txt95"), true, this.iProgrammTeil, MacroKopieVom, ti3.MacroKopieVom);
            // Returns the encoded words from base.Make once the output has been given its 0-to-1
            // range.
            return base.Make();
        }

        #region IOperator Member

        string IOperator.Name
        {
            get
            {
                return base.Name;
            }
        }

        System.Windows.Forms.TreeNodeCollection IOperator.Nodes
        {
            get
            {
                return Nodes;
            }
        }

        int IOperator.Index
        {
            get
            {
                return base.Index;
            }
        }

        #endregion
    }
    /// <summary>
    /// AND gate; its inputs, their nodes and the encoding all live in LogicBase, and this class
    /// only supplies the name, Image and ID.
    /// </summary>
    [Serializable()]
    public class AND : ProgrammSpace.LogicBase, ISerializable, IOperator
    {
        public const int Image = 9;
        public const int ID = 10;
        public const int Version = 1;

        public AND() : base(Form1.res.GetString("txt96"), Image) { }

        public AND(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Rebuilds the gate from the program words starting at index; LogicBase reads the words
        /// itself.
        /// </summary>
        public AND(ushort[] programm, int index) : base(Form1.res.GetString("txt96"), Image, programm, index) { }

        /// <summary>
        /// Returns the input count kept in LogicBase, which varies per gate rather than being
        /// fixed.
        /// </summary>
        public override int GetNrInputs()
        {
            return inputs;
        }

        public override int GetID()
        {
            return (int)ID;
        }
        public override int GetImage()
        {
            return (int)Image;
        }

        #region IOperator Member

        string IOperator.Name
        {
            get
            {
                return base.Name;
            }
        }

        System.Windows.Forms.TreeNodeCollection IOperator.Nodes
        {
            get
            {
                return Nodes;
            }
        }

        int IOperator.Index
        {
            get
            {
                return base.Index;
            }
        }
        #endregion
    }    
    /// <summary>
    /// OR gate; built the same way as AND and differing only in its name resource, Image and ID.
    /// </summary>
    [Serializable()]
    public class OR : ProgrammSpace.LogicBase, ISerializable, IOperator
    {
        public const int Image = 10;
        public const int ID = 11;
        public const int Version = 1;

        public OR():base(Form1.res.GetString("txt99"), Image){}

        public OR(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Passes the program array and start index on to LogicBase, exactly as AND does.
        /// </summary>
        public OR(ushort[] programm, int index) : base(Form1.res.GetString("txt99"), Image, programm, index) { }

        public override int GetNrInputs()
        {
            return inputs;
        }

        public override int GetID()
        {
            return (int)ID;
        }
        public override int GetImage()
        {
            return (int)Image;
        }

        #region IOperator Member

        string IOperator.Name
        {
            get
            {
                return base.Name;
            }
        }

        System.Windows.Forms.TreeNodeCollection IOperator.Nodes
        {
            get
            {
                return Nodes;
            }
        }

        int IOperator.Index
        {
            get
            {
                return base.Index;
            }
        }
        #endregion
    }
    /// <summary>
    /// XOR gate; structured like AND and OR. Its ID follows OR's, but its Image value is 13 rather
    /// than 11.
    /// </summary>
    [Serializable()]
    public class XOR : ProgrammSpace.LogicBase, ISerializable, IOperator
    {
        public const int Image = 13;
        public const int ID = 12;
        public const int Version = 1;

        public XOR() : base(Form1.res.GetString("txt100"), Image) { }

        public XOR(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public XOR(ushort[] programm, int index) : base(Form1.res.GetString("txt100"), Image, programm, index) { }

        /// <summary>
        /// The count comes from the LogicBase field, so it follows whatever inputs were added or
        /// removed.
        /// </summary>
        public override int GetNrInputs()
        {
            return inputs;
        }

        public override int GetID()
        {
            return (int)ID;
        }
        public override int GetImage()
        {
            return (int)Image;
        }

        #region IOperator Member

        string IOperator.Name
        {
            get
            {
                return base.Name;
            }
        }

        System.Windows.Forms.TreeNodeCollection IOperator.Nodes
        {
            get
            {
                return Nodes;
            }
        }

        int IOperator.Index
        {
            get
            {
                return base.Index;
            }
        }
        #endregion
    }
    /// <summary>
    /// Inverter with one digital input at Nodes[1] and one digital output at Nodes[0]; it adds no
    /// menu entries or optional items.
    /// </summary>
    [Serializable()]
    public class NOT : ProgrammSpace.Operator, ISerializable, IOperator {
        public const int Image = 44;
        public const int ID = 13;
        public const int Version = 1;

        public NOT()
            : base(Form1.res.GetString("txt117"), Image)
        {
            Nodes.Add(new TreeItem(Form1.res.GetString("Output") + ":",
                TreeItem.TTreeItemDataFlow.Output, 
                TreeItem.TTreeItemDataTypes.Digital, 1, true));
            Nodes.Add(new TreeItem(Form1.res.GetString("Input") + ":",
                TreeItem.TTreeItemDataFlow.Input,
                TreeItem.TTreeItemDataTypes.Digital, 7, true));
        }

        /// <summary>
        /// Nothing beyond the base state is restored, because NOT adds no menu entries of its own.
        /// </summary>
        public NOT(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public override int GetNrInputs()
        {
            return 1;
        }
        public override int GetNrOutputs()
        {
            return 1;
        }
        public override int GetID()
        {
            return (int)ID;
        }
        public override int GetImage()
        {
            return (int)Image;
        }

        /// <summary>
        /// Only the output range is set here, to 0 to 1; the input is not checked in this class.
        /// </summary>
        public override ushort[] Make()
        {
            TreeItem Ausgang = ((TreeItem)base.Nodes[0]);
            Ausgang.operand.SetWertebereich(new CWertebereich((GFloat)0, (GFloat)1, 1u), false);
            return base.Make();
        }

        #region IOperator Member

        string IOperator.Name
        {
            get
            {
                return base.Name;
            }
        }

        System.Windows.Forms.TreeNodeCollection IOperator.Nodes
        {
            get
            {
                return Nodes;
            }
        }

        int IOperator.Index
        {
            get
            {
                return base.Index;
            }
        }
        #endregion
    }
    /// <summary>
    /// Adder with one analog output and a variable number of untyped inputs, starting at two, with
    /// menu entries to add or remove inputs.
    /// </summary>
    [Serializable()]
    public class Plus : Operator, ISerializable, IOperator {
        public const int Image = 21;
        public const int ID = 14;
        public const int Version = 1;

        public Plus()
            : base(Form1.res.GetString("txt101"), Image)
        {
            Nodes.Add(new TreeItem(Form1.res.GetString("Output") + ":",
                TreeItem.TTreeItemDataFlow.Output,
                TreeItem.TTreeItemDataTypes.Analog, 1, true));
            
            // inputs must be set before Konstruieren runs, because that method reads it to enable
            // or disable the menu entries.
            this.inputs = 2;
            Nodes.Add(new TreeItem(Form1.res.GetString("Input") + ":",
                TreeItem.TTreeItemDataFlow.Input,
                TreeItem.TTreeItemDataTypes.Typenlos, 7, true));
            Nodes.Add(new TreeItem(Form1.res.GetString("Input") + ":",
                TreeItem.TTreeItemDataFlow.Input,
                TreeItem.TTreeItemDataTypes.Typenlos, 7, true));
            
            Konstruieren();
        }

        /// <summary>
        /// Rebuilds the adder from the program: the input count is taken from the word at index,
        /// and one input node is created for each.
        /// </summary>
        public Plus(ushort[] programm, int index)
            : base(Form1.res.GetString("txt101"), Image)
        {
            Nodes.Add(new TreeItem(Form1.res.GetString("Output") + ":",
                TreeItem.TTreeItemDataFlow.Output,
                TreeItem.TTreeItemDataTypes.Analog, 1, true));

            // Shifting the 16-bit word right by 11 keeps its top five bits, so the count is
            // between 0 and 31; for example, 0x1800 >> 11 gives 3 inputs.
            inputs = programm[index] >> 11;
            for (int i = 0; i < inputs; i++)
            {
                Nodes.Add(new TreeItem(Form1.res.GetString("Input") + ":",
                    TreeItem.TTreeItemDataFlow.Input,
                    TreeItem.TTreeItemDataTypes.Typenlos, 7, true));
            }
            Konstruieren();
        }

        public Plus(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {
            // The menu entries are not part of the serialized state, so they are added again after
            // the base has restored the nodes and inputs.
            Konstruieren();
        }

        /// <summary>
        /// Adds the add-input and delete-input entries as the last two menu items and records their
        /// position in InputDelIndex.
        /// </summary>
        private void Konstruieren() {
            popupMenu.MenuItems.Add(Form1.res.GetString("txt97"), new EventHandler(popupAddInput));
            popupMenu.MenuItems.Add(Form1.res.GetString("txt98"), new EventHandler(popupDeleteInput));

            // InputDelIndex points at the delete entry just appended, and InputDelIndex-1 at the
            // add entry before it.
            InputDelIndex = popupMenu.MenuItems.Count - 1;
            // Deleting is allowed only above two inputs and adding only below 31, which is the
            // most the five-bit count in the program word can hold.
            popupMenu.MenuItems[InputDelIndex].Enabled = (inputs > 2);
            popupMenu.MenuItems[InputDelIndex-1].Enabled = (inputs < 31);
        }

        public override int GetNrInputs()
        {
            return this.inputs;
        }

        public override int GetNrOutputs()
        {
            return 1;
        }
        public override int GetID()
        {
            return (int)ID;
        }
        public override int GetImage()
        {
            return (int)Image;
        }

        /// <summary>
        /// Adds up the value ranges of all inputs to get the output range and folds their units
        /// together with +=, then checks that the units are compatible with each other.
        /// </summary>
        public override ushort[] Make()
        {
            CEinheit E = ((TreeItem)base.Nodes[1]).operand.Wert.Einheit;           
            CWertebereich w = new CWertebereich(0u, 0u);            
            for (int i = 1; i < this.inputs + 1; i++)
            {
                // Inputs without an operand are skipped when the range and unit are accumulated;
                // the range starts from CWertebereich(0u, 0u), and the unit starts from the first
                // input's unit.
                if (((TreeItem)base.Nodes[i]).operand != null)
                {
                    w += ((TreeItem)base.Nodes[i]).operand.wertebereich;
                    E += ((TreeItem)base.Nodes[i]).operand.Wert.Einheit;
                }
            }

            ((TreeItem)base.Nodes[0]).operand.SetWertebereich(w, false);
            ((TreeItem)base.Nodes[0]).operand.SetEinheit(E);    

            // Einheiten-Compatibilitätstest
            TreeItem ti = (TreeItem)base.Nodes[1];                                    
            // Every later input is compared with the first one; the loop stops at the first
            // mismatch, so at most one unit error is added for each Make call.
            for (int i = 2; i < this.inputs + 1; i++)
            {
                TreeItem tb = (TreeItem)base.Nodes[i];
                if (!ti.operand.Wert.Einheit.IsCompatible(tb.operand.Wert.Einheit))
                {
                    AddError(Form1.res.GetString("txt145").Replace("\\n", "\n"), false, this.iProgrammTeil, MacroKopieVom, tb.MacroKopieVom);
                    break;
                }
            }
            return base.Make();
        }
        /// <summary>
        /// Supplies the node type for new inputs: untyped, like the inputs built in the
        /// constructors.
        /// </summary>
        protected override void AddInput()
        {
            this.AddInput(new TreeItem(Form1.res.GetString("Input") + ":",
                    TreeItem.TTreeItemDataFlow.Input,
                    TreeItem.TTreeItemDataTypes.Typenlos, 7, true));       
        }

        #region IOperator Member

        string IOperator.Name
        {
            get
            {
                return base.Name;
            }
        }

        System.Windows.Forms.TreeNodeCollection IOperator.Nodes
        {
            get
            {
                return Nodes;
            }
        }

        int IOperator.Index
        {
            get
            {
                return base.Index;
            }
        }
        #endregion
    }
    /// <summary>
    /// Subtractor with a fixed pair of untyped inputs, x at Nodes[1] and y at Nodes[2], and one
    /// analog output.
    /// </summary>
    [Serializable()]
    public class Minus : Operator, ISerializable, IOperator {
        public const int Image = 22;
        public const int ID = 15;
        public const int Version = 1;

        public Minus()
            : base(Form1.res.GetString("txt102"), Image)
        {
            Nodes.Add(new TreeItem(Form1.res.GetString("Output") + ":",
                TreeItem.TTreeItemDataFlow.Output,
                TreeItem.TTreeItemDataTypes.Analog, 1, true));

            // The count stays at two because Minus adds no menu entries for adding or removing
            // inputs, and it has no constructor that reads program words.
            this.inputs = 2;

            Nodes.Add(new TreeItem("x:",
                TreeItem.TTreeItemDataFlow.Input,
                TreeItem.TTreeItemDataTypes.Typenlos, 47, true));
            
            Nodes.Add(new TreeItem("y:",
                TreeItem.TTreeItemDataFlow.Input,
                TreeItem.TTreeItemDataTypes.Typenlos, 48, true));
            
            Konstruieren();
        }

        public Minus(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {
            Konstruieren();
        }

        private void Konstruieren()
        {

        }

        public override int GetNrInputs()
        {
            return this.inputs;
        }

        public override int GetNrOutputs()
        {
            return 1;
        }

        public override int GetID()
        {
            return (int)ID;
        }
        public override int GetImage()
        {
            return (int)Image;
        }

        /// <summary>
        /// The output range is x's range minus each later input's range, and the unit is built the
        /// same way with -=; after that, each input's unit is checked against x's unit.
        /// </summary>
        public override ushort[] Make()
        {
            CEinheit E = ((TreeItem)base.Nodes[1]).operand.Wert.Einheit;
            CWertebereich w = ((TreeItem)base.Nodes[1]).operand.wertebereich;
            // With inputs at 2, this loop runs once, for y at Nodes[2].
            for (int i = 2; i < this.inputs + 1; i++)
            {
                w -= ((TreeItem)base.Nodes[i]).operand.wertebereich;
                E -= ((TreeItem)base.Nodes[i]).operand.Wert.Einheit;
            }
            ((TreeItem)base.Nodes[0]).operand.SetWertebereich(w, false);
            ((TreeItem)base.Nodes[0]).operand.SetEinheit(E);
            // Einheiten-Compatibilitätstest
            TreeItem ti = (TreeItem)base.Nodes[1];
            // Stops at the first incompatible unit, so at most one error is added, attached to the
            // node that failed.
            for (int i = 2; i < this.inputs + 1; i++)
            {
                TreeItem tb = (TreeItem)base.Nodes[i];
                if (!ti.operand.Wert.Einheit.IsCompatible(tb.operand.Wert.Einheit))
                {
                    AddError(Form1.res.GetString("txt145").Replace("\\n", "\n"), false, this.iProgrammTeil, MacroKopieVom, tb.MacroKopieVom);
                    break;
                }
            }
            return base.Make();
        }


        #region IOperator Member

        string IOperator.Name
        {
            get
            {
                return base.Name;
            }
        }

        System.Windows.Forms.TreeNodeCollection IOperator.Nodes
        {
            get
            {
                return Nodes;
            }
        }

        int IOperator.Index
        {
            get
            {
                return base.Index;
            }
        }
        #endregion
    }
    /// <summary>
    /// Multiplier with one analog output and between two and 31 untyped inputs, managed through the
    /// same context menu logic as Plus.
    /// </summary>
    [Serializable()]
    public class Multiplikation : Operator, ISerializable, IOperator {
        public const int Image = 23;
        public const int ID = 16;
        public const int Version = 1;

        public Multiplikation()
            : base(Form1.res.GetString("txt103"), Image)
        {
            Nodes.Add(new TreeItem(Form1.res.GetString("Output") + ":",
                TreeItem.TTreeItemDataFlow.Output,
                TreeItem.TTreeItemDataTypes.Analog, 1, true));

            this.inputs = 2;
            
            Nodes.Add(new TreeItem(Form1.res.GetString("Input") + ":",
                TreeItem.TTreeItemDataFlow.Input,
                TreeItem.TTreeItemDataTypes.Typenlos, 7, true));
            Nodes.Add(new TreeItem(Form1.res.GetString("Input") + ":",
                TreeItem.TTreeItemDataFlow.Input,
                TreeItem.TTreeItemDataTypes.Typenlos, 7, true));
            // Kontextmenü        
            Konstruieren();
        }

        /// <summary>
        /// The input count is read from the top five bits of the word at index, as in Plus; for
        /// example, 0x1000 &gt;&gt; 11 gives 2 inputs.
        /// </summary>
        public Multiplikation(ushort[] programm, int index)
            : base(Form1.res.GetString("txt103"), Image)
        {
            Nodes.Add(new TreeItem(Form1.res.GetString("Output") + ":",
                TreeItem.TTreeItemDataFlow.Output,
                TreeItem.TTreeItemDataTypes.Analog, 1, true));

            inputs = programm[index] >> 11;
            for (int i = 0; i < inputs; i++)
            {
                Nodes.Add(new TreeItem(Form1.res.GetString("Input") + ":",
                    TreeItem.TTreeItemDataFlow.Input,
                    TreeItem.TTreeItemDataTypes.Typenlos, 7, true));
            }
            Konstruieren();
        }

        public Multiplikation(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {
            Konstruieren();
        }

        /// <summary>
        /// Appends the add-input and delete-input entries and enables them according to the bounds
        /// of 2 and 31 inputs; inputs must already be set when this runs.
        /// </summary>
        public void Konstruieren()
        {

            popupMenu.MenuItems.Add(Form1.res.GetString("txt97"), new EventHandler(popupAddInput));
            popupMenu.MenuItems.Add(Form1.res.GetString("txt98"), new EventHandler(popupDeleteInput));

            InputDelIndex = popupMenu.MenuItems.Count - 1;
            popupMenu.MenuItems[InputDelIndex].Enabled = (inputs > 2);
            popupMenu.MenuItems[InputDelIndex-1].Enabled = (inputs < 31);
        }

        public override int GetNrInputs()
        {
            return this.inputs;
        }

        public override int GetNrOutputs()
        {
            return 1;
        }
        public override int GetID()
        {
            return (int)ID;
        }
        public override int GetImage()
        {
            return (int)Image;
        }

        /// <summary>
        /// Multiplies the input ranges and units together, starting from the first input; unlike
        /// Plus and Minus, no unit compatibility check runs here.
        /// </summary>
        public override ushort[] Make()
        {
            CEinheit E = ((TreeItem)base.Nodes[1]).operand.Wert.Einheit;
            CWertebereich w = ((TreeItem)base.Nodes[1]).operand.wertebereich;
            // The range and unit start from Nodes[1], so the loop begins at the second input,
            // Nodes[2].
            for (int i = 2; i < this.inputs + 1; i++)
            {
                w *= ((TreeItem)base.Nodes[i]).operand.wertebereich;
                E *= ((TreeItem)base.Nodes[i]).operand.Wert.Einheit;
            }
            ((TreeItem)base.Nodes[0]).operand.SetWertebereich(w, false);
            ((TreeItem)base.Nodes[0]).operand.SetEinheit(E);
            return base.Make();
        }
        
        /// <summary>
        /// New inputs are untyped, matching the nodes built in the constructors.
        /// </summary>
        protected override void AddInput()
        {
            this.AddInput(new TreeItem(Form1.res.GetString("Input") + ":",
                    TreeItem.TTreeItemDataFlow.Input,
                    TreeItem.TTreeItemDataTypes.Typenlos, 7, true));
        }

        #region IOperator Member

        string IOperator.Name
        {
            get
            {
                return base.Name;
            }
        }

        System.Windows.Forms.TreeNodeCollection IOperator.Nodes
        {
            get
            {
                return Nodes;
            }
        }

        int IOperator.Index
        {
            get
            {
                return base.Index;
            }
        }
        #endregion
    }
    /// <summary>
    /// Divider with exactly two analog inputs, dividend at Nodes[1] and divisor at Nodes[2]; it has
    /// no menu entries for changing the input count.
    /// </summary>
    [Serializable()]
    public class Division : Operator, ISerializable, IOperator {
        public const int Image = 24;
        public const int ID = 17;
        public const int Version = 1;

        public Division()
            : base(Form1.res.GetString("txt104"), Image)
        {
            Nodes.Add(new TreeItem(Form1.res.GetString("Output") + ":",
                TreeItem.TTreeItemDataFlow.Output,
                TreeItem.TTreeItemDataTypes.Analog, 1, true));

            Nodes.Add(new TreeItem(Form1.res.GetString("Input") + ":",
                TreeItem.TTreeItemDataFlow.Input,
                TreeItem.TTreeItemDataTypes.Analog, 47 , true));

            Nodes.Add(new TreeItem(Form1.res.GetString("Input") + ":",
                TreeItem.TTreeItemDataFlow.Input,
                TreeItem.TTreeItemDataTypes.Analog, 48, true));
        }

        /// <summary>
        /// Only the base state is restored, because Division adds no menu entries of its own.
        /// </summary>
        public Division(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {

        }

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
            return (int)ID;
        }
        public override int GetImage()
        {
            return (int)Image;
        }

        /// <summary>
        /// The output range is the dividend's range divided by the divisor's range, and the unit is
        /// divided the same way, before the divisor is checked.
        /// </summary>
        public override ushort[] Make()
        {
            ((TreeItem)base.Nodes[0]).operand.SetWertebereich(((TreeItem)base.Nodes[1]).operand.wertebereich
                / ((TreeItem)base.Nodes[2]).operand.wertebereich, false);
            ((TreeItem)base.Nodes[0]).operand.SetEinheit(((TreeItem)base.Nodes[1]).operand.Wert.Einheit 
                / ((TreeItem)base.Nodes[2]).operand.Wert.Einheit);

            // Only a divisor that is a constant with the value 0 is reported; a divisor that comes
            // from another operand is not checked here.
            if (((TreeItem)base.Nodes[2]).operand.art == Operand.Art.Konstante &&
                ((TreeItem)base.Nodes[2]).operand.Wert == (GFloat)0)
            {
                // Unlike the other error calls in this file, the node passed is taken from
                // MacroKopieVom.Nodes[2] rather than from the TreeItem's own MacroKopieVom.
                AddError(Form1.res.GetString("txt169"), false, this.iProgrammTeil, MacroKopieVom, MacroKopieVom.Nodes[2]);
            }

            return base.Make();
        }
        #region IOperator Member

        string IOperator.Name
        {
            get
            {
                return base.Name;
            }
        }

        System.Windows.Forms.TreeNodeCollection IOperator.Nodes
        {
            get
            {
                return Nodes;
            }
        }

        int IOperator.Index
        {
            get
            {
                return base.Index;
            }
        }
        #endregion
    }
    /// <summary>
    /// Increment block: a single analog InOut node at Nodes[0], which is both read and written, and
    /// an enable input at Nodes[1].
    /// </summary>
    [Serializable()]
    public class INC : Operator, ISerializable, IOperator {
        public const int Image = 25;
        public const int ID = 18;
        public const int Version = 1;

        public INC()
            : base(Form1.res.GetString("txt105"), Image)
        {
            this.Nodes.Add(new TreeItem(Form1.res.GetString("InOut") + ":",
                TreeItem.TTreeItemDataFlow.InOut,
                TreeItem.TTreeItemDataTypes.Analog, 27, true));
            this.Nodes.Add(new LogicInputTreeItem(Form1.res.GetString("TInput") + ":",
                LogicInputTreeItem.LogicInputTyp.Enable,true, false));
        }

        /// <summary>
        /// Rebuilds the block from the program; the last argument for the enable input is bit 0x10
        /// of the word at index + 5, so a word of 0x0012 gives true and 0x0002 gives false.
        /// </summary>
        public INC(ushort[] programm, int index)
            : base(Form1.res.GetString("txt105"), Image)
        {
            this.Nodes.Add(new TreeItem(Form1.res.GetString("InOut") + ":",
                TreeItem.TTreeItemDataFlow.InOut,
                TreeItem.TTreeItemDataTypes.Analog, 27, true));
            
            this.Nodes.Add(new LogicInputTreeItem(Form1.res.GetString("TInput") + ":",
                LogicInputTreeItem.LogicInputTyp.Enable,true,(programm[index + 5] & 0x10) != 0));
        }

        public INC(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// After the base has restored the nodes, Nodes[0] is set back to InOut, so a deserialized
        /// INC keeps its node as InOut whatever the base step leaves there.
        /// </summary>
        public override void Deserialisierung()
        {
            base.Deserialisierung();
            ((TreeItem)base.Nodes[0]).DataFlow = TreeItem.TTreeItemDataFlow.InOut;
        }

        /// <summary>
        /// Two inputs, the InOut node and the enable input, and no outputs, because the result is
        /// written back through the InOut node.
        /// </summary>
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
            return (int)ID;
        }
        public override int GetImage()
        {
            return (int)Image;
        }

        /// <summary>
        /// Gives the InOut node a fixed value range instead of deriving one from its inputs, and
        /// then returns the words produced by base.Make.
        /// </summary>
        public override ushort[] Make()
        {
            ((TreeItem)base.Nodes[0]).operand.SetWertebereich(new CWertebereich(0x80008000u, 0x7FFF0000u), false);
            return base.Make();
        }
        #region IOperator Member

        string IOperator.Name
        {
            get
            {
                return base.Name;
            }
        }

        System.Windows.Forms.TreeNodeCollection IOperator.Nodes
        {
            get
            {
                return Nodes;
            }
        }

        int IOperator.Index
        {
            get
            {
                return base.Index;
            }
        }
        #endregion
    }
}
