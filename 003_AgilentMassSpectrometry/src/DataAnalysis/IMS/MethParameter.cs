/*
 * Holds one typed method parameter value of type T, along with an optional allowed-value list,
 * units, a usage key and a validity state, and guards member access with one lock object.
 * Constructors run Initialize, which checks that time, drift and mass units are the standard unit
 * of their dimension and that any reference type T implements ICloneable. The copy constructor
 * clones the value and allowed values through ICloneable. Interface members take the lock and
 * forward to protected virtual V-methods that derived classes can override, for example to add
 * limits. Setting a changed value, or flipping validity, fires the matching event while the lock
 * is still held. WriteParameter and ReadParameter round-trip the value as a Parameter element
 * keyed by the usage key, which must match on read.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;
    using System.Xml;
    using System.Xml.XPath;

    using Agilent.MassSpectrometry;
    using Agilent.MassSpectrometry.MIDAC;

    public partial class MethParameter<T> : IMethParameter<T>, IMethParameter, IMethParameterXmlIo
    {
        /// <summary>
        /// Element and attribute names shared by WriteParameter, VXmlWriteValues and
        /// VXmlReadValues; changing one stops previously written XML from being read back.
        /// </summary>
        protected const string m_xmlParameterString = "Parameter";
        protected const string m_xmlKeyString = "key";
        protected const string m_xmlValueString = "Value";

        /// <summary>
        /// One lock for all state; interface members take it before calling the V-methods, so
        /// overrides run while it is held.
        /// </summary>
        protected object m_lockObj = new object();      // thread locker
        /// <summary>
        /// Null or empty means any value is accepted; when non-empty, VSetValue and VValidate
        /// require membership via List.Contains, which uses T's Equals.
        /// </summary>
        private List<T> m_allowedValues;
        private string m_validationMessage;
        private bool m_isValid;
        private ImsValidationSetEventHandler m_validationSetHandler;
        private ImsValueChangeEventHandler m_valueChangeHandler;
        /// <summary>
        /// Cached typeof(T); set by Initialize, or copied from the source because the copy
        /// constructor does not call Initialize.
        /// </summary>
        protected Type m_typeOfT;
        /// <summary>
        /// True only for reference and interface T, which Initialize has required to implement
        /// ICloneable; value types and enums are copied by assignment.
        /// </summary>
        protected bool m_isCloneableT;
        /// <summary>
        /// Null until set through UsageKey; used as the XML key attribute, in change event args,
        /// and compared in VEqualStructures.
        /// </summary>
        protected string m_usageKey;

        protected T m_value;
        protected MidacUnits m_units;

        public MethParameter()
        {
            lock (m_lockObj)
            {
                Initialize(MidacUnits.Unspecified);
            }
        }

        public MethParameter(MidacUnits units)
        {
            lock (m_lockObj)
            {
                Initialize(units);
            }
        }

        /// <summary>
        /// Copies all state except the two event handlers, so subscribers of src are not attached
        /// to the copy. Reference-type items and the value are cloned through ICloneable, so the
        /// copy shares no mutable objects with src.
        /// </summary>
        public MethParameter(MethParameter<T> src)
        {
            lock (m_lockObj)
            {
                m_isCloneableT = src.m_isCloneableT;
                m_isValid = src.m_isValid;
                m_typeOfT = src.m_typeOfT;
                m_units = src.m_units;
                m_usageKey = src.m_usageKey;
                m_validationMessage = src.m_validationMessage;

                // clone allowed values
                m_allowedValues = null;
                // A null allowed list stays null rather than becoming empty; both mean no
                // restriction.
                if (src.m_allowedValues != null)
                {
                    List<T> srcAllowed = src.m_allowedValues;
                    m_allowedValues = new List<T>();

                    foreach (T item in srcAllowed)
                    {
                        if (m_isCloneableT && (item != null))
                        {
                            m_allowedValues.Add((T) ((System.ICloneable)item).Clone());
                        }
                        else
                        {
                            m_allowedValues.Add(item);
                        }
                    }
                }

                // clone the value
                m_value = default(T);
                if (m_isCloneableT && (src.m_value != null))
                {
                    m_value = (T)((ICloneable) src.m_value).Clone();
                }
                else
                {
                    m_value = src.m_value;
                }
            }
        }

        /// <summary>
        /// Matches only these eight built-in integral types; char, decimal and nullable forms
        /// return false.
        /// </summary>
        protected bool TypeIsInteger(Type theType)
        {
            if (theType == typeof(byte) ||
                theType == typeof(sbyte) ||
                theType == typeof(short) ||
                theType == typeof(int) ||
                theType == typeof(long) ||
                theType == typeof(ushort) ||
                theType == typeof(uint) ||
                theType == typeof(ulong))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only double and float count here, so decimal values skip the unit-precision formatting
        /// in VValueString.
        /// </summary>
        protected bool TypeIsFloatingPoint(Type theType)
        {
            if (theType == typeof(double) ||
                theType == typeof(float))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Derived classes override this to return their own type so that extra state such as
        /// limits is copied; both interface Clone methods call it under the lock.
        /// </summary>
        protected virtual IMethParameter<T> VClone()
        {
            return new MethParameter<T>(this);
        }

        /// <summary>
        /// Compares everything except the value: exact generic type, usage key, presence and
        /// equality of limits, units, and allowed values. Allowed values are compared by count plus
        /// membership, so order is ignored: {1,2} equals {2,1}, and {1,1,2} equals {1,2,2}, since
        /// counts are 3 and 3 and every source item is found.
        /// </summary>
        protected virtual bool VEqualStructures(IMethParameter source)
        {
            MethParameter<T> sourceT = source as MethParameter<T>;
            if (sourceT == null || m_typeOfT != sourceT.m_typeOfT)
            {
                return false;
            }

            IMethParameter<T> src2 = source as IMethParameter<T>;
            // Equals is called on this instance's key, so this instance's usage key must be set
            // before comparing; the source's key may be null.
            if (!this.m_usageKey.Equals(src2.UsageKey))
            {
                return false;
            }

            // compare any set limits
            if (((IMethParameter)this).HasLimits)
            {
                if (!source.HasLimits)
                {
                    return false;
                }

                // Virtual; the base returns true, and derived classes that report limits compare
                // them here.
                if (!VLimitEqual(sourceT))
                {
                    return false;
                }
            }
            else if (source.HasLimits)
            {
                return false;
            }

            // compare the units
            if (m_units != sourceT.m_units)
            {
                return false;
            }

            // compare allowed values if any
            if (((IMethParameter)this).HasAllowedValues)
            {
                if (!src2.HasAllowedValues)
                {
                    return false;
                }

                List<T> srcAllowed = src2.AllowedValues;
                if (m_allowedValues.Count != srcAllowed.Count)
                {
                    return false;
                }

                foreach (T item in srcAllowed)
                {
                    if (!m_allowedValues.Contains(item))
                    {
                        return false;
                    }
                }
            }
            else if (src2.HasAllowedValues)
            {
                return false;
            }

            // if we make it this far they are equal
            return true;
        }
       
        /// <summary>
        /// Base parameters report no limits; HasLimits reads this under the lock.
        /// </summary>
        protected virtual bool VHasLimits
        {
            get
            {
                return false;
            }
        }
       
        protected virtual bool VLimitEqual(IMethParameter<T> src)
        {
            // base class has no limits
            return true;
        }

        /// <summary>
        /// Accepts null, a value whose runtime type is exactly T, or, when T is an interface, any
        /// implementer; a subclass of a class T is rejected. Reference values are cloned and then
        /// checked against the allowed values. Returns true when the value differs from the
        /// previous one, and the interface setters fire the change event on that result.
        /// </summary>
        protected virtual bool VSetValue(object newValue)
        {
            // perform type checking including allowedValues

            bool passedTypeCheck = false;

            if (newValue != null)
            {
                // check for type equivalence
                if (m_typeOfT == newValue.GetType())
                {
                    passedTypeCheck = true;
                }

                // special case for interface types if value is sub type of interface we take hit for unboxing the value
                else if (m_typeOfT.IsInterface && (newValue is T))
                {
                    passedTypeCheck = true;
                }

                if (!passedTypeCheck)
                {
                    // Thrown before m_value is touched, so a rejected value leaves the old one in
                    // place.
                    throw new System.InvalidOperationException("specified value is not of type " + m_typeOfT.ToString());
                }
            }

            T tval = default(T);
            if (m_isCloneableT && (newValue != null))
            {
                tval = (T) ((System.ICloneable)newValue).Clone();
            }
            else
            {
                // For value-type T, a null newValue makes this unboxing cast throw
                // NullReferenceException.
                tval = (T) newValue;
            }

            if (m_allowedValues != null && m_allowedValues.Count > 0)
            {
                // Contains uses T's Equals, so a cloned reference value matches only if T compares
                // by content.
                if (!m_allowedValues.Contains(tval))
                {
                    throw new System.InvalidOperationException(String.Format("{0} is not one of the allowed values", tval));
                }
            }

            // Compares the old value with the uncloned input: old 5 and new 5 gives false, so no
            // event fires; old null and new "a" gives true; setting null over a non-null value
            // also gives true.
            bool newValueSet = ((m_value == null) && (newValue != null)) || ((m_value != null) && (!m_value.Equals(newValue)));

            m_value = tval;

            return newValueSet;
        }

        /// <summary>
        /// The base check covers only the allowed values. The result and message go through
        /// SetValidation, which fires the validation event only when the valid flag flips; a pass
        /// stores a null message.
        /// </summary>
        protected virtual bool VValidate(bool checkLimits)
        {
            bool ret = true;
            string message = null;

            // check if value is one of the allowed values
            if (ret)
            {
                if (m_allowedValues != null && m_allowedValues.Count > 0)
                {
                    if (!m_allowedValues.Contains(m_value))
                    {
                        ret = false;
                        message = String.Format("{0} is not one of the allowed values", m_value);
                    }
                }
            }

            ((IMethParameter)this).SetValidation(ret, message);

            return ret;
        }

        /// <summary>
        /// Reference types give ToString, or empty for null. Enums give the member name.
        /// Floating-point values with units are rounded to the unit's digit count from
        /// MidacNumericPrecisionLibrary, and other value types use ToString in the current culture.
        /// </summary>
        protected virtual string VValueString()
        {
            if (m_typeOfT.IsClass || m_typeOfT.IsInterface)
            {
                if (m_value == null)
                {
                    return String.Empty;
                }
                else
                {
                    return m_value.ToString();
                }
            }
            else if (m_typeOfT.IsEnum)
            {
                // Enum.GetName returns null for a value that is not a single defined member.
                return System.Enum.GetName(m_typeOfT, m_value);
            }
            else if (m_typeOfT.IsValueType)
            {
                if (m_units == MidacUnits.Unspecified)
                {
                    return m_value.ToString();
                }
                else
                {
                    if (TypeIsFloatingPoint(m_typeOfT))
                    {
                        int precision = Agilent.MassSpectrometry.MIDAC.MidacNumericPrecisionLibrary.DigitsAfterDecimal(m_units);
                        return Agilent.MassSpectrometry.MIDAC.MidacNumericPrecisionLibrary.FormatDouble(System.Convert.ToDouble(m_value), precision);
                    }
                }
            }

            // Reached by integer and other non-floating value types that carry units.
            return m_value.ToString();
        }

        /// <summary>
        /// Expects nodeIter positioned on a Parameter element whose key attribute equals this usage
        /// key. The Value child text is parsed with the invariant culture, and enums by member
        /// name. Among reference types only string is read; others keep their current value. The
        /// value is stored directly, so neither the allowed-value check nor the change event runs.
        /// </summary>
        protected virtual void VXmlReadValues(XPathNodeIterator nodeIter)
        {
            // check the key
            string srcKey = nodeIter.Current.GetAttribute(m_xmlKeyString, String.Empty);
            if (srcKey != m_usageKey)
            {
                // GetAttribute returns an empty string when the attribute is absent, so a
                // parameter whose usage key is null never matches.
                throw new System.Exception("Usage key mismatch in MethParameterSet");
            }

            XPathNavigator valueNav = nodeIter.Current.SelectSingleNode(m_xmlValueString);
            string valueString = valueNav.Value;

            // Special case for strings since they are reference types but Enum.Parse does not work w/ null strings
            if (m_typeOfT.IsClass || m_typeOfT.IsInterface)
            {
                if (m_typeOfT == typeof(string))
                {
                    m_value = (T) System.Convert.ChangeType(valueString, m_typeOfT, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            else if (m_typeOfT.IsEnum)
            {
                // Case-sensitive member name, as written by VXmlWriteValues; numeric text is also
                // accepted by Enum.Parse.
                m_value = (T) System.Enum.Parse(m_typeOfT, valueString);
            }
            else if (m_typeOfT.IsValueType)
            {
                m_value = (T)System.Convert.ChangeType(valueString, m_typeOfT, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Writes one Value child with invariant-culture text so VXmlReadValues can parse it on any
        /// locale; for example, 1.5 is written as "1.5", never "1,5".
        /// </summary>
        protected virtual void VXmlWriteValues(XmlWriter writer)
        {
            writer.WriteStartElement(m_xmlValueString);

            // write the base value
            if (m_typeOfT.IsClass || m_typeOfT.IsInterface)
            {
                if (m_typeOfT == typeof(string))
                {
                    string temp = System.Convert.ToString(m_value, System.Globalization.CultureInfo.InvariantCulture);
                    writer.WriteString(temp);
                }
                else
                {
                    // Non-string reference types write their type name, not their content.
                    writer.WriteString(m_typeOfT.ToString());
                }
            }
            else if (m_typeOfT.IsEnum)
            {
                writer.WriteString(System.Convert.ToString(m_value, System.Globalization.CultureInfo.InvariantCulture));
            }
            else if (m_typeOfT.IsValueType)
            {
                writer.WriteString(System.Convert.ToString(m_value, System.Globalization.CultureInfo.InvariantCulture));
            }

            writer.WriteEndElement();
        }

        #region IMethParameter<T>  Members

        IMethParameter<T> IMethParameter<T>.Clone()
        {
            IMethParameter<T> temp;
            lock (m_lockObj)
            {
                temp = VClone();
            }
            return temp;
        }

        T IMethParameter<T>.Value
        {
            get
            {
                T val;
                lock (m_lockObj)
                {
                    val = m_value;
                }
                return val;
            }

            set
            {
                bool changed;
                lock (m_lockObj)
                {
                    changed = VSetValue(value);
                    if (changed)
                    {
                        // Fired while the lock is held; handlers run synchronously on the setter's
                        // thread and may call back into this parameter because Monitor locks are
                        // re-entrant.
                        EventHelper.FireEventSynchronously(m_valueChangeHandler, new object[] { this, new ImsMethParameterChangeEventArgs(m_usageKey) });
                    }
                }
            }
        }

        /// <summary>
        /// Returns and stores the list reference itself, not a copy, so later edits to that list
        /// change what VSetValue accepts.
        /// </summary>
        List<T> IMethParameter<T>.AllowedValues
        {
            get
            {
                List<T> val;
                lock (m_lockObj)
                {
                    val = m_allowedValues;
                }
                return val;
            }
            set
            {
                lock (m_lockObj)
                {
                    m_allowedValues = value;
                }
            }
        }

        #endregion

        #region IMethParameter  Members

        IMethParameter IMethParameter.Clone()
        {
            IMethParameter temp;
            lock (m_lockObj)
            {
                temp = VClone();
            }
            return temp;
        }

        /// <summary>
        /// Null is never equal and the same instance always is; otherwise VEqualValues decides.
        /// </summary>
        bool IMethParameter.EqualsValue(IMethParameter source)
        {
            bool equal;
            lock (m_lockObj)
            {
                if (source == null)
                {
                    return false;
                }

                if (Object.ReferenceEquals(this, source))
                {
                    return true;
                }

                equal = VEqualValues(source);
            }

            return equal;
        }

        bool IMethParameter.EqualsStructure(IMethParameter source)
        {
            bool equal;
            lock (m_lockObj)
            {
                if (source == null)
                {
                    return false;
                }

                if (Object.ReferenceEquals(this, source))
                {
                    return true;
                }

                equal = VEqualStructures(source);
            }

            return equal;
        }

        /// <summary>
        /// Full equality needs both value and structure to match; the &amp;&amp; skips the
        /// structure check when the values already differ.
        /// </summary>
        bool IMethParameter.Equals(IMethParameter source)
        {
            bool equal;
            lock (m_lockObj)
            {
                if (source == null)
                {
                    return false;
                }

                if (Object.ReferenceEquals(this, source))
                {
                    return true;
                }

                equal = VEqualValues(source) && VEqualStructures(source);
            }

            return equal;
        }

        bool IMethParameter.HasLimits
        {
            get
            {
                bool temp;
                lock (m_lockObj)
                {
                    temp = VHasLimits;
                }
                return temp;
            }
        }

        /// <summary>
        /// Null and empty lists both count as having no allowed values.
        /// </summary>
        bool IMethParameter.HasAllowedValues
        {
            get
            {
                bool temp;
                lock (m_lockObj)
                {
                    temp = (m_allowedValues != null && m_allowedValues.Count > 0);
                }
                return temp;
            }
        }

        bool IMethParameter.IsValid
        {
            get
            {
                bool temp;
                lock (m_lockObj)
                {
                    temp = m_isValid;
                }
                return temp;
            }
        }

        /// <summary>
        /// A false state requires a non-empty message, while a true state may carry null. The
        /// message is replaced on every call, but the event fires only when the flag flips, so two
        /// consecutive failures with different messages fire once.
        /// </summary>
        void IMethParameter.SetValidation(bool validationState, string validationMessage)
        {
            bool changed;

            lock (m_lockObj)
            {
                if (!validationState && String.IsNullOrEmpty(validationMessage))
                {
                    throw new System.InvalidOperationException("Validation message must be specified if the validation state is set to false");
                }

                changed = (m_isValid != validationState);
                m_isValid = validationState;
                m_validationMessage = validationMessage;
                if (changed)
                {
                    EventHelper.FireEventSynchronously(m_validationSetHandler, new object[] { this, new ImsMethParameterChangeEventArgs(m_usageKey) });
                }
            }
        }

        MidacUnits IMethParameter.Units
        {
            get
            {
                MidacUnits temp;
                lock (m_lockObj)
                {
                    temp = m_units;
                }
                return temp;
            }
        }

        string IMethParameter.UsageKey
        {
            get
            {
                string temp;
                lock (m_lockObj)
                {
                    temp = m_usageKey;
                }
                return temp;
            }
            set
            {
                lock (m_lockObj)
                {
                    m_usageKey = value;
                }
            }
        }

        /// <summary>
        /// Passes true for checkLimits so overrides that support limits include them.
        /// </summary>
        bool IMethParameter.Validate()
        {
            bool temp;
            lock (m_lockObj)
            {
                temp = VValidate(true);
            }
            return temp;
        }

        string IMethParameter.ValidationMessage
        {
            get
            {
                string temp;
                lock (m_lockObj)
                {
                    temp = m_validationMessage;
                }
                return temp;
            }
        }

        event ImsValidationSetEventHandler IMethParameter.ValidationSetEvent
        {
            add
            {
                m_validationSetHandler += value;
            }

            remove
            {
                m_validationSetHandler -= value;
            }
        }

        event ImsValueChangeEventHandler IMethParameter.ValueChangedEvent
        {
            add
            {
                m_valueChangeHandler += value;
            }

            remove
            {
                m_valueChangeHandler -= value;
            }
        }

        /// <summary>
        /// Same path as the typed setter, but an object of the wrong type reaches VSetValue's type
        /// check and throws InvalidOperationException.
        /// </summary>
        object IMethParameter.Value
        {
            get
            {
                object val;
                lock (m_lockObj)
                {
                    val = m_value;
                }
                return val;
            }

            set
            {
                bool changed;
                lock (m_lockObj)
                {
                    changed = VSetValue(value);
                    if (changed)
                    {
                        EventHelper.FireEventSynchronously(m_valueChangeHandler, new object[] { this, new ImsMethParameterChangeEventArgs(m_usageKey) });
                    }
                }
            }
        }

        string IMethParameter.ValueString
        {
            get
            {
                string temp;
                lock (m_lockObj)
                {
                    temp = VValueString();
                }
                return temp;
            }
        }

        #endregion

        #region IMethParameterXmlIo Members

        /// <summary>
        /// Writes a Parameter element with the key attribute, then the value content from the
        /// virtual writer; ReadParameter expects this same layout.
        /// </summary>
        void IMethParameterXmlIo.WriteParameter(XmlWriter writer)
        {
            writer.WriteStartElement(m_xmlParameterString);

            writer.WriteAttributeString(m_xmlKeyString, m_usageKey);
            this.VXmlWriteValues(writer);

            writer.WriteEndElement();
        }

        void IMethParameterXmlIo.ReadParameter(XPathNodeIterator nodeIter)
        {
            this.VXmlReadValues(nodeIter);
        }

        #endregion

        /// <summary>
        /// Differs from ValueString only for null reference values, which show "&lt;null&gt;"
        /// instead of an empty string.
        /// </summary>
        public override string ToString()
        {
            string ret;
            lock (m_lockObj)
            {
                if (m_typeOfT.IsClass || m_typeOfT.IsInterface)
                {
                    if (m_value == null)
                    {
                        ret = "<null>";
                    }
                    else
                    {
                        ret = VValueString();
                    }
                }
                else
                {
                    ret = VValueString();
                }
            }

            return ret;
        }

        /// <summary>
        /// Time, drift and mass units must be their dimension's base unit: Minutes, Milliseconds or
        /// MassToCharge. For example, Seconds maps to AcqTime, whose compatible unit is Minutes, so
        /// it throws; FrameNumber throws the same way. Units outside those dimensions, such as
        /// Counts or Torr, map to a dimension with no required unit and pass.
        /// </summary>
        private void Initialize(MidacUnits units)
        {
            // make sure the units are compatible with T
            MidacUnits compatibleUnits = MidacUnits.Unspecified;
            ImsDimension dim = ImsUnitSet.DimensionOfUnits(units);
            switch (dim)
            {
                case ImsDimension.AcqTime:
                    compatibleUnits = MidacUnits.Minutes;
                    break;

                case ImsDimension.DriftTime:
                    compatibleUnits = MidacUnits.Milliseconds;
                    break;

                case ImsDimension.Mass:
                    compatibleUnits = MidacUnits.MassToCharge;
                    break;

                default:
                    break;
            }

            if (MidacUnits.Unspecified != compatibleUnits)
            {
                if (compatibleUnits != units)
                {
                    throw new System.InvalidOperationException(String.Format("Method parameters must have units of {0} in the {1} dimension", compatibleUnits, dim) );
                }
            }

            // OK
            m_units = units;

            // cache some type info for quick comparison of value types
            m_typeOfT = typeof(T);
            // Reference and interface T must implement ICloneable so that values can be cloned on
            // set and on copy.
            if (m_typeOfT.IsClass || m_typeOfT.IsInterface)
            {
                // make sure type T derives from System.ICloneable
                TypeFilter myInterfaceFilter = new TypeFilter(MethParameter<T>.MyInterfaceFilter);
                Type[] typeInterfaces = m_typeOfT.FindInterfaces(myInterfaceFilter, typeof(ICloneable));
                if (typeInterfaces.Length == 0)
                {
                    throw new System.InvalidOperationException("A reference type for MethParameter<T> must derive from System.ICloneable");
                }

                m_isCloneableT = true;
            }
            else if (m_typeOfT.IsEnum)
            {
                m_isCloneableT = false;
            }
            else if (m_typeOfT.IsValueType)
            {
                m_isCloneableT = false;
            }

            m_allowedValues = null;
            // A new parameter starts valid with no message; the default value is not checked
            // against anything.
            m_isValid = true;

            m_value = default(T);
            m_validationMessage = null;
            m_usageKey = null;
        }

        /// <summary>
        /// Filter for FindInterfaces that accepts only the exact interface passed as the criteria.
        /// </summary>
        protected static bool MyInterfaceFilter(Type typeObj, Object criteriaObj)
        {
            if (typeObj == (Type)criteriaObj)
            {
                return true;
            }

            return false;
        }
    }
}
