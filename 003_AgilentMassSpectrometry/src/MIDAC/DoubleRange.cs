using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.MIDAC
{
  //==================================================================================================
  /// <summary>
  /// Exposes double-based range object that represents the minimum and maximum value accessible by a device.
  /// </summary>
  //==================================================================================================
  public class DoubleRange : Range<double>, IDoubleRange, DataAnalysis.IRange
  {
    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Utility function to test for null or empty DoubleRange.
    /// </summary>
    /// <param name="range">The DoubleRange instance to test for null or empty.</param>
    /// <returns>True if the DoubleRange is null or empty.</returns>
    //------------------------------------------------------------------------------------------------
    public static bool IsNullOrEmpty(IDoubleRange range)
    {
      // Null and empty are treated alike.
      if ((range == null) || (range.IsEmpty))
      {
        return true;
      }
      return false;
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Tests two IRange instances for null or two empty interfaces. 
    /// </summary>
    /// <param name="rng1">First range instance to test.</param>
    /// <param name="rng2">Second range instance to test.</param>
    /// <returns>True if the two range objects are equal (even if both null).</returns>
    //------------------------------------------------------------------------------------------------
    public static bool EqualRanges(IDoubleRange rng1, IDoubleRange rng2)
    {
      // Two nulls are equal; a null and a non-null range are not.
      if (rng1 == null)
      {
        if (rng2 == null)
        {
          return true;
        }
        else
        {
          return false;
        }
      }
      else if (rng2 == null)
      {
        return false;
      }
      else
      {
        // Equality comes from the first range's Equals, so the result can differ when the two
        // ranges are of different types.
        return ((IRange<double>)rng1).Equals(rng2);
      }
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Tests two arrays of IRange instances for null or if all contents of the arrays are null or empty. 
    /// </summary>
    /// <param name="da1">First array to test.</param>
    /// <param name="da2">Second array to test.</param>
    /// <returns>True if the two range arrays are equal (even if both null).</returns>
    /// <remarks>
    /// Does not test order of items in respective arrays.
    /// </remarks>
    //------------------------------------------------------------------------------------------------
    public static bool EqualRangeArrays(IDoubleRange[] da1, IDoubleRange[] da2)
    {
      // Two null arrays are equal; a null array never equals a non-null one, even an empty one.
      if (da1 == null)
      {
        if (da2 == null)
        {
          return true;
        }
        else
        {
          return false;
        }
      }
      else if (da2 == null)
      {
        return false;
      }
      else if (da1.Length != da2.Length)
      {
        return false;
      }
      else
      {
        // copy the array of the second array into a list
        List<IDoubleRange> unmatched = new List<IDoubleRange>(da2);

        foreach (IDoubleRange range1 in da1)
        {
          // find a matching IDoubleRange instance in the list
          bool matched = false;
          // The search runs backwards so RemoveAt does not shift the entries still to be checked.
          for (int j = unmatched.Count - 1; j >= 0; j--)
          {
            IDoubleRange range2 = unmatched[j];
            if (EqualRanges(range1, range2))
            {
              matched = true;
              unmatched.RemoveAt(j);
              break;
            }
          }
          if (!matched)
          {
            return false;
          }
        }
      }

      // if we got this far, everything was a match.
      return true;
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Creates a new Double Range object that is empty.
    /// </summary>
    //------------------------------------------------------------------------------------------------
    public DoubleRange()
    {
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Creates a new Double Range object that has it's min and max set to be the same.
    /// </summary>
    /// <param name="zeroWidthValue">The double value that will be in both the min and max value of the range.</param>
    /// <remarks>
    /// The range will not be empty.  
    /// It will be "zero-width."  
    /// The zero-width value will be the same as both the minimum and maximum values of the new Range.
    /// </remarks>
    //------------------------------------------------------------------------------------------------
    public DoubleRange(double zeroWidthValue)
      : base(zeroWidthValue)
    {
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Creates a new Double Range object that is limited by given minimum and maximum double values.
    /// </summary>
    /// <remarks>
    /// 	<para>The lower value of the pair is given as the first parameter to the constructor, while the upper value of the pair is given as the second parameter to the constructor.</para>
    /// 	<para>Throws an exception if the min value is greater than the max value.</para>
    /// </remarks>
    /// <param name="min">The lower limit of the Range.</param>
    /// <param name="max">The upper limit of the Range.</param>
    //------------------------------------------------------------------------------------------------
    public DoubleRange(double min, double max)
      : base(min, max, MidacUnits.Unspecified)
    {
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Creates a new Double Range object with a defined upper and lower limit of double values and a Units type.
    /// </summary>
    /// <remarks>
    /// 	<para>The lower value of the pair is given as the first parameter to the constructor, while the upper value of the pair is given as the second parameter to the constructor.</para>
    /// 	<para>Throws an exception if the min value is greater than the max value.</para>
    /// </remarks>
    /// <param name="min">The lower limit of the Range.</param>
    /// <param name="max">The upper limit of the Range.</param>
    /// <param name="units">The units type of the range.</param>
    //------------------------------------------------------------------------------------------------
    public DoubleRange(double min, double max, MidacUnits units)
      : base(min, max, units)
    {
    }


    public DoubleRange(DoubleRange src)
      : base(src)
    {
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Constructor from some base double range.
    /// </summary>
    /// <param name="src">The double range reference to copy from.</param>
    //------------------------------------------------------------------------------------------------
    public DoubleRange(IDoubleRange src)
    {
      // A null or empty source leaves this range empty, and its units are not copied.
      if (!IsNullOrEmpty(src))
      {
        (this as IRange<double>).SetMinMax(src.Min, src.Max);
        (this as IRange<double>).Units = src.Units;
      }
    }

    protected override Range<double> VClone()
    {
      return new DoubleRange(this);
    }


    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Floating point-specific value used in comparing doubles.
    /// </summary>
    /// <param name="value">The value to be added to the epsilon.</param>
    /// <returns>The value with it's epsilon added to it.</returns>
    /// <remarks>
    ///	Used to get a value that is slightly greater than the given double value.
    ///	</remarks>
    //------------------------------------------------------------------------------------------------
    protected override double VAddEpsilon(double value)
    {
      // Same fixed epsilon as DoubleCwRange, so equality between ranges is effectively exact
      // except near zero.
      return value + 1.0E-323;
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Floating point-specific value used in comparing doubles.
    /// </summary>
    /// <param name="value">The value to be subtracted from the epsilon.</param>
    /// <returns>The value with it's epsilon subtracted from it.</returns>
    /// <remarks>
    ///	Used to get a value that is slightly less than the given double value.
    ///	</remarks>
    //------------------------------------------------------------------------------------------------
    protected override double VSubEpsilon(double value)
    {
      return value - 1.0E-323;
    }

    IRange<double> IRange<double>.Clone()
    {
      return this.VClone();
    }

    IDoubleRange IDoubleRange.Clone()
    {
      return VClone() as IDoubleRange;
    }

    object ICloneable.Clone()
    {
      return VClone();
    }

    DataAnalysis.IRange DataAnalysis.IRange.Clone()
    {
      return VClone() as DataAnalysis.IRange;
    }

    double DataAnalysis.IRange.End
    {
      get { return ((IRange<double>)this).Max; }
    }

    bool DataAnalysis.IRange.Equals(DataAnalysis.IRange other)
    {
      return Equals((object)other);
    }

    string DataAnalysis.IRange.ExtendedValueString(bool withUnits, out int nValues)
    {
      throw new NotSupportedException();
    }

    bool DataAnalysis.IRange.IsEmpty()
    {
      // Null or empty counts as empty.
      return IsNullOrEmpty(this);
    }

    bool DataAnalysis.IRange.IsValueWithinRange(double valToCheck)
    {
      return ((IRange<double>)this).Contains(valToCheck);
    }

    /// <summary>
    /// The DataAnalysis members that throw here are not implemented by this class.
    /// </summary>
    void DataAnalysis.IRange.SetEmpty()
    {
      throw new NotSupportedException();
    }

    double DataAnalysis.IRange.Start
    {
      get { return ((IRange<double>)this).Min; }
    }

    string DataAnalysis.IRange.ValueString(bool withUnits, out int nValues)
    {
      throw new NotSupportedException();
    }

    void DataAnalysis.IRange.WriteXml(XmlWriter writer)
    {
      throw new NotSupportedException();
    }

    #region IConsistency Members

    bool DataAnalysis.IConsistency.CheckingSuspended
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    bool DataAnalysis.IConsistency.HasChanged
    {
      get { throw new NotSupportedException(); }
    }

    void DataAnalysis.IConsistency.MakeConsistent()
    {
      throw new NotSupportedException();
    }

    #endregion


    #region IUnitsAndPrecision Members

    void DataAnalysis.IUnitsAndPrecision.CopyFrom(DataAnalysis.IUnitsAndPrecision source)
    {
      throw new NotSupportedException();
    }

    DataAnalysis.DataUnit DataAnalysis.IUnitsAndPrecision.DataUnit
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    DataAnalysis.DataValueType DataAnalysis.IUnitsAndPrecision.DataValueType
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    bool DataAnalysis.IUnitsAndPrecision.Equals(DataAnalysis.IUnitsAndPrecision other)
    {
      throw new NotSupportedException();
    }

    long DataAnalysis.IUnitsAndPrecision.PrecisionDigits
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    DataAnalysis.DisplayPrecisionType DataAnalysis.IUnitsAndPrecision.PrecisionType
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    #endregion

    #region IReadOnlyObject Members

    bool DataAnalysis.IReadOnlyObject.IsReadOnly
    {
      // Always reports writable, and ReadOnly returns null.
      get { return false; }
    }

    DataAnalysis.IReadOnlyObject DataAnalysis.IReadOnlyObject.ReadOnly()
    {
      return null;
    }

    #endregion
  }
}
