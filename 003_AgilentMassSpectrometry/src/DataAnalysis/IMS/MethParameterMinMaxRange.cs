/*
 * Holds a numeric min/max range as a method parameter whose limits are checked against the range's
 * end points rather than a single value. It reuses the limit storage and text formatting of
 * MethParameterLimited with IRange<T> as the value and T as the limit type. Its own Initialize
 * switches limit support on for numeric T after the base constructor has reset it. It also sets a
 * range with unit checks, prints it as text such as "2-5" or "-5 to 3", and reads and writes it as
 * Min and Max XML child elements.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Globalization;
using Agilent.MassSpectrometry.MIDAC;

//
// These are the IMS limits implementations
//
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    /// <summary>
    /// Value and limit types differ here, so the base limit check cannot be used. This class
    /// supplies its own VValidate and LimitCompare, which compare the range end points with limits
    /// of type T.
    /// </summary>
    public class MethParameterMinMaxRange<T> : MethParameterLimited<IRange<T> ,T>, IMethParameterRange<T>
                                               where T : struct, IComparable
    {
        /// <summary>
        /// These are the names of the child elements that hold the range end points inside the
        /// value element.
        /// </summary>
        private const string m_xmlRangeMinStr = "Min";
        private const string m_xmlRangeMaxStr = "Max";

        public MethParameterMinMaxRange() : base()
        {
            // This runs after the base constructor, whose Initialize leaves m_supportsLimits
            // false, and sets it back to true for numeric T. Without this call the Limits setter
            // would throw.
            Initialize( MidacUnits.Unspecified );
        }

        /// <summary>
        /// A null range and an empty range get distinct markers, so they can be told apart from a
        /// real range and from each other.
        /// </summary>
        public override string ToString()
        {
            //
            // Need to take certain extra care to make sure
            // nothing is printed that's outside the range
            //
            if( m_value == null )
            {
                return "<null>";
            }

            if( m_value.IsEmpty == true )
            {
                return "<empty>";
            }

            return VValueString();
        }

        public MethParameterMinMaxRange( MidacUnits units ) : base( units )
        {
            Initialize( units );
        }

        /// <summary>
        /// The base copy constructor carries over the support flag and a clone of the limits, so
        /// Initialize is not needed again here.
        /// </summary>
        public MethParameterMinMaxRange( MethParameterMinMaxRange<T> src ) : base( src )
        {
        }

        protected override IMethParameter<IRange<T>> VClone()
        {
            return new MethParameterMinMaxRange<T>( this );
        }

        /// <summary>
        /// Two null ranges are equal. One null range never equals a non-null one. Two non-null
        /// ranges are compared with the range's own Equals.
        /// </summary>
        protected override bool VEqualValues( IMethParameter source )
        {
            IMethParameterRange<T> otherRange = source as IMethParameterRange<T>;
            if( otherRange == null )
            {
                return false;
            }

            //
            // Need to gracefully handle both values not assigned and
            // only one not assigned since if not assigned, m_value
            // will be null and we can't call Equals on a null m_value!
            //
            if( m_value == null )
            {
                if( otherRange.Value != null )
                {
                    return false;
                }
                return true;
            }
            else
            {
                if( otherRange.Value == null )
                {
                    return false;
                }
            }

            return m_value.Equals( otherRange.Value );
        }

        protected override bool VHasLimits
        {
            get
            {
                return base.VHasLimits;
            }
        }
        /// <summary>
        /// Limits only count as equal when the other parameter is also a
        /// MethParameterMinMaxRange&lt;T&gt; and the base comparison of limits objects agrees.
        /// </summary>
        protected override bool VLimitEqual( IMethParameter<IRange<T>> src )
        {
            return src is MethParameterMinMaxRange<T> && base.VLimitEqual( src );
        }

        /// <summary>
        /// The range wording replaces the single-value prefix. The base applies it only when
        /// withType is true.
        /// </summary>
        protected override string VLimitString( bool withType, string prefixOverride )
        {
            //
            // The .NET (MIDAC) definition of limits doesn't consider "ranges" or even
            // multi-element aggregates generally, so the class (this one) needs
            // to override this function and do something sensible.  Also, if
            // the limits structure hasn't been specified for a base type that
            // supports limits (e.g. sbyte through double primitive types) then
            // this function needs to assume a default full range...
            //
            if( TypeIsInteger( m_typeOfT ) )
            {
                return base.VLimitString( withType, "an integer range with values" );
            }
            return base.VLimitString( withType, "a range with values" );
        }
        /// <summary>
        /// Returns whether the stored value changed, and throws for a value that is not an
        /// IRange&lt;T&gt; or whose units differ from this parameter's.
        /// </summary>
        protected override bool VSetValue( object newValue  )
        {
            if( newValue != null )
            {
                if( !(newValue is IRange<T>) )
                {
                    throw new System.InvalidOperationException( string.Format( "specified value is not of type IRange<{0}>", typeof( T ).ToString() ) );
                }
                IRange<T> rngVal = (IRange<T>)newValue;

                // A parameter with unspecified units accepts a range in any units. Otherwise the
                // units must match exactly, so a range in other units throws instead of being
                // converted.
                if( m_units != MidacUnits.Unspecified )
                {
                    if( m_units != rngVal.Units )
                    {
                        throw new InvalidOperationException( string.Format( "Method parameter requires a range with units of {0}.",
                                                               m_units ));
                    }
                }
            }

            // Going from null to null counts as unchanged, and going from null to a range counts
            // as a change. Otherwise the stored range's Equals decides.
            bool changedValue = ( ( ( m_value == null ) && ( newValue != null ) ) ||
                                  ( ( m_value != null ) && ( m_value.Equals( newValue ) == false ) ) );

            if( newValue != null )
            {
                // The stored value is the range's Clone() result, not the caller's object.
                m_value = ((IRange<T>)newValue).Clone();
            }
            else
            {
                m_value = null;
            }

            return changedValue;
        }

        protected override bool VValidate( bool checkLimits )
        {
            //
            // Only the valid limits & value for this class instance are set
            // by its own code paths, that we're interested in checking validity...
            //
            bool checkVal = false;
            // The base is always called with false, so its single-value limit check never runs on
            // a range. Only its other validation applies.
            if( base.VValidate( checkVal ) == false )
            {
                return false;
            }

            //
            // Limits are checked externally not at SetValue time...
            //
            if( m_value == null )
            {
                return true; //nothing to check
            }
            else if( m_value.IsEmpty == true )
            {
                return true; //nothing to check
            }

            //
            // Then if NO limits validation is required we're fine...
            //
            if( checkLimits == false )
            {
                return true;
            }

            if( m_limits != null )
            {
                bool inLimits = true;

                // Only the end points are tested: with inclusive limits 10 and 100, the range 5-50
                // fails because 5 < 10, while 20-100 passes because 100 is not > 100.
                T valMin = m_value.Min;
                T valMax = m_value.Max;
                if( m_limits.MinimumLimitType == MethParameterLimitType.Exclusive )
                {
                    //
                    // Special note: IRange implies valmin <= valMax so above call fails on LE on
                    // such values not passed through the IRange<T> c'tor & invariant read process.
                    //
                    if( LimitCompare( valMin, m_limits.Minimum ) <= 0 )
                    {
                        inLimits = false;
                    }
                }
                else if( m_limits.MinimumLimitType == MethParameterLimitType.Inclusive )
                {
                    if( LimitCompare( valMin, m_limits.Minimum ) < 0 )
                    {
                        inLimits = false;
                    }
                }

                if( m_limits.MaximumLimitType == MethParameterLimitType.Exclusive )
                {
                    if( LimitCompare( valMax, m_limits.Maximum ) >= 0 )
                    {
                        inLimits = false;
                    }
                }
                else if( m_limits.MaximumLimitType == MethParameterLimitType.Inclusive )
                {
                    if( LimitCompare( valMax, m_limits.Maximum ) > 0 )
                    {
                        inLimits = false;
                    }
                }

                if( inLimits == false )
                {
                    // With inclusive limits 10 and 100 the message reads "range values must be >=
                    // 10 and <= 100".
                    SetValidation( false, "range values must be " + m_limits.LimitString( m_units ) );
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// An empty string is returned for a null or empty range, unlike ToString, which shows a
        /// marker.
        /// </summary>
        protected override string VValueString()
        {
            IRange<T> rng = this.m_value;

            if( rng == null || rng.IsEmpty )
            {
                return string.Empty;
            }

            //
            // Special case x to y and -x to -y...
            //
            string separator = "-";
            // A negative minimum would make "-5--2" hard to read, so " to " is used and gives "-5
            // to -2". Otherwise a hyphen gives "2-5".
            if( Convert.ToDouble( rng.Min ) < 0.0 )
            {
                separator = " to ";
            }

            // Integer ranges and ranges with unspecified units print Min and Max as they are.
            // Floating-point ranges with units are rounded to the decimals tied to those units.
            if( ( this.m_units == MidacUnits.Unspecified ) ||
                ( TypeIsInteger( m_typeOfT ) == true ) )
            {
                return string.Format( "{0}{1}{2}",
                                       rng.Min,
                                       separator,
                                       rng.Max );
            }
            else if( TypeIsFloatingPoint( m_typeOfT ) == true )
            {
                int digitsPastDecimal = MidacNumericPrecisionLibrary.DigitsAfterDecimal( m_units );
                return string.Format( "{0}{1}{2}",
                                      MidacNumericPrecisionLibrary.FormatDouble( Convert.ToDouble( rng.Min),
                                                                                   digitsPastDecimal ),
                                      separator,
                                      MidacNumericPrecisionLibrary.FormatDouble( Convert.ToDouble(rng.Max ),
                                                                                  digitsPastDecimal ) );
            }
            else
            {
                return base.VValueString();
            }
        }

        //
        // Serialization
        //
        protected override void VXmlReadValues( XPathNodeIterator nodeIter )
        {
            //
            // Check that we are working with the correct kind of MethParameter...
            //
            if( nodeIter.Current.GetAttribute( m_xmlKeyString, "" ) != m_usageKey )
            {
                // The usage key attribute must match this parameter's key, so data from another
                // kind of parameter is not loaded into it.
                throw new System.Exception( "Usage key mismatch in MethParameterSet" );
            }

            //
            // Find and decode the value string...
            //
            string minString = null;
            string maxString = null;

            // Min and Max are read as children of the value element.
            XPathNavigator nav = nodeIter.Current.SelectSingleNode( m_xmlValueString );
            XPathNavigator valueNav = nav.SelectSingleNode( m_xmlRangeMinStr );

            if( valueNav != null )
            {
                minString = valueNav.Value;
            }

            valueNav = nav.SelectSingleNode( m_xmlRangeMaxStr );
            if( valueNav != null )
            {
                maxString = valueNav.Value;
            }

            // Both Min and Max must be present to set the range. If either is missing, the value
            // is replaced by a new Range<T> in this parameter's units.
            if( (minString != null) && (maxString != null) )
            {
                // An existing range object is reused and updated in place through SetMinMax. A new
                // one is created only when the value is null.
                if( m_value == null )
                {
                    m_value = new Range<T>();
                    m_value.Units = m_units;
                }
                // Invariant culture matches how VXmlWriteValues writes the numbers, so "1.5" reads
                // back the same whatever the current culture.
                T valueMin = (T)System.Convert.ChangeType( minString, typeof( T ), System.Globalization.CultureInfo.InvariantCulture );
                T valueMax = (T)System.Convert.ChangeType( maxString, typeof( T ), System.Globalization.CultureInfo.InvariantCulture );
                m_value.SetMinMax( valueMin, valueMax );
            }
            else
            {
                m_value = new Range<T>();
                m_value.Units = m_units;
            }
        }

        protected override void VXmlWriteValues( XmlWriter writer )
        {
            writer.WriteStartElement( m_xmlValueString );

            IRange<T> theRange = m_value;
            // A null or empty range writes an empty value element. When read back, that gives a
            // new Range<T> with no Min or Max.
            if( theRange != null && theRange.IsEmpty == false )
            {
                writer.WriteElementString( m_xmlRangeMinStr,
                                    Convert.ToString( theRange.Min,
                                                      System.Globalization.CultureInfo.InvariantCulture ) );
                writer.WriteElementString( m_xmlRangeMaxStr,
                                    Convert.ToString( theRange.Max,
                                                      System.Globalization.CultureInfo.InvariantCulture ) );
            }
            writer.WriteEndElement();
        }
        
        //
        // Support functions
        //
        private void Initialize( MidacUnits units )
        {
            //
            // We can only use a subset of types for limits...
            //
            Type check = typeof( T );
            // Limits are switched on for the numeric value types. Any other struct makes the
            // constructor throw.
            if( TypeIsFloatingPoint( check ) ||
                TypeIsInteger( check ) )
            {
                m_supportsLimits = true;
            }
            else
            {
                throw new System.InvalidOperationException( "T must be a numeric value type for MethParameterMinMaxRange<T>" );
            }
        }
        /// <summary>
        /// Range end points and limits share the same type T, so double and float compare natively.
        /// Every other numeric type is widened to long before comparing.
        /// </summary>
        private int LimitCompare( T value, T limit )
        {
            Type useType = typeof( T );
            if( useType == typeof( double ) )
            {
                return Convert.ToDouble( value ).CompareTo( Convert.ToDouble( limit ) );
            }
            else if( useType == typeof( float ) )
            {
                return Convert.ToSingle( value ).CompareTo( Convert.ToSingle( limit ) );
            }
            else
            {
                return Convert.ToInt64( value ).CompareTo( Convert.ToInt64( limit ) );
            }
        }
    }
}
