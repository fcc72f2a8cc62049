/*
 * Exchanges request/response telegrams with a CPU over a serial port. Open creates the SerialPort
 * and a disabled watchdog timer, and it must run before any send, because SendRecMessage and the
 * receive loop use both. SendRecMessage adds the CRC, writes the telegram and then blocks in
 * EmpfangeAntwort until one of three things happens: a whole reply has landed at the start of
 * Buffer, a per-read timeout throws, or the watchdog callback raises fTimeOut from a thread-pool
 * thread. Sender and receiver share one length rule: the low six bits of byte 1, L, give a
 * telegram length of 2*L+3 bytes. Close and Dispose stop and drop the timer, so Open is needed
 * again afterwards.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO.Ports;
using ProgrammSpace;

namespace EvtaVel.CpuComm
{
    /// <summary>
    /// Event arguments carrying a received byte array; the constructor keeps the caller's array
    /// reference, not a copy.
    /// </summary>
    public class ReceivedInfo : EventArgs
	{
        public byte[] Buffer;
        public ReceivedInfo(byte[] array)
		{ 
            Buffer = array;
		}
    }

    public class RS232Comm : UntersterLayer
    {

        /// <summary>
        /// Default overall reply wait in ms, used when the caller passes a timeout of zero or less.
        /// </summary>
        const int DefaultTimeOut = 1020;
        /// <summary>
        /// Per-read wait in ms for the next bytes of a telegram; it is also the pause between
        /// closing and reopening in ChangeBaudrate.
        /// </summary>
        const int MessageTimeOut = 200; 
        SerialPort port; 

        public string Port = "";
        public int BaudRate = 115200;

         // TimeOut-Verwaltung für die Messages
        bool fTimeOut;                            // Flag wird gesetzt, wenn beim Warten auf nachfolgende Bytes des Telegramms Zeit abgelaufen ist
        TimerCallback timerDelegate = null;       // Timer (Delegate) für den Empfänger
        System.Threading.Timer tim = null;

        /// <summary>
        /// Holds the last reply from index 0, and at 100 bytes it fits the longest accepted
        /// telegram of 2*27+3 = 57 bytes. Buffer returns this same array, so its contents change
        /// with the next exchange.
        /// </summary>
        private volatile byte[] privBuffer = new byte[100];           
        public byte[] Buffer {get{return privBuffer; }}            // Buffer für empfangene Nachrichten

        /// <summary>
        /// Static copy of the last sent telegram, used only in timeout logging; a SendMsg longer
        /// than 100 bytes makes CopyTo throw.
        /// </summary>
        public static byte[] txDebug = new Byte[100];                   // Debug: zuletzt gesendete Message 
        protected uint rxCount;                                // Debug: Anzahl der empfangenen Bytes      

        /// <summary>
        /// Total telegram length derived from the length byte; 0 means the header is not yet known.
        /// </summary>
        int toRec;                                             // ToRec: Varibale für das Telegramm (Anzahl der noch zu empfangenen Bytes)

        /// <summary>
        /// True only while SendRecMessage is writing and waiting; ResetRXD and Close also clear it.
        /// </summary>
        volatile bool bussy;
        public bool IsBussy { get { return bussy; } }


        // -------------------------------------------------
        // public methods
        // -------------------------------------------------

        // Öffnen des Ports
        public CommERROR Open(string port)
        {
            return Open(port, this.BaudRate);
        }

        public CommERROR Open(string sPort, int BaudRate)
        {
            try
            {
                port = new SerialPort(sPort, BaudRate);
                timerDelegate = new TimerCallback(this.Timeout);
                // A due time of -1 creates the timer disarmed; EmpfangeAntwort arms it for each
                // exchange.
                tim = new System.Threading.Timer(timerDelegate, null, -1, 0);
                Port = sPort;
                this.BaudRate = BaudRate;
                port.Open();
                return new CommERROR(CommERROR.ERRORs.OK);
            }
            catch (Exception  e)
            {
                // Open either returns an OK result or passes the SerialPort exception on to the
                // caller.
                throw e;
            }
        }

        public bool IsAvailable(string port)
        {
            string[] ports = SerialPort.GetPortNames();
            foreach (string s in ports)
                if (s == port)
                    return true;
            return false;
        }

        public string[] GetPortNames()
        {
            return SerialPort.GetPortNames();
        }

        public static int[] GetAvailableCOMPorts()
        {
            try
            {
                string[] portNames = SerialPort.GetPortNames();
                int[] aPorts = new int[portNames.Length];
                for (int i = 0; i < aPorts.Length; i++)
                    aPorts[i] = int.Parse(portNames[i].Replace("COM", ""));
                return aPorts;
            }
            catch
            {
                return new int[0];
            }
        }

        /// <summary>
        /// Schließen und Öffnen des Ports mit einem neuen Port.
        /// </summary>
        /// <param name="sPort">Name des neuen Ports.</param>
        public bool ChangePort(string sPort)
        {
            // Checking first leaves the current port open when the new name is not present.
            if (!IsAvailable(sPort))
            {
                MessageBox.Show(Form1.form, string.Format(Form1.res.GetString("txt127"), sPort), Form1.res.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            port.Close();

            if (Open(sPort).errorState != CommERROR.ERRORs.OK)
            {
                MessageBox.Show(Form1.form, "RS232Comm.ChangePort()\n Error:" + CommERROR.ERRORs.ErrorOnOpen, Form1.res.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Schließen und Öffnen des Ports mit einer neuen Baudrate
        /// </summary>
        public bool ChangeBaudrate(int Baudrate)
        {
            port.Close();
            // Waits one MessageTimeOut before reopening the same port name at the new rate.
            System.Threading.Thread.Sleep(MessageTimeOut);
            if (Open(this.Port, Baudrate).errorState != CommERROR.ERRORs.OK)
            {
                MessageBox.Show(Form1.form, "RS232Comm.ChangeBaudrate()\n Error:" + CommERROR.ERRORs.ErrorOnOpen, Form1.res.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        // TimeOut Behandlung für Empfang eines Telegramms von der CPU
        void Timeout(object state)   
         {
            // Disarms the watchdog so the callback fires once per armed exchange, then sets
            // fTimeOut, which the receive loop polls to stop waiting.
            if(tim!=null)
                tim.Change(-1, 0);

            string s;
            s = "(" + DateTime.Now.Second + "," + DateTime.Now.Millisecond + ")";
            Dbg.WriteLine("RS232Comm.Timeout()" + s + " Gesendet:" + CommERROR.WriteMessage(txDebug) + "     " + rxCount + " bytes empfangen. " + toRec + " erwartet.");
            fTimeOut = true;
        }
        
        public void ResetRXD()
        {
            if (port.IsOpen)
            {
                port.DiscardInBuffer();
                bussy = false;
            }
        }

        public void Close()
        {
            if (tim != null)
            {
                tim.Change(-1, 0);
                tim.Dispose();
                tim = null;
            }
            bussy = false;
            port.Close();
            // When a debugger is attached, this also removes the last registered Debug listener.
            if(System.Diagnostics.Debugger.IsAttached)
                if(System.Diagnostics.Debug.Listeners.Count>0)
                    if(System.Diagnostics.Debug.Listeners[System.Diagnostics.Debug.Listeners.Count-1]!=null)
                        System.Diagnostics.Debug.Listeners.RemoveAt(System.Diagnostics.Debug.Listeners.Count - 1);
        }        

        public void Dispose()
        {
            if (tim != null)
            {
                tim.Change(-1, 0);
                tim.Dispose();
            }
            tim = null;
            port.Dispose();
        }

       // die benötigte Anzahl von Bytes empfangen
        bool EmpfangeAntwort(int timeOut, int msgTimeOut)
        {
            // Reads the two header bytes first and then exactly the rest of the telegram. It
            // returns true only when the full length arrived before the watchdog fired and no read
            // threw.
            int Rec = 2;                // die ersten beiden Bytes bekommen wir immer (1. Flag, 2 LängenByte)
            int ret;
            byte[] b;
            b = new byte[100];
            rxCount = 0;

            // A timeout of 0 gives the whole reply 1020 ms. A gap longer than msgTimeOut between
            // bytes makes port.Read throw TimeoutException, which the catch turns into false.
            int msOut = timeOut > 0 ? timeOut : DefaultTimeOut;
            port.ReadTimeout = msgTimeOut;        

            //---------- Überwachungsimer starten
            tim.Change(msOut, msOut);
            toRec = 0;

            try
            {
                do
                {
                    //------------- Zeichen aus der Schnittstelle lesen
                    ret = port.Read(b, 0, Rec);      

                    // Rec is how many bytes to request next; ret may be fewer than requested.
                    if (ret > 0)
                    {
                        //-------- rXBytes im buffer ablegen und Zeiger hochsetzen
                        Array.Copy(b, 0, privBuffer, rxCount, ret);
                        rxCount += (uint)ret;

                        // Once both header bytes are in, L = byte1 & 0x3F fixes the full length: L
                        // = 5 gives toRec = 13, so after 2 bytes Rec becomes 11.
                        if (rxCount >= 2 && toRec == 0)
                        {
                            int Laenge;
                            Laenge = privBuffer[1] & 0x3F;
                            // A length outside 2..27 discards the header and starts over with
                            // rxCount at 0.
                            if (Laenge >= 2 && Laenge <= 27)
                                toRec = 2 * Laenge + 3;
                            else
                            {
                                toRec = 0;
                                rxCount = 0;
                            }
                        }
                        if (toRec == 0)
                            Rec -= (int)rxCount;
                        else
                            Rec = toRec - (int)rxCount;
                    }
                    else
                        System.Threading.Thread.Sleep(1);

                    //---------- Abfrage, ob Meldung komplett ist
                } while (!fTimeOut && (rxCount < toRec || toRec == 0));

                // Only a complete telegram is logged here.
                if(rxCount>=toRec && toRec>0)
                {
                    string s;
                    s = "(" + DateTime.Now.Second + "," + DateTime.Now.Millisecond + ")";
                    Dbg.WriteLine("RS232Comm.EmpfangeAntwort()" + s + ":" + CommERROR.WriteMessage(privBuffer));
                }
                tim.Change(-1, 0);

            }
            catch (Exception e)
            {
                tim.Change(-1, 0);
                string s;
                s = "Exception:" + e.Message + "(" + DateTime.Now.Second + "," + DateTime.Now.Millisecond + ")";
                Dbg.WriteLine("RS232Comm.EmpfangeAntwort()" + s + ":" + CommERROR.WriteMessage(privBuffer));
                return false;
            }

            // A watchdog expiry yields false even when the loop ended with a full telegram.
            if (fTimeOut)                                           // falls timeOut, überprüfen, ob Daten aber u.U. doch da
            {
                string s;
                s = "TimeOut:(" + DateTime.Now.Second + "," + DateTime.Now.Millisecond + ")";
                Dbg.WriteLine("RS232Comm.EmpfangeAntwort()" + s + ":" + CommERROR.WriteMessage(privBuffer));
                return false;
            }
            return true;
        }

        // ### zweifache Kommunikation ###

        // -----------------------------------------------------------------
        // SendRecnMessage - Message an CPU senden (Anfrage)
        // -----------------------------------------------------------------

        /// <summary>
        /// Sendet eine Nachricht über die serielle Schnittstelle.
        /// </summary>
        /// <param name="SendMsg">Die zu sendende Nachricht.</param>
        /// <param name="timeout">Wartezeit in ms</param>
        /// <returns>True wenn erfolgreich, false wenn Fehler.</returns>
        public bool SendRecMessage(byte[] SendMsg, int timeout)
        {
            return SendRecMessage(SendMsg, timeout, MessageTimeOut);
        }

        /// <summary>
        /// Sendet eine Nachricht über die serielle Schnittstelle.
        /// </summary>
        /// <param name="SendMsg">Die zu sendende Nachricht.</param>
        /// <param name="Timeout">Wartezeit in ms</param>
        /// <param name="MsgTimeOut">Telegrammwartezeit in ms</param>
        /// <returns>True wenn erfolgreich, false wenn Fehler.</returns>
        public bool SendRecMessage(byte[] SendMsg, int Timeout, int MsgTimeOut)
        {
            bool result = false;

            // Cleared before each exchange, because Timeout leaves it set.
            fTimeOut = false;

            // CRC.CRCsGenerieren runs on SendMsg before it is copied and written, so both the copy
            // and the write see its result.
            CRC.CRCsGenerieren(SendMsg);

            SendMsg.CopyTo(txDebug, 0);

            Dbg.WriteLine("RS232Comm.SendRecMessage()" + "(" + DateTime.Now.Second + "," + DateTime.Now.Millisecond + ")" + " Gesendet:" + CommERROR.WriteMessage(SendMsg));

            bussy = true;
            // Writes only 2*L+3 bytes, with L taken from SendMsg[1]; for example, SendMsg[1] =
            // 0x05 sends 13 bytes, so SendMsg must be at least that long.
            port.Write(SendMsg, 0, (2 * ((SendMsg[1]) & 0x3F) + 3));          // Längenbyte: (2*R_Länge[6..1] + 3 )

            // Blocks the calling thread until the reply completes or a timeout ends it.
            result = EmpfangeAntwort(Timeout, MsgTimeOut);
            bussy = false;
            return result; 
        }
    }
}
