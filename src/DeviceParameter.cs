using System;

namespace PELTELOR.ElreVia.DeviceEditorSoftMotion
{
  /// <summary>
  /// Class that holds functions and IDs for standard paramters of drives
  /// </summary>
  public static class DeviceParameter
  {
    #region Parameter Functions
    /// <summary>
    /// Calculates the greatest common devisor of 2 longs
    /// </summary>
    /// <param name="u">long #1</param>
    /// <param name="v">long #2</param>
    /// <returns>the absolute value of the greatest common divisor</returns>
    private static long GreatestCommonDivisor(long u, long v)
    {
      // Signs are dropped first, so the result is never negative. Math.Abs throws
      // OverflowException for long.MinValue. Example: (12, -18) gives 6.
      u = Math.Abs(u);
      v = Math.Abs(v);
      // This is Euclid's algorithm. With u = 0 it returns |v|, so (0, 0) gives 0.
      while (u > 0)
      {
        long tempT = u;
        u = v % u;
        v = tempT;
      }
      return v;
    }

    /// <summary>
    /// Converts a non-proper into a proper fraction
    /// </summary>
    /// <param name="lInU">fraction numerator</param>
    /// <param name="lInV">fraction denuminator</param>
    /// <param name="lOutU">converted numerator</param>
    /// <param name="lOutV">converted denuminator</param>
    public static void MakeProperFraction(long lInU, long lInV, out long lOutU, out long lOutV)
    {
      // normalization
      long lGCD = GreatestCommonDivisor(lInU, lInV);
      
      // Both parts are negative: a negative divisor makes both positive
      if (lInU < 0 && lInV < 0)
        lGCD = (-1) * lGCD;
 
      // A zero GCD arises when both inputs are zero; that case is returned unchanged instead of
      // dividing by zero. Example: (12, -18) becomes (2, -3), so a single minus sign stays where
      // it was, and (-12, -18) becomes (2, 3).
      if (lGCD != 0)
      {
        lOutU = lInU / lGCD;
        lOutV = lInV / lGCD;
      }
      else
      {
        // No further shortening
        lOutU = lInU;
        lOutV = lInV;
      }
    }

