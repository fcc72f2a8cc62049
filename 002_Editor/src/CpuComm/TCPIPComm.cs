/*
 * Runs a request/response link to a controller CPU over TCP, and turns the CPU's status words into
 * readable state and error texts. Open must be called first, because it creates the timer that
 * SendRecMessage and EmpfangeAntwort arm and disarm. SendRecMessage sends one frame and then
 * blocks in EmpfangeAntwort, which reads the reply byte by byte into the shared privBuffer. The
 * read ends when the length announced in the reply's second byte is reached, or when the Timeout
 * callback sets fTimeOut. CommERROR wraps a result code and formats frames as hex text.
 * CPUStatus.Aktualisiere fetches status through CPUKommunikation, decodes it in StatusAuswerten,
 * logs newly set error bits to a file, and may ask for a PIN; GetStatusText later builds per-error
 * descriptions from the decoded list.
 */
using System;
using System.IO.Ports;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using System.Net.Sockets;
using System.Net;

namespace EvtaVel.CpuComm
{
	/// <summary>
	/// Die Klasse TCPIPComm implementiert ein sehr einfaches Protokoll über TCP/IP, ohne Flusskontrolle.
	/// Die Polynombasierte Prüfsumme wird verwendet um die Schnittstelle synchronisierbar zu halten.
	/// </summary>

	public class TCPIPComm: UntersterLayer 
	{
		/// <summary>
		/// Receive deadline in milliseconds, used when the caller passes a timeout of zero or less.
		/// </summary>
		private const int DefaultTimeOut = 1400;
		/// <summary>
		/// Message timeout passed on by the two-argument SendRecMessage overload.
		/// </summary>
		private const int MessageTimeOut = 200;

		/// <summary>
		/// Set to true for the duration of SendRecMessage and cleared again on every exit path, and
		/// also by ResetRXD and Close.
		/// </summary>
		private bool bussy;

		public bool IsBussy 
		{
			get {
				return bussy;
			}
		}

		/// <summary>
		/// Exposes the receive buffer itself, not a copy. After a successful exchange it holds the
		/// reply frame from index 0. Bytes past the reply length may remain from earlier, longer
		/// frames.
		/// </summary>
		public byte[] Buffer 
		{
			get 
			{
				return privBuffer; 
			}
		}

		
		/// <summary>
		/// Initialisierung.
		/// </summary>
		/// <returns>Enum.Error</returns>

		public CommERROR Open (string sServer)
		{
			// The timer is created disarmed (due time -1, meaning infinite). EmpfangeAntwort arms
			// it for each reply and disarms it afterwards.
			if (ChangePort(sServer))
			{
				timerDelegate = new TimerCallback(Timeout);
				tim = new Timer(timerDelegate, null, -1, 0);
				return new CommERROR(CommERROR.ERRORs.OK);
			}
			else
			{
				return new CommERROR(CommERROR.ERRORs.ErrorOnOpen);
			}
		}

		//	Freitag, 12. Dezember 2003  15:48
		/// <summary>
		/// Method changes the Port. If the port ist not open then return false;
		/// </summary>
		public bool ChangePort(string sServer)
		{
			// Returns false only if the host lookup yields null. A failed Connect further down
			// throws to the caller instead of returning false.
			if (Dns.GetHostEntry(sServer) == null)
				return false;
			// Closes any previous connection before a new client replaces it, so a second call
			// switches to another server.
			tcpClient.Close();
			tcpClient = new TcpClient();
			//Set Timeout for Client
			this.tcpClient.ReceiveTimeout = 500;
			//Make the TCP/IP Connection to PLC
			this.tcpClient.Connect(sServer, 5000);
			// All frames are written to and read from this stream. The 500 ms ReceiveTimeout means
			// each blocking ReadByte in EmpfangeAntwort throws after that long without data, and
			// the loop then retries.
			this.stream = tcpClient.GetStream();
			this.Server = sServer;
			return true;

		}


		/// <summary>
		/// Copy of the last sent frame, kept static so the timer callback can log it. Frames longer
		/// than 100 bytes cannot be copied here.
		/// </summary>
		public static byte[] txDebug = new byte[100];

		/// <summary>
		/// Set by the timer callback on a thread-pool thread and polled by the receive loop as its
		/// stop condition.
		/// </summary>
		private bool fTimeOut = false;
		System.IO.Stream stream;
		private System.Net.Sockets.TcpClient tcpClient = new TcpClient();
		public string Server = "";

		private System.Threading.TimerCallback timerDelegate;

		//	Freitag, 12. Dezember 2003  15:37
		private System.Threading.Timer tim;

		/// <summary>
		/// Receive buffer of 100 bytes. The largest accepted reply, with a word count of 27, is
		/// 27*2+3 = 57 bytes, so it fits.
		/// </summary>
		private volatile byte [] privBuffer = new byte [100];

