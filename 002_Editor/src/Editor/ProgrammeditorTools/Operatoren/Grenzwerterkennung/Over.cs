/*
 * Defines an editor operator with a digital output, an analog input and an analog Max input, plus
 * optional Min, Delay, Start and enable inputs kept in OptionalItems. Make checks the connected
 * operands and then hands off to the base class to produce the program words. It checks that Max
 * and a connected Min have units compatible with the input and that their value ranges fit. It
 * also flags a constant Max equal to the input's highest value, and reports constant bounds where
 * Max is below Min. A check mark on a context-menu item is saved and restored through
 * serialization.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using EvtaVel;
using System.Windows.Forms;

namespace ProgrammSpace
{
    [Serializable]
    public class Over : Operator, ISerializable, IOperator
    {
        /// <summary>
        /// OperatorList maps ID 7 to this class, both for its image and for creating new instances.
        /// </summary>
        public const int Image = 0;
        public const int ID = 7;
        public const int Version = 2;

        #region Konstruktoren
        /// <summary>
        /// Make reads nodes by position, so this order must not change: Nodes[0] output, Nodes[1]
        /// input, Nodes[2] Max.
        /// </summary>
        public Over()
            : base(Form1.res.GetString("txt90"), Image)
        {
            Nodes.Add(new TreeItem(Form1.res.GetString("Output") + ":", TreeItem.TTreeItemDataFlow.Output,
                                                        TreeItem.TTreeItemDataTypes.Digital, 1, true));
            Nodes.Add(new TreeItem(Form1.res.GetString("Input") + ":", TreeItem.TTreeItemDataFlow.Input,
                                                        TreeItem.TTreeItemDataTypes.Analog, 7, true));
            Nodes.Add(new TreeItem("Max:", TreeItem.TTreeItemDataFlow.Input,
                                                        TreeItem.TTreeItemDataTypes.Analog, 2, true));
            // Min must stay first in OptionalItems, because Make reads OptionalItems[0] when Nodes
            // holds no more than three items.
            OptionalItems.Add(new TreeItem("Min:", TreeItem.TTreeItemDataFlow.Input,
                                                        TreeItem.TTreeItemDataTypes.Analog, 3, false));
            OptionalItems.Add(new TimeTreeItem("Delay:", 43, false));
            OptionalItems.Add(new TimeTreeItem("Start:", 94, false));
            OptionalItems.Add(new LogicInputTreeItem(Form1.res.GetString("TInput") + ":",
                                                    LogicInputTreeItem.LogicInputTyp.Enable, false, false));

            // Adds a separator and a checkable toggle item whose click goes to the base handler
            // popupViewOptionalMenuItems.
            popupMenu.MenuItems.Add("-");
            ViewOptionalMenuItems = new MenuItem(Form1.res.GetString("txt186"),
                new EventHandler(popupViewOptionalMenuItems));
            popupMenu.MenuItems.Add(ViewOptionalMenuItems);
        }

        /// <summary>
        /// Builds the same menu entries as the default constructor, then restores the check mark
        /// from "OptSichtbar", which GetObjectData writes.
        /// </summary>
        public Over(SerializationInfo i, StreamingContext context)
            :base(i, context)
        {
            popupMenu.MenuItems.Add("-");
            ViewOptionalMenuItems = new MenuItem(Form1.res.GetString("txt186"),
                new EventHandler(popupViewOptionalMenuItems));
            popupMenu.MenuItems.Add(ViewOptionalMenuItems);
            ViewOptionalMenuItems.Checked = i.GetBoolean("OptSichtbar");
        }

        /// <summary>
        /// Because the class lists ISerializable again, the interface maps to this hiding method,
        /// so serialization stores "OptSichtbar" in addition to the base data.
        /// </summary>
        public new void GetObjectData(SerializationInfo si, StreamingContext c)
        {
            base.GetObjectData(si, c);
            si.AddValue("OptSichtbar", ViewOptionalMenuItems.Checked);
        }
        #endregion

        /// <summary>
        /// Anzahl der eindeutig definierten Eingangsvariablen
        /// </summary>
        /// <returns></returns>
        public override int GetNrInputs()
        {
            // Six inputs: Input, Max, Min, Delay, Start and the enable input; the single output is
            // counted separately.
            return 6;
        }

        /// <summary>
        /// Anzahl der eindeutig definierten Ausgangsvariablen
        /// </summary>
        /// <returns></returns>
        public override int GetNrOutputs()
        {
            return 1;
        }

        /// <summary>
        /// Rückgabe des OperatorIDs
        /// </summary>
        /// <returns></returns>
        public override int GetID()
        {
            return Over.ID;
        }

        public override int GetImage()
        {
            return 0;
        }

        public override UInt16[] Make()
        {
            TreeItem opWert = Nodes[1] as TreeItem;
            TreeItem opMax = Nodes[2] as TreeItem;
            TreeItem opMin;

            // Reads Min from Nodes[3] when Nodes holds more than three items, otherwise from
            // OptionalItems[0].
            if (Nodes.Count > 3)
                opMin = Nodes[3] as TreeItem;
            else
                opMin = OptionalItems[0] as TreeItem;

            if (!opMax.operand.Wert.Einheit.IsCompatible(opWert.operand.Wert.Einheit))
            {
                // The resource text holds literal "\n" sequences, which are turned into real line
                // breaks before the Max and input names are filled in.
                string s = String.Format(Form1.res.GetString("txt141").Replace("\\n", "\n"), opMax.operand.Name, opWert.operand.Name);
                AddError(s, true, iProgrammTeil, MacroKopieVom, opMax.MacroKopieVom);
            }
            CheckWertebereich(this, opWert, opMax);

            // Example: if the input's range ends at 100 and Max is the constant 100, the pair goes
            // to MeldeFehler; a constant 99 does not.
            if ((opMax.operand.art == Operand.Art.Konstante) && (opMax.operand.Wert == opWert.operand.wertebereich.max))
                MeldeFehler(opMax, opWert);

            (Nodes[0] as TreeItem).operand.SetWertebereich(new CWertebereich(0, 1, 1), false);

            // Min's unit is checked only when an operand is attached (art not Nichts), but the
            // range check on the next statement runs in either case.
            if (opMin.operand.art != Operand.Art.Nichts)
                if (!opMin.operand.Wert.Einheit.IsCompatible(opWert.operand.Wert.Einheit))
                {
                    string s = String.Format(Form1.res.GetString("txt141").Replace("\\n", "\n"), opMin.operand.Name, opWert.operand.Name);
                    AddError(s, true, iProgrammTeil, MacroKopieVom, opMin.MacroKopieVom);
                }
            CheckWertebereich(this, opWert, opMin);

            // Compares only when both bounds are constants: Max 10 with Min 20 reports txt91,
            // while Max 20 with Min 20 passes.
            if ((opMax.operand.art == Operand.Art.Konstante) && (opMin.operand.art == Operand.Art.Konstante))
                if (opMax.operand.Wert < opMin.operand.Wert)
                    AddError(Form1.res.GetString("txt91"), true, iProgrammTeil,
                        MacroKopieVom, opMin.MacroKopieVom);

            return base.Make();
        }

        #region IOperator Members
        /// <summary>
        /// The explicit IOperator members forward to the base properties, so the operator can be
        /// used through IOperator.
        /// </summary>
        string IOperator.Name
        {
            get { return base.Name; }
        }
        System.Windows.Forms.TreeNodeCollection IOperator.Nodes
        {
            get { return base.Nodes; }
        }
        int IOperator.Index
        {
            get { return base.Index; }
        }
        #endregion
    }
}
