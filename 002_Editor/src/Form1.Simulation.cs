using System;
using System.Windows.Forms;
using EvtaVel.CpuComm;
using EvtaVel.Dialoge;
using HardwareSpace;
using ProgrammSpace;

namespace EvtaVel
{
	// Hauptfenster: Modus, Simulation, Online-Beobachtung, Forcen
	public partial class Form1
	{
		private System.Windows.Forms.Timer simulationTimer;
		private int letzterTick;
		private ToolStripMenuItem menuItemHaftmerkerReset;

		private void InitializeSimulation()
		{
			simulationTimer = new System.Windows.Forms.Timer();
			simulationTimer.Interval = 100;
			simulationTimer.Tick += simulationTimer_Tick;
			comboBoxItem_Modus.SelectedIndexChanged += comboBoxItem_Modus_SelectedIndexChanged;
			Einträge(menuProjekt,
				new ToolStripSeparator(),
				menuItemHaftmerkerReset = Eintrag("menuItemHaftmerkerReset", "Haftmerkerwerte zu&rücksetzen", Keys.None, menuItemHaftmerkerReset_Click),
				Eintrag("menuItemSimulationszeit", "Simulations&zeit...", Keys.None, menuItemSimulationszeit_Click));
			// die Simulation sichert die Haftmerkerwerte erst beim Verlassen, daher nur im Programmieren
			menuProjekt.DropDownOpening += delegate { menuItemHaftmerkerReset.Enabled = progModus == ProgModus.Programieren && projekt.IsHaftmerkerWertInitialisiert; };
		}

		/// <summary>
		/// löscht die Haftmerkerwerte, die das Projekt aus der Simulation behalten hat: die nächste beginnt bei 0
		/// </summary>
		private void menuItemHaftmerkerReset_Click(object sender, EventArgs e)
		{
			projekt.HaftmerkerWerteRESET();
			((CProjekt)projekt).GeändertSeitCompilation = true;
		}

		/// <summary>
		/// die Uhr der Simulation (für Zeitschaltuhren): die des PCs oder ab einem gewählten Zeitpunkt
		/// </summary>
		private void menuItemSimulationszeit_Click(object sender, EventArgs e)
		{
			using (SimulationszeitDialog dialog = new SimulationszeitDialog(projekt))
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					projekt.fSimulationSystemTime = dialog.checkBoxSystemzeit.Checked;
					projekt.SimulationDateTime = dialog.dateTimePicker.Value;
					((CProjekt)projekt).GeändertSeitCompilation = true;
				}
		}

		/// <summary>
		/// Programieren wird nur nach fehlerfreiem Syntaxcheck verlassen; Simulation und Online laufen im Takt des Timers
		/// </summary>
		private void comboBoxItem_Modus_SelectedIndexChanged(object sender, EventArgs e)
		{
			ProgModus modus = (ProgModus)comboBoxItem_Modus.SelectedItem;
			if (modus != projekt.progModus)
			{
				if (projekt.progModus == ProgModus.Programieren && !SyntaxCheck())
				{
					comboBoxItem_Modus.SelectedItem = ProgModus.Programieren;
					return;
				}
				if (projekt.progModus == ProgModus.Simulation)
					HaftmerkerSichern();
				projekt.progModus = modus;
				if (modus == ProgModus.Simulation)
					SimulationStarten();
			}
			progModus = modus;
			fSimulationLauft = modus == ProgModus.Simulation;
			fWatch = modus == ProgModus.Online && komm.online;
			ForcenSenden();	// schon geforcte Operanden gelten auch in der CPU
			letzterTick = Environment.TickCount;
			simulationTimer.Enabled = modus != ProgModus.Programieren;
		}