		/// <summary>
		/// Timer callback. It disarms the timer first so it fires only once per armed wait, then
		/// raises fTimeOut for the receive loop.
		/// </summary>
		private void Timeout (Object state)
		{
			if (tim != null)
				tim.Change(-1, 0);

			String d = "(" + System.DateTime.Now.Second.ToString() + "," + System.DateTime.Now.Millisecond.ToString() + ")";
			Dbg.WriteLine("TCPIPComm.Timeout()" + d + " Gesendet:" + CommERROR.WriteMessage(txDebug)+ "     " + rxCount.ToString() + " bytes empfangen. " + toRec.ToString() + " erwartet.");
			fTimeOut = true;
		}


	/// <summary>
	/// Bytes of the current reply received so far. It is reset at the start of each send and on
	/// resynchronisation.
	/// </summary>
	protected uint rxCount;
	/// <summary>
	/// Expected total reply length in bytes. A value of 0 means the header word count has not yet
	/// been read or was rejected.
	/// </summary>
	private int toRec;
		//	Montag, 08. Dezember 2003  16:02
		/// <summary>
		/// Setzt die Empfangsbereitschaft nach einem Timeout zurück
		/// und leert den RXD-Buffer
		/// </summary>
		public void ResetRXD()
		{
			// Drains whatever bytes are available on the socket right now. Any read exception just
			// ends the draining.
			bussy = false;
			stream.Flush();
			int a;
			try
			{
				while (tcpClient.Available > 0)
					a = stream.ReadByte();
			}
			catch
			{
			}
		}



		/// <summary>
		/// Schließt die TCP/IP-Verbindung.
		/// </summary>
		public void Close()
		{
			// Disarms and disposes the timer before closing the socket, so no late Timeout
			// callback runs. After this, Open must be called again before sending.
			if (tim != null) 
			{
				tim.Change(-1, 0);
				tim.Dispose();
				tim = null;
			}
			bussy = false;
			tcpClient.Close();
			// When a debugger is attached, the last registered Debug listener is also removed.
			if(Debugger.IsAttached && Debug.Listeners.Count>0 && Debug.Listeners[Debug.Listeners.Count-1]!=null)
				Debug.Listeners.RemoveAt(Debug.Listeners.Count-1);		
		}

		//	Freitag, 12. Dezember 2003  15:39
		/// <summary>
		/// Beendet die Einstellungen des Ports
		/// </summary>
		public void Dispose ()
		{
			// Like Close, but it also closes the stream and does not touch bussy or the Debug
			// listeners.
			if (tim != null) {
				tim.Change(-1, 0);
				tim.Dispose();
			}
			tim = null;
			stream.Close();
			tcpClient.Close();
		}
	

		/// <summary>
		/// Sendet ein Telegramm an die CPU und wartet auf die Antwort
		/// (Blockiert bis zur vollständigen Antwort oder bis zum Ablauf des Timeouts)
		/// </summary>
		/// <param name="SendMsg">gesendete Telegramm</param>
		/// <param name="TimeOut">Millisekunden, in denen die vollständige Antwort
		/// erwartet wird</param>
		public bool SendRecMessage (byte[] SendMsg, int TimeOut)
		{
			// Uses MessageTimeOut (200) as the third argument.
			return SendRecMessage(SendMsg, TimeOut, MessageTimeOut);
		}

		public bool SendRecMessage (byte[] SendMsg, int Timeout, int MsgTimeOut)
		{		
			bool ret = false;

			// Per-exchange state is reset before sending, so a timeout flag or byte count left
			// from the previous exchange cannot end this wait early.
			fTimeOut = false;
			rxCount = 0;

			bussy = true;

			try
			{
				// CRCsGenerieren runs on the frame before it is copied for debugging and written.
				// Only the header-derived length is sent: 2*(SendMsg[1] & 0x3F)+3 bytes. For
				// example, 0x05 in byte 1 sends 13 bytes.
				CRC.CRCsGenerieren(SendMsg); 
            
				//Sendepuffer für Debugging
				SendMsg.CopyTo(txDebug, 0);

				String d = "(" + System.DateTime.Now.Second.ToString() + "," + System.DateTime.Now.Millisecond.ToString() + ")";
				Dbg.WriteLine("TCPIPComm.Senden()" + d + " Gesendet:" + CommERROR.WriteMessage(SendMsg));

				//Senden
				this.stream.Write(SendMsg,0, 2* (SendMsg[1] & 0x3F)+3);

				//auf Antwort warten.
				ret = EmpfangeAntwort (Timeout, MsgTimeOut);
			}
			catch(Exception)
			{
				//Timeout-Auslöser ausschalten
				tim.Change(-1, 0);

				// Any exception while generating, writing or receiving disarms the timer and
				// reports failure.
				bussy = false;
				return false;
			}

			bussy = false;
			
			return ret;
		}

