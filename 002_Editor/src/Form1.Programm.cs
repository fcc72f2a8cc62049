using System;
using System.Windows.Forms;

namespace EvtaVel
{
	// Hauptfenster: Projekt, Programmbearbeitung, Macros, Syntaxcheck
	public partial class Form1
	{
		private void InitializeProgramm()
		{
		}
	}
}
