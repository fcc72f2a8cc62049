using System;
using System.Windows.Forms;

namespace ProgrammSpace
{
	/// <summary>
	/// baum item für Makroeingänge (die keine variablen akzeptieren)
	/// </summary>
	[Serializable()]
	public class TriggerEingangTreeItem: TreeItem, System.Runtime.Serialization.ISerializable
	{
		/// <summary>
		/// Zeigt an, ob es sich um einen Trigger mit Flanken und Zustandsauswahl handelt oder
		/// nur um Flanken
		/// </summary>
		protected bool FlankenUndZustände;

		/// <summary>
		/// Order matters: Konstruieren adds menu items in this order, and menu index and enum value
		/// are converted into each other.
		/// </summary>
		public enum Flanken {Steigende, Fallende, Beide, High, Low};
		protected Flanken pFlanke;
		/// <summary>
		/// gibt an, auf welche Flanke das Makro reagiert
		/// </summary>
		public virtual Flanken Flanke
		{
			get{return pFlanke;}
			set
			{
				// Without FlankenUndZustände, High and Low are ignored because their menu items
				// don't exist.
				if (!FlankenUndZustände && value > Flanken.Beide)
					return;
				pFlanke = value;
				switch (value)
				{
					case Flanken.Steigende:
						this.ImageIndex = this.SelectedImageIndex = 59;
						break;
					case Flanken.Fallende:
						this.ImageIndex = this.SelectedImageIndex = 60;
						break;
					case Flanken.Beide:
						this.ImageIndex = this.SelectedImageIndex = 61;
						break;
					case Flanken.High:
						this.ImageIndex = this.SelectedImageIndex = 7;
						break;
					case Flanken.Low:
						this.ImageIndex = this.SelectedImageIndex = 11;
						break;
				}

				// Untermenue anzeige aktualisieren
				foreach (MenuItem mu in FlankeMenu.MenuItems)
					mu.Checked = false;
				// Needs the menu built by Konstruieren; the index of pFlanke must exist in it.
				FlankeMenu.MenuItems[(int)pFlanke].Checked = true;

				if (TreeView != null)
					TreeView.Invalidate();
			}
		}

		// popup für auswahl der Flanke, und der anderen optionen die an der Schnittstelle verfügbar sind
		protected MenuItem FlankeMenu = new MenuItem (EvtaVel.Form1.res.GetString ("txt179"));

		/// <param name="obligatorisch">gibt an ob die Inut obligatorisch ist</param> 
		/// <param name="flankenUndZustände">gibt an, ob der input flanken und zustände bekommt, oder nur flanken</param>
		public TriggerEingangTreeItem (bool obligatorisch, bool flankenUndZustände, Flanken defaultFlanke): base ("Trigger:", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Digital, 59, obligatorisch)
		{
			// Set before Konstruieren, which decides from it whether the High and Low entries are
			// added.
			FlankenUndZustände = flankenUndZustände;
			Konstruieren ();
			this.Flanke = defaultFlanke;
		}

		#region serialisierung (konstruktor zB ist abweichend)
		/// <summary>
		/// This constructor builds no menu and sets no edge. A subclass calling it has to run
		/// Konstruieren and then set Flanke, as CounterEingangTreeItem does.
		/// </summary>
		public TriggerEingangTreeItem (string name, TTreeItemDataFlow F, TTreeItemDataTypes type, int ImageIndex, bool obligatorisch)
			: base (name, F, type, ImageIndex, obligatorisch)
		{
		}
		
		public TriggerEingangTreeItem (System.Runtime.Serialization.SerializationInfo i, System.Runtime.Serialization.StreamingContext context): base (i, context)
		{
			// FuZ has to be read before Konstruieren, for the same reason as in the other
			// constructor.
			FlankenUndZustände = i.GetBoolean ("FuZ");
			Konstruieren ();
			// Flanke is virtual, so a subclass override already runs here.
			this.Flanke = (Flanken)i.GetValue ("Flanke", typeof(Flanken));
		}
		
		/// \internal
		// gemeinsame konstruktor geschichten
		protected void Konstruieren ()
		{
			FlankeMenu.MenuItems.Add (new MenuItem (EvtaVel.Form1.res.GetString ("txt182"), new System.EventHandler (this.OnPopupFlanke)));  // steigend
			FlankeMenu.MenuItems.Add (new MenuItem (EvtaVel.Form1.res.GetString ("txt183"), new System.EventHandler (this.OnPopupFlanke)));  // fallend
			FlankeMenu.MenuItems.Add (new MenuItem (EvtaVel.Form1.res.GetString ("txt184"), new System.EventHandler (this.OnPopupFlanke)));  // beide
			if (FlankenUndZustände)
			{
				FlankeMenu.MenuItems.Add (new MenuItem (EvtaVel.Form1.res.GetString ("txt180"), new System.EventHandler (this.OnPopupFlanke)));  // high
				FlankeMenu.MenuItems.Add (new MenuItem (EvtaVel.Form1.res.GetString ("txt181"), new System.EventHandler (this.OnPopupFlanke)));  // low
			}
			popupMenu.MenuItems.Add (FlankeMenu);
		}
		
		protected void OnPopupFlanke (object sender, System.EventArgs e)
		{
			OnBeforeChange (this, new EvtaVel.ItemChangedInfo (EvtaVel.ItemChangedInfo.Art.Changed));
			// The clicked item's position is taken as the enum value.
			this.Flanke = (Flanken)(sender as MenuItem).Index;
			OnChanged (this, new EvtaVel.ItemChangedInfo (EvtaVel.ItemChangedInfo.Art.Add));
		}

		// serialisierung
		public new void GetObjectData(System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext c)
		{
			// The keys "FuZ" and "Flanke" must match the deserialization constructor. Since
			// ISerializable is listed again, this method, not the hidden base one, is the one
			// called.
			si.AddValue ("FuZ", FlankenUndZustände);
			si.AddValue ("Flanke", this.Flanke);
			base.GetObjectData (si, c);
		}
		#endregion
	}
}
