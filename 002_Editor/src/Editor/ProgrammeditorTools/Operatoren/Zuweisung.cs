/*
 * Defines an assignment operator that copies one typeless input to one or more typeless outputs.
 * Nodes holds the outputs first and the single input last, so the input always sits at
 * Nodes[outputs]. Context-menu entries add or remove outputs, keeping between 1 and 31 in normal
 * use, and the count is serialized as "outputsCount". Make warns about analog and digital
 * mismatches, then copies the input's range and unit to every output. Firmware version 2.0 is
 * required when there is more than one output.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Drawing.Design;
using EvtaVel;

namespace ProgrammSpace
{
    [Serializable]
    public class Zuweisung : Operator, ISerializable, IOperator
    {
        public const int Image = 14; 
        public const int ID = 0;
        public const int Version = 1;

        /// <summary>
        /// The number of output nodes, which is also the index of the input node in Nodes.
        /// </summary>
        private int outputs = 1;
        /// <summary>
        /// Starts with one output at Nodes[0] and the input at Nodes[1].
        /// </summary>
        public Zuweisung() : base(Form1.res.GetString("txt83"), Image)
        {
            Nodes.Add(new TreeItem(Form1.res.GetString("Output") + ":", TreeItem.TTreeItemDataFlow.Output,
                                                        TreeItem.TTreeItemDataTypes.Typenlos, 1, true));
            Nodes.Add(new TreeItem(Form1.res.GetString("Input") + ":", TreeItem.TTreeItemDataFlow.Input,
                                                        TreeItem.TTreeItemDataTypes.Typenlos, 7, true));
            Konstruieren();
        }

        public Zuweisung(SerializationInfo info, StreamingContext context)
            :base(info, context)
        {
            // Streams that lack "outputsCount" make GetInt32 throw; the exception is swallowed, so
            // such objects keep the default of one output.
            try
            {
                outputs = info.GetInt32("outputsCount");
            }
            catch { }
            Konstruieren();
        }

        /// <summary>
        /// Wird am Ende jedes Konstruktors ausgefuehrt
        /// </summary>
        private void Konstruieren()
        {
            // Must run after outputs has been set, because it enables the entries from that value.
            popupMenu.MenuItems.Add(Form1.res.GetString("txt402"), 
                                        new EventHandler(popupAddOutput));
            popupMenu.MenuItems.Add(Form1.res.GetString("txt403"),
                                        new EventHandler(popupDeleteOutput));
            // InputDelIndex here holds the position of the delete-output entry; the add-output
            // entry is the one just before it.
            InputDelIndex = popupMenu.MenuItems.Count - 1;
            popupMenu.MenuItems[InputDelIndex].Enabled = (outputs > 1);
            popupMenu.MenuItems[InputDelIndex - 1].Enabled = (outputs < 31);
        }

        /// <summary>
        /// Because the class lists ISerializable again, the interface maps to this hiding method,
        /// so "outputsCount" is written along with the base data.
        /// </summary>
        public new void GetObjectData(SerializationInfo si, StreamingContext c)
        {
            base.GetObjectData(si, c);
            si.AddValue("outputsCount", outputs);
        }

        protected void popupAddOutput(object sender, EventArgs e)
        {
            AddOutput(new TreeItem(Form1.res.GetString("Output") + ":", TreeItem.TTreeItemDataFlow.Output,
                                                        TreeItem.TTreeItemDataTypes.Typenlos, 1, true));
        }

        /// <summary>
        /// Inserting at position outputs places the new output directly before the input, which
        /// keeps the input at Nodes[outputs] after the increment.
        /// </summary>
        protected void AddOutput(TreeItem item)
        {
            if (outputs <= 31)
            {
                // OnBeforeChange and OnChanged enclose the insertion so that listeners see the
                // change from both sides.
                OnBeforeChange(this, new ItemChangedInfo(ItemChangedInfo.Art.Add));
                Nodes.Insert(outputs, item);
                // The item's label control must be added to the tree view for it to be displayed.
                TreeView.Controls.Add(item.label);
                outputs++;
                OnChanged(this, new ItemChangedInfo(ItemChangedInfo.Art.Add));
            }
            item.AnzeigeAktualisieren(true);
            // The menu is refreshed after every attempt, so the add entry turns off at 31 outputs
            // and delete turns off at one.
            popupMenu.MenuItems[InputDelIndex].Enabled = (outputs > 1);
            popupMenu.MenuItems[InputDelIndex - 1].Enabled = (outputs < 31);
        }

        /// <summary>
        /// Removes the output under the cursor. If the cursor is on the operator itself or on a
        /// node that is not an output, the user is asked to confirm, and the last output is
        /// removed.
        /// </summary>
        protected void popupDeleteOutput(object sender, EventArgs e)
        {
            TreeItem item;
            // If reading the item under the cursor throws, the command quietly does nothing.
            try{item = iProgrammTeil.ItemUnterKursor;}catch{return;}
            if (item == null) return;

            bool isOp = item is IOperator;

            if (isOp || item.DataFlow != TreeItem.TTreeItemDataFlow.Output)
            {
                DialogResult dr = MessageBox.Show(Form1.form, Form1.res.GetString("txt409"),
                    Form1.res.GetString("txt74"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dr == DialogResult.Yes)
                {
                    try 
                    { 
                        if (!isOp)
                            item = item.Parent as TreeItem;
                        // Nodes.Count - 2 is the last output, because the input is the final node:
                        // with 3 outputs, Nodes.Count is 4 and index 2 is chosen.
                        item = (TreeItem)item.Nodes[Nodes.Count - 2]; 
                    }
                    catch { return; }
                }
                else
                    return;
            }

            // The last remaining output is never deleted; DeleteParameter runs before Remove, and
            // the change events enclose both.
            if (outputs > 1)
            {
                OnBeforeChange(item, new ItemChangedInfo(ItemChangedInfo.Art.Delete));
                item.DeleteParameter();
                item.Remove();
                outputs--;
                OnChanged(item, new ItemChangedInfo(ItemChangedInfo.Art.Delete));
            }
            popupMenu.MenuItems[InputDelIndex].Enabled = (outputs > 1);
            popupMenu.MenuItems[InputDelIndex - 1].Enabled = (outputs < 31);
        }

        /// <summary>
        /// Anzahl der eindeutig definierten Eingangsvariablen
        /// </summary>
        /// <returns></returns>
        public override int GetNrInputs()
        {
            return 1;
        }

        /// <summary>
        /// Anzahl der eindeutig definierten Ausgangsvariablen
        /// </summary>
        /// <returns></returns>
        public override int GetNrOutputs()
        {
            return outputs;
        }

        /// <summary>
        /// Rückgabe des OperatorIDs
        /// </summary>
        /// <returns></returns>
        public override int GetID()
        {
            return 0;
        }

        public override int GetImage()
        {
            return Image;
        }

        /// <summary>
        /// outputArt is read from Nodes[outputs], which is the input node, and each output Nodes[i]
        /// is compared with it.
        /// </summary>
        public override UInt16[] Make()
        {
            Operand.Art outputArt = (Nodes[outputs] as TreeItem).operand.art;
            for (int i = 0; i < outputs; i++)
            {
                // Pairs where either operand is marked isDigitalAnalogUniversal are skipped
                // entirely.
                if (!(Nodes[i] as TreeItem).operand.isDigitalAnalogUniversal &&
                    !(Nodes[outputs] as TreeItem).operand.isDigitalAnalogUniversal)
                {
                    Operand.Art inputArt = (Nodes[i] as TreeItem).operand.art;
                    // Because && binds tighter than ||, the check reads DigitalAusgang OR (a
                    // Merker that is both digital and initialised), and the Merker cast runs only
                    // once the art is Merker. The result is a txt138 warning.
                    if (outputArt == Operand.Art.AnalogEingang)
                        if (inputArt == Operand.Art.DigitalAusgang ||
                            inputArt == Operand.Art.Merker &&
                            ((Nodes[i] as TreeItem).operand as Merker).Digital &&
                            ((Nodes[i] as TreeItem).operand as Merker).Initialisiert)
                            AddError(Form1.res.GetString("txt138"), false, iProgrammTeil, MacroKopieVom, MacroKopieVom.Nodes[outputs]);
                    // Same pattern for the other direction: an AnalogAusgang or a non-digital
                    // Merker paired with DigitalEingang raises txt68.
                    if (outputArt == Operand.Art.DigitalEingang)
                        if (inputArt == Operand.Art.AnalogAusgang ||
                            inputArt == Operand.Art.Merker && !((Nodes[i] as TreeItem).operand as Merker).Digital)
                            AddError(Form1.res.GetString("txt68"), false, iProgrammTeil, MacroKopieVom, MacroKopieVom.Nodes[outputs]);
                }
            }
            // Every output takes the input's value range and unit, so the operators that follow
            // see the same range and unit as the source.
            for (int i = 0; i < outputs; i++)
            {
                (Nodes[i] as TreeItem).operand.SetWertebereich((Nodes[outputs] as TreeItem).operand.wertebereich, false);
                (Nodes[i] as TreeItem).operand.SetEinheit((Nodes[outputs] as TreeItem).operand.Wert.Einheit);
            }
            return base.Make();
        }

        /// <summary>
        /// Starts from the base requirement and raises it only when needed. For example, base 1.5
        /// with 3 outputs becomes 2.0, while base 3.1 stays unchanged, and so does any version with
        /// a single output.
        /// </summary>
        public override void GetMinimalFirmwareVersion(out uint hauptVersion, out uint subVersion)
        {
            base.GetMinimalFirmwareVersion(out hauptVersion, out subVersion);
            if (outputs > 1 && hauptVersion < 2)
            {
                hauptVersion = 2;
                subVersion = 0;
            }
        }

        #region IOperator Members
        /// <summary>
        /// These explicit members forward to the base properties for IOperator callers.
        /// </summary>
        string IOperator.Name
        {
            get { return base.Name; }
        }
        TreeNodeCollection IOperator.Nodes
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