    /// <summary>
    /// Create fraction (ratio of technological units -> increments) [inc/user unit] for the scaling configuration 
    /// when the effective scaling happens in the device.
    /// 
    /// dw/lMotorTurns1/lGearOutputTurns1/bInvertDirection = dwRatioTechUnitsNum/iRatioTechUnitsDenom
    /// </summary>
    /// <param name="lScalingIncs">number of increments per motor turn</param>
    /// <param name="lMotorTurns1">:lScalingIncs are sent to the motor -> lScalingIncs/lMotorTurns1</param>
    /// <param name="lMotorTurns2">lScalingIncs = lMotorTurns2</param>
    /// <param name="lGearOutputTurns1">number of (gear) out-turns corresponding to lMotorTurns1 </param>
    /// <param name="lGearOutputTurns2">number of (gear) out-turns corresponding to lMotorTurns2. lMotorTurns2/lGearOutputTurns2 = lMotorTurns1/lGearOutputTurns1 </param>
    /// <param name="lUnitsInApplication">number of application units corresponding to lGearOutputTurns1 </param>
    /// <param name="bInvertDirection">orientation of axis</param>
    /// <param name="dPeriod">interpolation cycle in ms; cycle fraction is taken into account to adjust the fraction slightly so that all parameters are multiplied by the same factor</param>
    /// <param name="bModuloDoneByDrive">Did the drive do the modulo operation itself?</param>
    /// <param name="dwRatioTechUnitsNum">Out: numerator</param>
    /// <param name="iRatioTechUnitsDenom">Out: denumerator</param>
    public static void CreateRatioTechUnitsDrive(long lScalingIncs, long lMotorTurns1, long lMotorTurns2,
      long lGearOutputTurns1, long lGearOutputTurns2, long lUnitsInApplication, bool bInvertDirection, double dPeriod,
      bool bModuloDoneByDrive,
      out long dwRatioTechUnitsNum, out long iRatioTechUnitsDenom)
    {
      // The inversion sign goes on the numerator. Example: 4096 incs per turn, 1:1 motor and gear
      // turns, 360 units and no inversion give 360/4096, reduced to 45/512.
      long dwZaehlerLaenge = lMotorTurns1 * lGearOutputTurns1 * lUnitsInApplication * (bInvertDirection ? -1 : 1);
      long dwNennerLaenge = lScalingIncs * lMotorTurns2 * lGearOutputTurns2;
      MakeProperFraction(dwZaehlerLaenge, dwNennerLaenge, out dwRatioTechUnitsNum, out iRatioTechUnitsDenom);

      // This stays 1 when dPeriod has no fractional part, which leaves the ratio unchanged.
      long lDenominatorOfCyclePeriodNum = 1;
      // The tolerance absorbs binary rounding when digits are split off, so a digit is not lost to
      // a value just below it.
      double dFloatDelta = 1E-14; // due to rounding errors
      try
      {
        // Convert.ToInt64 throws for NaN or out-of-range values. The catch then keeps the reduced
        // ratio, as for a zero period.
        long lPeriodIntegerPart = Convert.ToInt64(Math.Floor(dPeriod + dFloatDelta));
        double dPeriodDecimalPart = dPeriod - Math.Floor(dPeriod + dFloatDelta);
        // The tolerance is scaled to the number of integer digits: 2.5 gives 1E-13, and 0.2 gives
        // 1E-14. For dPeriod 0, Log10 is negative infinity and the tolerance becomes 0, so no
        // digits are taken.
        dFloatDelta *= Math.Pow(10, Math.Floor(Math.Log10(dPeriod)) + 1); // Adjust dFloatDelta depending on the magnitude of dPeriod
        // Each pass moves one decimal digit into lPeriodIntegerPart, so the period becomes
        // lPeriodIntegerPart / lDenominatorOfCyclePeriodNum. The loop ends when the remainder is
        // within tolerance of 0 or 1, or after ten digits. Example: 0.2 becomes 2/10.
        while (dPeriodDecimalPart > dFloatDelta && dPeriodDecimalPart < 1 - dFloatDelta && lDenominatorOfCyclePeriodNum < 1E10)
        {
          dPeriodDecimalPart *= 10;
          lPeriodIntegerPart = lPeriodIntegerPart * 10 + Convert.ToInt64(Math.Floor(dPeriodDecimalPart + dFloatDelta));
          dPeriodDecimalPart -= Math.Floor(dPeriodDecimalPart + dFloatDelta);
          lDenominatorOfCyclePeriodNum *= 10;
          // Rounding error grows tenfold with each multiplication, so the tolerance grows with it.
          dFloatDelta *= 10;
        }
        // A period needing ten or more digits, such as one with a repeating expansion, leaves the
        // reduced ratio without adjustment.
        if (lDenominatorOfCyclePeriodNum >= 1E10)
          return; // Assume zero
        long lCyclePeriodNum, lDenominatorOfCyclePeriodDenom;
        MakeProperFraction(lPeriodIntegerPart, lDenominatorOfCyclePeriodNum, out lCyclePeriodNum, out lDenominatorOfCyclePeriodDenom);

        // We need the common denominator, to be able to add/subtract/...
        long lIgnore, lMulDenomOfAllOthers;
        // The second output is periodDenom / gcd(ratioDenom, periodDenom). This is the smallest
        // factor that makes the ratio denominator a multiple of the period denominator. Example:
        // 45/512 with 0.2 ms (1/5) gives factor 5 and 225/2560; with 2.5 ms (5/2) the factor is 1.
        MakeProperFraction(iRatioTechUnitsDenom, lDenominatorOfCyclePeriodDenom, out lIgnore, out lMulDenomOfAllOthers);
        // Extend the numerator and the denominator of "dwRatioTechUnitsNum / iRatioTechUnitsDenom"
        // by multiplying with the same number. That retains its value.
        dwRatioTechUnitsNum = dwRatioTechUnitsNum * lMulDenomOfAllOthers;
        iRatioTechUnitsDenom = iRatioTechUnitsDenom * lMulDenomOfAllOthers;
      }
      catch (Exception)
      {
        // do as if cycle time was zero
      }
    }
    #endregion

    #region General
    /// <summary>
    /// driveId
    /// </summary>
    public static readonly uint DRIVEID = 0x03FD;
    /// <summary>
    /// virtual
    /// </summary>
    public static readonly uint VIRTUAL = 0x0410;

