using System;
using System.Runtime.Serialization;

namespace ProgrammSpace
{
	/// <summary>
	/// Klasse um messgrößen einzuheiten zu speichern
	/// </summary>
	[Serializable]
	public class CEinheit : ISerializable
	{
		/// <summary>
		/// array der SI einheiten
		/// </summary>
		public static string[] Einheiten = {
											   "A",//Ampere
											   "Ohm",//Ohm
											   "s",//Sekunde
											   "°C",//Temperatur (nur beschränkt mit SI Präfix)
											   "V",//Volt
											   "VA",//VoltAmpere = Scheinleistung
											   "W",//Watt
											   "Hz",//Hertz
											   "m",//Meter
											   "bar",//Druck
											   "Pa",//Pascal = Druck
											   "T",//Tesla
											   "J",//Joule
											   "F",//Farad
											   "H",//Henry
											   "Wb",//Weber
											   "N",//Newton
											   "l",//Liter
											   "kg", //Kilogramm
											   "%", //Prozent
											   ""}; // keine Einheit (zB Periodenzahl)

		/// <summary>
		/// prüft ob die Einheit eine "normale" SI - Einheit ist
		/// </summary>
		public static bool IsSI (string einheit)
		{
			// Exact, case-sensitive match against the table. The empty string is in the table, so
			// a value without unit counts as SI.
			foreach (string s in Einheiten)
				if (s == einheit)
					return true;
			return false;
		}

		/// <summary>
		/// Prefix character. ' ' means no prefix and maps to exponent 0 in the Zeichen table.
		/// </summary>
		public char Vorsatz;

		// konstruktoren
		public CEinheit (string initeinheit)
			: this (initeinheit, ' ')
		{
		}
		public CEinheit (string initeinheit, char vorsatz)
		{
			Einheit = initeinheit;
			Vorsatz = vorsatz;
		}

		// Der Vorsatz wird als Zahl gespeichert: Monos SoapFormatter liest ein Leerzeichen als leeren Text zurück.
		protected CEinheit (SerializationInfo info, StreamingContext context)
			: this (info.GetString ("Einheit"), (char) info.GetInt32 ("Vorsatz"))
		{
		}
		public void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			info.AddValue ("Einheit", Einheit);
			info.AddValue ("Vorsatz", (int) Vorsatz);
		}

		/// <summary>
		/// Zeichen and Exponent are parallel arrays of the same length: entry i of one belongs to
		/// entry i of the other.
		/// </summary>
		private static char[] Zeichen = {'p', 'n', 'µ', 'm', 'c', ' ', 'd', 'h', 'k', 'M', 'G', 'T'};
		private static int[] Exponent = {-12, -9, -6, -3, -2, 0, 1, 2, 3, 6, 9, 12};
		public class Vorsätze
		{
			/// <summary>
			/// gibt für einen exponent entpsrechend dem array den vorsatzchar zurück
			/// </summary>
			public static char GetChar (int exponent)
			{
				for (int i = 0;i < Exponent.Length;i++)
					if (exponent == Exponent[i])
						return Zeichen[i];
				// '\n' marks an exponent that has no prefix character, e.g. 4 or -1.
				return '\n';
			}
			/// <summary>
			/// gibt für einen vorsatzchar entpsrechend dem array den exponent zurück
			/// </summary>
			public static int GetExponent (char zeichen)
			{
				for (int i = 0;i < Zeichen.Length;i++)
					if (zeichen == Zeichen[i])
						return Exponent[i];
				// Int32.MinValue + 1 marks an unknown character. ParseStringForGFloat compares
				// against exactly this value.
				return Int32.MinValue + 1;
			}
		}

		/// <summary>
		/// prüft ob die Einheit eine Leistung ist (W oder VA)
		/// </summary>
		public bool IsLeistung ()
		{
			return Einheit == "W" || Einheit == "VA";
		}

		public bool IsCompatible (CEinheit e)
		{
			// Units are compatible when they match, when either side has no unit, or when both are
			// powers (W and VA mix). Prefixes are not compared.
			return Einheit == e.Einheit || e.Einheit == "" || Einheit == "" || this.IsLeistung () && e.IsLeistung ();
		}

		public string Einheit;

		public override string ToString ()
		{
			return Einheit;
		}

