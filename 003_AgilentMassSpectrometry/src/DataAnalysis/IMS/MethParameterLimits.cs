/*
 * Stores a pair of bounds of type T, each marked NoLimit, Inclusive or Exclusive, and renders them
 * as text such as ">= 0 and < 100". The constructor accepts only the ten built-in numeric value
 * types, or reference types that implement both ICloneable and IComparable<T>. Copies made through
 * the copy constructor or Clone duplicate reference-typed bounds with ICloneable, so copies do not
 * share bound objects.
 */
using System;
using System.Text;
using System.Xml.XPath;
using System.Reflection;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    public class MethParameterLimits<T> : IMethParameterLimits<T>
    {
        //
        // Construction
        //
        public MethParameterLimits()
        {
            // The Type is looked up once here and reused by the checks below.
            m_typeOfT = typeof( T ); //cache it

            // See if T is new clone'able?
            if( m_typeOfT.IsClass == true || 
                m_typeOfT.IsInterface == true )
            {
                TypeFilter myClassFilter = MyInterfaceFilter;
                // ICloneable is needed so the copy constructor can duplicate reference-typed
                // bounds.
                Type[] typeInterfaces = m_typeOfT.FindInterfaces( myClassFilter, typeof( ICloneable ) );
                if( typeInterfaces.Length == 0 )
                {
                    throw new System.InvalidOperationException( "A reference type for MethParmLimits<T> must derive from ICloneable" );
                }
                m_isCloneableT = true;

                //
                // Also check T against allowable types for limits...
                //
                typeInterfaces = m_typeOfT.FindInterfaces( myClassFilter, typeof( IComparable<T> ) );
                // IComparable<T> is required so bounds of a reference type can be ordered against
                // values.
                if( typeInterfaces.Length == 0 )
                {
                    throw new System.InvalidOperationException( "A reference type for MethParmLimits<T> must derive from IComparable<T>" );
                }
            }
            else
            {
                //
                // Check T to make sure it is a numeric type...
                //
                m_isCloneableT = false;
                bool primitiveType = false;
                // Any other value type, including enums and decimal, fails this check and the
                // constructor throws.
                if( m_typeOfT == typeof( byte ) ||
                    m_typeOfT == typeof( sbyte ) ||
                    m_typeOfT == typeof( short ) ||
                    m_typeOfT == typeof( int ) ||
                    m_typeOfT == typeof( long ) ||
                    m_typeOfT == typeof( ushort ) ||
                    m_typeOfT == typeof( uint ) ||
                    m_typeOfT == typeof( ulong ) ||
                    m_typeOfT == typeof( double ) ||
                    m_typeOfT == typeof( float ) )
                {
                    primitiveType = ( m_typeOfT.IsEnum != true );
                }
                if( primitiveType == false )
                {
                    throw new InvalidOperationException( "Invalid value type for MethParmLimits<T>; only numeric types are supported" );
                }
            }

            //
            // MinType and MaxType default to NoLimit; min & max to 0
            //
            m_maximum = default( T );
            // A new object has both sides as NoLimit with default bounds, which callers treat as
            // "no limits".
            m_minimum = default( T );
            m_maxType = MethParameterLimitType.NoLimit;
            m_minType = MethParameterLimitType.NoLimit;
        }

        //
        // Copy construction
        //
        public MethParameterLimits( MethParameterLimits<T> src )
        {
            m_isCloneableT = src.m_isCloneableT;
            m_maxType = src.m_maxType;
            m_minType = src.m_minType;

            // Null reference bounds stay null instead of being cloned. Value-type bounds are
            // copied by assignment.
            if( m_isCloneableT == true )
            {
                m_maximum = ( src.m_maximum == null ) ? default( T ) : (T)( (ICloneable)src.m_maximum ).Clone();
                m_minimum = ( src.m_minimum == null ) ? default( T ) : (T)( (ICloneable)src.m_minimum ).Clone();
            }
            else
            {
                m_maximum = src.m_maximum;
                m_minimum = src.m_minimum;
            }
        }

        //
        // Support functions
        //
        string IMethParameterLimits<T>.LimitString( MidacUnits units )
        {
            // The result is an empty string when neither side is limited. Otherwise the bounds are
            // rounded to the decimals set by the units, or printed with ToString when the units
            // are Unspecified.
            bool hasMin = (m_minType != MethParameterLimitType.NoLimit);
            bool hasMax = (m_maxType != MethParameterLimitType.NoLimit);
            
            // No limits defined => not valid..
            if( hasMin == false && hasMax == false )
            {
                return string.Empty;
            }

            string minStr = null;
            string maxStr = null;
            int digitsPastDecimal = -1;
            // A value of -1 means the units are unspecified, so raw ToString is used for both
            // bounds.
            if( units != MidacUnits.Unspecified )
            {
                digitsPastDecimal = MidacNumericPrecisionLibrary.DigitsAfterDecimal( units );
            }

            if( hasMin == true )
            {
                if( digitsPastDecimal >= 0 )
                {
                    minStr = MidacNumericPrecisionLibrary.FormatDouble( Convert.ToDouble( m_minimum ),
                                                                        digitsPastDecimal );
                }
                else
                {
                    minStr = m_minimum.ToString();
                }
            }
            
            if( hasMax == true )
            {
                if( digitsPastDecimal >= 0 )
                {
                    maxStr = MidacNumericPrecisionLibrary.FormatDouble( Convert.ToDouble( m_maximum ),
                                                                        digitsPastDecimal );
                }
                else
                {
                    maxStr = m_maximum.ToString();
                }
            }

            StringBuilder theString = new StringBuilder();
            // Inclusive 0 and Exclusive 100 give ">= 0 and < 100". A missing side drops both its
            // text and the " and " joiner, so an exclusive 5 alone gives "> 5".
            if( hasMin == true )
            {
                if( m_minType == MethParameterLimitType.Exclusive )
                {
                    theString.AppendFormat( "> {0}", minStr );
                }
                else if( m_minType == MethParameterLimitType.Inclusive )
                {
                    theString.AppendFormat( ">= {0}", minStr );
                }
                if( hasMax == true )
                {
                    theString.Append( " and " );
                }
            }
            if( hasMax == true )
            {
                if( m_maxType == MethParameterLimitType.Exclusive )
                {
                    theString.AppendFormat( "< {0}", maxStr );
                }
                else if( m_maxType == MethParameterLimitType.Inclusive )
                {
                    theString.AppendFormat( "<= {0}", maxStr );
                }
            }

            return theString.ToString();
        }

        //
        // IMethParameterLimits<T> I/F
        //
        T IMethParameterLimits<T>.Maximum
        {
            // These accessors store values without checking them against the other bound or
            // against the limit types.
            get { return m_maximum; }
            set { m_maximum = value; }
        }

        MethParameterLimitType IMethParameterLimits<T>.MaximumLimitType
        {
            get { return m_maxType; }
            set { m_maxType = value; }
        }
        T IMethParameterLimits<T>.Minimum
        {
            get { return m_minimum; }
            set { m_minimum = value; }
        }

        MethParameterLimitType IMethParameterLimits<T>.MinimumLimitType
        {
            get { return m_minType; }
            set { m_minType = value; }
        }

        /// <summary>
        /// Clones through the copy constructor, so reference-typed bounds are duplicated as well.
        /// </summary>
        IMethParameterLimits<T> IMethParameterLimits<T>.Clone()
        {
            return new MethParameterLimits<T>( this );
        }

        //
        // Private data
        //
        private T m_maximum;
        private T m_minimum;
        private MethParameterLimitType m_maxType;
        private MethParameterLimitType m_minType;
        private Type m_typeOfT;
        private bool m_isCloneableT;


        //
        // MethParameter support methods
        //
        private static bool MyInterfaceFilter( Type typeObj, object criteriaObj )
        {
            // Used as the TypeFilter for FindInterfaces. It matches an interface only when it is
            // exactly the Type passed as the criteria.
            return (typeObj == (Type)criteriaObj);
        }
    }
}
