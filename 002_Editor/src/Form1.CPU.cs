/*
 * Connects the main window to the CPU. It builds the CPU menu and status bar items, opens and
 * closes the connection held in komm, and moves projects, force values, hardware lists and PIN
 * codes between the editor and the CPU. A connection attempt replaces komm with a new
 * CPUKommunikation. If the attempt fails, or the user disconnects, an unconnected parameterless
 * instance takes its place, so handlers always find an object. Most handlers that talk to the CPU
 * end with CPUStatusAnzeigen, which also resets the wait cursor they may have set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvtaVel.Controls;
using EvtaVel.CpuComm;
using EvtaVel.Dialoge;
using HardwareSpace;
using ProgrammSpace;

namespace EvtaVel
{
	// Hauptfenster: Kommunikation mit der CPU
	public partial class Form1
	{
		private ToolStripStatusLabel statusLabelCPU;
		private ToolStripStatusLabel statusLabelÜbertragung;
		private ToolStripProgressBar progressBarÜbertragung;

		/// <summary>
		/// Runs from the Form1 constructor. The unconnected komm created here has no
		/// PercentCompleted handler; only connections made in menuVerbinden_Click report progress.
		/// </summary>
		private void InitializeCPU()
		{
			komm = new CPUKommunikation();
			// Run, Stop and Reset call the CPU directly and then refresh the status. Test-Array
			// opens its dialog only when komm.IsOnline() is true.
			menuCPU.DropDownItems.AddRange(new ToolStripItem[] {
				new ToolStripMenuItem("&Verbinden", null, menuVerbinden_Click),
				new ToolStripMenuItem("&Trennen", null, menuTrennen_Click),
				new ToolStripSeparator(),
				new ToolStripMenuItem("Projekt in die CPU &laden", null, menuProjektSenden_Click),
				new ToolStripMenuItem("Projekt aus der CPU l&esen", null, menuProjektLesen_Click),
				new ToolStripMenuItem("&Hardware einlesen", null, menuHardwareEinlesen_Click),
				new ToolStripSeparator(),
				new ToolStripMenuItem("&Run", null, delegate { komm.RunCPU(); CPUStatusAnzeigen(); }),
				new ToolStripMenuItem("&Stop", null, delegate { komm.StopCPU(); CPUStatusAnzeigen(); }),
				new ToolStripMenuItem("Rese&t", null, delegate { komm.ResetCPU(); CPUStatusAnzeigen(); }),
				new ToolStripMenuItem("&PIN-Code ändern...", null, menuPIN_Click),
				new ToolStripSeparator(),
				new ToolStripMenuItem("CPU-&Werte...", null, menuCPUWerte_Click),
				new ToolStripMenuItem("Test-&Array...", null, delegate { if (komm.IsOnline()) new TestDialog(komm).ShowDialog(this); }) });
			// Starts with the offline text txt128, the same text CPUStatusAnzeigen shows while
			// komm.online is false.
			statusLabelCPU = new ToolStripStatusLabel(res.GetString("txt128"));
			statusStrip1.Items.Add(statusLabelCPU);
			statusLabelÜbertragung = new ToolStripStatusLabel();
			progressBarÜbertragung = new ToolStripProgressBar();
			// Transfer label and bar stay hidden until komm_PercentCompleted reports a percent of
			// 100 or less.
			statusLabelÜbertragung.Visible = progressBarÜbertragung.Visible = false;
			statusStrip1.Items.AddRange(new ToolStripItem[] { statusLabelÜbertragung, progressBarÜbertragung });
			// The delegate reads the komm field when it runs, so it closes whichever connection is
			// current at closing time.
			FormClosed += delegate { komm.Close(); };
		}

		/// <summary>
		/// Zeigt den Zustand der CPU (und ihre Fehler) in der Statuszeile; fehlt der PIN-Code, wird er erfragt.
		/// </summary>
		private void CPUStatusAnzeigen()
		{
			Cursor = Cursors.Default;
			// When online, the label shows the state returned by Status.Aktualisiere. The status
			// text is appended only when Status.Error is set, put on one line by replacing CRLF
			// with spaces.
			if (!komm.online)
				statusLabelCPU.Text = res.GetString("txt128");
			else
				statusLabelCPU.Text = komm.Status.Aktualisiere(komm).ToString() + (komm.Status.Error ? "      " + komm.Status.GetStatusText().TrimEnd().Replace("\r\n", " ") : "");
		}

		/// <summary>
		/// Fortschritt einer Übertragung in der Statuszeile (Feld und Balken), bis sie fertig ist (101 %)
		/// </summary>
		private void komm_PercentCompleted(object sender, CPUKommunikation.CompletedInfo info)
		{
			if (info.ausgabe == CPUKommunikation.CompletedInfo.Ausgabe.Still)
				return;
			// A percent above 100 marks the end of a transfer: 101 hides both label and bar.
			statusLabelÜbertragung.Visible = progressBarÜbertragung.Visible = info.percent <= 100;
			// Only Ausgabe.Alles shows the field type name and extra text; other non-silent
			// reports clear the label and only move the bar.
			statusLabelÜbertragung.Text = info.ausgabe == CPUKommunikation.CompletedInfo.Ausgabe.Alles ? CPUKommunikation.GetString(info.feldTyp) + " " + info.ZusatzText : "";
			// Clamped so that the end marker 101 sets the bar to 100 and stays within the bar's
			// default maximum of 100.
			progressBarÜbertragung.Value = Math.Min(info.percent, 100);
		}

		/// <summary>
		/// Verbindet mit der CPU an der Schnittstelle aus den Optionen; besteht schon eine Verbindung derselben Art,
		/// wechselt sie nur die Schnittstelle.
		/// </summary>
		private void menuVerbinden_Click(object sender, EventArgs e)
		{
			// Receives the exception message, if any, to append to the error box.
			string fehler = "";
			// If already online over the same channel type, only the port changes; the existing
			// object and its progress hook are kept.
			if (komm.online && komm.kommunikationsKanal == optionen.Verbindung)
				komm.ChangePort(optionen.Port);
			else
			{
				komm.Close();
				try
				{
					// If the constructor throws, komm falls back to an unconnected instance and
					// the message is kept for the error box.
					komm = new CPUKommunikation(optionen.Verbindung, optionen.Port);
					komm.PercentCompleted += komm_PercentCompleted;
				}
				catch (Exception ex)
				{
					komm = new CPUKommunikation();
					fehler = "\n" + ex.Message;
				}
			}
			// The error appears whenever komm is not online afterwards, including after
			// ChangePort, and names the port.
			if (!komm.online)
				MessageBox.Show(this, res.GetString("txt10") + " (" + optionen.Port + ")" + fehler, res.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			CPUStatusAnzeigen();
		}

		/// <summary>
		/// Online: schreibt die geforcten Ein-/Ausgänge und Merker als ForceArray in die CPU: Anzahl, dann je Operand
		/// das Ziel (PA-Wort PAIndex + 2 * WertIndex bzw. 0x10000 | Merkerindex) und der Wert, je 2 Worte Low zuerst
		/// </summary>
		public void ForcenSenden()
		{
			// Outside Online mode nothing is sent.
			if (progModus != ProgModus.Online)
				return;
			List<ushort> feld = new List<ushort>();
			// Word 0 holds the operand count; it is incremented only after an operand's four words
			// are added.
			feld.Add(0);
			foreach (ForcenControl control in forcenView.Controls)
			{
				// Hardware targets are PAIndex + 2 * WertIndex because each value takes two words.
				// For example, PAIndex 10 and WertIndex 3 give 16, sent as words 16, 0.
				HardwareOperand hardware = control.operand as HardwareOperand;
				// A Merker target is 0x10000 | index, so its high word is 1. Controls with any
				// other kind of operand are skipped and not counted.
				if (hardware != null)
					feld.AddRange(Helpers.ToWordArray((uint)(hardware.modul.PAIndex + 2 * hardware.WertIndex), false));
				else if (control.operand is Merker)
					feld.AddRange(Helpers.ToWordArray((uint)(0x10000 | control.operand.WertIndex), false));
				else
					continue;
				// The value is converted by ToStdFloat into a 32-bit pattern, sent as two words
				// with the low word first.
				feld.AddRange(Helpers.ToWordArray(control.Value.ToStdFloat(), false));
				feld[0]++;
			}
			komm.SetCPUArray(CPUKommunikation.FeldTyp.ForceArray, feld.ToArray(), -1);
		}

		private void menuTrennen_Click(object sender, EventArgs e)
		{
			komm.Close();
			komm = new CPUKommunikation();
			CPUStatusAnzeigen();
		}

		private void menuProjektSenden_Click(object sender, EventArgs e)
		{
			ushort[] pa, konfig, programm, dlTexte;
			uint[] konstanten;
			if (!komm.IsOnline()) return;
			// On a failed compile, SyntaxCheck compiles again to fill the warnings view, and
			// nothing is sent.
			if (!projekt.Kompilieren(out pa, out konfig, out programm, out konstanten, out dlTexte))
			{
				SyntaxCheck();
				return;
			}
			Cursor = Cursors.WaitCursor;
			// CheckRun is called only after SetProjekt succeeds.
			if (komm.SetProjekt(projekt.GetBenötigteModule(), konfig, programm, konstanten, dlTexte)) komm.CheckRun();
			CPUStatusAnzeigen();
		}

		/// <summary>
		/// Liest das Projekt aus der CPU und baut daraus ein neues: Titel aus den Datenloggertexten, Module aus der
		/// Modulliste mit ihrer Konfiguration, Operatoren aus den Programmworten (bis zum Endewort 0).
		/// </summary>
		private void menuProjektLesen_Click(object sender, EventArgs e)
		{
			ushort[] benModule, konfig, programm, dlTexte;
			uint[] konstanten;
			// If CheckSaved returns false, the read stops before any CPU traffic.
			if (!projekt.CheckSaved()) return;
			Cursor = Cursors.WaitCursor;
			// On a failed read the current project stays, and the status refresh resets the
			// cursor.
			if (!komm.GetProjektArrays(out benModule, out konfig, out programm, out konstanten, out dlTexte))
			{
				CPUStatusAnzeigen();
				return;
			}
			CProjekt neu = new CProjekt(dlTexte);
			// konfigIndex is shared by ref, so each GetModul call continues reading konfig where
			// the previous module stopped.
			int konfigIndex = 0;
			// benModule holds two words per module; a 0 in the first word of a pair, or the end of
			// the array, ends the list.
			for (int i = 0; i < benModule.Length && benModule[i] != 0; i += 2)
				neu.AddModul(ModulList.GetModul(benModule[i], benModule[i + 1], konfig, ref konfigIndex, dlTexte));
			// Every operator read is placed in the first program part.
			IProgrammTeil hauptprogramm = (IProgrammTeil)neu.GetIProgrammTeilList()[0];
			// The low six bits of an operator's first word select the operator. i then advances by
			// that operator's GetProgrammLength, so an operator of length 3 at 0 puts the next at
			// 3. A 0 word at an operator start ends the program.
			for (int i = 0; i < programm.Length && programm[i] != 0; )
			{
				IOperator op = OperatorList.GetOperator(programm[i] & 0x3F, programm, i, dlTexte, konstanten);
				neu.AddOperator(op, hauptprogramm, null);
				((Operator)op).OperandItemsFromArrays(neu, programm, konstanten, i);
				i += op.GetProgrammLength();
			}
			// Labels are set only after all operators exist.
			neu.SetLabels();
			ProjektAnzeigen(neu);
			CPUStatusAnzeigen();
		}

		private void menuHardwareEinlesen_Click(object sender, EventArgs e)
		{
			ushort[] liste = komm.GetHardware();
			// A null list leaves the project unchanged.
			if (liste != null) projekt.AktualisiereHardwareList(liste);
			CPUStatusAnzeigen();
		}

		private void menuPIN_Click(object sender, EventArgs e)
		{
			if (!komm.IsOnline()) return;
			PINDialog dialog = new PINDialog("Neuer PIN-Code der CPU:");
			// The code is sent only after OK and when PINCode is not -1.
			if (dialog.ShowDialog(this) == DialogResult.OK && dialog.PINCode != -1)
				komm.SetCPUPINCode((ushort)dialog.PINCode);
		}

		private void menuCPUWerte_Click(object sender, EventArgs e)
		{
			if (komm.IsOnline())
				new CPUWerte(komm, this).ShowDialog(this);
		}
	}
}