		//	Montag, 08. Dezember 2003  16:02
		/// <summary>
		/// Wartet auf Antwort von CPU
		/// </summary>
		private bool EmpfangeAntwort (int timeOut, int msgTimeOut)
		{
			// len is recomputed per byte, but the loop's end condition relies on rxCount and
			// toRec.
			int len = 2;
			rxCount = 0;
			int cnt;
			// the bytes we've received
			byte[] buffer = new byte[100];
    		
			int to;
			// A positive caller timeout gets 10000 ms added. For example, 500 becomes a 10500 ms
			// deadline; zero or a negative value uses 1400 ms.
			if (timeOut > 0)
				to = timeOut+10000;
			else
				to = DefaultTimeOut;
			// Arms the one-shot deadline. When it fires, Timeout sets fTimeOut and the loop below
			// exits.
			tim.Change(to, to);
			
			toRec=0;
			try
			{
				// Loops until a valid header has been seen and the full announced length has
				// arrived, or until the deadline passes.
				do 
				{
					try
					{
						// Reads one byte per pass. A return of -1 (end of stream) and a ReadByte
						// exception, such as the 500 ms receive timeout, are both treated as no
						// data.
						int cdata = this.stream.ReadByte();
						if (cdata>=0) 
						{
							buffer[0]=(byte)cdata;
							cnt = 1;
						}
						else
							{
							cnt = 0;
						}
					}
					catch (Exception)
					{
						cnt = 0;
					}

					if (cnt>0) 
					{
						// Appends the byte at position rxCount. rxCount only grows until a
						// resynchronisation resets it to 0.
						Array.Copy(buffer, 0, this.privBuffer, rxCount, cnt);
						rxCount += (uint)cnt;

						// ask for the number of data words we want to receive
						if ((rxCount > 1) && (toRec == 0)) 
						{
							// After the second byte, its low six bits give the data word count.
							// Example: 0x44 gives 4 words, so toRec = 4*2+3 = 11 bytes.
							ushort n = (ushort)((this.privBuffer[1]) & 0x3F);

							// if the number of data words asked is wrong it may be
							// a CPU trying to synchronize...
							if ((n < 2) || (n > 27)) 
							{
								// A count outside 2..27 discards everything received so far.
								// Reception restarts at index 0, so the stream can realign on a
								// later frame start.
								toRec = 0;
								rxCount = 0;
							} 
							else 
							{
								toRec = n*2 + 3;
							}
						}


						if (toRec == 0)
						{
							len = len - (int)rxCount;
						}
						else
						{
							len = toRec - (int)rxCount;
						}
					}
					else 
					{
						// give up the timeslice until we hit our deadline
						System.Threading.Thread.Sleep(1);
					}
				} while (((rxCount < toRec) || (toRec == 0))&& (fTimeOut == false));
				// The deadline is disarmed on both exits, timeout or complete frame.
				tim.Change(-1, 0);
				if ((rxCount >= toRec) && (toRec > 0))
				{
					String d = "(" + System.DateTime.Now.Second.ToString() + "," + System.DateTime.Now.Millisecond.ToString() + ")";
					Dbg.WriteLine("TCPIPComm.EmpfangeAntwort()" + d + ":" + CommERROR.WriteMessage(this.privBuffer));
				}
			}
			catch (Exception e) 
			{
				tim.Change(-1, 0);
				String d = "Exception:" + e.Message + "(" + System.DateTime.Now.Second.ToString() + "," + System.DateTime.Now.Millisecond.ToString() + ")";
				Dbg.WriteLine("TCPIPComm.EmpfangeAntwort()" + d + ":" + CommERROR.WriteMessage(this.privBuffer));

				return false;
			}

			// check our work...  I want to see if we actually got what
			// we asked for..  If we timed out and didn't get the correct
			// number of words we asked for, it's bad, really bad...
			if (fTimeOut) 
			{
				String d = "TimeOut:(" + System.DateTime.Now.Second.ToString() + "," + System.DateTime.Now.Millisecond.ToString() + ")";
				Dbg.WriteLine("TCPIPComm.EmpfangeAntwort()" + d + ":" + CommERROR.WriteMessage(this.privBuffer));
				return false;
			}

			// Without a timeout the loop can only end with toRec > 0 and rxCount >= toRec, so the
			// full frame is in privBuffer.
			return true;
		}

		/* optional: Name der Ports bekommen */
		public string[] GetPortNames()
		{
			// Always throws; there are no port names to list for this transport.
			throw new Exception("TCPIPComm.GetPortNames() nicht implementiert");
		}
	}
	/// <summary>
	/// Holds one result code. Every constructor passes a non-OK code to Dbg.WriteLine.
	/// </summary>
	public class CommERROR 
	{
		/// <summary>
		/// OK
		/// ErrorOnOpen
		/// CRCFehler
		/// TimeOut
		/// IDFehlerFlag
		/// IndexFehler
		/// LängeFalsch
		/// </summary>
		public enum ERRORs 
		{
			OK,
			ErrorOnOpen,
			CRCFehler, 
			TimeOut, 
			IDFehlerFlag, 
			IndexFehler, 
			LängeFalsch, 
			Bussy,
			LowLevel,
		}

