/*
 * Holds a number as a signed 16-bit mantissa and a power-of-ten exponent, together with a CEinheit
 * unit. The constructors normalise decimal, float, double and int input by shifting in steps of
 * ten until the mantissa lies above 3276 and at most 32760. ToStdFloat packs the pair into one
 * uint, and the uint constructor unpacks it. Comparison and arithmetic operators hand the packed
 * forms to EvtaVel.Abarbeitung and rebuild the result with the unit from the matching CEinheit
 * operator.
 */
using System;
using EvtaVel;

namespace ProgrammSpace
{
	/// <summary>
	/// Zahl aus 16-Bit-Mantisse und Zehnerexponent mit Einheit
	/// </summary>
	[Serializable()]
	public class GFloat
	{
		public const uint STDEINS = 0x2710FC00;

		/// <summary>
		/// Mantissa 0x7FFF and exponent 0x7F in the ToStdFloat layout, the pair the decimal
		/// constructor stores for decimal.MaxValue; MAXNEGNR uses mantissa -0x8000.
		/// </summary>
		public const uint MAXNR = 0x7FFF7F00;

		public const uint MAXNEGNR = 0x80007F00;

		private short Matisse;
		private short Exponent;
		
		public CEinheit Einheit;
		
		
		public GFloat ()
		{
			Matisse=Exponent=0;
			Einheit=new CEinheit("");
		}
		
		/// <summary>
		/// kopiert den standardfloatwert in ein eigenes format
		/// </summary>
		/// <param name="x">standardfloatwert</param>
		public GFloat (uint x, CEinheit einheit)
		{
			// The upper 16 bits become the mantissa; the lower half, read as a signed short and
			// divided by 0x100, gives the exponent, e.g. 0x1388FF00 gives 5000 and -1, i.e. 500.
			Matisse=(short)((x/0x10000));
			Exponent=(short)(((short)x / 0x100));
			if (einheit==null)
				einheit=new CEinheit("");
			Einheit=einheit;
		}

		public GFloat (decimal f, CEinheit einheit): this (f, einheit, false)
		{
		}

		public GFloat (decimal f, CEinheit einheit, bool fRunden)
		{
			short exp=0;

			// grenzwerte
			if(f==decimal.MaxValue)
			{
				// Decimal limits skip scaling and get exponent 0x7F, which ToString prints as
				// MaxNr or -MaxNr.
				Exponent=0x007f;
				Matisse=0x7fff;
			}else if(f==decimal.MinValue)
			{
				Exponent=0x007f;
				Matisse=-0x8000;
			}else
			{
				// For example, 123456 becomes 12345.6 with exp 1; the cast truncates this to
				// 12345, but with fRunden 0.5 is added first, giving 12346.
				while (true)
				{
					if (f == 0m)
					{
						Matisse = Exponent = 0;
						break;
					}
					if(f>32760 || f<-32760)
					{
						f /= 10;
						exp++;
					}
					else if (Math.Abs (f) <= 3276)
					{
						f *= 10;
						exp--;
					}
					else
					{
						if (fRunden)
							f += 0.5m;
						Matisse = (short)f;
						Exponent = (short)exp;
						break;
					}
				}
			}
			if (einheit==null)
				einheit=new CEinheit("");
			Einheit=einheit;
		}

		/// <summary>
		/// normalisiert float zahlen
		/// 500,0 wird zu CharFloat(5000, -1);
		/// </summary>
		public GFloat (float f, CEinheit einheit)
		{
			short exp=0;
			//überlauf
			if (Single.IsInfinity(f))
			{
				// Infinity gets exponent 0x7F with mantissa ±0x7FF8; ToString still prints MaxNr
				// because it checks only the exponent.
				Exponent=0x007f;
				if (f>0)
					Matisse=0x7FF8;
				else
					Matisse=-0x7FF8;
			}else
			{
				while (true)
				{
					if (f == 0f)
					{
						Matisse = Exponent = 0;
						break;
					}
					if(f>32760 || f<-32760)
					{
						f /= 10;
						exp++;
					}
					else if (Math.Abs (f) <= 3276)
					{
						f *= 10;
						exp--;
					}
					else
					{
						Matisse = (short)f;
						Exponent = (short)exp;
						break;
					}
				}
			}
			if (einheit==null)
				einheit=new CEinheit("");
			Einheit=einheit;
		}

