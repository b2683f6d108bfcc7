/*
 * Tests the MIDAC range types: ordered and inclusive bounds, empty ranges, clamping with
 * ConstrainTo, and center ranges, whose center must stay inside the limits and counts in equality.
 */
using System;
using Agilent.MassSpectrometry.MIDAC;
using Xunit;

namespace Tests.Agilent
{
    public class RangeTests
    {
        [Fact]
        public void BoundsAreOrderedAndInclusive()
        {
            // Bounds given in reverse are swapped, so min is 10 and max is 20.
            IRange<int> range = new IntRange(20, 10);
            Assert.Equal(10, range.Min);
            Assert.Equal(20, range.Max);
            Assert.True(range.Contains(10));
            Assert.True(range.Contains(20));
            Assert.False(range.Contains(21));
            Assert.True(range.Contains(new IntRange(12, 18)));
            // A range contains another only if it holds it whole; 5 to 15 sticks out below 10.
            Assert.False(range.Contains(new IntRange(5, 15)));
        }

        [Fact]
        public void EmptyRangesContainNothingAndEqualEachOther()
        {
            IRange<int> empty = new IntRange();
            Assert.True(empty.IsEmpty);
            Assert.False(empty.Contains(0));
            Assert.Throws<NullReferenceException>(() => empty.Min);
            // Two empty ranges count as equal; an empty one never equals a filled one.
            Assert.True(IntRange.EqualRanges(new IntRange(), new IntRange()));
            Assert.False(IntRange.EqualRanges(new IntRange(), new IntRange(1, 2)));
            Assert.True(IntRange.IsNullOrEmpty(null));

            IRange<int> cleared = new IntRange(1, 2);
            cleared.Clear();
            Assert.True(cleared.IsEmpty);
        }

        [Fact]
        public void ConstrainToClampsEachBound()
        {
            IRange<int> range = new IntRange(5, 30);
            // Each bound is clamped separately: 5 rises to 10 and 30 falls to 20.
            range.ConstrainTo(new IntRange(10, 20));
            Assert.Equal(10, range.Min);
            Assert.Equal(20, range.Max);

            IRange<int> outside = new IntRange(40, 50);
            // Both bounds clamp to 20, leaving a zero-width range at 20.
            outside.ConstrainTo(new IntRange(10, 20));
            Assert.True(outside.IsZeroWidth);
            Assert.Equal(20, outside.Min);
        }

        [Fact]
        public void CenterRangeKeepsItsCenterInsideAndComparesIt()
        {
            IRange<double> centered = new CenterRange<double>(25, 10, 30, MidacUnits.Unspecified);
            Assert.Equal(25.0, centered.Center);
            // 25 is 15 above 10 but only 5 below 30, so the range is not symmetric.
            Assert.False(centered.IsSymmetric);
            Assert.Throws<InvalidOperationException>(() => new CenterRange<double>(40, 10, 30, MidacUnits.Unspecified));

            centered.ConstrainTo(new Range<double>(10, 20));
            // The center is clamped along with the limits, from 25 to 20.
            Assert.Equal(20.0, centered.Center);

            // Equal limits are not enough: a plain range never equals a center range, and the centers must match.
            IRange<double> other = new CenterRange<double>(15, 10, 20, MidacUnits.Unspecified);
            Assert.False(other.Equals(new Range<double>(10, 20)));
            Assert.True(other.Equals(new CenterRange<double>(15, 10, 20, MidacUnits.Unspecified)));
            Assert.False(other.Equals(new CenterRange<double>(12, 10, 20, MidacUnits.Unspecified)));
        }
    }
}