		/// <summary>
		/// Public so callers can test the code directly instead of comparing the localized text.
		/// </summary>
		public ERRORs errorState;



		public CommERROR(ERRORs err)
		{
			errorState = err;
			if (err != ERRORs.OK)
				Dbg.WriteLine(err.ToString());
		}
		/// <summary>
		/// Adds hex dumps of the sent and received frames to the logged text, skipping either array
		/// when it is null.
		/// </summary>
		public CommERROR(ERRORs err, byte[] txArray, byte[] rxArray)
		{
			errorState = err;
			string s = err.ToString();

			if (txArray != null)
			{
				s += "    Gesendet:" + WriteMessage(txArray);
			}
			if (rxArray != null)
			{
				s += "    Empfangen:" + WriteMessage(rxArray);
			}
			
			if (err != ERRORs.OK)
				Dbg.WriteLine(s);
		}


		public override string  ToString()
		{
			// Maps six codes to localized resource texts; ErrorOnOpen, Bussy and LowLevel fall to
			// the default and yield an empty string.
			switch (errorState)
			{
                case ERRORs.OK:             return Form1.res.GetString("txt4");
                case ERRORs.CRCFehler:      return Form1.res.GetString("txt5");
                case ERRORs.IDFehlerFlag:   return Form1.res.GetString("txt6");
                case ERRORs.IndexFehler:    return Form1.res.GetString("txt7");
                case ERRORs.TimeOut:        return Form1.res.GetString("txt8");
                case ERRORs.LängeFalsch:    return Form1.res.GetString("txt9");
				default: return "";
			}
		}

		//	Donnerstag, 11. Dezember 2003  16:30
		/// <summary>
		/// Method writes the Bytes transmited to the PLC.
		/// </summary>
		public static string WriteMessage(byte[] puffer)
		{
			string dataString = "";
			int i;
			System.Globalization.NumberFormatInfo ni = new System.Globalization.NumberFormatInfo();
			ni.CurrencyGroupSeparator = "SEP.";
			ni.CurrencyGroupSizes = new int[]{3,3,3};
			// The dump length comes from the frame header, 2*(byte1 & 0x3F)+3, capped at the array
			// length. Example: {0x01,0x02,0xAA,0xBB,0xCC,0xDD,0xEE} prints "01,02,AA,BB,CC,DD,EE".
			// The array needs at least two elements for the header read.
			int tx_numWords = 2 * ((puffer[1]) & 0x3F) + 3;
			if (tx_numWords > puffer.Length)
				tx_numWords = puffer.Length;
			for (i = 0; i < tx_numWords; i++)
			{
				dataString += puffer[i].ToString("X",ni).PadLeft(2, '0') + ",";
			}
			// Drops the trailing comma left by the loop.
			dataString = dataString.Remove(dataString.Length-1, 1);
			return dataString;
		}

		//	Donnerstag, 11. Dezember 2003  16:30
		/// <summary>
		/// Method writes the Bytes transmited to the PLC.
		/// </summary>
		public static string WriteMessage(byte[] puffer, uint count)
		{
			// An empty result is returned early because removing the trailing comma from an empty
			// string would throw.
			if (count == 0)
				return "";
			string dataString = "";
			int i;
			System.Globalization.NumberFormatInfo ni = new System.Globalization.NumberFormatInfo();
			ni.CurrencyGroupSeparator = "SEP.";
			ni.CurrencyGroupSizes = new int[]{3,3,3};
			for (i = 0; i < count; i++)
			{
				dataString += puffer[i].ToString("X",ni).PadLeft(2, '0') + ",";
			}
			dataString = dataString.Remove(dataString.Length-1, 1);
			return dataString;
		}
	}

	/// <summary>
	/// Decoded controller state. It is refreshed through Aktualisiere or StatusAuswerten and keeps
	/// the previous status words in ExStatus so that newly set error bits can be detected.
	/// </summary>
	public class CPUStatus
	{
		public bool Run;
		public bool Remote;
		public bool KritischerFehler;
		public bool Error;
		public bool KeineVerbindung;
		public bool CommBussy;
		public bool HardwareEinlesenLaeuft;
		public bool PINCodeFehlt;
		public bool NeuerKritischerFehler;
		public bool FlashCRC_Fehler;
		public bool FlashProg_Fehler;

		public SchalterZustaende Schalter;
		public enum SchalterZustaende {Stop, RemoteStop, Run, RemoteRun}

