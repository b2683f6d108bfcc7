/*
 * Base class for a hierarchical parameter set: a dictionary keyed by usage key holding child
 * parameters, which may themselves be sets. A derived type registers its children with
 * AddParameter and supplies VClone. Copying, equality, validation, XML writing and XML reading all
 * walk this dictionary and recurse into the children through the same interfaces. Each child's
 * ValueChangedEvent is subscribed when the child is added and unsubscribed when it is cleared,
 * removed or replaced, so a child change is raised again as this set's ValueChangedEvent carrying
 * this set's own usage key. Validity is stored here, and a flip of the valid state raises
 * ValidationSetEvent.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Bda = Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    /// <summary>
    /// base class for creating a concrete ParameterSet class
    /// </summary>
    public abstract class MethParameterSet : IMethParameterSet, IMethParameter, System.Collections.IEnumerable, IMethParameterXmlIo
    {
        /// <summary>
        /// Every set writes an element with this name and a key attribute holding its usage key.
        /// ImsMethodParameterSet uses both names when it looks for the top-level set.
        /// </summary>
        protected const string m_xmlParameterSetString  = "Parameter";
        protected const string m_xmlKeyString           = "key";

        /// <summary>
        /// The interface members lock on this object around their reads and changes of the
        /// dictionary.
        /// </summary>
        private object m_lockObj = new object();
        /// <summary>
        /// Each entry is keyed by the child's own UsageKey. Adding a duplicate key makes
        /// Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, IMethParameter> m_parameters;
        private string m_usageKey;
        private bool m_isValid;
        private string m_validationMessage;
        private ImsValidationSetEventHandler m_validationSetHandler;
        private ImsValueChangeEventHandler m_valueChangeHandler;

        /// <summary>
        /// this constructor should not be used directly.  It is an implementation helper for derived classes only.
        /// </summary>
        protected MethParameterSet()
        {
            // A new set starts with an empty usage key, counts as valid and has no message.
            m_usageKey = string.Empty;
            m_isValid = true;
            m_validationMessage = null;

            m_parameters = new Dictionary<string,IMethParameter>();
        }

        /// <summary>
        /// Constructor.  Should typically be used by the derived class's Clone method to built up
        /// a copy of itself.  Clone is basically a call to new using the derived class's copy constructor.
        /// </summary>
        /// <param name="source">IMethodParameterCollection to copy from</param>
        protected MethParameterSet(IMethParameterSet source)
        {
            // The field initializers have run, but m_parameters is still null at this point.
            // VCopyFrom creates the dictionary before filling it with clones of the source
            // children.
            VCopyFrom(source, true);
        }

        /// <summary>
        /// enable a derived class to create a copy of itself
        /// </summary>
        protected abstract IMethParameter VClone();

        /// <summary>
        /// Copy the values from an external IMethodParameterCollection into this set.  This requires 
        /// that the other collection be of the same structure, i.e. contains a set of parameters with the 
        /// same usage keys.
        /// </summary>
        protected virtual void VCopyValues(IMethParameterSet source)
        {
            // Only values are copied; the structure must already match. A nested set copies
            // recursively, and a leaf receives its Value directly. Copying a set onto itself
            // returns immediately.
            if (source == null)
            {
                throw new ArgumentNullException();
            }

            if (object.ReferenceEquals(this, source))
                return;          

            if (!(this as IMethParameter).EqualsStructure(source))
            {
                throw new InvalidOperationException("Parameter set to copy does not have the same structure as the destination");
            }

            IMethParameter destParm, srcParm;           

            foreach (KeyValuePair<string, IMethParameter> item in m_parameters)
            {       
                destParm = item.Value;
                // EqualsStructure has already confirmed the keys match, so this lookup finds a
                // counterpart for every key.
                srcParm = source[item.Key];               

                if (destParm is IMethParameterSet)
                {
                    ((IMethParameterSet)destParm).CopyValues(srcParm as IMethParameterSet);
                }
                else
                {
                    destParm.Value = srcParm.Value;
                }
            }
        }

        /// <summary>
        /// enable a derived class to override the value string
        /// </summary>
        protected virtual string VPsetValueString
        {
            get
            {
                // By default the text is the runtime type's full name, because a set has no single
                // value to show.
                return this.GetType().ToString();
            }
        }

        protected virtual bool VEquals(IMethParameterSet other)
        {
            return this.PSetEquals(other);
        }

        /// <summary>
        /// Only this set's keys are looked up in source, and each pair is compared with the child's
        /// EqualsValue. It stops at the first difference.
        /// </summary>
        protected virtual bool VEqualValues(IMethParameterSet source)
        {
            IMethParameter destParm, srcParm;          

            foreach (KeyValuePair<string, IMethParameter> item in m_parameters)
            {
                destParm = item.Value;
                srcParm = source[destParm.UsageKey];

                if (!destParm.EqualsValue(srcParm))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Structures are equal when the runtime type, the usage key and the child count all match
        /// and each child is structurally equal to the source child with the same key.
        /// </summary>
        protected virtual bool VEqualStructures(IMethParameterSet source)
        {
            MethParameterSet srcParameterSet = source as MethParameterSet;
            if (srcParameterSet == null || GetType() != source.GetType())
            {
                return false;
            }

            if (!m_usageKey.Equals(source.UsageKey))
            {
                return false;
            }

            if ((this as IMethParameterSet).Count != source.Count)
            {
                return false;
            }

            IMethParameter destParm, srcParm;            

            foreach (KeyValuePair<string, IMethParameter> item in m_parameters)
            {
                destParm = item.Value;
                srcParm = source[destParm.UsageKey];

                if (!destParm.EqualsStructure(srcParm))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The source must have exactly the same runtime type, so a derived type can never be
        /// copied into a different one.
        /// </summary>
        protected virtual void VCopyFrom(IMethParameterSet source, bool fireChangedEvent)
        {
            lock (this)
            {

                if (this.GetType() != source.GetType())
                {
                    throw new ArgumentException("Cannot copy a derived ParameterSet object of a different derived type.");
                }

                if (m_parameters == null)
                {
                    m_parameters = new Dictionary<string, IMethParameter>();
                }

                // Clearing first unsubscribes the old children, so they stop forwarding change
                // events into this set.
                ClearParameters();

                foreach (IMethParameter item in source)
                {
                    // Each child is stored as a clone, and AddParameter subscribes to the clone's
                    // change event.
                    this.AddParameter(item.Clone());
                }

                // The key and the validation state are copied as they are, without validating
                // again.
                m_usageKey = source.UsageKey;
                m_isValid = source.IsValid;
                m_validationMessage = source.ValidationMessage;

                if (fireChangedEvent)
                    RaiseValueChangeEvent();
            }
        }

        /// <summary>
        /// enable a derived class to validate itself.  By default, this method will
        /// call Validate on each of its child IMethodParameter objects.  If any
        /// of them return false, this will return false.
        /// </summary>
        /// <returns>true if all params are valid, false if any are invalid</returns>
        protected virtual bool VValidate()
        {
            // Every child is validated without stopping early, so each one updates its own state.
            // Only the first failure's message is kept. For example, with A valid, B failing with
            // "x" and C failing with "y" in enumeration order, the result is false with "x".
            bool overallValid = true;
            string overallMessage = null;

            foreach (KeyValuePair<string,IMethParameter> item in m_parameters)
            {
                if (!item.Value.Validate())
                {
                    overallValid = false;
                    if (overallMessage == null)
                    {
                        overallMessage = item.Value.ValidationMessage;
                    }
                }
            }

            if (overallValid)
                SetValidationData(true, null);
            else
                SetValidationData(false, overallMessage);

            return overallValid;
        }

        /// <summary>
        /// enable a derived class to write values to an XML file before the child parameters
        /// </summary>
        protected virtual void VXmlWritePSetValues(XmlWriter writer)
        {
        }

        /// <summary>
        /// ability for a derived class to Add a parameter to its internal array
        /// </summary>
        protected void AddParameter(IMethParameter value)
        {
            // Null or key-less children are rejected, because the key is the dictionary index and
            // the XML key attribute.
            if (value == null)
            {
                throw new ArgumentNullException();
            }

            if (string.IsNullOrEmpty(value.UsageKey))
            {
                throw new System.Exception("Parameter does not have a UsageKey");
            }

            m_parameters.Add(value.UsageKey, value);
            // The subscription makes changes to this child show up as changes to the set.
            value.ValueChangedEvent += OnValueChangeEvent;
        }

        /// <summary>
        /// clear all the parameters
        /// </summary>
        protected void ClearParameters()
        {
            // Every child is unsubscribed before the dictionary is emptied, so cleared children
            // keep no link back to this set.
            foreach(KeyValuePair<string,IMethParameter> item in m_parameters)
            {
                item.Value.ValueChangedEvent -= OnValueChangeEvent;
            }

            m_parameters.Clear();
        }

        protected bool ContainsKey(string key)
        {
            return m_parameters.ContainsKey(key);
        }

        /// <summary>
        /// ability for a derived class to get a parameter from its internal array
        /// </summary>
        protected IMethParameter GetParameter(string key)
        {
            // Returns null for an unknown key instead of throwing.
            if (m_parameters != null && m_parameters.ContainsKey(key))
            {
                return m_parameters[key];
            }

            return null;
        }

        protected void RemoveParameter(string key)
        {
            // An unknown key is a no-op: nothing is unsubscribed, and Dictionary.Remove simply
            // returns false.
            if (ContainsKey(key))
            {
                m_parameters[key].ValueChangedEvent -= OnValueChangeEvent;
            }

            m_parameters.Remove(key);
        }

        /// <summary>
        /// ability for a derived class to Set a parameter in its internal array
        /// </summary>
        protected void SetParameter(string key, IMethParameter value)
        {
            // The stored parameter is always a clone, so the caller's object is never put into the
            // set. When a key is replaced, the clone keeps its own UsageKey. When a key is added,
            // the caller's value has its UsageKey set to key before it is cloned. Exceptions
            // raised inside are caught and not passed on to the caller.
            lock (this)
            {
                try
                {
                    if (m_parameters.ContainsKey(key))
                    {
                        //replace existing parameter
                        IMethParameter newParm = value.Clone();
                        m_parameters[key].ValueChangedEvent -= OnValueChangeEvent;
                        m_parameters[key] = newParm;
                        newParm.ValueChangedEvent += OnValueChangeEvent;
                    }
                    else
                    {
                        //add new parameter
                        value.UsageKey = key;
                        this.AddParameter(value.Clone());
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// enables a derived class to set validation data after its VValidate method has
        /// been called.
        /// </summary>
        protected void SetValidationData(bool validationState, string validationMessage)
        {
            // A failing state must come with a message. The message is stored on every call, but
            // the event fires only when the valid state flips. For example, false/"a" followed by
            // false/"b" raises no event.
            if (!validationState && string.IsNullOrEmpty(validationMessage))
            {
                throw new InvalidOperationException("Validation message must be specified if the validation state is set to false");
            }

            bool changed = !(m_isValid == validationState);

            m_isValid = validationState;
            m_validationMessage = validationMessage;

            if (changed)
            {
                EventHelper.FireEventSynchronously(m_validationSetHandler, this, new ImsMethParameterChangeEventArgs(m_usageKey));
            }
        }

        #region IMethParameterSet Members

        IMethParameterSet IMethParameterSet.Clone()
        {
            return VClone() as IMethParameterSet;
        }

        /// <summary>
        /// Returns 0 while the dictionary is still null, which can happen during copy construction.
        /// </summary>
        int IMethParameterSet.Count
        {
            get
            {
                lock (m_lockObj)
                {
                    return ((m_parameters != null) ? m_parameters.Count : 0);
                }
            }
        }

        void IMethParameterSet.CopyValues(IMethParameterSet source)
        {
            lock (m_lockObj)
            {
                VCopyValues(source);
            }
        }

        List<string> IMethParameterSet.UsageKeys
        {
            get 
            {
                List<string> keys;

                lock (m_lockObj)
                {
                    // The keys are copied into a new list, so later changes to the set do not
                    // affect what the caller holds.
                    keys = new List<string>(m_parameters.Keys);
                }

                return keys; 
            }
        }

        IMethParameter IMethParameterSet.this[string parameterUsageKey]
        {
            get 
            {
                IMethParameter param;
                lock (m_lockObj)
                {
                    // Returns null for an unknown key, because GetParameter does.
                    param = GetParameter(parameterUsageKey);
                }

                return param;
            }
        }

        #endregion

        #region IMethodParameter Members

        IMethParameter IMethParameter.Clone()
        {
            IMethParameter param;
            lock (m_lockObj)
            {
                param = VClone();
            }
            return param;
        }

        bool IMethParameter.Equals(IMethParameter source)
        {
            lock (m_lockObj)
            {
                IMethParameterSet spset = source as IMethParameterSet;

                if (spset == null)
                    return false;

                if (object.ReferenceEquals(this, spset))
                    return true;

                // Values are compared first, then structure. Both must hold for the sets to be
                // equal.
                return VEqualValues(spset) && VEqualStructures(spset);
            }
        }

        bool IMethParameter.EqualsStructure(IMethParameter source)
        {
            lock (m_lockObj)
            {
                IMethParameterSet spset = source as IMethParameterSet;

                if (spset == null)
                    return false;

                if (object.ReferenceEquals(this, spset))
                    return true;

                return VEqualStructures(spset);

            }
        }
       
        bool IMethParameter.EqualsValue(IMethParameter source)
        {
            lock (m_lockObj)
            {
                IMethParameterSet spset = source as IMethParameterSet;

                if (spset == null)
                    return false;

                if (object.ReferenceEquals(this, spset))
                    return true;

               return VEqualValues(spset);
            }
        }

        bool IMethParameter.HasLimits
        {
            get 
            { 
                // A set has no numeric limits or allowed-value list of its own; those belong to
                // its leaf children.
                return false; 
            }
        }

        bool IMethParameter.HasAllowedValues
        {
            get { return false; }
        }

        bool IMethParameter.IsValid
        {
            get 
            { 
                return m_isValid; 
            }
        }

        void IMethParameter.SetValidation(bool validationState, string validationMessage)
        {
            lock (m_lockObj)
            {
                SetValidationData(validationState, validationMessage);
            }
        }

        Bda.MidacUnits IMethParameter.Units
        {
            //always returns Unspecified
            get { return Bda.MidacUnits.Unspecified; }
        }

        string IMethParameter.UsageKey
        {
            get 
            {
                return m_usageKey; 
            }
            set 
            {
                m_usageKey = value; 
            }
        }

        bool IMethParameter.Validate()
        {
            bool valid = false;
            lock (this)
            {
                valid = VValidate();
            }
            return valid;
        }
       
        string IMethParameter.ValidationMessage
        {
            get 
            { 
                return m_validationMessage; 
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
        /// A set has no scalar value. Because writing Value throws here, VCopyValues recurses into
        /// nested sets instead of assigning their Value.
        /// </summary>
        object IMethParameter.Value
        {
            // Value is null for a parameter set
            get { return null; }
            // Setting not supported
            set { throw (new InvalidOperationException("cannot set a value for a parameter set")); }
        }

        string IMethParameter.ValueString
        {
            get 
            {
                string valString;

                lock (m_lockObj)
                {
                    valString = VPsetValueString;
                }

                return valString;
            }
        }

        #endregion

        #region IMethodParameterXmlIO Members

        void IMethParameterXmlIo.WriteParameter(XmlWriter writer)
        {
            lock (m_lockObj)
            {
                // Writes <Parameter key="usageKey">, then any values supplied by a derived class,
                // then each child's own XML.
                writer.WriteStartElement(m_xmlParameterSetString);
                writer.WriteAttributeString(m_xmlKeyString, m_usageKey);

                VXmlWritePSetValues(writer);

                List<string> sortedKeys = new List<string>(m_parameters.Keys);
                // Children are written in key order from the default string comparer, not in
                // insertion order. For example, keys "b" and "a" come out as a then b.
                sortedKeys.Sort();

                IMethParameterXmlIo xmlIOParm;

                foreach (string key in sortedKeys)
                {
                    xmlIOParm = m_parameters[key];
                    xmlIOParm.WriteParameter(writer);
                }

                writer.WriteEndElement();
            }
        }

        void IMethParameterXmlIo.ReadParameter(System.Xml.XPath.XPathNodeIterator nodeIter)
        {
            lock (m_lockObj)
            {
                // The node must carry this set's key; otherwise the read is refused with an
                // exception.
                if (nodeIter.Current.GetAttribute(m_xmlKeyString, "") != m_usageKey)
                {
                    throw new Exception("Usage key mismatch in MethParameterSet");
                }

                System.Xml.XPath.XPathNavigator navigator = nodeIter.Current;

                // Only direct children named Parameter are considered. A child whose key is
                // unknown is skipped, and a child missing from the XML keeps its current value.
                System.Xml.XPath.XPathNodeIterator parameters = navigator.SelectChildren(m_xmlParameterSetString, "");

                while (parameters.MoveNext())
                {
                    string usageKey = parameters.Current.GetAttribute(m_xmlKeyString, "");
                    if (m_parameters.ContainsKey(usageKey))
                    {
                        IMethParameterXmlIo innerParm = m_parameters[usageKey];
                        innerParm.ReadParameter(parameters);
                    }
                }
            }
        }

        #endregion
        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            lock (m_lockObj)
            {  //make this class threadSafe
                // The lock covers only the creation of the iterator. The iterator then reads the
                // live dictionary, and the Dictionary enumerator throws if the set changes during
                // the walk.
                return new ParameterSetIterator(this);
            }
        }

        #endregion

        #region private methods
        /// <summary>
        /// Private method implements the IEquatable Equals interface.  Both THIS object and OTHER are lockable.
        /// </summary>
        /// <param name="other">Object of the same type with which to be compared</param>
        /// <returns>true if parameters are value-equal; false otherwise</returns>
        private bool PSetEquals(IMethParameterSet other)
        {
            lock (m_lockObj)
            {
                //Reference check
                if (other == null)
                    return false;

                if (object.ReferenceEquals(this, other))
                    return true;

                //check derived type and usage keys
                if (this.GetType() != other.GetType() || m_usageKey != other.UsageKey)
                    return false;

                //other checks
                if (m_parameters.Count != other.Count)
                {
                    return false;
                }

                foreach (KeyValuePair<string, IMethParameter> item in m_parameters)
                {
                    // A missing key in other means unequal. This check also keeps a null from
                    // being passed to the child's Equals.
                    if (other[item.Key] == null)
                        return false;

                    if (!item.Value.Equals(other[item.Key]))
                        return false;
                }

                //Equals if all checks passed
                return true;
            }
        }

        /// <summary>
        /// Stub to allow this class to raise event without exposing OnParameterChangedEvent fo derived classes.
        /// </summary>
        private void RaiseValueChangeEvent()
        {
            // The event carries this set's usage key, not the key of the child that changed.
            EventHelper.FireEventSynchronously(m_valueChangeHandler, this, new ImsMethParameterChangeEventArgs(m_usageKey));
        }

        private void OnValueChangeEvent(object sender, ImsMethParameterChangeEventArgs args)
        {
            // This is the handler attached to every child, so a child change is raised again with
            // this set as the sender.
            RaiseValueChangeEvent();
        }

        #endregion
        /// <summary>
        /// ParameterSetIterator which returns clones of the parameters
        /// </summary>
        [Serializable()]
        public class ParameterSetIterator : System.Collections.IEnumerator
        {
            private readonly int m_version;
            private MethParameterSet m_parameterSet;
            private Dictionary<string, IMethParameter>.Enumerator m_enumerator;

            public ParameterSetIterator(MethParameterSet parameterSet)
            {
                m_parameterSet = parameterSet;
                m_enumerator = parameterSet.m_parameters.GetEnumerator();
            }

            public bool MoveNext()
            {
                return m_enumerator.MoveNext();
            }

            public IMethParameter Current
            {
                get { return m_enumerator.Current.Value.Clone(); }
            }

            object System.Collections.IEnumerator.Current
            {
                get { return Current; }
            }

            public void Reset()
            {
                m_enumerator = m_parameterSet.m_parameters.GetEnumerator();
            }
        }
    }
}
