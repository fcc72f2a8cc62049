/*
 * Hardware tree nodes: an abstract TreeNode base that serializes itself, rebuilds its children
 * after loading and passes most operations down to those children. Loading runs in a fixed order.
 * The serialization constructor fills nodeList, Deserialisierung then moves those items into
 * Nodes, and Initialisierung runs last over the rebuilt tree. Project, mode and change
 * notifications come from the owning HardwareView when the node is attached to a tree, and each
 * node places its own ModControl next to its row in that view.
 */
namespace HardwareSpace
{
	using System;
	using System.Windows.Forms;
	using System.Collections;
	using ProgrammSpace;
	using EvtaVel;

	[Serializable]
	public abstract class HardwareItem : TreeNode, System.Runtime.Serialization.ISerializable
	{

		public enum Typen { Modul, Input, Output, InOut, Knoten };
		/// <summary>
		/// Holds the child items only between deserialization and Deserialisierung; while the node
		/// is being edited, children live in Nodes.
		/// </summary>
		public ArrayList nodeList;

		public EvtaVel.Controls.ModControl control;

		public string description
		{
			get { return _description; }
			set { _description = value; }
		}
		/// <summary>
		/// The base GetObjectData does not write this value, so a loaded node starts with an empty
		/// description unless a subclass saves it.
		/// </summary>
		private string _description = "";

		[NonSerialized]
		public ContextMenu popupMenu = new ContextMenu();

		public virtual int imageIndex
		{
			set { ImageIndex = value; }
			get { return ImageIndex; }

		}

		public Typen Typ;

		public HardwareItem()
		{
			control = new EvtaVel.Controls.ModControl();
		}

		public HardwareItem(string T, Typen A, int ImageIndex)
		{
			Typ = A;
			// The parameter hides the inherited property, so this.ImageIndex is the TreeNode
			// property; the normal and selected icons get the same index.
			this.ImageIndex = this.SelectedImageIndex = ImageIndex;
			control = new EvtaVel.Controls.ModControl();
		}

		public abstract void Dispose();
		public abstract bool NameVorhanden(WertItem item, string name);
		public abstract WertItem FindWertItem(Operand operand);
		public abstract Operand GetOperand(int index);


		/// <summary>
		/// Reads back the keys that GetObjectData writes ("Typ", "ImageIndex", "Nodes") and chains
		/// to the typed constructor with an empty name.
		/// </summary>
		public HardwareItem(System.Runtime.Serialization.SerializationInfo i, System.Runtime.Serialization.StreamingContext context)
			: this("", (Typen)i.GetInt32("Typ"), (int)i.GetInt32("ImageIndex"))
		{
			nodeList = (System.Collections.ArrayList)i.GetValue("Nodes", typeof(System.Collections.ArrayList));
			control = new EvtaVel.Controls.ModControl();
		}

		public virtual void Deserialisierung(IModul modul)
		{
			// Every entry of nodeList must be a HardwareItem. Each child rebuilds its own subtree
			// before it is attached here.
			foreach (HardwareItem item in nodeList)
			{
				item.Deserialisierung(modul);
				Nodes.Add((TreeNode)item);
			}
		}

		/// <summary>
		/// Initialisierung des Knotens nach dem Laden aus der Datendatei
		/// </summary>
		public virtual void Initialisierung()
		{
			/* die Initialisierungen der Untergeordneten Komponenten */
			foreach (HardwareItem item in Nodes)
				item.Initialisierung();
		}


		/// <summary>
		/// prüft ob der Operandentyp zu dem Knotentyp passt
		/// </summary>
		public bool IsKompatible(Operand operand)
		{
			// Lists the forbidden pairs; everything else is accepted. For example, an Input node
			// rejects DigitalAusgang, an InOut node accepts only Merker, and a Modul node rejects
			// every operand.
			if ((Typ == Typen.Input && operand.art == Operand.Art.DigitalAusgang) ||
				(Typ == Typen.Input && operand.art == Operand.Art.AnalogAusgang) ||
				(Typ == Typen.Output && operand.art == Operand.Art.DigitalEingang) ||
				(Typ == Typen.Output && operand.art == Operand.Art.AnalogEingang) ||
				(Typ == Typen.InOut && operand.art != Operand.Art.Merker) ||
				(Typ == Typen.Modul) ||
				(Typ == Typen.Output && operand.art == Operand.Art.Konstante))
				return false;
			else
				return true;
		}

		public virtual void ChangeModus(Form1.ProgModus mod)
		{
		}

		public virtual ContextMenu GetPopupMenu()
		{
			ContextMenu res = new ContextMenu();

			// The node's own entries appear only in programming mode. The enclosing module's
			// entries are merged in any mode.
			if (GetProjekt().progModus == Form1.ProgModus.Programieren)
				res.MergeMenu(popupMenu);

			/* falls unterniveau ein Modul mit Funktionen findet, übethmt er diese in das Context-Menu */
			if (Typ != Typen.Modul)
			{
				IModul modul = GetModul();
				if (modul != null)
					res.MergeMenu(modul.GetPopupMenu());
			}
			return res;
		}

		public EvtaVel.IProjekt GetProjekt()
		{
            if (TreeView != null)
            {
                // The tree must be a HardwareView. A detached node returns null.
                return ((HardwareView)TreeView).GetProjekt();
            }
            else return null;
		}

		protected EvtaVel.Form1.ProgModus GetProgModus()
		{
			IProjekt projekt = GetProjekt();

			// A detached node falls back to the main form's mode.
			if (projekt == null)
				return Form1.form.progModus;
			else return projekt.progModus;
		}

