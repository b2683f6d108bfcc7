using System;

namespace Agilent.MassSpectrometry.MIDAC
{
  //==================================================================================================
  /// <summary>
  /// Exposes integer-based range object that represents the minimum and maximum value accessible by a device.
  /// </summary>
  //==================================================================================================
  public class IntRange : Range<int>, IIntRange
  {
    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Utility function to test for null or empty IntRange.
    /// </summary>
    /// <param name="range">The IntRange instance to test for null or empty.</param>
    /// <returns>True if the IntRange is null or empty.</returns>
    //------------------------------------------------------------------------------------------------
    public static bool IsNullOrEmpty(IIntRange range)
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
    public static bool EqualRanges(IIntRange rng1, IIntRange rng2)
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
        // Equality comes from the first range's Equals.
        return ((IRange<int>)rng1).Equals(rng2);
      }
    }
    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Creates a new Int Range object that is empty.
    /// </summary>
    //------------------------------------------------------------------------------------------------
    public IntRange()
    {
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Creates a new Int Range object that has it's min and max set to be the same.
    /// </summary>
    /// <param name="zeroWidthValue">The integer value that will be in both the min and max value of the range.</param>
    /// <remarks>
    /// The range will not be empty.  
    /// It will be "zero-width."  
    /// The zero-width value will be the same as both the minimum and maximum values of the new Range.
    /// </remarks>
    //------------------------------------------------------------------------------------------------
    public IntRange(int zeroWidthValue)
      : base(zeroWidthValue)
    {
    }

    //------------------------------------------------------------------------------------------------
    /// <summary>
    /// Creates a new Int Range object that is limited by given minimum and maximum integer values.
    /// </summary>
    /// <remarks>
    /// 	<para>The lower value of the pair is given as the first parameter to the constructor, while the upper value of the pair is given as the second parameter to the constructor.</para>
    /// 	<para>Throws an exception if the min value is greater than the max value.</para>
    /// </remarks>
    /// <param name="min">The lower limit of the Range.</param>
    /// <param name="max">The upper limit of the Range.</param>
    //------------------------------------------------------------------------------------------------
    public IntRange(int min, int max)
      : base(min, max)
    {
    }

    /// <summary>
    /// A copy made through the base class copy constructor.
    /// </summary>
    public IntRange(IntRange src)
      : base(src)
    {
    }

    protected override Range<int> VClone()
    {
      return new IntRange(this);
    }

    IRange<int> IRange<int>.Clone()
    {
      return VClone();
    }

    object ICloneable.Clone()
    {
      return VClone();
    }

    IIntRange IIntRange.Clone()
    {
      return VClone() as IIntRange;
    }
  }
}
