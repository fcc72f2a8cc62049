/*
 * Defines a comparison operator based on VergleichsoperatorBase, with ID 6 and image 20. Its Make
 * adds checks for a constant operand at the edge of the other operand's range, then runs the base
 * checks and code generation.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using EvtaVel;

namespace ProgrammSpace
{
    [Serializable]
    public class KleinerGleich : VergleichsoperatorBase, ISerializable, IOperator
    {
        public const int Image = 20;
        public const int ID = 6;
        public const int Version = 1;
        /// <summary>
        /// The name comes from resource txt89; the nodes come from VergleichsoperatorBase.
        /// </summary>
        public KleinerGleich()
            :base(Form1.res.GetString("txt89"), Image)
        { }
        public KleinerGleich(SerializationInfo info, StreamingContext context)
            :base(info, context)
        { }

        public override int GetID()
        {
            return KleinerGleich.ID;
        }
        public override int GetImage()
        {
            return KleinerGleich.Image;
        }

        /// <summary>
        /// These are the same conditions Groesser uses: ti1 is tested against the bottom of ti2's
        /// range, and ti2 against the top of ti1's.
        /// </summary>
        public override UInt16[] Make()
        {
            TreeItem ti1 = Nodes[1] as TreeItem;
            TreeItem ti2 = Nodes[2] as TreeItem;
            // Example: if ti2 ranges 0..100, a constant ti1 of 0 goes to MeldeFehler, but a
            // constant 5 does not.
            if ((ti1.operand.art == Operand.Art.Konstante) && (ti1.operand.Wert == ti2.operand.wertebereich.min))
                MeldeFehler(ti1, ti2);
            // The mirrored case: a constant ti2 equal to the top of ti1's range, for example 100
            // when ti1 ranges 0..100.
            if ((ti2.operand.art == Operand.Art.Konstante) && (ti2.operand.Wert == ti1.operand.wertebereich.max))
                MeldeFehler(ti2, ti1);
            return base.Make();
        }

        #region IOperator Members
        /// <summary>
        /// These explicit members forward to the base properties for IOperator callers.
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
