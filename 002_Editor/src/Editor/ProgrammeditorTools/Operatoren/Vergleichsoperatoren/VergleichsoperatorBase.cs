/*
 * Shared base for two-input comparison operators. It builds one digital output and two analog
 * inputs. Its Make checks that the two inputs have compatible units and value ranges, then fixes
 * the output to an empty unit and range CWertebereich(0, 1, 1) before base code generation.
 * Subclasses supply the ID and image, and some run extra constant checks before calling this Make.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using EvtaVel;

namespace ProgrammSpace
{
    [Serializable]
    public class VergleichsoperatorBase : Operator, ISerializable
    {
        /// <summary>
        /// Node order matters: Make and the subclasses read Nodes[1] and Nodes[2] as the two
        /// compared inputs.
        /// </summary>
        public VergleichsoperatorBase(string name, int image)
            :base(name, image)
        {
            Nodes.Add(new TreeItem(Form1.res.GetString("Output") + ":", TreeItem.TTreeItemDataFlow.Output,
            TreeItem.TTreeItemDataTypes.Digital, 1, true));
            Nodes.Add(new TreeItem(Form1.res.GetString("Input") + ":", TreeItem.TTreeItemDataFlow.Input,
            TreeItem.TTreeItemDataTypes.Analog, 47, true));
            Nodes.Add(new TreeItem(Form1.res.GetString("Input") + ":", TreeItem.TTreeItemDataFlow.Input,
            TreeItem.TTreeItemDataTypes.Analog, 48, true));
        }

        public VergleichsoperatorBase(SerializationInfo info, StreamingContext context)
            :base(info, context)
        { }

        /// <summary>
        /// Anzahl der eindeutig definierten Eingangsvariablen
        /// </summary>
        public override int GetNrInputs()
        {
            return 2;
        }

        /// <summary>
        /// Anzahl der eindeutig definierten Ausgangsvariablen
        /// </summary>
        public override int GetNrOutputs()
        {
            return 1;
        }

        /// <summary>
        /// Rückgabe des OperatorIDs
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
        /// Runs after any checks a subclass performs in its own Make, because subclasses call it
        /// last.
        /// </summary>
        public override UInt16[] Make()
        {
            TreeItem op1 = Nodes[1] as TreeItem;
            TreeItem op2 = Nodes[2] as TreeItem;

            // When the units do not match, the error is attached to node 2 of MacroKopieVom, not
            // to a particular input.
            if (!op1.operand.Wert.Einheit.IsCompatible(op2.operand.Wert.Einheit))
                AddError(Form1.res.GetString("txt142").Replace("\\n", "\n"), true, iProgrammTeil, MacroKopieVom, MacroKopieVom.Nodes[2]);

            // Checks the ranges of the two inputs against each other, using the same helper the
            // other operators use.
            CheckWertebereich(this, op1, op2);

            (Nodes[0] as TreeItem).operand.SetEinheit(new CEinheit(""));
            (Nodes[0] as TreeItem).operand.SetWertebereich(new CWertebereich(0, 1, 1), false);

            // The output unit and range must already be set before this call, because the base
            // code generation comes last.
            return base.Make();
        }
    }
}
