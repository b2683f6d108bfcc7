using System;
using System.Linq;

namespace Agilent.MassSpectrometry.MIDAC
{
  /// <summary>
  /// Range with a centre kept apart from its limits; the centre need not be the midpoint, but the
  /// constructors and setters keep it within min and max, and the range counts as empty until the
  /// centre is set.
  /// </summary>
  public class CenterRange<T> : Range<T>, ICenterRange<T> where T : struct, IComparable
  {
    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Creates a new, empty CenterRange.
    /// </summary>
    //------------------------------------------------------------------------------------------------
    public CenterRange()
    {
      // Without a set centre the range reports empty even if the base limits were later defined.
      m_centerSet = false;
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Creates a new, "zero width" CenterRange.
    /// </summary>
    /// <param name="zeroWidthValue">The value that will be set in the center of the new CenterRange.</param>
    //------------------------------------------------------------------------------------------------
    public CenterRange(T zeroWidthValue)
      : base(zeroWidthValue)
    {
      // Serves little purpose, but allowed.
      m_centerSet = true;
      m_centerValue = zeroWidthValue;
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Creates a new CenterRange with a given center within a given min and max.
    /// </summary>
    /// <param name="center">The center value of the range.</param>
    /// <param name="min">The minimum value of the range.</param>
    /// <param name="max">The maximum value of the range.</param>
    /// <param name="units">The data units of the range.</param>
    //------------------------------------------------------------------------------------------------
    public CenterRange(T center, T min, T max, MidacUnits units)
    {
      IRange<T> iThisB = this;

      // Limits go through the interface so the overridden VSetMinMax runs; it also sets a midpoint
      // centre, which is replaced just below.
      iThisB.SetMinMax(min, max);
      iThisB.Units = units;

      // Checked against the stored limits, so a center equal to min or max is accepted.
      if ((A_LT_B(center, iThisB.Min)) || (A_GT_B(center, iThisB.Max)))
      {
        throw new InvalidOperationException("Center is outside range of min, max");
      }
      m_centerSet = true;
      m_centerValue = center;
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Creates a new CenterRange that is a deep copy of a given existing CenterRange.
    /// </summary>
    /// <param name="src">The existing CenterRange that is to be copied.</param>
    //------------------------------------------------------------------------------------------------
    public CenterRange(CenterRange<T> src)
      : base(src)
    {
      // The flag is copied along with the value, so a copy of an empty range stays empty.
      m_centerSet = src.m_centerSet;
      m_centerValue = src.m_centerValue;
    }



    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// The value at the center of the range.
    /// </summary>
    /// <remarks>
    /// The center value may not be in the "middle" of the range if an arbitrary center value was set.
    /// Is meaningless if the range is empty.
    /// </remarks>
    //------------------------------------------------------------------------------------------------
    protected override double VCenter
    {
      get
      {
        if (m_centerSet)
        {
          // A set centre is returned as stored, so for a range from 10 to 20 with centre 12 this
          // gives 12, not 15.
          return Convert.ToDouble(m_centerValue);
        }
        return base.VCenter;
      }
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Virtual method to clear this range.
    /// </summary>
    //------------------------------------------------------------------------------------------------
    protected override void VClear()
    {
      // Clearing the flag alone makes the range empty; the stale centre value is left in place but
      // never read while empty.
      m_centerSet = false;
      base.VClear();
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Constrains the range do that it does not exceed the boundaries established by the given constraint range.
    /// </summary>
    /// <param name="constraint">The range whose values specify the limits the range.</param>
    //------------------------------------------------------------------------------------------------
    protected override void VConstrainTo(IRange<T> constraint)
    {
      // The limits are narrowed first so the centre can be clamped into the new limits; for limits
      // 10 to 20 and a centre of 25, the centre becomes 20.
      base.VConstrainTo(constraint);

      IRange<T> iRangeB = this;

      if (A_LT_B(m_centerValue, iRangeB.Min))
      {
        m_centerValue = iRangeB.Min;
      }
      else if (A_GT_B(m_centerValue, iRangeB.Max))
      {
        m_centerValue = iRangeB.Max;
      }
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Determines whether this range and a given range are equal.
    /// </summary>
    /// <param name="other">The range to which this range is compared.</param>
    /// <returns>True if the ranges are equal.</returns>
    //------------------------------------------------------------------------------------------------
    protected override bool VEquals(IRange<T> other)
    {
      if (!base.VEquals(other))
      {
        return false;
      }

      // A plain range with equal limits is never equal to a center range, since both limits and
      // centre must match.
      ICenterRange<T> cwOther = other as ICenterRange<T>;
      if (cwOther == null)
      {
        return false;
      }

      // The centre matches only within one epsilon step either side, as defined by VAddEpsilon and
      // VSubEpsilon in the concrete class.
      T lowerLimit = VSubEpsilon(m_centerValue);
      T upperLimit = VAddEpsilon(m_centerValue);
      if ((lowerLimit.CompareTo(cwOther.Center) > 0) || (upperLimit.CompareTo(cwOther.Center) < 0))
      {
        return false;
      }

      return true;
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Determines if this range is empty.
    /// </summary>
    /// <value>True if the range is empty.</value>
    /// <remarks>
    /// The range is empty unless its limits are defined and its center value is set.
    /// </remarks>
    //------------------------------------------------------------------------------------------------
    protected override bool VIsEmpty
    {
      get
      {
        // Both defined limits and a set centre are needed to be non-empty.
        if ((!base.VIsEmpty) && (m_centerSet))
        {
          return false;
        }
        return true;
      }
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Determines if this range is symmetric about its center.
    /// </summary>
    //------------------------------------------------------------------------------------------------
    protected override bool VIsSymmetric
    {
      get
      {
        // Compares the distance below the centre with the distance above it; for min 10, centre
        // 15, max 20 both are 5, so the range is symmetric.
        if (!VIsEmpty)
        {
          T lowerHalfWidth = Diff(m_centerValue, ((IRange<T>)this).Min);
          T upperHalfWidth = Diff(((IRange<T>)this).Max, m_centerValue);

          return EqualWithinEpsilon(lowerHalfWidth, upperHalfWidth);
        }

        // An empty range is reported as symmetric.
        return true;
      }
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Sets the limits of this range.
    /// </summary>
    /// <param name="min">The lower limit.</param>
    /// <param name="max">The upper limit.</param>
    /// <remarks>
    /// <para>Also sets the center value to be halfway between the min and max values (actually (min + max) / 2).</para>
    /// </remarks>
    //------------------------------------------------------------------------------------------------
    protected override void VSetMinMax(T min, T max)
    {
      base.VSetMinMax(min, max);

      // Midpoint is taken in double and converted back, so for an int range 1 to 4 the 2.5
      // midpoint is rounded by Convert.ChangeType to 2, not truncated.
      double dCenter = (Convert.ToDouble(min) + Convert.ToDouble(max)) / 2;
      m_centerValue = (T)Convert.ChangeType(dCenter, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
      // Any centre set earlier is overwritten, so the SetCenter methods must assign their centre
      // again after calling this.
      m_centerSet = true;
    }

    protected override string VToString()
    {
      // An empty range prints as an empty string rather than a number.
      if (VIsEmpty)
      {
        return string.Empty;
      }

      MidacUnits dataUnits = (this as IRange<T>).Units;
      int digitsAfter = MidacNumericPrecisionLibrary.DigitsAfterDecimal(dataUnits);

      // Only the centre is printed, with the number of decimals chosen for the range's units.
      return string.Format("{0}",
                            MidacNumericPrecisionLibrary.FormatDouble(Convert.ToDouble(m_centerValue), digitsAfter));
    }

    protected override Range<T> VClone()
    {
      return new CenterRange<T>(this);
    }


    T ICenterRange<T>.Width
    {
      get
      {
        if (VIsEmpty)
        {
          throw new InvalidOperationException("Can't calculate width of an empty CenterRange<T>");
        }

        // Full width is max minus min; for 10 to 20 it is 10.
        return Diff(((IRange<T>)this).Min, ((IRange<T>)this).Max);
      }
    }

    T ICenterRange<T>.WidthPpm
    {
      get
      {
        if (VIsEmpty)
        {
          throw new InvalidOperationException("Can't calculate width of an empty CenterRange<T>");
        }

        // Width in ppm of the centre; for 499.9995 to 500.0005 around 500 it is 2.
        return DiffPpm(((IRange<T>)this).Min, ((IRange<T>)this).Max, m_centerValue);
      }
    }

    T ICenterRange<T>.WidthPct
    {
      get
      {
        if (VIsEmpty)
        {
          throw new InvalidOperationException("Can't calculate width of an empty CenterRange<T>");
        }

        // Width in percent of the centre; for 95 to 105 around 100 it is 10.
        return DiffPct(((IRange<T>)this).Min, ((IRange<T>)this).Max, m_centerValue);
      }
    }

    void ICenterRange<T>.GetHalfWidths(out T lower, out T upper)
    {
      if (VIsEmpty)
      {
        throw new InvalidOperationException("Can't calculate width of an empty CenterRange<T>");
      }

      // Both half widths come out non-negative because the limits surround the centre.
      lower = Diff(((IRange<T>)this).Min, m_centerValue);
      upper = Diff(m_centerValue, ((IRange<T>)this).Max);
    }

    /// <summary>
    /// The width is spread evenly about the centre; for centre 100 and width 4 the limits become 98
    /// and 102.
    /// </summary>
    void ICenterRange<T>.SetCenterWidth(T center, T width)
    {
      double dCenter = Convert.ToDouble(center);
      double dWidth = Convert.ToDouble(width);

      double minVal = dCenter - (0.5 * dWidth);
      double maxVal = dCenter + (0.5 * dWidth);

      T min = (T)Convert.ChangeType(minVal, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
      T max = (T)Convert.ChangeType(maxVal, typeof(T), System.Globalization.CultureInfo.InvariantCulture);

      m_centerValue = center;
      m_centerSet = true;
      // SetMinMax here goes through the base class rather than the interface, so it sets the
      // limits alone and the centre stays.
      SetMinMax(min, max);
    }

    void ICenterRange<T>.SetCenterWidthPpm(T center, T widthPpm)
    {
      double dCenter = Convert.ToDouble(center);
      double dWidthPpm = Convert.ToDouble(widthPpm);
      // A ppm width is relative to the centre; 10 ppm at 500 gives a total width of 0.005, so the
      // limits are 499.9975 and 500.0025.
      double dWidth = dCenter * dWidthPpm / 1.0E6;

      double minVal = dCenter - (0.5 * dWidth);
      double maxVal = dCenter + (0.5 * dWidth);

      T min = (T)Convert.ChangeType(minVal, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
      T max = (T)Convert.ChangeType(maxVal, typeof(T), System.Globalization.CultureInfo.InvariantCulture);

      m_centerValue = center;
      m_centerSet = true;
      SetMinMax(min, max);
    }

    void ICenterRange<T>.SetCenterWidthPct(T center, T widthPct)
    {
      double dCenter = Convert.ToDouble(center);
      double dWidthPct = Convert.ToDouble(widthPct);
      // A percent width is relative to the centre; 10 percent at 200 gives a width of 20, so the
      // limits are 190 and 210.
      double dWidth = dCenter * dWidthPct / 100.0;

      double minVal = dCenter - (0.5 * dWidth);
      double maxVal = dCenter + (0.5 * dWidth);

      T min = (T)Convert.ChangeType(minVal, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
      T max = (T)Convert.ChangeType(maxVal, typeof(T), System.Globalization.CultureInfo.InvariantCulture);

      m_centerValue = center;
      m_centerSet = true;
      SetMinMax(min, max);
    }

    void ICenterRange<T>.SetCenterDeltas(T center, T deltaLow, T deltaHigh)
    {
      double dCenter = Convert.ToDouble(center);
      // The sign of each delta is discarded, so -2 and 2 both move the limit 2 away from the
      // centre.
      double minVal = dCenter - Math.Abs(Convert.ToDouble(deltaLow));
      double maxVal = dCenter + Math.Abs(Convert.ToDouble(deltaHigh));

      T min = (T)Convert.ChangeType(minVal, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
      T max = (T)Convert.ChangeType(maxVal, typeof(T), System.Globalization.CultureInfo.InvariantCulture);

      m_centerValue = center;
      m_centerSet = true;
      SetMinMax(min, max);
    }

    ICenterRange<T> ICenterRange<T>.Clone()
    {
      return VClone() as ICenterRange<T>;
    }

    object ICloneable.Clone()
    {
      return VClone();
    }


    /// <summary>
    /// Result is high minus low; it is negative when the arguments are in the reverse order.
    /// </summary>
    private T Diff(T lowVal, T highVal)
    {
      double diff =
        Convert.ToDouble(highVal) -
        Convert.ToDouble(lowVal);

      return (T)Convert.ChangeType(diff, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
    }

    private T DiffPpm(T lowVal, T highVal, T anchor)
    {
      double halfDiff =
        (Convert.ToDouble(highVal) - Convert.ToDouble(lowVal)) / 2.0;

      double diff =
        2.0E+06 * halfDiff / Convert.ToDouble(anchor);

      return (T)Convert.ChangeType(diff, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
    }

    private T DiffPct(T lowVal, T highVal, T anchor)
    {
      double halfDiff =
        (Convert.ToDouble(highVal) - Convert.ToDouble(lowVal)) / 2.0;

      double diff =
        2.0E+02 * halfDiff / Convert.ToDouble(anchor);

      return (T)Convert.ChangeType(diff, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// True when b lies within one epsilon step of a, as defined by the concrete class.
    /// </summary>
    private bool EqualWithinEpsilon(T a, T b)
    {
      T lowerLimit = VSubEpsilon(a);
      T upperLimit = VAddEpsilon(a);
      if ((lowerLimit.CompareTo(b) > 0) || (upperLimit.CompareTo(b) < 0))
      {
        return false;
      }

      return true;
    }

    //================================================================================================
    //
    // INSTANCE FIELDS
    //
    private T m_centerValue;
    private bool m_centerSet;
  }
}
