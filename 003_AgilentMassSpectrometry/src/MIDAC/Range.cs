/*
 * Represents a generic closed interval over a value type, with optional units, where each end may
 * be unset; a range is empty unless both ends are set. The constructors and SetMinMax swap
 * reversed ends, so min never exceeds max once both are set. Public IRange<T> members forward to
 * protected virtual V* methods. VAddEpsilon and VSubEpsilon return their input here; a subclass
 * overrides them to widen the tolerance used by Equals and Contains. Clone, ToString and Equals
 * all route through the same virtuals, so one override changes every path.
 */
using System;

namespace Agilent.MassSpectrometry.MIDAC
{
    // -----------------------------------------------------------------------
    public class Range<T> : IRange<T>, ICloneable where T : struct, IComparable
    {
        /// <summary>
        /// These flags, not the values, decide emptiness. After the parameterless constructor, the
        /// values hold default(T) but are unreadable through Min and Max.
        /// </summary>
        private bool m_minSet;
        private bool m_maxSet;
        private T m_minValue;
        private T m_maxValue;
        private MidacUnits m_units;

        public Range()
        {
            m_minSet = false;
            m_maxSet = false;
            m_units = MidacUnits.Unspecified;
        }

        /// <summary>
        /// Both ends take the same value, giving a zero-width range; FixMinMaxOrder has nothing to
        /// swap.
        /// </summary>
        public Range(T zeroWidthValue)
        {
            m_maxSet = true;
            m_maxValue = zeroWidthValue;
            m_minSet = true;
            m_minValue = zeroWidthValue;
            m_units = MidacUnits.Unspecified;
            FixMinMaxOrder();
        }

        /// <summary>
        /// The ends are ordered on entry, so Range(5, 2) stores min 2 and max 5.
        /// </summary>
        public Range(T min, T max)
        {
            m_minValue = min;
            m_maxValue = max;
            m_minSet = true;
            m_maxSet = true;
            m_units = MidacUnits.Unspecified;
            FixMinMaxOrder();
        }

        public Range(T min, T max, MidacUnits units)
        {
            m_minValue = min;
            m_maxValue = max;
            m_minSet = true;
            m_maxSet = true;
            m_units = units;
            FixMinMaxOrder();
        }

        /// <summary>
        /// No reordering is needed: the source's ends were already ordered by its own constructors
        /// or setters.
        /// </summary>
        public Range(Range<T> src)
        {
            m_minSet = src.m_minSet;
            m_minValue = src.m_minValue;
            m_maxSet = src.m_maxSet;
            m_maxValue = src.m_maxValue;
            m_units = src.m_units;
        }

        protected void SetMinMax(T min, T max)
        {
            m_minValue = min;
            m_maxValue = max;
            m_minSet = true;
            m_maxSet = true;
            FixMinMaxOrder();
        }

        protected bool HasMin { get { return m_minSet; } }

        protected bool HasMax { get { return m_maxSet; } }

        /// <summary>
        /// Clears only the flags. The old values and the units stay in the fields, but Min and Max
        /// throw until new ends are set.
        /// </summary>
        protected virtual void VClear()
        {
            m_minSet = false;
            m_maxSet = false;
        }

        /// <summary>
        /// Acts only on a non-empty range and clamps each end into [constraint.Min,
        /// constraint.Max]. For example, 2–15 constrained to 5–10 becomes 5–10, and 12–20 becomes
        /// the zero-width 10–10. An empty constraint throws from its Min getter.
        /// </summary>
        protected virtual void VConstrainTo(IRange<T> constraint)
        {
            if (m_minSet && m_maxSet)
            {
                if (A_LT_B(m_minValue, constraint.Min))
                {
                    m_minValue = constraint.Min;
                }
                else if (A_GT_B(m_minValue, constraint.Max))
                {
                    m_minValue = constraint.Max;
                }

                if (A_LT_B(m_maxValue, constraint.Min))
                {
                    m_maxValue = constraint.Min;
                }
                else if (A_GT_B(m_maxValue, constraint.Max))
                {
                    m_maxValue = constraint.Max;
                }
            }
        }