		/// <summary>
		/// rechnet mit einheiten
		/// </summary>
		public static CEinheit operator + (CEinheit e1, CEinheit e2)
		{
			// gleiche einheiten einfach weitergeben
			if (e1.Einheit == e2.Einheit)
				return e1;
			// prüfen, ob es leistungen sind
			if (e1.IsLeistung () && e2.IsLeistung ())
				return new CEinheit ("VA");
			// Mixed units fall back to no unit. For equal units e1 itself is returned, so the
			// result shares that instance and its prefix.
			return new CEinheit ("");
		}

		public static CEinheit operator - (CEinheit e1, CEinheit e2)
		{
			// gleiche einheiten einfach weitergeben
			if (e1.Einheit == e2.Einheit)
				return e1;
			// prüfen, ob es leistungen sind
			if (e1.IsLeistung () && e2.IsLeistung ())
				return new CEinheit ("VA");
			// Same rules as for +.
			return new CEinheit ("");
		}

		public static CEinheit operator * (CEinheit j, CEinheit k)
		{
			// Each product is checked in both operand orders, e.g. A*Ohm and Ohm*A both give V.
			if (j.Einheit == "A" && k.Einheit == "Ohm" || k.Einheit == "A" && j.Einheit == "Ohm")
				return new CEinheit ("V");
			if (j.Einheit == "V" && k.Einheit == "A" || k.Einheit == "V" && j.Einheit == "A")
				return new CEinheit ("VA");
			if (j.Einheit == "V" && k.Einheit == "s" || k.Einheit == "V" && j.Einheit == "s")
				return new CEinheit ("Wb");
			if (j.Einheit == "N" && k.Einheit == "m" || k.Einheit == "N" && j.Einheit == "m" || j.Einheit == "W" && k.Einheit == "s" || k.Einheit == "W" && j.Einheit == "s")
				return new CEinheit ("J");
			if (j.Einheit == "Ohm" && k.Einheit == "s" || k.Einheit == "Ohm" && j.Einheit == "s")
				return new CEinheit ("H");
			// A unitless factor passes the other unit through as the same instance. Any other pair
			// ends without unit.
			if (j.Einheit == "")
				return k;
			if (k.Einheit == "")
				return j;
			return new CEinheit ("");
		}

		public static CEinheit operator / (CEinheit j, CEinheit k)
		{
			// Division is not symmetric: ""/s gives Hz, while s/"" keeps s through the
			// unitless-divisor rule below.
			if (j.Einheit == "" && k.Einheit == "s")
				return new CEinheit ("Hz");
			if (j.Einheit == "" && k.Einheit == "Hz" || j.Einheit == "J" && (k.Einheit == "W" || k.Einheit == "VA") || j.Einheit == "Wb" && k.Einheit == "V")
				return new CEinheit ("s");
			if (j.Einheit == "V" && k.Einheit == "Ohm" || (j.Einheit == "W" || j.Einheit == "VA") && k.Einheit == "V")
				return new CEinheit ("A");
			if (j.Einheit == "V" && k.Einheit == "A")
				return new CEinheit ("Ohm");
			if (j.Einheit == "J" && k.Einheit == "s")
				return new CEinheit ("W");
			if (j.Einheit == "W" || j.Einheit == "VA")
				if (k.Einheit == "A")
					return new CEinheit ("V");
			if (j.Einheit == "J" && k.Einheit == "m")
				return new CEinheit ("N");
			if (j.Einheit == "J" && k.Einheit == "N")
				return new CEinheit ("m");
			if (j.Einheit == "Wb" && k.Einheit == "A")
				return new CEinheit ("H");
			// Dividing by a unitless value keeps the dividend's unit. Unmatched pairs end without
			// unit.
			if (k.Einheit == "")
				return j;
			return new CEinheit ("");
		}

		/// <summary>
		/// vergleicht auf objektgleichheit
		/// </summary>
		public static bool operator == (CEinheit e1, CEinheit e2)
		{
			// Object.Equals is used for the null checks so that this operator doesn't call itself.
			// Both unit and prefix must match.
			if (System.Object.Equals (e1, null) && System.Object.Equals (e2, null))
				return true;
			if (System.Object.Equals (e1, null) || System.Object.Equals (e2, null))
				return false;
			else
				return e1.Einheit == e2.Einheit && e1.Vorsatz == e2.Vorsatz;
		}

		public static bool operator != (CEinheit e1, CEinheit e2)
		{
			return !(e1 == e2);
		}
	}
}
