/*
 * Defines the start of a While loop. Its single digital input holds the repeat condition. When
 * compiled, it writes a word derived from whileLength, and it reports an error when the input is a
 * digital or analog input or a constant.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

using HardwareSpace;
using EvtaVel;

namespace ProgrammSpace
{
	/// <summary>
	/// Summary description for OP_While.
	/// </summary>
	[Serializable]
	public class While:Operator, ISerializable, IOperator
	{
		public const int Image = 53;
		public const int ID = 32;
		public const int Version = 1;

		/// <summary>
		/// A value of -1 means no length has been set.
		/// </summary>
		public int whileLength = -1;		//Anz. anderer Operatoren bis 'bEnd'

		public While():base("While", Image)
		{
			Nodes.Add(new TreeItem(Form1.res.GetString("txt115"), TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Digital, 41, true));
		}

		public While(SerializationInfo i, StreamingContext context):base(i,context)
		{
		}

		public override int GetNrInputs(){return 1;}
		public override int GetNrOutputs(){return 0;}
		public override int GetID(){return ID;}
		public override int GetImage(){return Image;}

		public override ushort[] Make()
		{
			//Fehlermeldung wenn Anz. While Wdh ein Datenwert ist
			TreeItem ti = (TreeItem)Nodes[0];
			// Digital and analog inputs are rejected, and so is any constant operand.
			if(ti.operand.art==Operand.Art.DigitalEingang || ti.operand.art==Operand.Art.AnalogEingang)
			{
				AddError(Form1.res.GetString("txt158").Replace(@"\n","\n"), true, iProgrammTeil, MacroKopieVom, ti.MacroKopieVom);
			}

			//Fehlermeldung wenn Anz. While Wdh Const = 0
			if(ti.operand.art==Operand.Art.Konstante)
			{
				AddError(Form1.res.GetString("txt159").Replace(@"\n","\n"), true, iProgrammTeil, MacroKopieVom, ti.MacroKopieVom);
			}

			ushort[] ret = base.Make();
			// Word 5 holds whileLength minus this operator's program length. For example, 10 - 4 =
			// 6.
			ret[5] = (ushort)(whileLength - GetProgrammLength());
				
			return ret;
		}

		#region IOperator Member

		string IOperator.Name
		{
			get	{return Name;}
		}

		System.Windows.Forms.TreeNodeCollection IOperator.Nodes
		{
			get	{return Nodes;}
		}

		int IOperator.Index
		{
			get {return Index;}
		}

		#endregion
	}
}