        /// <summary>
        /// Two empty ranges are equal whatever their units or stale values. An empty range never
        /// equals a non-empty one. For non-empty ranges, the units must match and each end must
        /// fall in its tolerance band.
        /// </summary>
        protected virtual bool VEquals(IRange<T> other)
        {
            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }
            if (other == null || other.IsEmpty != ((IRange<T>) this).IsEmpty)
            {
                return false;
            }
            if (other.IsEmpty)
            {
                return true;
            }
            if (m_units != other.Units)
            {
                return false;
            }

            // other.Min must lie within [min − epsilon, min + epsilon]. With the identity hooks
            // here, that means exact equality.
            T low = VSubEpsilon(m_minValue);
            T high = VAddEpsilon(m_minValue);
            if (low.CompareTo(other.Min) > 0 || high.CompareTo(other.Min) < 0)
            {
                return false;
            }

            low = VSubEpsilon(m_maxValue);
            high = VAddEpsilon(m_maxValue);
            if (low.CompareTo(other.Max) > 0 || high.CompareTo(other.Max) < 0)
            {
                return false;
            }
            return true;
        }

        protected virtual double VCenter
        {
            get
            {
                if (!(m_minSet && m_maxSet))
                {
                    throw new InvalidOperationException("Can't compute Center of an empty Range<T>");
                }
                try
                {
                    double min = Convert.ToDouble(m_minValue);
                    double max = Convert.ToDouble(m_maxValue);
                    return (max + min) / 2.0;
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException("Range<T> cannot convert type T to a double.", ex.InnerException);
                }
            }
        }

