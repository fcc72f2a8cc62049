/*
 * A tree node that stands for one parameter slot of a program tree and holds the Operand placed in
 * it. The constructor's data flow and data type decide which insert and delete entries the context
 * menu offers, and IsKompatibel decides which operands SetOperand accepts. SetOperand and
 * DeleteParameter swap operands, wire the item to the operand, and raise BeforeChange/Changed,
 * which are also forwarded to the owning program part. A side Label shows the operand's live value
 * outside programming mode. After binary or SOAP deserialization, Deserialisierung must run to
 * rebuild Nodes from nodeList and re-attach the operand; Initialisierung then handles forced
 * operands. Make validates the slot and returns the operand's code words.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using EvtaVel;

namespace ProgrammSpace
{
    [Serializable()]
    public class TreeItem : TreeNode, ISerializable
	{
		public enum DruckAtribute{Normal, PermanentMerker}
		/// <summary>
		/// Yields PermanentMerker only when the operand is a Merker with Haftmerker set; a null
		/// operand or any other kind yields Normal.
		/// </summary>
		public DruckAtribute druckAtribut
		{
			get
			{
				if(operand != null && operand.art == Operand.Art.Merker && ((Merker)operand).Haftmerker)
					return DruckAtribute.PermanentMerker;
				return DruckAtribute.Normal;
			}
		}
		/// <summary>
		/// Separate control placed to the right of the node's bounds to show the current value; the
		/// constructor forwards its MouseDown to the program part.
		/// </summary>
		public Label label = new Label();
		public enum TTreeItemDataFlow		{Blank, Input, Output, InOut, MacroParameter }
		public enum TTreeItemDataTypes		{NoData, Typenlos, Analog, Digital, DLSink}
		/// <summary>
		/// Falls back to the TreeView of MacroKopieVom when this item is not in a tree, so a
		/// detached copy can still reach its program part and project; null when neither is
		/// available.
		/// </summary>
		public IProgrammTeil iProgrammTeil		{get {if(TreeView != null)return TreeView as IProgrammTeil;if(this.MacroKopieVom != null) return this.MacroKopieVom.TreeView as IProgrammTeil;return null;}}
		public EvtaVel.IProjekt GetProjekt(){if(iProgrammTeil==null)return null;return iProgrammTeil.GetProjekt();}
		/// <summary>
		/// Children read by the deserializing constructor; they stay here until Deserialisierung or
		/// AddSubItem moves them into Nodes, and GetObjectData writes them back when Nodes is
		/// empty.
		/// </summary>
		public ArrayList nodeList;
		/// <summary>
		/// Marked NonSerialized so subscribers are not written out; after deserialization both
		/// events start with no handlers.
		/// </summary>
		[field:NonSerialized]
		public event EvtaVel.ItemChangeEvntHandler BeforeChange;
		[field:NonSerialized]
		public event EvtaVel.ItemChangeEvntHandler Changed;
		protected string _ItemName = "";

		/// <summary>
		/// The setter keeps TreeNode.Name equal to the backing field.
		/// </summary>
		protected virtual string ItemName{get{return _ItemName;}set{Name = _ItemName = value;}}
		public bool Flag;
		public Operand operand = new Operand();
		/// <summary>
		/// When false, OnWertGeaendert shows no value for a Merker flagged MerfachBeschrieben,
		/// except in Simulation mode.
		/// </summary>
		public bool fMerfachBenMerkerWertAusgeben;
		public bool OperandObligatorisch;
		public bool IsOperator;
		public ContextMenu popupMenu = new ContextMenu();

		public TreeItem MacroKopieVom;
		/// <summary>
		/// Every other constructor chains here, so every item gets the label wiring.
		/// </summary>
		public TreeItem(){label.MouseDown += new MouseEventHandler(label_MouseDown);
			label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			label.AutoSize = true;}
		public TTreeItemDataFlow DataFlow;
		public TTreeItemDataTypes DataType;
		/// <summary>
		/// Menu by flow: Input gets both insert entries unless the type is DLSink, Output and InOut
		/// get only the Merker entry, MacroParameter gets both, and Blank gets none. Any non-Blank
		/// item then adds the delete entry and a separator, so an Output item ends up as [Merker
		/// insert, delete, "-"].
		/// </summary>
		public TreeItem(string name, TTreeItemDataFlow F, TTreeItemDataTypes type, int ImageIndex, bool obligatorisch):this()
		{	
			ItemName = name;
			DataFlow = F;
			DataType = type;
			this.ImageIndex = SelectedImageIndex = ImageIndex;
			this.OperandObligatorisch = obligatorisch;
			menuMerkerEinf = new MenuItem(Form1.res.GetString("txt63"), new System.EventHandler(InsertMerkerCallBack));
			menuKonstanteEinf = new MenuItem(Form1.res.GetString("txt64"), new System.EventHandler(InsertKonstanteCallBack));

			switch (F)
			{
				case TTreeItemDataFlow.Input:
					if(type!= TTreeItemDataTypes.DLSink)
					{	
						popupMenu.MenuItems.Add(this.menuMerkerEinf);
						popupMenu.MenuItems.Add(this.menuKonstanteEinf);
					}	
					break;
				case TTreeItemDataFlow.Output:
					popupMenu.MenuItems.Add(this.menuMerkerEinf);
					break;
				case TTreeItemDataFlow.MacroParameter:
					popupMenu.MenuItems.Add(this.menuMerkerEinf);
					popupMenu.MenuItems.Add(this.menuKonstanteEinf);
					break;
				case TTreeItemDataFlow.InOut:
					popupMenu.MenuItems.Add(this.menuMerkerEinf);
					break;
			}	
			if(F != TTreeItemDataFlow.Blank)
			{menuParameterLoeschen  = new MenuItem(Form1.res.GetString("txt65"), new System.EventHandler(DelParameter));
				popupMenu.MenuItems.Add(this.menuParameterLoeschen);
				popupMenu.MenuItems.Add("-");
			}
		}	

		/// <summary>
		/// Reads the keys written by GetObjectData, with enums coming back from ints. Children go
		/// only into nodeList, not Nodes, so Deserialisierung has to follow.
		/// </summary>
		public TreeItem(SerializationInfo i, StreamingContext context):this(i.GetString("ItemName"), (TTreeItemDataFlow)i.GetInt32("DataFlow"), (TTreeItemDataTypes)i.GetInt32("DataType"), i.GetInt32("ImageIndex"), (bool)i.GetBoolean("obligat")){
			operand = (Operand)i.GetValue("operand", typeof(object)); // Mono: ein nachgereichter Verweis passt nur zum eigenen Typ

			this.Flag = (bool)i.GetBoolean("Flag");
			this.nodeList = (ArrayList)i.GetValue("Nodes", typeof(ArrayList));
		}

		/// <summary>
		/// Because operand already equals the value passed, SetOperand skips DeleteParameter and
		/// only reconnects events, text and colours. Each stored child then has its own stored
		/// children attached by AddSubItem, is added to Nodes, and runs Deserialisierung itself.
		/// </summary>
		public virtual void Deserialisierung()
		{
			this.SetOperand(operand);
			if(nodeList != null)
				foreach(TreeItem node in nodeList)
				{
					AddSubItem(node);
					Nodes.Add(node);
					node.Deserialisierung();
				}
		}

		/// <summary>
		/// Children are handled before this item. A forced operand is registered in the project's
		/// forced list, or forced directly when it has no project; any exception also falls back to
		/// forcing directly.
		/// </summary>
		public virtual void Initialisierung()
		{
			foreach(TreeItem i in this.Nodes)
				i.Initialisierung();
			try
			{
			if(operand.IsForced)
			{
				if(operand.projekt!=null)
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

		protected MenuItem menuParameterLoeschen;
		protected MenuItem menuMerkerEinf;
		protected MenuItem menuKonstanteEinf;

		/// <summary>
		/// On NoMoreMerkerException the message is shown and the current operand stays; other
		/// exceptions propagate. On success the new Merker is set and label editing starts so the
		/// user can name it.
		/// </summary>
		void InsertMerkerCallBack(object sender, EventArgs evArg)
		{
			Merker m;

			IProgrammTeil pt = iProgrammTeil;
			try
			{
				m = this.GetProjekt().NewMerker();
				// Merker in Projekt erzeugen
				GetProjekt().AddMerker(pt, m);
			}
			catch(Merker.NoMoreMerkerException exc) 
			{ 
				MessageBox.Show(Form1.form, exc.Message, Form1.res.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return; 
			}
			// Merker setzen
			SetOperand(m);
			//ab jetzt Merkername edierbar machen
			TreeView.LabelEdit = true;
			BeginEdit();
		}

		/// <summary>
		/// LabelEdit is switched on first because TreeNode.BeginEdit requires it on the TreeView.
		/// The new Konstante starts at 0.
		/// </summary>
		void InsertKonstanteCallBack(object sender, EventArgs e)
		{
			TreeView.LabelEdit = true;
			SetOperand(new Konstante(0u));
			//ab jetzt Merkername edierbar machen
			BeginEdit();
		}



		/// <summary>
		/// Builds a new menu on each call. The delete entry is enabled only while an operand is
		/// present. Merge order is: the edit entry (editable operand in Programieren mode only),
		/// the operand's own menu, this item's popupMenu (Programieren only), then the parent
		/// operator's menu.
		/// </summary>
		public virtual ContextMenu GetPopupMenu()
		{
			int i = this.popupMenu.MenuItems.IndexOf(this.menuParameterLoeschen);
			if(i>0)
				popupMenu.MenuItems[i].Enabled = operand.art!=Operand.Art.Nichts;

			ContextMenu popMen = new ContextMenu();

			if(operand.IsEditierbar) if(GetProgModus() == Form1.ProgModus.Programieren)
			{
				if(operand.art == Operand.Art.Merker)
					popMen.MenuItems.Add(new MenuItem(Form1.res.GetString("txt35"), new EventHandler(EditCallBack)));
				else
					popMen.MenuItems.Add(new MenuItem(Form1.res.GetString("txt240"), new EventHandler(EditCallBack)));
			}

			popMen.MergeMenu(operand.GetOperandContextMenu());

			if(GetProgModus() == Form1.ProgModus.Programieren)
				popMen.MergeMenu(popupMenu);

			if(Parent != null && Parent is IOperator)
				popMen.MergeMenu(((IOperator)Parent).GetPopupMenu());

			return popMen;
		}

		/// <summary>
		/// Selects this node before editing, so the TreeView's edit and selection point to the same
		/// item.
		/// </summary>
		public virtual void EditCallBack(object sender, System.EventArgs evArg)
		{
			TreeView.SelectedNode = this;
			TreeView.LabelEdit = true;
			BeginEdit();
		}

		

		private void ElementInfoCallBack(object sender, EventArgs e)
		{
			MessageBox.Show(Form1.form, "Name:" + operand.Name+"\nDefaultName:"+operand.DefaultName+"\nWert:"+operand.Wert+"\nWertebereich: " +operand.wertebereich+"\nArt:"+ operand.art +"\nTreeView:" +iProgrammTeil, "Operand Info:");
		}

				
		/// <summary>
		/// Does nothing when the text is unchanged. Otherwise it moves the label beside the node's
		/// new bounds, 200 pixels wide, or collapses it to zero size when the node is in no tree.
		/// </summary>
		public virtual void SetText(string text)
		{
			if(Text != text)
			{
				Text = text;
				if(TreeView != null)
					label.SetBounds(Bounds.Right, Bounds.Top, 200, Bounds.Height);
				else label.SetBounds(0,0,0,0);
			}
		}

		public virtual void BeforeLabelEdit(){}

		public string GetName(){return ItemName;}

		/// <summary>
		/// A null or incompatible operand is refused with false, but the current operand still
		/// receives the project. A different non-empty operand already present is removed through
		/// DeleteParameter first. Events, text and highlight are set up only for a non-Nichts
		/// operand, yet a Nichts operand that passes IsKompatibel still returns true.
		/// </summary>
		public virtual bool SetOperand(Operand op)
		{
			if((op==null)||(!IsKompatibel(op)))
			{operand.projekt = GetProjekt();return false;}
			if(operand.art!=Operand.Art.Nichts)if(operand!=op)this.DeleteParameter();
			OnBeforeChange(this, new ItemChangedInfo(ItemChangedInfo.Art.Changed));
			operand = op;
			operand.projekt = GetProjekt();
			
			this.ForeColor = Color.Black;
			if(operand.art != Operand.Art.Nichts)
			{
				if(TreeView != null) this.BackColor = TreeView.BackColor;
				SetText(this.operand.GetTreeItemText());
				operand.EreigniseVerbindeMit(this);
				operand.OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Add));
				HaftmerkerHervorheben(Form1.optionen.HaftmerkerHervorheben);
			}

			return true;			
		}
		
		private void DelParameter(object sender, EventArgs e)
		{
			DeleteParameter();
		}

		/// <summary>
		/// The order matters: the operand is told before the change, deselected and disconnected,
		/// and only then is the slot reset to an empty Operand. That way, both Changed
		/// notifications already see the item empty. The old operand is disposed only when the
		/// project reports it as unused, which requires a project here.
		/// </summary>
		public virtual void DeleteParameter()
		{
			Operand o = operand;
			o.OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Delete));
			o.Selected = false;
			o.EreigniseTrennenVom(this);
			operand = new Operand();
			o.OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Delete));
			OnChanged(this, new ItemChangedInfo(ItemChangedInfo.Art.Delete));
            if (!this.GetProjekt().IsUsed(o)) o.Dispose(GetProjekt());
			if(TreeView!=null) this.BackColor = TreeView.BackColor;
			SetText("");
			label.Text = "";
			label.Visible = false;

		}
	
		
		// versucht die Kompatibilität des als Parameter übergebenen Operanden,
		// mit der vom TreeItem-Node geforderten Datentypen herauszufinden
		/// <summary>
		/// Searches compability of the operand with the required datatypes
		/// </summary>
		/// <param name="operand">the operand to check</param>
		public virtual bool IsKompatibel(Operand operand)
		{
			// Worked cases: InOut with a Konstante fails at the InOut rule; a Digital Input given
			// an SMSLog fails the DLSink check below; Blank accepts nothing, because the final
			// return is false for Blank.
			if(DataFlow==TreeItem.TTreeItemDataFlow.Input && operand.art==Operand.Art.DigitalAusgang) return false;
			if(DataFlow==TreeItem.TTreeItemDataFlow.Input  && operand.art==Operand.Art.AnalogAusgang) return false;
			if(DataFlow==TreeItem.TTreeItemDataFlow.Output   && operand.art==Operand.Art.DigitalEingang) return false;
			if(DataFlow==TreeItem.TTreeItemDataFlow.Output   && operand.art==Operand.Art.AnalogEingang) return false;
			if(DataFlow==TreeItem.TTreeItemDataFlow.Output   && operand.art==Operand.Art.Konstante) return false;
            if (DataFlow == TreeItem.TTreeItemDataFlow.InOut && operand.art != Operand.Art.Merker && operand.art != Operand.Art.MacroEingang) return false;
			if(DataFlow==TreeItem.TTreeItemDataFlow.MacroParameter   && (operand.art == Operand.Art.MMCLog || operand.art == Operand.Art.SMSLog)) return false;
			if(DataFlow != TreeItem.TTreeItemDataFlow.Blank)
			{
				if(DataType == TTreeItemDataTypes.DLSink && operand.art != Operand.Art.MMCLog && operand.art != Operand.Art.SMSLog ) return false;
				if(DataType != TTreeItemDataTypes.DLSink && (operand.art == Operand.Art.MMCLog  || operand.art == Operand.Art.SMSLog)) return false;
			}
			return DataFlow != TreeItem.TTreeItemDataFlow.Blank;
		}

		/// <summary>
		/// Entering Online resets every operand that is not forced. The label and colour refresh
		/// runs before the reset, and recursion covers all children.
		/// </summary>
		public void ChangeModus(Form1.ProgModus mod)
		{
			SubControlsAktualisieren();
			AnzeigeAktualisieren(true);
            if (operand != null && !this.operand.IsForced && mod == Form1.ProgModus.Online)this.operand.Reset();
			foreach(TreeItem i in this.Nodes)
				i.ChangeModus(mod);
		}

		/// <summary>
		/// The base version does not read textAktualisieren; it only resets the background and
		/// reapplies the Haftmerker colour.
		/// </summary>
		public virtual void AnzeigeAktualisieren(bool textAktualisieren)
		{
			BackColor = Color.White;
			this.HaftmerkerHervorheben(Form1.optionen.HaftmerkerHervorheben);
		}
	
		/// <summary>
		/// With variable tracking on and the operand selected, the parent is expanded so the green
		/// node is visible; this branch assumes a parent exists.
		/// </summary>
		public void HintergrundAktualisieren()
		{
			if(Form1.Variablenverfolgung && operand.Selected)
				{Parent.Expand();BackColor = Color.PaleGreen;}
			else
				BackColor = Color.White;
			
			foreach(TreeItem i in Nodes)
				i.HintergrundAktualisieren();
		}

		/// <summary>
		/// The label is visible only outside Programieren mode and while the node is visible, and
		/// it is repositioned only when the node sits in a tree.
		/// </summary>
		public void SubControlsAktualisieren()
		{
			if(TreeView !=null)
			{
				label.Visible = GetProgModus()!=Form1.ProgModus.Programieren && IsVisible;
				if(label.Visible)label.SetBounds(Bounds.Right, Bounds.Top, 200, Bounds.Height);
				
			}
			else
				label.Visible = GetProgModus()!=Form1.ProgModus.Programieren && IsVisible;
			foreach(TreeItem i in this.Nodes)
				i.SubControlsAktualisieren();
		}

		#region ISerializable Members

		/// <summary>
		/// Children come from Nodes if there are any, else from nodeList. An item that was
		/// deserialized but never attached therefore still writes its children back out.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo si, StreamingContext c)
		{
			si.AddValue("ItemName", ItemName);
			si.AddValue("DataFlow", (int)DataFlow); // Monos SoapFormatter liest eine Aufzählung in ISerializable nicht zurück
			si.AddValue("DataType", (int)DataType);
			si.AddValue("ImageIndex", this.ImageIndex);
			si.AddValue("operand", operand);
			si.AddValue("obligat", OperandObligatorisch);
			si.AddValue("Flag", Flag);
			ArrayList arList = new ArrayList();
			if(Nodes.Count > 0)
				arList.AddRange(Nodes);
			else if(nodeList != null)
				arList.AddRange(nodeList);
			si.AddValue("Nodes", arList);
		}
		#endregion

		// Behandlung von Merker-Wertveränderungen
		public virtual void OnWertGeaendert(object sender, WertInfo info)
		{
			if(operand is Merker) 
			{
				if(ProgrammView.wertAktualiesierung==ProgrammView.TWertAktualisierungen.Operator && Parent is IOperator && (Parent as IOperator).ProgrammIndex != Form1.form.ProgrammIndex) return;
				if(operand.projekt == null) return;
				if(!(DataFlow==TTreeItemDataFlow.InOut ||
					DataFlow == TTreeItemDataFlow.MacroParameter ||
					(operand.projekt.MerkerAktualisierungsart == Merker.AktualisierungsOptionen.Both) ||
					(operand.projekt.MerkerAktualisierungsart == Merker.AktualisierungsOptionen.In && DataFlow == TTreeItemDataFlow.Input) ||
					(operand.projekt.MerkerAktualisierungsart == Merker.AktualisierungsOptionen.Out && DataFlow == TTreeItemDataFlow.Output)))
					return;
				if(((Merker)operand).WertIndex == 65535)return;
			}
			if(operand is MacroInputOperand) return;
			Color c = Color.White;
			// Programieren only whitens the label. Online without watch clears it unless the
			// operand is forced.
			switch (GetProgModus())
			{
				case Form1.ProgModus.Programieren:
					label.BackColor = c;
					return;
				case Form1.ProgModus.Online:
					if(Form1.form.fWatch == false)
						if(operand!=null)
							if(!operand.IsForced)
							{
								label.BackColor = Color.White;
								label.Text = "";
								return;
							}
					break;
			}
			if(operand.art == Operand.Art.Merker && GetProgModus() != Form1.ProgModus.Simulation)
				if(((Merker)operand).MerfachBeschrieben && !fMerfachBenMerkerWertAusgeben) return;
			if(label.IsDisposed)
				return;
			if(TreeView != null)
			{
				Rectangle r = label.Bounds;
				if(r.Top!=Bounds.Top) label.SetBounds(Bounds.Right, Bounds.Top, 200, Bounds.Height);
			}
			// A zero Wert on a Digital slot shows "(false)" on white; a positive Wert shows
			// "(true)" on aquamarine; a negative Wert stays white but reads "(true)". NoData and
			// DLSink leave the label unchanged.
			switch (DataType)
			{
				case TTreeItemDataTypes.Digital:
					if((decimal)operand.Wert>(decimal)0)
						c = System.Drawing.Color.Aquamarine;
					label.BackColor = c;
					label.Text = "= "+operand.Wert+(operand.Wert==(GFloat)0 ? "  (false)" : "  (true)");
					return;
				case TTreeItemDataTypes.Typenlos:
					switch (this.operand.art)
					{
						case Operand.Art.DigitalEingang:
						case Operand.Art.DigitalAusgang:
							if((decimal)operand.Wert>(decimal)0)
								c = System.Drawing.Color.Aquamarine;
							label.BackColor = c;
							label.Text = "= "+operand.Wert+(operand.Wert==(GFloat)0 ? "  (false)" : "  (true)");
							return;
						default:
							label.Text = "= "+operand.Wert;
							return;
					}
				case TTreeItemDataTypes.Analog:
					label.Text = "= "+operand.Wert;
					return;
			}
		}

		/// <summary>
		/// Uses the project's mode, or the global form mode when the item has no project.
		/// </summary>
		public Form1.ProgModus GetProgModus()
		{
			EvtaVel.IProjekt p = GetProjekt();
			if(p==null) return Form1.form.progModus;
			return p.progModus;
		}

		public virtual void OnOperandNameChanged(object sender, Operand.NameInfo info)
		{
			SetText(operand.GetTreeItemText());
		}

		public virtual void OnItemSelectionChanged(object sender, Operand.ItemSelectionChangedInfo info)
		{
			this.HintergrundAktualisieren();
		}

		/// <summary>
		/// Only hardware operands are cleared from the slot when disposed.
		/// </summary>
		public void OnOperandDisposed(object sender)
		{
			if(operand.IsHardwareOperand)
			{
				DeleteParameter();
			}
		}



		/// <summary>
		/// An Output or InOut slot without an operand reports an error and returns an empty array.
		/// A missing obligatory operand also reports an error. Otherwise: incompatibility is an
		/// error, analog/digital mismatches are warnings (fError false), and the operand's code is
		/// returned. With Flag set, the first word gets bit 16, so 0x0001 becomes 0x0011.
		/// </summary>
		public virtual ushort[] Make()
		{
			ushort[] ret = new ushort[0];
			if(this.DataFlow == TTreeItemDataFlow.Output || this.DataFlow == TTreeItemDataFlow.InOut)
				if(operand.art==Operand.Art.Nichts)
					{AddError(Form1.res.GetString("txt66"), true , iProgrammTeil, MacroKopieVom.Parent , MacroKopieVom); return ret;}
			if(this.OperandObligatorisch && operand.art == Operand.Art.Nichts) 
				AddError(Form1.res.GetString("txt67"), true , iProgrammTeil, MacroKopieVom.Parent , MacroKopieVom);
			else
			{
				if (!this.IsKompatibel(operand))
					AddError(Form1.res.GetString("txt388") , true , iProgrammTeil, MacroKopieVom.Parent , MacroKopieVom);
				if(DataType == TTreeItemDataTypes.Analog)switch (operand.art)
							{
								case Operand.Art.DigitalEingang:
								case Operand.Art.DigitalAusgang:
									if(!operand.isDigitalAnalogUniversal) AddError(Form1.res.GetString("txt68"), false , iProgrammTeil, MacroKopieVom.Parent , MacroKopieVom);
									break;
								case Operand.Art.Merker:
									if(this.DataFlow == TTreeItemDataFlow.Input && ((Merker)this.operand).Digital && ((Merker)this.operand).Initialisiert)
										AddError(Form1.res.GetString("txt68"), false , iProgrammTeil, MacroKopieVom.Parent , MacroKopieVom);
									break;
							}
				if(DataType == TTreeItemDataTypes.Digital)switch (operand.art)
							{
								case Operand.Art.AnalogAusgang:
								case Operand.Art.AnalogEingang:
									if(!operand.isDigitalAnalogUniversal) AddError(Form1.res.GetString("txt69").Replace("\\n", "\n"), false , iProgrammTeil, MacroKopieVom.Parent , MacroKopieVom);
									break;
								case Operand.Art.Merker:
									if(this.DataFlow == TTreeItemDataFlow.Input && !((Merker)this.operand).Digital) AddError(Form1.res.GetString("txt69").Replace("\\n", "\n"), false , iProgrammTeil, MacroKopieVom.Parent , MacroKopieVom);
									break;
								case Operand.Art.Konstante:
									if(this.DataFlow == TTreeItemDataFlow.Input && !((Konstante)this.operand).IsDigital()) AddError(Form1.res.GetString("txt69").Replace("\\n", "\n"), false , iProgrammTeil, MacroKopieVom.Parent , MacroKopieVom);									break;
							}
				ret = operand.Make();

			if(Flag) ret[0] |= 16;
			}
				return ret;
		}

		/// <summary>
		/// Recursively moves each stored child of node into node.Nodes, filling the child's own
		/// subtree before adding it. node itself is not added anywhere.
		/// </summary>
		public void AddSubItem(TreeItem node)
		{
			if(node.nodeList != null)
			foreach(TreeItem nd2 in node.nodeList)
			{
				AddSubItem(nd2);
				node.Nodes.Add(nd2);
			}
		}

		/// <summary>
		/// Converts label-relative coordinates to tree coordinates by adding the label's offset;
		/// the click count is forced to 1.
		/// </summary>
		private void label_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			MouseEventArgs evArg = new MouseEventArgs(e.Button, 1, label.Bounds.X + e.X, label.Bounds.Y + e.Y, e.Delta);
			this.iProgrammTeil.OnMouseDownBearbeiten(evArg);
		}

		/// <summary>
		/// When the operand rejects the edited text, editing reopens so the user must correct it.
		/// </summary>
		public virtual void AfterLabelEdit(NodeLabelEditEventArgs e)
		{
			if(!this.operand.AfterLabelEdit(e))
				this.BeginEdit();
		}	
															  
	
		
		public void OnOperand_ForcenAus(object sender)
		{
			label.Text = "";
		}
		
		/// <summary>
		/// The item's own subscribers run first, then the program part, if any.
		/// </summary>
		public void OnBeforeChange(object sender, EvtaVel.ItemChangedInfo info)
		{	
			if(BeforeChange != null)BeforeChange(sender, info);
			if(iProgrammTeil != null) iProgrammTeil.OnBeforeChange(sender, info);
		}

		public void OnChanged(object sender, EvtaVel.ItemChangedInfo info)
		{	
			if(Changed != null)Changed(sender, info);
			if(iProgrammTeil != null) iProgrammTeil.OnChanged(sender, info);
		}

		/// <summary>
		/// Children are handled first. Only Merker operands change colour: brown when Haftmerker
		/// and EinAus are both set, black otherwise.
		/// </summary>
		public void HaftmerkerHervorheben(bool EinAus)
		{
			foreach(TreeItem tItem in Nodes)
				tItem.HaftmerkerHervorheben(EinAus);
			if(this.operand.art == Operand.Art.Merker)
				this.ForeColor = ((Merker)this.operand).Haftmerker && EinAus!=false ? Color.Brown : Color.Black;
		}

		public virtual void SelectionChanged(bool Selected){}

		/// <summary>
		/// Walks up the parents until an item has IsOperator set. It returns null at the root, at a
		/// parent that is not a TreeItem, or on an exception.
		/// </summary>
		public IOperator GetOperator()
		{
			TreeItem to = this;
			try
			{
			while(to!=null)
			{
				if(to.IsOperator) return to as IOperator;
				to = to.Parent as TreeItem;
			}
			}
			catch{return null;}
			return null;
		}

		/// <summary>
		/// Takes the highest (major, minor) pair over all children, comparing the major number
		/// first. Children at 2.5 and 3.1 give 3.1; 3.1 and 3.4 give 3.4. A leaf gives 0.0.
		/// </summary>
		public virtual void GetMinimalFirmwareVersion(out uint hauptVersion, out uint subVersion)
		{
			hauptVersion = subVersion = 0;
			uint hauptVtmp, subVtmp;
			foreach(TreeItem tItem in Nodes)
			{
				tItem.GetMinimalFirmwareVersion(out hauptVtmp, out subVtmp);
				if( hauptVtmp > hauptVersion || (hauptVtmp == hauptVersion && subVtmp > subVersion))
				{
					hauptVersion = hauptVtmp;
					subVersion = subVtmp;
				}
			}
		}

		/// <summary>
		/// Adds the error to this item's own project.
		/// </summary>
		public void AddError(EvtaVel.CMakeError error)
		{
			this.GetProjekt().AddError(error);
		}

		/// <summary>
		/// Unlike the other overload, this one adds the error to Form1.form.projekt; Make reports
		/// through this overload.
		/// </summary>
		public void AddError(string fehlertext, bool fError, object container, object baseErrorItem, object subErrorItem)
		{
            Form1.form.projekt.AddError(new EvtaVel.CMakeError(fehlertext, fError, container, baseErrorItem, subErrorItem));
		}

		/// <summary>
		/// Clears the flag on this item and every descendant.
		/// </summary>
		public void ResetfMerfachBenMerkerWertAusgeben()
		{
			fMerfachBenMerkerWertAusgeben = false;
			foreach(TreeItem tItem in Nodes)
				tItem.ResetfMerfachBenMerkerWertAusgeben();
		}
    }
}
