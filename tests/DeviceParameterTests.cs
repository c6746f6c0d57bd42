/*
 * Pins the arithmetic of two DeviceParameter helpers: reducing a fraction while keeping its sign,
 * and the tech-unit ratio of a drive where only the direction flag and the period vary.
 */
using PELTELOR.ElreVia.DeviceEditorSoftMotion;
using Xunit;

namespace Tests
{
  public class DeviceParameterTests
  {
    static (long, long) Fraction(long u, long v)
    {
      DeviceParameter.MakeProperFraction(u, v, out long outU, out long outV);
      return (outU, outV);
    }

    static (long, long) Ratio(bool bInvert, double dPeriod)
    {
      // All other inputs stay fixed (4096, 1, 1, 1, 1, 360), so each case differs only in
      // inversion and period.
      DeviceParameter.CreateRatioTechUnitsDrive(4096, 1, 1, 1, 1, 360, bInvert, dPeriod, false, out long num, out long denom);
      return (num, denom);
    }

    [Fact]
    public void FractionsAreReducedKeepingTheSign()
    {
      // 12/-18 reduces to 2/-3 with the sign left on the denominator, two negatives give 2/3, and
      // 0/0 comes back as 0/0 rather than failing.
      Assert.Equal((2L, -3L), Fraction(12, -18));
      Assert.Equal((2L, 3L), Fraction(-12, -18));
      Assert.Equal((0L, 0L), Fraction(0, 0));
    }

    [Fact]
    public void RatioOfTechUnitsFollowsDirectionAndPeriod()
    {
      // 360/4096 reduced by 8 gives 45/512; inversion negates the numerator. Period 0.2 expects
      // 225/2560, the same value scaled by 5 and not reduced, while 2.5 expects the reduced
      // 45/512.
      Assert.Equal((45L, 512L), Ratio(false, 0));
      Assert.Equal((-45L, 512L), Ratio(true, 0));
      Assert.Equal((225L, 2560L), Ratio(false, 0.2));
      Assert.Equal((45L, 512L), Ratio(false, 2.5));
    }
  }
}