    // Basic
    /// <summary>
    /// ratioTechUnits_denom
    /// </summary>
    public static readonly uint RATIOTECHUNITSDENOM = 0x041B;
    /// <summary>
    /// ratioTechUnits_num
    /// </summary>
    public static readonly uint RATIOTECHUNITSNUM = 0x041C;
    /// <summary>
    /// movementType
    /// </summary>
    public static readonly uint MOVEMENTTYPE = 0x0424;
    /// <summary>
    /// tPositionPeriod
    /// </summary>
    public static readonly uint POSITIONPERIOD = 0x0425;
    /// <summary>
    /// rampType
    /// </summary>
    public static readonly uint RAMPTYPE = 0x0426;
    /// <summary>
    /// jerk
    /// </summary>
    public static readonly uint RAMPJERK = 0x0478;
    // Monitoring
    /// <summary>
    /// positiveSWLimit
    /// </summary>
    public static readonly uint SWLIMITPOSITIVE = 0x04B0;
    /// <summary>
    /// negativeSWLimit
    /// </summary>
    public static readonly uint SWLIMITNEGATIVE = 0x04B1;
    /// <summary>
    /// swLimitsEnable
    /// </summary>
    public static readonly uint SWLIMITENABLE = 0x04B5;
    /// <summary>
    /// maxVelocity
    /// </summary>
    public static readonly uint SWMAXVELOCITY = 0x0459;
    /// <summary>
    /// maxAcceleration
    /// </summary>
    public static readonly uint SWMAXACCELERATION = 0x0463;
    /// <summary>
    /// maxDeceleration
    /// </summary>
    public static readonly uint SWMAXDECELERATION = 0x046D;
    /// <summary>
    /// maxJerk
    /// </summary>
    public static readonly uint SWMAXJERK = 0x0477;
    /// <summary>
    /// limitsDeceleration
    /// </summary>
    public static readonly uint SWLIMITDECELERATION = 0x04B3;
    
    // Mechanics
    /// <summary>
    /// moduloDoneByDrive
    /// </summary>
    public static readonly uint MODULODONEBYDRIVE = 0x04DA;
    /// <summary>
    /// maxDistance
    /// </summary>
    public static readonly uint MAXDISTANCE = 0x04E2;
    /// <summary>
    /// positionLag check
    /// </summary>
    public static readonly uint ECHECKPOSITIONLAG = 0x04B7;
    /// <summary>
    /// position lag max. value
    /// </summary>
    public static readonly uint MAXPOSITIONLAG = 0x04B8;
    // Virtual master
    /// <summary>
    /// MASTER_VALUE_REFERENCE
    /// </summary>
    public static readonly uint MASTERVALUEREFERENCE = 0x07DA;
    /// <summary>
    /// fltDepthPos
    /// </summary>
    public static readonly uint FILTERDEPTHPOS = 0x07E4;
    /// <summary>
    /// fltDepthVel
    /// </summary>
    public static readonly uint FILTERDEPTHVEL = 0x07E5;
    /// <summary>
    /// timeShift
    /// </summary>
    public static readonly uint TIMESHIFT = 0x07E6;
    // Com
    /// <summary>
    /// COMM_INCH_DISTANCE
    /// </summary>
    public static readonly uint COMM_INCH_DISTANCE = 0x0BB8;
    /// <summary>
    /// COMM_INCH_VELOCITY
    /// </summary>
    public static readonly uint COMM_INCH_VELOCITY = 0x0BB9;
    /// <summary>
    /// COMM_INCH_ACCELERATION
    /// </summary>
    public static readonly uint COMM_INCH_ACCELERATION = 0x0BBA;
    /// <summary>
    /// COMM_INCH_DECELERATION
    /// </summary>
    public static readonly uint COMM_INCH_DECELERATION = 0x0BBB;
    /// <summary>
    /// COMM_INCH_JERK
    /// </summary>
    public static readonly uint COMM_INCH_JERK = 0x0BBC;
    /// <summary>
    /// COMM_MCRP_PARAM
    /// </summary>
    public static readonly uint COMM_MCRP_PARAM = 0x0BBD;
    /// <summary>
    /// COMM_MCWP_VALUE
    /// </summary>
    public static readonly uint COMM_MCWP_VALUE = 0x0BBE;
    #endregion

    #region SoftMotion

