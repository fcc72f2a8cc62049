using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DruckUtilities;
using EvtaVel;
using HardwareSpace;
using WatchDogPRO.Tests.Modell;
using Xunit;

namespace WatchDogPRO.Tests.Drucken
{
	public class ScratchTests
	{
		[Fact]
		public void Bilder()
		{
			IModul di, dout;
			CProjekt projekt = KompilierenTests.NeuesProjekt(out di, out dout);
			KompilierenTests.Und(projekt, di, dout);
			projekt.Eigenschaften.Titel = "Testanlage";
			projekt.Eigenschaften.Firma = "Muster GmbH";
			projekt.Eigenschaften.Bearbeiter = "Erika";
			try { System.IO.File.WriteAllText("/tmp/opcount.txt", projekt.GetOperatorCount(false).ToString()); } catch (System.Exception ex) { System.IO.File.WriteAllText("/tmp/opcount.txt", ex.ToString()); }
			System.IO.File.WriteAllText("/tmp/undtext.txt", "[" + (projekt.GetIProgrammTeilList()[0] is TreeView tv ? tv.Nodes[0].Text + "|" + tv.Nodes[0].GetType() + "|" + tv.Nodes.Count + "|" + ((TreeView)tv).DrawMode : "") + "]");
			MethodInfoCall(Form1.form);
			DruckVorschauControl v = new DruckVorschauControl();
			v.Dokument = Form1.form.drucker.Dokument;
			for (int i = 0; i < v.SeitenAnzahl; i++) { v.StartSeite = i; 
				Image img = ((System.Drawing.Printing.PreviewPageInfo[])typeof(DruckVorschauControl).GetField("seiten", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(v))[i].Image;
				img.Save("/tmp/seite" + i + ".png", ImageFormat.Png); }
			System.IO.File.WriteAllText("/tmp/seiten.txt", v.SeitenAnzahl.ToString());
			try { Form1.form.drucker.Dokument.Print(); System.IO.File.WriteAllText("/tmp/druck.txt", "ok " + Form1.form.drucker.Dokument.PrinterSettings.PrinterName); } catch (System.Exception ex) { System.IO.File.WriteAllText("/tmp/druck.txt", ex.ToString()); }
		}
		static void MethodInfoCall(Form1 f) { typeof(Form1).GetMethod("DruckaufträgeErstellen", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).Invoke(f, null); }
	}
}
