/*
 * Two data-logger tree items. DLTreeItem is a required DLSink input slot, and its context menu can
 * fill it with the CPU operand at MMCWertIndex. DLInputTreeItem is an optional, untyped input.
 * When it is renamed, it also rewrites its parent Datenlogger's text1, and with no operand it
 * reports firmware 1.4 as its minimum.
 */
using EvtaVel;
using System;
using System.Windows.Forms;
using System.Runtime.Serialization;

namespace ProgrammSpace
{
	[Serializable] public class DLTreeItem : TreeItem, ISerializable
	{
		public DLTreeItem() : base ("Dsink", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.DLSink, 50, true)
		{
			// Inserted at position 0 so it comes first in the menu. The deserialization
			// constructor repeats this so that loaded items get the same entry.
			popupMenu.MenuItems.Add (0, new System.Windows.Forms.MenuItem(EvtaVel.Form1.res.GetString("txt220"), new EventHandler(InsertMMCCallBack)));
		}
		public DLTreeItem (SerializationInfo i, StreamingContext context): base(i, context)
		{
			popupMenu.MenuItems.Add (0, new System.Windows.Forms.MenuItem(EvtaVel.Form1.res.GetString("txt220"), new EventHandler(InsertMMCCallBack)));
		}

		protected void InsertMMCCallBack (object sender, System.EventArgs evArg)
		{
			// When the project has no CPU, the callback does nothing and the operand stays
			// unchanged.
			HardwareSpace.ICPU cpu = GetProjekt().GetCPU();
			if (cpu != null)
				SetOperand(cpu.GetOperand(HardwareSpace.CPU.MMCWertIndex));
		}
	}

	[Serializable] public class DLInputTreeItem : TreeItem, ISerializable
	{
		public DLInputTreeItem() : base(EvtaVel.Form1.res.GetString("Input")+":", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Typenlos, 96, false)
		{
		}
		public DLInputTreeItem (SerializationInfo i, StreamingContext context):
			base
			(i, context) 
		{
			// Reapplies icon 96 and the non-obligatory status that the default constructor passes
			// to the base, so loaded items match newly created ones.
			ImageIndex = SelectedImageIndex = 96;
			OperandObligatorisch = false;
		}

		public override void OnOperandNameChanged(object sender, Operand.NameInfo info)
		{
			// The text update is wrapped in the OnBeforeChange/OnChanged pair so listeners see it
			// as a single change.
			OnBeforeChange(this,
				new ItemChangedInfo(ItemChangedInfo.Art.Changed));
			SetText(operand.GetTreeItemText());
			OnChanged(this,
				new ItemChangedInfo(ItemChangedInfo.Art.Changed));

			ProgrammSpace.Datenlogger dl;
			try
			{
				dl = this.Parent as ProgrammSpace.Datenlogger;
			}
			catch
			{
				return;
			}
			// The parent's text is rewritten only when it is exactly the old name plus "=". For
			// example, with old name "A" and new name "B", "A=" becomes "=" after Remove(0, 1) and
			// then "B=" after Insert.
			if (dl.text1 == info.AlterName+"=")
			{
				int i = 0;
				if (i >= 0)
				{
					dl.text1 = dl.text1.Remove(i, info.AlterName.Length);
					dl.text1 = dl.text1.Insert(i, info.Name);
				}
			}
		}

		static int FindeString(string Text, string String)
		{
			int i = 0;
			while ((i = Text.IndexOf(String, i)) >= 0)
			{
				bool found = false;
				if (i > 0 && Char.IsLetterOrDigit(Text, i-1))
				{
					found = true;
				}
				if (i+String.Length < Text.Length && Char.IsLetterOrDigit(Text, i+String.Length))
				{
					found = true;
				}
				if (!found)
				{
					return i;
				}
				i++;
			}
			return -1;
		}

		public override void GetMinimalFirmwareVersion(out uint hauptVersion, out uint subVersion)
		{
			// An empty slot (Art.Nichts) overrides the base result and requires version 1.4.
			if (this.operand.art == Operand.Art.Nichts)
			{
				hauptVersion = 1;
				subVersion = 4;
			}
			else
				base.GetMinimalFirmwareVersion(out hauptVersion, out subVersion);
		}

	}
}