    // --- Scaling ---
    // Initial Parameters
    /// <summary>
    /// scaling_incs
    /// </summary>
    public static readonly uint SCALINGINCS = 0x1388;
    /// <summary>
    /// scaling_motorTurns1
    /// </summary>
    public static readonly uint SCALINGMOTORTURNS1 = 0x1389;
    /// <summary>
    /// scaling_motorTurns2
    /// </summary>
    public static readonly uint SCALINGMOTORTURNS2 = 0x138A;
    /// <summary>
    /// scaling_gearOutputTurns1
    /// </summary>
    public static readonly uint SCALINGGEAROUTPUT1 = 0x138B;
    /// <summary>
    /// scaling_gearOutputTurns2
    /// </summary>
    public static readonly uint SCALINGGEAROUTPUT2 = 0x138C;
    /// <summary>
    /// scaling_unitsInApplications
    /// </summary>
    public static readonly uint SCALINGUNITS = 0x138D;
    /// <summary>
    /// invertDirection
    /// </summary>
    public static readonly uint INVERTDIRECTION = 0x138E;
    /// <summary>
    /// is linear motor
    /// </summary>
    public static readonly uint ISLINEARMOTOR = 0x138F;
    // ----- Encoder -----
    // Initial Parameters
    /// <summary>
    /// encoder turns 1
    /// </summary>
    public static readonly uint SCALINGENCODERTURNS1 = 0x1389;
    /// <summary>
    /// encoder turns 2
    /// </summary>
    public static readonly uint SCALINGENCODERTURNS2 = 0x138A;
    // --- General ---
    // Initial Parameters
    /// <summary>
    /// SOFT_MOTION_DEVICE_SCALING
    /// </summary>
    public static readonly uint SCALINGSETTINGSINDRIVE = 0x1392;
    // Additional Parameters
    /// <summary>
    /// logicalDevice
    /// </summary>
    public static readonly uint LOGICALDEVICE = 0x1770;
    /// <summary>
    /// NumberOfOutputStandardMappings (Number of output standard mappings)
    /// </summary>
    public static readonly uint NUMBEROFOUTPUTSTANDARDMAPPINGS = 0x1F40;
    /// <summary>
    /// NumberOfInputStandardMappings (Number of input standard mappings)
    /// </summary>
    public static readonly uint NUMBEROFINPUTSTANDARDMAPPINGS = 0x2134;
    /// <summary>
    /// automaticMapping
    /// </summary>
    public static readonly uint AUTOMATICMAPPING = 0x2327;
    // General Technology Parameters
    /// <summary>
    /// Encoder bit width
    /// </summary>
    public static readonly uint ENCODERBITWIDTH = 0x2710;
    /// <summary>
    /// Maximum output velocity (output)
    /// </summary>
    public static readonly uint MAXIMUMOUTPUTVELOCITYINT = 0x2774;
    /// <summary>
    /// Maximum output velocity (user unit)
    /// </summary>
    public static readonly uint MAXIMUMOUTPUTVELOCITYTU = 0x2775;
    /// <summary>
    /// Minimum output velocity (output)
    /// </summary>
    public static readonly uint MINIMUMOUTPUTVELOCITYINT = 0x2776;
    /// <summary>
    /// Minimum output velocity (user unit)
    /// </summary>
    public static readonly uint MINIMUMOUTPUTVELOCITYTU = 0x2777;
    /// <summary>
    /// Zero velocity (in increments)
    /// </summary>
    public static readonly uint ZEROVELOCITYINT = 0x2778;
    /// <summary>
    /// direction inverted
    /// </summary>
    public static readonly uint DIRECTIONINVERTED = 0x2779;
    /// <summary>
    /// Proportional factor
    /// </summary>
    public static readonly uint KP = 0x27D8;
    /// <summary>
    /// Maximal following error
    /// </summary>
    public static readonly uint MAXFOLLOWINGERROR = 0x27DA;
    /// <summary>
    /// Enable Following Error Check
    /// </summary>
    public static readonly uint ENABLEFOLLOWINGERRORCHECK = 0x27DB;
    /// <summary>
    /// Part velocity/pilot control
    /// </summary>
    public static readonly uint PARTVELOCITYPILOTCONTROL = 0x27DC;
    /// <summary>
    /// Dead time compensation
    /// </summary>
    public static readonly uint DEADTIME = 0x27DD;
    #endregion
  }
}
