/*
 * Defines five operator nodes for a graphical program editor: a counter, a timer, a Betriebszeit
 * timer with its own Merker, a Zeitschaltuhr and a Jump with its nested JumpLabel. Each one builds
 * its input and output child nodes and popup menu entries in its constructors. It reads its
 * settings back from a ushort program array in the (programm, index) constructor and round-trips
 * extra state through ISerializable. Make() lets base.Make() build the word array and then
 * overwrites the operator's own slots. Betriebszeit registers its Merker with the project. A Jump
 * places a separate JumpLabel node into the same program, and the two share a name through
 * jumpLabelTreeItem.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization;
using EvtaVel;

namespace ProgrammSpace
{

	#region Counter

	/// <summary>
	/// Counter with an analog output at Nodes[0], a counter input carrying an edge setting at
	/// Nodes[1], and two optional digital inputs. The edge is kept in program word FlankeInProg.
	/// </summary>
	[Serializable()]public class Counter: Operator, ISerializable, IOperator
	{
		#region Konstructoren
		public Counter():base(Form1.res.GetString("txt112"),Counter.Image)
		{
			KonstruierenItems();
			Konstruieren();
		}
		/// <summary>
		/// Builds the nodes first, because the edge read from programm[index+FlankeInProg]
		/// (index+14) is written into Nodes[1], which exists only after KonstruierenItems.
		/// </summary>
		public Counter(ushort[] programm, int index):base(Form1.res.GetString("txt112"),Counter.Image)
		{
			KonstruierenItems();
			Konstruieren();
			((Nodes[1]) as CounterEingangTreeItem).Flanke=(TriggerEingangTreeItem.Flanken)programm[index+FlankeInProg];
		}
		/// <summary>
		/// The node order matters: Make() and the program-array constructor address the output as
		/// Nodes[0] and the counter input as Nodes[1].
		/// </summary>
		private void KonstruierenItems()
		{
			Nodes.Add(new TreeItem(Form1.res.GetString("Output")+":",TreeItem.TTreeItemDataFlow.Output,TreeItem.TTreeItemDataTypes.Analog,1,true));
			Nodes.Add(new CounterEingangTreeItem(true,TriggerEingangTreeItem.Flanken.Steigende));
			this.OptionalItems.Add(new TreeItem("Direction",TreeItem.TTreeItemDataFlow.Input,TreeItem.TTreeItemDataTypes.Digital,28,false));
			this.OptionalItems.Add(new TreeItem("Reset:",TreeItem.TTreeItemDataFlow.Input,TreeItem.TTreeItemDataTypes.Digital,30,false));
		}

		/// <summary>
		/// Only the menu is rebuilt here. The Checked state must be restored after Konstruieren(),
		/// because that is where ViewOptionalMenuItems is created.
		/// </summary>
		public Counter (SerializationInfo i, StreamingContext context):base(i,context)
		{
			Konstruieren();
			this.ViewOptionalMenuItems.Checked=i.GetBoolean("OptSichtbar");
		}
		/// <summary>
		/// The menu item is kept in ViewOptionalMenuItems, not just added, so that its Checked
		/// state can be saved by GetObjectData.
		/// </summary>
		private void Konstruieren()
		{
			popupMenu.MenuItems.Add("-");
			ViewOptionalMenuItems= new MenuItem(Form1.res.GetString("txt190"),new System.EventHandler(popupViewOptionalMenuItems));
			popupMenu.MenuItems.Add(ViewOptionalMenuItems);

		}
		#endregion
		#region Serialisierung
		/// <summary>
		/// The key "OptSichtbar" must match the one read in the deserializing constructor.
		/// </summary>
		public void GetObjectData(SerializationInfo si, StreamingContext c)
		{
			base.GetObjectData(si,c);
			si.AddValue("OptSichtbar",ViewOptionalMenuItems.Checked);
		}
		#endregion
		
		/// <summary>
		/// Fixed count, returned whether or not the optional inputs are currently shown.
		/// </summary>
		public override int GetNrInputs()
		{
			return 3;
		}
		public override int GetNrOutputs()
		{
			return 1;
		}
	
		/// <summary>
		/// Image selects the icon and ID identifies the operator type; GetImage and GetID return
		/// these constants.
		/// </summary>
		public const int Image=38;
		public const int ID=27;
		public override int GetID()
		{
			return Counter.ID;
		}
		public override int GetImage()
		{
			return Counter.Image;
		}

		public const int Version=1;
		/// <summary>
		/// Offset inside the array returned by base.Make(). Make() and the program-array
		/// constructor both use it.
		/// </summary>
		public const int FlankeInProg=14;
		#region Programm

		/// <summary>
		/// The output's value range is set before base.Make() runs, so it is already in place while
		/// the array is built. Afterwards word 14 is overwritten with the numeric value of the
		/// input's edge enum.
		/// </summary>
		public override ushort[] Make()
		{
			(Nodes[0] as TreeItem).operand.SetWertebereich(new CWertebereich(0u,0x7fff7f00u,1),false);
			ushort[] programm=base.Make();
			programm[Counter.FlankeInProg]=(ushort)((Nodes[1] as CounterEingangTreeItem).Flanke);
			return programm;
		}
		#endregion

		#region IOperator Member

		/// <summary>
		/// Explicit IOperator members that forward to the inherited Name, Nodes and Index.
		/// </summary>
		string IOperator.Name
		{
			get {return Name;}
		}

		System.Windows.Forms.TreeNodeCollection IOperator.Nodes
		{
			get {return Nodes;}
		}

		int IOperator.Index
		{
			get {return Index;}
		}

		#endregion
	}
	#endregion

	#region Timer

	/// <summary>
	/// Timer with an analog output measured in "s", an enable input and an optional reset input.
	/// </summary>
	[Serializable()]public class Timer: Operator, ISerializable, IOperator
	{

		public Timer():base(Form1.res.GetString("txt113"),Timer.Image)
		{
			
			Nodes.Add(new TreeItem(Form1.res.GetString("Output")+":",TreeItem.TTreeItemDataFlow.Output,TreeItem.TTreeItemDataTypes.Analog,1,true));
			Nodes.Add(new LogicInputTreeItem(Form1.res.GetString("TInput")+":",LogicInputTreeItem.LogicInputTyp.Enable,true,false));
			
			this.OptionalItems.Add(new TreeItem("Reset:",TreeItem.TTreeItemDataFlow.Input,TreeItem.TTreeItemDataTypes.Digital,30,false));
			popupMenu.MenuItems.Add("-");
			this.ViewOptionalMenuItems= new MenuItem(Form1.res.GetString("txt185"),new System.EventHandler(popupViewOptionalMenuItems));
			popupMenu.MenuItems.Add(ViewOptionalMenuItems);
		}
		/// <summary>
		/// The last LogicInputTreeItem argument comes from bit 0x0010 of programm[index+5]. For
		/// example, a word of 0x0013 gives true and 0x0003 gives false.
		/// </summary>
		public Timer(ushort[] programm, int index):base(Form1.res.GetString("txt113"),Timer.Image)
		{
			
			Nodes.Add(new TreeItem(Form1.res.GetString("Output") +":",TreeItem.TTreeItemDataFlow.Output,TreeItem.TTreeItemDataTypes.Analog,1,true));
			Nodes.Add(new LogicInputTreeItem(Form1.res.GetString("TInput") +":",LogicInputTreeItem.LogicInputTyp.Enable,true,((programm[index+5]&0x0010)!=0)));
			
			this.OptionalItems.Add(new TreeItem("Reset:",TreeItem.TTreeItemDataFlow.Input,TreeItem.TTreeItemDataTypes.Digital,30,false));
			popupMenu.MenuItems.Add("-");
			this.ViewOptionalMenuItems= new MenuItem(Form1.res.GetString("txt185"),new System.EventHandler(popupViewOptionalMenuItems));
			popupMenu.MenuItems.Add(ViewOptionalMenuItems);
		}


		/// <summary>
		/// Recreates the menu entry before setting Checked from "ResetSichtbar". The key is shared
		/// with GetObjectData and with Betriebszeit.
		/// </summary>
		public Timer (SerializationInfo i, StreamingContext context):base(i,context)
		{

			popupMenu.MenuItems.Add("-");
			this.ViewOptionalMenuItems= new MenuItem(Form1.res.GetString("txt185"),new System.EventHandler(popupViewOptionalMenuItems));
			popupMenu.MenuItems.Add(ViewOptionalMenuItems);
			ViewOptionalMenuItems.Checked=i.GetBoolean("ResetSichtbar");
		}

		#region Serialisierung
		public void GetObjectData(SerializationInfo si, StreamingContext c)
		{
			base.GetObjectData(si,c);
			
			si.AddValue("ResetSichtbar",ViewOptionalMenuItems.Checked);
		}
		#endregion

		public override int GetNrInputs()
		{
			return 2;
		}
		public override int GetNrOutputs()
		{
			return 1;
		}
	
		public const int Image=39;
		public const int ID=28;
		public override int GetID()
		{
			return Timer.ID;
		}
		public override int GetImage()
		{
			return Timer.Image;
		}

		public const int Version=1;
	
		#region Programm
		/// <summary>
		/// Unit and value range are assigned to the output operand before base.Make() builds the
		/// words. No slots are overwritten afterwards.
		/// </summary>
		public override ushort[] Make()
		{
			(Nodes[0] as TreeItem).operand.SetEinheit(new CEinheit("s"));
			(Nodes[0] as TreeItem).operand.SetWertebereich(new CWertebereich(0u,0x7fff7f00u,1),false);
			return base.Make();
		}
		#endregion
		#region IOperator Member

		string IOperator.Name
		{
			get {return Name;}
		}

		System.Windows.Forms.TreeNodeCollection IOperator.Nodes
		{
			get {return Nodes;}
		}

		int IOperator.Index
		{
			get {return Index;}
		}

		#endregion
	}
	#endregion

	#region Betriebszeit

	/// <summary>
	/// Works like Timer, but also owns a Merker flagged Haftmerker and ExplicitFloat and registered
	/// with the project. Its WertIndex goes into program word 15, and the same word is read back in
	/// OperandItemsFromArrays.
	/// </summary>
	[Serializable()]public class Betriebszeit: Operator, ISerializable, IOperator, IOperatorMitHaftmerker
	{

		public Betriebszeit():base(Form1.res.GetString("txt154"),Betriebszeit.Image)
		{

			Nodes.Add(new TreeItem(Form1.res.GetString("Output")+":",TreeItem.TTreeItemDataFlow.Output,TreeItem.TTreeItemDataTypes.Analog,1,true));
			Nodes.Add(new LogicInputTreeItem(Form1.res.GetString("TInput")+":",LogicInputTreeItem.LogicInputTyp.Enable,true,false));
			
			this.OptionalItems.Add(new TreeItem("Reset:",TreeItem.TTreeItemDataFlow.Input,TreeItem.TTreeItemDataTypes.Digital,30,false));
			popupMenu.MenuItems.Add("-");
			this.ViewOptionalMenuItems= new MenuItem(Form1.res.GetString("txt185"),new System.EventHandler(popupViewOptionalMenuItems));
			popupMenu.MenuItems.Add(ViewOptionalMenuItems);
		}
		public Betriebszeit(ushort[] programm, int index):base(Form1.res.GetString("txt154"),Betriebszeit.Image)
		{
			
			Nodes.Add(new TreeItem(Form1.res.GetString("Output")+":",TreeItem.TTreeItemDataFlow.Output,TreeItem.TTreeItemDataTypes.Analog,1,true));
			Nodes.Add(new LogicInputTreeItem(Form1.res.GetString("TInput") +":",LogicInputTreeItem.LogicInputTyp.Enable,true,((programm[index+5]&0x0010)!=0)));
			
			this.OptionalItems.Add(new TreeItem("Reset:",TreeItem.TTreeItemDataFlow.Input,TreeItem.TTreeItemDataTypes.Digital,30,false));
			popupMenu.MenuItems.Add("-");
			this.ViewOptionalMenuItems= new MenuItem(Form1.res.GetString("txt185"),new System.EventHandler(popupViewOptionalMenuItems));

			popupMenu.MenuItems.Add(ViewOptionalMenuItems);
		}


		/// <summary>
		/// If "IntMerker" is missing or cannot be read, the exception is swallowed and
		/// _LokalerHaftMerker stays null. AddToProgrammTeil then creates a new Merker. The back
		/// link enthaltenderOperator is set again because it points to this new instance.
		/// </summary>
		public Betriebszeit (SerializationInfo i, StreamingContext context):base(i,context)
		{
			popupMenu.MenuItems.Add("-");
			this.ViewOptionalMenuItems= new MenuItem(Form1.res.GetString("txt185"),new System.EventHandler(popupViewOptionalMenuItems));
			popupMenu.MenuItems.Add(ViewOptionalMenuItems);
			ViewOptionalMenuItems.Checked=i.GetBoolean("ResetSichtbar");
			try
			{
				_LokalerHaftMerker=(Merker)i.GetValue("IntMerker",typeof(Merker));
				_LokalerHaftMerker.enthaltenderOperator =this;
			}
			catch (Exception){}
		}
		/// <summary>
		/// A Merker is created only when none exists, so one restored by deserialization is reused.
		/// In both cases it is reconfigured and added to the project.
		/// </summary>
		public override void AddToProgrammTeil(IProgrammTeil programmView, TreeItem DropItem)
		{
			base.AddToProgrammTeil (programmView, DropItem);
			if(this._LokalerHaftMerker==null)
			{
				_LokalerHaftMerker=programmView.GetProjekt().NewMerker();
			}
			// The chained assignment sets ExplicitFloat through the LokalerHaftMerker property,
			// which returns the same _LokalerHaftMerker, so both flags end up true on one object.
			_LokalerHaftMerker.Haftmerker=LokalerHaftMerker.ExplicitFloat=true;
			_LokalerHaftMerker.Name="P.Timer internal";
			_LokalerHaftMerker.enthaltenderOperator =this;
			programmView.GetProjekt().AddMerker(programmView,_LokalerHaftMerker);

		}
		/// <summary>
		/// Depends on MacroKopieVom. When its program part is a macro, a fresh Merker is made.
		/// Otherwise the source operator's Merker is shared, which requires MacroKopieVom to
		/// implement IOperatorMitHaftmerker.
		/// </summary>
		public override void AddToProgramm(CProgramm programm, int index)
		{
			base.AddToProgramm (programm, index);
			if(this.MacroKopieVom.iProgrammTeil.IsMacro)
			{
				_LokalerHaftMerker=programm.NewMerker();
			}
			else
			{
				_LokalerHaftMerker=(this.MacroKopieVom as IOperatorMitHaftmerker).LokalerHaftMerker;
			}
			_LokalerHaftMerker.Haftmerker=LokalerHaftMerker.ExplicitFloat=true;
			_LokalerHaftMerker.Name="P.Timer internal";
			_LokalerHaftMerker.enthaltenderOperator =this;
			programm.GetProjekt().AddMerker(programm,_LokalerHaftMerker);
		}
		#region Serialisierung
		/// <summary>
		/// Stores the Merker under "IntMerker" so the deserializing constructor can restore it.
		/// </summary>
		public void GetObjectData(SerializationInfo si, StreamingContext c)
		{
			base.GetObjectData(si,c);
			
			si.AddValue("ResetSichtbar",ViewOptionalMenuItems.Checked);
			si.AddValue("IntMerker",LokalerHaftMerker);
		}
		#endregion
		public int MerkerNr;
		/// <summary>
		/// Null until it is deserialized, created in AddToProgrammTeil or AddToProgramm, or looked
		/// up in OperandItemsFromArrays.
		/// </summary>
		protected Merker _LokalerHaftMerker;
		public Merker LokalerHaftMerker
		{
			get {return _LokalerHaftMerker;}
		}
		public override int GetNrInputs()
		{
			return 2;
		}
		public override int GetNrOutputs()
		{
			return 1;
		}
	
		public const int Image=51;
		public const int ID=29;
		public override int GetID()
		{
			return Betriebszeit.ID;
		}
		public override int GetImage()
		{
			return Betriebszeit.Image;
		}

		public const int Version=1;
	
		#region Programm
		/// <summary>
		/// Word 15 receives the Merker's WertIndex. LokalerHaftMerker must be non-null at this
		/// point.
		/// </summary>
		public override ushort[] Make()
		{
			(Nodes[0] as TreeItem).operand.SetEinheit(new CEinheit("s"));
			ushort[] programm=base.Make ();
			programm[15]=LokalerHaftMerker.WertIndex;
			return programm;
		}
		/// <summary>
		/// The Merker is removed from the project first, then the node is torn down. The steps are:
		/// notify the view, delete parameters, drop each child's label control, clear ExSelected,
		/// raise Delete and remove the node. The work sits inside BeginUpdate/EndUpdate and
		/// requires TreeView to be a ProgrammView.
		/// </summary>
		protected override void Deleteing()
		{
			GetProjekt().RemoveMerker(LokalerHaftMerker);
			ProgrammView programmView=TreeView as ProgrammView;
			programmView.BeginUpdate();
			programmView.OperatorDeleted(this);
			foreach(TreeItem item in this.Nodes) item.DeleteParameter();
			foreach(TreeItem item in this.Nodes) TreeView.Controls.Remove(item.label); //damit die Controls verschwinden
			if(Operator.ExSelected ==this) Operator.ExSelected=null;
			this.OnChanged(this,new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Delete));
			this.Remove();
			programmView.EndUpdate();
			programmView.ControlsAktualisieren();
		}
		/// <summary>
		/// Looks the Merker up through the word at index+15, the same slot Make() writes.
		/// </summary>
		public override void OperandItemsFromArrays(EvtaVel.IProjekt prj, ushort[] programm, uint[] konstanten, int index)
		{
			base.OperandItemsFromArrays (prj, programm, konstanten, index);
			this._LokalerHaftMerker=prj.GetMerker(programm[index+15]);
		}
		#endregion

		#region IOperator Member

		string IOperator.Name
		{
			get	{ return Name; }
		}

		System.Windows.Forms.TreeNodeCollection IOperator.Nodes
		{
			get	{ return Nodes; }
		}

		int IOperator.Index
		{
			get	{ return Index; }
		}

		#endregion
	}
	#endregion

	#region Zeitshaltuhr
	/// <summary>
	/// Zeitschaltuhr with no inputs and one digital output. Its five Datumsangabe fields are packed
	/// into three words starting at ProgrammlängeEinstellungenIndex.
	/// </summary>
	[Serializable()]public class Zeitschaltuhr: Operator, ISerializable, IOperator
	{
		public Zeitschaltuhr():base(Form1.res.GetString("txtZeitschaltuhr"),Zeitschaltuhr.Image)
		{
			Nodes.Add(new TreeItem(Form1.res.GetString("Output")+":",TreeItem.TTreeItemDataFlow.Output,TreeItem.TTreeItemDataTypes.Digital,1,true));
			Konstruieren();
		}
		/// <summary>
		/// Unpacks words index+5 to index+7. If the array is too short, the catch leaves the
		/// remaining fields at their defaults. For example, a middle word of 0x0C08 gives Datum 12
		/// and Stunde 8.
		/// </summary>
		public Zeitschaltuhr(ushort[] programm, int index):base(Form1.res.GetString("txtZeitschaltuhr"),Zeitschaltuhr.Image)
		{
			try
			{
				Zeit.Monat=programm[index+ProgrammlängeEinstellungenIndex];
				Zeit.Datum=programm[index+ProgrammlängeEinstellungenIndex+1]>>8;
				Zeit.Stunde=(byte)programm[index+ProgrammlängeEinstellungenIndex+1];
				Zeit.Minute=programm[index+ProgrammlängeEinstellungenIndex+2]>>8;
				Zeit.Sekunde=(byte)programm[index+ProgrammlängeEinstellungenIndex+2];
			}
			catch
			{}

			Nodes.Add(new TreeItem(Form1.res.GetString("Output")+":",TreeItem.TTreeItemDataFlow.Output,TreeItem.TTreeItemDataTypes.Digital,1,true));
			Konstruieren();
		}

		/// <summary>
		/// Restores Zeit before the menu is built; "Zeit" matches the key in GetObjectData.
		/// </summary>
		public Zeitschaltuhr(SerializationInfo i, StreamingContext context):base(i,context)
		{
			Zeit = (Datumsangabe)i.GetValue("Zeit",typeof(Datumsangabe));
			Konstruieren();
		}
		#region Serialisierung
		public void GetObjectData(SerializationInfo si, StreamingContext c)
		{
			base.GetObjectData(si,c);
			si.AddValue("Zeit", Zeit);
		}
		#endregion

		/// <summary>
		/// Stunde and Minute hold 0xff when the dialog's every-hour or every-minute box was
		/// checked. Datum and Monat hold list-box indices.
		/// </summary>
		[Serializable()]public struct Datumsangabe
		{
			public int Monat;
			public int Datum;
			public int Stunde;
			public int Minute;
			public int Sekunde;
		}
		public Datumsangabe Zeit;

		/// <summary>
		/// The dialog opens prefilled with Zeit. Fields change only on OK, and the changes are
		/// bracketed by OnBeforeChange and OnChanged so listeners see both sides.
		/// </summary>
		private void popupEigenschaften(object sender,System.EventArgs e)
		{
			EvtaVel.Dialoge.ZeitschaltuhrDialog dialog = new EvtaVel.Dialoge.ZeitschaltuhrDialog(Zeit);
			dialog.ShowDialog();
			if(dialog.DialogResult==DialogResult.OK)
			{
				this.OnBeforeChange(this,new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Changed));
				this.Zeit.Stunde=dialog.checkBoxEveryHour.Checked?0xff:(int)dialog.numericUpDownHour.Value;
				this.Zeit.Minute=dialog.checkBoxEveryMinute.Checked?0xff:(int)dialog.numericUpDownMinute.Value;
				this.Zeit.Sekunde=(int)dialog.numericUpDownSekunde.Value;
				this.Zeit.Datum=dialog.listBoxDatum.SelectedIndex;
				this.Zeit.Monat=dialog.listBoxMonat.SelectedIndex;
				this.OnChanged(this,new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Changed));
			}
		}
		
		/// <summary>
		/// Unlike Counter, the Properties menu item is not stored, so there is no Checked state to
		/// save.
		/// </summary>
		private void Konstruieren()
		{
			popupMenu.MenuItems.Add("-");
			popupMenu.MenuItems.Add(Form1.res.GetString("Eigenschaften"),new System.EventHandler(popupEigenschaften));
		}

		public override int GetNrInputs()
		{
			return 0;
		}
		public override int GetNrOutputs()
		{
			return 1;
		}
	
		public const int Image=45;
		public const int ID=30;
		public override int GetID()
		{
			return Zeitschaltuhr.ID;
		}
		public override int GetImage()
		{
			return Zeitschaltuhr.Image;
		}

		public const int Version=1;
		/// <summary>
		/// Three settings words, matching the three written by Make() at offsets 5, 6 and 7.
		/// </summary>
		public const int ProgrammlängeEinstellungen=0x0003;
		public const int ProgrammlängeEinstellungenIndex=0x0005;
		#region Programm
		/// <summary>
		/// Datum and Minute go in the high byte, Stunde and Sekunde in the low byte. For example,
		/// Datum 12 and Stunde 8 give (12&lt;&lt;8)+8 = 0x0C08, and Minute 30 and Sekunde 15 give
		/// 0x1E0F. Each value must fit in 8 bits.
		/// </summary>
		public override ushort[] Make()
		{
			ushort[] programm=base.Make ();
			programm[ProgrammlängeEinstellungenIndex]=(ushort)this.Zeit.Monat;
			programm[ProgrammlängeEinstellungenIndex+1]=(ushort)((Zeit.Datum<<8)+Zeit.Stunde);
			programm[ProgrammlängeEinstellungenIndex+2]=(ushort)((Zeit.Minute<<8)+Zeit.Sekunde);
			return programm;
		}
		#endregion

		#region IOperator Member

		string IOperator.Name
		{
			get {return Name;}
		}

		System.Windows.Forms.TreeNodeCollection IOperator.Nodes
		{
			get {return Nodes;}
		}

		int IOperator.Index
		{
			get {return Index;}
		}

		#endregion
	}
	#endregion

	#region Jump

	/// <summary>
	/// Jump with a condition input and a JumpLabelTreeItem child. Its companion JumpLabel is placed
	/// as a separate node in the same program, and Make() writes the project-computed jump distance
	/// into word 8.
	/// </summary>
	[Serializable()]public class Jump: Operator, ISerializable, IOperator
	{
		#region Label
		/// <summary>
		/// Jump target that emits no program words and has no inputs or outputs. It reports Jump.ID
		/// and passes delete, clone and selection on to its owning Jump.
		/// </summary>
		[Serializable()]public class JumpLabel: Operator, ISerializable, IOperator
		{
			private Jump JumpOperator;
			public JumpLabel(string LabelName, Jump jumpOperator):base(LabelName,JumpLabel.Image)
			{
				JumpOperator=jumpOperator;
				Text=LabelName;
				Konstruiere();
			}

			public JumpLabel (SerializationInfo i, StreamingContext context):base(i,context)
			{
				JumpOperator =(Jump)i.GetValue("jump",typeof(Jump));
				Konstruiere();
			}
			/// <summary>
			/// Clears the inherited popup menu so that Rename is the only entry.
			/// </summary>
			private void Konstruiere()
			{
				ForeColor=Color.Black;
				popupMenu.MenuItems.Clear();
				popupMenu.MenuItems.Add(Form1.res.GetString("txtRename"),new System.EventHandler(popupUmbenennen));

			}
			#region Serialisierung
			public void GetObjectData(SerializationInfo si, StreamingContext c)
			{
				base.GetObjectData(si,c);
				si.AddValue("jump",JumpOperator);
			}
			#endregion
			public void popupUmbenennen(object sender, System.EventArgs e)
			{
				BeginEdit();
			}
			public override int GetNrInputs()
			{
				return 0;
			}
			public override int GetNrOutputs()
			{
				return 0;
			}
			public const int Image=86;
			public override int GetID()
			{
				return Jump.ID;
			}
			public override int GetImage()
			{
				return JumpLabel.Image;
			}

			/// <summary>
			/// Deleting a label deletes its whole Jump; Jump.Delete also removes this label node.
			/// </summary>
			public override void Delete()
			{
				if(Operator.ExSelected == this) Operator.ExSelected=null;
				JumpOperator.Delete();
			}
			public override void Delete(bool fFragen)
			{
				JumpOperator.Delete(fFragen);
			}
			/// <summary>
			/// Uses Gold while highlighted. Otherwise it falls back to the tree's background, or
			/// White when the node is not in a tree.
			/// </summary>
			public void Highlite(bool OnOff)
			{
				BackColor=OnOff?Color.Gold:(TreeView==null?Color.White:TreeView.BackColor);
			}
			/// <summary>
			/// Selecting either node highlights both the label and its Jump.
			/// </summary>
			public override void SelectionChanged(bool Selected)
			{
				base.SelectionChanged (Selected);
				JumpOperator.Highlite(Selected);
				Highlite(Selected);
			}
			public override int GetProgrammLength()
			{
				return 0;
			}
			
			/// <summary>
			/// Re-links the Jump to this label and copies the name from jumpLabelTreeItem, so both
			/// nodes show the same text.
			/// </summary>
			public override void AddToProgrammTeil(IProgrammTeil programmView, TreeItem DropItem)
			{
				base.AddToProgrammTeil(programmView, DropItem);
				JumpOperator.jumpLabel=this;
				this.Text=this.Name=JumpOperator.jumpLabelTreeItem.Text;
			}
			public override void AddToProgramm(CProgramm programm, int index)
			{
				base.AddToProgramm(programm, index);
				JumpOperator.jumpLabel=this;
				this.Text=this.Name=JumpOperator.jumpLabelTreeItem.Text;
			}

			/// <summary>
			/// Surrounding spaces are trimmed. A name unused in the project and not empty renames
			/// the label, its Jump's item and this node together. An empty name reopens editing. A
			/// used name shows the txt286 message, with each literal "\n" turned into a line break,
			/// and then reopens editing.
			/// </summary>
			public override void AfterLabelEdit(System.Windows.Forms.NodeLabelEditEventArgs e)
			{
				string newName=e.Label.TrimEnd(' ').TrimStart(' ');
				if(GetProjekt().FindLabel(newName) == null) //wenn es noch nicht existiert
					if(newName.Length > 0) //und auch wirklich was enthält
					{
						this.Name=this.Text=JumpOperator.jumpLabelTreeItem.Text=newName; //dann umbenennen
					}
					else
					{
						this.BeginEdit();
					}
				else
				{
					string a=string.Format(Form1.res.GetString("txt286").Replace("\\n","\n"),newName);
					MessageBox.Show(Form1.form,a,Form1.res.GetString("Error"),MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
					this.BeginEdit();
				}
			}
			/// <summary>
			/// Cloning a label clones its Jump; that clone creates its own new label.
			/// </summary>
			public override object Clone(bool macroCopie)
			{
				return this.JumpOperator.Clone(macroCopie);
			}
			#region IOperator Member

			string IOperator.Name
			{
				get {return Name;}
			}

			System.Windows.Forms.TreeNodeCollection IOperator.Nodes
			{
				get {return Nodes;}
			}

			int IOperator.Index
			{
				get {return Index;}
			}
			#endregion
		}
		#endregion
		public JumpLabelTreeItem jumpLabelTreeItem;
		public JumpLabel jumpLabel;

		/// <summary>
		/// Names the label only while its name is empty. The item's text is used if this view has
		/// no label of that name. If the text is taken, the first free "LabelN" in the whole
		/// project is chosen, since a null view makes FindeErstenFreienLabel search the project. If
		/// the text is empty, the first free name in this view is used. The label is then inserted
		/// before DropItem or appended.
		/// </summary>
		public override void AddToProgrammTeil(IProgrammTeil programmView, TreeItem DropItem)
		{
			base.AddToProgrammTeil (programmView, DropItem);

			if(jumpLabel !=null)
			{
				if(jumpLabel.Name=="")
				{
					string neuerName;
					if(jumpLabelTreeItem.Text!="")
						if(programmView.FindLabel(jumpLabelTreeItem.Text)==null)
							neuerName=jumpLabelTreeItem.Text;
						else
							neuerName=this.FindeErstenFreienLabel((IProgrammTeil)null);
					else
						neuerName=this.FindeErstenFreienLabel(programmView);
					jumpLabel.Name=jumpLabel.Text=jumpLabelTreeItem.Text=neuerName;
				}
				if(DropItem !=null) programmView.NODES.Insert(DropItem.Index,jumpLabel);
				else programmView.NODES.Add(jumpLabel);
			}
		}
		/// <summary>
		/// Follows the same naming rules as AddToProgrammTeil. The label is inserted at index+1,
		/// directly after the given position, or appended when index is negative.
		/// </summary>
		public override void AddToProgramm(CProgramm programm, int index)
		{
			base.AddToProgramm(programm, index);

			if(jumpLabel !=null)
			{
				if(jumpLabel.Name=="")
				{
					string neuerName;
					if(jumpLabelTreeItem.Text!="")
						if(programm.FindLabel(jumpLabelTreeItem.Text)==null)
							neuerName=jumpLabelTreeItem.Text;
						else
							neuerName=this.FindeErstenFreienLabel((CProgramm)null);
					else
						neuerName=this.FindeErstenFreienLabel(programm);
					jumpLabel.Name=jumpLabel.Text=jumpLabelTreeItem.Text=neuerName;
				}
				if(index >=0) programm.NODES.Insert(index+1,jumpLabel);
				else programm.NODES.Add(jumpLabel);
			}
		}

		/// <summary>
		/// The label starts with an empty name so that the Add methods assign one when the Jump is
		/// placed.
		/// </summary>
		public Jump():base(Form1.res.GetString("txt114"),Jump.Image)
		{
			
			this.Nodes.Add(new LogicInputTreeItem(Form1.res.GetString("txt115"),LogicInputTreeItem.LogicInputTyp.Condition,true,false));
			jumpLabel=new JumpLabel("",this);
			jumpLabelTreeItem=new JumpLabelTreeItem(jumpLabel);
			this.Nodes.Add(jumpLabelTreeItem);
		}
		/// <summary>
		/// The last LogicInputTreeItem argument comes from bit 0x0010 of programm[index+2]. The
		/// label name is left empty here and assigned later.
		/// </summary>
		public Jump(ushort[] programm, int index):base(Form1.res.GetString("txt114"),Jump.Image)
		{
			string jmpLabelName="";
			this.Nodes.Add(new LogicInputTreeItem(Form1.res.GetString("txt115"),LogicInputTreeItem.LogicInputTyp.Condition,true,((programm[index+2]&0x0010)!=0)));
			jumpLabel=new JumpLabel(jmpLabelName,this);
			this.jumpLabelTreeItem=new JumpLabelTreeItem(jumpLabel);
			this.Nodes.Add(jumpLabelTreeItem);
		}

		public Jump (SerializationInfo i, StreamingContext context):base(i,context)
		{
			this.jumpLabelTreeItem=(JumpLabelTreeItem)i.GetValue("jItem",typeof(JumpLabelTreeItem));
		}
		#region Serialisierung
		public void GetObjectData(SerializationInfo si, StreamingContext c)
		{
			base.GetObjectData(si,c);
			si.AddValue("jItem",jumpLabelTreeItem);
		}
		#endregion
		/// <summary>
		/// The clone gets a new empty-named label, so placing it picks a fresh name. For macro
		/// copies, that label's MacroKopieVom points to this Jump's label.
		/// </summary>
		public override object Clone (bool macroCopie)
		{
			Jump klon=(Jump)base.Clone (macroCopie);
			klon.jumpLabel=new JumpLabel("",klon);
			if(macroCopie)
			{
				klon.jumpLabel.MacroKopieVom = this.jumpLabel;
			}
			return klon;
		}

		/// <summary>
		/// Tries Label1 up to Label99999 and returns the first name that is not found. A null view
		/// searches the whole project. If Label1 and Label2 exist, the result is "Label3". If every
		/// name is taken, it returns "Label".
		/// </summary>
		private string FindeErstenFreienLabel(IProgrammTeil programmView)
		{
			for(int i=1; i<100000; i++)
			{
				string lbl="Label"+i.ToString();
				if(programmView != null ? programmView.FindLabel(lbl) == null : GetProjekt().FindLabel(lbl) == null)
					return lbl;
			}
			return "Label";
		}
		/// <summary>
		/// The CProgramm counterpart. Callers cast null to pick the overload, and null again means
		/// a project-wide search.
		/// </summary>
		private string FindeErstenFreienLabel(CProgramm programm)
		{
			for(int i=1; i<100000; i++)
			{
				string lbl="Label"+i.ToString();
				if(programm != null ? programm.FindLabel(lbl) == null : GetProjekt().FindLabel(lbl) == null)
					return lbl;
			}
			return "Label";
		}
		public override int GetNrInputs()
		{
			return 2;
		}
		public override int GetNrOutputs()
		{
			return 0;
		}
	
		public const int Image=40;
		public const int ID=31;
		public override int GetID()
		{
			return Jump.ID;
		}
		public override int GetImage()
		{
			return Jump.Image;
		}

		public const int Version=1;
	
		#region Programm
		/// <summary>
		/// Word 8 takes the distance in words from BerechneJumpVersatzInWorten. The ushort cast
		/// keeps the low 16 bits, so -3 becomes 0xFFFD.
		/// </summary>
		public override ushort[] Make()
		{
			ushort[] programm=base.Make ();
			programm[8]=(ushort)(this.GetProjekt().BerechneJumpVersatzInWorten(this));
			return programm;
		}
		#endregion


		#region Löschen
		/// <summary>
		/// The parameterless form asks for confirmation if the options require it.
		/// </summary>
		public override void Delete()
		{
			Delete(true);
		}
		/// <summary>
		/// Marks the node with " &lt;--" and PeachPuff while the question is shown. A prompt
		/// appears only when LoeschenBestaetigen and fFragen are both true. On confirmation, the
		/// label's controls and node are removed before the Jump's own. On refusal, White and the
		/// Komentar text are restored.
		/// </summary>
		public override void Delete(bool fFragen)
		{
			ProgrammView programmView=TreeView as ProgrammView;
			this.Text=" <--";
			this.BackColor=Color.PeachPuff;
			this.Expand();
			if((!(Form1.optionen.LoeschenBestaetigen && fFragen)) || MessageBox.Show(Form1.form,Form1.res.GetString("txt75"),Form1.res.GetString("txt76"),MessageBoxButtons.YesNo, MessageBoxIcon.Question)==DialogResult.Yes)
			{
				this.OnBeforeChange(this,new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Delete));

				programmView.OperatorDeleted(this);
				foreach(TreeItem item in this.jumpLabel.Nodes) TreeView.Controls.Remove(item.label); //damit die Controls verschwinden
				jumpLabel.Remove();
				foreach(TreeItem item in this.Nodes) item.DeleteParameter();
				foreach(TreeItem item in this.Nodes) TreeView.Controls.Remove(item.label); //damit die Controls verschwinden
				if(Operator.ExSelected ==this) Operator.ExSelected=null;
				this.OnChanged(this,new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Delete));
				this.Remove();
				programmView.ControlsAktualisieren();
			}
			else
			{
				this.BackColor=Color.White;
				this.Text=this.Komentar;
			}
		}
		#endregion

		#region Selected
		public override void SelectionChanged(bool Selected)
		{
			base.SelectionChanged (Selected);
			jumpLabel.Highlite(Selected);
			Highlite(Selected);
		}
		/// <summary>
		/// When the node is not in a tree, TreeView is null. Reading its BackColor then throws, the
		/// exception is caught, and the color stays as it was.
		/// </summary>
		public void Highlite(bool OnOff)
		{
			
			try
			{
				BackColor=OnOff?Color.Gold:(TreeView as TreeView).BackColor;
			}
			catch (Exception){}
		}

#endregion
		#region IOperator Member

		string IOperator.Name
		{
			get {return Name;}
		}

		System.Windows.Forms.TreeNodeCollection IOperator.Nodes
		{
			get {return Nodes;}
		}

		int IOperator.Index
		{
			get {return Index;}
		}

		#endregion
	}
	#endregion
}
