/*
 * Defines the end marker of a While loop. It has no inputs or outputs and compiles the negated
 * distance back to its While into word 2.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

using EvtaVel;

namespace ProgrammSpace
{
	/// <summary>
	/// Summary description for OP_While.
	/// </summary>
	[Serializable]
	public class WhileEnd:Operator, ISerializable, IOperator
	{
		public const int Image = 54;
		public const int ID = 35;
		public const int Version = 1;

		/// <summary>
		/// The initial value -1 means this end is not linked to a While, which Make reports as an
		/// error.
		/// </summary>
		public int whileLength = -1;		//Anz. Programmcodezeilen bis 'While'

		public WhileEnd():base("While", Image)
		{
		}

		public WhileEnd(SerializationInfo i, StreamingContext context):base(i,context)
		{
		}

		public override int GetNrInputs(){return 0;}
		public override int GetNrOutputs(){return 0;}
		public override int GetID(){return ID;}
		public override int GetImage(){return Image;}

		public override ushort[] Make()
		{
			//Fehlermeldung an While angehängt?

			if(whileLength<0)
			{
				AddError(Form1.res.GetString("txt160").Replace(@"\n","\n"), true, iProgrammTeil, MacroKopieVom, null);
			}

			ushort[] ret = base.Make();
			// The negated length is truncated to 16 bits. For example, 7 becomes 0xFFF9 in two's
			// complement.
			ret[2] = (ushort)(-whileLength);

			return ret;
		}

		#region IOperator Member

		string IOperator.Name
		{
			get {return Name;}
		}

		System.Windows.Forms.TreeNodeCollection IOperator.Nodes
		{
			get {return Nodes;}
		}

		int IOperator.Index
		{
			get {return Index;}
		}

		#endregion
	}
}
