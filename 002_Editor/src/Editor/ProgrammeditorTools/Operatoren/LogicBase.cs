/*
 * Base class for logic operators with one logic output and a variable number of logic inputs,
 * between 2 and 31. An instance is built in one of three ways: fresh with two inputs, decoded from
 * compiled program words, or deserialized. Each constructor ends in Konstruieren, which adds the
 * add-input and delete-input menu entries and enables each one according to the current input
 * count.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using EvtaVel;

namespace ProgrammSpace
{
    /// <summary>
    /// Basisklasse für logische Funktionen AND, OR und XOR
    /// </summary>
    [Serializable]
    public class LogicBase : Operator, ISerializable
    {
        /// <summary>
        /// A new instance starts with the minimum of two inputs.
        /// </summary>
        public LogicBase(string name, int image)
            :base(name, image)
        {
            Nodes.Add(new LogicOutputTreeItem(true));
            inputs = 2;
            for (int ii = 0; ii < inputs; ii++)
            {
                Nodes.Add(new LogicInputTreeItem(Form1.res.GetString("TInput") + ":",
                    LogicInputTreeItem.LogicInputTyp.Input, true, false));
            }
            Konstruieren();
        }

        /// <summary>
        /// Decodes from program words: the top five bits of programm[index] give the input count (0
        /// to 31). Bit 0x0010 of programm[index + 2] sets the output flag. Each input's flag sits
        /// three words apart, for example at index+5, index+8 and index+11 for three inputs.
        /// </summary>
        public LogicBase(string name, int image, UInt16[] programm, int index)
            :base(name, image)
        {
            Nodes.Add(new LogicOutputTreeItem(true, (programm[index + 2] & 0x0010) != 0));
            inputs = programm[index] >> 11;
            for (int ii = 0; ii < inputs; ii++)
            {
                Nodes.Add(new LogicInputTreeItem(Form1.res.GetString("TInput") + ":",
                LogicInputTreeItem.LogicInputTyp.Input, true, (programm[index + 5 + ii * 3] & 0x0010) != 0));
            }
            Konstruieren();
        }

        public LogicBase(SerializationInfo info, StreamingContext context)
            :base(info, context)
        {
            Konstruieren();
        }

        /// <summary>
        /// Must run after inputs has been set. InputDelIndex records the position of the delete
        /// entry, and the add entry is the one just before it.
        /// </summary>
        public void Konstruieren()
        {
            popupMenu.MenuItems.Add(Form1.res.GetString("txt97"), new EventHandler(popupAddInput));
            popupMenu.MenuItems.Add(Form1.res.GetString("txt98"), new EventHandler(popupDeleteInput));
            InputDelIndex = popupMenu.MenuItems.Count - 1;
            // Delete is enabled only above two inputs, and add only below 31.
            popupMenu.MenuItems[InputDelIndex].Enabled = (inputs > 2);
            popupMenu.MenuItems[InputDelIndex - 1].Enabled = (inputs < 31);
        }

        /// <summary>
        /// Anzahl der eindeutig definierten Eingangsvariablen
        /// </summary>
        /// <returns></returns>
        public override int GetNrInputs()
        {
            return 2;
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
            return 0;
        }

        public override int GetImage()
        {
            return 0;
        }

        /// <summary>
        /// Before base code generation, sets the output's unit to empty and its range to
        /// CWertebereich(0, 1, 1), just as the comparison operators do.
        /// </summary>
        public override UInt16[] Make()
        {
            (Nodes[0] as TreeItem).operand.SetEinheit(new CEinheit(""));
            (Nodes[0] as TreeItem).operand.SetWertebereich(new CWertebereich(0, 1, 1), false);
            return base.Make();
        }

        /// <summary>
        /// Called by the base add-input logic; the new input matches those the constructors create.
        /// </summary>
        protected override void AddInput()
        {
            AddInput(new LogicInputTreeItem(Form1.res.GetString("TInput") + ":",
                    LogicInputTreeItem.LogicInputTyp.Input, true, false));
        }

    }
}
