/*
 * Represents a call of a macro by name, inside a program tree or as a macro library entry; its
 * child nodes are numbered macro inputs that carry the passed operands. Inputs equal the child
 * count and outputs are zero. ID is serialized alongside the base data. GetMacro resolves the name
 * in the owning project, or in the main form's project if there is none. Input numbers may have
 * gaps, which GetMacroParameterList fills.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using EvtaVel;

namespace ProgrammSpace
{
	/// <summary>
	/// Aufruf eines Macros (und Eintrag der Macrobibliothek); die Unterknoten %1..%n tragen die übergebenen Parameter
	/// </summary>
	[Serializable]
	public class MacroAufruf : Operator, ISerializable
	{
		public const int Image = 87;
		public int ID;
		private List<Merker> merkerList = new List<Merker>();

		public MacroAufruf(string name, int id) : base(name, Image)
		{
			ID = id;
			Komentar = Text = name;
		}

		public MacroAufruf(SerializationInfo i, StreamingContext context) : base(i, context)
		{
			ID = i.GetInt32("ID");
		}

		public new void GetObjectData(SerializationInfo si, StreamingContext c)
		{
			base.GetObjectData(si, c);
			si.AddValue("ID", ID);
		}

		/// <summary>
		/// The input count is the child node count, so each AddMacroInput or DeleteInput changes it
		/// at once.
		/// </summary>
		public override int GetNrInputs() {return Nodes.Count;}
		public override int GetNrOutputs() {return 0;}
		public override int GetID() {return ID;}
		public override int GetImage() {return Image;}

		public override bool IsMacroAufruf
		{
			get {return true;}
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// das aufgerufene Macro
		/// </summary>
		public IProgrammTeil GetMacro()
		{
			IProjekt prj = GetProjekt();
			if (prj == null) prj = Form1.form.projekt;
			return prj.FindMacro(Name);
		}

		/// <summary>
		/// fügt den Eingang mit der nächsten freien Nummer an
		/// </summary>
		/// <returns>die Nummer des neuen Eingangs</returns>
		public int AddMacroInput()
		{
			// Takes one more than the highest existing number and does not fill gaps: inputs 1 and
			// 3 give 4, and no inputs give 1.
			int nummer = 1;
			foreach (int n in GetMacroInputNummern())
				if (n >= nummer) nummer = n + 1;
			AddMacroInput(nummer);
			return nummer;
		}

		public void AddMacroInput(int nummer)
		{
			MacroInputTreeItem item = new MacroInputTreeItem(nummer);
			Nodes.Add(item);
			if (TreeView != null) TreeView.Controls.Add(item.label);
		}

		public void DeleteInput(int index)
		{
			// The label goes into the tree view's own Controls, so it is removed there before the
			// node leaves the tree.
			TreeItem item = (TreeItem)Nodes[index];
			if (TreeView != null) TreeView.Controls.Remove(item.label);
			item.Remove();
		}

		public int[] GetMacroInputNummern()
		{
			// Every child node is cast to MacroInputTreeItem, so this requires that the node list
			// hold only macro inputs.
			int[] nummern = new int[Nodes.Count];
			for (int i = 0; i < Nodes.Count; i++)
				nummern[i] = ((MacroInputTreeItem)Nodes[i]).Nummer;
			return nummern;
		}

		public bool IsMacroInputVorhanden(short index)
		{
			return Array.IndexOf(GetMacroInputNummern(), (int)index) >= 0;
		}

		/// <summary>
		/// die übergebenen Parameter, an Stelle n-1 der von %n (fehlende Nummern: leerer Operand)
		/// </summary>
		public List<Operand> GetMacroParameterList()
		{
			List<Operand> liste = new List<Operand>();
			foreach (MacroInputTreeItem item in Nodes)
			{
				// Pads the list up to the input's number, so %n lands at index n-1. For example,
				// inputs %1 and %3 give [operand 1, empty Operand, operand 3]. With a duplicate
				// number, the later node overwrites the earlier one.
				while (liste.Count < item.Nummer)
					liste.Add(new Operand());
				liste[item.Nummer - 1] = item.operand;
			}
			return liste;
		}

		public void AddMerker(Merker merker)
		{
			// Keeps each Merker at most once, so RemoveMerker, which drops one occurrence, removes
			// it entirely.
			if (!merkerList.Contains(merker))
				merkerList.Add(merker);
		}

		public void RemoveMerker(Merker merker)
		{
			merkerList.Remove(merker);
		}
	}
}
