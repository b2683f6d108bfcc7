/*
 * Holds a method parameter whose value of type T can be checked against optional minimum and
 * maximum limits of type TLimit, and builds the text that describes those limits. Limits start out
 * null and can only be assigned when Initialize has marked the type pair as supporting them.
 * VValidate compares the value to each side of the limits through LimitCompare and records a
 * failure message through SetValidation. FormatLimits and VLimitString turn the limits into text
 * such as "0 <= X < 10". The constructors and the Limits property work under the base class lock
 * object.
 */
using System;
using System.Text;
using System.Xml.XPath;
using System.Reflection;
using Agilent.MassSpectrometry.MIDAC;

//
// These are the IMS limits implementations, but more general
// (and not used by all the IMS method parameters)
//
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    /// <summary>
    /// TLimit has to be the same type as T for limits to be used, because Initialize only enables
    /// them in that case and VValidate throws when they differ.
    /// </summary>
    public class MethParameterLimited<T,TLimit> : MethParameter<T>, IMethParameterLimited<T,TLimit>
    {
        /// <summary>
        /// Null, or a limits object whose two sides are both NoLimit, counts as having no limits in
        /// VEqualStructures and VHasLimits.
        /// </summary>
        protected IMethParameterLimits<TLimit> m_limits;
        /// <summary>
        /// Set only by Initialize or by copying, and checked by the Limits setter, which refuses
        /// any assignment while this is false.
        /// </summary>
        protected bool m_supportsLimits;
        /// <summary>
        /// Set by Initialize and carried over by the copy constructor.
        /// </summary>
        private bool m_TMatchesTlimit;

        public MethParameterLimited()
        {
            // Initialize resets the limits and support flags, so it runs under the base class lock
            // like the other writers of these fields.
            lock( m_lockObj )
            {
                Initialize( MidacUnits.Unspecified );
            }
        }

        public MethParameterLimited( MidacUnits units ) : base( units )
        {
            lock( m_lockObj )
            {
                Initialize( units );
            }
        }

        /// <summary>
        /// The source limits are cloned so that later changes to the source's limits do not reach
        /// the copy, and a null source keeps the copy null.
        /// </summary>
        public MethParameterLimited( MethParameterLimited<T,TLimit> src ) : base( src )
        {
            lock( m_lockObj )
            {
                m_supportsLimits = src.m_supportsLimits;
                m_TMatchesTlimit = src.m_TMatchesTlimit;
                m_limits = null;
                if( src.m_limits != null )
                {
                    m_limits = src.m_limits.Clone();
                }
            }
        }

        /// <summary>
        /// A non-null prefixOverride wins when withType is true. Otherwise integer types get "an
        /// integer " and floating-point types get "a number". With withType false, or another kind
        /// of type, no prefix is used.
        /// </summary>
        protected virtual string VLimitString( bool withType, string prefixOverride )
        {
            string msgPrefix = null;

            //
            // Use the user-provided prefix if able...
            //
            if( withType == true )
            {
                if( prefixOverride != null )
                {
                    msgPrefix = prefixOverride;
                }
                else if( TypeIsInteger( m_typeOfT ) == true )
                {
                    if( withType == true )
                    {
                        msgPrefix = "an integer ";
                    }
                }
                else if( TypeIsFloatingPoint( m_typeOfT ) == true )
                {
                    if( withType == true )
                    {
                        msgPrefix = "a number";
                    }
                }
            }

            return FormatLimits( msgPrefix );
        }

        protected override IMethParameter<T> VClone()
        {
            return new MethParameterLimited<T,TLimit>( this );
        }

        /// <summary>
        /// The structures match when the base structures match, the other parameter exposes the
        /// same IMethParameterLimited&lt;T,TLimit&gt; shape, and the effective limits agree.
        /// </summary>
        protected override bool VEqualStructures( IMethParameter src )
        {
            if( base.VEqualStructures( src ) == false )
            {
                return false;
            }

            IMethParameterLimited<T,TLimit> otherLimited = src as IMethParameterLimited<T,TLimit>;

            if( otherLimited == null )
            {
                return false;
            }

            //
            // Get our limits pointer (using the convention that
            // a null or noLimit limits object is considered the same
            // as a null m_limits pointer...
            //
            IMethParameterLimits<TLimit> myLimits = null;
            // A limits object with NoLimit on both sides is dropped to null here, so it compares
            // equal to a parameter that has no limits object at all.
            if( m_limits != null )
            {
                if( (m_limits.MinimumLimitType != MethParameterLimitType.NoLimit) ||
                    (m_limits.MaximumLimitType != MethParameterLimitType.NoLimit) )
                {
                    myLimits = m_limits;
                }
            }

            IMethParameterLimits<TLimit> otherLimits = null;
            if( otherLimited.Limits != null )
            {
                if( (otherLimited.Limits.MinimumLimitType != MethParameterLimitType.NoLimit) ||
                    (otherLimited.Limits.MaximumLimitType != MethParameterLimitType.NoLimit) )
                {
                    otherLimits = otherLimited.Limits;
                }
            }

            // Both null gives true and exactly one null gives false. Only when both sides really
            // have limits are the limits objects themselves compared with Equals.
            if( myLimits == null )
            {
                //
                // Compare limits
                //
                if( otherLimits == null )
                {
                    return true;
                }
                return false;
            }
            else if( otherLimits == null )
            {
                return false;
            }
            return myLimits.Equals( otherLimits );
        }

        protected override bool VHasLimits
        {
            get 
            { 
                // A type without limit support reports no limits even if a limits object is
                // present.
                if( m_supportsLimits == true )
                {
                    if( m_limits != null )
                    {
                        if( (m_limits.MinimumLimitType != MethParameterLimitType.NoLimit) ||
                            (m_limits.MaximumLimitType != MethParameterLimitType.NoLimit) )
                        {
                            return true; // we have limits...
                        }
                    }
                }
                return false; // we have no limits...
            }
        }

        /// <summary>
        /// Unlike VEqualStructures, this compares the raw fields, so a NoLimit/NoLimit object does
        /// not equal null here. The other parameter must be a MethParameterLimited of the same type
        /// pair.
        /// </summary>
        protected override bool VLimitEqual( IMethParameter<T> src )
        {
            MethParameterLimited<T, TLimit> otherLimited = src as MethParameterLimited<T, TLimit>;
            if( otherLimited == null )
            {
                return false;
            }
            return object.Equals( m_limits, otherLimited.m_limits );
        }

        /// <summary>
        /// The base validation runs first. The limit check is done only when checkLimits is true,
        /// and a null limits object always passes.
        /// </summary>
        protected override bool VValidate( bool checkLimits )
        {
            //
            // First, base class method must pass...
            //
            if( base.VValidate( checkLimits ) == false) 
            {
                return false;
            }

            //
            // Then if NO limits validation is required we're fine...
            //
            if( checkLimits == false )
            {
                return true;
            }

            //
            // First sanity check the limits object type...
            //
            if( m_limits != null )
            {
                // LimitCompare needs value and limit of the same type for a reliable ordering, so
                // a mismatched type pair with limits present is treated as an error and throws
                // instead of returning false.
                if( m_typeOfT != typeof( TLimit ) )
                {
                    throw new System.InvalidOperationException( "MethParameterLimited<T,TLimit> cannot validate values of type " +
                                          m_typeOfT.ToString() + " against limits of type " + typeof( TLimit ).ToString() );
                }
            }

            //
            // Now check limits, if any...
            //
            if( m_limits != null )
            {
                bool inLimits = true;
                // An exclusive minimum rejects a value equal to it, and an inclusive one accepts
                // it. With a minimum of 0, the value 0 fails Exclusive because the comparison
                // gives 0, which is <= 0, but passes Inclusive. A NoLimit side is not checked.
                if( m_limits.MinimumLimitType == MethParameterLimitType.Exclusive )
                {
                    if( LimitCompare( m_value, m_limits.Minimum ) <= 0 )
                    {
                        inLimits = false;
                    }
                }
                else if( m_limits.MinimumLimitType == MethParameterLimitType.Inclusive )
                {
                    if( LimitCompare( m_value, m_limits.Minimum ) < 0 )
                    {
                        inLimits = false;
                    }
                }

                if( m_limits.MaximumLimitType == MethParameterLimitType.Exclusive )
                {
                    if( LimitCompare( m_value, m_limits.Maximum ) >= 0 )
                    {
                        inLimits = false;
                    }
                }
                else if( m_limits.MaximumLimitType == MethParameterLimitType.Inclusive )
                {
                    if( LimitCompare( m_value, m_limits.Maximum ) > 0 )
                    {
                        inLimits = false;
                    }
                }

                // The message comes from the limits object's own LimitString, so a 0 inclusive to
                // 10 exclusive limit reads "value must be >= 0 and < 10".
                if( inLimits == false )
                {
                    string msg = string.Format( "value must be {0}",
                                                m_limits.LimitString( m_units ) );
                    SetValidation( false, msg );
                    return false;
                }
            }

            return true;
        }

        //
        // IMethParameterLimited<T,TLimit> I/F
        //
        IMethParameterLimits<TLimit> IMethParameterLimited<T,TLimit>.Limits
        {
            get 
            { 
                // The getter returns the stored limits instance, not a clone, so changes made
                // through it alter this parameter's limits.
                lock( m_lockObj )
                {
                    return m_limits;
                }
            }
            set 
            {
                lock( m_lockObj )
                {
                    // This also throws when null is assigned to a type that does not support
                    // limits.
                    if( m_supportsLimits == false )
                    {
                        throw new System.InvalidOperationException( "MethParameterLimited<T,TLimit> cannot use limits of type " +
                                              typeof( TLimit ).ToString() + "with values of type " + m_typeOfT.ToString() );
                    }
                    if( value != null )
                    {
                        // The incoming limits are cloned, so the caller's object stays separate
                        // from this parameter after the assignment.
                        m_limits = value.Clone();
                    }
                    else
                    {
                        m_limits = null;
                    }
                }
            }
        }

        string IMethParameterLimited<T,TLimit>.LimitString( bool withType )
        {
            return VLimitString( withType, null );
        }

        /// <summary>
        /// Gives the text of the smallest value of the ten built-in numeric types, or "" for any
        /// other type. The text uses the current culture. TypeMaxString follows the same pattern
        /// for the largest value.
        /// </summary>
        private string TypeMinString( Type theType )
        {
            if( theType == typeof( double ))
            {
                return double.MinValue.ToString();
            }
            else if( theType == typeof( int ))
            {
                return int.MinValue.ToString();
            }
            else if( theType == typeof( short ))
            {
                return System.Int16.MinValue.ToString();
            }
            else if( theType == typeof( long ))
            {
                return long.MinValue.ToString();
            }
            else if( theType == typeof( float ))
            {
                return float.MinValue.ToString();
            }
            else if( theType == typeof( byte ))
            {
                return System.Byte.MinValue.ToString();
            }
            else if( theType == typeof( sbyte ))
            {
                return System.SByte.MinValue.ToString();
            }
            else if( theType == typeof( ushort ))
            {
                return System.UInt16.MinValue.ToString();
            }
            else if( theType == typeof( uint ))
            {
                return System.UInt32.MinValue.ToString();
            }
            else if( theType == typeof( ulong ))
            {
                return System.UInt64.MinValue.ToString();
            }
            return "";
        }
        private string TypeMaxString( Type theType )
        {
            if( theType == typeof( double ))
            {
                return double.MaxValue.ToString();
            }
            else if( theType == typeof( int ))
            {
                return int.MaxValue.ToString();
            }
            else if( theType == typeof( short ))
            {
                return System.Int16.MaxValue.ToString();
            }
            else if( theType == typeof( long ))
            {
                return long.MaxValue.ToString();
            }
            else if( theType == typeof( float ))
            {
                return float.MaxValue.ToString();
            }
            else if( theType == typeof( byte ))
            {
                return System.Byte.MaxValue.ToString();
            }
            else if( theType == typeof( sbyte ))
            {
                return System.SByte.MaxValue.ToString();
            }
            else if( theType == typeof( ushort ))
            {
                return System.UInt16.MaxValue.ToString();
            }
            else if( theType == typeof( uint ))
            {
                return System.UInt32.MaxValue.ToString();
            }
            else if( theType == typeof( ulong ))
            {
                return System.UInt64.MaxValue.ToString();
            }
            return "";
        }

        //
        // Support functions
        //
        private string FormatLimits( string msgPrefix )
        {
            // With no limits object there is nothing to describe, so the result is null rather
            // than an empty string.
            if( m_limits == null )
            {
                return null;
            }

            //
            // First deal with uninitialized limits data for numeric types
            //
            string minValue = m_limits.Minimum.ToString();
            string maxValue = m_limits.Maximum.ToString();
            // For numeric types with no limit on either side, the type's full range is shown
            // instead of the stored default bounds. For int this gives "-2147483648 <= X <=
            // 2147483647".
            if( TypeIsInteger( m_typeOfT ) )
            {
                if((m_limits.MinimumLimitType == MethParameterLimitType.NoLimit) &&
                   (m_limits.MaximumLimitType == MethParameterLimitType.NoLimit) )
                {
                    minValue = TypeMinString( m_typeOfT );
                    maxValue = TypeMaxString( m_typeOfT );
                }
            }
            else if( TypeIsFloatingPoint( m_typeOfT ) )
            {
                if((m_limits.MinimumLimitType == MethParameterLimitType.NoLimit) &&
                   (m_limits.MaximumLimitType == MethParameterLimitType.NoLimit) )
                {
                    minValue = TypeMinString( m_typeOfT );
                    maxValue = TypeMaxString( m_typeOfT );
                }
                else
                {
                    // Floating-point limits are rounded to the number of decimals tied to the
                    // units. Integers and unspecified units keep plain ToString output.
                    if( m_units != MidacUnits.Unspecified )
                    {
                        int digitsAfterDecimal = MidacNumericPrecisionLibrary.DigitsAfterDecimal( m_units );
                        minValue = MidacNumericPrecisionLibrary.FormatDouble( Convert.ToDouble( m_limits.Minimum ),
                                                                              digitsAfterDecimal );
                        maxValue = MidacNumericPrecisionLibrary.FormatDouble( Convert.ToDouble( m_limits.Maximum ),
                                                                              digitsAfterDecimal );
                    }
                }
            }

            //
            // Now format the string...
            //
            StringBuilder theString = new StringBuilder();
            // A prefix is trimmed and then followed by one space, so the "an integer " prefix
            // still yields a single space. A prefix made only of whitespace is dropped.
            if( string.IsNullOrEmpty( msgPrefix ) == false )
            {
                if( msgPrefix.Trim().Length > 0 ) //else ignore whitespace-only field
                {
                    theString.AppendFormat( "{0} ", msgPrefix.Trim() );
                }
            }

            // A side with NoLimit is left out unless both sides are NoLimit, in which case the
            // type range set above is printed. An inclusive minimum of 0 with no maximum gives "0
            // <= X".
            switch( m_limits.MinimumLimitType )
            {
                case MethParameterLimitType.NoLimit:
                {
                    if( m_limits.MaximumLimitType == MethParameterLimitType.NoLimit )
                    {
                        theString.AppendFormat( "{0} <= ", minValue );
                    }
                    break;
                }

                case MethParameterLimitType.Inclusive:
                {
                    theString.AppendFormat( "{0} <= ", minValue );
                    break;
                }

                case MethParameterLimitType.Exclusive:
                {
                    theString.AppendFormat( "{0} < ", minValue );
                    break;
                }
            }
            
            // "X" stands for the parameter value between the two bounds.
            theString.Append( "X" );

            switch( m_limits.MaximumLimitType )
            {
                case MethParameterLimitType.NoLimit:
                {
                    if( m_limits.MinimumLimitType == MethParameterLimitType.NoLimit )
                    {
                        theString.AppendFormat( " <= {0}", maxValue );
                    }
                    break;
                }

                case MethParameterLimitType.Inclusive:
                {
                    theString.AppendFormat( " <= {0}", maxValue );
                    break;
                }

                case MethParameterLimitType.Exclusive:
                {
                    theString.AppendFormat( " < {0}", maxValue );
                    break;
                }
            }

            return theString.ToString();
        }
        /// <summary>
        /// Limits stay disabled unless T equals TLimit. A reference type must then implement
        /// IComparable&lt;T&gt; or construction throws. A value type is supported only if it is
        /// integer or floating point, and any other struct silently stays without limits.
        /// </summary>
        private void Initialize( MidacUnits units )
        {
            m_limits = null;
            m_supportsLimits = false;

            //
            // Determine whether "TLimit" is the same as "T"...
            //
            m_TMatchesTlimit = (m_typeOfT == typeof( TLimit ));

            if( m_TMatchesTlimit == true )
            {
                //
                // Validate the type to determine whether we support limits or not...
                //
                if( m_typeOfT.IsClass == true || 
                    m_typeOfT.IsInterface == true )
                {
                    // MyInterfaceFilter on the base class matches an interface only by exact type,
                    // so only IComparable<T> itself counts.
                    TypeFilter myClassFilter = MethParameter<T>.MyInterfaceFilter;
                    Type[] typeInterfaces = m_typeOfT.FindInterfaces( myClassFilter, typeof( IComparable<T> ) );
                    if( typeInterfaces.Length == 0 )
                    {
                        throw new System.InvalidOperationException( "A reference type for MethParameter<T> must derive from System.IComparable<T>" );
                    }
                    m_supportsLimits = true;
                }
                else if( m_typeOfT.IsValueType == true )
                {
                    if( TypeIsFloatingPoint( m_typeOfT ) || TypeIsInteger( m_typeOfT ) )
                    {
                        m_supportsLimits = true;
                    }
                    else
                    {
                        m_supportsLimits = false;
                    }
                }
            }
        }

        /// <summary>
        /// Reference types are compared through IComparable&lt;TLimit&gt; on the value. Value types
        /// are converted to a common numeric type before comparing. The result is negative, zero or
        /// positive, as with CompareTo.
        /// </summary>
        private int LimitCompare( T value, TLimit limit )
        {
            //
            // Need to special case the compare since in the test case, TLimit is double and
            // T is an int, so the IComparable form doesn't work.  Argh.
            //
            if( m_typeOfT.IsClass == true || 
                m_typeOfT.IsInterface == true )
            {
                // value is T, limit is TLimit
                IComparable<TLimit> comparer = (IComparable<TLimit>)value;
                return comparer.CompareTo( limit );
            }
            else
            {
                if( m_typeOfT == typeof( double ) )
                {
                    return Convert.ToDouble( value ).CompareTo( Convert.ToDouble( limit ) );
                }
                else if( m_typeOfT == typeof( float ) )
                {
                    return Convert.ToSingle( value ).CompareTo( Convert.ToSingle( limit ) );
                }
                else
                {
                    // Every integer type other than double or float is compared as long, so for
                    // example a short value and an int limit are widened to the same type.
                    return Convert.ToInt64( value ).CompareTo( Convert.ToInt64( limit ) );
                }
            }
        }
    }
}
