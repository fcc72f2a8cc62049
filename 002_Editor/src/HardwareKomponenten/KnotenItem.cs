/*
 * Provides a grouping node of kind Knoten that holds only a label and forwards every lookup, name
 * check, mode change and disposal to its children. Searches return the first child hit in child
 * order, and the configuration lines of all children are joined into one list.
 */
namespace HardwareSpace
{
	using System;
	using System.Collections;
	using ProgrammSpace;
	using EvtaVel;

	[Serializable]
	public class KnotenItem : HardwareItem, System.Runtime.Serialization.ISerializable, IDisposable
	{
		public KnotenItem(string name, int imageIndex)
		{
			Text = name;
			Typ = Typen.Knoten;
			this.ImageIndex = this.SelectedImageIndex = imageIndex;
		}

		public KnotenItem(System.Runtime.Serialization.SerializationInfo i, System.Runtime.Serialization.StreamingContext context)
			: base(i, context)
		{
			// Text is read inside a try so saved data without a "Text" entry still loads, leaving
			// the label unset.
			try
			{
				Text = i.GetString("Text");
			}
			catch
			{
			}
		}

		/// <summary>
		/// Declared without override, but because the class lists ISerializable again this method
		/// implements the interface for KnotenItem, so serialization through the interface also
		/// stores Text; a call through a HardwareItem reference reaches only the base version.
		/// </summary>
		public void GetObjectData(System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext c)
		{
			base.GetObjectData(si, c);
			si.AddValue("Text", Text);
		}

		/// <summary>
		/// Disposes the children but leaves this node in the tree.
		/// </summary>
		public override void Dispose()
		{
			/* alle untergeordneten Module oder Knoten löschen */
			foreach (HardwareItem item in Nodes)
				item.Dispose();
		}

		public override bool NameVorhanden(WertItem item, string name)
		{
			foreach (HardwareItem wertItem in Nodes)
				if (wertItem.NameVorhanden(item, name))
					return true;
			return false;
		}

		public override void ChangeModus(Form1.ProgModus mod)
		{
			foreach (HardwareItem item in Nodes)
				item.ChangeModus(mod);
		}

		public override WertItem FindWertItem(ProgrammSpace.Operand operand)
		{
			WertItem foundWert = null;
			foreach (HardwareItem item in Nodes)
			{
				foundWert = item.FindWertItem(operand);
				if (foundWert != null)
					break;
			}
			return foundWert;
		}

		public override Operand GetOperand(int index)
		{
			Operand foundOperand = null;
			foreach (HardwareItem item in Nodes)
			{
				foundOperand = item.GetOperand(index);
				if (foundOperand != null)
					break;
			}
			return foundOperand;
		}

		public override ArrayList GetHardwarekonfigurationStrings()
		{
			// Children returning null or an empty list add nothing; with no children the result is
			// an empty list, not null.
			ArrayList result = new ArrayList();
			ArrayList strings;
			foreach (HardwareItem item in Nodes)
			{
				strings = item.GetHardwarekonfigurationStrings();
				if (strings != null && strings.Count > 0)
					result.AddRange(strings);
			}
			return result;
		}
	}
}
