using System;
using System.Windows.Forms;

namespace EvtaVel
{
	// Hauptfenster: Modus, Simulation, Online-Beobachtung, Forcen
	public partial class Form1
	{
		private void InitializeSimulation()
		{
		}
	}
}
