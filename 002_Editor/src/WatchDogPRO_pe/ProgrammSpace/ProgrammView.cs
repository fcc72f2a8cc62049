/*
 * Holds a program as a WinForms TreeView whose top-level nodes are operators and whose child items
 * carry operands, and lets the user edit it by drag and drop, clipboard, keys, label editing and
 * context menus. New operators pass through AddOperator and GetOperand, which rebind hardware
 * operands, Merker and constants to instances owned by the current project, while merkerList
 * collects this view's Merker. Edits raise BeforeChange and Changed, and drags share state with
 * the main form through the static Form1.DragedItem. BeginUpdateEx and EndUpdateEx defer the
 * redrawing of embedded controls until an update batch ends, and scrolling hides those controls
 * until a short timer redraws them. Serialization stores only the name, the node list and the
 * project, so Deserialisierung must run afterwards to rebuild the nodes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using WeifenLuo.WinFormsUI.Docking;
using EvtaVel;

namespace ProgrammSpace
{
	[Serializable]
	public class ProgrammView : System.Windows.Forms.TreeView, IProgrammTeil, System.Runtime.Serialization.ISerializable, EvtaVel.IMakeError_Behandlung
	{
		#region Declarations
		/// <summary>
		/// Scroll bar selectors for GetScrollPos, followed by the window message numbers that
		/// WndProc compares against m.Msg.
		/// </summary>
		private const int SB_HORZ = 0;
		private const int SB_VERT = 1;
		private const int WM_VSCROLL = 277;
		private const int WM_HSCROLL = 276;
		
		private const int WM_MOUSEWHEEL = 522;

		private const int WM_PAINT = 15;
		private const int WM_PRINTCLIENT = 792;
		private const int WM_ERASEBKGND = 20;

		/// <summary>
		/// True only between a BeginUpdateEx call that started a batch and its matching
		/// EndUpdateEx; while it is set, expand and collapse merely record fControlsAktualisieren.
		/// </summary>
		private bool IsUpdating = false;
		/// <summary>
		/// Overridable list view of the nodes; GetOperator, GetOperatorCount, GetProgrammIndex and
		/// GetProgrammLength read it, while most other members iterate Nodes directly.
		/// </summary>
		public virtual System.Collections.IList NODES
		{ 
			get {return this.Nodes;}
		}

		protected IProjekt projekt;
		/// <summary>
		/// Truncated tick count of the last drag auto-scroll step; OnDragOver allows one step per
		/// 2,000,000 ticks, which is 0.2 seconds.
		/// </summary>
		protected uint TicksBeimLetztenScroll = 0;
		[DllImport("user32.dll")]
		static extern int GetScrollPos(int hWnd, int nBar);

		public enum TWertAktualisierungen
		{
			All,
			Operator,
		}

		public event EvtaVel.Form1.OnStatusBarMessageEventHandler OnStatusBarMessage;
		public event EvtaVel.ItemChangeEvntHandler BeforeChange;
		public event EvtaVel.ItemChangeEvntHandler Changed;

		/// <summary>
		/// Filled from the serialized "Code" entry and by AddOperator, which adds each operator at
		/// most once; OperatorDeleted removes entries, and Deserialisierung walks it to rebuild the
		/// tree.
		/// </summary>
		protected System.Collections.ArrayList operatorList = new System.Collections.ArrayList();
		/// <summary>
		/// Last thumb position seen by WndProc; starts at -1 so the first thumb message always
		/// differs, because masked positions lie between 0 and 255.
		/// </summary>
		private int ScrollLeistePos = -1;
		/// <summary>
		/// X coordinate of the last mouse down; OnDoubleClick ignores double-clicks left of the
		/// selected node's bounds.
		/// </summary>
		protected int ClickPointX;
		/// <summary>
		/// Error shown last; its item gets its normal display back when the next error is shown or
		/// the selection changes.
		/// </summary>
		protected CMakeError lastError;
		/// <summary>
		/// Node where the current drag started; null means the dragged object came from outside,
		/// which turns a drop into an add or a copy.
		/// </summary>
		public TreeItem DragedItemSource;
		private System.ComponentModel.IContainer components;
		
		protected ContextMenu contextMenu1;
		protected ContextMenu RechteMaustasteContextMenu;
		private System.Windows.Forms.Timer RenameTimer;
		private System.Windows.Forms.Timer IZeitFunktionTimer;
		private System.Windows.Forms.Timer scrollTimer;

		private TreeItem _itemUnterKursor = null;
		public TreeItem ItemUnterKursor
		{
			get {return this._itemUnterKursor;}
			set {this._itemUnterKursor = value;}
		}

		public static TWertAktualisierungen wertAktualiesierung;
		[NonSerialized]
		protected System.Collections.Generic.List<Merker> merkerList = new System.Collections.Generic.List<Merker>();
		/// <summary>
		/// Node under the cursor at the moment of the drop, kept so the right-button menu handlers
		/// can finish the drop after the menu closes.
		/// </summary>
		protected TreeItem DropDestination;
		/// <summary>
		/// Records whether the last mouse down used the right button; OnDragDrop then asks for move
		/// or copy through a menu instead of dropping at once.
		/// </summary>
		bool fMouseRightButton = false;
		bool fWarteAufEdit = false; //Wurde auf RenameTimer.Start() gewartet, was dann auf BeginEdit() führt?
		private bool fScrolling = false;
		/// <summary>
		/// Set when a collapse or expand happened during an update batch, so that EndUpdateEx
		/// redraws the embedded controls exactly once.
		/// </summary>
		private bool fControlsAktualisieren = false;

		#endregion
		#region Konstruktor/Destruktor
		
		public ProgrammView()
		{
      InitializeComponent();
		}

    /// <summary>
    /// Builds the general menu with collapse all and expand all, and the move, copy and cancel menu
    /// shown after a right-button drop; Name sets Control.Name, which ToString and
    /// IProgrammTeil.Name return.
    /// </summary>
    public ProgrammView(IProjekt prj, string Name)
    {
      InitializeComponent();

			this.projekt = prj;
			contextMenu1.MenuItems.Add(new MenuItem(Form1.res.GetString("txt24"), new System.EventHandler(AllesKolabieren_Activate)));
			contextMenu1.MenuItems.Add(new MenuItem(Form1.res.GetString("txt25"), new System.EventHandler(AllesExpandieren_Activate)));

			RechteMaustasteContextMenu.MenuItems.Add(new MenuItem(Form1.res.GetString("txtMove"), new System.EventHandler(RechteMaustasteContextMenuMove)));
			RechteMaustasteContextMenu.MenuItems.Add(new MenuItem(Form1.res.GetString("txtCopy"), new System.EventHandler(RechteMaustasteContextMenuCopy)));
			RechteMaustasteContextMenu.MenuItems.Add(new MenuItem("-"));
			RechteMaustasteContextMenu.MenuItems.Add(new MenuItem(Form1.res.GetString("txtCancel"), new System.EventHandler(RechteMaustasteContextMenuCancel)));
			this.Name = Name;
    }

		/// <summary>
		/// Finishes the pending right-button drop as a move, then clears both the shared drag
		/// object and the source so a later drag starts empty.
		/// </summary>
		protected void RechteMaustasteContextMenuMove(object sender, System.EventArgs e)
		{
			DragDropHilfsfunktion(Form1.DragedItem, DragedItemSource, DropDestination, true);
			Form1.DragedItem = this.DragedItemSource = null;
		}

		protected void RechteMaustasteContextMenuCopy(object sender, System.EventArgs e)
		{
			DragDropHilfsfunktion(Form1.DragedItem, DragedItemSource, DropDestination, false);
			Form1.DragedItem = this.DragedItemSource = null;
		}

		/// <summary>
		/// Cancel only clears the drag state; nothing in the tree changes.
		/// </summary>
		protected void RechteMaustasteContextMenuCancel(object sender, System.EventArgs e)
		{
			Form1.DragedItem = this.DragedItemSource = null;
		}

		/// <summary>
		/// Restores name, operator list and project before the controls exist; no tree nodes are
		/// created here, and an empty stored name is replaced by the resource default.
		/// </summary>
		public ProgrammView(System.Runtime.Serialization.SerializationInfo i, System.Runtime.Serialization.StreamingContext context)
		{
			this.Name = i.GetString("Name");
			if (this.Name == "") this.Name = Form1.res.GetString("txtProgramm");
			operatorList = (System.Collections.ArrayList)i.GetValue("Code", typeof(System.Collections.ArrayList));
			projekt = (IProjekt)i.GetValue("prj", typeof(CProjekt));
			InitializeComponent();
			contextMenu1.MenuItems.Add(new MenuItem(Form1.res.GetString("txt24"), new System.EventHandler(AllesKolabieren_Activate)));
			contextMenu1.MenuItems.Add(new MenuItem(Form1.res.GetString("txt25"), new System.EventHandler(AllesExpandieren_Activate)));

			RechteMaustasteContextMenu.MenuItems.Add(new MenuItem(Form1.res.GetString("txtMove"), new System.EventHandler(RechteMaustasteContextMenuMove)));
			RechteMaustasteContextMenu.MenuItems.Add(new MenuItem(Form1.res.GetString("txtCopy"), new System.EventHandler(RechteMaustasteContextMenuCopy)));
			RechteMaustasteContextMenu.MenuItems.Add(new MenuItem("-"));
			RechteMaustasteContextMenu.MenuItems.Add(new MenuItem(Form1.res.GetString("txtCancel"), new System.EventHandler(RechteMaustasteContextMenuCancel)));
		}

		/// <summary>
		/// AddOperator finds each operator already in operatorList and so never adds to the list
		/// being iterated; fDeserialisierung true makes it register stored Merker with the project
		/// instead of creating copies.
		/// </summary>
		public virtual void Deserialisierung()
		{
			foreach (IOperator op in this.operatorList)
			{
				op.Deserialisierung();
				this.AddOperator(op, null, true);
			}
    }

		public virtual void Initialisierung()
		{
			foreach(TreeItem item in Nodes)
				item.Initialisierung();
		}

		/// <summary>
		/// Stores the current node order through ToArray rather than operatorList, so moves made in
		/// the tree are kept.
		/// </summary>
		public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext c)
		{
			si.AddValue("Name", this.Name);
			si.AddValue("Code", this.ToArray());
			si.AddValue("prj", projekt);
		}

		protected void AllesKolabieren_Activate(object sender, System.EventArgs e)
		{
			// Batching makes every collapse only set fControlsAktualisieren; EndUpdateEx then
			// redraws the embedded controls once.
			bool IsUpdatingDone = BeginUpdateEx();

			//Knoten-"Cursor" wird nach oben gesetzt
			if (this.Nodes.Count > 0)
				this.SelectedNode = this.Nodes[0];

			this.CollapseAll();

			EndUpdateEx(IsUpdatingDone);
		}

		protected void AllesExpandieren_Activate(object sender, System.EventArgs e)
		{
			bool IsUpdatingDone = BeginUpdateEx();

			this.ExpandAll();

			EndUpdateEx(IsUpdatingDone);
		}
		#endregion

		/// <summary>
		/// Returns the first top-level macro call whose name matches, or null when none does.
		/// </summary>
		public IOperator FindMacro(string Name)
		{
			foreach (IOperator op in this.Nodes)
			{
				if (op.IsMacroAufruf && op.Name == Name)
					return op;
			}
			return null;
		}

		public virtual IOperator GetOperator(int index)
		{
			return GetOperator(index, false);
		}

		/// <summary>
		/// With fNurFunktionen the index counts only operators with a program length above zero;
		/// for lengths 4, 0 and 6, index 1 returns the third node, and an index past the last
		/// counted one throws. Otherwise NODES is indexed directly.
		/// </summary>
		public virtual IOperator GetOperator(int index, bool fNurFunktionen)
		{
			if (fNurFunktionen)
			{
				int count = 0;
				foreach (IOperator op in this.NODES)
				{
					if (op.GetProgrammLength() > 0)
					{
						if (count == index)
							return op;
						count++;
					}
				}
				throw new Exception("Function not found!");
			}
			return this.NODES[index] as IOperator;
		}

		public System.Collections.ArrayList ToArray()
		{
			System.Collections.ArrayList ops = new System.Collections.ArrayList();
			ops.AddRange(this.Nodes);
			return ops;
		}

		/// <summary>
		/// Resets the static selection holders of Operator and Operand, removes embedded controls
		/// while ignoring exceptions, then removes all nodes inside one BeginUpdate/EndUpdate pair.
		/// </summary>
		public void Clear()
		{
			this.BeginUpdate();
			Operator.ExSelected = null;
			Operand.ExSelected = null;
			try 
			{
				this.Controls.Clear();
			} catch(Exception){}
			Nodes.Clear();
			this.EndUpdate();
		}

		/// <summary>
		/// Adds an operator at zielItem and then rebinds every parameter to this project: hardware
		/// operands go to the module with the same GrID and value index, Merker are found by name
		/// or newly created, and any other operand passes through GetOperand. Parameters left
		/// without an operand are cleared. BeforeChange and Changed enclose only the insertion, not
		/// the rebinding.
		/// </summary>
		public virtual void AddOperator(IOperator Operator, TreeItem zielItem, bool fDeserialisierung)
		{
			this.OnBeforeChange(this, new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Add));
			if (!operatorList.Contains(Operator))
				operatorList.Add(Operator);

			Operator.AddToProgrammTeil(this, zielItem);
			this.OnChanged(this, new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Add));

			foreach(TreeItem item in Operator.Nodes)
			{
				Operand operand1 = item.operand;
				if (item.operand.IsHardwareOperand)
				{
					// A hardware operand whose module is missing from the project loses its
					// parameter, and operand1 still holds the old operand.
					HardwareSpace.IModul modul1 = projekt.FindModul(((HardwareOperand)item.operand).modul.GetGrID());
					if (modul1 != null)
						operand1 = modul1.GetOperand(((HardwareOperand)item.operand).WertIndex);
					else
						item.DeleteParameter();
				}

				if (item.operand.art == Operand.Art.Merker)
				{
					IProjekt prj = GetProjekt();
					// Deserialized Merker are registered as they are; on other insertions a Merker
					// of the same name is reused, otherwise a new one is created and copied from
					// the original, and running out of Merker leaves operand1 null.
					if (fDeserialisierung)
					{
						if (prj != null) prj.AddMerker(this, operand1 as Merker);
					} else
					{
						Merker m = item.operand as Merker;
						Merker neuerMerker = null;

						if (projekt != null) 
							neuerMerker = projekt.FindMerker(m.Name);
						if (neuerMerker == null)
						{
							try
							{
								if (prj != null) 
								{
									neuerMerker = prj.NewMerker();
									prj.AddMerker(this, neuerMerker);
								}
							} catch (Merker.NoMoreMerkerException){}
							if (neuerMerker != null)
								neuerMerker.Copy(m);
						}
					
						operand1 = neuerMerker;
					}
				}
				// Only on live insertions is the operand mapped once more through GetOperand,
				// which also creates fresh constants and adds Merker to merkerList.
				if (!fDeserialisierung && operand1 != null) 
					operand1 = GetOperand(operand1);
				if (operand1 != null) 
					item.SetOperand(operand1);
				else item.DeleteParameter();
			}
		}

		/// <summary>
		/// Removes the operator only from operatorList; the tree node is not touched here.
		/// </summary>
		public void OperatorDeleted(IOperator op)
		{			
			this.operatorList.Remove(op);
		}

		/// <summary>
		/// Only ever clears Digital, never sets it: a Merker written by an analog output or in-out
		/// item, or assigned from a non-digital source, becomes analog.
		/// </summary>
		public void SetMerkerFlags()
		{
			foreach(IOperator op in Nodes)
			{
				foreach(TreeItem item in op.Nodes)
				{
					if (item.operand is Merker)
					{
						Merker m = item.operand as Merker;
						if (item.DataFlow == TreeItem.TTreeItemDataFlow.Output || item.DataFlow == TreeItem.TTreeItemDataFlow.InOut)
						{
							if (item.DataType == TreeItem.TTreeItemDataTypes.Analog)
							{
								m.Digital = false;
							}
						}
					}
				}

				// For an assignment, Nodes[0] is the target and Nodes[1] the source; digital
				// inputs and outputs leave the flag unchanged, constants and Merker clear it only
				// when not digital, and every other operand kind clears it.
				if (op is Zuweisung && ((TreeItem)op.Nodes[0]).operand is Merker)
				{
					Merker m = ((TreeItem)op.Nodes[0]).operand as Merker;
					switch(((TreeItem)op.Nodes[1]).operand.art)
					{
						case Operand.Art.DigitalAusgang:
						case Operand.Art.DigitalEingang: break;
						case Operand.Art.Konstante:
							if (!((Konstante)((TreeItem)op.Nodes[1]).operand).IsDigital()) 
								m.Digital = false; break;
						case Operand.Art.ProgrammKonstante:
							if (!((ProgrammKonstante)((TreeItem)op.Nodes[1]).operand).IsDigital()) 
								m.Digital = false; break;
						case Operand.Art.Merker:
							if (!((Merker)((TreeItem)op.Nodes[1]).operand).Digital)
								m.Digital = false; break;
						default: m.Digital = false; break;
					}
				}
			}

		}

		/// <summary>
		/// Restores the normal display of the previous error item, shows the balloon of the new
		/// error at its sub-item or else its base item, and closes the auto-hidden warnings pane
		/// when the error item lies at or below that pane's top edge.
		/// </summary>
		public void MakeErrorBehandlung(object sender, CMakeError error)
		{
			//Der Fehler wird beim letzen Aufruf als normaler Text angezeigt
			if (lastError != null && lastError.SubErrorItem != null)
				(lastError.SubErrorItem as TreeItem).AnzeigeAktualisieren(true);
    
			TreeItem title;
			if (error.SubErrorItem != null)
			{
				title = error.SubErrorItem as TreeItem;
				error.ShowBaloon();
			}
			else
			{
				title = error.BaseErrorItem as TreeItem;
				error.ShowBaloon();
			}

			//Sicherstellen, dass die Warning-Ansicht nicht reinscrollt
			WarningsViewContent wvc = sender as WarningsViewContent;
			if (title != null) 
			{
				Rectangle rect = wvc.Parent.Parent.Bounds;
				if (rect.Y <= title.Bounds.Y)
					Form1.form.dockPanel1.ActiveAutoHideContent = null;
			}

			lastError = error;
		}

		/// <summary>
		/// Drags start only in programming mode; in other modes a status bar message names the
		/// current mode and nothing is dragged.
		/// </summary>
		protected override void OnItemDrag(ItemDragEventArgs e)
		{
			base.OnItemDrag (e);
			if (this.GetProjekt().progModus != Form1.ProgModus.Programieren)
			{
				if (OnStatusBarMessage != null)
					OnStatusBarMessage(this, String.Format(Form1.res.GetString("txt53"), this.GetProjekt().progModus.ToString()));
				return;
			}

			DragedItemSource = (TreeItem)e.Item;
			if (DragedItemSource is IOperator)
			{
				Form1.DragedItem = DragedItemSource;
				// The drag data is only the operator's name; the object itself travels through
				// Form1.DragedItem.
				this.DoDragDrop((Form1.DragedItem as IOperator).GetName(), DragDropEffects.Copy | DragDropEffects.Move);
			}
			else
			{
				// DragedItem is set to the operand even when no drag starts, which happens for a
				// null operand or an empty parameter.
				Form1.DragedItem = ((TreeItem)e.Item).operand;
				if (((TreeItem)e.Item).operand != null && (Form1.DragedItem as Operand).art != Operand.Art.Nichts)
					this.DoDragDrop((Form1.DragedItem as Operand).Name, DragDropEffects.Copy | DragDropEffects.Move);
			}
		}

		protected override void OnDragEnter(DragEventArgs e)
		{
			base.OnDragEnter (e);
			// Every drag starts as a copy; OnDragOver refines the effect on each move.
			e.Effect = DragDropEffects.Copy;
		}

		/// <summary>
		/// Scrolls the tree so the drop target stays visible, then chooses the drop effect:
		/// operators move within the tree and copy otherwise, while operands move or copy only onto
		/// compatible parameters.
		/// </summary>
		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver (e);

			// convert location to client coordinates
			Point tmpPoint = new Point(e.X, e.Y);
			tmpPoint = PointToClient(tmpPoint);

			TreeItem LocationNode = (TreeItem)GetNodeAt(tmpPoint);

			if ((uint)System.DateTime.Now.Ticks - this.TicksBeimLetztenScroll > 2000000)
			{
				//so langsam darf ein Benutzer normalerweise nicht die Maustaste bewegen, dass er ein Scrolling verhindert
				//andererseits aber brauch ein schnell angefahrenes Ziel ein bischen Zeit, um gescrollt zu werden, ohne dass der Benutzer ein Objekt unbeabsichtigt verschiebt
				TicksBeimLetztenScroll = (uint)System.DateTime.Now.Ticks;		
				
				//Versuch, beim Verschieben eines Objekts das Ziel sichtbar zu halten, indem gescrollt wird
				if (LocationNode != null)
				{
					TreeNode tmpNode;
					if (LocationNode.Parent != null)
					{
						//sonst wird nicht richtig gescrollt
						tmpNode = LocationNode.Parent;
					}
					else
					{
						tmpNode = LocationNode;
					}
					// The first top-level node never scrolls; in the upper half of the control the
					// previous sibling is revealed, in the lower half the next one, and for the
					// last top-level node its last child.
					if (tmpNode != this.Nodes[0])
					{
						if (tmpNode == this.Nodes[this.Nodes.Count-1] && tmpNode.Nodes.Count > 0 && !(tmpNode.LastNode.IsVisible))
						{
							tmpNode.LastNode.EnsureVisible();
						}
						else if (tmpPoint.Y < this.Height / 2)
						{
							tmpNode.PrevNode.EnsureVisible();					
						}
						else
						{
							if (tmpNode.NextNode != null && !(tmpNode.NextNode.IsVisible))
							{
								tmpNode.NextNode.EnsureVisible();	
							}					
						}
					}
				}
			}

			//Drag&Drop im Baum selbst
			if (Form1.DragedItem is IOperator)
			{
				if (LocationNode != null)
				{
					IOperator nodeOp = LocationNode.GetOperator();
					if (nodeOp != null)
					{
						LocationNode.TreeView.SelectedNode = (TreeNode)nodeOp;
					}
				}

				if (DragedItemSource == null || Form1.DragedItem != DragedItemSource || (e.KeyState & 8) > 0)
				{
					e.Effect = DragDropEffects.Copy;
					return;
				}

				e.Effect = DragDropEffects.Move;
				
				return;
			}

			//Drag&Drop in der Eingabenregion
			if (Form1.DragedItem != null && Form1.DragedItem.GetType().IsSubclassOf(typeof(Operand)) && LocationNode != null)
			{
				if(((TreeItem)LocationNode).IsKompatibel((Operand)Form1.DragedItem))
				{
					if (DragedItemSource == null || (e.KeyState & 8) > 0)
					{
						e.Effect = DragDropEffects.Copy;
						return;
					}
					else
					{
						e.Effect = DragDropEffects.Move;
					}
				}
				else
					e.Effect = DragDropEffects.None;
			}		
		}

		/// <summary>
		/// Carries out a drop. Operators dropped on a parameter target that parameter's operator,
		/// and a null target appends at the end. Operands replace the target parameter and, on a
		/// move, clear the source parameter.
		/// </summary>
		private void DragDropHilfsfunktion(Object dragedItem, TreeItem dragedItemSource, TreeItem dropDestination, bool fMove)
		{
			//the item was dragged from the tree itself
			if (dragedItem is IOperator)
			{
				if (dropDestination != null && !dropDestination.IsOperator)
				{
					// If the target has no operator the cast fails and the operator is appended
					// instead.
					try 
					{dropDestination = (TreeItem)dropDestination.GetOperator();}
					catch {dropDestination = null;}
				}
				if (dragedItem == dragedItemSource)
				{
					//Operator wird verschoben
					if (fMove)
					{
						IOperator op = dragedItem as IOperator;

						this.OnBeforeChange(op, new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Changed));
						// Insert uses the destination's index read after the removal, so the
						// operator always lands directly before the destination, whichever
						// direction it moved.
						this.Nodes.RemoveAt(op.Index);
						if (dropDestination == null) this.Nodes.Add((TreeNode)op);
						else this.Nodes.Insert(dropDestination.Index, (TreeNode)op);
						this.OnChanged(op, new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Add));
					}
					else
					{
						// Copies within the tree clone the operator so AddOperator can rebind the
						// clone's parameters independently.
						IOperator op = (IOperator)(dragedItem as IOperator).Clone(false);
						AddOperator(op, dropDestination, false);
					}
				}
				else
				{
					IOperator op = dragedItem as IOperator;
					AddOperator(op, dropDestination, false);
				}
			}
			else if (dragedItem is Operand)
			{
				if (dropDestination != null)
				{
					Operand op = Form1.DragedItem as Operand;
					// A dropped constant is replaced by a new Konstante of the same value, so two
					// parameters never share one constant object.
					if (op.art == Operand.Art.Konstante)
						op = new Konstante(op.Wert);

					if (dropDestination != dragedItemSource && dropDestination.SetOperand(op))//Konstantenverdoppelung beim Reindnd verhindern
					{
						// The source is cleared only when SetOperand accepted the operand and the
						// target differs from the source.
						if (fMove && dragedItemSource != null)
							dragedItemSource.DeleteParameter();
					}
				}
				this.OnChanged(this, new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Add));
			}
		}

		/// <summary>
		/// Records the drop target; a right-button drag from this tree shows the move/copy menu,
		/// and every other drop is completed immediately.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs e)
		{
			base.OnDragDrop (e);

			Point tmpPoint = this.PointToClient(new Point(e.X, e.Y));

			//TreeItem ist nur für Kompatibilität gecastet
			DropDestination = (TreeItem)GetNodeAt(tmpPoint);

			//Das Contextmenu nur anzeigen, wenn verschoben/kopiert werden kann
			if (fMouseRightButton && DragedItemSource != null)
			{
				// The menu appears 4 pixels left of and 15 pixels above the drop point.
				Point menuPoint = new Point(tmpPoint.X - 4, tmpPoint.Y - WM_PAINT);

				this.RechteMaustasteContextMenu.Show(this, menuPoint);
			}
			else
			{
				// Every effect other than Copy is treated as a move; the shared drag state is
				// cleared afterwards.
				DragDropHilfsfunktion(Form1.DragedItem, DragedItemSource, DropDestination, e.Effect != DragDropEffects.Copy);
				Form1.DragedItem = DragedItemSource = null;
			}
		}
		
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Only plain Delete asks for confirmation; Shift+Delete produces a different KeyData
			// and goes to the cut branch below.
			if (e.KeyData == Keys.Delete)
			{
				MarkiertesLöschen();
			}

			switch (e.KeyData)
			{
				case Keys.Control | Keys.C:
				case Keys.Control | Keys.Insert:
					this.KopierenInZwischenablage();
					break;
				case Keys.Control | Keys.X:
				case Keys.Shift | Keys.Delete:
					// A cut deletes only after a successful copy and deletes without asking.
					if (!KopierenInZwischenablage())
						break;
					MarkiertesLöschen(false);
					break;
				case Keys.Control | Keys.V:
				case Keys.Shift | Keys.Insert:
					this.EinfügenAusZwischenablage();
					break;
				case Keys.F2:
					if (SelectedNode == null) 
						break;
					TreeItem titem = (TreeItem)SelectedNode;
					// LabelEdit follows the item's current editability, so F2 on a non-editable
					// item also turns label editing off for later clicks.
					LabelEdit = IsGeradeEditerbar(titem);
					if (LabelEdit)
					{
						titem.BeginEdit();
					}
					break;
				case Keys.Apps:
					if (SelectedNode != null)
						ContextMenu = GetContextMenu((TreeItem)SelectedNode);
					break;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			// During an update batch the embedded controls are left in place until EndUpdateEx.
			if (!IsUpdating)
				ControlsAktualisieren();
		}

		public void OnBeforeChange(Object sender, ItemChangedInfo info)
		{
			if (BeforeChange != null)
				BeforeChange(sender, info);
		}

		public void OnChanged(Object sender, ItemChangedInfo i)
		{
			if (Changed != null) Changed(sender, i);
		}

		/// <summary>
		/// Places a clone of the selected operator, or the selected item's operand, on the
		/// clipboard. It returns false when nothing deletable is selected, outside programming mode
		/// or when the clipboard call fails.
		/// </summary>
		public bool KopierenInZwischenablage()
		{
			if (!this.IsLoeschbar())
				return false;

			DataObject dobject = null;
			try
			{
				// While the node is being edited dobject stays null, the clipboard call throws,
				// and the catch returns false, so Ctrl+X then deletes nothing.
				if (!this.SelectedNode.IsEditing)
				{
					if (SelectedNode is IOperator)
					{
						// Cloning keeps later edits to the tree out of the clipboard copy.
						IOperator op = (IOperator)((IOperator)this.SelectedNode).Clone(false);
						dobject = new DataObject(Form1.OperatorFormat.Name, op);
					}
					else if ((SelectedNode is TreeItem) || SelectedNode.GetType().IsSubclassOf(typeof(TreeItem)))
					{
						dobject = new DataObject();
						dobject.SetData(Form1.OperandFormat.Name, true, ((TreeItem)this.SelectedNode).operand);
					}
					else return false;
				}

				Clipboard.SetDataObject(dobject, false);
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Pastes only in programming mode and only data that IsDatenKompatibelInZwischenablage
		/// accepts; all exceptions are ignored.
		/// </summary>
		public void EinfügenAusZwischenablage()
		{
      if (this.GetProjekt().progModus != Form1.ProgModus.Programieren || !this.IsDatenKompatibelInZwischenablage())
        return;

      try 
      {
          IDataObject doobject = Clipboard.GetDataObject();
          if (doobject.GetDataPresent(Form1.OperatorFormat.Name))
          {
            IOperator op = (IOperator)doobject.GetData(Form1.OperatorFormat.Name);
            if (op != null)
            {
              // The clipboard operator is cloned again, so repeated pastes give separate
              // operators, each inserted at the selected item.
              IOperator nop = (IOperator)op.Clone(false);
              TreeItem titem = this.SelectedNode as TreeItem;
              this.AddOperator(nop, titem, false);
            }
          }
          else if (doobject.GetDataPresent(Form1.OperandFormat.Name))
          {
            Operand operand = (Operand)doobject.GetData(Form1.OperandFormat.Name, true);
            if (operand != null)
            {
              TreeItem titem = this.SelectedNode as TreeItem;
              if (titem == null) return;
              // The operand is mapped through GetOperand so it binds to this project's hardware
              // modules, Merker or fresh constants.
              Operand nOperand = GetOperand(operand);
              titem.SetOperand(nOperand);
            }
          }
      }
      catch {}
		}

		public void MarkiertesLöschen()
		{
			this.MarkiertesLöschen(true);
		}

		/// <summary>
		/// Deletes the selected operator, asking first when fFragen is set, or clears the selected
		/// parameter. The wait cursor is restored even when deleting throws, and the exception is
		/// rethrown.
		/// </summary>
		public void MarkiertesLöschen(bool fFragen)
		{
			if (!this.IsLoeschbar())
				return;
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			try
			{
				if (this.SelectedNode is IOperator)
				{
					((IOperator)this.SelectedNode).Delete(fFragen);
				}
				else if ((SelectedNode is TreeItem) || SelectedNode.GetType().IsSubclassOf(typeof(TreeItem)))
				{
					((TreeItem)this.SelectedNode).DeleteParameter();
				}
			}
			catch (Exception e)
			{
				this.Cursor = System.Windows.Forms.Cursors.Arrow;
				throw e;
			}
			this.Cursor = System.Windows.Forms.Cursors.Arrow;
		}

		/// <summary>
		/// Matches types by comparing the string forms of the type and the criterion, in the shape
		/// of a TypeFilter delegate.
		/// </summary>
		protected static bool MyInterfaceFilter ( Type typeObj, Object criteriaObj )  
		{  
			return ( typeObj.ToString() == criteriaObj.ToString());  
		}

		/// <summary>
		/// Maps an operand into this project: a hardware operand to its module's operand of the
		/// same value index (null if the module is missing), a Merker to the project's match or a
		/// new one copying name, retentive flag and number, and constants to new objects of the
		/// same value. Any other kind returns null, so callers clear the parameter.
		/// </summary>
		protected virtual Operand GetOperand(Operand operand1)
		{
			if (operand1.IsHardwareOperand)
			{
				HardwareSpace.IModul modul1 = projekt.FindModul(((HardwareOperand)operand1).modul.GetGrID());
				if (modul1 != null)
					return modul1.GetOperand(((HardwareOperand)operand1).WertIndex);
				else return null;
			}
			else if (operand1.art == Operand.Art.Merker)
			{
				Merker merker = projekt.FindMerker((Merker)operand1);

				if (merker == null)
				{
					merker = projekt.NewMerker();
					GetProjekt().AddMerker(this, merker);
					merker.Name = operand1.Name;
					merker.Haftmerker = ((Merker)operand1).Haftmerker;
					merker.MerkerNr = ((Merker)operand1).MerkerNr;
				}
				// Each mapped Merker appears once in merkerList.
				if (!merkerList.Contains(merker))
					this.merkerList.Add(merker);

				return merker;
			}
			else if (operand1.art == Operand.Art.Konstante)
			{
				return new Konstante(operand1.Wert);
			}
			else if (operand1.art == Operand.Art.ProgrammKonstante)
			{
				return new ProgrammKonstante(operand1.Wert);
			}
			return null;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			OnMouseDownBearbeiten(e);
		}

		/// <summary>
		/// OnMouseDown forwards here, and this method calls base.OnMouseDown itself, so the base
		/// handler runs once. It hides any error balloon, remembers the click position and the node
		/// under the cursor, and builds the context menu for right clicks.
		/// </summary>
		public void OnMouseDownBearbeiten(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			CMakeError.BaloonFenster.Hide();

			ClickPointX = e.X;
			ItemUnterKursor = (TreeItem)GetNodeAt(e.X, e.Y);
			fMouseRightButton = (e.Button == MouseButtons.Right);

			if (fMouseRightButton)
			{
				this.ContextMenu = GetContextMenu(ItemUnterKursor);
			}

			if (this.ItemUnterKursor != null)
			{
				// Editability is decided on mouse down, so a later double-click or label edit uses
				// the clicked item's rules.
				LabelEdit = IsGeradeEditerbar(ItemUnterKursor);
				if (this.ItemUnterKursor.IsOperator)
					this.ItemUnterKursor.SelectionChanged(true);
			}
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick (e);
			if (e.Button == MouseButtons.Right)
			{
				// Right clicks select the node under the cursor so context commands act on it.
				ItemUnterKursor = (TreeItem)GetNodeAt(e.X, e.Y);

				SelectedNode = ItemUnterKursor;
			}
		}

		/// <summary>
		/// Builds a fresh menu from the item's own popup entries, a separator, and the general
		/// collapse/expand entries; with no item only the general entries appear.
		/// </summary>
		protected virtual ContextMenu GetContextMenu(TreeItem item)
		{
			ContextMenu sum = new ContextMenu();
			if (item != null)
			{
				sum.MergeMenu(item.GetPopupMenu());
				sum.MenuItems.Add("-");
			}
			sum.MergeMenu(contextMenu1);
			return sum;
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			// Double-clicks left of the node's text, such as on the indent or expand glyph, are
			// ignored.
			if (this.SelectedNode == null || this.ClickPointX < this.SelectedNode.Bounds.X)
				return;

			// An editable item starts editing at once; an empty input parameter in programming
			// mode first receives the constant 0 and then opens for editing.
			if (this.LabelEdit)
			{
				((TreeItem)this.SelectedNode).BeginEdit();
			}
			else if (this.projekt.progModus == Form1.ProgModus.Programieren && ((TreeItem)this.SelectedNode).DataFlow == TreeItem.TTreeItemDataFlow.Input && ((TreeItem)this.SelectedNode).operand.art == Operand.Art.Nichts)
			{
				this.SelectedNode.TreeView.LabelEdit = true;
				((TreeItem)this.SelectedNode).SetOperand(new Konstante(0));
				((TreeItem)this.SelectedNode).BeginEdit();
			}
			base.OnDoubleClick (e);
		}

		/// <summary>
		/// Editable only in programming mode, and then for items without data that are not macro
		/// calls, or for items holding a constant or a Merker.
		/// </summary>
		public bool IsGeradeEditerbar(TreeItem item)
		{
			if (this.GetProjekt().progModus == Form1.ProgModus.Programieren && (item.DataType == TreeItem.TTreeItemDataTypes.NoData && item.GetType() != typeof(MacroAufruf) || item.operand.art == Operand.Art.Konstante || item.operand.art == Operand.Art.Merker))
				return true;

			return false;
		}

		/// <summary>
		/// Restores the previous error item's normal display, marks the operand of a selected
		/// parameter as selected, notifies the item, and clears selections in the hardware views.
		/// </summary>
		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			base.OnAfterSelect (e);

			//Der Fehler wird beim letzen Aufruf als normaler Text angezeigt
			if (lastError != null && lastError.SubErrorItem != null)
				(lastError.SubErrorItem as TreeItem).AnzeigeAktualisieren(true);

			if (!(((TreeItem)e.Node) is IOperator) && ((TreeItem)e.Node).operand != null)
			{
				((TreeItem)e.Node).operand.Selected = true;
			}
			if (e.Node.GetType().IsSubclassOf(typeof(TreeItem)))
			{
				((TreeItem)e.Node).SelectionChanged(true);
			}

			projekt.DeselectAllHardwareViewNodes();
		}

		/// <summary>
		/// The first edit request is cancelled and RenameTimer started; when the timer calls
		/// BeginEdit again, fWarteAufEdit lets that second request pass.
		/// </summary>
		protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
		{
			if (!fWarteAufEdit && this.SelectedNode != null)
			{
				fWarteAufEdit = true;
				e.CancelEdit = true;

				this.RenameTimer.Start();
			}				
		}
		/// <summary>
		/// The framework's own label change is always cancelled; the item applies the new text
		/// through AfterLabelEdit. On cancel a parameter shows its operand's name again.
		/// </summary>
		protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
		{
			fWarteAufEdit = false;

			base.OnAfterLabelEdit (e);

			Form1.form.EndTextEdit();

			e.CancelEdit = true;
			TreeItem node = (TreeItem)e.Node;
			if(LabelEdit == false || e.Label == null)//Abgebrochen
			{
				if (node != null && !(node is IOperator) && node.operand.art != Operand.Art.Nichts)
					node.SetText(node.operand.Name);
			}			
			else
			{
				node.AfterLabelEdit(e);
				if(node is IOperator)
					return;
				node.AnzeigeAktualisieren(true);
			}
		}

		/// <summary>
		/// Runs once per rename request: stops the timer, tells the main form that text editing
		/// started, lets the item prepare its label and opens the editor.
		/// </summary>
		private void RenameTimer_Elapsed(object sender, System.EventArgs e)
		{
			RenameTimer.Stop();
			Form1.form.StartTextEdit();

			if (this.SelectedNode == null) return;
			((TreeItem)this.SelectedNode).BeforeLabelEdit();
			this.SelectedNode.BeginEdit();
		}

		/// <summary>
		/// During a batch only the flag is set; otherwise the embedded controls are repositioned at
		/// once.
		/// </summary>
		protected override void OnAfterCollapse(TreeViewEventArgs e)
		{
			if (IsUpdating)
				fControlsAktualisieren = true;
			else ControlsAktualisieren();
		}

		protected override void OnAfterExpand(TreeViewEventArgs e)
		{
			if (IsUpdating)
				fControlsAktualisieren = true;
			else ControlsAktualisieren();
		}

		/// <summary>
		/// Asks each top-level item to reposition its embedded controls.
		/// </summary>
		public void ControlsAktualisieren()
		{
			foreach(TreeItem item in this.Nodes)
				item.SubControlsAktualisieren();
		}

		/// <summary>
		/// Hides every embedded control, inside one update batch, while scrolling is under way.
		/// </summary>
		public void ControlsVerstecken()
		{
			if (this.Nodes.Count > 0)
			{
				bool IsUpdatingDone = BeginUpdateEx();
				foreach (System.Windows.Forms.Control ctl in this.Controls)
					ctl.Hide();
				EndUpdateEx(IsUpdatingDone);
			}
		}

		public void HintergrundAktualisieren()
		{
      foreach (TreeItem op in this.Nodes)
        op.HintergrundAktualisieren();
		}

    /// <summary>
    /// Gives each data logger with both texts empty and a bound third parameter default texts: the
    /// operand's text followed by "=", and the unit of its value.
    /// </summary>
    public void DatenloggerOperatorDefaultTexte()
    {
      foreach (IOperator op in this.Nodes)
        if (op is Datenlogger)
        {
          Datenlogger dl = op as Datenlogger;
          if (dl.text1.Length + dl.text2.Length == 0 && (dl.Nodes[2] as TreeItem).operand.art != Operand.Art.Nichts)
          {
            dl.text1 = (dl.Nodes[2] as TreeItem).operand.GetTreeItemText() + "=";
            dl.text2 = (dl.Nodes[2] as TreeItem).operand.Wert.Einheit.ToString();
          }
        }
    }

    public void GetOperandValues(Merker.AktualisierungsOptionen opt)
    {
      projekt.AlleMerkerwerteAktualisieren(opt);
    }

    public void GetOperandValues()
    {
      // The static setting is reset to All before all Merker values are refreshed.
      ProgrammView.wertAktualiesierung = TWertAktualisierungen.All;
		  projekt.AlleMerkerwerteAktualisieren(Merker.AktualisierungsOptionen.Both);
    }

    /// <summary>
    /// Entering simulation first resets the program with the combined count of retentive bit and
    /// float Merker; then the context menu is dropped and every item switches mode before the
    /// controls are redrawn.
    /// </summary>
    public void ViewModusChanged(Form1.ProgModus mod)
    {
      HardwareSpace.ICPU cpu = projekt.GetCPU();
      if (mod == Form1.ProgModus.Simulation)
        Abarbeitung.ProgrammReset((UInt16)(cpu.GetNrBitHaftMerker() + cpu.GetNrFloatHaftMerker()));

      this.ContextMenu = null;

      foreach (TreeItem op in this.Nodes)
        op.ChangeModus(mod);

      ControlsAktualisieren();
    }

		/// <summary>
		/// Searches all nodes at every depth for another operand with the same name after space
		/// runs are collapsed; the item's own operand does not count.
		/// </summary>
		public bool IsNameDoppelt(string str, TreeItem item, System.Windows.Forms.TreeNodeCollection nodes)
		{
			string str2 = RemoveDoubleSpaces(str);
			foreach (TreeItem titem in nodes)
			{
				if (RemoveDoubleSpaces(titem.operand.Name) == str2 && titem.operand != item.operand)
					return true;
				if (IsNameDoppelt(str2, item, titem.Nodes))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Removes one space from each double space until none remain, so a run of any length
		/// becomes one space; "a   b" becomes "a  b" and then "a b".
		/// </summary>
		public static string RemoveDoubleSpaces(string s)
		{
			int i = -1;
			while(true)
			{
				i = s.IndexOf("  ");
				if (i < 0) break;
        s = s.Remove(i, 1);
			}
			return s;
		}

		public bool IsObjektAusgewaehlt()
		{
			// True for a selected operator, or a selected parameter that holds an operand.
			return (this.SelectedNode != null) && (((TreeItem)this.SelectedNode).IsOperator || ((TreeItem)this.SelectedNode).operand.art != Operand.Art.Nichts);
		}

		public bool IsLoeschbar()
		{
			return this.GetProjekt().progModus == Form1.ProgModus.Programieren && IsObjektAusgewaehlt();
		}

		public bool IsDatenKompatibelInZwischenablage()
		{
			IDataObject doobject = Clipboard.GetDataObject();
			// Operators can be pasted anywhere; operands only when a parameter, not an operator,
			// is selected.
			return (doobject.GetDataPresent(Form1.OperatorFormat.Name)	|| (doobject.GetDataPresent(Form1.OperandFormat.Name) && this.SelectedNode != null && !((TreeItem)this.SelectedNode).IsOperator));
		}

		/// <summary>
		/// Collects the distinct non-empty phone numbers of data loggers in node order; only the
		/// exact Datenlogger type is counted, not subclasses.
		/// </summary>
		public string[] GetTelNummern()
		{
			System.Collections.ArrayList numbers = new ArrayList();
			foreach (IOperator op in this.Nodes)
			{
				if ((op.GetType() == typeof(Datenlogger)) && ((Datenlogger)op).TelNr != "" &&
					(!numbers.Contains(((Datenlogger)op).TelNr)))
				{
					numbers.Add(((Datenlogger)op).TelNr);
				}
			}
			return (string[])numbers.ToArray(System.Type.GetType("System.String"));
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
        // Releases the drawing bitmap and graphics before the designer components.
        DisposeInternal();
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

    public int HScrollPos
    {
      // Reads the native scroll position of this window through GetScrollPos.
      get { return GetScrollPos((int)this.Handle, SB_HORZ); }
    }

    public int VScrollPos
    {
      get { return GetScrollPos((int)this.Handle, SB_VERT); }
    }

    #region doublebuffering
    Bitmap internalBitmap;
    Graphics internalGraphics;
    private void DisposeInternal()
    {
      if(internalGraphics != null)
        internalGraphics.Dispose();
      if (internalBitmap != null)
        internalBitmap.Dispose();
    }
    #endregion

		/// <summary>
		/// The base handler runs first, then scroll messages manage the embedded controls: step
		/// scrolls redraw them at once, while wheel and thumb movement hide them and restart
		/// scrollTimer, so they reappear 120 ms after the last movement.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			base.WndProc (ref m);

			switch(m.Msg)
			{
				case WM_MOUSEWHEEL: {
					// The low word of WParam is read as the scroll code and bits 16 to 23 as the
					// position; WParam 0x00050004 gives code 4 and position 5.
					ScrollEventType se = (ScrollEventType)Enum.Parse(typeof(ScrollEventType), (m.WParam.ToInt32() & 0xFFFF).ToString());
																														 
					int nPos = (int)((m.WParam.ToInt64() >> 16) & 0xFF);

					if (se != ScrollEventType.EndScroll)
					{
						scrollTimer.Stop();
						
						ScrollLeistePos = nPos;
						ControlsVerstecken();

						scrollTimer.Start();
					}

					break;}
				case WM_HSCROLL:
				case WM_VSCROLL:
					ScrollEventType sev = (ScrollEventType)Enum.Parse(typeof(ScrollEventType), (m.WParam.ToInt32() & 0xFFFF).ToString());
					int nPos2 = (int)((m.WParam.ToInt64() >> 16) & 0xFF);

					switch (sev)
					{
						case ScrollEventType.SmallDecrement:
						case ScrollEventType.SmallIncrement:
						case ScrollEventType.LargeDecrement:
						case ScrollEventType.LargeIncrement:
							ControlsAktualisieren();
							break;
						case ScrollEventType.EndScroll:
							break;
						default://EndScroll-Event von Windows wird nur selten gefeuert
							// Repeated thumb messages with an unchanged position do nothing, so
							// the controls are not hidden again.
							if (ScrollLeistePos != nPos2)
							{
								scrollTimer.Stop();
							
								ScrollLeistePos = nPos2;
								ControlsVerstecken();

								scrollTimer.Start();

								if (!fScrolling)
								{
									fScrolling = true;
								}
							}
							break;
					}
					break;
			}
		}

		/// <summary>
		/// Re-exposes TreeView's hidden Paint event so the designer and IntelliSense show it.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Always), System.ComponentModel.Browsable(true)]
		public new event PaintEventHandler Paint
		{
			add{base.Paint += value;}
			remove{base.Paint -= value;}
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Timer intervals: 10 ms before a deferred label edit, 300 ms between remaining-time
		/// updates while hovering, and 120 ms after the last scroll movement before the controls
		/// are redrawn.
		/// </summary>
		protected void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.RechteMaustasteContextMenu = new System.Windows.Forms.ContextMenu();
			this.RenameTimer = new System.Windows.Forms.Timer(this.components);
			this.IZeitFunktionTimer = new System.Windows.Forms.Timer(this.components);
			this.scrollTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// RenameTimer
			// 
			this.RenameTimer.Interval = 10;
			this.RenameTimer.Tick += new System.EventHandler(this.RenameTimer_Elapsed);
			// 
			// ProgrammView
			// 
			this.IZeitFunktionTimer.Interval = 300;
			this.IZeitFunktionTimer.Tick +=new EventHandler(IZeitFunktionTimer_Tick);

			this.scrollTimer.Interval = 120;
			this.scrollTimer.Tick += new EventHandler(scrollTimer_Tick);

			this.AllowDrop = true;
			this.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ItemHeight = 16;
			this.LabelEdit = true;
			this.ShowNodeToolTips = true;
			this.ResumeLayout(false);
		}
		#endregion

		public void DeselectAllNodes()
		{
			this.SelectedNode = null;
		}

		public int GetOperatorCount(bool fNurFunktionen)
		{
			if (fNurFunktionen)
			{
				// With fNurFunktionen every operator except jump labels is counted.
				int count = 0;
				foreach (IOperator op in this.NODES)
					if (op.GetType() != typeof(Jump.JumpLabel))
						count++;

				return count;
			}
			else
			{
				return this.NODES.Count;
			}
		}

		public IProjekt GetProjekt()
		{
			return projekt;
		}

		public void HaftmerkerHervorheben(bool EinAus)
		{
			foreach(TreeItem item in this.Nodes)
				item.HaftmerkerHervorheben(EinAus);
		}

		/// <summary>
		/// Counts the nodes before the operator that are not jump labels; with a label at index 1,
		/// an operator at index 3 gets program index 2. Null gives -1.
		/// </summary>
		public int GetProgrammIndex(IOperator operatr)
		{
			if (operatr == null)
				return -1;
			int index = 0;
			for (int i = 0; i < operatr.Index; i++)
				if (this.NODES[i].GetType() != typeof(Jump.JumpLabel))
					index++;

			return index;
		}

		public virtual void RemoveOperator(IOperator op)
		{
			this.Nodes.Remove((TreeNode)op);
		}

		/// <summary>
		/// Returns the first jump label whose Text matches, or null.
		/// </summary>
		public Jump.JumpLabel FindLabel(string Label)
		{
			Jump.JumpLabel lbl = null;
			foreach(IOperator op in this.Nodes)
			{
				if (op.GetType() == typeof(Jump.JumpLabel) && ((Jump.JumpLabel)op).Text == Label)
				{
					lbl = (Jump.JumpLabel)op;
					break;
				}
			}
			return lbl;
		}

    /// <summary>
    /// Moves each jump's label forward from its old index by the jump's offset, where only nodes
    /// other than labels count; label at 2, offset 2, and nodes A B C D E after removal put the
    /// label after D.
    /// </summary>
    public void SetLabels()
    {
      foreach (IOperator op in this.Nodes)
      {
        if (op.GetType() == typeof(Jump))
        {
          Jump jo = op as Jump;
          Jump.JumpLabel lbl = jo.jumpLabel;
          int i = lbl.Index;
          int j = jo.jumpLabelTreeItem.Versatz;

          this.Nodes[lbl.Index].Remove();
          while (i < this.Nodes.Count && j > 0)
            if (this.Nodes[i++].GetType() != typeof(Jump.JumpLabel))
              j--;

          this.Nodes.Insert(i, lbl);
        }
      }
    }

		//Wird zur Firmwareaktualisierung verwendet
		public System.Collections.ArrayList GetUsedHardwareOperande()
		{
			// Collects each hardware operand of every parameter in node order, duplicates
			// included.
			System.Collections.ArrayList ret = new ArrayList();
			foreach(IOperator op in this.Nodes)
			{
				foreach(TreeItem item in op.Nodes)
				{
					if (item.operand.IsHardwareOperand)
						ret.Add(item.operand);
				}
			}
			return ret;
		}

		/// <summary>
		/// Returns true only to the call that actually started the batch, so nested calls can pair
		/// their results with EndUpdateEx.
		/// </summary>
		public bool BeginUpdateEx()
		{
			//liefert true, wenn in diesem Aufruf das Update begonnen wurde
			if (!IsUpdating)
			{
				this.BeginUpdate();
				IsUpdating = true;
				return true;
			}
			return false;
		}

		public void EndUpdateEx(bool BeginUpdateExResultat)
		{
			//soll IsUpdating nur in dem Aufruf zurückgesetzt werden, wo es gesetzt wurde
			if (BeginUpdateExResultat)
			{
				// In a nested pair the inner EndUpdateEx receives false and does nothing, so the
				// tree stays frozen until the outer call ends.
				IsUpdating = false;
				this.EndUpdate();

				if (fControlsAktualisieren)
				{
					ControlsAktualisieren();
					fControlsAktualisieren = false;
				}
			}
		}

		protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
		{
			base.OnBeforeCollapse (e);

			if (IsUpdating)
				fControlsAktualisieren = true;
			else ControlsAktualisieren();
		}

		/// <summary>
		/// Compares operand references on the direct parameters of each top-level operator.
		/// </summary>
		public bool IsUsed(Operand operand)
		{
			//geht alle Operatoren durch und ermittelt, ob der übergebene Operand von einem von diesen verwendet wird
			foreach (IOperator op in this.Nodes)
			{
				foreach(TreeItem item in op.Nodes)
				{
					if (item.operand == operand)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Keeps the highest major/minor pair across all operators; pairs 1.9, 1.12 and 0.20 give
		/// 1.12, and an empty program gives 0.0.
		/// </summary>
		public void GetMinimalFirmwareVersion(out UInt32 hauptVersion, out UInt32 subVersion)
		{
			hauptVersion = 0;
			subVersion = 0;
			uint haupt, sub;
			foreach(IOperator op in this.Nodes)
			{
				op.GetMinimalFirmwareVersion(out haupt, out sub);
				if (haupt > hauptVersion || (haupt == hauptVersion && sub > subVersion))
				{
					hauptVersion = haupt;
					subVersion = sub;
				}
			}
		}

		public bool IsG4DCUKompatibel
		{
			get
			{
				// Compatible exactly when no data logger is used.
				return !this.IsUsingDatenlogger;
			}
		}

		public bool IsUsingDatenlogger
		{
			get
			{
				foreach(IOperator op in this.Nodes)
					if (op is Datenlogger)
						return true;

				return false;
			}
		}

    /// <summary>
    /// Copies operators into programm in order; the node that AddOperator appends after a jump is
    /// taken out and held until a jump label of the same name appears here, then appended at that
    /// position with MacroKopieVom pointing to this view's label.
    /// </summary>
    public void CopyTo(ref CProgramm programm)
    {
      System.Collections.Generic.List<Jump.JumpLabel> liste = new List<Jump.JumpLabel>();
      foreach (IOperator op in this.Nodes)
      {
        if (op.GetType() == typeof(Jump.JumpLabel))
        {
          foreach (Jump.JumpLabel lbl in liste)
          {
            if (lbl.Name == op.Name)
            {
              programm.Nodes.Add(lbl);
              lbl.MacroKopieVom = op as TreeItem;
              liste.Remove(lbl);
              break;
            }
          }
        }
        else
        {
          programm.AddOperator(op, -1, null);
          if (op.GetType() == typeof(Jump))
          {
            liste.Add(programm.Nodes[programm.Nodes.Count - 1] as Jump.JumpLabel);
            programm.Nodes.RemoveAt(programm.Nodes.Count - 1);
          }
        }
      }
    }

		public virtual bool IsMacro {get {return false;}}
		public System.Collections.Generic.List<MacroAufruf> GetMacroAufrufList(string name)
		{
			System.Collections.Generic.List<MacroAufruf> ret = new System.Collections.Generic.List<MacroAufruf>();

			foreach (IOperator op in this.Nodes)
			{
				if (op.IsMacroAufruf)
				{
					// A null name returns every macro call.
					if (name == null || name == op.Name)
						ret.Add(op as MacroAufruf);
				}
			}

			return ret;
		}
		public bool IsUsingMacro(string sName)
		{
			foreach (IOperator op in this.Nodes)
			{
				if (op.IsMacroAufruf)
				{
					if (((MacroAufruf)op).Name == sName)
						return true;
				}
			}
			return false;
		}

		///<summary>gibt die Länge des Programms in Byte zurück</summary>
		public virtual int GetProgrammLength()
		{
			// Sums the program lengths of all operators in NODES.
			int laenge = 0;
			foreach (IOperator op in NODES)
			{
				laenge += op.GetProgrammLength();
			}
			return laenge;
		}

		///<summary>gibt die Beschreibung der Funktionen und Operanden zurück</summary>
		public virtual string[,] GetBeschreibungen()
		{
			return null;
		}

		public override string ToString()
		{
			return this.Name;
		}

		string IProgrammTeil.Name
		{
			get{return this.Name;}
			set{this.Name = value;}
		}

		void IProgrammTeil.CollapseAll()
		{
			this.CollapseAll();
		}

		void IProgrammTeil.ExpandAll()
		{
			this.ExpandAll();
		}

		protected override void OnMouseHover(EventArgs e)
		{
 			base.OnMouseHover (e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);

			// Hover updates run only while watching a running device online, or while a simulation
			// runs.
			if (GetProjekt().progModus == Form1.ProgModus.Online &&
				Form1.form.komm.Status.Run &&
        Form1.form.fWatch ||
				GetProjekt().progModus == Form1.ProgModus.Simulation &&
				Form1.form.fSimulationLauft)
			{
        // Devices reporting a version below 1.10, such as 1.9, get a warning once and no time
        // display; 1.10 and later show the item under the cursor.
        if (Form1.form.komm.Status.CU_HauptVersion < 1 || (Form1.form.komm.Status.CU_HauptVersion == 1 && Form1.form.komm.Status.CU_SubVersion < 10))
        {
          if (!_fVersion1_10_MeldungGebracht)
          {
            System.Windows.Forms.MessageBox.Show(Form1.form, Form1.res.GetString("txt398").Replace("\\n", "\n"), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            _fVersion1_10_MeldungGebracht = true;
          }
          IZeitItemUnterKursor = null;
        }
        else
        {
          Point pt = new Point(e.X, e.Y);
				  IZeitItemUnterKursor = (this.GetNodeAt(pt) as IZeitFunktion);
        }
			}
			else
			{
				IZeitItemUnterKursor = null;
			}
		}
    /// <summary>
    /// Keeps the version warning to once per view.
    /// </summary>
    bool _fVersion1_10_MeldungGebracht = false;

    #region alles mit IZeitFunktion wg Zeitanzeige
		private IZeitFunktion _IZeitItemUnterKursor = null;
		/// <summary>
		/// Any hovered item is replaced by its operator, so moving between parameters of one timer
		/// does not reset the label; the old label is cleared and the hover timer runs only while
		/// an item is set.
		/// </summary>
		private IZeitFunktion IZeitItemUnterKursor
		{
			get {return _IZeitItemUnterKursor;}
			set
			{
				TreeItem titem = value as TreeItem;
				if (titem != null) titem = (TreeItem)(((Operator)titem).GetOperator() as IZeitFunktion);

				if (_IZeitItemUnterKursor != titem)
				{
					if (this._IZeitItemUnterKursor != null)
						(this._IZeitItemUnterKursor as TreeItem).label.Text = "";
					_IZeitItemUnterKursor = titem as IZeitFunktion;
					if (_IZeitItemUnterKursor != null)
						(this.IZeitItemUnterKursor as TreeItem).label.Text = this.IZeitItemUnterKursor.GetRestzeitText();
				}

				IZeitFunktionTimer.Enabled = (titem != null);
			}
		}

		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave (e);

			// Leaving the control clears the remaining-time label and stops its timer.
			IZeitItemUnterKursor = null;
		}

		private void IZeitFunktionTimer_Tick(object sender, EventArgs e)
		{
			// Refreshes the hovered item's remaining-time text on each timer tick.
			if (IZeitItemUnterKursor != null)
			{
				(IZeitItemUnterKursor as TreeItem).label.Text = IZeitItemUnterKursor.GetRestzeitText();
			}
		}
    #endregion

		/// <summary>
		/// Inserts before the first Merker with a larger number; into numbers 1, 3, 5 a new 3 goes
		/// after the existing 3. Merker already present are not added again.
		/// </summary>
		public virtual void AddMerker(Merker merker)
		{
			//damit die Merker immer nach Nummer sortiert sind
			if (!merkerList.Contains(merker))
			{
				int i = 0;
				foreach (Merker mer in merkerList)
				{
					if (mer.MerkerNr > merker.MerkerNr)
						break;
					i++;
				}
				merkerList.Insert(i, merker);
			}
		}

		public void RemoveMerker(Merker merker)
		{
			merkerList.Remove(merker);
		}

		/// <summary>
		/// Names are compared after space runs are collapsed, so "A  1" finds "A 1".
		/// </summary>
		public Merker FindMerker(string name)
		{
			string str = RemoveDoubleSpaces(name);
			foreach (Merker merker in this.merkerList)
				if (RemoveDoubleSpaces(merker.Name) == str)
					return merker;
			return null;
		}

		public bool IsMerkerNameVergeben(string sNeuerName, Merker merker)
		{
			sNeuerName = RemoveDoubleSpaces(sNeuerName);
			foreach (Merker merkertemp in this.merkerList)
				if ((RemoveDoubleSpaces(merkertemp.Name) == sNeuerName) && merkertemp != merker) {return true;}
			return false;
		}

		/// <summary>
		/// Only Merker whose local flag equals the opposite of fGlobal count, so a global check
		/// ignores local Merker.
		/// </summary>
		public bool IsMerkerNameVergeben(string sNeuerName, Merker merker, bool fGlobal)
		{
			sNeuerName = RemoveDoubleSpaces(sNeuerName);
			foreach (Merker merkertemp in this.merkerList)
				if ((RemoveDoubleSpaces(merkertemp.Name) == sNeuerName) && merkertemp != merker && merkertemp.LokalerMerker == !fGlobal) {return true;}
			return false;
		}

		///<summary>liefert true, wenn ein Haftmerker verwendet wird</summary>
		public bool IsHaftMerkerBenutzt
		{
			get
			{
				foreach(Merker merk in this.merkerList)
				{
					if (merk.Haftmerker) 
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Each retentive Merker reads two words at positions 2·WertIndex+1 and 2·WertIndex; with
		/// 10 words WertIndex 3 reads words 7 and 6, while WertIndex 5 is out of range and gets 0.
		/// </summary>
		public void InitHaftmerkerwerte(ushort[] Haftmerker)
		{
			foreach(Merker merk in this.merkerList)
			{
				if (merk.Haftmerker)
				{
					try
					{
						if (merk.WertIndex < Haftmerker.Length / 2)
							merk.HaftmerkerWert = (uint)Helpers.ToUInt32(Haftmerker[2*merk.WertIndex + 1], Haftmerker[2*merk.WertIndex]);
						else merk.HaftmerkerWert = 0;
					} 
					catch 
					{
						merk.HaftmerkerWert = 0;
					}
				}
			}
		}

		/// <summary>
		/// Returns the view's own list, so changes by callers affect this view.
		/// </summary>
		public virtual System.Collections.Generic.List<Merker> GetMerkerList()
		{
			return this.merkerList;
		}

		/// <summary>
		/// For each Merker written more than once, searches backward for the last operator that
		/// writes it and flags that item and every later use; operators that only read it are
		/// passed over as the search continues.
		/// </summary>
		public void SetMerfachBenMerkerWertAusgeben()
		{
			foreach (Merker merk in this.merkerList)
			{
				if (merk.MerfachBeschrieben)
				{
					//Merker wird mindestens 2x im Programm benutzt
					//jetzt Bacwardscheck
					//von Ende aus suchen bis der entsprechende Zugriff zugeordnet wurde
					bool fMerkerGefunden = false;
					for (int i = this.Nodes.Count - 1; i >= 0 && !fMerkerGefunden; i--)
					{
						IOperator op = this.Nodes[i] as IOperator;
						foreach (TreeItem item in op.Nodes)
						{
							if (item.operand == merk)
							{
								//OK, es wurde gefunden
								if (item.DataFlow == TreeItem.TTreeItemDataFlow.Output || item.DataFlow == TreeItem.TTreeItemDataFlow.InOut || item.DataFlow == TreeItem.TTreeItemDataFlow.MacroParameter)
								{
									item.fMerfachBenMerkerWertAusgeben = true;

									//in allen folgenden Operatoren die Merker als fMerfachBenMerkerWertAusgeben markieren
									for (int j = this.Nodes.Count - 1; j > i; j--)
									{
										foreach(TreeItem itemTMP in this.Nodes[j].Nodes)
										{
											if (itemTMP.operand == merk)
											{
												itemTMP.fMerfachBenMerkerWertAusgeben = true;
											}
										}
									}


									fMerkerGefunden = true;
									break;
								}
							}
						}							
					}
				}
			}
		}

		/// <summary>
		/// Runs once after scrolling settles: stops itself, redraws the embedded controls and ends
		/// the scrolling state.
		/// </summary>
		private void scrollTimer_Tick(object sender, EventArgs e)
		{
			this.scrollTimer.Stop();
			ControlsAktualisieren();

			fScrolling = false;
		}
	}
}
