/*
 * Converts between 32-bit values, 16-bit words, bytes and characters for the CPU arrays, and adds
 * clamping and array slicing helpers. Within each pair or group the low part comes first unless
 * bigEndian is set. A character maps to exactly one byte, so characters above 255 lose their high
 * bits.
 */
using System;

namespace EvtaVel
{
	/// <summary>
	/// Umwandlungen zwischen Worten, Bytes und Zeichen. In Feldern steht das niederwertige Wort (Byte)
	/// zuerst, bei bigEndian das höherwertige. Zeichen sind ein Byte (Latin-1).
	/// </summary>
	public static class Helpers
	{
		public static ushort Low(uint wert)
		{
			// The truncating cast keeps the low 16 bits: 0x12345678 gives 0x5678, and High gives
			// 0x1234.
			return (ushort)wert;
		}

		public static ushort High(uint wert)
		{
			return (ushort)(wert >> 16);
		}

		public static byte Low(ushort wert)
		{
			return (byte)wert;
		}

		public static byte High(ushort wert)
		{
			return (byte)(wert >> 8);
		}

		public static uint ToUInt32(ushort high, ushort low)
		{
			// ToUInt32(0x1234, 0x5678) = 0x12345678. In an unchecked context, a high word of
			// 0x8000 or more gives a negative int, and the cast back to uint keeps the bits.
			return (uint)(high << 16 | low);
		}

		public static ushort ToUInt16(byte high, byte low)
		{
			return (ushort)(high << 8 | low);
		}

		public static int Limit(int min, int max, int wert)
		{
			// Arguments are min, max, value: Limit(0, 100, 150) returns 100. min is tested first,
			// so if min > max the result is min for values below min.
			return wert < min ? min : wert > max ? max : wert;
		}

		public static double Limit(double min, double max, double wert)
		{
			return wert < min ? min : wert > max ? max : wert;
		}

		public static decimal Limit(decimal min, decimal max, decimal wert)
		{
			return wert < min ? min : wert > max ? max : wert;
		}

		public static T[] ArraySubset<T>(T[] feld, int start, int länge)
		{
			T[] teil = new T[länge];
			// Array.Copy throws if start + länge runs past the end of feld.
			Array.Copy(feld, start, teil, 0, länge);
			return teil;
		}

		public static T[] DeleteSubset<T>(T[] feld, int start, int länge)
		{
			// With 6 elements, start 2 and länge 2, the result holds elements 0, 1, 4 and 5.
			T[] rest = new T[feld.Length - länge];
			Array.Copy(feld, rest, start);
			Array.Copy(feld, start + länge, rest, start, rest.Length - start);
			return rest;
		}

		public static void Copy(ushort[] quelle, ref ushort[] ziel, uint zielIndex, int anzahl)
		{
			Array.Copy(quelle, 0, ziel, zielIndex, anzahl);
		}

		/// <summary>
		/// erste Stelle von muster in feld[start .. start+anzahl-1], sonst -1
		/// </summary>
		public static int IndexOf(char[] feld, char[] muster, int start, int anzahl)
		{
			// The last start tried leaves room for the whole pattern inside the range. With anzahl
			// 5 and a two-character pattern, i runs from start to start + 3. An empty pattern
			// matches at start.
			for (int i = start; i <= start + anzahl - muster.Length; i++)
			{
				int j = 0;
				while (j < muster.Length && feld[i + j] == muster[j])
					j++;
				if (j == muster.Length)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Teilstring, der am Ende des Strings endet statt eine Ausnahme zu werfen
		/// </summary>
		public static string Substring(string s, int start, int länge)
		{
			// Start at or past the end gives "": Substring("abc", 1, 10) returns "bc". A negative
			// start still throws.
			return start >= s.Length ? "" : s.Substring(start, Math.Min(länge, s.Length - start));
		}

		public static byte[] ToByteArray(char[] zeichen)
		{
			byte[] bytes = new byte[zeichen.Length];
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] = (byte)zeichen[i];
			return bytes;
		}

		public static char[] ToCharArray(byte[] bytes)
		{
			char[] zeichen = new char[bytes.Length];
			for (int i = 0; i < zeichen.Length; i++)
				zeichen[i] = (char)bytes[i];
			return zeichen;
		}

		/// <summary>
		/// der Text bis zum ersten '\0'
		/// </summary>
		public static string ToString(char[] zeichen)
		{
			// Without a '\0' the whole array is used.
			int ende = Array.IndexOf(zeichen, '\0');
			return new string(zeichen, 0, ende < 0 ? zeichen.Length : ende);
		}

		public static string ToString(byte[] bytes)
		{
			return ToString(ToCharArray(bytes));
		}

		public static byte[] ToByteArray(ushort[] worte, bool bigEndian)
		{
			byte[] bytes = new byte[worte.Length * 2];
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] = (byte)(worte[i / 2] >> ((i % 2 == 0) != bigEndian ? 0 : 8));
			return bytes;
		}

		/// <summary>
		/// je zwei Bytes ein Wort, ein einzelnes letztes Byte mit 0 aufgefüllt
		/// </summary>
		public static ushort[] ToWordArray(byte[] bytes, bool bigEndian)
		{
			// Rounds up: three bytes give two words, and the missing fourth byte stays 0 in the
			// second word.
			ushort[] worte = new ushort[(bytes.Length + 1) / 2];
			for (int i = 0; i < bytes.Length; i++)
				worte[i / 2] |= (ushort)(bytes[i] << ((i % 2 == 0) != bigEndian ? 0 : 8));
			return worte;
		}

		public static ushort[] ToWordArray(uint wert, bool bigEndian)
		{
			return bigEndian ? new ushort[] { High(wert), Low(wert) } : new ushort[] { Low(wert), High(wert) };
		}

		public static ushort[] ToWordArray(ulong wert, bool bigEndian)
		{
			ushort[] worte = new ushort[4];
			for (int i = 0; i < 4; i++)
				worte[bigEndian ? 3 - i : i] = (ushort)(wert >> 16 * i);
			return worte;
		}

		public static ushort[] ToWordArray(uint[] werte, bool bigEndian)
		{
			ushort[] worte = new ushort[werte.Length * 2];
			for (int i = 0; i < werte.Length; i++)
				ToWordArray(werte[i], bigEndian).CopyTo(worte, 2 * i);
			return worte;
		}

		public static uint[] ToUInt32Array(ushort[] worte, bool bigEndian)
		{
			// A trailing odd word is ignored; with bigEndian the first word of each pair is the
			// high one.
			uint[] werte = new uint[worte.Length / 2];
			for (int i = 0; i < werte.Length; i++)
				werte[i] = bigEndian ? ToUInt32(worte[2 * i], worte[2 * i + 1]) : ToUInt32(worte[2 * i + 1], worte[2 * i]);
			return werte;
		}
	}
}
