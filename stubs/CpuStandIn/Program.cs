// Stand-in for the WatchDog PRO CPU (a device), written from the editor's CpuComm code (Komm.cs, TCPIPComm.cs,
// RS232Comm.cs): listens on 127.0.0.1:<port>, keeps one word array per array code (FeldTyp) and answers each frame
// with the editor's own frame check (CRC.cs, linked). Run, Stop, Reset, PIN and the hardware scan act on the arrays;
// --fehler N sets CPU error N (status bit N), the process image holds sample measured values for the CPU values dialog.
// ForceArray (code 10), as the editor writes it in Online mode: word 0 = number of entries, then per forced operand
// 4 words: target (32 bit, low word first: an input/output as its PA word PAIndex + 2 * WertIndex, a merker as
// 0x10000 | merker index) and value (standard float, low word first). The stand-in keeps the array and reports the
// forced values in the PA and merkers it is read from.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using EvtaVel.CpuComm;

static class CpuStandIn
{
	// Array codes (CPUKommunikation.FeldTyp)
	const int PINCode = 1, CPUBefehl = 2, DatumZeit = 3, Merker = 6, PA = 7, FehlerInfo = 9, ForceArray = 10, PAModule = 15, Status = 17, SerienNr = 23;
	const int MAX_DATA_WORDS = 24;

	static Dictionary<int, ushort[]> felder = new Dictionary<int, ushort[]>();
	static List<ushort> modulListe = new List<ushort>();
	static int pin = -1;
	static DateTime scanEnde = DateTime.MaxValue;
	static int fehler = -1;

	static void Main(string[] args)
	{
		int port = 5000;
		ushort cpuVersion = 0;
		List<ushort> module = new List<ushort>();
		for (int i = 0; i < args.Length; i++)
			switch (args[i])
			{
				case "--cpu": cpuVersion = Zahl(args[++i]); break;
				case "--pin": pin = Zahl(args[++i]); break;
				case "--fehler": fehler = int.Parse(args[++i]); break;
				case "--module":
					foreach (string m in args[++i].Split(','))
					{
						string[] gv = m.Split(':');
						module.Add(Zahl(gv[0]));
						module.Add(gv.Length > 1 ? Zahl(gv[1]) : (ushort)0);
					}
					break;
				default: port = int.Parse(args[i]); break;
			}
		// Modulliste wie BenötigteModule: (GrID, Version)-Paare, die CPU (GrID 1) zuerst, 0-terminiert
		modulListe.Add(1);
		modulListe.Add(cpuVersion);
		modulListe.AddRange(module);
		Feld(Status, 4)[0] = (ushort)(pin >= 0 ? 0x22 : 0x02);	// Remote, Stop; PIN fehlt, wenn einer gesetzt ist
		Feld(PA, 16)[1] = cpuVersion;
		Feld(PA, 16)[4] = 0x0200;	// Firmware-Hauptversion 2
		Feld(FehlerInfo, 6);
		if (fehler >= 0)
		{
			// Fehlernummer = Bit im 64-Bit-Status; ab Bit 48 kritisch (S0.4)
			Feld(Status, 4)[fehler / 16] |= (ushort)(1 << fehler % 16);
			if (fehler >= 48) Feld(Status, 4)[0] |= 0x10;
			Feld(FehlerInfo, 6)[0] = (ushort)fehler;
		}
		// Messwerte der CPU als StdFloat (Mantisse << 16 | Exponent << 8): Temperatur 25,0 °C, Ströme 0,12 A,
		// Vcc 24,0 V, Vbat 3,0 V (Wertindex 8..12 ab PA-Wort 16); Zykluszeiten 1,5 / 3,2 / 1,8 ms
		ushort[] pa = Feld(PA, 52);
		ushort[] werte = { 250, 12, 12, 240, 30 };
		for (int i = 0; i < werte.Length; i++)
		{
			pa[16 + 2 * i] = (ushort)(werte[i] == 12 ? 0xFE00 : 0xFF00);
			pa[17 + 2 * i] = werte[i];
		}
		pa[40] = 15; pa[41] = 32; pa[42] = 18;
		Feld(SerienNr, 4)[0] = 0x2D2;	// Seriennummer 1234567890 = 0x499602D2
		Feld(SerienNr, 4)[1] = 0x4996;

		TcpListener server = new TcpListener(IPAddress.Loopback, port);
		server.Start();
		Console.WriteLine("CPU-Stand-in auf 127.0.0.1:" + port);
		while (true)
			using (TcpClient client = server.AcceptTcpClient())
			{
				Console.WriteLine("Verbunden: " + client.Client.RemoteEndPoint);
				try { Bedienen(client.GetStream()); }
				catch (IOException) { }
				Console.WriteLine("Getrennt.");
			}
	}

	static ushort Zahl(string s)
	{
		return s.StartsWith("0x") ? Convert.ToUInt16(s.Substring(2), 16) : ushort.Parse(s);
	}

	static ushort[] Feld(int typ, int länge)
	{
		ushort[] f;
		if (!felder.TryGetValue(typ, out f)) f = new ushort[0];
		if (f.Length < länge) Array.Resize(ref f, länge);
		return felder[typ] = f;
	}

	static bool Lesen(Stream s, byte[] puffer, int ab, int anzahl)
	{
		for (int n; anzahl > 0; ab += n, anzahl -= n)
			if ((n = s.Read(puffer, ab, anzahl)) <= 0) return false;
		return true;
	}