		public GFloat (double f, CEinheit einheit)
		{
			short exp=0;
			//überlaufprüfung auf unendlichkeit
			if (Double.IsInfinity(f))
			{
				Exponent=0x007f;
				if (f>0)
					Matisse=0x7FF8;
				else
					Matisse=-0x7FF8;
			}
			else
			{
				while (true)
				{
					if (f == 0d)
					{
						Matisse = Exponent = 0;
						break;
					}
					if(f>32760 || f<-32760)
					{
						f /= 10;
						exp++;
					}
					else if (Math.Abs (f) <= 3276)
					{
						f *= 10;
						exp--;
					}
					else
					{
						Matisse = (short)f;
						Exponent = (short)exp;
						break;
					}
				}
			}
			if (einheit==null)
				einheit=new CEinheit("");
			Einheit=einheit;
		}

		public GFloat (int i, CEinheit einheit)
		{
			short exp=0;

			// Integer division drops the shifted digits, so 123456 gives 12345 with exponent 1; 5
			// gains zeros and becomes 5000 with exponent -3.
			while (true)
			{
				if (i == 0)
				{
					Matisse = Exponent = 0;
					break;
				}
				if(i>32760 || i<-32760)
				{
					i /= 10;
					exp++;
				}
				else if (System.Math.Abs (i) <= 3276)
				{
					i *= 10;
					exp--;
				}
				else
				{
					Matisse = (short)i;
					Exponent = (short)exp;
					break;
				}
			}
			if (einheit==null)
				einheit=new CEinheit("");
			Einheit=einheit;
		}

		/// <summary>
		/// wandelt bool nach gfloat um
		/// </summary>
		public GFloat (bool b, CEinheit einheit)
		{
			if(b)
			{
				Matisse = 10000;
				Exponent = -4;
			}
			else
			{
				Matisse = 0;
				Exponent = 0;
			}
			if (einheit==null)
				einheit=new CEinheit("");
			Einheit=einheit;
		}
		
		// setwert des objekts
		public void SetWert (GFloat wert)
		{
			Matisse=wert.Matisse;
			Exponent=wert.Exponent;
		}
		
		//wandelt gfloat nach messfloat um
		//implizit dass man im source nich casten muss
		public static implicit operator float(GFloat mf)
		{
			// An exponent of 0x7F yields float infinity, since 10^127 is beyond the float range.
			return mf.Matisse * (float)Math.Pow (10, mf.Exponent);
		}
		
		// wandelt gfloat nach decimal um
		public static implicit operator decimal(GFloat gf)
		{
			// bei überlauf den grenzwert liefern
			if (gf.Exponent > 100)
			{
				if (gf.Matisse > 0)
					return decimal.MaxValue;
				else
					return decimal.MinValue;
			}
			else
			{
				decimal ret;
				try
				{
					ret = (decimal)(gf.Matisse * Math.Pow (10, gf.Exponent));
				}
				catch (OverflowException)
				{
					if (gf.Matisse > 0)
						return decimal.MaxValue;
					else
						return decimal.MinValue;
				}
				return ret;
			}
		}

		//convert to bool: explicit cast
		public static explicit operator bool(GFloat gf)
		{
			if (gf.Matisse != 0)
				return true;
			else
				return false;
		}

		//implicit cast from math form standard: single
		//implizit dass man im source nich casten muss
		public static implicit operator GFloat(float f)
		{
			return new GFloat (f, new CEinheit(""));
		}

		//implicit cast from math form standard: double
		//implizit dass man im source nich casten muss
		public static implicit operator GFloat(double f)
		{
			return new GFloat (f, new CEinheit(""));
		}

		//implicit cast from math form standard: decimal
		//implizit dass man im source nich casten muss
		public static implicit operator GFloat(decimal d)
		{
			return new GFloat (d, new CEinheit(""));
		}

		//explicit cast von standardfloat
		public static explicit operator GFloat(uint sf)
		{
			return new GFloat (sf, new CEinheit(""));
		}

		//explicit cast von bool
		public static explicit operator GFloat(bool b)
		{
			return new GFloat (b, new CEinheit(""));
		}