		/// <summary>
		/// One error bit within the 64-bit status formed from four status words, with the resource
		/// key of its text.
		/// </summary>
		public struct CPUFehler
		{
			ulong Maske;
			string ResourceString;
			public bool Kritisch;
			
			public override string  ToString()
			{
				return Form1.res.GetString(ResourceString).Replace("\\n", "\n").Replace("\\r", "\r");
			}

			public bool IsSet(ushort[] CPUStatus)
			{
				// Word 0 fills bits 0–15, word 1 bits 16–31, word 2 bits 32–47 and word 3 bits
				// 48–63. A mask of 1<<8 therefore tests bit 8 of word 0, and (ulong)1<<16<<32
				// tests bit 0 of word 3.
				ulong Status = CPUStatus[0] | (((ulong)CPUStatus[1]) <<16) | (((ulong)CPUStatus[2]) << 32) | ((ulong)CPUStatus[3] << 48); 

				if ((Status & Maske) == 0)
					return false;
				else
					return true;

			}

			public CPUFehler(ulong Maske, string ResourceString)
			{
				this.Maske = Maske;
				this.ResourceString = ResourceString;
				// An error counts as critical when its mask lies in word 3, that is at bit 48 or
				// higher.
				Kritisch = Maske >= (ulong)(1<<16)<<32;	// 48. Bit
			}

			/// <summary>
			/// Liefert die Position des gesetzten Bits der Maske, d.h. die Fehlernummer
			/// </summary>
			public static int GetFehlerNr (CPUFehler err)
			{
				// The bit position equals the error number matched against FehlerInfo[0] in
				// GetStatusText. For example, mask 1<<19 gives 19 and (ulong)1<<16<<32 gives 48.
				return (int) Math.Round (Math.Log (err.Maske, 2));
			}
		}
		/// <summary>
		/// Extra error details read from the CPU. GetStatusText reads index 0 as the error number
		/// and the following indices as case-specific details.
		/// </summary>
		ushort[] FehlerInfo;

		/// <summary>
		/// Table in test order. Entries from 1&lt;&lt;16&lt;&lt;32 upward are critical; the last
		/// two share one text key.
		/// </summary>
		static CPUFehler[] cpuFehler = new CPUFehler [] 
		{
			new CPUFehler(1<<8, "CPUFehlerText0"),
			new CPUFehler(1<<9, "CPUFehlerText1"),
			new CPUFehler(1<<10, "CPUFehlerText2"),
			new CPUFehler(1<<11, "CPUFehlerText3"),
			new CPUFehler(1<<12, "CPUFehlerText4"),
			new CPUFehler(1<<13, "CPUFehlerText5"),
			new CPUFehler(1<<14, "CPUFehlerText6"),
			new CPUFehler(1<<15, "CPUFehlerText7"),
			new CPUFehler(1<<16, "CPUFehlerText8"),
			new CPUFehler(1<<17, "CPUFehlerText20"),
			new CPUFehler(1<<18, "CPUFehlerText21"),

			new CPUFehler(1<<19, "CPUFehlerTextModem"),
			new CPUFehler(1<<20, "CPUFehlerText24V"),
			new CPUFehler(1<<21, "CPUFehlerTextBusStrom"),
			new CPUFehler(1<<22, "CPUFehlerTextTemperatur"),
			new CPUFehler(1<<23, "CPUFehlerTextBadMMCFirmware"),

			new CPUFehler((ulong)1<<16<<32, "CPUFehlerText9"), 
			new CPUFehler((ulong)1<<17<<32, "CPUFehlerText10"), 
			new CPUFehler((ulong)1<<18<<32, "CPUFehlerText11"), 
			new CPUFehler((ulong)1<<19<<32, "CPUFehlerText12"), 
			new CPUFehler((ulong)1<<20<<32, "CPUFehlerText13"), 
			new CPUFehler((ulong)1<<21<<32, "CPUFehlerText14"), 
			new CPUFehler((ulong)1<<22<<32, "CPUFehlerText15"), 
			new CPUFehler((ulong)1<<23<<32, "CPUFehlerText16"), 
			new CPUFehler(((ulong)1<<24<<32), "CPUFehlerText17"),
			new CPUFehler(((ulong)1<<25<<32), "CPUFehlerText18"),
			new CPUFehler(((ulong)1<<26<<32), "CPUFehlerText19"),
			new CPUFehler(((ulong)1<<27<<32), "CPUFehlerText23"),
			new CPUFehler((ulong)1<<28<<32, "CPUFehlerText24"),
			new CPUFehler(((ulong)1<<29<<32), "CPUFehlerText22"),

			new CPUFehler((ulong)1<<30<<32, "CPUFehlerTextX"), 
			new CPUFehler((ulong)1<<31<<32, "CPUFehlerTextX") 
		};



		public CPUStatus Aktualisiere(CPUKommunikation komm)
		{
			return Aktualisiere(komm, true);
		}

