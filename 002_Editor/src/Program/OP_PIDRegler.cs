/*
 * Defines a PID controller operator with one analog output and five analog inputs: setpoint,
 * process value, Kp, Tv and Tn. It stores nothing beyond the base operator's serialized state.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

using EvtaVel;
using HardwareSpace;

namespace ProgrammSpace
{
	/// <summary>
	/// Summary description for PIDRegler.
	/// </summary>
	[Serializable]
	public class PIDRegler : Operator, ISerializable, IOperator
	{
		public const int Image = 52;
		public const int ID = 33;
		public const int Version = 1;

		public PIDRegler():base(Form1.res.GetString("txtPID"), Image)
		{
			// Node order matters: index 0 is the output, and indices 1 to 5 are the inputs counted
			// by GetNrInputs.
			Nodes.Add(new TreeItem(Form1.res.GetString("Output") + ":", TreeItem.TTreeItemDataFlow.Output, TreeItem.TTreeItemDataTypes.Analog, 1,true));
			Nodes.Add(new TreeItem("Desired value", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Analog, 67,true));
			Nodes.Add(new TreeItem("Process value", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Analog, 68,true));
			Nodes.Add(new TreeItem("Kp", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Analog, 69,true));
			Nodes.Add(new TreeItem("Tv", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Analog, 70,true));
			Nodes.Add(new TreeItem("Tn", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Analog, 71,true));
		}

		public PIDRegler(SerializationInfo i, StreamingContext context):base(i,context)
		{
		}

		public void GetObjectData(SerializationInfo si, StreamingContext c)
		{
			base.GetObjectData(si,c);
		}

		public override int GetNrInputs(){return 5;}
		public override int GetNrOutputs(){return 1;}
		public override int GetID(){return ID;}
		public override int GetImage(){return Image;}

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
