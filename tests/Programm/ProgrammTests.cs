/*
 * xUnit tests that drive the one shared Form1 the way a user would. Menu entries are clicked by
 * name, private fields and view methods are reached by reflection, and modal dialogs are either
 * answered through Dialogwaechter or filled by a polling timer. The constructor runs before every
 * test and reuses Form1.form unless it was disposed. It builds a fresh project with digital input
 * and output modules di and dout, which the first test shows to be the form's current project.
 * Haupt always reads the form's current project, because undo and opening replace the project
 * object. Static options changed by a test are set back before it ends.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EvtaVel;
using EvtaVel.Dialoge;
using HardwareSpace;
using ProgrammSpace;
using WatchDogPRO.Tests.Editor;
using WatchDogPRO.Tests.Modell;
using Xunit;

namespace WatchDogPRO.Tests.Programm
{
	/// <summary>
	/// Ein Programm aus dem Hauptfenster schreiben: Projekt, Ansichten, Bearbeiten, Macros, Syntaxcheck, Eigenschaften;
	/// dazu die Regeln, auf denen sie stehen (Macroaufruf, Sprung, While, Rückgängig).
	/// </summary>
	public class ProgrammTests
	{
		readonly Form1 form;
		readonly CProjekt projekt;
		readonly IModul di, dout;

		public ProgrammTests()
		{
			// Constructing a Form1 is expected to set the static Form1.form read on the next line.
			if (Form1.form == null || Form1.form.IsDisposed)
				new Form1();
			form = Form1.form;
			form.Show();
			projekt = KompilierenTests.NeuesProjekt(out di, out dout);
		}

		ProgrammView Haupt
		{
			// Index 0 of the program parts is the main program. It is read on each access because
			// undo and open replace form.projekt.
			get { return (ProgrammView)form.projekt.GetIProgrammTeilList()[0]; }
		}

		static void Klick(string name)
		{
			// Only the first-level entries of each top menu are searched. PerformClick runs the
			// handler at once, so any modal dialog must be answered beforehand.
			foreach (ToolStripMenuItem menü in Form1.form.MainMenuStrip.Items)
				foreach (ToolStripItem eintrag in menü.DropDownItems)
					if (eintrag.Name == name)
					{
						eintrag.PerformClick();
						return;
					}
			throw new ArgumentException(name);
		}

		/// <summary>macht die Ansicht zum aktiven Dokument des Hauptfensters</summary>
		static void Aktiviere(IProgrammTeil ipt)
		{
			// Relies on the tree sitting two levels below a TabPage. Selecting that page is how
			// the tests make it the active document.
			TabPage seite = (TabPage)((Control)ipt).Parent.Parent;
			((TabControl)seite.Parent).SelectedTab = seite;
		}

		static T Feld<T>(string name)
		{
			// Reads a private Form1 field by name; T must match the field's type or the cast
			// fails.
			return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form1.form);
		}

		/// <summary>füllt den Dialog T, sobald auslöser ihn öffnet, und bestätigt ihn mit seinem OK-Knopf</summary>
		static void Ausfüllen<T>(Action<T> eingaben, Action auslöser) where T : Form
		{
			// The Dialogwaechter timer is paused so it does not answer the dialog first. It is
			// restarted in finally even if the trigger throws.
			System.Windows.Forms.Timer wächter = (System.Windows.Forms.Timer)typeof(Dialogwaechter).GetField("timer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			if (wächter != null) wächter.Stop();
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
			// The Windows Forms timer ticks on the UI thread while the modal dialog runs its loop.
			// Every 50 ms it looks for a visible T, fills it in and presses its AcceptButton,
			// which the dialog must have.
			timer.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
					if (f is T && f.Visible)
					{
						timer.Stop();
						eingaben((T)f);
						f.AcceptButton.PerformClick();
						return;
					}
			};
			timer.Start();
			try { auslöser(); }
			finally
			{
				timer.Dispose();
				if (wächter != null) wächter.Start();
			}
		}

		IOperator Op(IProgrammTeil ipt, TreeItem vor, int id, params Operand[] operanden)
		{
			// The operator comes new from the list and is added before vor. The operands fill its
			// child nodes in order; a null leaves that child as it was.
			IOperator op = OperatorList.GetOperator(id);
			form.projekt.AddOperator(op, ipt, vor);
			for (int i = 0; i < operanden.Length; i++)
				if (operanden[i] != null)
					((TreeItem)op.Nodes[i]).SetOperand(operanden[i]);
			return op;
		}

		/// <summary>schreibt in die Datei einen Typ, den das Programm nicht speichert</summary>
		static void Fremd(string datei)
		{
			// StringCollection is not among the types the binder admits, so reading this file
			// fails.
			using (Stream stream = File.Create(datei))
				new System.Runtime.Serialization.Formatters.Soap.SoapFormatter().Serialize(stream, new System.Collections.Specialized.StringCollection());
		}

		static void Warte()
		{
			Thread.Sleep(1100); // Rückgängig-Schritte entstehen höchstens einer je Sekunde
		}

		[Fact]
		public void SpeichernSchließenÖffnenZeigtDasselbeProgramm()
		{
			Op(Haupt, null, 10, dout.GetOperand(0), di.GetOperand(0), di.GetOperand(1));
			// Adding an operator marks the project as changed.
			Assert.EndsWith(" *", form.Text);
			Dialogwaechter.Beantworte(DialogResult.Yes);
			Klick("menuItemNeu");	// Sichern: ja, doch Speichern unter abgebrochen: das Projekt bleibt
			Assert.Equal(2, Dialogwaechter.Gezeigt.Count);
			Assert.Same(projekt, form.projekt);
			string datei = Path.GetTempFileName();
			// With a file set, Save writes there and the title shows the file name without a star.
			projekt.Datei = datei;
			Klick("menuItemSpeichern");
			Assert.Equal("WatchDog PRO - " + Path.GetFileName(datei), form.Text);

			Dialogwaechter.Beantworte();
			// A saved, unchanged project closes without any prompt and is replaced by an empty
			// one.
			Klick("menuItemSchließen");
			Assert.Empty(Dialogwaechter.Gezeigt);
			Assert.NotSame(projekt, form.projekt);
			Assert.Equal(0, Haupt.Nodes.Count);
			Assert.Equal(0, form.projekt.GetModulCount());

			Dialogwaechter.Beantworte(DialogResult.No);
			form.ProjektÖffnen(datei);
			Assert.Equal(datei, form.projekt.Datei);
			// The reopened AND keeps its third operand, compared by display text because the
			// objects are new.
			TreeItem und = (TreeItem)Haupt.Nodes[0];
			Assert.Equal(10, ((IOperator)und).GetID());
			Assert.Equal(di.GetOperand(1).GetTreeItemText(), ((TreeItem)und.Nodes[2]).operand.GetTreeItemText());

			Op(Haupt, null, 13);
			Dialogwaechter.Beantworte(DialogResult.Cancel);
			// The save prompt names the file, and Cancel keeps the project with both operators.
			Klick("menuItemNeu");
			Assert.Contains(Path.GetFileName(datei), Dialogwaechter.Gezeigt[0]);
			Assert.Equal(2, Haupt.Nodes.Count);

			// The rejected read leaves the open project untouched.
			Fremd(datei);
			Dialogwaechter.Beantworte();
			form.ProjektÖffnen(datei);
			Assert.Contains("StringCollection ist in dieser Datei nicht zugelassen", Dialogwaechter.Gezeigt[0]);
			Assert.Equal(2, Haupt.Nodes.Count);
			File.Delete(datei);
		}

		[Fact]
		public void AnsichtenZeigenJedenProgrammteilDiePalettenUndNehmenModuleAuf()
		{
			// Showing the project opens one document for the main program and one for M1. The
			// palette lists every defined operator plus M1 last.
			projekt.AddNewMacro("M1", 1);
			form.ProjektAnzeigen(projekt);
			Assert.Equal(2, Feld<System.Collections.IList>("programmAnsichten").Count);
			Assert.Same(Haupt, ProgrammViewContent.GetAktivenProgrammteil());
			Assert.Same(form.imageList1, Haupt.ImageList);
			ListView operatoren = (ListView)Feld<OperatorenViewContent>("operatorenAnsicht").Controls[0];
			Assert.Equal(OperatorList.DefinirteOperatoren.Length + 1, operatoren.Items.Count);
			Assert.Equal("M1", operatoren.Items[operatoren.Items.Count - 1].Text);
			Assert.Same(form.imageList1, operatoren.SmallImageList);
			Assert.True(form.imageList1.Images.Count >= 100);

			ListView module = (ListView)Feld<ModuleViewContent>("moduleAnsicht").Controls[0];
			Assert.Equal(ModulList.DefinierteModule.Length, module.Items.Count);
			// The Tag of a module list item holds the two values GetModul takes. The drop is
			// simulated by calling OnDragDrop directly, after which the module count is 4.
			int[] art = (int[])module.Items[3].Tag;
			Form1.DragedItem = ModulList.GetModul(art[0], art[1]);
			typeof(HardwareView).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(projekt.GetHardwareView(), new object[] { new DragEventArgs(null, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
			Assert.Equal(4, projekt.GetModulCount());
			Assert.Equal("G2DI4", projekt.FindModul(0x0301).Name);
		}

		[Fact]
		public void OperatorenZiehenVerschiebenKopierenVerbindenUndLöschen()
		{
			MethodInfo ziehen = typeof(ProgrammView).GetMethod("DragDropHilfsfunktion", BindingFlags.NonPublic | BindingFlags.Instance);
			IOperator und = OperatorList.GetOperator(10), nicht = OperatorList.GetOperator(13);
			// The arguments are item, source item, target node and flag. A new item with a target
			// goes before that target. With the item as its own source, true moves it (nicht ends
			// at index 1, still two nodes), while false adds a copy (three nodes).
			ziehen.Invoke(Haupt, new object[] { und, null, null, false });
			ziehen.Invoke(Haupt, new object[] { nicht, null, und, false });
			Assert.Equal(new object[] { nicht, und }, new object[] { Haupt.Nodes[0], Haupt.Nodes[1] });
			ziehen.Invoke(Haupt, new object[] { nicht, nicht, null, true });
			Assert.Same(nicht, Haupt.Nodes[1]);
			ziehen.Invoke(Haupt, new object[] { und, und, null, false });
			Assert.Equal(3, Haupt.Nodes.Count);

			Form1.DragedItem = di.GetOperand(2);
			// Dropping an operand onto a child node assigns it to that node.
			ziehen.Invoke(Haupt, new object[] { Form1.DragedItem, null, und.Nodes[1], false });
			Assert.Same(di.GetOperand(2), ((TreeItem)und.Nodes[1]).operand);

			Form1.DragedItem = null;	// von außerhalb des Baums, etwa eine Datei
			System.Drawing.Point über = Haupt.PointToScreen(new System.Drawing.Point(und.Nodes[1].Bounds.X + 2, und.Nodes[1].Bounds.Y + 2));
			// A drag over the same node with no DragedItem leaves the operand as it was.
			foreach (string ereignis in new[] { "OnDragOver", "OnDragDrop" })
				typeof(ProgrammView).GetMethod(ereignis, BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(Haupt, new object[] { new DragEventArgs(null, 0, über.X, über.Y, DragDropEffects.Copy, DragDropEffects.Copy) });
			Assert.Same(di.GetOperand(2), ((TreeItem)und.Nodes[1]).operand);

			// Delete(true) asks first: No keeps the operator, and Yes removes it.
			Dialogwaechter.Beantworte(DialogResult.No);
			und.Delete(true);
			Assert.Equal(3, Haupt.Nodes.Count);
			Dialogwaechter.Beantworte(DialogResult.Yes);
			und.Delete(true);
			Assert.Equal(2, Haupt.Nodes.Count);
			Assert.False(Haupt.Nodes.Contains((TreeNode)und));

			IOperator mitFremdem = OperatorList.GetOperator(18);	// sein Merker stammt aus einem anderen Projekt
			((TreeItem)mitFremdem.Nodes[0]).SetOperand(new Merker(0) { Name = "Fremd" });
			// Uses up every merker, so when the operator is added its foreign merker slot ends as
			// Nichts.
			try { while (true) projekt.AddMerker(Haupt, projekt.NewMerker()); }
			catch (Merker.NoMoreMerkerException) { }
			projekt.AddOperator(mitFremdem, Haupt, null);
			Assert.Equal(Operand.Art.Nichts, ((TreeItem)mitFremdem.Nodes[0]).operand.art);
		}

		[Fact]
		public void BearbeitenMenüKopiertFügtEinLöschtUndNimmtZurück()
		{
			IOperator und = Op(Haupt, null, 10, dout.GetOperand(0), di.GetOperand(0), di.GetOperand(1));
			Aktiviere(Haupt);
			Haupt.SelectedNode = (TreeNode)und;
			Klick("menuItemKopieren");
			// Waiting separates copy and paste, so undo sees the paste as its own step.
			Warte();
			Klick("menuItemEinfügen");
			Assert.Equal(2, Haupt.Nodes.Count);
			// The first operator still references the very same operand object.
			Assert.Same(di.GetOperand(1), ((TreeItem)Haupt.Nodes[0].Nodes[2]).operand);

			Warte();
			Haupt.SelectedNode = Haupt.Nodes[1];
			Dialogwaechter.Beantworte(DialogResult.Yes);
			Klick("menuItemLöschen");
			Assert.Equal(1, Haupt.Nodes.Count);

			// Undo swaps in a new project object. Two undos remove the paste, and redo brings it
			// back; the check is by text because the objects differ.
			Klick("menuItemRückgängig");
			Assert.NotSame(projekt, form.projekt);
			Assert.Equal(2, Haupt.Nodes.Count);
			Klick("menuItemRückgängig");
			Assert.Equal(1, Haupt.Nodes.Count);
			Klick("menuItemWiederholen");
			Assert.Equal(2, Haupt.Nodes.Count);
			Assert.Equal(di.GetOperand(1).GetTreeItemText(), ((TreeItem)Haupt.Nodes[0].Nodes[2]).operand.GetTreeItemText());

			Haupt.SelectedNode = Haupt.Nodes[0].Nodes[2];
			Klick("menuItemKopieren");
			Haupt.SelectedNode = null;
			Klick("menuItemEinfügen");	// ein Operand ohne Ziel wird nicht eingefügt
			Assert.Equal(2, Haupt.Nodes.Count);

			Dialogwaechter.Beantworte(DialogResult.Cancel);
			Klick("menuItemNeu");
			// Cancel on the save prompt is the only dialog shown.
			Assert.Single(Dialogwaechter.Gezeigt);
		}

		[Fact]
		public void MakroMitParameterWirdBeimKompilierenMitDemAufrufparameterEingesetzt()
		{
			// Creates macro Verkn with one parameter through the dialog; it becomes the active
			// document.
			Ausfüllen<MakroDialog>(d => { d.textBoxName.Text = "Verkn"; d.numericUpDownParameter.Text = "1"; }, () => Klick("menuItemNeuesMakro"));
			MacroProgrammView makro = (MacroProgrammView)projekt.FindMacro("Verkn");
			Assert.Same(makro, ProgrammViewContent.GetAktivenProgrammteil());
			IOperator und = Op(makro, null, 10, dout.GetOperand(1), null, di.GetOperand(2));
			makro.SelectedNode = und.Nodes[1];
			// The first item of the first submenu in the node's context menu turns the empty
			// middle operand into the macro input.
			ContextMenu menü = (ContextMenu)typeof(MacroProgrammView).GetMethod("GetContextMenu", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(makro, new object[] { und.Nodes[1] });
			menü.MenuItems[0].MenuItems[0].PerformClick();
			Assert.Equal(Operand.Art.MacroEingang, ((TreeItem)und.Nodes[1]).operand.art);

			// A call operator is obtained by the macro's ID and given input 3 as its argument.
			IOperator aufruf = OperatorList.GetOperator(makro.ID);
			form.projekt.AddOperator(aufruf, Haupt, null);
			((TreeItem)aufruf.Nodes[0]).SetOperand(di.GetOperand(3));
			ushort[] pa, konfig, programm, dlTexte;
			uint[] konstanten;
			Assert.True(form.SyntaxCheck());
			projekt.Kompilieren(out pa, out konfig, out programm, out konstanten, out dlTexte);
			// Word 0 is the AND, with id 10 in the low bits and further fields at bits 6 and 11.
			// Operand words hold the kind in the low bits and the index from bit 5 up. So word 5
			// is input 3, the call's argument, standing where the macro input was, and word 8 is
			// input 2.
			Assert.Equal(10 | 1 << 6 | 2 << 11, programm[0]);
			Assert.Equal((ushort)Operand.Art.DigitalAusgang | 1 << 5, programm[2]);
			Assert.Equal((ushort)Operand.Art.DigitalEingang | 3 << 5, programm[5]);
			Assert.Equal((ushort)Operand.Art.DigitalEingang | 2 << 5, programm[8]);
		}

		[Fact]
		public void MakroEntfernenNurOhneAufrufeExportUndImport()
		{
			MacroProgrammView makro = (MacroProgrammView)projekt.AddNewMacro("Blink", 2);
			Op(makro, null, 13, dout.GetOperand(2), di.GetOperand(0));
			form.ProjektAnzeigen(projekt);
			IOperator aufruf = OperatorList.GetOperator(makro.ID);
			projekt.AddOperator(aufruf, Haupt, null);
			Aktiviere(makro);

			Dialogwaechter.Beantworte();
			// Refused while the main program calls the macro, so the macro stays.
			Klick("menuItemMakroEntfernen");
			Assert.Contains("aufgerufen", Dialogwaechter.Gezeigt[0]);
			Assert.NotNull(projekt.FindMacro("Blink"));

			// Deleting parameter %1 leaves one child both in the macro's call template and in the
			// placed call.
			form.DeleteMacroInput((MacroAufruf)aufruf, 0, "%1");
			Assert.Single(projekt.GetMacroAufruf("Blink").Nodes);
			Assert.Single(aufruf.Nodes);
			aufruf.Delete(false);
			string datei = Path.GetTempFileName();
			using (Stream stream = File.Create(datei))
				makro.Save(stream);
			Dialogwaechter.Beantworte(DialogResult.Yes);
			Klick("menuItemMakroEntfernen");
			// The confirmation lists input 0, which the macro uses.
			Assert.Contains(di.GetOperand(0).GetTreeItemText(), Dialogwaechter.Gezeigt[0]);
			Assert.Null(projekt.FindMacro("Blink"));
			Assert.Single(Feld<System.Collections.IList>("programmAnsichten"));

			// The import must end with an ID different from the one Belegt has, and the imported
			// macro and its call must agree on it.
			projekt.AddNewMacro("Belegt", 0);
			form.MakroImportieren(datei);
			MacroProgrammView importiert = (MacroProgrammView)projekt.FindMacro("Blink");
			Assert.NotEqual(projekt.GetMacroAufruf("Belegt").ID, importiert.ID);
			Assert.Equal(importiert.ID, projekt.GetMacroAufruf("Blink").ID);
			Assert.Equal(13, ((IOperator)importiert.Nodes[0]).GetID());
			Dialogwaechter.Beantworte();
			// A second import is refused because Blink now exists; a foreign type is refused by
			// the binder.
			form.MakroImportieren(datei);
			Assert.Contains("Blink", Dialogwaechter.Gezeigt[0]);
			Fremd(datei);
			Dialogwaechter.Beantworte();
			form.MakroImportieren(datei);
			Assert.Contains("StringCollection ist in dieser Datei nicht zugelassen", Dialogwaechter.Gezeigt[0]);
			File.Delete(datei);
		}

		[Fact]
		public void SyntaxcheckListetMeldungenUndZeigtDasFehlerhafteElement()
		{
			// An AND with its third operand missing yields exactly one error.
			IOperator und = Op(Haupt, null, 10, dout.GetOperand(0), di.GetOperand(0));
			Klick("menuItemSyntaxcheck");
			WarningsViewContent meldungen = Feld<WarningsViewContent>("warningsAnsicht");
			ListView liste = (ListView)meldungen.Controls[0];
			Assert.Equal(1, liste.Items.Count);
			Assert.Equal("Fehler", liste.Items[0].Text);
			// Selecting the message shows the balloon, which points at the empty third operand.
			liste.Items[0].Selected = true;
			Assert.True(CMakeError.BaloonFenster.Visible);
			Assert.Same(und.Nodes[2], ((CMakeError)liste.Items[0].Tag).SubErrorItem);

			((TreeItem)und.Nodes[2]).SetOperand(di.GetOperand(1));
			// With the operand set, the check passes and the list empties.
			Assert.True(form.SyntaxCheck());
			Assert.Equal(0, liste.Items.Count);
			CMakeError.BaloonFenster.Hide();
		}

		[Fact]
		public void EigenschaftenOptionenAnsichtUndKontexthilfe()
		{
			// OK on the properties dialog counts as a change.
			Dialogwaechter.Beantworte(DialogResult.OK);
			Klick("menuItemEigenschaften");
			Assert.StartsWith("Projekteigenschaften|", Dialogwaechter.Gezeigt[0]);
			Assert.EndsWith(" *", form.Text);
			using (ZenlaDor.EigenschaftenForm eigenschaften = new ZenlaDor.EigenschaftenForm())
				Assert.Equal(new System.Drawing.Size(424, 360), eigenschaften.ClientSize);

			// Options are edited through the dialog and then put back, because Form1.optionen is
			// shared by all tests.
			Ausfüllen<OptionenDialog>(d => { d.checkBoxLöschen.Checked = false; d.numericUpDownUndo.Text = "5"; }, () => Klick("menuItemOptionen"));
			Assert.False(Form1.optionen.LoeschenBestaetigen);
			Assert.Equal(5, Form1.optionen.UndoTiefe);
			Form1.optionen.LoeschenBestaetigen = true;
			Form1.optionen.UndoTiefe = 20;

			// Each toggle is clicked twice to leave the static state as it was found.
			Klick("menuItemHaftmerker");
			Assert.True(Form1.optionen.HaftmerkerHervorheben);
			Klick("menuItemHaftmerker");
			Klick("menuItemVariablenverfolgung");
			Assert.True(Form1.Variablenverfolgung);
			Klick("menuItemVariablenverfolgung");

			IOperator und = Op(Haupt, null, 10);
			Haupt.SelectedNode = (TreeNode)und;
			// The F1 entry shows the help window titled after the selected operator.
			Klick("menuItemHilfe");
			Form hilfe = Feld<Form>("hilfeFenster");
			Assert.True(hilfe.Visible);
			Assert.Equal("Hilfe: UND", hilfe.Text);
			Assert.Contains("UND-Verknüpfung", hilfe.Controls[0].Text);
			hilfe.Hide();
		}

		[Fact]
		public void SprungTrägtSeinenVersatzInOperatorenUndWortenEin()
		{
			// The jump adds two top-level nodes, the second being its target mark. Both NOTs are
			// inserted before that mark, so the jump skips them.
			IOperator sprung = Op(Haupt, null, 31, di.GetOperand(0));
			TreeItem marke = (TreeItem)Haupt.Nodes[1];
			Op(Haupt, marke, 13, dout.GetOperand(0), di.GetOperand(1));
			Op(Haupt, marke, 13, dout.GetOperand(1), di.GetOperand(2));
			ushort[] pa, konfig, programm, dlTexte;
			uint[] konstanten;

			Assert.True(projekt.Kompilieren(out pa, out konfig, out programm, out konstanten, out dlTexte));
			// Each NOT takes 2 words, plus 3 per operand times 2 operands, plus its empty words,
			// and the offset in word 8 covers two NOTs. Words 5 to 7 hold 8 and the standard float
			// for 2, low word first.
			int nicht = 2 + 3 * 2 + Abarbeitung.GetNrEmptyWords(13);
			Assert.Equal(2 * nicht, programm[8]);
			uint zwei = ((GFloat)2m).ToStdFloat();
			Assert.Equal(new ushort[] { 8, (ushort)zwei, (ushort)(zwei >> 16) }, new[] { programm[5], programm[6], programm[7] });
		}

		[Fact]
		public void WhileOhneWhileEndWirdAbgelehnt()
		{
			// The merker is registered with the project before any operator uses it.
			Merker m = projekt.NewMerker();
			projekt.AddMerker(Haupt, m);
			Op(Haupt, null, 0, m, di.GetOperand(0));
			Op(Haupt, null, 32, m);
			Op(Haupt, null, 13, dout.GetOperand(0), di.GetOperand(1));

			// A While (32) without a While-end (35) fails with message txt157; adding operator 35
			// makes the check pass.
			Assert.False(form.SyntaxCheck());
			Assert.Contains(projekt.MakeErrors, f => f.fError && f.Fehlertext == Form1.res.GetString("txt157"));
			Op(Haupt, null, 35);
			Assert.True(form.SyntaxCheck());
		}
	}
}