		//implicit cast von int
		public static implicit operator GFloat(int i)
		{
			return new GFloat (i, new CEinheit(""));
		}

		public uint ToStdFloat ()
		{
			// The mantissa goes into bits 16–31 and the exponent's low byte into bits 8–15, e.g.
			// 5000 and -1 give 0x13880000 | 0xFF00; exponents outside -128..127 lose their upper
			// bits.
			return (uint)((Matisse << 16) | ((Exponent << 8) & 0xff00));
		}

		public int ToInt ()
		{
			// Limits become decimal.MaxValue or MinValue here and are then clamped to the int
			// range; the final cast drops the fraction.
			decimal d = (decimal)this;
			// bei überlauf den grenzwert liefern
			if (d > int.MaxValue)
				return int.MaxValue;
			if (d < int.MinValue)
				return int.MinValue;
			return (int)d;
		}

		public override string ToString()
		{
			// null normieren
			if (Matisse == 0)
				Exponent = 0;

			if (Exponent >= 0x7f)
				if (Matisse < 0)
					return "-MaxNr";
				else
					return "MaxNr";
			else
			{
				string ss;
				try
				{
					// The value is shown relative to the prefix, e.g. mantissa 5000, exponent -1
					// and Vorsatz 'k' give 5000·10^-4 = 0.5000; a nonzero mantissa that comes out
					// as zero throws, so the catch formats it through double.
					decimal ret = Matisse * (decimal)Math.Pow (10, Exponent - CEinheit.Vorsätze.GetExponent (Einheit.Vorsatz));
					if ((ret == 0) && (Matisse != 0)) 
						throw new System.Exception ("Zahl ins double umwandeln");
					ss = ret.ToString ("G");
				}
				catch
				{
					// standard float notation machen:
					try
					{
						ss = (Matisse * (double)Math.Pow (10, Exponent - CEinheit.Vorsätze.GetExponent(Einheit.Vorsatz))).ToString ("G");
					} 
					catch
					{
						return "Range Overflow";
					}
				}

				// koma und tausendpunkte
				if (ss.IndexOf (",") > 0 && ss.IndexOf ("E") < 0)
				{
					ss = ss.TrimEnd (new char[]{'0'});
					ss = ss.TrimEnd (new char[]{','});
				}
				// The default prefix is a space: without a unit it is trimmed away, while with
				// unit V the text reads 500 V.
				return ss + (Einheit.Vorsatz + Einheit.Einheit).TrimEnd (new char[]{' '});
			}
		}
		
		//mit gewünschter anzahl nachkommastellen
		public string ToString(int decimalstellen)
		{
			if(Matisse==0)
				Exponent=0;

			string ret;
			try
			{
				// MaxNr is returned only for the exact extreme mantissas at exponent 0x7F after
				// the prefix is subtracted.
				if(Exponent-CEinheit.Vorsätze.GetExponent(Einheit.Vorsatz)==0x007f)
				{
					if(Matisse==-32768)
						return "-MaxNr";
					if(Matisse==(short)0x7fff)
						return "MaxNr";
				}
				decimal d = Matisse*(decimal)Math.Pow (10, Exponent-CEinheit.Vorsätze.GetExponent(Einheit.Vorsatz));
				if ((d == 0) && (Matisse != 0)) 
					throw new System.Exception ("Zahl ins double umwandeln");
				// decimalstellen 2 gives the mask 0.00; the double fallback ignores
				// decimalstellen.
				string maske = "0.";
				for(int i=0;i<decimalstellen;i++)
					maske += "0";
				ret=d.ToString(maske);
			}
			catch(System.Exception)
			{
				// ins double wandeln
				try
				{
					double d=Matisse * Math.Pow (10, Exponent-CEinheit.Vorsätze.GetExponent(Einheit.Vorsatz));
					ret = d.ToString ("G");
				} 
				catch
				{
					return "Range Overflow";
				}
			}
			return ret+(Einheit.Vorsatz+Einheit.Einheit).TrimEnd (new char[]{' '});
		}