		/// <summary>
		/// lädt das kompilierte Programm in die Simulation, dazu die Haftmerkerwerte des Projekts und die geforcten Werte
		/// </summary>
		private void SimulationStarten()
		{
			ushort[] pa, konfig, programm, dlTexte;
			uint[] konstanten;
			projekt.Kompilieren(out pa, out konfig, out programm, out konstanten, out dlTexte);
			Abarbeitung.ProgrammLaden(pa, programm, konstanten);
			ushort[] haftmerker = projekt.GetHaftmerker();
			for (int i = 0; i < haftmerker.Length / 2; i++)
				Abarbeitung.Merker[i] = Helpers.ToUInt32(haftmerker[2 * i + 1], haftmerker[2 * i]);
			forcenView.Ziele();
		}

		/// <summary>
		/// Die Haftmerker behalten ihre Werte aus der Simulation über deren Neustart (Reset) hinweg
		/// </summary>
		private void HaftmerkerSichern()
		{
			ushort[] haftmerker = projekt.GetHaftmerker();
			for (int i = 0; i < haftmerker.Length / 2; i++)
			{
				haftmerker[2 * i] = Helpers.Low(Abarbeitung.Merker[i]);
				haftmerker[2 * i + 1] = Helpers.High(Abarbeitung.Merker[i]);
			}
			projekt.InitHaftmerkerwerte(haftmerker);
		}

		private void simulationTimer_Tick(object sender, EventArgs e)
		{
			int ms = Environment.TickCount - letzterTick;
			letzterTick += ms;
			if (projekt.progModus != progModus)
				comboBoxItem_Modus.SelectedItem = projekt.progModus;
			else if (fSimulationLauft)
				SimulationsZyklus(ms);
			else
				CPUWerteLesen();
		}

		/// <summary>
		/// ein Programmzyklus der Simulation (die Simulationsuhr läuft mit), danach zeigen Hardwarebaum und Programm die Werte
		/// </summary>
		public void SimulationsZyklus(int ms)
		{
			if (!projekt.fSimulationSystemTime)
				projekt.SimulationDateTime = projekt.SimulationDateTime.AddMilliseconds(ms);
			Abarbeitung.Zyklus(ms, projekt.fSimulationSystemTime ? DateTime.Now : projekt.SimulationDateTime);
			projekt.GetValuesFromPA();
			projekt.GetOperandValues();
		}

		/// <summary>
		/// Online: liest Prozessabbild und Merker der CPU in die Abarbeitung und zeigt sie wie in der Simulation
		/// </summary>
		public void CPUWerteLesen()
		{
			fWatch = komm.online;
			if (!fWatch || fWatchSuspend)
				return;
			simulationTimer.Stop();
			int länge = 0;
			foreach (IModul modul in projekt.GetHardwareView().Nodes)
				länge = Math.Max(länge, modul.PAIndex + modul.GetPALength());
			ushort[] pa = new ushort[länge], merker = new ushort[2 * projekt.GetUsedMerkerArraySpace() + 2];
			if (komm.GetCPUPA(ref pa) && komm.GetCPUArray(CPUKommunikation.FeldTyp.Merker, ref merker).errorState == CommERROR.ERRORs.OK)
			{
				// je Modul ab PAIndex ein Standardfloat (2 Worte, Low zuerst) je WertIndex
				foreach (IModul modul in projekt.GetHardwareView().Nodes)
					for (int w = 0; w < modul.GetPALength() / 2; w++)
						Abarbeitung.Werte[modul.PAIndex + w] = Helpers.ToUInt32(pa[modul.PAIndex + 2 * w + 1], pa[modul.PAIndex + 2 * w]);
				for (int i = 0; i < merker.Length / 2; i++)
					Abarbeitung.Merker[i] = Helpers.ToUInt32(merker[2 * i + 1], merker[2 * i]);
				projekt.GetValuesFromPA();
				projekt.GetOperandValues();
			}
			simulationTimer.Enabled = progModus == ProgModus.Online;
		}

		/// <summary>
		/// Kontextmenü eines Operanden: forct ihn und zeigt ihn in den Forcewerten
		/// </summary>
		public void Forcen(Operand operand)
		{
			forcenView.AddForced(operand);
			forcenView.Show(dockPanel1);
		}
	}
}
