/*
 * Checks the number rules the compiled program relies on: arithmetic and comparison on the
 * standard float words that GFloat converts to, saturation on overflow and division by zero, and
 * the value ranges of CWertebereich with their interval sums and differences.
 */
using EvtaVel;
using ProgrammSpace;
using Xunit;

namespace WatchDogPRO.Tests.Modell
{
	public class RegelnTests
	{
		[Fact]
		public void StandardFloatRechnetWieDieCPU()
		{
			uint eins = ((GFloat)1).ToStdFloat(), zwei = ((GFloat)2).ToStdFloat(), drei = ((GFloat)3).ToStdFloat();
			// The word for 1 is pinned as a raw value, so a changed conversion fails here first.
			Assert.Equal(0x2710FC00u, eins);
			Assert.Equal(drei, Abarbeitung.StdADD(eins, zwei));
			Assert.Equal(eins, Abarbeitung.StdSUB(drei, zwei));
			Assert.Equal(((GFloat)6).ToStdFloat(), Abarbeitung.StdMUL(drei, zwei));
			Assert.Equal(((GFloat)1.5m).ToStdFloat(), Abarbeitung.StdDIV(drei, zwei));
			// In this format 0.1 + 0.2 must give exactly the word for 0.3, unlike binary double
			// arithmetic.
			Assert.Equal(((GFloat)0.3m).ToStdFloat(), Abarbeitung.StdADD(((GFloat)0.1m).ToStdFloat(), ((GFloat)0.2m).ToStdFloat()));
			Assert.True(Abarbeitung.StdGroesser(drei, zwei) && Abarbeitung.StdKleiner(((GFloat)(-3)).ToStdFloat(), zwei));
			// Both comparisons are strict, so equal values are neither greater nor smaller.
			Assert.False(Abarbeitung.StdGroesser(zwei, zwei) || Abarbeitung.StdKleiner(zwei, zwei));
		}

		[Fact]
		public void StandardFloatBleibtBeiÜberlaufUndDivisionDurchNullAufMaxNr()
		{
			Assert.Equal(GFloat.MAXNR, Abarbeitung.StdMUL(GFloat.MAXNR, ((GFloat)2).ToStdFloat()));
			// Division by zero yields MAXNR or MAXNEGNR by the sign of the dividend instead of
			// throwing.
			Assert.Equal(GFloat.MAXNR, Abarbeitung.StdDIV(((GFloat)5).ToStdFloat(), 0));
			Assert.Equal(GFloat.MAXNEGNR, Abarbeitung.StdDIV(((GFloat)(-5)).ToStdFloat(), 0));
		}

		[Fact]
		public void WertebereichPrüftGrenzenUndRechnetMitIntervallen()
		{
			CWertebereich prozent = new CWertebereich(0, 100, 10000);
			Assert.True(prozent.Contains(0) && prozent.Contains(100) && prozent.Contains(55.5m));
			Assert.False(prozent.Contains(-0.01m) || prozent.Contains(100.01m));
			// The step is the span divided by the third argument: (100 - 0) / 10000 = 0.01.
			Assert.Equal(0.01m, prozent.step);
			Assert.False(prozent.IsDigital());
			// A range of 0 to 1 in one step counts as digital.
			Assert.True(new CWertebereich(0, 1, 1).IsDigital());
			Assert.Equal(GFloat.MAXNR, new CWertebereich(0u, GFloat.MAXNR).max.ToStdFloat());

			CWertebereich b = new CWertebereich(-10, 20, 0);
			// Sum adds like bounds, [0 + (-10), 100 + 20] = [-10, 120]; difference subtracts
			// opposite bounds, [0 - 20, 100 - (-10)] = [-20, 110].
			CWertebereich summe = prozent + b, differenz = prozent - b;
			Assert.Equal(-10m, (decimal)summe.min);
			Assert.Equal(120m, (decimal)summe.max);
			Assert.Equal(-20m, (decimal)differenz.min);
			Assert.Equal(110m, (decimal)differenz.max);
			// Clone returns a separate object, so == must compare values rather than references.
			Assert.True(prozent == prozent.Clone() && prozent != b);
		}
	}
}
