using System;
using System.Linq;
using System.Xml;

using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.MIDAC
{
  //==================================================================================================
  /// <summary>
  /// The concrete Double Center Width Range implementation.
  /// </summary>
  //==================================================================================================
  public class DoubleCwRange : CenterRange<double>, IDoubleCenterRange, DataAnalysis.IRange
  {
    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Creates a new Double CW Range object that is empty.
    /// </summary>
    //------------------------------------------------------------------------------------------------
    public DoubleCwRange()
    {
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Creates a new Double CW Range object that has it's min and max set to be the same as the center.
    /// </summary>
    /// <param name="center">The double value to have at the center, min and max of the range.</param>
    /// <remarks>Both at the min and max values will be set to the center value, making the range zero-width.</remarks>
    //------------------------------------------------------------------------------------------------
    public DoubleCwRange(double center)
      : base(center, center, center, MidacUnits.Unspecified)
    {
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Creates a new Double CW Range object with with a defined center surrounded by a given min and max.
    /// </summary>
    /// <param name="center">The center of the new range.</param>
    /// <param name="min">The minimum value of the new range.</param>
    /// <param name="max">The maximum value of the new range.</param>
    /// <remarks>
    /// The given min and max double values do not need to be equal distance from the definition of the center value.  
    /// However, the range must include the definition of the center, otherwise it will be out of bounds.
    /// </remarks>
    //------------------------------------------------------------------------------------------------
    public DoubleCwRange(double center, double min, double max)
      : base(center, min, max, MidacUnits.Unspecified)
    {
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Creates a new Double CW Range object with with a defined center surrounded by a given min and max.
    /// </summary>
    /// <param name="center">The center of the new range.</param>
    /// <param name="min">The minimum value of the new range.</param>
    /// <param name="max">The maximum value of the new range.</param>
    /// <param name="units">The data units that the range values will be specified in.</param>
    /// <remarks>
    /// The given min and max double values do not need to be equal distance from the definition of the center value.  
    /// However, the range must include the definition of the center, otherwise it will be out of bounds.
    /// </remarks>
    //------------------------------------------------------------------------------------------------
    public DoubleCwRange(double center, double min, double max, MidacUnits units)
      : base(center, min, max, units)
    {
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Creates a new Double CW Range object that is a deep copy of an existing Double CW Range object.
    /// </summary>
    /// <param name="src">The existing Double CW Range that is to be deep copied into this new object.</param>
    //------------------------------------------------------------------------------------------------
    public DoubleCwRange(DoubleCwRange src)
      : base(src)
    {
    }


    protected override Range<double> VClone()
    {
      return new DoubleCwRange(this);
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
      // Adds a tiny fixed amount rather than a relative tolerance, so for values well away from
      // zero the sum rounds back to the same value and the comparison becomes exact.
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
      // Same as VAddEpsilon, but subtracts the amount.
      return value - 1.0E-323;
    }

    //================================================================================================
    //
    // IDoubleCenterRange INTERFACE
    //
    //================================================================================================
    object ICloneable.Clone()
    {
      return new DoubleCwRange(this);
    }

    IDoubleRange IDoubleRange.Clone()
    {
      return new DoubleCwRange(this);
    }

    IDoubleCenterRange IDoubleCenterRange.Clone()
    {
      return new DoubleCwRange(this);
    }

    IRange<double> IRange<double>.Clone()
    {
      return new DoubleCwRange(this);
    }

    DataAnalysis.IRange DataAnalysis.IRange.Clone()
    {
      // Clones through VClone, so derived classes get their own copy type here.
      return VClone() as DataAnalysis.IRange;
    }

    double DataAnalysis.IRange.End
    {
      get { return ((IRange<double>)this).Max; }
    }

    bool DataAnalysis.IRange.Equals(DataAnalysis.IRange other)
    {
      // Goes through object.Equals, which in turn uses the range's own equality.
      return Equals((object)other);
    }

    string DataAnalysis.IRange.ExtendedValueString(bool withUnits, out int nValues)
    {
      throw new NotSupportedException();
    }

    bool DataAnalysis.IRange.IsEmpty()
    {
      // Null or empty counts as empty, and emptiness includes an unset centre.
      return DoubleRange.IsNullOrEmpty(this as IDoubleRange);
    }

    bool DataAnalysis.IRange.IsValueWithinRange(double valToCheck)
    {
      // Containment comes from Range<double>.Contains.
      return ((IRange<double>)this).Contains(valToCheck);
    }

    void DataAnalysis.IRange.SetEmpty()
    {
      // The DataAnalysis members that throw here are not implemented by this class, so callers
      // must stick to the MIDAC interfaces.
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
      // Always reports writable, and ReadOnly returns null, so no read-only view can be obtained.
      get { return false; }
    }

    DataAnalysis.IReadOnlyObject DataAnalysis.IReadOnlyObject.ReadOnly()
    {
      return null;
    }

    #endregion
  }
}
