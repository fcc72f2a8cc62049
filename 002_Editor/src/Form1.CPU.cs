using System;
using System.Windows.Forms;

namespace EvtaVel
{
	// Hauptfenster: Kommunikation mit der CPU
	public partial class Form1
	{
		private void InitializeCPU()
		{
		}
	}
}
