using System.Windows.Forms;

namespace EvtaVel.Dialoge
{
	/// <summary>
	/// die Uhr der Simulation: die des PCs oder ein Datum mit Uhrzeit, ab dem sie läuft
	/// </summary>
	public class SimulationszeitDialog : ModulDialog
	{
		public CheckBox checkBoxSystemzeit;
		public DateTimePicker dateTimePicker;

		public SimulationszeitDialog(IProjekt projekt)
			: base("Simulationszeit")
		{
			checkBoxSystemzeit = Zeile("Uhr des PCs", new CheckBox { Checked = projekt.fSimulationSystemTime });
			dateTimePicker = Zeile("Simulationsuhr ab", new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd.MM.yyyy HH:mm:ss", Value = projekt.SimulationDateTime });
			Knöpfe();
		}
	}
}
