/*
 * Shows the project's hardware modules as the top-level nodes of a tree control, with their value
 * items beneath, and builds from them the arrays that describe the hardware to the CPU: the module
 * list, the process image (PA) and the module configuration. Modules enter the tree through
 * AddModul, whether they come from deserialization, drag and drop or the clipboard, and each call
 * raises BeforeChange and Changed around adding and re-sorting the top level by GrID. Embedded
 * child controls are hidden while the tree scrolls and laid out again when scrollTimer fires.
 * BeginUpdateEx and EndUpdateEx share the IsUpdating and fControlsAktualisieren flags, so expand
 * and collapse events inside a batch update cause one re-layout at its end. Renaming a value item
 * runs in two passes through RenameTimer, and the typed label is stored on the item's operand
 * instead of being applied by the tree itself.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using ProgrammSpace;
using EvtaVel;

namespace HardwareSpace
{
/// <summary> 
/// Zusammenfassung für HardwareView.
/// </summary>
[Serializable()]
public class HardwareView : TreeView, IMakeError_Behandlung, ISerializable
{
	#region Win32-Convenience ///////////////////////////////////////////////////
	//---------------------------------------------------------------------------
	[DllImport("user32.dll")]
	static extern int GetScrollPos(int hWnd, int nBar);

	/// <summary>
	/// Win32 bar selectors for GetScrollPos: 0 reads the horizontal and 1 the vertical scroll bar
	/// of this control's window.
	/// </summary>
	const int SB_HORZ = 0;
	const int SB_VERT = 1;

	/// <summary>
	/// Win32 message numbers that WndProc watches so it can hide the embedded controls while the
	/// tree scrolls and lay them out again afterwards.
	/// </summary>
	const int WM_VSCROLL = 0x115;
	const int WM_HSCROLL = 0x114;
	const int WM_MOUSEWHEEL = 0x20A;

	/// <summary>
	/// Last thumb position seen in WndProc. It starts at -1, which no masked position (0 to 255)
	/// can equal, so the first thumb message always counts as a change.
	/// </summary>
	int ScrollLeistePos = -1;

	public int HScrollPos
	{
		get
		{
			// Reads the position through the control's window handle; reading Handle creates the
			// window if it does not exist yet.
			return GetScrollPos(Handle.ToInt32(), SB_HORZ);
		}
	}

	public int VScrollPos
	{
		get
		{
			return GetScrollPos(Handle.ToInt32(), SB_VERT);
		}
	}
	#endregion Win32-Convenience ////////////////////////////////////////////////
	//---------------------------------------------------------------------------
	bool IsUpdating = false;	// global BeginUpdate & EndUpdate Anchor

	private System.ComponentModel.IContainer components;
	/// <summary>
	/// Value item that the last drag started from, set in OnItemDrag; the dragged operand itself
	/// goes into the shared Form1.DragedItem.
	/// </summary>
	public HardwareItem DragedItemSource;
	private System.Windows.Forms.ImageList imageList1;
	private System.Windows.Forms.ContextMenu contextMenu1;


	//---------------------------------------------------------------------------------------------
	//	Events
	//
	public event Form1.OnStatusBarMessageEventHandler OnStatusBarMessage = null;
	/// <summary>
	/// Raised before and after the tree changes, for example around every AddModul and after a
	/// successful rename.
	/// </summary>
	public event ItemChangeEvntHandler BeforeChange = null;
	public event ItemChangeEvntHandler Changed = null;
	//---------------------------------------------------------------------------------------------

	//---------------------------------------------------------------------------
	//	Interface - Deklaration
	//
	public ArrayList ladelist;

	/// <summary>
	/// Delays the second pass of a rename by 10 ms; see OnBeforeLabelEdit and RenameTimer_Elapsed.
	/// </summary>
	private System.Windows.Forms.Timer RenameTimer;
	//---------------------------------------------------------------------------

	protected IProjekt projekt;
	/// <summary>
	/// Restarted on every scroll, expand or collapse, and its Tick lays out the embedded controls
	/// once. No Interval is set, so the Windows Forms default of 100 ms applies.
	/// </summary>
	private System.Windows.Forms.Timer scrollTimer;

	/// <summary>
	/// True from the cancelled first label-edit request until the edit ends, so the second
	/// BeginEdit issued by RenameTimer_Elapsed is let through.
	/// </summary>
	bool fWarteAufEdit = false;
	/// <summary>
	/// Set when an expand or collapse happens during a BeginUpdateEx batch; EndUpdateEx then runs
	/// ControlsAktualisieren once.
	/// </summary>
	bool fControlsAktualisieren = false;
	

	//---------------------------------------------------------------------------
	//	Interface - Implementierung
	//
	public IProjekt GetProjekt()
	{
		return this.projekt;
	}
	//---------------------------------------------------------------------------

	public HardwareView(IProjekt prj)
	{
		//
		// Erforderlich für die Windows Form-Designerunterstützung
		//
		InitializeComponent();

		// Stored before any node exists; GetBenötigteModule, GetPA, the drag handlers and
		// IsLoeschbar read the mode and the error list from it.
		this.projekt = prj;

		//
		// Kontextmenü initialisieren
		//
		this.contextMenu1.MenuItems.Add(new MenuItem(Form1.res.GetString("txt24") , new EventHandler(AllesKolabieren_Activate)));
		this.contextMenu1.MenuItems.Add(new MenuItem(Form1.res.GetString("txt25"), new EventHandler(AllesExpandieren_Activate)));
	}

	//---------------------------------------------------------------------------------------------
	// 
	public HardwareView(SerializationInfo i, StreamingContext context)
	{
		// Restores only the saved module list under the key written by GetObjectData; the modules
		// become tree nodes only when Deserialisierung is called afterwards.
		this.ladelist = (ArrayList) i.GetValue("Hardware", typeof(ArrayList));
		this.projekt = (IProjekt) i.GetValue("prj", typeof(CProjekt)); 
		
		//
		// Erforderlich für die Windows Form-Designerunterstützung
		//
		InitializeComponent();

		//
		// Kontextmenü initialisieren
		//
		this.contextMenu1.MenuItems.Add(new MenuItem(Form1.res.GetString("txt24") , new EventHandler(AllesKolabieren_Activate)));
		this.contextMenu1.MenuItems.Add(new MenuItem(Form1.res.GetString("txt25"), new EventHandler(AllesExpandieren_Activate)));
	}

	//---------------------------------------------------------------------------------------------
	/// 
	public void Deserialisierung()
	{
		// Walks the list filled by the serialization constructor, so it must run after that
		// constructor.
		for (int i = 0; i < this.ladelist.Count; i++)
		{
			IModul mod = (IModul) this.ladelist[i];

			//--- CCEasy-CPU Konvertierung --------------------------------
			if(mod is CPU && (mod as ICPU).GetVersion() < 512)
			{
				// A CPU with a version below 512 is offered for conversion. Answering Yes adds a
				// new CPU_CCEasy(1) in its place, and the saved CPU's data are not deserialized;
				// No keeps the old CPU with its data.
				DialogResult sel = MessageBox.Show(this, Form1.res.GetString("txt405").Replace("\\n", "\n"),
					Form1.res.GetString("txt405a"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if(sel == DialogResult.Yes)
				{
					mod = new CPU_CCEasy(1);
					this.AddModul(mod);
				}
				else
				{
					mod.Deserialisierung();	// Modulspezifische (De)serialisierung
					this.AddModul(mod);
				}
			}
			else
			{
				// Each module restores its own state before AddModul places it, sorts the tree and
				// raises the change events.
				mod.Deserialisierung();	// Modulspezifische (De)serialisierung
				this.AddModul(mod);
			}
			//-------------------------------------------------------------
		}
	}

	//---------------------------------------------------------------------------------------------
	/// 
	public void Initialisierung()
	{
		// Only top-level nodes are visited; each HardwareItem initializes its own children.
		foreach (HardwareItem item in this.Nodes)
			item.Initialisierung();
	}

	//---------------------------------------------------------------------------------------------
	// 
	public void GetObjectData(SerializationInfo si, StreamingContext c)
	{
		// Saves the top-level nodes as an ArrayList next to the project, under the keys read back
		// by the serialization constructor.
		si.AddValue("Hardware", this.ToArray());
		si.AddValue("prj", this.projekt);
	}

	//---------------------------------------------------------------------------------------------
	private void AllesKolabieren_Activate(object sender, System.EventArgs e)
	{
		// Controls nicht zeichnen
		bool UpdateGesetzt = this.BeginUpdateEx();

		// Wenn Knoten nicht alle invisible sind, erstes deselektieren/selektieren
		if (this.Nodes.Count > 0)
			this.SelectedNode = this.Nodes[0];

		// Alles Kolabieren
		this.CollapseAll();
		
		// Zeichnen wieder erlauben
		this.EndUpdateEx(UpdateGesetzt);
	}

	//---------------------------------------------------------------------------------------------
	private void AllesExpandieren_Activate(object sender, System.EventArgs e)
	{
		// Controls nicht zeichnen
		bool UpdateGesetzt = this.BeginUpdateEx();

		// Wenn Knoten nicht alle invisible sind, erstes deselektieren/selektieren
		if (this.Nodes.Count > 0)
			this.SelectedNode = this.Nodes[0];

		// Alles Expandieren
		this.ExpandAll();

		// neu zeichnen
		this.Invalidate();

		// Zeichnen wieder erlauben
		this.EndUpdateEx(UpdateGesetzt);
	}

	//---------------------------------------------------------------------------------------------
	public ushort[] GetBenötigteModule()
	{
		// The result holds two words per module: first the group in the high byte plus the ID,
		// then the module version. Example: group 2, ID 5, version 3 gives 0x0205 (517) followed
		// by 3.
		ushort[] BenötigteModule = null;

		//-------------------------------------------------
		// 1. Länge vom BenötigteModule-Array holen
		//
		ICPU cpu = GetCPU();

		// Without a CPU the array length is unknown, so null is returned and no module is checked.
		if (cpu != null)
			BenötigteModule = new ushort[cpu.GetLängeBenötigteModule()];
		else
			return null;
		//-------------------------------------------------
		
		//-------------------------------------------------
		// 2. Modulliste einfügen
		//
		int i, index=0;

		// Modules are written in the current top-level order of the tree.
		foreach(IModul modul in this.Nodes)
		{
			//
			// Wurde Module bereits hinzugefügt, Fehler auslösen
			//
			for (i=0; i < index; i+=2)
			{
				// Only the module words at even positions are compared, and only their low 7 bits
				// against the ID. An entry with group 0 never counts as a duplicate. A duplicate
				// is reported with false as the second argument, and the module is still written.
				if((BenötigteModule[i] & 0x7F00) != 0
					&& modul.ID == (BenötigteModule[i] & 0x7F))
				{
					String msg = String.Format(Form1.res.GetString("txt308").Replace("\\n","\n"), modul.ID);
					this.projekt.AddError(new CMakeError(msg, false, this, modul, null));
					break;
				}
			}

			//
			// Maximale ANzahl von Modulen erreicht?
			//
			if(index >= BenötigteModule.Length)
			{
				// The message gets the number of modules that fit, since each takes two words; for
				// example, an array of 32 words allows 16. Unlike the duplicate error, this one
				// passes true and ends the loop.
				String msg = String.Format(Form1.res.GetString("txt312"), BenötigteModule.Length / 2);
				this.projekt.AddError(new CMakeError(msg, true, this, modul, null));
				break;
			}

			//
			// Modul und Version einfügen
			//
			BenötigteModule[index++] = (ushort) ((modul.GetGruppe() << 8) + modul.ID); 
			BenötigteModule[index++] = modul.GetVersion();
		}

		return BenötigteModule;
	}

	//---------------------------------------------------------------------------------------------
	public void AddModul(IModul modul)
	{
		try
		{
			// BeforeChange is raised before the tree changes. Any exception from AddToTree, Sort
			// or Expand is shown in a message box instead of reaching the caller.
			this.OnBeforeChange(modul, new ItemChangedInfo(ItemChangedInfo.Art.Add));
			modul.AddToTree(this);
			this.Sort();
			modul.Expand();
		}
		catch (Exception ex)
		{
			MessageBox.Show(this, ex.Message, Form1.res.GetString("Error"),
				MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		finally
		{
			// Changed is raised even when adding failed, so listeners always receive both events.
			this.OnChanged(modul, new ItemChangedInfo(ItemChangedInfo.Art.Add));
		}
	}

	//---------------------------------------------------------------------------------------------
	public bool IsModulBenutzt(Type type)
	{
		// Only types derived from Modul are accepted; others throw. The match is on the exact
		// runtime type, so a subclass of the given type does not count.
		if(!type.IsSubclassOf(typeof(Modul)))
			throw new System.Exception("HardwareView.IsModulBenutzt()" +
				" übernimmt nur Module als Parameter!");

		IModul[] mod_array = this.GetModulArray();

		foreach (IModul mod in mod_array)
		{
			if(mod.GetType() == type)
				return true;
		}

		return false;
	}
	//---------------------------------------------------------------------------------------------
	public IModul FindModul(int grid)
	{
		// Returns the first top-level module with that GrID, or null; GetCPU uses this with GrID
		// 1.
		foreach (IModul mod in this.Nodes)
		{
			if (mod.GetGrID() == grid)
				return mod;
		}

		return null;
	}
	//---------------------------------------------------------------------------------------------
	protected void PAInitialisieren()
	{
		// Gives each module the start of its block in the process image as the running sum of the
		// preceding block lengths. Lengths 10 and 6 give PAIndex 0 and 10. The sum is kept in a
		// ushort.
		ushort akpaindex = 0;

		foreach (IModul mod in this.Nodes)
		{
			mod.PAIndex = akpaindex;
			akpaindex += (ushort) mod.GetPALength();
		}
 	}

	//---------------------------------------------------------------------------------------------
	public ArrayList ToArray()
	{
		ArrayList items = new ArrayList();
		// Only the top-level module nodes are included.
		items.AddRange(this.Nodes);

		return items;
	}

	//---------------------------------------------------------------------------------------------
	public void Clear()
	{
		this.BeginUpdate();

		// The static operand selection is dropped before the nodes are removed.
		Operand.ExSelected = null;

		// The child controls placed over the nodes are removed together with the nodes.
		this.Controls.Clear();
		this.Nodes.Clear();

		this.EndUpdate();
	}

	//---------------------------------------------------------------------------------------------
	public ushort[] GetPA()
	{
		ushort akpapos = 0;		// akuelle Stelle im PA-Feld, relativ zu modul.PAIndex
		// Running offset into the configuration array. Each module receives it in GetPA, and it
		// advances by that module's GetModulKonfigLength.
		ushort akkonfigpos = 0;
		ushort[] pa;
		// Used as the buffer length only when no CPU exists. The missing CPU is then reported as
		// an error, and the image is still built.
		int palength = 1000000;

		// PAIndex values are refreshed first so they follow the current node order.
		PAInitialisieren();

		ICPU cpu = this.GetCPU();
		if (cpu == null)
			this.projekt.AddError(new CMakeError(Form1.res.GetString("txt27"), true, this, null, null));
		else
			palength = cpu.GetLängePA();

		ushort[] PA = new ushort[palength];

		int last_index = 0;
		foreach (IModul modul in this.Nodes)
		{
			// Each module returns its block for the current configuration offset; the blocks are
			// copied back to back into PA.
			pa = modul.GetPA(akkonfigpos);

			//--- Überlauf? -------------------------
			if (PA.Length < (akpapos + pa.Length))
			{
				// A block that would not fit ends the loop with an error; the blocks copied before
				// it stay in the returned array.
				this.projekt.AddError(new CMakeError(Form1.res.GetString("txt312"),
					true, this, modul, null));
				break;
			}
			//---------------------------------------

			pa.CopyTo(PA, akpapos);

			//--- rel. Adr. des vorigen Objektes eintragen (Modul or _G.Item) -----------
			if(akpapos > 0) // Bei den vorigen Aufrufen sitzen BEIDE im nächsten Kopf
				PA[last_index] = akpapos;
			// Remembers where this block starts so the next block can write its own start offset
			// into this block's first word. Blocks of 10 and 6 words at 0 and 10 leave PA[0] = 10;
			// the last block keeps the first word it came with.
			last_index = akpapos;
			//---------------------------------------------------------------------------
			akpapos += (ushort) pa.Length;
			// Advances by the module's stated configuration length, not by its PA block length.
			akkonfigpos += (ushort) modul.GetModulKonfigLength();
		}

		return PA;
	}

	//---------------------------------------------------------------------------------------------
	public ushort[] GetModulKonfig()
	{
		ushort konfigpos = 0;
		ushort[] modulkonfig, MKonfig;

		ICPU cpu = this.GetCPU();
		// Without a CPU the configuration length is unknown and null is returned, unlike GetPA,
		// which still builds an image.
		if (cpu != null)
			MKonfig = new ushort[cpu.GetLängeKonfigurationArray()];
		else
			return null;

		foreach (IModul modul in this.Nodes)
		{
			modulkonfig = modul.GetModulKonfig();

			//--- Überlauf? -------------------------
			if (MKonfig.Length < (konfigpos + modulkonfig.Length))
			{
				// Overflow ends the loop with an error; configurations copied before it remain in
				// the result.
				this.projekt.AddError(new CMakeError(Form1.res.GetString("txt312"),
					true, this, modul, null));
				break;
			}
			//---------------------------------------

			modulkonfig.CopyTo(MKonfig, konfigpos);
			// Configurations are packed back to back in node order with no gaps.
			konfigpos += (ushort) modulkonfig.Length;
		}

		return MKonfig;
	}

	//---------------------------------------------------------------------------------------------
	protected override void OnItemDrag(ItemDragEventArgs e)
	{
		// Dragging is only allowed in programming mode. Otherwise the status bar gets a message
		// that includes the current mode.
		if(this.projekt.progModus != Form1.ProgModus.Programieren)
		{
			if (OnStatusBarMessage != null)
				OnStatusBarMessage(this, Form1.res.GetString("txt28") + this.projekt.progModus.ToString() + Form1.res.GetString("txt29"));
		}
		else if(e.Item.GetType().IsSubclassOf(typeof(WertItem)))
		{
			// Only items of a class derived from WertItem can be dragged. Their operand is
			// published through the static Form1.DragedItem, which the drop handlers read instead
			// of the data in the event.
			DragedItemSource = (WertItem) e.Item;

			//------- global für Drag-Quelle --------------
			Form1.DragedItem = ((WertItem)DragedItemSource).operand;
			//----------------------------------------------

			// This drags the item.
			this.DoDragDrop(Form1.DragedItem, DragDropEffects.Copy | DragDropEffects.Move);
		}
	}

	//---------------------------------------------------------------------------------------------
	// This event is raised when an object is dragged over the control's bounds.
	//---------------------------------------------------------------------------------------------
	protected override void OnDragOver(System.Windows.Forms.DragEventArgs e) 
	{
		base.OnDragOver(e);

		// Acceptance depends on Form1.DragedItem, not on the event data. A module can be dropped
		// here; an operand dragged out of this tree is refused.
		if(Form1.DragedItem is IModul)
		{
			e.Effect = DragDropEffects.Copy;
		}
		else	// nur Module lassen sich im Hardwarebaum ablegen
			e.Effect = DragDropEffects.None;
	}

	//---------------------------------------------------------------------------------------------
	protected override void OnDragDrop(DragEventArgs e)
	{
		base.OnDragDrop(e);

		if (Form1.DragedItem is IModul)
		{
			// The dropped module object itself is inserted, whereas a paste builds a fresh module
			// from ModulList.
			this.AddModul((IModul) Form1.DragedItem);

			// erst nach AddModul()
			Form1.DragedItem = null;
		}
		else
		{
			// Client-Koordinaten berechnen
			Point pt = new Point(e.X, e.Y);
			pt = this.PointToClient(pt);	
			HardwareItem dest_node = (HardwareItem)this.GetNodeAt(pt);	// Unter der Maus liegender Knoten
		}
	}

	//---------------------------------------------------------------------------------------------
	protected override void OnMouseDown(MouseEventArgs e)
	{
		base.OnMouseDown (e);

		CMakeError.BaloonFenster.Hide();	// bei Maus- oder Tastatur-Event Baloon verschwinden lassen.

		//-- unter der Maus liegender Knoten -------------------
		Point pt = new Point(e.X, e.Y);
		// Mouse coordinates are already client coordinates here; the node is null over empty
		// space.
		HardwareItem dest_node = (HardwareItem)this.GetNodeAt(pt);	

		//-- Kontextmenü ---------------------------------------
		if(e.Button == MouseButtons.Right)
		{
			// A right-click selects the node under the mouse and attaches a menu built for it.
			// Over empty space the selection is cleared and only the tree-wide entries remain.
			this.SelectedNode = dest_node;
			this.ContextMenu = this.GetContextMenu(dest_node);
		}

		//-- Edit aktivieren/deaktivieren ----------------------
		if (dest_node != null)
			this.LabelEdit = dest_node.Editierbar();
	}

	//---------------------------------------------------------------------------------------------
	public ContextMenu GetContextMenu(HardwareItem item)
	{
		// A new menu is built on each call: the item's own entries, a separator if there were any,
		// then the collapse-all and expand-all entries added in the constructor.
		ContextMenu cm = new ContextMenu();

		// selektiertes Item davor
		if(item != null)
		{
			cm.MergeMenu(item.GetPopupMenu());
			if(cm.MenuItems.Count > 0)
				cm.MenuItems.Add("-");
		}
		
		cm.MergeMenu(this.contextMenu1);

		return cm;
	}
	//---------------------------------------------------------------------------------------------
	protected override void OnDoubleClick(EventArgs e)
	{
		base.OnDoubleClick (e);

		//----- wenn das Item Editierbar ist, Editieren auslösen -------------
		if(this.SelectedNode != null)
		{
			// A double-click starts a rename only for items whose Editierbar() returns true.
			// LabelEdit is switched on first because TreeNode.BeginEdit requires it.
			if(((HardwareItem)this.SelectedNode).Editierbar() == true)
			{
				this.LabelEdit = true;
				(this.SelectedNode as HardwareItem).BeginEdit();
			}
		}
		//--------------------------------------------------------------------
	}
	//---------------------------------------------------------------------------------------------
	protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
	{
		// Kontextmenü mit Komma oder Mausklick liegt im Fokus?
		// => Rename-Teil+Textoperand müssen von der Hardware-Ansicht übernommen werden.
		if (!fWarteAufEdit)
		{
			// The first edit request is cancelled and replayed 10 ms later by RenameTimer, which
			// first sets the node text to the operand name; the flag lets that replayed BeginEdit
			// through.
			if(this.SelectedNode != null)
			{
				fWarteAufEdit = true;
				e.CancelEdit = true;
				this.RenameTimer.Start();
			}
		}
	}
	//---------------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------------
	private void RenameTimer_Elapsed(object sender, System.EventArgs e)
	{
		// Nach Komma --> es müssen auch die Textoperanden - Änderungen aufgenommen werden.
		this.RenameTimer.Stop();

		// TextEdit Beginn
		EvtaVel.Form1.form.StartTextEdit();

		// Change Teil-Name with Text-Operand
		((HardwareItem)this.SelectedNode).Text = ((WertItem)this.SelectedNode).operand.Name;

		// nach Rename-Kommando
		this.SelectedNode.BeginEdit();
	}
	//---------------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------------
	protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
	{
		// Cleared first so the next rename again takes the two-pass route through RenameTimer.
		fWarteAufEdit = false;

		base.OnAfterLabelEdit(e);

		// TextEdit Ende
		Form1.form.EndTextEdit();

		//-----------------------------------------------
		e.CancelEdit = true;

		// CancelEdit keeps the tree from applying the raw label; the text is set through SetText
		// instead. A null label means the edit was abandoned, and the operand name is shown again.
		if (e.Label != null)
		{
			// Falsche Zeichen im Namen entfernen
			string label = e.Label.Trim();

			// Duplicate names are checked in the module that owns the parent node. The edited node
			// is expected to have a HardwareItem parent, and without a module the edit ends
			// unchanged.
			IModul mod = (e.Node.Parent as HardwareItem).GetModul();
			if (mod == null)
				return;

			//-- Wenn dieser Name schon existiert, LabelEdit solange aufrufen,
			//-- bis kein gültiger Name durch den Benutzer eingegeben wird
			bool Vorhanden = mod.NameVorhanden((WertItem)e.Node, label);
			// An empty label or a name already in use reopens the editor with LabelEdit still on,
			// so the edit goes on until a valid name is typed or it is abandoned. SetText may
			// alter the label, and its returned text becomes the operand name.
			if (label.Length > 0 && !Vorhanden)
			{
				label = ((IWertNode)e.Node).SetText(label);
				((IWertNode)e.Node).operand.Name = label;

				this.OnChanged(this, new ItemChangedInfo(ItemChangedInfo.Art.Changed));
			}
			else
			{
				if (Vorhanden)
				{
					// Meldung:  "Name wird für Eingabe benutzt.\nSie müssen einen anderen wählen."
					String str = Form1.res.GetString("txt32").Replace("\\n", "\n");	// wegen Zugriff auf Designer.cs
					// The message is built from resource texts around the rejected label and the
					// module name.
					MessageBox.Show(this.Parent, Form1.res.GetString("txt30") + label + Form1.res.GetString("txt31")
						+ mod.Name + str, this.Parent.Text,
						MessageBoxButtons.OK, MessageBoxIcon.Information);
				}

				e.Node.BeginEdit();
				return;
			}
		}
		else
		{
			((IWertNode)e.Node).SetText(((IWertNode)e.Node).operand.Name);
		}

		// Reached after a successful rename or an abandoned edit; OnMouseDown, F2 and a
		// double-click switch editing on again.
		this.LabelEdit = false;
	}
	//---------------------------------------------------------------------------------------------
	protected override void OnAfterSelect(TreeViewEventArgs e)
	{
		base.OnAfterSelect (e);

		// Operand anzeigen
		if(e.Node.GetType().IsSubclassOf(typeof(WertItem)))
		{
			// Selecting a value item marks its operand as selected; selections in the program
			// views are then cleared.
			if(((WertItem)e.Node).operand != null)
				((WertItem)e.Node).operand.Selected = true;
		}

		// selektierte Eindrücke in diversen Tabs löschen, die an Hardware gebunden sind.
		this.projekt.DeselectAllProgrammViewNodes();
	}
	//---------------------------------------------------------------------------------------------
	protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
	{
		base.OnBeforeCollapse (e);

		// During a batch update, the re-layout is deferred to EndUpdateEx.
		if(this.IsUpdating == true)
		{
			this.fControlsAktualisieren = true;
			return;
		}

		this.ControlsAktualisieren();		
	}
	//---------------------------------------------------------------------------------------------
	protected override void OnAfterCollapse(TreeViewEventArgs e)
	{
		if(this.IsUpdating == true)
		{
			this.fControlsAktualisieren = true;
			return;
		}

		this.ControlsAktualisieren();
		this.scrollTimer.Start();	// Mono ordnet die Knoten erst danach neu an
	}
	//---------------------------------------------------------------------------------------------
	protected override void OnAfterExpand(TreeViewEventArgs e)
	{
		if(this.IsUpdating == true)
		{
			this.fControlsAktualisieren = true;
			return;
		}

		this.ControlsAktualisieren();		
		this.scrollTimer.Start();	// Mono ordnet die Knoten erst danach neu an
	}
	//---------------------------------------------------------------------------------------------
	public void OnBeforeChange(object sender, ItemChangedInfo info)
	{
		if (this.BeforeChange != null)
			this.BeforeChange(sender, info);
	}
	//---------------------------------------------------------------------------------------------
	public void OnChanged(object sender, ItemChangedInfo info)
	{
		if (this.Changed != null)
			this.Changed(sender, info);
	}
	//---------------------------------------------------------------------------------------------
	protected override void OnResize(EventArgs e)
	{
		base.OnResize (e);

		// During a batch update, a resize does not lay out the controls, and no deferral flag is
		// set.
		if(IsUpdating == false)
			this.ControlsAktualisieren();
	}
	//---------------------------------------------------------------------------------------------
	public void ControlsAktualisieren()
	{
		// When called from EndUpdateEx, IsUpdating is still true, so BeginUpdateEx returns false
		// here and the outer call ends the update.
		if(this.Nodes.Count > 0)
		{
			bool UpdateGesetzt = this.BeginUpdateEx();
			foreach(IModul modul in this.Nodes)
			{
				modul.SubControlsAktualisieren();
			}
			this.EndUpdateEx(UpdateGesetzt);
		}
	}
	//---------------------------------------------------------------------------------------------
	public void ControlsVerstecken()
	{
		// Hides every child control of the tree. It runs before scrolling and before a mode
		// change, and ControlsAktualisieren runs later.
		bool UpdateGesetzt = this.BeginUpdateEx();
		foreach(Control c in this.Controls)
		{
			c.Hide();
		}
		this.EndUpdateEx(UpdateGesetzt);
	}
	//---------------------------------------------------------------------------------------------
	protected override void OnKeyDown(KeyEventArgs e)
	{
		// Plain Delete deletes the selection here; Shift+Delete is a different key value and means
		// cut in the switch below.
		if(e.KeyData == Keys.Delete)
			this.MarkiertesLöschen();

		switch(e.KeyData)
		{
			case Keys.F2:
				//------ "Rename" auslösen -------------------------
				if(this.SelectedNode != null)
				{
					if(((HardwareItem)this.SelectedNode).Editierbar() == true)
					{
						this.LabelEdit = true;
						(this.SelectedNode as HardwareItem).BeginEdit();
					}
				}
				//--------------------------------------------------
				break;
			// Ctrl+C and Ctrl+Insert copy the selected module or operand.
			case Keys.Control | Keys.C:
			case Keys.Control | Keys.Insert:
				// Kopieren
				this.KopierenInZwischenablage();
				break;
			// Cut deletes only when something was copied. MarkiertesLöschen then deletes only
			// modules in programming mode, so cutting an operand leaves it in place.
			case Keys.Control | Keys.X:
			case Keys.Shift | Keys.Delete:
				// Ausschneiden
				if(this.KopierenInZwischenablage())
					// Löschen
					this.MarkiertesLöschen();
				break;
			// Paste only takes module data; see EinfügenAusZwischenablage.
			case Keys.Control | Keys.V:
			case Keys.Shift | Keys.Insert:
				// Einfügen
				this.EinfügenAusZwischenablage();
				break;
			default:
				break;
		}
	}
	//---------------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------------
	/// <summary>
	/// Die verwendeten Ressourcen bereinigen.
	/// </summary> 
	protected override void Dispose( bool disposing )
	{
		// Disposes the image list and both timers, which were created inside components.
		if( disposing )
		{
			if (components != null) 
			{
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}
	//---------------------------------------------------------------------------------------------
	#region Vom Komponenten-Designer generierter Code
	/// <summary>
	/// Erforderliche Methode für die Designerunterstützung.
	/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HardwareView));
		this.imageList1 = new System.Windows.Forms.ImageList(this.components);
		this.RenameTimer = new System.Windows.Forms.Timer(this.components);
		this.contextMenu1 = new System.Windows.Forms.ContextMenu();
		this.scrollTimer = new System.Windows.Forms.Timer(this.components);
		this.SuspendLayout();
		// 
		// imageList1
		// 
		this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
		this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
		this.imageList1.Images.SetKeyName(0, "");
		this.imageList1.Images.SetKeyName(1, "");
		this.imageList1.Images.SetKeyName(2, "");
		this.imageList1.Images.SetKeyName(3, "");
		this.imageList1.Images.SetKeyName(4, "");
		this.imageList1.Images.SetKeyName(5, "");
		this.imageList1.Images.SetKeyName(6, "");
		this.imageList1.Images.SetKeyName(7, "");
		this.imageList1.Images.SetKeyName(8, "");
		this.imageList1.Images.SetKeyName(9, "");
		this.imageList1.Images.SetKeyName(10, "AddKanal.ico");
		// 
		// RenameTimer
		// 
		this.RenameTimer.Interval = 10;
		this.RenameTimer.Tick += new System.EventHandler(this.RenameTimer_Elapsed);
		// 
		// scrollTimer
		// 
		this.scrollTimer.Tick += new System.EventHandler(this.scrollTimer_Tick);
		// 
		// HardwareView
		// 
		this.AllowDrop = true;
		this.Dock = System.Windows.Forms.DockStyle.Fill;
		this.ImageIndex = 0;
		this.ImageList = this.imageList1;
		this.ItemHeight = 18;
		this.SelectedImageIndex = 0;
		this.ShowNodeToolTips = true;
		this.TabIndex = 1;
		this.ResumeLayout(false);

	}
	#endregion
	//---------------------------------------------------------------------------------------------
	//
	// 
	public void ViewModusChanged(Form1.ProgModus mod)
	{
		// The node-specific menu is dropped; OnMouseDown builds a new one on the next right-click.
		this.ContextMenu = null;

		// Controls are hidden before the modules switch mode and laid out again afterwards.
		this.ControlsVerstecken();

		foreach (IModul mods in this.Nodes)
			mods.ChangeModus(mod);

		this.ControlsAktualisieren();
	}
	//---------------------------------------------------------------------------------------------
	// 
	public void GetValuesFromPA(HardwareItem.Typen typ)
	{
		// Forwards the type to each top-level module in tree order; the overload below forwards
		// without a type.
		foreach (IModul mod in this.Nodes)
		{
			mod.GetValuesFromPA(typ);
		}
	}
	//---------------------------------------------------------------------------------------------
	// 
	public void GetValuesFromPA()
	{
		foreach (IModul mod in this.Nodes)
		{
			mod.GetValuesFromPA();
		}
	}
	//---------------------------------------------------------------------------------------------
	// 
	public void Sort()
	{
		// Moves the first node whose GrID is lower than its predecessor's one place up, then
		// starts over, until a pass makes no move. GrIDs 1, 5, 3 become 1, 3, 5 after one move and
		// a clean pass.
		do
		{
			int lastid = 0;
			bool sorted = false;

			foreach (IModul mod in this.Nodes)
			{
				if (mod.GetGrID() < lastid)
				{
					// Removing and inserting at index - 1 swaps the node with its predecessor. The
					// loop breaks at once because the collection has just changed.
					int index = mod.Index;
					this.Nodes.RemoveAt(index);
					this.Nodes.Insert(index - 1, (TreeNode) mod);
					sorted = true;
					break;
				}
				lastid = mod.GetGrID();
			}

			if (!sorted)
				break;
		} while (true);
	}
	//---------------------------------------------------------------------------------------------
	// 
	public void MakeErrorBehandlung(object sender, CMakeError error)
	{
		//----- Item expandieren --------------------------------------------
		if(error.BaseErrorItem != null)
			(error.BaseErrorItem as HardwareItem).Expand();

		//----- eigene Behandlung -------------------------------------------
		error.ShowBaloon();
	}

	//---------------------------------------------------------------------------------------------
	// 
	public ICPU GetCPU()
	{
		// The CPU is the module at GrID 1. The result is null if there is none, and the cast
		// expects that node to be a CPU.
		return (CPU) this.FindModul(1);
	}

	
	//---------------------------------------------------------------------------------------------
	// 
	public void Reset()
	{
		foreach(IModul mod in this.Nodes)
		{
			mod.Reset();
		}

		// Invalidate(true) repaints the child controls as well as the tree.
		this.Invalidate(true);
	}


	//---------------------------------------------------------------------------------------------
	// 
	public void ResetOutputs()
	{
		foreach(IModul mod in this.Nodes)
		{
			mod.ResetOutputs();
		}

		this.Invalidate(true);
	}

	//---------------------------------------------------------------------------------------------
	public bool IsObjektAusgewaehlt()
	{
		bool bGueltig = this.SelectedNode != null;

		return bGueltig;
	}

	//---------------------------------------------------------------------------------------------
	public bool IsLoeschbar()
	{
		// Deletion needs programming mode and a selected module node; value items cannot be
		// deleted this way.
		bool bGueltig = this.GetProjekt().progModus == Form1.ProgModus.Programieren &&
			this.SelectedNode != null &&
			(this.SelectedNode as HardwareItem) is IModul;
		
		return bGueltig;
	}
		
	//---------------------------------------------------------------------------------------------
	public bool IsDatenKompatibelInZwischenablage()
	{
		// Zwischenablage-Inhalt holen
		System.Windows.Forms.IDataObject ido = System.Windows.Forms.Clipboard.GetDataObject();

		// Format ermitteln und Daten abgleichen
		return ido.GetDataPresent(Form1.ModulFormat.Name);
	}

	//---------------------------------------------------------------------------------------------
	public bool KopierenInZwischenablage()
	{
		if (this.IsObjektAusgewaehlt() == false)
			return false;

		// Kopieren -----
		DataObject dato = null;
		// A module is put on the clipboard as its tree node under the module format; a value item
		// puts only its operand under the operand format.
		if ((this.SelectedNode as HardwareItem) is IModul)
		{
			dato = new DataObject(Form1.ModulFormat.Name, this.SelectedNode);
		}
		else if((this.SelectedNode as TreeNode) is WertItem ||
			this.SelectedNode.GetType().IsSubclassOf(typeof(WertItem)))
		{
			dato = new DataObject(Form1.OperandFormat.Name, (this.SelectedNode as WertItem).operand);
		}
		else
			return false;

		// With false as the second argument, the data stay on the clipboard only while this
		// program runs.
		System.Windows.Forms.Clipboard.SetDataObject(dato, false);

		return true;
	}

	//---------------------------------------------------------------------------------------------
	public void EinfügenAusZwischenablage()
	{
		// Operand data on the clipboard is ignored; only the module format can be pasted into this
		// tree.
		if (this.IsDatenKompatibelInZwischenablage() == false)
			return;

		// Zwischenablage-Inhalt holen
		System.Windows.Forms.IDataObject ido = System.Windows.Forms.Clipboard.GetDataObject();

		// Einfügen
		IModul new_modul = (IModul) ido.GetData(Form1.ModulFormat.Name);

		//-- Modul neu aus Modullist erzeugen (Klassen-Version --
		if(new_modul != null)
		{
			try
			{
				// A fresh module is looked up in ModulList by the pasted module's group shifted
				// into the high byte and by its version, so the pasted object itself is not
				// inserted. Group 2 gives the key 0x0200 (512).
				new_modul = ModulList.GetModul(
					new_modul.GetGruppe() << 8, new_modul.GetVersion());
			}
			catch (ModulList.GetModulException getme)
			{
				MessageBox.Show(Form1.form,  getme.Message,
					Form1.res.GetString("Fehler"),
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.Cursor = Cursors.Default;
				return;
			}
			this.AddModul(new_modul);
		}
		//--------------------------------------------------------
	}

	//---------------------------------------------------------------------------------------------
	public void MarkiertesLöschen()
	{
		if (this.IsLoeschbar() == false)
			return;

		// The cursor is reset on both paths; an exception from ModulLöschen is passed on to the
		// caller.
		this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

		try
		{
			if((this.SelectedNode as HardwareItem) is IModul)
				(this.SelectedNode as IModul).ModulLöschen();
		}
		catch (Exception ex)
		{
			this.Cursor = System.Windows.Forms.Cursors.Default;
			throw ex;
		}
		
		this.Cursor = System.Windows.Forms.Cursors.Default;
	}
	//---------------------------------------------------------------------------------------------

	//---------------------------------------------------------------------------------------------
	/// <summary>
	/// ist GrID schon vorhanden?
	/// </summary>
	/// <param name="GrID"></param>
	/// <returns></returns>
	public bool IsModulAdresseBelegt(int GrID)
	{
		// Exact comparison with each top-level module's GetGrID, unlike the overload below, which
		// compares only the ID part.
		foreach (IModul mod in this.Nodes)
		{
			if(mod.GetGrID() == GrID)
				return true;
		}

		return false;
	}
	//---------------------------------------------------------------------------------------------
	/// <summary>
	/// ist GrID schon durch ein anderes Modul belegt?
	/// </summary>
	/// <param name="GrID">Zu prüfende Modul-Adresse</param>
	/// <param name="modul">Modul, dass diese Adresse verwendet und ausgeschlossen werden soll</param>
	/// <returns></returns>
	public bool IsModulAdresseBelegt(int GrID, IModul modul)
	{
		foreach (IModul mod in this.Nodes)
		{
			// GrID 0x0305 masks to ID 5 and so clashes with any other module of ID 5 in a non-zero
			// group; modules of group 0 and the given module itself are skipped.
			if(mod.ID == (GrID & 0x7F) && mod.GetGruppe() != 0 && mod != modul)	// die ID gilt über alle Gruppen (wie in AddToTree)
				return true;
		}

		return false;
	}
	//---------------------------------------------------------------------------------------------
	protected override void WndProc(ref Message m)
	{
		// The base control handles the message first; the code below only adds the handling of
		// embedded controls.
		base.WndProc(ref m);
		
		int fwdBy;
		ScrollEventType type;
		switch (m.Msg)
		{
			case WM_MOUSEWHEEL:
				// The low word of WParam is read as a ScrollEventType code and bits 16 to 23 as
				// the position. Any wheel message not decoded as EndScroll hides the controls and
				// restarts the timer, so the re-layout waits until the wheel is idle for one
				// interval.
				type = (ScrollEventType) Enum.Parse(typeof(ScrollEventType), ((m.WParam.ToInt32() & 0xffff)).ToString());
				fwdBy = (int) ((m.WParam.ToInt64() >> 16) & 0xff);
				if(type == ScrollEventType.EndScroll)
					return;
			
				this.scrollTimer.Stop();
				this.ScrollLeistePos = fwdBy;
				this.ControlsVerstecken();
				this.scrollTimer.Start();
				break;	
			//---------------------------------------------------------------------
			case WM_HSCROLL:
			case WM_VSCROLL:
				type = (ScrollEventType) Enum.Parse(typeof(ScrollEventType), ((m.WParam.ToInt32() & 0xffff)).ToString());
				fwdBy = (int) ((m.WParam.ToInt64() >> 16) & 0xff);

				// Step and page clicks lay out the controls at once. Other codes hide them and
				// restart the timer only when the position changed, so repeated messages at one
				// position do nothing.
				switch (type)
				{
					case ScrollEventType.SmallDecrement:
					case ScrollEventType.SmallIncrement:
					case ScrollEventType.LargeDecrement:
					case ScrollEventType.LargeIncrement:
						this.ControlsAktualisieren();	// Wegen Nachkomma-Problemen (-> z.B. false.5 als PA)
						break;
					case ScrollEventType.EndScroll:
						break;

					default: 
						if (this.ScrollLeistePos != fwdBy)
						{
							this.scrollTimer.Stop();
							this.ScrollLeistePos = fwdBy;
							this.ControlsVerstecken();
							this.scrollTimer.Start();
						}
						break;
				} // switch
				break;
			//---------------------------------------------------------------------
		} // switch
	}
	//---------------------------------------------------------------------------------------------
	public void HintergrundAktualisieren()
	{
		// Each top-level node is cast to HardwareItem and refreshes its own background.
		foreach (HardwareItem mod in this.Nodes)
		{
			mod.HintergrundAktualisieren();
		}
	}
	//---------------------------------------------------------------------------------------------
	public IModul[] GetModulArray()
	{
		// Each slot holds the node at the same index, so the array follows the tree order.
		int modcount = this.GetModulCount();
		IModul[] mod = new IModul[modcount];

		for(int i=0; i < modcount; i++)
		{
			try
			{
				mod[i] = this.Nodes[i] as IModul;	// hier können null-Werte auftreten!!
			}
			catch (System.Exception)
			{
			}
		}

		return mod;
	}
	//---------------------------------------------------------------------------------------------
	public int GetModulCount()
	{
		return this.Nodes.Count;
	}

	//---------------------------------------------------------------------------------------------
	// 
	public bool BeginUpdateEx()
	{
		// Only the first caller starts the update and gets true. Nested callers get false and pass
		// it to EndUpdateEx, so only the outermost call ends the update.
		if(this.IsUpdating == false)
		{
			this.BeginUpdate();
			this.IsUpdating = true;

			return true;
		}

		return false;
	}

	//---------------------------------------------------------------------------------------------
	// 
	public void EndUpdateEx(bool BeginUpdateExResultat)
	{
		if(BeginUpdateExResultat == true)
		{
			// A re-layout deferred by expand or collapse runs after drawing is enabled again.
			// IsUpdating is still true during it, so its own BeginUpdateEx does not start a nested
			// update.
			this.EndUpdate();
			
			if(this.fControlsAktualisieren == true)
			{
				this.ControlsAktualisieren();
				fControlsAktualisieren = false;
			}

			this.IsUpdating = false;
		}
	}		
	//---------------------------------------------------------------------------------------------
	public void GetMinimalFirmwareVersion(out uint hauptVersion, out uint subVersion)
	{
		// Starts at 0.0 and keeps the highest pair over all modules, comparing the main version
		// first: 2.7 beats 2.3, and 3.0 beats 2.7. With no modules the result stays 0.0.
		hauptVersion = subVersion = 0;

		IModul[] mod = this.GetModulArray();

		uint akmodhaupt, akmodsub;

		foreach (IModul m in mod)
		{
			m.GetMinimalFirmwareVersion(out akmodhaupt, out akmodsub);
			if(akmodhaupt > hauptVersion ||
				(akmodhaupt == hauptVersion && akmodsub > subVersion))
			{
				hauptVersion = akmodhaupt;
				subVersion = akmodsub;
			}
		}
	}

	//---------------------------------------------------------------------------------------------
	//
	private void scrollTimer_Tick(object sender, System.EventArgs e)
	{
		// Stopped first so the timer fires once per burst of scroll, expand or collapse events.
		this.scrollTimer.Stop();

		this.ControlsAktualisieren();
	}
	//---------------------------------------------------------------------------------------------
} // <- CLASS ------------------------------------------------------------------------------------
} // <- NAMESPACE --------------------------------------------------------------------------------