		/// <summary>
		/// vergleicht auf objektgleichheit
		/// </summary>
		public static bool operator == (GFloat f1, GFloat f2)
		{
			// Only mantissa and exponent are compared; Einheit and Vorsatz are ignored, so 5 V
			// equals 5 A.
			if (IsNull (f1) && IsNull (f2))
				return true;
			if (IsNull (f1) || IsNull (f2))
				return false;
			else
				return (f1.Matisse == f2.Matisse && (f1.Exponent == f2.Exponent));
		}
		protected static bool IsNull (GFloat f)
		{
			return System.Object.Equals (f, null);
		}
		public static bool operator != (GFloat f1, GFloat f2)
		{
			if (IsNull (f1) && IsNull (f2))
				return false;
			if (IsNull (f1) || IsNull (f2))
				return true;
			else
				return (f1.Matisse != f2.Matisse || f1.Exponent != f2.Exponent);
		}

		/// <summary>
		/// vergleicht auf zahlenwert
		/// </summary>
		public static bool operator > (GFloat f1, GFloat f2)
		{
			// Ordering works on the packed ToStdFloat forms; >= and <= first take the == shortcut.
			return EvtaVel.Abarbeitung.StdGroesser (f1.ToStdFloat (), f2.ToStdFloat ());
		}
		public static bool operator >= (GFloat f1, GFloat f2)
		{
			if (f1 == f2)
				return true;
			return EvtaVel.Abarbeitung.StdGroesser (f1.ToStdFloat (), f2.ToStdFloat ());
		}

		public static bool operator < (GFloat f1, GFloat f2)
		{
			return EvtaVel.Abarbeitung.StdKleiner (f1.ToStdFloat (), f2.ToStdFloat ());
		}
		public static bool operator <= (GFloat f1, GFloat f2)
		{
			if (f1 == f2)
				return true;
			return EvtaVel.Abarbeitung.StdKleiner (f1.ToStdFloat (), f2.ToStdFloat ());
		}
		
		public static GFloat operator + (GFloat f1, GFloat f2)
		{
			// When both units are equal, CEinheit's + returns f1's own instance, so the result
			// shares it and keeps f1's prefix.
			return new GFloat (EvtaVel.Abarbeitung.StdADD (f1.ToStdFloat (), f2.ToStdFloat ()), f1.Einheit + f2.Einheit);
		}
		
		public static GFloat operator - (GFloat f1, GFloat f2)
		{
			return new GFloat (EvtaVel.Abarbeitung.StdSUB (f1.ToStdFloat (), f2.ToStdFloat ()), f1.Einheit - f2.Einheit);
		}

		public static GFloat operator * (GFloat f1, GFloat f2)
		{
			// For example, V times A gives a new VA unit with a blank prefix; other unmatched
			// pairs give an empty unit unless one side is empty.
			return new GFloat (EvtaVel.Abarbeitung.StdMUL (f1.ToStdFloat (), f2.ToStdFloat ()), f1.Einheit * f2.Einheit);
		}
		
		public static GFloat operator / (GFloat f1, GFloat f2)
		{
			return new GFloat (EvtaVel.Abarbeitung.StdDIV (f1.ToStdFloat (), f2.ToStdFloat ()), f1.Einheit / f2.Einheit);
		}

