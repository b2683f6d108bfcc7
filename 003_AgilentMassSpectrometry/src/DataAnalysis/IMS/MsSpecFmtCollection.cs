/*
 * Maps short spectrum-format IDs to IMsSpectrumFmt objects by wrapping a private Dictionary. Every
 * member is implemented explicitly, so callers must go through IMsSpecFmtCollection or
 * IDictionary. The copy constructor builds a deep copy by cloning each format, and a null source
 * gives an empty collection. ImsScanRecordCollection.LinkToSpectrumFormats looks formats up in
 * such a collection by ID. Changing entries here does not update any record that has already been
 * linked.
 */
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    internal class MsSpecFmtCollection : IMsSpecFmtCollection, IDictionary<short, IMsSpectrumFmt>
    {
        Dictionary<short, IMsSpectrumFmt>   m_dict;

        // methods...

        public MsSpecFmtCollection()
        {
            m_dict = new Dictionary<short, IMsSpectrumFmt>();
        }

        /// <summary>
        /// Keys are kept as they are, and each value is replaced by its own Clone. The copy's
        /// formats are separate objects, so records linked to the source still point at the
        /// source's formats. A null value in the source throws NullReferenceException on Clone.
        /// </summary>
        public MsSpecFmtCollection(IMsSpecFmtCollection src)
        {
            m_dict = new Dictionary<short, IMsSpectrumFmt>();
            if (src != null)
            {
                foreach (KeyValuePair<short, IMsSpectrumFmt> kvp in src)
                {
                    m_dict.Add(kvp.Key, kvp.Value.Clone());
                }
            }
        }

        // properties...

        #region Implementation of IDictionary<short,IMsSpectrumFmt>

        void IDictionary<short, IMsSpectrumFmt>.Add(short key, IMsSpectrumFmt value)
        {
            // A duplicate ID makes the wrapped Dictionary throw ArgumentException.
            m_dict.Add(key, value);
        }

        bool IDictionary<short, IMsSpectrumFmt>.ContainsKey(short key)
        {
            return m_dict.ContainsKey(key);
        }

        ICollection<short> IDictionary<short, IMsSpectrumFmt>.Keys
        {
            get { return m_dict.Keys; }
        }

        bool IDictionary<short, IMsSpectrumFmt>.Remove(short key)
        {
            return m_dict.Remove(key);
        }

        bool IDictionary<short, IMsSpectrumFmt>.TryGetValue(short key, out IMsSpectrumFmt value)
        {
            return m_dict.TryGetValue(key, out value);
        }

        ICollection<IMsSpectrumFmt> IDictionary<short, IMsSpectrumFmt>.Values
        {
            get { return m_dict.Values; }
        }

        /// <summary>
        /// The getter throws KeyNotFoundException for an unknown ID. The setter adds or replaces
        /// the format, but records already linked to the old object keep pointing at it.
        /// </summary>
        IMsSpectrumFmt IDictionary<short, IMsSpectrumFmt>.this[short key]
        {
            get
            {
                return m_dict[key];
            }
            set
            {
                m_dict[key] = value;
            }
        }

        #endregion

        #region Implementation of ICollection<KeyValuePair<short,IMsSpectrumFmt>>

        void ICollection<KeyValuePair<short, IMsSpectrumFmt>>.Add(KeyValuePair<short, IMsSpectrumFmt> item)
        {
            ((ICollection<KeyValuePair<short, IMsSpectrumFmt>>)m_dict).Add(item);
        }

        void ICollection<KeyValuePair<short, IMsSpectrumFmt>>.Clear()
        {
            m_dict.Clear();
        }

        bool ICollection<KeyValuePair<short, IMsSpectrumFmt>>.Contains(KeyValuePair<short, IMsSpectrumFmt> item)
        {
            return ((ICollection<KeyValuePair<short, IMsSpectrumFmt>>)m_dict).Contains(item);
        }

        void ICollection<KeyValuePair<short, IMsSpectrumFmt>>.CopyTo(KeyValuePair<short, IMsSpectrumFmt>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<short, IMsSpectrumFmt>>)m_dict).CopyTo(array, arrayIndex);
        }

        int ICollection<KeyValuePair<short, IMsSpectrumFmt>>.Count
        {
            get { return m_dict.Count; }
        }

        bool ICollection<KeyValuePair<short, IMsSpectrumFmt>>.IsReadOnly
        {
            get { return ((ICollection<KeyValuePair<short, IMsSpectrumFmt>>)m_dict).IsReadOnly; }
        }

        /// <summary>
        /// Removes the entry only when both the ID and the format match under default equality.
        /// </summary>
        bool ICollection<KeyValuePair<short, IMsSpectrumFmt>>.Remove(KeyValuePair<short, IMsSpectrumFmt> item)
        {
            return ((ICollection<KeyValuePair<short, IMsSpectrumFmt>>)m_dict).Remove(item);
        }

        #endregion

        #region Implementation of IEnumerable<KeyValuePair<short,IMsSpectrumFmt>>

        IEnumerator<KeyValuePair<short, IMsSpectrumFmt>> System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<short, IMsSpectrumFmt>>
        .GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<short, IMsSpectrumFmt>>)m_dict).GetEnumerator();
        }

        #endregion

        #region Implementation of IEnumerable

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)m_dict).GetEnumerator();
        }

        #endregion
    }
}
