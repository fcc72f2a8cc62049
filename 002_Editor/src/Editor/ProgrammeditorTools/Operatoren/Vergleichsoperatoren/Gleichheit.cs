/*
 * Defines an equality comparison: a VergleichsoperatorBase with its own name, ID and image. Node
 * layout and all checks in Make come from the base class.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using EvtaVel;

namespace ProgrammSpace
{
    [Serializable]
    public class Gleichheit : VergleichsoperatorBase, ISerializable, IOperator
    {
        /// <summary>
        /// ID 1 and image 15 are also what OperatorList uses to create this operator and show its
        /// icon.
        /// </summary>
        public const int Image = 15;
        public const int ID = 1;
        public const int Version = 1;

        /// <summary>
        /// The resource text txt84 supplies the display name; the base constructor adds the output
        /// and the two inputs.
        /// </summary>
        public Gleichheit()
            :base(Form1.res.GetString("txt84"), Image)
        { }
        public Gleichheit(SerializationInfo info, StreamingContext context)
            :base(info, context)
        { }

        public override int GetID()
        {
            return Gleichheit.ID;
        }
        public override int GetImage()
        {
            return Gleichheit.Image;
        }

        #region IOperator Members
        /// <summary>
        /// These members forward to the base so that the operator works through IOperator.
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
