using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;
using EvtaVel;
using HardwareSpace;
using ProgrammSpace;
using Xunit;
using Xunit.Abstractions;

namespace WatchDogPRO.Tests.Hardware
{
	public class ScratchTests
	{
		ITestOutputHelper o;
		public ScratchTests(ITestOutputHelper o) { this.o = o; }

		[Fact]
		public void Erkunden()
		{
			Form1 form = Form1.form ?? new Form1();
			CProjekt projekt = new CProjekt();
			form.ProjektAnzeigen(projekt);
			HardwareView view = projekt.GetHardwareView();
			Dialoghand.Bediene(Dialoghand.OK());
			foreach (int g in new[] { 0x0000, 0x0300, 0x0200, 0x1400 })
			{
				Form1.DragedItem = ModulList.GetModul(g, g == 0 ? 0x200 : 1);
				view.AddModul((IModul)Form1.DragedItem);
			}
			o.WriteLine(string.Join(";", Dialoghand.Gezeigt));
			foreach (TreeNode n in view.Nodes) { o.WriteLine(n.Text); foreach (TreeNode c in n.Nodes) o.WriteLine("   " + c.Text + " " + c.GetType().Name); }
			ushort[] konfig = view.GetModulKonfig();
			MemoryStream datei = new MemoryStream();
			new SoapFormatter().Serialize(datei, view.ToArray());
			File.WriteAllBytes("/tmp/hw.soap", datei.ToArray());
			datei.Position = 0;
			CProjekt gelesen = new CProjekt();
			gelesen.GetHardwareView().ladelist = (System.Collections.ArrayList)new SoapFormatter().Deserialize(datei);
			Dialoghand.Bediene();
			gelesen.GetHardwareView().Deserialisierung();
			o.WriteLine(string.Join(";", Dialoghand.Gezeigt));
			form.ProjektAnzeigen(gelesen);
			foreach (TreeNode n in gelesen.GetHardwareView().Nodes) { o.WriteLine(n.Text); foreach (TreeNode c in n.Nodes) o.WriteLine("   " + c.Text + " " + c.GetType().Name); }
			for (int m = 0; m < 4; m++) o.WriteLine(((IModul)view.Nodes[m]).Name + ": " + string.Join(",", ((IModul)view.Nodes[m]).GetModulKonfig()) + "\n    " + string.Join(",", ((IModul)gelesen.GetHardwareView().Nodes[m]).GetModulKonfig()));
			Assert.Equal(konfig, gelesen.GetHardwareView().GetModulKonfig());
		}
	}
}
