/*
 * Tree item for a counter macro input that takes only edge triggers; it reuses the trigger item's
 * menu and serialisation but shows its own edge icons.
 */
using System;
using System.Windows.Forms;

namespace ProgrammSpace
{
	/// <summary>
	/// baum item für eingänge von counter makro bausteinen
	/// </summary>
	[Serializable()]
	public class CounterEingangTreeItem : TriggerEingangTreeItem, System.Runtime.Serialization.ISerializable
	{
		public override Flanken Flanke
		{
			get{return pFlanke;}
			set
			{
				// With FlankenUndZustände false, High and Low are ignored and the current edge
				// stays; if they pass, pFlanke is stored but the default branch returns before the
				// icon and menu change.
				if (!FlankenUndZustände && value > Flanken.Beide)
					return;
				pFlanke = value;
				switch (value)
				{
					case Flanken.Steigende:
						this.ImageIndex = this.SelectedImageIndex = 64;
						break;
					case Flanken.Fallende:
						this.ImageIndex = this.SelectedImageIndex = 65;
						break;
					case Flanken.Beide:
						this.ImageIndex = this.SelectedImageIndex = 66;
						break;
					default:
						return;
				}

				// Untermenue anzeige aktualisieren
				foreach (MenuItem mu in FlankeMenu.MenuItems)
					mu.Checked = false;
				// The menu position equals the enum value, matching the order in which
				// Konstruieren adds the items.
				FlankeMenu.MenuItems[(int)pFlanke].Checked = true;

				if (TreeView != null)
					TreeView.Invalidate();
			}
		}

		/// <param name="obligatorisch">gibt an ob die Inut obligatorisch ist</param> 
		public CounterEingangTreeItem (bool obligatorisch, Flanken defaultFlanke): base ("Counter Input:", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Digital, 64, obligatorisch)
		{
			// Must come before Konstruieren, so that only three edge items are added, and before
			// the Flanke assignment, so that the guard rejects High and Low.
			FlankenUndZustände = false;  // nur flanken für counter trigger
			Konstruieren ();
			this.Flanke = defaultFlanke;
		}

		#region serialisierung (kontruktor ist abweichend)
		/// <summary>
		/// The base constructor restores FuZ and Flanke and then assigns Flanke; because Flanke is
		/// virtual, this override runs and sets the counter icons.
		/// </summary>
		public CounterEingangTreeItem (System.Runtime.Serialization.SerializationInfo i, System.Runtime.Serialization.StreamingContext context): base (i, context)
		{
		}
		#endregion
	}
}
