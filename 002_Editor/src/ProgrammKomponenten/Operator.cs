/*
 * Abstract base for program operators shown as tree nodes, holding parameter child items in Nodes
 * plus extra OptionalItems. Make encodes an operator as one header word, a word left at zero,
 * three words per parameter and trailing empty words. While doing so it marks markers and hardware
 * outputs as written, so operators must be compiled in program order for the double-write checks
 * to work. CalculateProgrammIndex sums the lengths of preceding operators to find this operator's
 * offset. Clone copies an operator by round-tripping it through a static SOAP stream shared by all
 * instances. Edits are bracketed by OnBeforeChange/OnChanged, and the static ExSelected tracks the
 * single selected operator.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.IO;

using HardwareSpace;
using EvtaVel;

namespace ProgrammSpace
{
	/// <summary>
	/// Zusammenfassung für Operator.
	/// </summary>
	[Serializable] public abstract class Operator : TreeItem, IOperator, ISerializable
	{
		/// <summary>
		/// Shared across all operators. SelectionChanged deselects the previous holder, and
		/// Deleteing clears it when the deleted operator is the holder.
		/// </summary>
		[NonSerialized]
		public static IOperator ExSelected = null;

		private bool fExpandiert = true;

		/// <summary>
		/// Parameters beyond Nodes. Make and OperandItemsFromArrays place them after the visible
		/// ones in the same three-word slot layout.
		/// </summary>
		protected ArrayList OptionalItems = new ArrayList();

		public string Komentar;

		/// <summary>
		/// Menu position of the delete-input entry, with the add-input entry assumed directly
		/// before it. Subclasses that use input adding or deleting must set it to at least 1.
		/// </summary>
		protected int InputDelIndex = 0;
		/// <summary>
		/// Current input count. Deleting stops at 2, and the add entry is disabled at 31.
		/// </summary>
		protected int inputs;
		protected ushort _ProgrammIndex;

		protected MenuItem ViewOptionalMenuItems;

		abstract public int GetNrInputs();
		abstract public int GetNrOutputs();
		abstract public int GetID();
		abstract public int GetImage();
		public bool IsExpandiert
		{
			get
			{
				return fExpandiert;
			}
			set
			{
				fExpandiert = value;
			}

		}

		public ushort ProgrammIndex
		{
			get
			{
				return _ProgrammIndex;
			}
			set
			{
				_ProgrammIndex = value;
			}
		}

		/// <summary>
		/// Shared by every instance for Clone, which rewinds it before use and empties it
		/// afterwards.
		/// </summary>
		static System.IO.MemoryStream stream = new System.IO.MemoryStream();
		static SoapFormatter xmlFormat = new SoapFormatter();

		public Operator(string name, int ImageIndex) : base(name, TTreeItemDataFlow.Blank, TTreeItemDataTypes.NoData, ImageIndex, false)
		{
			this.Name = name;
			// A blank placeholder text. The deserialization constructor falls back to the same
			// text when the stored comment is empty.
			Text = "           ";
			Konstruieren();
		}

		public Operator(SerializationInfo i, StreamingContext context) : base(i, context)
		{
			// ItemName has already been restored by the base constructor.
			Name = ItemName;
			inputs = i.GetInt32("inputs");
			Komentar = Text = i.GetString("Coment");
			if (Text == "")
				Text = "           ";

			OptionalItems = (ArrayList)i.GetValue("OptionalItems", typeof(ArrayList));

			// Called after OptionalItems is restored, so the popup menu and label styling are
			// rebuilt for the loaded item.
			Konstruieren();

			// A stream without the "IsExpandiert" key throws, and the catch keeps the default of
			// expanded.
			try
			{
				IsExpandiert = i.GetBoolean("IsExpandiert");
			}
			catch {	}

			if (IsExpandiert)
				Expand();
			else
				Collapse();
		}

        public void GetObjectData(SerializationInfo si, StreamingContext c)
		{
			base.GetObjectData(si, c);
			si.AddValue("inputs", inputs);
			si.AddValue("Coment", Komentar);
			si.AddValue("OptionalItems", OptionalItems);
			// Saves the node's live IsExpanded state rather than the fExpandiert field.
			si.AddValue("IsExpandiert", IsExpanded, typeof(bool));
		}

		/// <summary>
		/// Adds the comment and delete entries first, at positions 0 and 1, so subclass entries
		/// follow them. It also expands the node, colors it green and marks it as an operator.
		/// </summary>
		protected virtual void Konstruieren()
		{		
			popupMenu.MenuItems.Add (Form1.res.GetString("txt70"), new System.EventHandler (popupKomentar));
			popupMenu.MenuItems.Add (Form1.res.GetString("txt71"), new System.EventHandler (popupDelete));

			Expand();
			ForeColor = System.Drawing.Color.Green;
			IsOperator = true;
			label.Font = new System.Drawing.Font(label.Font, System.Drawing.FontStyle.Bold);
		}

		#region popupMenues

			protected virtual void popupAddInput(object sender, System.EventArgs e)
			{
				this.AddInput();
			}
		
			protected void popupDelete (object sender, System.EventArgs e)
			{
				this.Delete();
			}
		
		
			/// <summary>
			/// Works on the item under the cursor. If that is an operator or not an input, the user
			/// is asked, and on Yes the last child of the operator, or of the item's parent, is
			/// deleted instead.
			/// </summary>
			protected virtual void popupDeleteInput (object sender, System.EventArgs e)
			{
				#region TreeItem des RootItems ermitteln
				TreeItem rootItem;
				try
				{
					rootItem = iProgrammTeil.ItemUnterKursor;
					if (rootItem == null)
						return;
				}
				catch
				{
					return;
				}
				#endregion

				#region Rootitem ermitteln
				bool fIsOperand = rootItem is IOperator;
				if (fIsOperand || rootItem.DataFlow != TTreeItemDataFlow.Input)
				{
					if (MessageBox.Show(Form1.form, Form1.res.GetString("txt73"), Form1.res.GetString("txt74"),MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					{
						try
						{
							if (!fIsOperand)
								rootItem = rootItem.Parent as TreeItem;
							rootItem = (TreeItem)rootItem.LastNode;
						}
						catch
						{
							return;
						}
					}
					else
						return;
				}
				#endregion
					
				// At least two inputs are always kept, so a third input can be removed but no
				// further.
				if (inputs > 2)
				{
					OnBeforeChange(rootItem,
						new ItemChangedInfo(ItemChangedInfo.Art.Delete));
					rootItem.DeleteParameter();
					rootItem.Remove();
					inputs--;
					OnChanged(rootItem,
						new ItemChangedInfo(ItemChangedInfo.Art.Delete));
				}
				// Menu states are refreshed even when nothing was removed. For example, at 2
				// inputs the delete entry is disabled, and below 31 the add entry stays enabled.
				popupMenu.MenuItems[InputDelIndex].Enabled = inputs > 2;
				popupMenu.MenuItems[InputDelIndex-1].Enabled = inputs < 31;
			}

			protected void popupViewOptionalMenuItems(object sender, System.EventArgs e)
			{
				// HideOptional returns true when it could not hide the items, so the entry stays
				// checked.
				if (ViewOptionalMenuItems.Checked)
					ViewOptionalMenuItems.Checked = HideOptional();
				else
				{
					ViewOptionalMenuItems.Checked = true;
					ShowOptional();
				}
			}

			protected void popupKomentar(object sender, System.EventArgs e)
			{
				this.SetText(Form1.res.GetString("txt72"));
				// The comment takes whatever Text holds after SetText.
				this.Komentar = this.Text;
			}

		#endregion

		public override ContextMenu GetPopupMenu()
		{
			// Outside Programieren mode an empty menu is returned, so no editing entries are
			// offered.
			if (GetProgModus() == Form1.ProgModus.Programieren)
				return popupMenu;
			else
				return new ContextMenu();
		}

		public override void AnzeigeAktualisieren(bool textAktualisieren)
		{
		}

		public virtual void AddToProgrammTeil(IProgrammTeil programmView, TreeItem dropItem)
		{
			OnBeforeChange(this,
				new ItemChangedInfo(ItemChangedInfo.Art.Add));
			
			// Children saved in nodeList (for example by Clone) are reattached when the node has
			// none yet.
			if (Nodes.Count == 0 && nodeList != null && nodeList.Count > 0)
			{
				foreach (TreeItem item in nodeList)
					Nodes.Add (item);
			}

			if (programmView != null)
			{
				IOperator insertOP = null;
				// The operator goes in front of the drop target's operator at that operator's
				// Index, and is appended when there is no target or it has no operator.
				if (dropItem != null)
				{
					if (dropItem.IsOperator)
						insertOP = dropItem as IOperator;
					else
						insertOP = dropItem.GetOperator();

					if (insertOP != null)
						programmView.NODES.Insert(insertOP.Index, this);
					else
						programmView.NODES.Add (this);	
				}
				else
				{
					try
					{
						programmView.NODES.Add (this);	
					}
					catch(Exception)
					{}
				}

				
				(programmView as ProgrammView).Controls.Add(label);
				
				// The operator's label and each child's label are added to the view's Controls,
				// which assumes the view is a ProgrammView.
				foreach(TreeItem item in Nodes)
					(programmView as ProgrammView).Controls.Add(item.label);
			}

			OnChanged(this, new ItemChangedInfo(ItemChangedInfo.Art.Add));
		}

		/// <summary>
		/// Same child restoration as AddToProgrammTeil, but with no notifications or labels. A
		/// negative index appends.
		/// </summary>
		public virtual void AddToProgramm(CProgramm programm, int index)
		{

			if (Nodes.Count == 0 && nodeList != null && nodeList.Count > 0)
			{
				foreach (TreeItem item in nodeList)
					Nodes.Add (item);
			}

			if (programm != null)
			{
				if (index >= 0)
					programm.NODES.Insert(index, this);
				else
					try
					{
						programm.NODES.Add (this);	
					}
					catch(Exception)
					{}
			}
		}

		public virtual Merker[] GetInternalMerkers()
		{
			return null;
		}
	
		protected virtual void AddInput()
		{
		}

		/// <summary>
		/// Calls the virtual AddInput Anzahl times. The base version does nothing, so the effect
		/// depends on the subclass.
		/// </summary>
		public void AddInput(int Anzahl)
		{
			for (int i=0; i<Anzahl; i++)
				AddInput();
		}

		protected void AddInput(TreeItem item)
		{
			// The item is added only while inputs is at most 31. It is refreshed, and the menu
			// states updated, whether or not it was added.
			if (inputs <= 31)
			{
				OnBeforeChange(this,
					new ItemChangedInfo(ItemChangedInfo.Art.Add));
				Nodes.Add (item);
				TreeView.Controls.Add(item.label);
				inputs++;
				OnChanged(this,
					new ItemChangedInfo(ItemChangedInfo.Art.Add));
			}
		
			item.AnzeigeAktualisieren(true);
		
			popupMenu.MenuItems[InputDelIndex].Enabled = inputs > 2;
			popupMenu.MenuItems[InputDelIndex-1].Enabled = inputs < 31;
		}

		public virtual void Delete()
		{
			Delete(true);
		}

		public virtual void Delete(bool fFragen)
		{
			// While the question is open, the operator is marked with " <--" and a peach
			// background. Both are reset afterwards, whichever answer was given.
			Text = " <--";
			this.BackColor = System.Drawing.Color.PeachPuff;
			this.Expand();

			// No question is asked when confirmation is turned off in the options or fFragen is
			// false.
			if ((!EvtaVel.Form1.optionen.LoeschenBestaetigen) || !fFragen || 
				MessageBox.Show(Form1.form, Form1.res.GetString("txt75"), Form1.res.GetString("txt76"),MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				Deleteing();
			}
			this.BackColor = System.Drawing.Color.White;
			Text = Komentar;
		}

		/// <summary>
		/// Runs between BeginUpdate and EndUpdate. The view is told and parameters and labels are
		/// cleared before OnChanged, and the node is removed from the tree only after that
		/// notification.
		/// </summary>
		protected virtual void Deleteing()
		{
			ProgrammView form = TreeView as ProgrammView;
			form.BeginUpdate();

			OnBeforeChange(this,
				new ItemChangedInfo(ItemChangedInfo.Art.Delete));
			form.OperatorDeleted(this);
			foreach (TreeItem item in Nodes)
				item.DeleteParameter();
			foreach (TreeItem item in Nodes)
				TreeView.Controls.Remove(item.label);
			if (ExSelected == this)
				ExSelected = null;
			OnChanged(this,
				new ItemChangedInfo(ItemChangedInfo.Art.Delete));
			Remove();
			form.EndUpdate();
			form.ControlsAktualisieren();

		}


		public void ChangeModus (Form1.ProgModus mod) 
		{
			foreach(TreeItem tree in Nodes)
				tree.ChangeModus(mod);
		}

		public virtual int GetVersion () 
		{
			return 0;
		}

		/// <summary>
		/// Sums GetProgrammLength of every operator before this one in the view. For example,
		/// predecessors of lengths 8 and 11 give 19. Every node is assumed to be an IOperator.
		/// </summary>
		public int CalculateProgrammIndex() 
		{
			int ret = 0;
			IProgrammTeil prog = this.TreeView as ProgrammView;
			
			foreach (IOperator op in prog.NODES) 
			{
				if (op == this) 
				{
					break;
				}
				ret += op.GetProgrammLength();
				
				
			}
			
			return ret;
		}
		/// <summary>
		/// Two header words, three words per parameter, plus the ID's empty words. For example, 1
		/// output, 2 inputs and no empty words give 2 + 3 + 6 = 11.
		/// </summary>
		public virtual int GetProgrammLength()
		{
			return 2 + 3*GetNrOutputs() + 3*GetNrInputs() + EvtaVel.Abarbeitung.GetNrEmptyWords((ushort)GetID());
		}

		public override ushort[] Make()
		{
			int NrEmptyWords = (int)EvtaVel.Abarbeitung.GetNrEmptyWords((ushort)GetID());
			ushort[] res = new ushort[GetProgrammLength()];
				
			if (res.Length > 0)
			{
				// Bits 0–5 hold the ID, bits 6 and up the output count, and bits 11 and up the
				// input count. For example, ID 5 with 1 output and 2 inputs gives 5 + 64 + 4096 =
				// 4165. Word 1 is left at 0.
				res[0] = (ushort)((GetID() & 0x3f));
				res[0] |= (ushort) (GetNrOutputs() << 6);
				res[0] |= (ushort)(GetNrInputs() << 11);
			}
				
			ushort[] trv;
			for (int i=0; i<GetNrOutputs()+GetNrInputs(); i++)
			{
				TreeItem node;
				// Indices past Nodes are taken from OptionalItems in order, so hidden optional
				// parameters are still encoded.
				if (i < Nodes.Count)
					node = Nodes[i] as TreeItem;
				else
					node = OptionalItems[i - Nodes.Count] as TreeItem;
				
				trv = node.Make();
				// Markers are tracked on the shared operand objects. A write to an already
				// initialized marker reports a multiple-write error. A read of an uninitialized
				// marker reports an error, and an InOut counts as a write after its read.
				if (node.operand is Merker)
				{
					if (node.DataFlow == TTreeItemDataFlow.Output)
					{
						if ((node.operand as Merker).Initialisiert)
						{
							(node.operand as Merker).MerfachBeschrieben = true;
							AddError(Form1.res.GetString("txt149").Replace("\\n", "\n"), false, (iProgrammTeil as object), MacroKopieVom, node.MacroKopieVom);
						}
						(node.operand as Merker).Initialisiert = true;
					}
					else
					{
						if (!(node.operand as Merker).Initialisiert)
							AddError(Form1.res.GetString("txt77"), false, (iProgrammTeil as object), MacroKopieVom, node.MacroKopieVom);
						if (node.DataFlow == TTreeItemDataFlow.InOut)
							(node.operand as Merker).Initialisiert = true;
					}
				}

				// Each hardware output may be written by only one parameter. Any later writer gets
				// an error.
				if (node.operand.IsHardwareOperand && node.DataFlow == TTreeItemDataFlow.Output)
				{
					if ((node.operand as HardwareOperand).AusgangBeschrieben)
					{
						AddError(Form1.res.GetString("txt153").Replace("\\n", "\n"), false, (iProgrammTeil as object), MacroKopieVom, node.MacroKopieVom);
					}
					else
					{
						(node.operand as HardwareOperand).AusgangBeschrieben = true;
					}
					
				}

				// Each parameter takes three words starting at 2 + 3i, so the second parameter
				// lands at offset 5.
				trv.CopyTo(res, 2+i*3);
			}

			return res;
		}

		/// <summary>
		/// When one side is a constant and the other has an operand, the constant must lie in the
		/// other operand's value range. Otherwise MeldeFehler is called with the constant item
		/// first.
		/// </summary>
		protected void CheckWertebereich(IOperator parent, TreeItem item1, TreeItem item2)
		{
			if (item2.operand.art == Operand.Art.Konstante && item1.operand.art != Operand.Art.Nichts  && !item1.operand.wertebereich.Contains(item2.operand.Wert))
				MeldeFehler(item2, item1);
			else if (item1.operand.art == Operand.Art.Konstante && item2.operand.art != Operand.Art.Nichts && !item2.operand.wertebereich.Contains(item1.operand.Wert))
				MeldeFehler(item1, item2);
		}

		protected void MeldeFehler(TreeItem item1, TreeItem item2)
		{
			// The format receives, in this order, the constant's value, the other operand's name,
			// and its range minimum and maximum.
			string szFormat = Form1.res.GetString("txt146").Replace("\\n", "\n");
			string szMeldung = String.Format(szFormat, item1.operand.Wert.ToString(), item2.operand.Name, item2.operand.wertebereich.min.ToString(), item2.operand.wertebereich.max.ToString());
			AddError(szMeldung, false, (iProgrammTeil as object) , MacroKopieVom, item1.MacroKopieVom);
		}

		/// <summary>
		/// Null entries are skipped. The others become children and get their labels added to the
		/// view.
		/// </summary>
		protected void ShowOptional()
		{
			foreach(TreeItem item in OptionalItems)
				if (item != null)
				{
					Nodes.Add(item);
					TreeView.Controls.Add(item.label);
				}
		}

		protected bool HideOptional()
		{
			// Hiding is refused when any optional item has an operand, and true is returned
			// meaning the items are still shown.
			foreach (TreeItem item in OptionalItems)
				if (item.operand.art != Operand.Art.Nichts)
					return true;
			foreach(TreeItem item in OptionalItems)
			{
				try
				{
					Nodes.Remove(item);
				}
				catch
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Reads one operand per child from slots index+2, index+5 and so on. For example, with
		/// index 10 and two children the slots are 12 and 15, and optional items start at 18. A
		/// constant read for a time item gets the unit "s".
		/// </summary>
		public virtual void OperandItemsFromArrays(IProjekt prj, UInt16[] programm, UInt32[] konstanten, int index)
		{
			int i = 2;
			Operand operand;
			foreach(TreeItem item in Nodes)
			{
				operand = OperatorList.GetOperand(programm, konstanten, index+i, prj);
				if (item is TimeTreeItem && operand is Konstante)
					operand.Wert.Einheit = new CEinheit("s");
				if (operand != null)
					item.SetOperand(operand);
				
				i += 3;
			}
			
			int count = i;
			// Any operand found in an optional slot switches the optional display on, and the
			// optional items are then appended and filled from those same slots.
			foreach(TreeItem item in OptionalItems)
			{
				if (OperatorList.GetOperand(programm, konstanten, index+count, prj) != null)
				{
					ViewOptionalMenuItems.Checked = true;
					break;
				}
				count += 3;
			}
					

			if ((ViewOptionalMenuItems != null) && ViewOptionalMenuItems.Checked)
			{
				foreach(TreeItem item in OptionalItems)
				{
					Nodes.Add(item);
					operand = OperatorList.GetOperand(programm, konstanten, index+i, prj);
					if (operand != null)
						item.SetOperand(operand);
				
					i += 3;
				}
			}
		}
		public override void SelectionChanged(bool Selected)
		{
			// Only selection events are handled. The previous holder is told it lost selection,
			// context help is shown, and this operator becomes ExSelected.
			if (Selected == true)
			{
				if (ExSelected != null)
				{
					if (Selected == true) ExSelected.SelectionChanged(false);
				}
				Form1.form.KontextHilfeAnzeigen(this);
				OperatorenViewContent.ResetLastSelectedItem();
				
				ExSelected = this;
			}
		}

		#region Clone()
		public virtual object Clone(bool macroCopie)
		{			
			// Snapshots the children into nodeList before serializing. When Nodes is empty, an
			// existing nodeList is copied into a new list so the clone does not share the same
			// list object.
			if (Nodes.Count != 0)
			{
				nodeList = new ArrayList();
				
				foreach(TreeItem item in Nodes)
				{
					nodeList.Add(item);
				}
			}
			else if (nodeList != null && nodeList.Count != 0)
			{
				ArrayList arList = new ArrayList();
				foreach(TreeItem item in nodeList)
				{
					arList.Add(item);
				}
				nodeList = arList;
			}
			else
			{
				nodeList = new ArrayList();
			}

			// The shared stream is rewound before writing and emptied after reading.
			stream.Position = 0;
			xmlFormat.Serialize (stream, this);
			stream.Position = 0;
			IOperator item1 = (IOperator) xmlFormat.Deserialize(new System.IO.MemoryStream(stream.ToArray())); // Mono schließt den gelesenen Strom
			item1.Deserialisierung();
			
			// Hardware operands are put back by reference, so the clone's matching children share
			// the original hardware operand objects rather than deserialized copies.
			for(int index = 0; index < Nodes.Count; index++)
			{
				if ((Nodes[index] as TreeItem).operand.IsHardwareOperand)
					if (index < item1.Nodes.Count)
						(item1.Nodes[index] as TreeItem).operand = (Nodes[index] as TreeItem).operand;
			}
			stream.SetLength(0);
			
			// A macro copy records the operator it was copied from, which Make passes on when
			// reporting errors.
			if (macroCopie)
				(item1 as Operator).MacroKopieVom = this;
			
			return (object)item1;
		}
		#endregion

		public override void AfterLabelEdit(NodeLabelEditEventArgs e)
		{
			// Editing the label updates both the shown text and the stored comment.
			Komentar = Text = e.Label;
		}

		public virtual bool IsMacroAufruf
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Replaces macro-input operands using a 1-based Index, so Index 2 takes operandList[1]. An
		/// Index past the list leaves the operand unchanged, while Index 0 reaches operandList[-1],
		/// throws, and gets an empty Nichts operand.
		/// </summary>
		public void ReplaceMacroParameter(System.Collections.Generic.List<Operand> operandList)
		{
			foreach (TreeItem item in Nodes)
			{
				if (item.operand.art == Operand.Art.MacroEingang)
				{
					try
					{
						if ((item.operand as MacroInputOperand).Index-1 < operandList.Count)
							item.operand = operandList[(item.operand as MacroInputOperand).Index - 1];
					}
					catch (System.Exception)
					{
						item.operand = new Operand("", Operand.Art.Nichts);
					}
				}
			}
		}


		/// <summary>
		/// Clears every child whose macro input has the given name.
		/// </summary>
		public void Delete_MacroInputOperand(string sOperandName)
		{
			foreach (TreeItem item in Nodes)
			{
				if (item.operand.art == Operand.Art.MacroEingang && item.operand.Name == sOperandName)
					item.DeleteParameter();
			}
		}


		/// <summary>
		/// A WertIndex past Nodes is looked up in OptionalItems with the same, unshifted value.
		/// Null is returned when it is beyond both lists.
		/// </summary>
		public TreeItem GetTreeItem (int WertIndex)
		{
            if (WertIndex < this.Nodes.Count)
            {
                return Nodes[WertIndex] as TreeItem;
            }
            else if (WertIndex < this.OptionalItems.Count)
            {
                return OptionalItems[WertIndex] as TreeItem;
            }
            return null;
        }


		#region Eigenschaften des IOperator interfaces

		/// <summary>
		/// Explicit interface members forwarding to the TreeNode's own Name, Nodes and Index.
		/// </summary>
		string IOperator.Name 
		{get{return this.Name;}}
		TreeNodeCollection IOperator.Nodes
		{get{return this.Nodes;}}
		int IOperator.Index
		{get{return this.Index;}}
		#endregion
	}
}
