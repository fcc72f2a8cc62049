/*
 * Holds a closed value range min..max with a resolution count and a derived step size, plus
 * interval arithmetic and scaling on such ranges. Every constructor ends in the (GFloat, GFloat,
 * uint) one, which stores the bounds and then calls SetStep. Skalliere also calls SetStep, but
 * assigning min or max directly does not, so step can fall behind the bounds. The +, -, * and /
 * operators build new ranges that enclose every result of combining a value from each operand;
 * these results have resolution 0.
 */
using System;
using EvtaVel;

namespace ProgrammSpace
{
	/// <summary>
	/// Wertebereich eines Operanden: min, max und Auflösung (Anzahl Schritte, 0 = Float ohne Raster)
	/// </summary>
	[Serializable]
	public class CWertebereich
	{
		public GFloat min;
		public GFloat max;
		/// <summary>
		/// Derived from the bounds and auflösung, for example min 0, max 10, auflösung 100 gives
		/// step 0.1; it is 0 when auflösung is 0.
		/// </summary>
		public decimal step;
		public uint auflösung;

		public CWertebereich(GFloat min, GFloat max) : this(min, max, 0)
		{
		}

		public CWertebereich(GFloat min, GFloat max, uint auflösung)
		{
			this.min = min;
			this.max = max;
			this.auflösung = auflösung;
			// Must run after min, max and auflösung are set, because step is computed from all
			// three.
			SetStep();
		}

		/// <summary>
		/// min, max als Zahlen
		/// </summary>
		public CWertebereich(int min, int max, uint auflösung) : this((GFloat)min, (GFloat)max, auflösung)
		{
		}

		/// <summary>
		/// min, max im Standardfloatformat der CPU
		/// </summary>
		public CWertebereich(uint minStdFloat, uint maxStdFloat) : this((GFloat)minStdFloat, (GFloat)maxStdFloat, 0)
		{
		}

		public CWertebereich(uint minStdFloat, uint maxStdFloat, uint auflösung) : this((GFloat)minStdFloat, (GFloat)maxStdFloat, auflösung)
		{
		}

		private void SetStep()
		{
			// auflösung 0 is the case without a grid, so the division is skipped and step stays 0.
			step = auflösung == 0 ? 0 : ((decimal)max - (decimal)min) / auflösung;
		}

		public CWertebereich Clone()
		{
			// The copy gets the same bounds, auflösung and step; changing min or max on it later
			// does not update its step.
			return (CWertebereich)MemberwiseClone();
		}

		public bool Contains(GFloat wert)
		{
			// Both bounds are inclusive, so a value equal to min or max counts as inside.
			return wert >= min && wert <= max;
		}

		public bool IsDigital()
		{
			// Only the exact range 0..1 counts as digital; auflösung plays no part.
			return (decimal)min == 0 && (decimal)max == 1;
		}

		/// <summary>
		/// Anzahl der Nachkommastellen eines Schrittes
		/// </summary>
		public int DecimalStellen()
		{
			// Uses the step, so a range with auflösung 0 reports the decimals of a zero step.
			return ((GFloat)step).DecimalStellen();
		}

		/// <summary>
		/// Skaliert den Bereich: x * faktor + offset (Standardfloat)
		/// </summary>
		public void Skalliere(uint faktorStdFloat, uint offsetStdFloat)
		{
			// Maps each bound as x * factor + offset using the CPU standard float routines;
			// auflösung is kept and step is recomputed from the new bounds.
			min = (GFloat)Abarbeitung.StdADD(Abarbeitung.StdMUL(min.ToStdFloat(), faktorStdFloat), offsetStdFloat);
			max = (GFloat)Abarbeitung.StdADD(Abarbeitung.StdMUL(max.ToStdFloat(), faktorStdFloat), offsetStdFloat);
			SetStep();
		}

		/// <summary>
		/// Skaliert den Bereich so, dass er von min bis max reicht
		/// </summary>
		public void Skalliere(GFloat max, GFloat min)
		{
			// Note the parameter order (max, min). The factor and offset map the old min onto the
			// new min and the old max onto the new max: old 0..10 to new 100..200 gives factor 10
			// and offset 100 - 0 * 10 = 100.
			GFloat faktor = (max - min) / (this.max - this.min);
			Skalliere(faktor.ToStdFloat(), (min - this.min * faktor).ToStdFloat());
		}

		public override string ToString()
		{
			return "[" + min + ".." + max + "]";
		}

		public static bool operator ==(CWertebereich a, CWertebereich b)
		{
			// The casts to object keep these null checks from calling this operator again; two
			// nulls are equal, and one null is unequal to any range.
			if ((object)a == null || (object)b == null)
				return (object)a == (object)b;
			// step is left out of the comparison because it follows from the three fields that are
			// compared.
			return a.min == b.min && a.max == b.max && a.auflösung == b.auflösung;
		}

		public static bool operator !=(CWertebereich a, CWertebereich b)
		{
			return !(a == b);
		}

		public static CWertebereich operator *(CWertebereich w, double f)
		{
			// auflösung is scaled too and truncated by the uint cast: auflösung 100 with f 0.5
			// gives 50.
			return new CWertebereich(w.min * f, w.max * f, (uint)(w.auflösung * f));
		}

		public static CWertebereich operator +(CWertebereich a, CWertebereich b)
		{
			return new CWertebereich(a.min + b.min, a.max + b.max);
		}

		public static CWertebereich operator -(CWertebereich a, CWertebereich b)
		{
			// The lowest difference takes the largest b, the highest takes the smallest b: 0..10
			// minus 2..3 gives -3..8.
			return new CWertebereich(a.min - b.max, a.max - b.min);
		}

		public static CWertebereich operator *(CWertebereich a, CWertebereich b)
		{
			// All four corner products are taken because signs can swap the extremes: -2..3 times
			// 4..5 gives corners -8, -10, 12, 15 and so the range -10..15.
			return Hülle(a.min * b.min, a.min * b.max, a.max * b.min, a.max * b.max);
		}

		public static CWertebereich operator /(CWertebereich a, CWertebereich b)
		{
			return Hülle(a.min / b.min, a.min / b.max, a.max / b.min, a.max / b.max);
		}

		private static CWertebereich Hülle(GFloat a, GFloat b, GFloat c, GFloat d)
		{
			// Smallest and largest of the four candidates, with resolution 0.
			return new CWertebereich(GFloat.Min(GFloat.Min(a, b), GFloat.Min(c, d)), GFloat.Max(GFloat.Max(a, b), GFloat.Max(c, d)));
		}
	}
}