		public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext c)
		{
			si.AddValue("Typ", (int)Typ);
			si.AddValue("ImageIndex", imageIndex);
			ArrayList list = new ArrayList(Nodes);
			si.AddValue("Nodes", list);
		}

		public virtual void SubControlsAktualisieren()
		{
			bool enable = GetProgModus() != Form1.ProgModus.Programieren && IsVisible;
			control.Visible = false;

			if (enable)
			{
				// Places the control at the last third of the row. For Right=300 and Width=150
				// this gives x=250, and y is Top+10 with height Bounds.Height-10.
				control.SetBounds(Bounds.Right - Bounds.Width / 3, Bounds.Top + 10, 0, Bounds.Height - 10);
				control.Visible = enable;
			}

			foreach (HardwareItem item in Nodes)
				item.SubControlsAktualisieren();
		}

		public virtual void SubControlsAktualisieren(bool enable)
		{
			// Visibility is worked out as in the parameterless overload; enable is only passed on
			// to the children.
			control.Visible = GetProgModus() != Form1.ProgModus.Programieren && IsVisible;

			if (control.Visible)
				control.SetBounds(Bounds.Right - Bounds.Width / 3, Bounds.Top + 10, 0, Bounds.Height - 10);

			/* Controlls für alle untergeordneten Komponenten */
			foreach (HardwareItem item in Nodes)
				item.SubControlsAktualisieren(enable);
		}

		public virtual void SubControlRegistrieren(System.Windows.Forms.TreeView tree)
		{
			tree.Controls.Add(control);

			/* Controlls für alle untergeordneten Komponenten */
			foreach (HardwareItem item in Nodes)
				item.SubControlRegistrieren(tree);
		}

		public virtual void Reset()
		{
			foreach (TreeNode item in Nodes)
				(item as HardwareItem).Reset();
		}

		public virtual void ResetOutputs()
		{
			// Resets only direct children of type Output and does not descend further.
			foreach (TreeNode item in Nodes)
				if ((item as HardwareItem).Typ == Typen.Output)
					(item as HardwareItem).Reset();
		}

		public virtual void GetValuesFromPA(Typen typ)
		{
			foreach (HardwareItem item in Nodes)
				if (item.Typ == typ || item.Typ == Typen.Knoten)
					item.GetValuesFromPA(typ);
		}

		/*
		 * Setzt die Besetzung der PrA Bytes in dessen interne Struktur um. Ist die originale Struktur der Module
		 * nicht erhalten, oder soll diese resetiert werden, muss diese Methode ancestor-first aufgerufen werden.
		 */
		public virtual void GetValuesFromPA()
		{
			foreach (HardwareItem item in Nodes)
				item.GetValuesFromPA();
		}

		public virtual IModul GetModul()
		{
			// Starts at this node itself and walks up through the parents, so a Modul node returns
			// itself. It returns null if no ancestor is a Modul.
			for (HardwareItem item = this; item != null; item = (HardwareItem)item.Parent)
				if (item.Typ == Typen.Modul)
					return item as IModul;
			return null;
		}

		public virtual bool Editierbar()
		{
			return false;
		}

		public virtual void HintergrundAktualisieren()
		{
			foreach (HardwareItem item in Nodes)
				item.HintergrundAktualisieren();
		}


		public virtual void GetMinimalFirmwareVersion(out uint hauptVersion, out uint subVersion)
		{
			hauptVersion = 0;
			subVersion = 0;
			foreach (HardwareItem item in Nodes)
			{
				uint v1, v2;
				item.GetMinimalFirmwareVersion(out v1, out v2);
				// Keeps the highest (main, sub) pair in lexicographic order. Children (1,5) and
				// (2,0) give (2,0), and a node without children gives (0,0).
				if (v1 > hauptVersion || (v1 == hauptVersion && v2 > subVersion))
				{
					hauptVersion = v1;
					subVersion = v2;
				}
			}
		}

		public static string FindFreeName(HardwareItem item, string sName)
		{
			string sNameIntern = "";
			char c = 'a';
			// For base "M" it tries "M", then "Ma" through "Mz". After 'z' the increment yields
			// '{', which is not a letter, so '1' is appended to the base and the next candidate is
			// "M1z".
			while (item.NameVorhanden(null, sName + sNameIntern))
			{
				if (sNameIntern == "")
					sNameIntern = "a";
				else
				{
					if (!char.IsLetterOrDigit(++c))
					{
						c = 'a';
						sName = sName + '1';
					}
					else sNameIntern = c.ToString();
				}
			}
			return sName + sNameIntern;
		}

		protected void OnBeforeChange(ItemChangedInfo info)
		{
            // Notifications are dropped while the node is not in a tree.
            if (TreeView != null)
            {
                ((HardwareView)TreeView).OnBeforeChange(this, info);
            }
		}

		protected void OnChanged(ItemChangedInfo info)
		{
            if (TreeView != null)
            {
                ((HardwareView)TreeView).OnChanged(this, info);
            }
		}

		public virtual ArrayList GetHardwarekonfigurationStrings()
		{
			return null;
		}

		public virtual WertItem FindWertItem(int WertIndex)
		{
			// Searches depth-first in child order and returns the first match, or null if no child
			// finds one.
			foreach (HardwareItem item in Nodes)
			{
				WertItem wertItem = item.FindWertItem(WertIndex);
				if (wertItem != null)
					return wertItem;
			}
			return null;
		}
	}
}