	static void Bedienen(Stream s)
	{
		byte[] rx = new byte[100];
		while (Lesen(s, rx, 0, 2))
		{
			// wie die Empfänger des Editors: unpassende Länge => byteweise neu synchronisieren
			while ((rx[1] & 0x3F) < 2 || (rx[1] & 0x3F) > 27)
			{
				rx[0] = rx[1];
				if (!Lesen(s, rx, 1, 1)) return;
			}
			if (!Lesen(s, rx, 2, 2 * (rx[1] & 0x3F) + 1)) return;
			if (CRC.FehlerPrüfen(rx, CRC.GetIndex(rx)).errorState != CommERROR.ERRORs.OK)
			{
				Console.WriteLine("Prüfsumme falsch: " + BitConverter.ToString(rx, 0, 2 * (rx[1] & 0x3F) + 3));
				continue;
			}
			byte[] tx = Antwort(rx);
			CRC.CRCsGenerieren(tx);
			s.Write(tx, 0, 2 * tx[1] + 3);
		}
	}

	static byte[] Antwort(byte[] rx)
	{
		int typ = rx[0] & 0x7F, index = CRC.GetIndex(rx);
		byte[] tx = new byte[100];
		tx[0] = rx[0];
		tx[2] = rx[2];
		tx[3] = rx[3];
		tx[1] = 2;
		if ((rx[0] & 0x80) != 0)
		{
			int n = CRC.GetDataLength(rx);
			ushort[] f = Feld(typ, index + n);
			for (int i = 0; i < n; i++)
				f[index + i] = (ushort)(rx[4 + 2 * i] | rx[5 + 2 * i] << 8);
			if (index == 0) Console.WriteLine("Feld " + typ + " wird geschrieben");
			if (typ == CPUBefehl) Befehl(f[0]);
			if (typ == PINCode) PIN(f[0]);
			if (typ == ForceArray && index + n >= 1 + 4 * f[0])
			{
				string text = "Forcewerte:";
				for (int e = 1; e < 1 + 4 * f[0]; e += 4)
					text += " " + (f[e + 1] == 0 ? "PA-Wort " : "Merker ") + f[e] + " = 0x" + (f[e + 3] << 16 | f[e + 2]).ToString("X8");
				Console.WriteLine(text);
			}
			return tx;
		}
		if (DateTime.Now >= scanEnde)
		{
			// Hardware-Scan fertig: gefundene Module eintragen
			ushort[] pm = Feld(PAModule, 400);
			Array.Clear(pm, 0, pm.Length);
			modulListe.CopyTo(pm);
			Feld(Status, 4)[0] &= 0xFFF7;
			scanEnde = DateTime.MaxValue;
		}
		if (typ == DatumZeit)
		{
			DateTime t = DateTime.Now;
			ushort[] d = Feld(DatumZeit, 4);
			d[0] = (ushort)(t.Year - 2000);
			d[1] = (ushort)(t.Month << 8 | t.Day);
			d[2] = (ushort)t.Hour;
			d[3] = (ushort)(t.Minute << 8 | t.Second);
		}
		ushort[] w = (ushort[])Feld(typ, index + MAX_DATA_WORDS).Clone();
		// geforcte Werte überdecken PA und Merker
		ushort[] force = Feld(ForceArray, 1);
		force = Feld(ForceArray, 1 + 4 * force[0]);
		for (int e = 1; e < 1 + 4 * force[0]; e += 4)
		{
			int wort = force[e + 1] == 0 ? force[e] : 2 * force[e];
			if (typ == (force[e + 1] == 0 ? PA : Merker))
			{
				if (w.Length < wort + 2) Array.Resize(ref w, wort + 2);
				w[wort] = force[e + 2];
				w[wort + 1] = force[e + 3];
			}
		}
		for (int i = 0; i < MAX_DATA_WORDS; i++)
		{
			tx[4 + 2 * i] = (byte)w[index + i];
			tx[5 + 2 * i] = (byte)(w[index + i] >> 8);
		}
		tx[1] = MAX_DATA_WORDS + 2;
		return tx;
	}

	// CPUBefehl: 1 Run, 2 Stop, 4 Reset, 16 Hardware einlesen
	static void Befehl(ushort befehl)
	{
		ushort[] status = Feld(Status, 4);
		Console.WriteLine("Befehl " + befehl);
		switch (befehl)
		{
			case 1: status[0] |= 5; break;	// Run und Schalter auf Run (CPUStatus: Schalter = Bit 1..2)
			case 2: status[0] &= 0xFFFA; break;
			case 4:
				// Neustart: Fehler, Fehlerinfo und Merker gelöscht
				status[0] &= 0x00E7;
				status[1] = status[2] = status[3] = 0;
				Array.Clear(Feld(FehlerInfo, 6), 0, 6);
				Array.Clear(Feld(Merker, 0), 0, Feld(Merker, 0).Length);
				break;
			case 16:
				status[0] |= 8;
				scanEnde = DateTime.Now.AddSeconds(1);
				break;
		}
	}

	// [pin] schaltet frei, [pin | 0x8000] setzt einen neuen PIN
	static void PIN(ushort wert)
	{
		if ((wert & 0x8000) != 0) pin = wert & 0x7FFF;
		else if (wert != pin) return;
		Feld(Status, 4)[0] &= 0xFFDF;
	}
}

namespace EvtaVel.CpuComm
{
	// Nur was das verlinkte CRC.cs vom CommERROR des Editors braucht (dieser steht in TCPIPComm.cs mit Form1 & Co.).
	public class CommERROR
	{
		public enum ERRORs { OK, ErrorOnOpen, CRCFehler, TimeOut, IDFehlerFlag, IndexFehler, LängeFalsch, Bussy, LowLevel }
		public ERRORs errorState;
		public CommERROR(ERRORs err) { errorState = err; }
		public CommERROR(ERRORs err, byte[] txArray, byte[] rxArray) { errorState = err; }
	}
}