		public CPUStatus Aktualisiere(CPUKommunikation komm, bool PINAbfrage)
		{
			// The status words are requested only when error info came back. Otherwise Status
			// stays null and StatusAuswerten marks the CPU as not connected.
			FehlerInfo = komm.GetCPUFehlerInfo();
			ushort[] Status = null;
			if (FehlerInfo !=null)
				Status = komm.GetCPUStatus();

			StatusAuswerten(Status);

			if (PINAbfrage)
			{
				if (PINCodeFehlt)
				{

					Dialoge.PINDialog d = new Dialoge.PINDialog(Form1.res.GetString("txt253"));

					System.Windows.Forms.DialogResult result;
					do
					{
						// Shows the dialog again as long as it is confirmed with OK while PINCode
						// is still -1.
						while (true)
						{
							result = d.ShowDialog(Form1.form);
							if (result != System.Windows.Forms.DialogResult.OK || d.PINCode != -1)
								break;
						}
						if (result == System.Windows.Forms.DialogResult.Cancel)
							return this;
						else
						{
							// A failed send ends the prompt and returns the status as evaluated
							// before the PIN was entered.
							if (!komm.SendPINCode((ushort)d.PINCode))
								return this;
							// neuer Status
							CPUStatus pin = komm.Status.Aktualisiere(komm, false);
							// If the refreshed status still reports a missing PIN, the next dialog
							// is shown with the txt256 prompt instead of txt253.
							if (pin.PINCodeFehlt)
								d = new Dialoge.PINDialog(Form1.res.GetString("txt256"));
						}
					}
					while (PINCodeFehlt);
					
				}
			}
			// The firmware version is fetched only while CU_HauptVersion is still null, so at most
			// once per successful read.
			if (CU_HauptVersion == null)
				komm.GetCPUFirmwareVersion(out CU_HauptVersion, out CU_SubVersion);

			return this;
		}

		public System.Collections.ArrayList Errors = new System.Collections.ArrayList();

		public CPUStatus StatusAuswerten(ushort[] Status)
		{
			// A null array means no connection; all other flags keep their previous values.
			KeineVerbindung = ((Status==null));
			if (Status == null)
				return this;

			Run =       ! (((Status[0] & (1<<0))==0));
			Remote =    ! (((Status[0] & (1<<1))==0));
			// Takes bits 1 and 2 of word 0 as the switch state. Example: 0x0006 gives 3,
			// RemoteRun, and 0x0004 gives 2, Run.
			Schalter =  (SchalterZustaende)((Status[0] >> 1) &3);
			HardwareEinlesenLaeuft = ! (((Status[0] & (1<<3))==0));
			KritischerFehler =    ! (((Status[0] & (1<<4))==0));
			PINCodeFehlt =      ! (((Status[0] & (1<<5))==0));
			FlashProg_Fehler =  ! (((Status[0] & (1<<12))==0));
			FlashCRC_Fehler =   ! (((Status[3] & (1<<8))==0));

			// Prüfen, ob der Status einen Fehler enthält:
			Error = !(((Status[0] & (0xFF<<8))|Status[1]|Status[2]|Status[3])==0);
			Errors.Clear();

			if (Error)
			{
				foreach(CPUFehler e in cpuFehler)
				{
					if (e.IsSet(Status)) 
					{
						Errors.Add(e);
					}
				}
			}

			// Bits set in word 3 now that were clear in the previous call. The flag is raised by
			// new critical bits and cleared only once word 3 is entirely zero.
			ushort neue = (ushort)(Status[3]& ~ExStatus[3]);
			if (neue != 0)
			{
				NeuerKritischerFehler = true;
			}
			else if (Status[3] == 0)
			{
				NeuerKritischerFehler = false;
			}
			bool CU_Log_Fehler = false;
			for (int i = 0; i < ExStatus.Length; i++)
			{
				// Rewrites ExStatus in place as "set now, clear before". Example: previous 0x0100
				// and now 0x0300 give 0x0200, and only that bit is logged.
				ExStatus[i] = (ushort)(Status[i] & ~ExStatus[i]);
				CU_Log_Fehler |= (ExStatus[i] > 0);
			}
			
			if (CU_Log_Fehler)
			{
				// Appends one dated line per newly set error to CPUErrorLog.txt in the application
				// start folder.
				using (System.IO.StreamWriter sw = new StreamWriter(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "CPUErrorLog.txt"), true))
				{
					foreach(CPUFehler e in cpuFehler)
					{
						if (e.IsSet(ExStatus))
							sw.WriteLine(System.DateTime.Now.ToString() + " " + e);
					}
				}
			}
			// ExStatus is overwritten with the current words, ready for the comparison on the next
			// call.
			Status.CopyTo(ExStatus, 0);

			return this;
		}

