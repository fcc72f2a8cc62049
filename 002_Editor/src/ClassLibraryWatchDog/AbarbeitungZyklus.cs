using System;
using System.Collections.Generic;
using ProgrammSpace;

namespace EvtaVel
{
	/// <summary>
	/// Der Programmzyklus der Simulation: arbeitet die Operatorblöcke im Programm ab wie die Firmware.
	/// </summary>
	public static partial class Abarbeitung
	{
		/// <summary>
		/// Geforcte Ziele, die der Zyklus nicht beschreibt: Ein-/Ausgänge als PAIndex + WertIndex, Merker als 0x10000 | WertIndex
		/// </summary>
		public static readonly HashSet<int> Geforct = new HashSet<int>();

		// Zustand der Operatoren (letzter Eingang, Zeiten, Integral ...) ab ihrer Position im Programm
		static decimal[] Zustand = new decimal[0x10000];

		// Abtastzeitpunkte der Anlaufüberwachung in s (StartanlaufDialog)
		static readonly decimal[] Abtastpunkte = { 0.0m, 1.0m, 1.5m, 2.2m, 3.4m, 5.0m, 7.6m, 11.4m, 17.1m, 25.6m, 38.4m, 57.7m, 86.5m, 130.0m };

		/// <summary>
		/// Lädt die Felder aus Kompilieren in die Simulation und gibt jedem Zeitrelais seinen Timer ([18])
		/// </summary>
		public static void ProgrammLaden(ushort[] prozessAbbild, ushort[] programm, uint[] konstanten)
		{
			prozessAbbild.CopyTo(PA, 0);
			programm.CopyTo(Programm, 0);
			konstanten.CopyTo(Konstanten, 0);
			Array.Clear(Zustand, 0, Zustand.Length);
			ushort timer = 0;
			for (int pos = 0; Programm[pos] != 0; pos += Länge(pos))
				if ((Programm[pos] & 0x3F) >= 22 && (Programm[pos] & 0x3F) <= 26)
					Programm[pos + 18] = timer++;
		}

