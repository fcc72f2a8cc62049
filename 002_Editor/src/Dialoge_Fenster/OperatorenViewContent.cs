using System.Collections.Generic;
using System.Windows.Forms;
using ProgrammSpace;
using WeifenLuo.WinFormsUI.Docking;

namespace EvtaVel
{
	/// <summary>
	/// die Operatorpalette: Ziehen eines Eintrags legt einen neuen Operator (oder einen Macroaufruf) in ein Programm
	/// </summary>
	public class OperatorenViewContent : DockContent
	{
		private static ListViewItem lastSelectedItem;
		private ListView liste = new ListView();

		public OperatorenViewContent(ImageList bilder)
		{
			liste.SmallImageList = bilder;
			foreach (int id in OperatorList.DefinirteOperatoren)
				liste.Items.Add(new OperatorListItem(OperatorList.GetOperator(id)));
			liste.Dock = DockStyle.Fill;
			liste.View = View.List;
			liste.MultiSelect = false;
			liste.SelectedIndexChanged += delegate { if (liste.SelectedItems.Count > 0) lastSelectedItem = liste.SelectedItems[0]; };
			liste.ItemDrag += new ItemDragEventHandler(liste_ItemDrag);
			Controls.Add(liste);
			Text = "Operatoren";
			Width = 220;
			HideOnClose = true;
			ShowHint = DockState.DockRight;
		}

		/// <summary>
		/// ersetzt die Macroeinträge durch die der Macrobibliothek
		/// </summary>
		public void MacrosAnzeigen(List<MacroAufruf> bibliothek)
		{
			for (int i = liste.Items.Count - 1; i >= 0; i--)
				if (((OperatorListItem)liste.Items[i]).IsMacro)
					liste.Items.RemoveAt(i);
			foreach (MacroAufruf macro in bibliothek)
				liste.Items.Add(new OperatorListItem(macro));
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