		/// <summary>
		/// nimmt einen string, sucht nach zahlen, und versucht die zahl aus dem punktstring intern zu
		/// repräsentieren
		/// </summary>
		/// <param name="eingabe">der String mit der zahl w/e</param>
		/// <param name="nummer">out zahlenwert</param>
		/// <param name="fehlertext">out fehlertext</param>
		public static bool ParseStringForGFloat (string eingabe, out GFloat nummer, out string fehlertext)
        {
			// The groups take the number, one optional prefix or space, and the unit letters, e.g.
			// "5 mV" splits into "5", "m" and "V".
			System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex ("^[ ]*([E0-9.,+-]*)[ ]*([pnµmkMGT ]?)([a-zA-Z°%]*$)");
			
			string zahl = "";
			string strEinheit = "";
			string strVorsatz = "";
			
			System.Text.RegularExpressions.Match m = r.Match (eingabe);
            if (!m.Success || m.Groups.Count < 3)
            {
                nummer = null;
                fehlertext = EvtaVel.Form1.res.GetString("txt78").Replace("\\n", "\n");
                fehlertext+=eingabe + "\"";
                return false;
            }
			zahl = m.Groups[1].Captures[0].Value;
			strVorsatz = m.Groups[2].Captures[0].Value;
			strEinheit = m.Groups[3].Captures[0].Value;

			// dezimalpunkt/ Komma
			try
			{
				// In a comma-separator culture, when the UI culture is not "en", points are read
				// as commas, so "2.5" and "2,5" both parse.
				if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name != "en" 
					&& System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
					zahl = zahl.Replace ('.', ',');
			}
			catch (System.Exception)
			{
			}

			// milli oder meter?
			if (strVorsatz == "m" && strEinheit == "")
			{
				strEinheit = strVorsatz;
				strVorsatz = "";
			}
			if (strEinheit.ToLower () == "ohm")
				strEinheit = "Ohm";
			// vorsatzzeichen leerstring ist leerzeichen
			if (strVorsatz == "")
				strVorsatz = " ";
			// veruschen den vorsatz in einen exponenten umzuwandeln
			int ex = CEinheit.Vorsätze.GetExponent (strVorsatz[0]);
            try
            {
		        // If decimal.Parse throws, Double.Parse is tried, e.g. for magnitudes beyond the
		        // decimal range; if both fail, the message uses the decimal exception and nummer
		        // becomes zero.
		        nummer = (GFloat)decimal.Parse (zahl, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent);
            }
			catch (System.Exception exception)
            {
                try 
                {
    	            nummer = (GFloat)Double.Parse(zahl, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent); 
                }
                catch
	            {
        			fehlertext = string.Format (EvtaVel.Form1.res.GetString("txt79").Replace("\\n", "\n") + exception.Message, zahl, eingabe);
		        	nummer = new GFloat (0, new CEinheit(""));
			        return false;
                }
			}
			if (!CEinheit.IsSI (strEinheit))
			{
				fehlertext = EvtaVel.Form1.res.GetString("txt81") + strEinheit + ")";
				fehlertext = fehlertext.Replace ("\\n", "\n");
				return false;
			}
			if (ex == Int32.MinValue + 1 && strVorsatz.Length > 1)
			{
				fehlertext = EvtaVel.Form1.res.GetString("txt82") + strVorsatz + ")";
				fehlertext = fehlertext.Replace ("\\n", "\n");
				return false;
			}
			// The prefix shifts the exponent and stays in Einheit, so ToString subtracts it again:
			// "5k" gives 5000 with exponent -3, which becomes 0 here (5000), shown as 5 with
			// prefix k.
			nummer.Exponent += (short)ex;
			nummer.Einheit = new CEinheit (strEinheit, strVorsatz[0]);
			fehlertext = "";
			return true;
		}

		/// <summary>
		/// gibt min von zwei gfloats zurück
		/// </summary>
		public static GFloat Min (GFloat X, GFloat Y)
		{
			// When the values are equal, both Min and Max return Y.
			if (X < Y)
				return X;
			return Y;
		}

		/// <summary>
		/// gibt max von zwei gfloats zurück
		/// </summary>
		public static GFloat Max (GFloat X, GFloat Y)
		{
			if (X > Y)
				return X;
			return Y;
		}

		/// <summary>
		/// gibt den abgeschnittenen wert des aktuellen zurück
		/// </summary>
		public GFloat trunc ()
		{
			// Values beyond the int range are clamped by ToInt; the result shares this Einheit
			// instance.
			return new GFloat (ToInt (), Einheit);
		}

		/// <summary>
		/// gibt die anzahl der nachkommastellen zurück
		/// </summary>
		public int DecimalStellen ()
		{
			// Trailing mantissa zeros are subtracted from -Exponent: 12345 with exponent -2 gives
			// 2, and 5000 with -1 gives -2; a zero mantissa returns -Exponent.
			int erg = (int)Matisse;
			int nullen = 0;
			while (erg % 10 == 0 && erg != 0)
			{
				erg /= 10;
				nullen++;
			}
			return -Exponent - nullen;
		}

		/// <summary>
		/// rundet weg
		/// </summary>
		private GFloat MatisePlusFünf ()
		{
			int neueMatisse = Matisse + 5;
			return new GFloat (Helpers.ToUInt32 ((ushort)neueMatisse, (ushort)((Exponent << 8) & 0xff00)), Einheit);
		}
	}
}