		/// <summary>
		/// Ein Programmzyklus
		/// </summary>
		/// <param name="ms">seit dem letzten Zyklus vergangene Zeit</param>
		/// <param name="uhrzeit">Uhr der CPU (Zeitschaltuhr)</param>
		public static void Zyklus(int ms, DateTime uhrzeit)
		{
			decimal[] z = Zustand;
			for (int pos = 0; Programm[pos] != 0; )
			{
				int id = Programm[pos] & 0x3F, nOut = Programm[pos] >> 6 & 0x1F, nIn = Programm[pos] >> 11;
				int a = pos + 2, e = a + 3 * nOut, weiter = pos + Länge(pos);
				uint x = nIn > 0 ? Lesen(e) : 0;
				bool b = nIn > 0 && Bit(e);
				switch (id)
				{
					case 0:
						for (int i = 0; i < nOut; i++)
							Schreiben(a + 3 * i, x);
						break;
					case 1: case 2: case 3: case 4: case 5: case 6:
					{
						bool g = StdGroesser(x, Lesen(e + 3)), k = StdKleiner(x, Lesen(e + 3));
						Bit(a, id == 1 ? !g && !k : id == 2 ? g || k : id == 3 ? g : id == 4 ? !k : id == 5 ? k : !g);
						break;
					}
					case 7: case 8: case 9:	// Over, Under, Window (meldet: im Fenster): Eingang, Max/Min, Min/Max, Delay, Start, Freigabe
					{
						uint g1 = Lesen(e + 3), g2 = Lesen(e + 6);
						bool melden = id == 7 ? StdGroesser(x, g1) : id == 8 ? StdKleiner(x, g1) : !StdKleiner(x, g1) && !StdGroesser(x, g2);
						bool zurück = id == 9 || !Da(e + 6) ? !melden : id == 7 ? StdKleiner(x, g2) : StdGroesser(x, g2);
						if (Da(e + 15) && !Bit(e + 15))
							z[pos] = z[pos + 1] = z[pos + 2] = 0;
						else
						{
							z[pos + 1] = melden ? z[pos + 1] + ms : 0;
							z[pos + 2] += ms;
							if (zurück)
								z[pos] = 0;
							else if (melden && z[pos + 1] >= Ms(e + 9) && z[pos + 2] >= Ms(e + 12))
								z[pos] = 1;
						}
						Bit(a, z[pos] != 0);
						break;
					}
					case 10: case 11: case 12:
					{
						int n = 0;
						for (int i = 0; i < nIn; i++)
							if (Bit(e + 3 * i))
								n++;
						Bit(a, id == 10 ? n == nIn : id == 11 ? n > 0 : n % 2 == 1);
						break;
					}
					case 13:
						Bit(a, !b);
						break;
					case 14: case 15: case 16: case 17: case 36: case 37:
						for (int i = 1; i < nIn; i++)
						{
							uint y = Lesen(e + 3 * i);
							x = id == 14 ? StdADD(x, y) : id == 15 ? StdSUB(x, y) : id == 16 ? StdMUL(x, y) : id == 17 ? StdDIV(x, y)
								: (id == 36 ? StdKleiner(y, x) : StdGroesser(y, x)) ? y : x;
						}
						Schreiben(a, x);
						break;
					case 18: case 19:	// INC/DEC: Ein-/Ausgang, Freigabe
						if (Bit(e + 3))
							Schreiben(e, id == 18 ? StdADD(x, GFloat.STDEINS) : StdSUB(x, GFloat.STDEINS));
						break;
					case 20:	// Mux: Select, x, y
						Schreiben(a, Lesen(b ? e + 6 : e + 3));
						break;
					case 21:	// Anlaufüberwachung: Eingang, Start; [12] Konstanten: Intervall, Fensterbeginn, 6 x Min/Max
					{
						int k = Programm[pos + 12];
						bool start = Bit(e + 3);
						if (start && z[pos + 2] == 0)
						{
							z[pos] = z[pos + 1] = 0;
							Programm[pos + 18] = 0;
						}
						z[pos + 2] = Programm[pos + 19] = (ushort)(start ? 1 : 0);
						if (start)
						{
							decimal t = z[pos] += ms / 1000m;
							int i = t >= D(Konstanten[k + 1]) ? 5 : Math.Min((int)(t / D(Konstanten[k])) - 1, 4);
							if (i >= 0 && (StdKleiner(x, Konstanten[k + 2 + 2 * i]) || StdGroesser(x, Konstanten[k + 3 + 2 * i])))
								z[pos + 1] = 1;
							int n = Programm[pos + 18], p = weiter - 28 + 2 * n;
							if (n < 14 && t >= Abtastpunkte[n])
							{
								uint wert = (uint)(int)Math.Round(D(x));
								Programm[p] = Helpers.Low(wert);
								Programm[p + 1] = Helpers.High(wert);
								Programm[pos + 18]++;
							}
						}
						else
							z[pos + 1] = 0;
						Bit(a, (z[pos + 1] != 0) != ((Programm[pos + 11] & 0x8000) != 0));
						break;
					}
					case 22: case 23: case 24: case 25: case 26:	// R, E, We, Wa, Ip: Zeit (Ip: Pause, Puls), Eingang, Halt, Reset
					{
						bool ein = Bit(e + 3), alt = z[pos] != 0, q = z[pos + 1] != 0;
						decimal rest = Bit(e + 6) ? z[pos + 2] : Math.Max(0, z[pos + 2] - ms);
						if (id == 22 && (ein || alt) || id == 23 && (!ein || !alt) || id == 24 && ein && !alt || id == 25 && !ein && alt)
							rest = Ms(e);
						if (id == 26 && rest == 0)
							rest = (q = !q) ? Ms(e + 3) : Ms(e);
						q = id == 22 ? ein || rest > 0 : id == 23 ? ein && rest == 0 : id == 24 ? ein && rest > 0 : id == 25 ? !ein && rest > 0 : q;
						if (Bit(e + 9))
						{
							q = false;
							rest = id == 23 ? Ms(e) : 0;
						}
						z[pos] = ein ? 1 : 0;
						z[pos + 1] = q ? 1 : 0;
						z[pos + 2] = rest;
						Timerwerte[Programm[pos + 18]] = (uint)Math.Ceiling(rest / 100);
						Bit(a, q);
						break;
					}
					case 27: case 48:	// Counter, PCounter (Wert im Haftmerker [16]): Eingang (Flanke [14]), Richtung, Reset
					{
						uint n = id == 27 ? Lesen(a) : Merker[Programm[pos + 16]];
						if (Flanke(Programm[pos + 14], z[pos] != 0, b))
							n = !Bit(e + 3) ? StdADD(n, GFloat.STDEINS) : StdGroesser(n, 0) ? StdSUB(n, GFloat.STDEINS) : 0;
						if (Bit(e + 6))
							n = 0;
						z[pos] = b ? 1 : 0;
						if (id == 48)
							Merker[Programm[pos + 16]] = n;
						Schreiben(a, n);
						break;
					}
					case 28:	// Timer: Freigabe, Reset; Ausgang in s
						z[pos] = Bit(e + 3) ? 0 : b ? z[pos] + ms : z[pos];
						Schreiben(a, F(z[pos] / 1000));
						break;
					case 29:	// Betriebszeit: Freigabe, Reset; volle Sekunden im Haftmerker [15]
					{
						int m = Programm[pos + 15];
						if (Bit(e + 3))
						{
							z[pos] = 0;
							Merker[m] = 0;
						}
						else if (b && (z[pos] += ms) >= 1000)
						{
							Merker[m] = StdADD(Merker[m], F(Math.Floor(z[pos] / 1000)));
							z[pos] %= 1000;
						}
						Schreiben(a, Merker[m]);
						break;
					}
					case 30:	// Zeitschaltuhr [5..7]: Monat, Tag<<8 | Stunde, Minute<<8 | Sekunde (0 bzw. 0xFF = jede)
					{
						int mo = Programm[pos + 5], tag = Programm[pos + 6] >> 8, h = Programm[pos + 6] & 0xFF, mi = Programm[pos + 7] >> 8;
						Bit(a, (mo == 0 || mo == uhrzeit.Month) && (tag == 0 || tag == uhrzeit.Day) && (h == 0xFF || h == uhrzeit.Hour)
							&& (mi == 0xFF || mi == uhrzeit.Minute) && (Programm[pos + 7] & 0xFF) == uhrzeit.Second);
						break;
					}
					case 31:	// Jump: Bedingung; [8] Versatz in Worten
						if (b)
							weiter += (short)Programm[pos + 8];
						break;
					case 32:	// While: Bedingung; [5] Versatz hinter WhileEnd
						if (!b)
							weiter += (short)Programm[pos + 5];
						break;
					case 35:	// WhileEnd: [2] zurück zum While
						weiter += (short)Programm[pos + 2];
						break;
					case 33:	// PID: Soll, Ist, Kp, Tv, Tn [, Min, Max]; Zustand: I-Anteil, letzte Regelabweichung
					{
						decimal dt = ms / 1000m, w = D(x) - D(Lesen(e + 3)), tn = D(Lesen(e + 12));
						decimal i = z[pos] + (tn > 0 ? w * dt / tn : 0);
						decimal y = D(Lesen(e + 6)) * (w + i + (dt > 0 ? D(Lesen(e + 9)) * (w - z[pos + 1]) / dt : 0));
						decimal min = nIn > 5 && Da(e + 15) ? D(Lesen(e + 15)) : y, max = nIn > 6 && Da(e + 18) ? D(Lesen(e + 18)) : y;
						if (y < min || y > max)
							y = y < min ? min : max;
						else
							z[pos] = i;
						z[pos + 1] = w;
						Schreiben(a, F(y));
						break;
					}
					case 38:	// Flanke: [8] Flankenart
						Bit(a, Flanke(Programm[pos + 8], z[pos] != 0, b));
						z[pos] = b ? 1 : 0;
						break;
					case 41:
					{
						decimal y = D(Lesen(e + 3));
						Schreiben(a, F(y == 0 ? 0 : D(x) % y));
						break;
					}
					case 42:
						Schreiben(a, F(Math.Truncate(D(x))));
						break;
					case 43:
						Schreiben(a, F(Math.Round(D(x), MidpointRounding.AwayFromZero)));
						break;
					case 44:
						Schreiben(a, StdKleiner(x, 0) ? StdSUB(0, x) : x);
						break;
					case 45:	// RS-Flipflop, Reset dominiert
						z[pos] = Bit(e + 3) ? 0 : b ? 1 : z[pos];
						Bit(a, z[pos] != 0);
						break;
					case 46:	// T-Flipflop: steigende Flanke schaltet um
						if (b && z[pos + 1] == 0)
							z[pos] = 1 - z[pos];
						z[pos + 1] = b ? 1 : 0;
						Bit(a, z[pos] != 0);
						break;
				}
				pos = weiter;
			}
		}

