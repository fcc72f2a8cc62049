/*
 * Defines editor operator blocks: minimum and maximum with a variable number of inputs, edge
 * detection, modulo, truncate, round, absolute value, RS and T flip-flops, a safe-state sink, and
 * a counter that owns a retained internal marker. Each block adds its output item at Nodes[0]
 * first and its input items after it, and the Make overrides and the helpers depend on that order.
 * Constructors that take a ushort program array and an index rebuild a block from encoded words at
 * fixed offsets. Make goes the other way: it adjusts the output's unit or value range, then
 * patches the words returned by the base encoding. Serialization constructors restore from
 * SerializationInfo and add the popup menu entries again.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;

namespace ProgrammSpace
{
	/// <summary>
	/// Shared base for Min and Max. It keeps an editable number of analog inputs in the inherited
	/// inputs field, starting at two, and adds popup entries to add or remove inputs.
	/// </summary>
	public class MinMaxBase : Operator, ISerializable
	{
		public MinMaxBase(string name, int image) : base(name, image)
		{
			Nodes.Add(new TreeItem(EvtaVel.Form1.res.GetString("Output")+":", TreeItem.TTreeItemDataFlow.Output, TreeItem.TTreeItemDataTypes.Analog, 1,true));
			inputs = 2;
			for(int i=0; i<inputs; i++)
			{
				Nodes.Add(new TreeItem(EvtaVel.Form1.res.GetString("Input")+":", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Analog, 7,true));
			}
			Konstruieren();
		}

		/// <summary>
		/// Rebuilds the block from encoded program words, taking the input count from the word at
		/// index.
		/// </summary>
		public MinMaxBase(string name, int image, ushort[] programm, int index) : base(name, image)
		{
			Nodes.Add(new TreeItem(EvtaVel.Form1.res.GetString("Output")+":", TreeItem.TTreeItemDataFlow.Output, TreeItem.TTreeItemDataTypes.Analog, 1,true));
			// Shifting the 16-bit word right by 11 keeps its top five bits, so the count is 0 to
			// 31. For example, 0x1800 >> 11 gives 3 inputs, and one input item is added for each.
			inputs = programm[index] >> 11;
			for(int i=0; i<inputs; i++)
			{
				Nodes.Add(new TreeItem(EvtaVel.Form1.res.GetString("Input")+":", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Analog, 7,true));
			}
			Konstruieren();
		}

		public MinMaxBase(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			Konstruieren();
		}

		/// <summary>
		/// Adds the add-input and delete-input entries to the popup menu and enables each one to
		/// keep the count between 2 and 31. It runs in all three constructors, including the
		/// deserializing one.
		/// </summary>
		public void Konstruieren()
		{
			popupMenu.MenuItems.Add(EvtaVel.Form1.res.GetString("txt97"), new EventHandler(popupAddInput));
			popupMenu.MenuItems.Add(EvtaVel.Form1.res.GetString("txt98"), new EventHandler(popupDeleteInput));
			// Delete is the last entry and add is the one just before it. For example, if the menu
			// already held 3 items, add sits at index 3 and delete at index 4, so InputDelIndex is
			// 4.
			InputDelIndex = popupMenu.MenuItems.Count-1;
			popupMenu.MenuItems[InputDelIndex].Enabled = (inputs > 2);
			popupMenu.MenuItems[InputDelIndex - 1].Enabled = (inputs < 31);
		}

		/// <summary>
		/// Min and Max override this to return the live inputs count.
		/// </summary>
		public override int GetNrInputs()
		{
			return 2;
		}

		public override int GetNrOutputs()
		{
			return 1;
		}

		public override int GetID()
		{
			return 0;
		}

		public override int GetImage()
		{
			return 0;
		}

		/// <summary>
		/// Appends one more analog input item, labelled like the ones the constructors create.
		/// </summary>
		protected override void AddInput()
		{
			AddInput(new TreeItem(EvtaVel.Form1.res.GetString("Input")+":", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Analog, 7,true));
		}

		public override ushort[] Make()
		{
			// The output takes the input unit only when the first two inputs share the same unit.
			// Only Nodes[1] and Nodes[2] are compared. If they differ, the output keeps whatever
			// unit it already had.
			if((Nodes[1] as TreeItem).operand.Wert.Einheit == (Nodes[2] as TreeItem).operand.Wert.Einheit)
			{
				(Nodes[0] as TreeItem).operand.SetEinheit(new CEinheit((Nodes[1] as TreeItem).operand.Wert.Einheit.Einheit));
			}
			return base.Make();
		}
	}

	/// <summary>
	/// Minimum block. Its ID and image are fixed here, and its input count comes from the shared
	/// base.
	/// </summary>
	[Serializable]
	public class Min : MinMaxBase, ISerializable, IOperator
	{
		public const int Image = 56;
		public const int ID = 36;
		public const int Version = 1;

		public Min() : base(EvtaVel.Form1.res.GetString("txt191"), Image)
		{
		}

		public Min(ushort[] programm, int index) : base(EvtaVel.Form1.res.GetString("txt191"), Image, programm, index)
		{
		}

		public Min(SerializationInfo info, StreamingContext context) : base(info, context)
		{}

		/// <summary>
		/// Returns the current inputs count, which can range from 2 to 31 through the popup menu.
		/// </summary>
		public override int GetNrInputs()
		{
			return inputs;
		}

		public override int GetID()
		{
			return ID;
		}

		public override int GetImage()
		{
			return Image;
		}

		#region Bedingte Implemen von : IOperator

		/// <summary>
		/// Explicit IOperator members forward to the inherited Name, Nodes and Index.
		/// </summary>
		string IOperator.Name
		{
			get { return this.Name; }
		}

		TreeNodeCollection IOperator.Nodes
		{
			get { return this.Nodes; }
		}

		int IOperator.Index
		{
			get { return this.Index; }
		}
		#endregion
	}

	/// <summary>
	/// Maximum block. It is built the same way as Min and differs only in its name text, ID and
	/// image.
	/// </summary>
	[Serializable]
	public class Max : MinMaxBase, ISerializable, IOperator
	{
		public const int Image = 57;
		public const int ID = 37;
		public const int Version = 1;

		public Max() : base(EvtaVel.Form1.res.GetString("txt192"), Image)
		{
		}

		public Max(ushort[] programm, int index) : base(EvtaVel.Form1.res.GetString("txt192"), Image, programm, index)
		{
		}

		public Max(SerializationInfo info, StreamingContext context) : base(info, context)
		{}

		/// <summary>
		/// Returns the current inputs count rather than the base value of 2.
		/// </summary>
		public override int GetNrInputs()
		{
			return inputs;
		}

		public override int GetID()
		{
			return ID;
		}

		public override int GetImage()
		{
			return Image;
		}

		#region Bedingte Implemen von : IOperator

		string IOperator.Name
		{
			get { return this.Name; }
		}

		TreeNodeCollection IOperator.Nodes
		{
			get { return this.Nodes; }
		}

		int IOperator.Index
		{
			get { return this.Index; }
		}
		#endregion
	}

	/// <summary>
	/// Edge block with a digital output at Nodes[0] and a trigger input at Nodes[1] that starts on
	/// a rising edge.
	/// </summary>
	[Serializable]
	public class Flanke : Operator, ISerializable, IOperator
	{
		public const int Image = 58;
		public const int ID = 38;
		public const int Version = 1;

		public Flanke() : base(EvtaVel.Form1.res.GetString("txt179"), Image)
		{
			Nodes.Add(new TreeItem(EvtaVel.Form1.res.GetString("Output")+":", TreeItem.TTreeItemDataFlow.Output, TreeItem.TTreeItemDataTypes.Digital, 1,true));
			Nodes.Add(new TriggerEingangTreeItem(true,false, TriggerEingangTreeItem.Flanken.Steigende));
		}

		/// <summary>
		/// The edge kind is read back from the word at index + 8, which is the same offset that
		/// Make writes.
		/// </summary>
		public Flanke(ushort[] programm, int index) : base(EvtaVel.Form1.res.GetString("txt179"), Image)
		{
			Nodes.Add(new TreeItem(EvtaVel.Form1.res.GetString("Output")+":", TreeItem.TTreeItemDataFlow.Output, TreeItem.TTreeItemDataTypes.Digital, 1,true));
			Nodes.Add(new TriggerEingangTreeItem(true,false, TriggerEingangTreeItem.Flanken.Steigende));
			(Nodes[1] as TriggerEingangTreeItem).Flanke = (TriggerEingangTreeItem.Flanken)programm[index + 8];
		}

		public Flanke(SerializationInfo info, StreamingContext context) : base(info, context)
		{}

		public override int GetNrInputs()
		{
			return 1;
		}

		public override int GetNrOutputs()
		{
			return 1;
		}

		public override int GetID()
		{
			return ID;
		}

		public override int GetImage()
		{
			return Image;
		}

		/// <summary>
		/// Before encoding, it forces the output to have no unit and a 0..1 range. It then stores
		/// the selected edge kind in word 8 of the returned array.
		/// </summary>
		public override ushort[] Make()
		{
			(Nodes[0] as TreeItem).operand.SetEinheit(new CEinheit(""));
			(Nodes[0] as TreeItem).operand.SetWertebereich(new CWertebereich(0, 1, 1),false);
			ushort[] res = base.Make();
			res[8] = (ushort)(int)(Nodes[1] as TriggerEingangTreeItem).Flanke;
			return res;
		}

		#region Bedingte Implemen von : IOperator

		string IOperator.Name
		{
			get { return this.Name; }
		}

		TreeNodeCollection IOperator.Nodes
		{
			get { return this.Nodes; }
		}

		int IOperator.Index
		{
			get { return this.Index; }
		}
		#endregion
	}

	/// <summary>
	/// Modulo block with one analog output and two analog inputs. It has no program-array
	/// constructor, so it is only created from the toolbox or from serialization.
	/// </summary>
	[Serializable]
	public class Modulo : Operator, ISerializable, IOperator
	{
		public const int Image = 80;
		public const int ID = 41;
		public const int Version = 1;

		public Modulo() : base(EvtaVel.Form1.res.GetString("txt226"), Image)
		{
			Nodes.Add(new TreeItem(EvtaVel.Form1.res.GetString("Output")+":", TreeItem.TTreeItemDataFlow.Output, TreeItem.TTreeItemDataTypes.Analog, 1,true));
			Nodes.Add(new TreeItem(EvtaVel.Form1.res.GetString("Input")+":", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Analog, 47,true));
			Nodes.Add(new TreeItem(EvtaVel.Form1.res.GetString("Input")+":", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Analog, 48,true));
		}

		public Modulo(SerializationInfo info, StreamingContext context) : base(info, context)
		{}

		public override int GetNrInputs()
		{
			return 2;
		}

		public override int GetNrOutputs()
		{
			return 1;
		}

		public override int GetID()
		{
			return Modulo.ID;
		}

		public override int GetImage()
		{
			return Modulo.Image;
		}

		#region Bedingte Implemen von : IOperator

		string IOperator.Name
		{
			get { return this.Name; }
		}

		TreeNodeCollection IOperator.Nodes
		{
			get { return this.Nodes; }
		}

		int IOperator.Index
		{
			get { return this.Index; }
		}
		#endregion
	}

	/// <summary>
	/// Truncate block with one analog input and one analog output.
	/// </summary>
	[Serializable]
	public class Trunc : Operator, ISerializable, IOperator
	{
		public const int Image = 82;
		public const int ID = 42;
		public const int Version = 1;

		public Trunc() : base(EvtaVel.Form1.res.GetString("txt228"), Image)
		{
			Nodes.Add(new TreeItem(EvtaVel.Form1.res.GetString("Output")+":", TreeItem.TTreeItemDataFlow.Output, TreeItem.TTreeItemDataTypes.Analog, 1,true));
			Nodes.Add(new TreeItem(EvtaVel.Form1.res.GetString("Input")+":", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Analog, 7,true));
		}

		public Trunc(SerializationInfo i, StreamingContext context) : base(i, context)
		{}

		public override int GetNrInputs()
		{
			return 1;
		}

		public override int GetNrOutputs()
		{
			return 1;
		}

		public override int GetID()
		{
			return Trunc.ID;
		}

		public override int GetImage()
		{
			return Trunc.Image;
		}

		/// <summary>
		/// The output inherits the input's value range and unit, and this must be set before
		/// base.Make encodes the operand.
		/// </summary>
		public override ushort[] Make()
		{
			(Nodes[0] as TreeItem).operand.SetWertebereich((Nodes[1] as TreeItem).operand.wertebereich, false);
			(Nodes[0] as TreeItem).operand.SetEinheit((Nodes[1] as TreeItem).operand.Wert.Einheit);
			return base.Make();
		}

		#region Bedingte Implemen von : IOperator

		string IOperator.Name
		{
			get { return this.Name; }
		}

		TreeNodeCollection IOperator.Nodes
		{
			get { return this.Nodes; }
		}

		int IOperator.Index
		{
			get { return this.Index; }
		}
		#endregion
	}

	/// <summary>
	/// Round block. Its structure and its Make are the same as Trunc.
	/// </summary>
	[Serializable]
	public class Round : Operator, ISerializable, IOperator
	{
		public const int Image = 83;
		public const int ID = 43;
		public const int Version = 1;

		public Round() : base(EvtaVel.Form1.res.GetString("txt229"), Image)
		{
			Nodes.Add(new TreeItem(EvtaVel.Form1.res.GetString("Output")+":", TreeItem.TTreeItemDataFlow.Output, TreeItem.TTreeItemDataTypes.Analog, 1,true));
			Nodes.Add(new TreeItem(EvtaVel.Form1.res.GetString("Input")+":", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Analog, 7,true));
		}

		public Round(SerializationInfo i, StreamingContext context) : base(i, context)
		{}

		public override int GetNrInputs()
		{
			return 1;
		}

		public override int GetNrOutputs()
		{
			return 1;
		}

		public override int GetID()
		{
			return Round.ID;
		}

		public override int GetImage()
		{
			return Round.Image;
		}

		/// <summary>
		/// Copies the input's value range and unit to the output before the base encoding, as Trunc
		/// does.
		/// </summary>
		public override ushort[] Make()
		{
			(Nodes[0] as TreeItem).operand.SetWertebereich((Nodes[1] as TreeItem).operand.wertebereich, false);
			(Nodes[0] as TreeItem).operand.SetEinheit((Nodes[1] as TreeItem).operand.Wert.Einheit);
			return base.Make();
		}

		#region Bedingte Implemen von : IOperator

		string IOperator.Name
		{
			get { return this.Name; }
		}

		TreeNodeCollection IOperator.Nodes
		{
			get { return this.Nodes; }
		}

		int IOperator.Index
		{
			get { return this.Index; }
		}
		#endregion
	}

	/// <summary>
	/// Absolute-value block whose single analog input is labelled "x:".
	/// </summary>
	[Serializable]
	public class ABS : Operator, ISerializable, IOperator
	{
		public const int Image = 85;
		public const int ID = 44;
		public const int Version = 1;

		public ABS() : base(EvtaVel.Form1.res.GetString("txt244"), Image)
		{
			Nodes.Add(new TreeItem(EvtaVel.Form1.res.GetString("Output")+":", TreeItem.TTreeItemDataFlow.Output, TreeItem.TTreeItemDataTypes.Analog, 1,true));
			Nodes.Add(new TreeItem("x:", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Analog, 47,true));
		}

		public ABS(SerializationInfo i, StreamingContext context) : base(i, context)
		{}

		public override int GetNrInputs()
		{
			return 1;
		}

		public override int GetNrOutputs()
		{
			return 1;
		}

		public override int GetID()
		{
			return ABS.ID;
		}

		public override int GetImage()
		{
			return ABS.Image;
		}

		#region Bedingte Implemen von : IOperator

		string IOperator.Name
		{
			get { return this.Name; }
		}

		TreeNodeCollection IOperator.Nodes
		{
			get { return this.Nodes; }
		}

		int IOperator.Index
		{
			get { return this.Index; }
		}
		#endregion
	}

	/// <summary>
	/// RS flip-flop with a logic output item and digital Set and Reset inputs. The Set and Reset
	/// items differ in their last constructor flag.
	/// </summary>
	[Serializable]
	public class RSFlipFlop : Operator, ISerializable, IOperator
	{
		public const int Image = 88;
		public const int ID = 45;
		public const int Version = 1;

		public RSFlipFlop() : base(EvtaVel.Form1.res.GetString("txt310"), Image)
		{
			Nodes.Add(new LogicOutputTreeItem(true));
			Nodes.Add(new TreeItem("Set:", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Digital, 89,true));
			Nodes.Add(new TreeItem("Reset:", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Digital, 30,false));
		}

		public RSFlipFlop(SerializationInfo i, StreamingContext context) : base(i, context)
		{}

		public RSFlipFlop(ushort[] programm, int index) : base(EvtaVel.Form1.res.GetString("txt310"), Image)
		{
			// Bit 0x10 of the word at index + 2 is restored into the second flag of the output
			// item. For example, the word 0x0013 gives true and 0x0003 gives false.
			Nodes.Add(new LogicOutputTreeItem(true, (programm[index + 2] & 16) != 0));
			Nodes.Add(new TreeItem("Set:", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Digital, 89,true));
			Nodes.Add(new TreeItem("Reset:", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Digital, 30,false));
		}

		public override int GetNrInputs()
		{
			return 2;
		}

		public override int GetNrOutputs()
		{
			return 1;
		}

		public override int GetID()
		{
			return ID;
		}

		public override int GetImage()
		{
			return Image;
		}

		#region Bedingte Implemen von : IOperator

		string IOperator.Name
		{
			get { return this.Name; }
		}

		TreeNodeCollection IOperator.Nodes
		{
			get { return this.Nodes; }
		}

		int IOperator.Index
		{
			get { return this.Index; }
		}
		#endregion
	}

	/// <summary>
	/// Toggle flip-flop with one digital input and one digital output.
	/// </summary>
	[Serializable]
	public class TFlipFlop : Operator, ISerializable, IOperator
	{
		public const int Image = 90;
		public const int ID = 46;
		public const int Version = 1;

		public TFlipFlop() : base(EvtaVel.Form1.res.GetString("txt296"), Image)
		{
			Nodes.Add(new TreeItem(EvtaVel.Form1.res.GetString("Output")+":", TreeItem.TTreeItemDataFlow.Output, TreeItem.TTreeItemDataTypes.Digital, 1,true));
			Nodes.Add(new TreeItem(EvtaVel.Form1.res.GetString("Input")+":", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Digital, 7,true));
		}

		public TFlipFlop(SerializationInfo i, StreamingContext context) : base(i, context)
		{}

		public override int GetNrInputs()
		{
			return 1;
		}

		public override int GetNrOutputs()
		{
			return 1;
		}

		public override int GetID()
		{
			return TFlipFlop.ID;
		}

		public override int GetImage()
		{
			return TFlipFlop.Image;
		}

		#region Bedingte Implemen von : IOperator

		string IOperator.Name
		{
			get { return this.Name; }
		}

		TreeNodeCollection IOperator.Nodes
		{
			get { return this.Nodes; }
		}

		int IOperator.Index
		{
			get { return this.Index; }
		}
		#endregion
	}

	/// <summary>
	/// Safe-state block with no outputs. Its single item is a logic input of type Enable.
	/// </summary>
	[Serializable]
	public class SafeState : Operator, ISerializable, IOperator
	{
		public const int Image = 91;
		public const int ID = 47;
		public const int Version = 1;

		public SafeState() : base(EvtaVel.Form1.res.GetString("txt297"), Image)
		{
			Nodes.Add(new LogicInputTreeItem(EvtaVel.Form1.res.GetString("TInput")+":", LogicInputTreeItem.LogicInputTyp.Enable,true,false));
		}

		public SafeState(ushort[] programm, int index) : base(EvtaVel.Form1.res.GetString("txt297"), Image)
		{
			// The input item's last flag comes from bit 0x10 of the word at index + 2, just as the
			// RS flip-flop output does.
			Nodes.Add(new LogicInputTreeItem(EvtaVel.Form1.res.GetString("TInput")+":", LogicInputTreeItem.LogicInputTyp.Enable,true, (programm[index + 2] & 16) != 0));
		}

		public SafeState(SerializationInfo i, StreamingContext context) : base(i, context)
		{}

		public override int GetNrInputs()
		{
			return 1;
		}

		public override int GetNrOutputs()
		{
			return 0;
		}

		public override int GetID()
		{
			return SafeState.ID;
		}

		public override int GetImage()
		{
			return SafeState.Image;
		}

		#region Bedingte Implemen von : IOperator

		string IOperator.Name
		{
			get { return this.Name; }
		}

		TreeNodeCollection IOperator.Nodes
		{
			get { return this.Nodes; }
		}

		int IOperator.Index
		{
			get { return this.Index; }
		}
		#endregion
	}

	/// <summary>
	/// Counter block with an analog output and an edge-triggered count input. Direction and Reset
	/// are optional items. It owns a retained project marker, and Make writes that marker's index
	/// into the encoded words.
	/// </summary>
	[Serializable]
	public class PCounter : Operator, ISerializable, IOperator, IOperatorMitHaftmerker
	{
		public const int Image = 97;
		public const int ID = 48;
		public const int Version = 1;

		/// <summary>
		/// Offsets into this block's encoded words. Make writes to them, and the program-array
		/// constructor and OperandItemsFromArrays read from them.
		/// </summary>
		public const int INDEX_FlankeInProg = 14;
		public const int INDEX_MerkerIndex = 16;

		/// <summary>
		/// The retained marker that belongs to this counter. It stays null until it is
		/// deserialized, added to a program part, or resolved from program words.
		/// </summary>
		protected Merker _LokalerHaftMerker;
		public Merker LokalerHaftMerker
		{
			get { return _LokalerHaftMerker; }
		}

		public PCounter() : base(EvtaVel.Form1.res.GetString("txt112"), Image)
		{
			// Items must exist before the menu is built, and the program-array constructor then
			// sets the edge kind on Nodes[1].
			KonstruierenItems();
			this.Konstruieren();
		}

		public PCounter(ushort[] programm, int index) : base(EvtaVel.Form1.res.GetString("txt112"), Image)
		{
			KonstruierenItems();
			this.Konstruieren();
			(Nodes[1] as CounterEingangTreeItem).Flanke  = (TriggerEingangTreeItem.Flanken)programm[index + INDEX_FlankeInProg];
		}

		void KonstruierenItems()
		{
			Nodes.Add(new TreeItem(EvtaVel.Form1.res.GetString("Output")+":", TreeItem.TTreeItemDataFlow.Output, TreeItem.TTreeItemDataTypes.Analog, 1, true));
			Nodes.Add(new CounterEingangTreeItem(true, TriggerEingangTreeItem.Flanken.Steigende));
			// Direction and Reset go into OptionalItems rather than Nodes, and the menu entry
			// added by Konstruieren toggles their visibility.
			OptionalItems.Add(new TreeItem("Direction", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Digital, 28,false));
			OptionalItems.Add(new TreeItem("Reset:", TreeItem.TTreeItemDataFlow.Input, TreeItem.TTreeItemDataTypes.Digital, 30,false));
		}

		/// <summary>
		/// Restores the visibility check state and the marker under the same keys that
		/// GetObjectData writes. It then points the marker back at this operator.
		/// </summary>
		public PCounter(SerializationInfo i, StreamingContext context) : base(i, context)
		{
			this.Konstruieren();
			ViewOptionalMenuItems.Checked = i.GetBoolean("OptSichtbar");
			_LokalerHaftMerker = (Merker)i.GetValue("IntMerker", typeof(Merker));
			_LokalerHaftMerker.enthaltenderOperator = this;
		}

		/// <summary>
		/// Adds a separator and the entry that toggles the optional items. The entry is kept in
		/// ViewOptionalMenuItems so its Checked state can be serialized.
		/// </summary>
		private void Konstruieren()
		{
			popupMenu.MenuItems.Add("-");
			ViewOptionalMenuItems = new MenuItem(EvtaVel.Form1.res.GetString("txt190"), new EventHandler(popupViewOptionalMenuItems));
			popupMenu.MenuItems.Add(ViewOptionalMenuItems);
		}

		/// <summary>
		/// Writes the base data plus the two keys that the deserializing constructor reads back,
		/// "OptSichtbar" and "IntMerker".
		/// </summary>
		public void GetObjectData(SerializationInfo si, StreamingContext c)
		{
			base.GetObjectData (si, c);
			si.AddValue("OptSichtbar", ViewOptionalMenuItems.Checked);
			si.AddValue("IntMerker", LokalerHaftMerker);
		}

		/// <summary>
		/// Reuses an existing marker, for example one restored by deserialization, and only asks
		/// the project for a new one when none exists. It then flags the marker as retained and
		/// explicitly float, names it, links it to this operator and registers it with the project.
		/// </summary>
		public override void AddToProgrammTeil(IProgrammTeil programmView, TreeItem DropItem)
		{
			base.AddToProgrammTeil(programmView, DropItem);

			if(_LokalerHaftMerker == null)
			{
				_LokalerHaftMerker = programmView.GetProjekt().NewMerker();
			}
			// The chained assignment sets ExplicitFloat to true through the property, which
			// returns the same field, and then sets Haftmerker to true.
			_LokalerHaftMerker.Haftmerker = LokalerHaftMerker.ExplicitFloat = true;
			_LokalerHaftMerker.Name = "P.Counter internal";
			_LokalerHaftMerker.enthaltenderOperator = this;
			programmView.GetProjekt().AddMerker(programmView, _LokalerHaftMerker);
		}

		/// <summary>
		/// When the source operator's program part is a macro, this copy gets its own fresh marker.
		/// Otherwise it shares the marker of the operator it was copied from, which must implement
		/// IOperatorMitHaftmerker.
		/// </summary>
		public override void AddToProgramm(CProgramm programm, int index)
		{
			base.AddToProgramm (programm, index);

			if(this.MacroKopieVom.iProgrammTeil.IsMacro)
			{
				_LokalerHaftMerker = programm.NewMerker();
			}
			else
			{
				_LokalerHaftMerker = (MacroKopieVom as IOperatorMitHaftmerker).LokalerHaftMerker;
			}
			_LokalerHaftMerker.Haftmerker = LokalerHaftMerker.ExplicitFloat = true;
			_LokalerHaftMerker.Name = "P.Counter internal";
			_LokalerHaftMerker.enthaltenderOperator = this;
			programm.GetProjekt().AddMerker(programm, _LokalerHaftMerker);
		}
		
		public override int GetNrInputs()
		{
			return 3;
		}

		public override int GetNrOutputs()
		{
			return 1;
		}

		public override int GetID()
		{
			return PCounter.ID;
		}

		public override int GetImage()
		{
			return PCounter.Image;
		}

		/// <summary>
		/// Fixes the output range to 0..0x7fff7f00 and encodes the base words. It then writes the
		/// edge kind at word 14 and the marker's value index at word 16.
		/// </summary>
		public override ushort[] Make()
		{
			(Nodes[0] as TreeItem).operand.SetWertebereich(new CWertebereich(0u,0x7fff7f00u,1),false);
			ushort[] programm = base.Make();
			programm[INDEX_FlankeInProg] = (ushort)(int)(Nodes[1] as CounterEingangTreeItem).Flanke;
			programm[INDEX_MerkerIndex] = LokalerHaftMerker.WertIndex;
			return programm;
		}

		/// <summary>
		/// Removes the marker from the project first, then tears down the node inside one
		/// BeginUpdate/EndUpdate pair. The view is saved in a local before Remove, because a
		/// WinForms tree node's TreeView becomes null once it has been removed.
		/// </summary>
		protected override void Deleteing()
		{
			GetProjekt().RemoveMerker(LokalerHaftMerker);

			ProgrammView programm = TreeView as ProgrammView;
			programm.BeginUpdate();
			programm.OperatorDeleted(this);

			// Parameters are deleted for all items before any label control is taken out of the
			// tree view.
			foreach	(TreeItem item in Nodes)
			{
				item.DeleteParameter();
			}
				
			foreach	(TreeItem item in Nodes)
			{
				this.TreeView.Controls.Remove(item.label);
			}

			// Clears the shared previous-selection reference so that it does not point at the
			// deleted node.
			if(this == ExSelected)
				ExSelected = null;
			OnChanged(this, new EvtaVel.ItemChangedInfo(EvtaVel.ItemChangedInfo.Art.Delete));
			this.Remove();

			programm.EndUpdate();
			programm.ControlsAktualisieren();
		}

		/// <summary>
		/// Raises the required firmware to at least 1.4. For example, if the base reports 1.2 the
		/// result is 1.4, while 1.5 or 2.0 is left as it is.
		/// </summary>
		public override void GetMinimalFirmwareVersion(out uint hauptVersion, out uint subVersion)
		{
			base.GetMinimalFirmwareVersion (out hauptVersion, out subVersion);

			if(hauptVersion < 1 || (hauptVersion == 1 && subVersion < 4))
			{
				hauptVersion = 1;
				subVersion = 4;
			}
		}


		/// <summary>
		/// After the base reads the operands, it resolves the marker from the index that Make
		/// stored at word index + 16.
		/// </summary>
		public override void OperandItemsFromArrays(EvtaVel.IProjekt prj, ushort[] programm, uint[] konstanten, int index)
		{
			base.OperandItemsFromArrays (prj, programm, konstanten, index);
			_LokalerHaftMerker = prj.GetMerker(programm[index + INDEX_MerkerIndex]);		
		}

		#region Bedingte Implemen von : IOperator

		string IOperator.Name
		{
			get { return this.Name; }
		}

		TreeNodeCollection IOperator.Nodes
		{
			get { return this.Nodes; }
		}

		int IOperator.Index
		{
			get { return this.Index; }
		}
		#endregion
	}
}
