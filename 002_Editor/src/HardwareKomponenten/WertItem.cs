/*
 * Represents a leaf of the hardware tree that carries one hardware operand and shows its name as
 * the node text. Construction sets the text and the label menu; after loading, Deserialisierung
 * links the operand to its module and reapplies its value range, and Initialisierung re-registers
 * forced operands. Value reads, resets, name checks and lookups act on the operand first and then
 * on any children, while the context menu joins the node's own entries, the operand's menu and the
 * module's menu.
 */
namespace HardwareSpace
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Collections;
	using ProgrammSpace;
	using EvtaVel;

	[Serializable]
	public class WertItem : HardwareItem, System.Runtime.Serialization.ISerializable, IDisposable, IWertNode
	{
		public const int _ImageIndexEingangUnskaliert = 9;
		public const int _ImageIndexAusgangUnskaliert = 8;
		public const int _ImageIndexSkaliert = 5;

		private CEinheit _defaultEinheit;
		public virtual CEinheit defaultEinheit
		{
			get { return _defaultEinheit; }
			set { _defaultEinheit = value; }
		}

		public ProgrammSpace.HardwareOperand operand
		{
			get { return _operand; }
			set { _operand = value; }
		}
		/// <summary>
		/// Placeholder operand of kind Nichts with no module, so GetValuesFromPA skips it until a
		/// real operand is assigned.
		/// </summary>
		private HardwareOperand _operand = new HardwareOperand("", Operand.Art.Nichts, (IModul)null, 0);


		public WertItem(string name, Typen typ, int imageIndex)
			: base(name, typ, imageIndex)
		{
			Konstruktor(name);

			// The node's default unit also becomes the unit of the operand's value.
			operand.Wert.Einheit = defaultEinheit = new CEinheit("");
		}

		public WertItem(string name, Typen typ, int imageIndex, CEinheit einheit)
			: base(name, typ, imageIndex)
		{
			Konstruktor(name);

			operand.Wert.Einheit = defaultEinheit = einheit;
		}

		/// <summary>
		/// Shared by all constructors. SetText raises no notifications here, since the node is not
		/// yet in a tree.
		/// </summary>
		private void Konstruktor(string name)
		{
			/* die Default-Eigenschaften des Elements */
			SetText(name);

			/* zusätzliche Options im Debug Modus */
			if (Form1.optionen.fDebug)
				popupMenu.MenuItems.Add(Form1.res.GetString("txt34"), new EventHandler(ElementInfoCallBack));

			/* die default Optionen */
			popupMenu.MenuItems.Add(Form1.res.GetString("txt35"), new EventHandler(BezeichnungEditCallBack));
			popupMenu.MenuItems.Add(Form1.res.GetString("txt36"), new EventHandler(BezeichnungDefaultCallBack));
		}

		public WertItem(System.Runtime.Serialization.SerializationInfo i, System.Runtime.Serialization.StreamingContext context)
			: base(i, context)
		{
			// Read as object and cast, so the stored operand must be a HardwareOperand.
			// Konstruktor then rebuilds the menu, which is not serialized, and sets the text from
			// the operand's name.
			operand = (HardwareOperand)i.GetValue("operand", typeof(object));
			defaultEinheit = (CEinheit)i.GetValue("defaultEinheit", typeof(CEinheit));

			Konstruktor(operand.Name);
		}

		public override void Deserialisierung(IModul modul)
		{
			// Children are attached first; then the operand gets the module reference and its
			// stored value range is applied again through SetRange.
			base.Deserialisierung(modul);
			operand.modul = modul;

			SetRange(operand.wertebereich);
		}

		public override void Initialisierung()
		{
			base.Initialisierung();
			try
			{
				// A forced operand is added to the project's forced list; without a project, or if
				// that registration throws, the operand is forced directly.
				if (operand.IsForced)
				{
					if (operand.projekt != null)
						operand.projekt.AddToForcedList(operand);
					else
						operand.Forcen();
				}
			}
			catch
			{
				operand.Forcen();
			}
		}


		protected void BezeichnungEditCallBack(object sender, EventArgs e)
		{
			// Label editing is switched on only when Editierbar allows it, that is outside Knoten
			// nodes and in Programieren mode.
			TreeView.SelectedNode = this;
			TreeView.LabelEdit = Editierbar();
			if (TreeView.LabelEdit)
				this.BeginEdit();
		}

		protected void BezeichnungDefaultCallBack(object sender, EventArgs e)
		{
			// Restores the operand's default name and shows it as the node text.
			this.operand.Name = this.operand.DefaultName;
			SetText(this.operand.Name);
		}

		protected void ElementInfoCallBack(object sender, EventArgs e)
		{
			Control parent = TreeView.Parent;
			// Writes name, default name and unit into the title of the tree's parent control.
			parent.Text = '\'' + operand.Name + "', DefaultName:'" + operand.DefaultName + "' Einheit:" + operand.Wert.Einheit.Einheit;
		}

		/// <summary>
		/// Re-implements ISerializable for WertItem, so serializing through the interface also
		/// stores the operand and the default unit.
		/// </summary>
		public void GetObjectData(System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext c)
		{
			base.GetObjectData(si, c);
			si.AddValue("operand", operand);
			si.AddValue("defaultEinheit", defaultEinheit);
		}

		#region EventHandling

		public void OnOperandSelectionChanged(object sender, Operand.ItemSelectionChangedInfo info)
		{
			HintergrundAktualisieren();
		}

		#endregion
		public override void HintergrundAktualisieren()
		{
			// Does not recurse: only this node's background changes, green while variable tracking
			// is on and the operand is selected.
			if (Form1.Variablenverfolgung && operand.Selected)
				this.BackColor = System.Drawing.Color.PaleGreen;
			else this.BackColor = System.Drawing.Color.White;
		}


		#region EventHandling

		public virtual void OnOperandWertGeändert(object sender, WertInfo info)
		{
		}
		#endregion

		public virtual void SetRange(CWertebereich Wertebereich)
		{
			this.operand.SetWertebereich(Wertebereich, true);
		}

		public virtual void SetRange(CWertebereich Wertebereich, bool auchOriginalWertebereich)
		{
			// The original range is recorded first, then the one-argument overload applies the
			// range, so overrides of that overload also run here.
			if (auchOriginalWertebereich)
				operand.OriginalWertebereich = Wertebereich;
			SetRange(Wertebereich);
		}




		public override void Dispose()
		{
			// Releases the control and the operand; children are not disposed.
			if (control != null)
				control.Dispose();
			if (operand != null)
				operand.Dispose();
		}

		public override void Reset()
		{
			// A forced operand keeps its value; otherwise the value returns to the minimum of the
			// original range.
			if (!operand.IsForced)
				operand.SetWert(operand.OriginalWertebereich.min);
		}

		public override ContextMenu GetPopupMenu()
		{
			ContextMenu res = new ContextMenu();
			Form1.ProgModus progModus = GetProgModus();

			if (progModus == Form1.ProgModus.Programieren)
				res.MergeMenu(popupMenu);

			ContextMenu foo = operand.GetOperandContextMenu();

			// A separator is added when the own or the operand menu has any entries, before the
			// operand entries are merged.
			if (res.MenuItems.Count + foo.MenuItems.Count > 0)
				res.MenuItems.Add("-");
			res.MergeMenu(foo);

			// The module's entries come last.
			IModul modul = GetModul();
			if (modul != null)
				res.MergeMenu(modul.GetPopupMenu());

			return res;
		}


		public override void ChangeModus(Form1.ProgModus mod)
		{
			foreach (HardwareItem item in Nodes)
				item.ChangeModus(mod);
		}


		/*
		 * Setzt die Besetzung der PrA Bytes in dessen interne Struktur um. Ist die originale Struktur der Module
		 * nicht erhalten, oder soll diese resetiert werden, muss diese Methode ancestor-first aufgerufen werden.
		 */
		public override void GetValuesFromPA(Typen typ)
		{
			// The kind filter is ignored here: the own operand and all children are read.
			GetValuesFromPA();
		}

		/*
		 * Setzt die Besetzung der PrA Bytes in dessen interne Struktur um. Ist die originale Struktur der Module
		 * nicht erhalten, oder soll diese resetiert werden, muss diese Methode ancestor-first aufgerufen werden.
		 */
		public override void GetValuesFromPA()
		{
			// An operand of kind Nichts has no value to read; children are read after the own
			// operand.
			if (operand.art != Operand.Art.Nichts)
			{
				operand.GetValueFromPA();
			}
			base.GetValuesFromPA();
		}


		public override bool NameVorhanden(WertItem item, string name)
		{
			// Children are checked first. For the own operand a name match counts unless the item
			// asked about holds this same operand, so checking an item against its own current
			// name returns false here.
			foreach (HardwareItem wertItem in Nodes)
				if (wertItem.NameVorhanden(item, name))
					return true;
			bool result = operand.Name == name;
			if (item != null)
				result &= (item.operand != operand);
			return result;
		}

		public override bool Editierbar()
		{
			return Typ != Typen.Knoten && GetProgModus() == EvtaVel.Form1.ProgModus.Programieren;
		}

		public virtual string SetText(string Text)
		{
			// Wrapped in before and after notifications so the owning HardwareView sees the
			// rename.
			OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
			this.Text = Text;
			OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
			return Text;
		}

		public override WertItem FindWertItem(Operand operand)
		{
			// Compares by reference and does not search children.
			if (this.operand == operand)
				return this;
			return null;
		}

		public override Operand GetOperand(int index)
		{
			if (operand != null && operand.WertIndex == index)
				return operand;
			return null;
		}

		protected MenuItem FindMenuItem(string text)
		{
			// Matches by displayed text; the first match wins.
			foreach (MenuItem item in popupMenu.MenuItems)
				if (item.Text == text)
					return item;
			return null;
		}

		public override ArrayList GetHardwarekonfigurationStrings()
		{
			return null;
		}

		public override IModul GetModul()
		{
			// The operand's module reference takes precedence over the walk up the parents.
			if (operand != null && operand.modul != null)
				return operand.modul;
			return base.GetModul();
		}

		public override WertItem FindWertItem(int WertIndex)
		{
			// Checks this node first, then the children depth-first.
			if (operand != null && operand.WertIndex == WertIndex)
				return this;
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
