using System;

namespace EvtaVel.CpuComm
{
    /// <summary>
    /// Daten- und Statusempfangs-Eventhandler Definition
    /// </summary>
    public delegate void MessageReceived(object sender, ReceivedInfo i);
    /// <summary>
    /// Kommunikations-Fehler-EventHandler Definition
    /// </summary>
    public delegate void KommException(object sender);
    /// <summary>
    /// Zeitüberschreitungs-EventHandler Definition
    /// </summary>
    public delegate void TimeOut(object sender);

    /// <summary>
    /// Datenübertragung an die SPS
    /// </summary>
    public interface UntersterLayer
    {
        /// <summary>
        /// liefert, ob das GMD-Protokoll auf Sendebereitschaft wartet
        /// </summary>
        bool IsBussy { get; }

        /// <summary>
        /// liefert den EmpfangsBuffer
        /// </summary>
        byte[] Buffer { get; }

        /// <summary>
        /// Serielle Schnittstelle öffnen.
        /// </summary>
        /// <param name="port">bisher nur "COM...", keine LPT-Option</param>
        CommERROR Open(string port);


        /// <summary>
        /// Wechselt die serielle Schnittstelle.
        /// </summary>
        /// <param name="port"></param>
        /// <returns>liefert false bei Fehler</returns>
        bool ChangePort(string port);

        /// <summary>
        /// Serielle Schnittstelle wird geschlossen.
        /// </summary>
        void Close();

        /// <summary>
        /// Beendet den Kommunikationsthread 
        /// </summary>
        void Dispose();

        
        /// <summary>
        /// Löscht den Empfangspuffer
        /// </summary>
        void ResetRXD();

        /// <summary>
        /// Sendet eine GMD-Nachricht und wartet auf eine Antwort
        /// </summary>
        /// <param name="SendMsg">zu sendende GMD-Nachricht</param>
        /// <param name="TimeOut">maximale Zeit in sec nach welcher der Lesevorgang abgebrochen wird</param>
        /// <returns>liefert false bei Fehler</returns>
        bool SendRecMessage(byte[] SendMsg, int TimeOut);

        /// <summary>
        /// Sendet eine GMD-Nachricht und wartet auf eine Antwort
        /// </summary>
        /// <param name="SendMsg">zu sendende GMD-Nachricht</param>
        /// <param name="TimeOut">maximale Zeit in sec nach welcher der Lesevorgang abgebrochen wird</param>
        /// <param name="MessageTimeOut">maximale Zeit für das Eintreffen einer Antwort auf eine GMD-Nachricht</param>
        /// <returns>liefert false bei Fehler</returns>
        bool SendRecMessage(byte[] SendMsg, int TimeOut, int MessageTimeOut);

        /// <summary>
        /// liefert alle verfügbaren Ports
        /// </summary>
        string[] GetPortNames();
    }
}