        protected virtual bool VIsEmpty
        {
            get
            {
                if (m_minSet && m_maxSet)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The base range reports itself as symmetric; subclasses may override this.
        /// </summary>
        protected virtual bool VIsSymmetric { get { return true; } }

        protected virtual void VSetMinMax(T min, T max)
        {
            m_minValue = min;
            m_maxValue = max;
            m_minSet = true;
            m_maxSet = true;
            FixMinMaxOrder();
        }

        /// <summary>
        /// Returns an empty string for an empty range. The public ToString override substitutes
        /// "&lt;empty range&gt;" instead.
        /// </summary>
        protected virtual string VToString()
        {
            if (VIsEmpty)
            {
                return String.Empty;
            }

            string minText = m_minValue.ToString();
            string maxText = m_maxValue.ToString();
            // When units are set, both ends are reformatted with the digit count the precision
            // library gives for those units, replacing T's own ToString text.
            if (m_units != MidacUnits.Unspecified)
            {
                int digits = MidacNumericPrecisionLibrary.DigitsAfterDecimal(m_units);
                try
                {
                    minText = MidacNumericPrecisionLibrary.FormatDouble(Convert.ToDouble(m_minValue), digits);
                    maxText = MidacNumericPrecisionLibrary.FormatDouble(Convert.ToDouble(m_maxValue), digits);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException("Range<T> cannot convert type T to a double.", ex.InnerException);
                }
            }

            // A zero-width range prints as its single value, for example "5".
            if (m_minValue.CompareTo(m_maxValue) == 0)
            {
                return minText;
            }

            string separator = "-";
            // A minus sign in either end would make "-" ambiguous, so "-3" and "5" print as "-3 to
            // 5", while 2 and 5 print as "2-5".
            if (minText.IndexOf("-") >= 0 || maxText.IndexOf("-") >= 0)
            {
                separator = " to ";
            }
            return String.Format("{0}{1}{2}", minText, separator, maxText);
        }

        protected virtual T VAddEpsilon(T value)
        {
            return value;
        }

        protected virtual T VSubEpsilon(T value)
        {
            return value;
        }

        protected virtual Range<T> VClone()
        {
            return new Range<T>(this);
        }

        double IRange<T>.Center { get { return VCenter; } }

        /// <summary>
        /// Reading an unset end throws NullReferenceException rather than returning default(T).
        /// </summary>
        T IRange<T>.Min
        {
            get
            {
                if (!m_minSet)
                {
                    throw new NullReferenceException("No minimum value for IRange<T>");
                }
                return m_minValue;
            }
        }

        T IRange<T>.Max
        {
            get
            {
                if (!m_maxSet)
                {
                    throw new NullReferenceException("No maximum value for IRange<T>");
                }
                return m_maxValue;
            }
        }

        void IRange<T>.SetMinMax(T min, T max)
        {
            VSetMinMax(min, max);
        }

        /// <summary>
        /// Changing the units leaves the stored values untouched and only affects equality and
        /// formatting.
        /// </summary>
        MidacUnits IRange<T>.Units { get { return m_units; } set { m_units = value; } }

        bool IRange<T>.IsEmpty { get { return VIsEmpty; } }

        bool IRange<T>.IsZeroWidth
        {
            get
            {
                if (m_minSet && m_maxSet && m_minValue.CompareTo(m_maxValue) == 0)
                {
                    return true;
                }
                return false;
            }
        }

        bool IRange<T>.IsSymmetric { get { return VIsSymmetric; } }

        void IRange<T>.Clear()
        {
            VClear();
        }

        bool IRange<T>.Equals(IRange<T> other)
        {
            return VEquals(other);
        }

        /// <summary>
        /// The test is inclusive at both ends after epsilon widening. A double range 2–5 contains 2
        /// and 5 but not 5.5, and an empty range contains nothing.
        /// </summary>
        bool IRange<T>.Contains(T value)
        {
            if (((IRange<T>) this).IsEmpty)
            {
                return false;
            }
            T low = VSubEpsilon(m_minValue);
            T high = VAddEpsilon(m_maxValue);
            if (value.CompareTo(low) >= 0 && value.CompareTo(high) <= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Equal ranges, including two empty ones, are accepted first. Otherwise, both of other's
        /// ends must lie inside; if other is empty, its Min getter throws.
        /// </summary>
        bool IRange<T>.Contains(IRange<T> other)
        {
            if (VEquals(other))
            {
                return true;
            }
            if (((IRange<T>) this).Contains(other.Min) && ((IRange<T>) this).Contains(other.Max))
            {
                return true;
            }
            return false;
        }

        void IRange<T>.ConstrainTo(IRange<T> constraint)
        {
            VConstrainTo(constraint);
        }

        IRange<T> IRange<T>.Clone()
        {
            return VClone();
        }

        string IRange<T>.ToString()
        {
            return VToString();
        }

        public Range<T> Clone()
        {
            return VClone();
        }

        object ICloneable.Clone()
        {
            return VClone();
        }

        /// <summary>
        /// An object that is not an IRange&lt;T&gt; becomes null through the cast, and VEquals
        /// returns false for it.
        /// </summary>
        public override bool Equals(object obj)
        {
            return VEquals(obj as IRange<T>);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            if (VIsEmpty)
            {
                return "<empty range>";
            }
            return VToString();
        }

        // -----------------------------------------------------------------------
        private void FixMinMaxOrder()
        {
            // Ordering applies only once both ends exist; a half-set range is left as is.
            if (m_minSet && m_maxSet)
            {
                if (m_minValue.CompareTo(m_maxValue) > 0)
                {
                    T temp = m_minValue;
                    m_minValue = m_maxValue;
                    m_maxValue = temp;
                }
            }
        }

        /// <summary>
        /// These helpers use IComparable.CompareTo so that VConstrainTo reads as plain comparisons
        /// for any T.
        /// </summary>
        protected bool A_LT_B(T a, T b)
        {
            return a.CompareTo(b) < 0;
        }

        protected bool A_GT_B(T a, T b)
        {
            return a.CompareTo(b) > 0;
        }
    }
}
