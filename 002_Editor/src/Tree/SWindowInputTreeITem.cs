using System;

namespace ProgrammSpace
{
	/// <summary>
	/// für die Eingänge von SWindow oder TimerFenster treeview
	/// </summary>
	[Serializable()]
	public class SWindowInputTreeITem : TreeItem, System.Runtime.Serialization.ISerializable
	{
		/// <param name="obligatorisch">gibt an ob die Inut obligatorisch ist</param> 
		public SWindowInputTreeITem (string name, TreeItem.TTreeItemDataFlow dataFlow, TreeItem.TTreeItemDataTypes type, int ImageIndex, bool obligatorisch)
			: base (name, dataFlow, type, ImageIndex, obligatorisch)
		{
		}

		// von treeItem values abgeleitet
		#region Serialisierung
		// konstruktor
		public SWindowInputTreeITem (System.Runtime.Serialization.SerializationInfo i, System.Runtime.Serialization.StreamingContext context)
			: base (i, context)
		{
		}
		#endregion

		#region check
		public override bool
		IsKompatibel (Operand operand)
		{
			// Accepts what TreeItem accepts, except operands of kind MacroEingang.
			return base.IsKompatibel (operand) && operand.art != Operand.Art.MacroEingang;
		}
		#endregion
	}
}
