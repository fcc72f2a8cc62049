/*
 * Digital input and output items for logic operators. Each has a context menu entry that toggles
 * Flag, and the item icon follows that flag. Input items also carry a LogicInputTyp, fixed at
 * construction and serialized under "logicInputTyp", which together with Flag picks the icon. Both
 * toggles sit inside an OnBeforeChange/OnChanged pair.
 */
using EvtaVel;
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace ProgrammSpace
{
	/// <summary>
	/// Zusammenfassung für LogicInputTreeItem.
	/// </summary>
	[Serializable] public class LogicInputTreeItem : TreeItem, ISerializable
	{
		/// <summary>
		/// Stored as its int value, so changing these numbers would change what previously saved
		/// items load as.
		/// </summary>
		[Serializable] public enum LogicInputTyp {Input=0, Condition=1, Enable=2} 
		private LogicInputTyp logicInputTyp;

		public LogicInputTreeItem (string name, LogicInputTyp typ, bool obligatorisch, bool flag) 
			: base (name, TTreeItemDataFlow.Input, TTreeItemDataTypes.Digital, 7,obligatorisch)
		{
			popupMenu.MenuItems.Add(EvtaVel.Form1.res.GetString("txt55"), new System.EventHandler(InvertiereCallBack));

			// logicInputTyp must be assigned before GetIcon, because the icon depends on it.
			logicInputTyp = typ;
			Flag = flag;

			ImageIndex = SelectedImageIndex = GetIcon(Flag);
		}

		public LogicInputTreeItem (SerializationInfo i, StreamingContext context): base(i, context)
		{
			popupMenu.MenuItems.Add(EvtaVel.Form1.res.GetString("txt55"), new System.EventHandler(InvertiereCallBack));

			// Flag comes from the base deserialization, and the type is read here before the icon
			// is computed from both.
			logicInputTyp = (LogicInputTyp)(i.GetInt32("logicInputTyp"));
			ImageIndex = SelectedImageIndex = GetIcon(Flag);
		}

		/// <summary>
		/// Picks a normal/inverted icon pair by type. For example, an inverted Condition gives 95.
		/// Enable also varies with OperandObligatorisch.
		/// </summary>
		private int GetIcon(bool invertiert)
		{
			switch (logicInputTyp)
			{
				case LogicInputTyp.Input:
					return invertiert ? 11 : 7;
				case LogicInputTyp.Condition:
					return invertiert ? 95 : 41;
				case LogicInputTyp.Enable:
					if (OperandObligatorisch)
						return invertiert ? 63 : 62;
					else
						return invertiert ? 93 : 92;
			}
			// Reached only for values outside the three enum members, such as an unknown int read
			// from a stream.
			return 11;
		}

		public void InvertiereCallBack (object sender, System.EventArgs e)
		{
			OnBeforeChange(this,
				new ItemChangedInfo(ItemChangedInfo.Art.Changed));

			Flag = !Flag;
			ImageIndex = SelectedImageIndex = GetIcon(Flag);

			OnChanged(this,
				new ItemChangedInfo(ItemChangedInfo.Art.Changed));
		}

		public override void GetObjectData(SerializationInfo si, StreamingContext c)
		{
			base.GetObjectData (si, c);
			// The key must match the one read in the deserialization constructor.
			si.AddValue("logicInputTyp", (int)logicInputTyp);
		}
	}

	/// <summary>
	/// Zusammenfassung für LogicOutputTreeItem.
	/// </summary>
	[Serializable] public class LogicOutputTreeItem : TreeItem, ISerializable
	{
		/// <summary>
		/// This constructor leaves Flag and the icon at the values set by the base.
		/// </summary>
		public LogicOutputTreeItem (bool obligatorisch) 
			: base (EvtaVel.Form1.res.GetString("Output")+":", TTreeItemDataFlow.Output,  TTreeItemDataTypes.Digital, 1, obligatorisch)
		{
			popupMenu.MenuItems.Add(EvtaVel.Form1.res.GetString("txt56"), new System.EventHandler(InvertiereCallBack));
		}

		public LogicOutputTreeItem (bool obligatorisch, bool flag) 
			: base (EvtaVel.Form1.res.GetString("Output") + ":", TTreeItemDataFlow.Output,  TTreeItemDataTypes.Digital, 1, obligatorisch)
		{
			popupMenu.MenuItems.Add(EvtaVel.Form1.res.GetString("txt56"), new System.EventHandler(InvertiereCallBack));
			Flag = flag;
			// A set flag shows icon 12 and a clear flag shows icon 1, the same mapping
			// InvertiereCallBack uses.
			if (Flag)
				ImageIndex = SelectedImageIndex = 12;
			else
				ImageIndex = SelectedImageIndex = 1;

		}

		public LogicOutputTreeItem (SerializationInfo i, StreamingContext context) : base(i, context)
		{
			popupMenu.MenuItems.Add(EvtaVel.Form1.res.GetString("txt56"), new System.EventHandler(InvertiereCallBack));
		}
	
		public void InvertiereCallBack (object sender, System.EventArgs e)
		{
			OnBeforeChange(this,
				new ItemChangedInfo(ItemChangedInfo.Art.Changed));
			Flag = !Flag;
			if (Flag)
				ImageIndex = SelectedImageIndex = 12;
			else
				ImageIndex = SelectedImageIndex = 1;
			OnChanged(this,
				new ItemChangedInfo(ItemChangedInfo.Art.Add));
		}
	}
}
