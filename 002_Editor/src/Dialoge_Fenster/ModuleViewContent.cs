using System.Windows.Forms;
using HardwareSpace;
using WeifenLuo.WinFormsUI.Docking;

namespace EvtaVel
{
	/// <summary>
	/// die Modulpalette: je ein Modul jeder Art, die ModulList.GetModul baut; Ziehen auf den Hardwarebaum fügt ein neues ein
	/// </summary>
	public class ModuleViewContent : DockContent
	{
		private ListView liste = new ListView();

		public ModuleViewContent()
		{
			foreach (int gruppe in ModulList.DefinierteModule)
				Eintrag(gruppe << 8, gruppe == 0 ? 0x200 : 0); // als CPU nur die CCEasy; die alte kommt nur aus alten Dateien
			liste.Dock = DockStyle.Fill;
			liste.View = View.List;
			liste.MultiSelect = false;
			liste.ShowItemToolTips = true;
			liste.ItemDrag += new ItemDragEventHandler(liste_ItemDrag);
			Controls.Add(liste);
			Text = "Module";
			Width = 220;
			HideOnClose = true;
			ShowHint = DockState.DockLeft;
		}

		private void Eintrag(int grID, int version)
		{
			IModul modul = ModulList.GetModul(grID, version);
			string beschreibung = ((HardwareItem)modul).description;
			ListViewItem eintrag = liste.Items.Add(modul.Name + " - " + beschreibung.Split('\n')[0]);
			eintrag.ToolTipText = beschreibung;
			eintrag.Tag = new int[] { grID, version };
		}

		private void liste_ItemDrag(object sender, ItemDragEventArgs e)
		{
			int[] art = (int[])((ListViewItem)e.Item).Tag;
			IModul modul = ModulList.GetModul(art[0], art[1]);
			Form1.DragedItem = modul;
			liste.DoDragDrop(modul.Name, DragDropEffects.Copy);
		}
	}
}
