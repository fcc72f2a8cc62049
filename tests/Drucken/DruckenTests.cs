using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using EvtaVel;
using HardwareSpace;
using WatchDogPRO.Tests.Editor;
using WatchDogPRO.Tests.Modell;
using Xunit;

namespace WatchDogPRO.Tests.Drucken
{
	public class DruckenTests
	{
		static CProjekt Projekt()
		{
			IModul di, dout;
			CProjekt projekt = KompilierenTests.NeuesProjekt(out di, out dout);
			KompilierenTests.Und(projekt, di, dout);
			return projekt;
		}

		static void Menü(string name, params DialogResult[] antworten)
		{
			Dialogwaechter.Beantworte(antworten);
			((ToolStripMenuItem)Form1.form.MainMenuStrip.Items[0]).DropDownItems[name].PerformClick();
		}

		// druckt das Dokument des Hauptfensters über den Controller; danach gilt wieder der des Dokuments
		static void Drucke(PrintController drucker)
		{
			PrintDocument dokument = Form1.form.drucker.Dokument;
			PrintController alt = dokument.PrintController;
			dokument.PrintController = drucker;
			try { dokument.Print(); }
			finally { dokument.PrintController = alt; }
		}

		// Die Seiten, wie sie die Seitenansicht vom Dokument des Hauptfensters bekommt, als PNG-Text
		static string[] Seiten()
		{
			PreviewPrintController vorschau = new PreviewPrintController();
			Drucke(vorschau);
			return vorschau.GetPreviewPageInfo().Select(seite =>
			{
				MemoryStream png = new MemoryStream();
				seite.Image.Save(png, ImageFormat.Png);
				return Convert.ToBase64String(png.ToArray());
			}).ToArray();
		}

		static void Schalter(CProjekt projekt, bool alles, bool übersicht, bool programm, bool anschlussplan)
		{
			projekt.Eigenschaften.Dokumentation.Alles = alles;
			projekt.Eigenschaften.Dokumentation.Übersicht = übersicht;
			projekt.Eigenschaften.Dokumentation.Programm = programm;
			projekt.Eigenschaften.Dokumentation.HardwareAnschlussplan = anschlussplan;
		}

		[Fact]
		public void SeitenansichtZeigtDieTeileDieDieEigenschaftenEinschalten()
		{
			CProjekt projekt = Projekt();
			Menü("menuItemSeitenansicht");
			Assert.StartsWith("Seitenansicht", Dialogwaechter.Gezeigt.Single());

			// Hardwareübersicht, Anschlussplan, Programmübersicht, Programm: je eine eigene Seite
			string[] alle = Seiten();
			Assert.Equal(4, alle.Distinct().Count());
			Schalter(projekt, false, true, false, true);
			Assert.Equal(alle.Take(3), Seiten());
			Schalter(projekt, false, false, true, false);
			Assert.Equal(new[] { alle[3] }, Seiten());
			Schalter(projekt, false, true, false, false);
			Assert.Equal(new[] { alle[0], alle[2] }, Seiten());
			Schalter(projekt, false, false, false, false);
			Assert.Empty(Seiten());
		}

		[Fact]
		public void SeiteEinrichtenLässtDieRänder_undDerPdfDruckerSchreibtDieSeitenDerVorschau()
		{
			CProjekt projekt = Projekt();
			Menü("menuItemSeiteEinrichten", DialogResult.OK);
			Assert.Equal(new Margins(100, 100, 100, 100), Form1.form.drucker.Dokument.DefaultPageSettings.Margins);

			Schalter(projekt, false, false, true, true);
			DateTime start = DateTime.Now.AddSeconds(-1);
			Menü("menuItemDrucken", DialogResult.OK);
			string pdf = null;
			for (int i = 0; i < 300 && pdf == null; i++, Thread.Sleep(100))
				foreach (string ordner in new[] { Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF"), "/var/spool/cups-pdf/ANONYMOUS" })
					if (Directory.Exists(ordner))
						pdf = Directory.GetFiles(ordner, "*.pdf").FirstOrDefault(d => File.GetLastWriteTime(d) >= start && File.ReadAllText(d).TrimEnd().EndsWith("%%EOF")) ?? pdf;
			Assert.NotNull(pdf);
			string inhalt = File.ReadAllText(pdf);
			File.Delete(pdf);
			Assert.Equal(2, Regex.Matches(inhalt, @"/Type\s*/Page[^s]").Count);
			Assert.Equal(2, Seiten().Length);
		}

		// ein Drucker, der die Seiten auf Bilder in der Größe zeichnet, die ihm das Dokument angibt
		class Blatt : PrintController
		{
			public Bitmap Bild;
			public override Graphics OnStartPage(PrintDocument document, PrintPageEventArgs e)
			{
				Bild = new Bitmap(e.PageBounds.Width, e.PageBounds.Height);
				Graphics g = Graphics.FromImage(Bild);
				g.Clear(Color.White);
				return g;
			}
		}

		[Fact]
		public void QuerformatReichtInVorschauUndDruckBisZumRechtenRand()
		{
			Projekt();
			Menü("menuItemSeitenansicht");
			PrintDocument dokument = Form1.form.drucker.Dokument;
			dokument.DefaultPageSettings.Landscape = true;
			try
			{
				foreach (PrintController drucker in new PrintController[] { new PreviewPrintController(), new Blatt() })
				{
					Drucke(drucker);
					Bitmap seite = drucker is Blatt ? ((Blatt)drucker).Bild : (Bitmap)((PreviewPrintController)drucker).GetPreviewPageInfo().Last().Image;
					Assert.True(seite.Width > seite.Height);
					// der Rahmen der Seite steht am rechten Rand
					int x = seite.Width - 1;
					while (x > 0 && seite.GetPixel(x, seite.Height / 2).R > 200)
						x--;
					Assert.InRange(x, seite.Width - dokument.DefaultPageSettings.Margins.Right - 3, seite.Width - dokument.DefaultPageSettings.Margins.Right + 3);
				}
				Assert.True(dokument.DefaultPageSettings.Landscape);
			}
			finally
			{
				dokument.DefaultPageSettings.Landscape = false;
			}
		}

		[Fact]
		public void AnschlussplanListetDieBenutztenEinUndAusgängeMitIhrenKlemmen()
		{
			IModul di, dout;
			CProjekt projekt = KompilierenTests.NeuesProjekt(out di, out dout);
			KompilierenTests.Und(projekt, di, dout);
			KompilierenTests.Und(projekt, di, dout);
			string zusatz;
			string[,] plan = projekt.GetAnschlußplanStrings(out zusatz);

			// jeder benutzte Ein-/Ausgang einmal, nach Modul und Kanal sortiert; unbenutzte fehlen
			Assert.Equal(new string[,] {
				{ "G2DI4 (2): Eingang1", "DI1 (1T1)", "Digitaleingang 24 V DC" },
				{ "G2DI4 (2): Eingang2", "DI2 (2T1)", "Digitaleingang 24 V DC" },
				{ "G2DO4 (3): Ausgang1", "11-12-14", "Digitalausgang 24 V DC" } }, plan);
			Assert.Equal("", zusatz);
		}
	}
}
