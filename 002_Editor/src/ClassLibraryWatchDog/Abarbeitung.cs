using System;
using ProgrammSpace;

namespace EvtaVel
{
	/// <summary>
	/// Nachbildung der CPU-Firmware: Standardfloat-Arithmetik, Tabellen der Firmware und der Speicher der
	/// Simulation. Standardfloat: Bit 31..16 Mantisse (short), Bit 15..8 Zehnerexponent (sbyte), Bit 7..0 = 0;
	/// normiert ist 3276 < |Mantisse| <= 32760, Exponent 0x7F heißt Überlauf (MaxNr).
	/// </summary>
	public static partial class Abarbeitung
	{
		#region Speicher der Simulation
		// wie kompiliert in die CPU geladen (der Programmzyklus schreibt Werte, Merker und Timer)
		public static ushort[] PA = new ushort[0x10000];
		public static ushort[] Programm = new ushort[0x10000];
		public static uint[] Konstanten = new uint[0x10000];
		// Standardfloats: Merker je WertIndex, Ein-/Ausgänge je PAIndex des Moduls + WertIndex
		public static uint[] Merker = new uint[0x10000];
		public static uint[] Werte = new uint[0x10000];
		// Timer in 0,1 s
		public static uint[] Timerwerte = new uint[0x10000];

		/// <summary>
		/// Neustart: Merker ab nrHaftmerker, Ein-/Ausgänge und Timer auf 0; die Haftmerker davor bleiben
		/// </summary>
		public static void ProgrammReset(ushort nrHaftmerker)
		{
			Array.Clear(Merker, nrHaftmerker, Merker.Length - nrHaftmerker);
			Array.Clear(Werte, 0, Werte.Length);
			Array.Clear(Timerwerte, 0, Timerwerte.Length);
			Array.Clear(Zustand, 0, Zustand.Length);
		}

		public static uint GetMerkerValue(ushort wertIndex)
		{
			return Merker[wertIndex];
		}

		public static uint GetHardwareValue(ushort paIndex, ushort wertIndex)
		{
			return Werte[paIndex + wertIndex];
		}

		public static void SetHardwareValue(uint stdFloat, ushort paIndex, ushort wertIndex)
		{
			Werte[paIndex + wertIndex] = stdFloat;
		}

		/// <summary>
		/// Ausgangswert, auf min..max begrenzt
		/// </summary>
		public static uint T0GetDCAusgang(uint min, uint max, ushort paIndex, ushort wertIndex)
		{
			uint wert = GetHardwareValue(paIndex, wertIndex);
			return StdKleiner(wert, min) ? min : StdGroesser(wert, max) ? max : wert;
		}

		/// <summary>
		/// Messwert der CPU aus ihrem PA: Standardfloat in den Worten 2*wertIndex (low) und 2*wertIndex+1
		/// </summary>
		public static GFloat T0GetValueDirect(ushort[] pa, int offset, ushort wertIndex)
		{
			return (GFloat)Helpers.ToUInt32(pa[offset + 2 * wertIndex + 1], pa[offset + 2 * wertIndex]);
		}

		public static short ReadInt16FromProg(int pos)
		{
			return (short)Programm[pos];
		}

		public static uint ReadTimerValue(int index)
		{
			return Timerwerte[index];
		}
		#endregion

		#region Tabellen der Firmware
		/// <summary>
		/// Arbeitsworte, die die Firmware hinter den Parametern eines Operators braucht
		/// </summary>
		public static int GetNrEmptyWords(ushort id)
		{
			switch (id)
			{
				case 21: return 37;	// Anlaufüberwachung: [11] Konfig, [12] Konstantenindex, [18] Abtastindex, [19] Aufzeichnung, 14 Messpunkte zu 2 Worten
				case 22: case 23: case 24: case 25: case 26: return 2;	// Zeitrelais: [18] Timer
				case 27: return 1;	// Counter: [14] Flanke
				case 29: return 5;	// Betriebszeit: [15] Merker
				case 30: return 3;	// Zeitschaltuhr: [5..7]
				case 31: case 32: case 35: case 38: return 1;	// Jump [8] Versatz, While [5], WhileEnd [2], Flanke [8]
				case 34: return 2;	// Datenlogger: [11] Text, [12] Flanke
				case 48: return 3;	// PCounter: [14] Flanke, [16] Merker
				default: return 0;
			}
		}

