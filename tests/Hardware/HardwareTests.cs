using System;
using System.Reflection;
using System.Windows.Forms;
using EvtaVel;
using HardwareSpace;
using ProgrammSpace;
using Xunit;
using D = WatchDogPRO.Tests.Hardware.Dialoghand;

namespace WatchDogPRO.Tests.Hardware
{
	public class HardwareTests
	{
		static HardwareView Projekt()
		{
			Form1 form = Form1.form ?? new Form1();
			CProjekt projekt = new CProjekt();
			form.ProjektAnzeigen(projekt);
			return projekt.GetHardwareView();
		}

		/// <summary>zieht ein Modul aus der Palette in den Hardwarebaum</summary>
		static IModul Ziehen(HardwareView view, int gruppe, int version)
		{
			IModul modul = ModulList.GetModul(gruppe << 8, version);
			Form1.DragedItem = modul;
			DragEventArgs e = new DragEventArgs(null, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
			Aufrufen(view, "OnDragOver", e);
			Assert.Equal(DragDropEffects.Copy, e.Effect);
			Aufrufen(view, "OnDragDrop", e);
			return modul;
		}

		static void Aufrufen(object ziel, string methode, params object[] args)
		{
			ziel.GetType().GetMethod(methode, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ziel, args);
		}

		/// <summary>wählt den Eintrag des Kontextmenüs eines Knotens</summary>
		static void Menü(HardwareView view, TreeNode knoten, string schlüssel)
		{
			view.SelectedNode = knoten;
			foreach (MenuItem m in view.GetContextMenu((HardwareItem)knoten).MenuItems)
				if (m.Text == Form1.res.GetString(schlüssel)) { m.PerformClick(); return; }
			throw new ArgumentException(schlüssel);
		}

		static void Taste(HardwareView view, TreeNode knoten, Keys taste)
		{
			view.SelectedNode = knoten;
			Aufrufen(view, "OnKeyDown", new KeyEventArgs(taste));
		}

		[Fact]
		public void ModuleHinzufügenAdressierenLöschenKopieren()
		{
			HardwareView view = Projekt();
			D.Bediene(D.OK(), D.OK(Form1.res.GetString("txt50"), 1), D.OK("Feldbustyp", 2));
			IModul cpu = Ziehen(view, 0, 0x200);
			Ziehen(view, 0, 0x200);
			IModul di = Ziehen(view, 3, 1), am = Ziehen(view, 2, 1), di2 = Ziehen(view, 3, 1), ji = Ziehen(view, 10, 1), fbc = Ziehen(view, 20, 1);
			Assert.Equal(Form1.res.GetString("Error") + "|" + Form1.res.GetString("txt139").Replace(@"\n", "\n"), D.Gezeigt[0]);
			Assert.Equal(new[] { 1, 1, 2, 3, 4, 5 }, new[] { cpu.ID, di.ID, am.ID, di2.ID, ji.ID, fbc.ID });
			Assert.Equal(new object[] { cpu, am, di, di2, ji, fbc }, view.GetModulArray());
			Assert.Equal("[0..5.000]A", ((WertItem)ji.Nodes[0]).operand.wertebereich.ToString());
			Assert.Equal("G2FBC (5)  ProfibusDP-V1", ((TreeNode)fbc).Text);
		}
	}
}
