/*
 * Builds a small project and checks what Kompilieren makes of it: the program words of one UND
 * operator, the error count when an input is left empty, and a SOAP save and load. NeuesProjekt
 * and Und are shared helpers that ProgrammTests also calls, so both test classes work on the same
 * Form1 instance.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;
using System.Threading;
using EvtaVel;
using HardwareSpace;
using ProgrammSpace;
using WatchDogPRO.Tests.Editor;
using Xunit;

namespace WatchDogPRO.Tests.Modell
{
	public class KompilierenTests
	{
		internal static CProjekt NeuesProjekt(out IModul di, out IModul dout)
		{
			// Reuses the open main window when one is alive; ProjektAnzeigen makes the new project
			// form.projekt, which later code reads instead of this return value.
			Form1 form = Form1.form == null || Form1.form.IsDisposed ? new Form1() : Form1.form;
			CProjekt projekt = new CProjekt();
			form.ProjektAnzeigen(projekt);
			// The modules that di and dout receive are the ones whose operands the UND is wired to
			// below.
			projekt.AddModul(ModulList.GetModul(0x0001, 0));
			projekt.AddModul(di = ModulList.GetModul(0x0302, 0));
			projekt.AddModul(dout = ModulList.GetModul(0x0403, 0));
			return projekt;
		}

		/// <summary>
		/// Appends operator 10 to the first program part; slot 0 gets output 0 of dout and slots 1
		/// and 2 get inputs 0 and 1 of di.
		/// </summary>
		internal static IOperator Und(CProjekt projekt, IModul di, IModul dout)
		{
			IOperator und = OperatorList.GetOperator(10);
			projekt.AddOperator(und, (IProgrammTeil)projekt.GetIProgrammTeilList()[0], null);
			TreeItem op = (TreeItem)und;
			((TreeItem)op.Nodes[0]).SetOperand(dout.GetOperand(0));
			((TreeItem)op.Nodes[1]).SetOperand(di.GetOperand(0));
			((TreeItem)op.Nodes[2]).SetOperand(di.GetOperand(1));
			return und;
		}

		[Fact]
		public void ProjektMitUndKompiliertZuDenProgrammworten()
		{
			IModul di, dout;
			CProjekt projekt = NeuesProjekt(out di, out dout);
			Und(projekt, di, dout);
			ushort[] pa, konfig, programm, dlTexte;
			uint[] konstanten;

			Assert.True(projekt.Kompilieren(out pa, out konfig, out programm, out konstanten, out dlTexte));
			Assert.Equal(0, projekt.MakeErrors.Errors);
			// Header word: 10 + 64 + 4096 = 4170.
			Assert.Equal(10 | 1 << 6 | 2 << 11, programm[0]);
			Assert.Equal(0, programm[1]);
			// Each operand takes three words (kind, PAIndex, GrID), so the three operands fill
			// words 2 to 10.
			Assert.Equal(new ushort[] { (ushort)Operand.Art.DigitalAusgang, dout.PAIndex, dout.GetGrID() }, new[] { programm[2], programm[3], programm[4] });
			Assert.Equal(new ushort[] { (ushort)Operand.Art.DigitalEingang, di.PAIndex, di.GetGrID() }, new[] { programm[5], programm[6], programm[7] });
			// Operand number 1 is carried from bit 5 up, while operand 0 adds nothing to the kind
			// word.
			Assert.Equal((ushort)Operand.Art.DigitalEingang | 1 << 5, programm[8]);
			// Operator length is 2 header words + 9 operand words + the padding GetNrEmptyWords
			// gives for operator 10; the three words after it must be zero.
			int länge = 2 + 3 * 3 + Abarbeitung.GetNrEmptyWords(10);
			Assert.Equal(new ushort[3], new[] { programm[länge], programm[länge + 1], programm[länge + 2] });

			// die geänderte Übersetzung bekommt eine neue Applikationskennung für den Datenlogger (Worte 0 und 1)
			ushort[] vorher = { dlTexte[0], dlTexte[1] };
			// A pause separates the two compilations, and a second UND is added so the recompiled
			// program differs from the first.
			Thread.Sleep(200);
			Und(projekt, di, dout);
			Assert.True(projekt.Kompilieren(out pa, out konfig, out programm, out konstanten, out dlTexte));
			Assert.NotEqual(vorher, new[] { dlTexte[0], dlTexte[1] });
		}

		[Fact]
		public void UnverbundenerPflichteingangLandetInMakeErrors()
		{
			IModul di, dout;
			CProjekt projekt = NeuesProjekt(out di, out dout);
			IOperator und = Und(projekt, di, dout);
			((TreeItem)((TreeItem)und).Nodes[2]).DeleteParameter();

			// The dialog watcher is armed before the overload of Kompilieren without out
			// parameters, which must fail here with one entry in MakeErrors.
			Dialogwaechter.Beantworte();
			Assert.False(projekt.Kompilieren());
			Assert.Equal(1, projekt.MakeErrors.Errors);
		}

		[Fact]
		public void GespeichertesProjektLiestSichMitDenselbenOperatorenZurück()
		{
			IModul di, dout;
			CProjekt projekt = NeuesProjekt(out di, out dout);
			Und(projekt, di, dout);
			MemoryStream datei = new MemoryStream();
			new SoapFormatter().Serialize(datei, projekt);
			// The stream is rewound so that Deserialize reads from the start of what was just
			// written.
			datei.Position = 0;

			CProjekt gelesen = (CProjekt)new SoapFormatter().Deserialize(datei);
			// The read project is shown on the form before Deserialisierung runs, and that call
			// must report success.
			Form1.form.ProjektAnzeigen(gelesen);
			Assert.True(gelesen.Deserialisierung());
			TreeItem und = (TreeItem)gelesen.GetOperator(0);
			Assert.Equal(10, ((IOperator)und).GetID());
			Assert.Equal(dout.GetOperand(0).GetTreeItemText(), ((TreeItem)und.Nodes[0]).operand.GetTreeItemText());
			Assert.Equal(di.GetOperand(1).GetTreeItemText(), ((TreeItem)und.Nodes[2]).operand.GetTreeItemText());
			// After loading, the operand in the slot is the very object of the module in the read
			// project, not merely one with equal text.
			Assert.Same(gelesen.FindModul(di.GetGrID()).GetOperand(1), ((TreeItem)und.Nodes[2]).operand);
		}
	}
}