		static int Länge(int pos)
		{
			return 2 + 3 * ((Programm[pos] >> 6 & 0x1F) + (Programm[pos] >> 11)) + GetNrEmptyWords((ushort)(Programm[pos] & 0x3F));
		}

		// Parameter ab Programmposition p: Wort 0 Art (Bit 4 invertiert, Bit 5-15 WertIndex), Wort 1/2 Index bzw. Wert
		static uint Lesen(int p)
		{
			switch (Programm[p] & 0xF)
			{
				case 0: return 0;
				case 5: return Merker[Programm[p + 1]];
				case 6: return Konstanten[Programm[p + 1]];
				case 8: return Helpers.ToUInt32(Programm[p + 2], Programm[p + 1]);
				default: return Werte[Programm[p + 1] + (Programm[p] >> 5)];
			}
		}

		static void Schreiben(int p, uint wert)
		{
			int art = Programm[p] & 0xF, ziel = art == 5 ? 0x10000 | Programm[p + 1] : Programm[p + 1] + (Programm[p] >> 5);
			if (Geforct.Contains(ziel))
				return;
			if (art == 5)
				Merker[Programm[p + 1]] = wert;
			else if (art != 0 && art != 6 && art != 8)
				Werte[ziel] = wert;
		}

		static bool Bit(int p)
		{
			return (Lesen(p) >> 16 != 0) != ((Programm[p] & 0x10) != 0);
		}

		static void Bit(int p, bool wert)
		{
			Schreiben(p, wert != ((Programm[p] & 0x10) != 0) ? GFloat.STDEINS : 0);
		}

		static bool Da(int p)
		{
			return (Programm[p] & 0xF) != 0;
		}

		// Flankenart wie TriggerEingangTreeItem.Flanken: Steigende, Fallende, Beide, High, Low
		static bool Flanke(int art, bool alt, bool neu)
		{
			return art == 0 ? neu && !alt : art == 1 ? alt && !neu : art == 2 ? alt != neu : art == 3 ? neu : !neu;
		}

		static decimal D(uint wert)
		{
			return new GFloat(wert, null);
		}

		static uint F(decimal wert)
		{
			return new GFloat(wert, null).ToStdFloat();
		}

		static decimal Ms(int p)
		{
			return D(Lesen(p)) * 1000;
		}
	}
}
