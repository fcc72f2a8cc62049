/*
 * Provides the label child node of a Jump operator. When compiled, it emits the jump distance as a
 * program constant, which the project computes from the parent Jump. It also handles renaming with
 * a uniqueness check and highlights the jump together with its label when selected.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

using EvtaVel;
using HardwareSpace;

namespace ProgrammSpace
{
	/// <summary>
	/// Summary description for JumpLabel.
	/// </summary>
	[Serializable]
	public class JumpLabelTreeItem:TreeItem, ISerializable
	{
		public int Versatz;

		public JumpLabelTreeItem(Jump.JumpLabel jumpLabel):base(Form1.res.GetString("txt57"), TreeItem.TTreeItemDataFlow.Blank, TreeItem.TTreeItemDataTypes.NoData, 87, false)
		{
			Text = jumpLabel.Name;
			popupMenu.MenuItems.Clear();
			popupMenu.MenuItems.Add(Form1.res.GetString("txtRename"), new EventHandler(popupUmbenennen));
		}

		public JumpLabelTreeItem(SerializationInfo i, StreamingContext context):base(i,context)
		{
			Text = i.GetString("label");
		}

		public void GetObjectData(SerializationInfo si, StreamingContext c)
		{
			base.GetObjectData(si,c);
			si.AddValue("label", Text);
		}

		public override ushort[] Make()
		{
			//Versatz im Programmcode berechnen
			int versatz = GetProjekt().BerechneJumpVersatz(Parent as Jump);

			//Programmkonstante erstellen
			ProgrammKonstante versatzKonst = new ProgrammKonstante(versatz);
			ushort[] ret = versatzKonst.Make();

			//Meldung wenn Versatz=0 (ansonsten entsteht eine Endlosschleife, die PC-Software antwortet bis zum Watchdogreset nicht mehr)
			//oder versatz negativ ist
			if(versatz==0)			//Versatz = 0 -> Endlosschleife
			{
				AddError(Form1.res.GetString("txt59").Replace(@"\n","\n"), false, iProgrammTeil, MacroKopieVom.Parent, MacroKopieVom);
			}
			else if(versatz<0)		//Versatz < 0 -> Jump darf nicht über ein While hinaus springen
			{
				AddError(Form1.res.GetString("txt60"), true, iProgrammTeil, MacroKopieVom.Parent, MacroKopieVom);
			}

			return ret;
		}

		public void popupUmbenennen(object sender, EventArgs e)
		{
			BeginEdit();
		}

		public override void AfterLabelEdit(NodeLabelEditEventArgs e)
		{
			// The tree's own edit is always cancelled, so the text only changes through the
			// assignments below.
			e.CancelEdit = true;

			string name = e.Label.TrimEnd(' ').TrimStart(' '),msg;

			// The trimmed name must not already exist in the project. An empty name reopens the
			// editor instead of being accepted.
			if(GetProjekt().FindLabel(name)==null)
			{
				if(name.Length>0)
				{
					(Parent as Jump).jumpLabel.Name = (Parent as Jump).jumpLabel.Text = Text = name;
				}
				else BeginEdit();
			}
			else
			{
				msg = String.Format(Form1.res.GetString("txt286").Replace(@"\n","\n"), name);
				MessageBox.Show(Form1.form, msg, Form1.res.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Information);
				BeginEdit();
			}
		}

		public override void SelectionChanged(bool Selected)
		{
			// Deselects the previously selected operator unless it is this label's own Jump. Then
			// it records the Jump as the current selection.
			if(Operator.ExSelected!=null && Operator.ExSelected!=Parent)
			{
				Operator.ExSelected.SelectionChanged(false);
			}
			
			base.SelectionChanged(Selected);
			(Parent as Jump).jumpLabel.Highlite(Selected);
			(Parent as Jump).Highlite(Selected);
			Operator.ExSelected = Parent as IOperator;
		}

		/// <summary>
		/// Only a program constant is accepted, and its value is stored as Versatz. Any other
		/// operand is rejected by returning false.
		/// </summary>
		public override bool SetOperand(Operand op)
		{
			if(op.art==Operand.Art.ProgrammKonstante)
			{
				Versatz = op.Wert.ToInt();
				return true;
			}
			else
				return false;
		}

		public override void DeleteParameter()
		{
		}
	}
}