		public override string  ToString()
		{
			// Returns "no connection" text, or Run/Stop with an optional critical-error note.
			string ausgabe = "";

			if (KeineVerbindung)
			{
				ausgabe += Form1.res.GetString("txt10");
			}
			else
			{
				if (Run)
					ausgabe += "Run";
				else
					ausgabe += "Stop";
				if (KritischerFehler)
					ausgabe += "      " + Form1.res.GetString("txt215");
			}
			return ausgabe;
		}

		public string ErrorsToString()
		{
			string ausgabe = "";
			if (Error)
			{
				ausgabe += "      " + Form1.res.GetString("txt126");

				// Each error text is followed by a newline; the list stays empty when Error is
				// false.
				foreach(CPUFehler e in Errors)
				{
					ausgabe += e.ToString() + "\n";
				}
			}
			return ausgabe;
		}

		public string GetStatusText()
		{
			string ausgabe = "";
			if (Error)
			{
				string langtext = "";

				// The for-step appends langtext, so every continue in the switch below still adds
				// that error's text, including any details added before the continue.
				for (System.Collections.IEnumerator en = Errors.GetEnumerator(); en.MoveNext(); ausgabe += langtext)
				{
					CPUFehler e = (CPUFehler)en.Current;
					
					ausgabe += "- ";
					if (e.Kritisch)
						ausgabe += Form1.res.GetString("txt217") + " : ";
					langtext = e.ToString()+ "\r\n";

					// Details are added only for the error whose bit position equals
					// FehlerInfo[0]; all other errors show their plain text.
					if (FehlerInfo != null && CPUFehler.GetFehlerNr(e) == FehlerInfo[0])
					{
						switch (FehlerInfo[0])
						{
							case 16:	// Falsches Modul
								continue;
							case 17:	// Firmware Modul
								continue;
							case 51:	// Daten > 20kB
								continue;
							case 52:	// Modem
								continue;
							case 56:		// CAN Node Bundle
								continue;
							case 57:
								continue;	// Feldbus-Ctrler
							case 58:	
								continue;	// Lüfter
							case 18:	// Fehler im Operator
								ProgrammSpace.IOperator op = ProgrammSpace.OperatorList.GetOperator(FehlerInfo[2]);
								if (op == null) continue;
								langtext += 
									"       ( " +
									Form1.res.GetString("txt54") +
									": "+
									op.GetName() +
									",   Index: " + 
									FehlerInfo[1].ToString () + 
									" )\r\n";
								continue;
							case 19:	//Modem mit Fehler
								langtext += "       ( ";
								// The detail word is read as signed, so 0xFFFF appears as -1 (Time
								// Out).
								switch((short)(FehlerInfo[1]))
								{
									case -1:
										langtext += "Time Out - ";
										break;
									case -2:
										langtext += "Modem Used - ";
										break;
									case -3:
										langtext += "\"ERROR\" - ";
										break;
									case -4:
										langtext += "\"NO CARRIER\" - ";
										break;
									case -5:
										langtext += Form1.res.GetString("txt273").Replace("\\n", "\n") + " - ";
										break;
									case -6:
										langtext += string.Format(Form1.res.GetString("txt272").Replace("\\n", "\n"), (short)FehlerInfo[3]) + " - ";
										break;
									case -100:
										langtext += "Modem driver error - " ;
										break;
								}

								// FehlerInfo[2] names the modem routine that failed, either 1 or
								// 2.
								switch ((ushort)FehlerInfo[2])
								{
									case 1:
										langtext += ("ModemInit()");
										break;
									case 2:
										langtext += ("ModemSendeSMS()");
										break;
								}
								langtext += " )\r\n";
								continue;
							case 20:	// 24V
								// The raw value is divided by 1000 for the text's placeholder.
								// Example: 24100 appears as 24.1.
								langtext = string.Format(langtext.Replace("\\n", "\n"), ((float)(FehlerInfo[1])/1000));
								continue;
							case 21:	// Strom
								// A positive FehlerInfo[1] picks the local bus text, and zero
								// picks the remote bus text. The value in FehlerInfo[2] is scaled
								// by 1/1000.
								string bus = (FehlerInfo[1]>0)?Form1.res.GetString("StromLokalerBus"):Form1.res.GetString("StromFernbus");
								langtext = string.Format(langtext.Replace("\\n", "\n"), bus, ((float)(FehlerInfo[2])/1000));
								continue;
							case 22:	// Temperatur
								langtext = string.Format(langtext.Replace("\\n", "\n"), ((float)(FehlerInfo[1])/1000));
								continue;

							case 49:
							case 50:
								langtext = 
									"       ( " +
									Form1.res.GetString("txt54") +
									": ???  ,   Index: " + 
									FehlerInfo[1].ToString () + 
									" )\r\n";
								continue;
							case 13:
								string modName;
								try
								{
									modName = GetModulText();
								}
								catch (HardwareSpace.ModulList.GetModulException exc)
								{
									langtext += exc.Message;
									continue;
								}
								// The code is built from two words, low word in [3] and high word
								// in [4]. Example: 0x1234 and 0x0001 print as 11234.
								uint FehlerNr = FehlerInfo[3] + ((uint)FehlerInfo[4]<<16);
								langtext += "Fehlercode:" + FehlerNr.ToString("X") + "\r\n";
								continue;
							case 14:
							try
							{
								modName = GetModulText();
							}
							catch (HardwareSpace.ModulList.GetModulException exc)
							{
								langtext += exc.Message;
								continue;
							}
								FehlerNr = FehlerInfo[3] + ((uint)FehlerInfo[4]<<16);
								langtext += "Fehlercode:" + FehlerNr.ToString("X") + "\r\n";
								continue;

							case 15:
							case 48:
							case 54:
							case 55:
								// For error 54 with detail 2 in FehlerInfo[4], the base text is
								// replaced by CPUFehlerText15b before the module text is added.
								if (FehlerInfo[0] == 54 && FehlerInfo[4] == 2)
								{
									langtext = Form1.res.GetString("CPUFehlerText15b") + "\r\n";
								}
								try
								{
									// Text & Verkabelung auslesen
									string ModText = GetModulText();
									// Trailing CR and LF characters are trimmed so the module line
									// continues directly after the error text.
									langtext = langtext.TrimEnd("\r\n".ToCharArray()) + ModText;
								}
								catch (HardwareSpace.ModulList.GetModulException exc)
								{
									langtext += exc.Message;
								}
								break;
							case 53:
								langtext += string.Format(Form1.res.GetString("txt317").Replace("\\n", "\n"), 
									FehlerInfo[1]); // Kanal
								break;
							case 59:
								try
								{
									HardwareSpace.IModul mod = HardwareSpace.ModulList.GetModul((ushort)FehlerInfo[1], (ushort)FehlerInfo[2]);
									// Group 20 modules get a text built from the two fieldbus
									// types in FehlerInfo[5] and [4]. Other modules are named by
									// the operand at index FehlerInfo[3]. Any failure yields "?".
									if (mod.GetGruppe() == 20)
									{
										// Dieser Fehler tritt beim Laden eines Projektes auf, wenn der G2F20 falsch initialisiert wurde
										// Der Modultext kann dann nicht abgerufen werden, da das Modul ungültig ist
										langtext = string.Format( Form1.res.GetString("CPUFehlerText23f").Replace("\\n", "\n"),
											(HardwareSpace.G2FBC.FeldbusTyp) FehlerInfo[5],
											(HardwareSpace.G2FBC.FeldbusTyp) FehlerInfo[4]);
										
										modName = mod.GetText(true);
									}
									else
									{
										// Kein G2F20 wie erwartet
										modName = mod.GetOperand(FehlerInfo[3]).GetTreeItemText();
									}
								}
								catch
								{
									modName = "?";
								}
								langtext += string.Format("       ( Modul: {0} )\r\n", modName);

								break;
						}
					}
				}

			}
			else
				ausgabe = Form1.res.GetString("txt216");

			return ausgabe;
		}

