using System;

namespace EvtaVel
{
	/// <summary>
	/// Die Einstellungen des Editors (Form1.optionen).
	/// </summary>
	[Serializable]
	public class Optionen
	{
		public bool fDebug = false;
		public bool LoeschenBestaetigen = true;
		public int UndoTiefe = 20;
		public bool HaftmerkerHervorheben = false;
		/// <summary>Verbindung zur CPU: seriell (COM) oder TCP/IP.</summary>
		public CpuComm.CPUKommunikation.KommunikationsArten Verbindung = CpuComm.CPUKommunikation.KommunikationsArten.TCPIP;
		/// <summary>Die serielle Schnittstelle oder der Rechnername der CPU.</summary>
		public string Port = "localhost";
	}
}
