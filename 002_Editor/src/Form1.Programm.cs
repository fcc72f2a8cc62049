/*
 * Builds the editor's program side of the window and handles the project and macro commands.
 * InitializeProgramm draws 100 labelled placeholder icons into imageList1, creates the dockable
 * palettes and a reusable help window, fills the menus and then shows an empty project. It must
 * run before any handler, because the handlers rely on these fields and on projekt. Projects and
 * exported macros are read with SoapFormatter and the DateiTypen binder. A file only replaces
 * anything after it has been read completely. Project changes come back through Projekt_Geändert
 * and TitelAnzeigen, which refresh the messages, the title star and the undo state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;
using EvtaVel.Dialoge;
using ProgrammSpace;

namespace EvtaVel
{
	// Hauptfenster: Projekt, Programmbearbeitung, Macros, Syntaxcheck
	public partial class Form1
	{
		/// <summary>
		/// One document per shown program part. A macro's entry is looked up here by its
		/// ProgrammTeil and disposed when the macro is removed.
		/// </summary>
		private List<ProgrammViewContent> programmAnsichten = new List<ProgrammViewContent>();
		private HardwareViewContent hardwareAnsicht;
		private ModuleViewContent moduleAnsicht;
		private OperatorenViewContent operatorenAnsicht;
		private WarningsViewContent warningsAnsicht;
		private ForcenViewContent forcenView;
		/// <summary>
		/// A single help window, hidden instead of closed when the user closes it, so F1 can show
		/// it again.
		/// </summary>
		private Form hilfeFenster;
		private RichTextBox hilfeText;
		/// <summary>
		/// Kept so that TitelAnzeigen can enable undo and redo, and so the two toggles can be
		/// checked when the view menu opens.
		/// </summary>
		private ToolStripMenuItem menuItemRückgängig, menuItemWiederholen, menuItemHaftmerker, menuItemVariablenverfolgung;
		/// <summary>
		/// Used by macro export; its filter is reused for the import dialog.
		/// </summary>
		private SaveFileDialog macroSaveDialog;

		private void InitializeProgramm()
		{
			// Platzhalterbilder: Name des Operators (grün) oder seines Parameters (blau), der das Bild als erster benutzt
			string[] namen = new string[100];
			// True at the index of an operator's own image; those images get the green background.
			bool[] operatoren = new bool[100];
			namen[MacroAufruf.Image] = "Makro";
			namen[99] = "Parameter";
			// A parameter image takes the first name found for it, with any trailing colon
			// removed. An operator's own name then replaces any earlier name at its index.
			foreach (int id in OperatorList.DefinirteOperatoren)
			{
				TreeItem op = (TreeItem)OperatorList.GetOperator(id);
				foreach (TreeItem item in op.Nodes)
					namen[item.ImageIndex] = namen[item.ImageIndex] ?? item.Name.TrimEnd(':');
				namen[op.ImageIndex] = op.Name;
				operatoren[op.ImageIndex] = true;
			}
			using (Font schrift = new Font(FontFamily.GenericSansSerif, 7f))
				for (int i = 0; i < namen.Length; i++)
				{
					// Each of the 100 indices gets one bitmap, appended in index order. It is
					// green for operator images, blue for named parameter images, and grey with
					// the index number where nothing claimed it.
					Bitmap bild = new Bitmap(imageList1.ImageSize.Width, 16);
					using (Graphics g = Graphics.FromImage(bild))
					{
						g.FillRectangle(operatoren[i] ? Brushes.SeaGreen : namen[i] == null ? Brushes.Gray : Brushes.SteelBlue, 0, 1, bild.Width - 2, 14);
						g.DrawString(namen[i] ?? i.ToString(), schrift, Brushes.White, 1, 2);
					}
					imageList1.Images.Add(bild);
				}
			// The palettes are created before the menus so the view-menu delegates and
			// ProjektAnzeigen can use them. The forcing view is created here but only shown from
			// the menu.
			hardwareAnsicht = new HardwareViewContent();
			moduleAnsicht = new ModuleViewContent();
			operatorenAnsicht = new OperatorenViewContent(imageList1);
			warningsAnsicht = new WarningsViewContent();
			forcenView = new ForcenViewContent();
			moduleAnsicht.Show(dockPanel1);
			hardwareAnsicht.Show(dockPanel1);
			operatorenAnsicht.Show(dockPanel1);
			warningsAnsicht.Show(dockPanel1);
			hilfeText = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true };
			hilfeFenster = new Form { FormBorderStyle = FormBorderStyle.SizableToolWindow, ShowInTaskbar = false, Size = new Size(380, 320), Owner = this };
			hilfeFenster.Controls.Add(hilfeText);
			// Only a close by the user is turned into hiding; other close reasons, such as the
			// owner closing, let the window close.
			hilfeFenster.FormClosing += delegate(object s, FormClosingEventArgs e) { if (e.CloseReason == CloseReason.UserClosing) { e.Cancel = true; hilfeFenster.Hide(); } };
			macroSaveDialog = new SaveFileDialog { Filter = "WatchDog PRO Makro (*.wdm)|*.wdm" };

			// Schließen reuses the Neu handler, so closing means replacing the project with a new
			// empty one.
			Einträge(menuDatei,
				Eintrag("menuItemNeu", "&Neu", Keys.Control | Keys.N, menuItemNeu_Click),
				Eintrag("menuItemÖffnen", "Ö&ffnen...", Keys.Control | Keys.O, menuItemÖffnen_Click),
				Eintrag("menuItemSpeichern", "&Speichern", Keys.Control | Keys.S, menuItemSpeichern_Click),
				Eintrag("menuItemSpeichernUnter", "Speichern &unter...", Keys.None, menuItemSpeichernUnter_Click),
				Eintrag("menuItemSchließen", "S&chließen", Keys.None, menuItemNeu_Click),
				new ToolStripSeparator(),
				Eintrag("menuItemBeenden", "&Beenden", Keys.Alt | Keys.F4, delegate { Close(); }));
			// Cut, copy, paste and delete show their keys only as text and leave the keystrokes to
			// the view. Cut deletes only when the copy reported success.
			Einträge(menuBearbeiten,
				menuItemRückgängig = Eintrag("menuItemRückgängig", "&Rückgängig", Keys.Control | Keys.Z, menuItemRückgängig_Click),
				menuItemWiederholen = Eintrag("menuItemWiederholen", "&Wiederholen", Keys.Control | Keys.Y, menuItemWiederholen_Click),
				new ToolStripSeparator(),
				Eintrag("menuItemAusschneiden", "&Ausschneiden", "Strg+X", delegate { if (projekt.KopierenInZwischenablage()) ((CProjekt)projekt).MarkiertesLöschen(false); }),
				Eintrag("menuItemKopieren", "&Kopieren", "Strg+C", delegate { projekt.KopierenInZwischenablage(); }),
				Eintrag("menuItemEinfügen", "&Einfügen", "Strg+V", delegate { projekt.EinfügenAusZwischenablage(); }),
				Eintrag("menuItemLöschen", "&Löschen", "Entf", delegate { projekt.MarkiertesLöschen(); }));
			Einträge(menuAnsicht,
				Eintrag("menuItemHardware", "&Hardware", Keys.None, delegate { hardwareAnsicht.Show(dockPanel1); }),
				Eintrag("menuItemModule", "&Module", Keys.None, delegate { moduleAnsicht.Show(dockPanel1); }),
				Eintrag("menuItemOperatoren", "&Operatoren", Keys.None, delegate { operatorenAnsicht.Show(dockPanel1); }),
				Eintrag("menuItemMeldungen", "Meldungen", Keys.None, delegate { warningsAnsicht.Show(dockPanel1); }),
				Eintrag("menuItemForcen", res.GetString("txtForce"), Keys.None, delegate { forcenView.Show(dockPanel1); }),
				Eintrag("menuItemHilfe", "Operator&hilfe", Keys.F1, delegate { hilfeFenster.Show(); }),
				new ToolStripSeparator(),
				Eintrag("menuItemAufklappen", res.GetString("txt25"), Keys.None, delegate { AktiverProgrammteil().ExpandAll(); }),
				Eintrag("menuItemZuklappen", res.GetString("txt24"), Keys.None, delegate { AktiverProgrammteil().CollapseAll(); }),
				menuItemHaftmerker = Eintrag("menuItemHaftmerker", "Haftmerker &hervorheben", Keys.None, menuItemHaftmerker_Click),
				menuItemVariablenverfolgung = Eintrag("menuItemVariablenverfolgung", "&Variablenverfolgung", Keys.None, menuItemVariablenverfolgung_Click));
			Einträge(menuProjekt,
				Eintrag("menuItemSyntaxcheck", "&Syntaxcheck", Keys.F7, delegate { SyntaxCheck(); }),
				Eintrag("menuItemEigenschaften", res.GetString("Eigenschaften"), Keys.None, menuItemEigenschaften_Click),
				new ToolStripSeparator(),
				Eintrag("menuItemNeuesMakro", "Neues &Makro...", Keys.None, menuItemNeuesMakro_Click),
				Eintrag("menuItemMakroEntfernen", "Makro &entfernen", Keys.None, menuItemMakroEntfernen_Click),
				Eintrag("menuItemMakroparameter", "Makroparameter &hinzufügen", Keys.None, menuItemMakroparameter_Click),
				Eintrag("menuItemMakroExport", "Makro e&xportieren...", Keys.None, menuItemMakroExport_Click),
				Eintrag("menuItemMakroImport", "Makro &importieren...", Keys.None, menuItemMakroImport_Click));
			Einträge(menuExtras, Eintrag("menuItemOptionen", "&Optionen...", Keys.None, menuItemOptionen_Click));
			// The checks are read back from the state each time the menu opens, because the
			// options dialog can also change the highlight setting.
			menuAnsicht.DropDownOpening += delegate
			{
				menuItemHaftmerker.Checked = optionen.HaftmerkerHervorheben;
				menuItemVariablenverfolgung.Checked = Variablenverfolgung;
			};
			// Closing the main window is cancelled whenever CheckSaved returns false.
			FormClosing += delegate(object s, FormClosingEventArgs e) { e.Cancel = !projekt.CheckSaved(); };
			// Starts with an empty project once the views and menus exist.
			ProjektAnzeigen(new CProjekt());
		}

		/// <summary>
		/// A menu item with a real shortcut, which the menu strip raises itself.
		/// </summary>
		private static ToolStripMenuItem Eintrag(string name, string text, Keys tasten, EventHandler handler)
		{
			ToolStripMenuItem eintrag = new ToolStripMenuItem(text, null, handler, name);
			eintrag.ShortcutKeys = tasten;
			return eintrag;
		}

		/// <summary>
		/// Menüeintrag, dessen Taste die Ansicht selbst behandelt
		/// </summary>
		private static ToolStripMenuItem Eintrag(string name, string text, string taste, EventHandler handler)
		{
			// ShortcutKeys stays None, so the menu does not take the key and only shows its label.
			ToolStripMenuItem eintrag = Eintrag(name, text, Keys.None, handler);
			eintrag.ShortcutKeyDisplayString = taste;
			return eintrag;
		}

		private static void Einträge(ToolStripMenuItem menu, params ToolStripItem[] einträge)
		{
			menu.DropDownItems.AddRange(einträge);
		}

		/// <summary>
		/// Warnings are rebuilt on every change notification. The title star and undo state are
		/// updated only when wert is true.
		/// </summary>
		private void Projekt_Geändert(object sender, bool wert)
		{
			warningsAnsicht.FromList(projekt.MakeErrors);	// ohne die Meldungen gelöschter Elemente
			if (wert)
				TitelAnzeigen(true);
		}

		private void TitelAnzeigen(bool geändert)
		{
			// An unsaved project is titled by its name and a saved one by its file name. For
			// example, a Datei ending in anlage.wdp shows "… - anlage.wdp *" while it has changes.
			Text = res.GetString("NameDerAnwendung") + " - " + (projekt.Datei.Length == 0 ? projekt.Name : Path.GetFileName(projekt.Datei)) + (geändert ? " *" : "");
			menuItemRückgängig.Enabled = projekt.IsUndoable;
			menuItemWiederholen.Enabled = projekt.IsRedoable;
		}

		/// <summary>
		/// zeigt einen Programmteil (Hauptprogramm oder Macro) als Dokument
		/// </summary>
		private void AnsichtZeigen(IProgrammTeil ipt)
		{
			// The tree uses the shared image list, so operator image indices resolve to the
			// placeholder icons. The view is tracked in programmAnsichten so it can be removed
			// later.
			ProgrammViewContent inhalt = new ProgrammViewContent(ipt);
			((TreeView)ipt).ImageList = imageList1;
			programmAnsichten.Add(inhalt);
			inhalt.Show(dockPanel1);
		}

		private IProgrammTeil AktiverProgrammteil()
		{
			// Falls back to the first program part in the project's list when no document is
			// active.
			return ProgrammViewContent.GetAktivenProgrammteil() ?? (IProgrammTeil)projekt.GetIProgrammTeilList()[0];
		}

		/// <summary>
		/// das Macro des aktiven Dokuments; ist das Hauptprogramm aktiv, ein Hinweis und null
		/// </summary>
		private MacroProgrammView AktivesMakro()
		{
			// Null for the main program; after this hint, the macro commands return early on null.
			MacroProgrammView makro = AktiverProgrammteil() as MacroProgrammView;
			if (makro == null)
				MessageBox.Show(this, "Bitte zuerst das Fenster eines Makros wählen.", res.GetString("NameDerAnwendung"), MessageBoxButtons.OK, MessageBoxIcon.Information);
			return makro;
		}

		private void menuItemNeu_Click(object sender, EventArgs e)
		{
			// Close returns false when the user keeps the project, for example by cancelling the
			// save prompt.
			if (projekt.Close())
				ProjektAnzeigen(new CProjekt());
		}

		private void menuItemÖffnen_Click(object sender, EventArgs e)
		{
			if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
				ProjektÖffnen(openFileDialog1.FileName);
		}

		/// <summary>
		/// liest eine Projektdatei und zeigt sie an, nachdem das bisherige Projekt geschlossen wurde
		/// </summary>
		public void ProjektÖffnen(string datei)
		{
			CProjekt neu;
			try
			{
				// Reading happens before the current project is closed. A file that fails to read,
				// including one rejected by DateiTypen, leaves the open project as it is.
				using (Stream stream = File.OpenRead(datei))
					neu = (CProjekt)new SoapFormatter { Binder = new DateiTypen() }.Deserialize(stream);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, res.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// The user can still decline closing; the project just read is then dropped.
			if (!projekt.Close())
				return;
			// The path is taken from the argument and set before Deserialisierung and display, so
			// the title and Save use the opened file.
			neu.Datei = datei;
			neu.Deserialisierung();
			ProjektAnzeigen(neu);
		}

		private void menuItemSpeichern_Click(object sender, EventArgs e)
		{
			// The star is cleared only after a successful save; a cancelled dialog keeps it.
			if (projekt.Save(saveFileDialog1))
				TitelAnzeigen(false);
		}

		private void menuItemSpeichernUnter_Click(object sender, EventArgs e)
		{
			if (projekt.SaveAs(saveFileDialog1))
				TitelAnzeigen(false);
		}

		private void menuItemRückgängig_Click(object sender, EventArgs e)
		{
			// Undo yields a whole new project object, or null when nothing is left. The new object
			// is displayed and still counts as changed.
			CProjekt neu = projekt.Undo();
			if (neu != null)
			{
				ProjektAnzeigen(neu);
				TitelAnzeigen(true);
			}
		}

		private void menuItemWiederholen_Click(object sender, EventArgs e)
		{
			CProjekt neu = projekt.Redo();
			if (neu != null)
			{
				ProjektAnzeigen(neu);
				TitelAnzeigen(true);
			}
		}

		private void menuItemHaftmerker_Click(object sender, EventArgs e)
		{
			optionen.HaftmerkerHervorheben = !optionen.HaftmerkerHervorheben;
			projekt.HaftmerkerHervorheben(optionen.HaftmerkerHervorheben);
		}

		private void menuItemVariablenverfolgung_Click(object sender, EventArgs e)
		{
			// The flag is static on Form1. Afterwards HintergrundAktualisieren is called so the
			// views reflect it.
			Variablenverfolgung = !Variablenverfolgung;
			projekt.HintergrundAktualisieren();
		}

		private void menuItemEigenschaften_Click(object sender, EventArgs e)
		{
			using (ZenlaDor.EigenschaftenForm dialog = new ZenlaDor.EigenschaftenForm())
			{
				dialog.Projekt = projekt;
				// Confirmed properties count as a change, so the messages refresh and the title
				// gets its star.
				if (dialog.ShowDialog(this) == DialogResult.OK)
					Projekt_Geändert(this, true);
			}
		}

		private void menuItemOptionen_Click(object sender, EventArgs e)
		{
			// The dialog edits the shared optionen object. After OK, only the highlight setting
			// has to be pushed to the project.
			using (OptionenDialog dialog = new OptionenDialog(optionen))
				if (dialog.ShowDialog(this) == DialogResult.OK)
					projekt.HaftmerkerHervorheben(optionen.HaftmerkerHervorheben);
		}

		private void menuItemNeuesMakro_Click(object sender, EventArgs e)
		{
			// The macro name and parameter count come from the dialog; the numeric value is cast
			// to uint.
			using (MakroDialog dialog = new MakroDialog(projekt))
				if (dialog.ShowDialog(this) == DialogResult.OK)
					MakroAnzeigen(projekt.AddNewMacro(dialog.textBoxName.Text, (uint)dialog.numericUpDownParameter.Value));
		}

		private void MakroAnzeigen(IProgrammTeil makro)
		{
			AnsichtZeigen(makro);
			// Refreshing the palette with the macro library makes the macro available as a
			// callable operator.
			makro.OnStatusBarMessage += new OnStatusBarMessageEventHandler(StatusBarMessage);
			operatorenAnsicht.MacrosAnzeigen(projekt.GetMacroBibliothek());
		}

		/// <summary>
		/// entfernt das Macro des aktiven Dokuments, wenn es nicht mehr aufgerufen wird, nach Rückfrage mit seinen Abhängigkeiten
		/// </summary>
		private void menuItemMakroEntfernen_Click(object sender, EventArgs e)
		{
			MacroProgrammView makro = AktivesMakro();
			if (makro == null)
				return;
			// Removal is refused while any call exists. The message lists the names of the trees
			// that hold the calls.
			List<MacroAufruf> aufrufe = projekt.GetMacroAufrufe(makro.Name);
			if (aufrufe.Count > 0)
			{
				string orte = "";
				foreach (MacroAufruf aufruf in aufrufe)
					orte += "\n" + aufruf.TreeView.Name;
				MessageBox.Show(this, "Das Makro \"" + makro.Name + "\" wird noch aufgerufen in:" + orte, res.GetString("NameDerAnwendung"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			string frage = "Soll das Makro \"" + makro.Name + "\" entfernt werden?";
			// Dependencies only extend the confirmation text; they do not block removal.
			List<string> abhängigkeiten = projekt.SucheAbhängikeiten(makro.Name);
			if (abhängigkeiten.Count > 0)
				frage += "\n\nEs verwendet:\n" + string.Join("\n", abhängigkeiten.ToArray());
			if (MessageBox.Show(this, frage, res.GetString("NameDerAnwendung"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;
			projekt.RemoveMacro(makro);
			// The macro's document is found by its program part, dropped from the list and
			// disposed. The palette is then rebuilt without the macro.
			ProgrammViewContent inhalt = programmAnsichten.Find(delegate(ProgrammViewContent p) { return p.ProgrammTeil == makro; });
			programmAnsichten.Remove(inhalt);
			inhalt.Dispose();
			operatorenAnsicht.MacrosAnzeigen(projekt.GetMacroBibliothek());
		}

		private void menuItemMakroparameter_Click(object sender, EventArgs e)
		{
			MacroProgrammView makro = AktivesMakro();
			if (makro != null)
				projekt.AddMacroInput(makro.Name);
		}

		private void menuItemMakroExport_Click(object sender, EventArgs e)
		{
			MacroProgrammView makro = AktivesMakro();
			if (makro != null)
			{
				// Proposes the macro name as the file name.
				macroSaveDialog.FileName = makro.Name;
				makro.SaveAs(macroSaveDialog);
			}
		}

		private void menuItemMakroImport_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog { Filter = macroSaveDialog.Filter })
				if (dialog.ShowDialog(this) == DialogResult.OK)
					MakroImportieren(dialog.FileName);
		}

		/// <summary>
		/// liest ein exportiertes Macro in das Projekt; ein schon vorhandener Name wird abgelehnt, eine belegte ID neu vergeben
		/// </summary>
		public void MakroImportieren(string datei)
		{
			MacroProgrammView makro;
			try
			{
				using (Stream stream = File.OpenRead(datei))
					makro = (MacroProgrammView)new SoapFormatter { Binder = new DateiTypen() }.Deserialize(stream);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, res.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// A macro whose name already exists is refused outright. The resource text has its
			// backslash-n sequences turned into line breaks before the name is formatted in.
			if (projekt.IsMacroNameVorhanden(makro.Name))
			{
				MessageBox.Show(this, string.Format(res.GetString("txt286").Replace("\\n", "\n"), makro.Name), res.GetString("NameDerAnwendung"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// If a call already uses the file's ID, a free ID is given to both the macro and its
			// call operator so they keep matching.
			if (projekt.GetMacroAufruf(makro.ID) != null)
				makro.ID = makro.macroAufruf.ID = ((CProjekt)projekt).GetFreieMacroID();
			// The project is attached before Deserialisierung; the macro is then added and shown
			// like a new one.
			makro.SetProjekt(projekt);
			makro.Deserialisierung();
			projekt.AddMacro(makro);
			MakroAnzeigen(makro);
		}

		/// <summary>
		/// lässt beim Lesen einer Projekt- oder Macrodatei nur die Typen zu, die das Programm hineinschreibt
		/// </summary>
		class DateiTypen : SerializationBinder
		{
			/// <summary>
			/// Types accepted from assemblies other than the program's own, matched by full name
			/// only.
			/// </summary>
			static readonly Type[] fremde = { typeof(System.Collections.ArrayList), typeof(Version), typeof(Color) };

			public override Type BindToType(string assemblyName, string typeName)
			{
				Assembly eigene = typeof(CProjekt).Assembly;
				// For the program's own assembly, any of its types is resolved by name, and
				// GetType yields null for unknown ones. Other assemblies are limited to the listed
				// types. For example, a StringCollection saved from the system library is not
				// listed, so typ stays null and the exception below is shown by ProjektÖffnen or
				// MakroImportieren.
				Type typ = new AssemblyName(assemblyName).Name == eigene.GetName().Name ? eigene.GetType(typeName) : Array.Find(fremde, t => t.FullName == typeName);
				if (typ == null)
					throw new SerializationException("Der Typ " + typeName + " ist in dieser Datei nicht zugelassen.");
				return typ;
			}
		}
	}
}
