/*
 * Defines a PID controller operator that adds optional Min and Max limit inputs to the five analog
 * inputs. A context-menu item toggles whether the limits are shown, and its checked state is
 * serialized. Make validates the limits against the process value before compiling through the
 * base operator, and the operator requires firmware 1.9 or later.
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
	public class PIDRegler2 : Operator, ISerializable, IOperator
	{
		public const int Image = 52;
		public const int ID = 33;
		public const int Version = 1;

		public PIDRegler2():base(Form1.res.GetString("txtPID"), Image)
		{
			Nodes.Add(new TreeItem(Form1.res.GetString("Output") + ":", TreeItem.TTreeItemDataFlow.Output, TreeItem.TTreeItemDataTypes.Analog, 1,true));
			Nodes.Add(new TreeItem("Desired value", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Analog, 67,true));
			Nodes.Add(new TreeItem("Process value", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Analog, 68,true));
			Nodes.Add(new TreeItem("Kp", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Analog, 69,true));
			Nodes.Add(new TreeItem("Tv", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Analog, 70,true));
			Nodes.Add(new TreeItem("Tn", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Analog, 71,true));

			// The limit inputs are kept in OptionalItems. When they are shown, they appear as
			// Nodes[6] and Nodes[7], which is what Make relies on.
			OptionalItems.Add(new TreeItem("Min:", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Analog, 3, false));
			OptionalItems.Add(new TreeItem("Max:", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Analog, 46, false));

			popupMenu.MenuItems.Add("-");
			ViewOptionalMenuItems = new MenuItem(Form1.res.GetString("txt186"), new EventHandler(popupViewOptionalMenuItems));
			popupMenu.MenuItems.Add(ViewOptionalMenuItems);
		}//PIDRegler2

		/// <summary>
		/// Deserialization rebuilds the menu item because it is not serialized. Then it restores
		/// the visibility flag saved by GetObjectData.
		/// </summary>
		public PIDRegler2(SerializationInfo i, StreamingContext context):base(i,context)
		{
			popupMenu.MenuItems.Add("-");
			ViewOptionalMenuItems = new MenuItem(Form1.res.GetString("txt186"), new EventHandler(popupViewOptionalMenuItems));
			popupMenu.MenuItems.Add(ViewOptionalMenuItems);
			ViewOptionalMenuItems.Checked = i.GetBoolean("OptSichtbar");
		}//PIDRegler2 serializable

		public void GetObjectData(SerializationInfo si, StreamingContext c)
		{
			base.GetObjectData(si,c);
			si.AddValue("OptSichtbar",ViewOptionalMenuItems.Checked);
		}//GetObjectData

		public override int GetNrInputs(){return 7;}
		public override int GetNrOutputs(){return 1;}
		public override int GetID(){return ID;}
		public override int GetImage(){return Image;}

		public override ushort[] Make()
		{
			TreeItem tiMin, tiMax, tiIstValue;

			//der Istwert
			tiIstValue = Nodes[2] as TreeItem;

			// More than six nodes means the limits are shown, and Make reads them from the tree.
			// Otherwise it reads the hidden OptionalItems.
			if(Nodes.Count>6)
			{
				//optionale Eingänge sind verbunden
				tiMin = Nodes[6] as TreeItem;
				tiMax = Nodes[7] as TreeItem;
			}
			else
			{
				//optionale Eingänge sind nicht verbunden
				tiMin = OptionalItems[0] as TreeItem;
				tiMax = OptionalItems[1] as TreeItem;
			}

			// A limit that is a data value must have a unit compatible with the process value.
			// Constants skip this check.
			if(tiMin.operand.art!=Operand.Art.Konstante && !tiMin.operand.Wert.Einheit.IsCompatible(tiIstValue.operand.Wert.Einheit))
			{
				string error = String.Format(Form1.res.GetString("txt141").Replace(@"\n","\n"), tiMin.operand.Name, tiIstValue.operand.Name);
				AddError(error, true, iProgrammTeil, MacroKopieVom, tiMin.MacroKopieVom);
			}

			if(tiMax.operand.art!=Operand.Art.Konstante && !tiMax.operand.Wert.Einheit.IsCompatible(tiIstValue.operand.Wert.Einheit))
			{
				string error = String.Format(Form1.res.GetString("txt141").Replace(@"\n","\n"), tiMax.operand.Name, tiIstValue.operand.Name);
				AddError(error, true, iProgrammTeil, MacroKopieVom, tiMax.MacroKopieVom);
			}

			// Min/Max muss beide Datenwerte sein... oder Konstanten
			
			if(tiMin.operand.art!=Operand.Art.Konstante || tiMax.operand.art!=Operand.Art.Konstante)
			{
				if(tiMin.operand.art==Operand.Art.Konstante || tiMax.operand.art==Operand.Art.Konstante)
				{
					AddError(Form1.res.GetString("txt384"), true, iProgrammTeil, MacroKopieVom, tiMin.operand.art==Operand.Art.Konstante?tiMin.MacroKopieVom:tiMax.MacroKopieVom);
				}
			}

			if(tiMin.operand.art==Operand.Art.Konstante && tiMax.operand.art==Operand.Art.Konstante)
			{

				// This comparison is only possible when both limits are constants. For example,
				// Min 50 and Max 20 report an error on Max.
				if(tiMin.operand.Wert>tiMax.operand.Wert)
				{
					AddError(Form1.res.GetString("txt383"), true, iProgrammTeil, MacroKopieVom, tiMax.MacroKopieVom);
				}
			}


			return base.Make();
		}

		public override int GetVersion()
		{
			return 2;
		}

		public override void GetMinimalFirmwareVersion(out uint hauptVersion, out uint subVersion)
		{
			base.GetMinimalFirmwareVersion(out hauptVersion, out subVersion);
			// Raises the base minimum to at least 1.9. For example, 1.5 becomes 1.9, while 2.0
			// stays unchanged.
			if((hauptVersion<1 || (hauptVersion==1 && subVersion<9)))
			{
				hauptVersion = 1;
				subVersion = 9;
			}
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