		// je Modulgruppe (0 CPU, 1 HSB-Test, 2 G2AM, 3 G2DI, 4 G2DO, 6 G2CI, 8 G2TI, 9 G2PI, 10 G2JI, 11 G2UI, 12 G2II, 14 G2BI, 20 G2FBC)
		private static readonly int[] PALänge = { 52, 22, 36, 23, 4, 0, 35, 0, 24, 22, 25, 28, 28, 0, 30, 0, 0, 0, 0, 0, 131 };
		private static readonly int[] KonfigLänge = { 3, 0, 21, 1, 0, 0, 3, 0, 1, 1, 3, 5, 5, 0, 3, 0, 0, 0, 0, 0, 86 };

		public static int GetPALength(ushort gruppe, int anzahl)
		{
			return PALänge[gruppe] * anzahl;
		}

		public static int GetModulKonfigLength(ushort gruppe)
		{
			return KonfigLänge[gruppe];
		}
		#endregion

		#region Standardfloat
		public static uint StdADD(uint a, uint b)
		{
			return Add(M(a), E(a), M(b), E(b));
		}

		public static uint StdSUB(uint a, uint b)
		{
			return Add(M(a), E(a), -M(b), E(b));
		}

		public static uint StdMUL(uint a, uint b)
		{
			return Norm(M(a) * M(b), E(a) + E(b));
		}

		/// <summary>
		/// Division durch 0 ergibt MaxNr mit dem Vorzeichen des Dividenden
		/// </summary>
		public static uint StdDIV(uint a, uint b)
		{
			if (M(b) == 0)
				return M(a) < 0 ? GFloat.MAXNEGNR : GFloat.MAXNR;
			return Norm(M(a) * 1000000000000 / M(b), E(a) - E(b) - 12);
		}

		public static bool StdGroesser(uint a, uint b)
		{
			return (int)StdSUB(a, b) > 0;
		}

		public static bool StdKleiner(uint a, uint b)
		{
			return (int)StdSUB(a, b) < 0;
		}

		/// <summary>
		/// GAMMA-Faktor der Module: Low-Byte Mantisse, High-Byte e, Wert = Mantisse * 10^(19 - e)
		/// (z.B. 4708 = 0x1264 = 1000)
		/// </summary>
		public static uint GAMMAFaktorToStdFloat(short faktor)
		{
			return Norm(faktor & 0xFF, 19 - (faktor >> 8));
		}

		private static long M(uint x)
		{
			return (short)(x >> 16);
		}

		private static int E(uint x)
		{
			return (sbyte)(x >> 8);
		}

		private static uint Add(long ma, int ea, long mb, int eb)
		{
			if (ma == 0 || mb == 0)
				return ma == 0 ? Norm(mb, eb) : Norm(ma, ea);
			if (ea < eb)
				return Add(mb, eb, ma, ea);
			if (ea - eb > 14)
				return Norm(ma, ea);
			for (; ea > eb; ea--)
				ma *= 10;
			return Norm(ma + mb, eb);
		}

		/// <summary>
		/// normiert m * 10^e wie die Firmware (gerundet); zu groß wird MaxNr, zu klein 0
		/// </summary>
		private static uint Norm(long m, int e)
		{
			long rest = 0;
			for (; m > 32760 || m < -32760; e++)
			{
				rest = m % 10;
				m /= 10;
			}
			m += rest / 5;
			for (; m != 0 && m >= -3276 && m <= 3276; e--)
				m *= 10;
			if (m == 0 || e < -128)
				return 0;
			if (e > 126)
				return m > 0 ? GFloat.MAXNR : GFloat.MAXNEGNR;
			return (uint)(m << 16) | (uint)((e & 0xFF) << 8);
		}
		#endregion
	}
}
