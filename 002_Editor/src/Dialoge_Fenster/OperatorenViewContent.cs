using System.Windows.Forms;
using ProgrammSpace;
using WeifenLuo.WinFormsUI.Docking;

namespace EvtaVel
{
	/// <summary>
	/// die Operatorpalette: Ziehen eines Eintrags legt einen neuen Operator in ein Programm
	/// </summary>
	public class OperatorenViewContent : DockContent
	{
		private static ListViewItem lastSelectedItem;
		private ListView liste = new ListView();

		public OperatorenViewContent()
		{
			foreach (int id in OperatorList.DefinirteOperatoren)
				liste.Items.Add(new OperatorListItem(OperatorList.GetOperator(id)));
			liste.Dock = DockStyle.Fill;
			liste.View = View.List;
			liste.MultiSelect = false;
			liste.SelectedIndexChanged += delegate { if (liste.SelectedItems.Count > 0) lastSelectedItem = liste.SelectedItems[0]; };
			liste.ItemDrag += new ItemDragEventHandler(liste_ItemDrag);
			Controls.Add(liste);
			Text = "Operatoren";
			HideOnClose = true;
			ShowHint = DockState.DockRight;
		}

		private void liste_ItemDrag(object sender, ItemDragEventArgs e)
		{
			IOperator op = OperatorList.GetOperator(((OperatorListItem)e.Item).ID);
			Form1.DragedItem = op;
			liste.DoDragDrop(op.GetName(), DragDropEffects.Copy);
		}

		/// <summary>
		/// hebt die Auswahl in der Palette auf (ein Operator im Programm wurde gewählt)
		/// </summary>
		public static void ResetLastSelectedItem()
		{
			if (lastSelectedItem != null)
				lastSelectedItem.Selected = false;
			lastSelectedItem = null;
		}
	}
}
