/*
 * Declares a generic range over a comparable value type: bounds, a unit tag, emptiness and
 * symmetry tests, containment checks, narrowing to another range, and a typed clone.
 */
using System;

namespace Agilent.MassSpectrometry.MIDAC
{
    // Interface for data access ranges

    public interface IRange<T> : ICloneable where T : struct, IComparable
    {
        double Center { get; }
        T Min { get; }
        T Max { get; }
        /// <summary>
        /// Min and Max are read-only, so through this interface SetMinMax is the only way to change
        /// the bounds, and it sets both together.
        /// </summary>
        void SetMinMax(T min, T max);
        MidacUnits Units { get; set; }

        bool IsEmpty { get; }
        bool IsSymmetric { get; }
        bool IsZeroWidth { get; }

        void Clear();
        bool Equals(IRange<T> other);
        bool Contains(T value);
        bool Contains(IRange<T> otherRange);
        void ConstrainTo(IRange<T> constraintRange);

        /// <summary>
        /// Adds a typed Clone alongside the object-returning one inherited from ICloneable.
        /// </summary>
        IRange<T> Clone();
        string ToString();
    }
}