		/// <summary>
		/// Looks up the module by group FehlerInfo[1] and position FehlerInfo[2]. GetModulException
		/// is passed on to the caller, while any other failure yields "?".
		/// </summary>
		string GetModulText()
		{
			HardwareSpace.IModul mod;
			string modName;
			try
			{
				//Die Clientansicht muss über Gruppe und Positon (nicht über BUS und Adresse) abgerufen werden,
				//da vor den Kanälen / Unirs oft nur Gruppe u. Position bekannt sind.
				mod = HardwareSpace.ModulList.GetModul((ushort)FehlerInfo[1], (ushort)FehlerInfo[2]);
				modName = mod.GetText(true);
			}
			catch (HardwareSpace.ModulList.GetModulException exc)
			{
				throw exc;
			}
			catch
			{
				// Modul nicht bekannt. Vielleich inkompatibel
				modName = "?";
			}
			// The result is an indented "( Modul: name )" line ending in CRLF.
			modName = "       ( Modul: " + modName + " )\r\n";
			return modName;
		}

		// Das Steht in der CU_Flash
		public uint? CU_HauptVersion = null;
		public uint? CU_SubVersion = null;

		/// <summary>
		/// Previous status words, four like the CPU status. StatusAuswerten uses this array as
		/// scratch space and then refills it with the current status.
		/// </summary>
		protected ushort[] ExStatus = new ushort[4];
	}

	/// <summary>
	/// Both methods have empty bodies, so the diagnostic strings passed to them produce no output.
	/// </summary>
	public class Dbg
	{
		public static void WriteLine(string s)
		{
		}

		public static void Write(string s)
		{
		}
	}
}
