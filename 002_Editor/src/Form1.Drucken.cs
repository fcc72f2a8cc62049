using System;
using System.Windows.Forms;

namespace EvtaVel
{
	// Hauptfenster: Drucken der Projektdokumentation
	public partial class Form1
	{
		private void InitializeDrucken()
		{
		}
	}
}
