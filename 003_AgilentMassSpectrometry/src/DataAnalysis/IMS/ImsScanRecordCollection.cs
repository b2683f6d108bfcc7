/*
 * Keeps the scan records read from one file in an int-keyed dictionary, together with an optional
 * scan-file header. The public members cast this object to its own interfaces, and the explicit
 * interface members pass each call to the private Dictionary, so both routes share one body.
 * LinkToSpectrumFormats fills each record's profile and peak access parameters with a reference to
 * the spectrum format whose ID they hold. A flag skips repeat linking, and every member that
 * changes the contents clears it. Callers should link after their last change and before reading
 * any SpecFmtReference.
 */
using System;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    internal class ImsScanRecordCollection : IDictionary<int, IImsScanRecord>
    {
        protected string            m_filePath;
        protected Dictionary<int, IImsScanRecord>   m_dict;
        /// <summary>
        /// Starts as null and changes only through the MsScanFileHeader property; no other member
        /// reads it.
        /// </summary>
        protected MsScanFileHeader  m_msScanFileHeader;
        /// <summary>
        /// True only after a linking pass has finished without throwing. It is false after
        /// construction and after any add, replace, remove or clear, even a remove that finds
        /// nothing.
        /// </summary>
        protected bool              m_linkedToFormats;

        public ImsScanRecordCollection(string filePath)
        {
            m_dict = new Dictionary<int, IImsScanRecord>();
            m_msScanFileHeader = null;

            m_filePath = filePath;
            m_linkedToFormats = false;
        }

        /// <summary>
        /// Counts the entries in the wrapped Dictionary; for example, 3 after three Add calls, then
        /// 0 after Clear.
        /// </summary>
        public int Count
        {
            get
            {
                return ((ICollection<KeyValuePair<int, IImsScanRecord>>)this).Count;
            }
        }

        /// <summary>
        /// The getter throws KeyNotFoundException for an absent key, as Dictionary does. The setter
        /// adds or replaces the record and clears the linking flag.
        /// </summary>
        public IImsScanRecord this[int key]
        {
            get
            {
                return ((IDictionary<int, IImsScanRecord>)this)[key];
            }
            set
            {
                ((IDictionary<int, IImsScanRecord>)this)[key] = value;
            }
        }

        public ICollection<int> Keys
        {
            get
            {
                return ((IDictionary<int, IImsScanRecord>)this).Keys;
            }
        }

        public ICollection<IImsScanRecord> Values
        {
            get
            {
                return ((IDictionary<int, IImsScanRecord>)this).Values;
            }
        }

        public bool ContainsKey(int key)
        {
            return ((IDictionary<int, IImsScanRecord>)this).ContainsKey(key);
        }

        /// <summary>
        /// A duplicate key makes the wrapped Dictionary throw ArgumentException. The linking flag
        /// has already been cleared by then, which only forces a relink.
        /// </summary>
        public void Add(int key, IImsScanRecord value)
        {
            ((IDictionary<int, IImsScanRecord>)this).Add(key, value);
        }

        public void Clear()
        {
            ((ICollection<KeyValuePair<int, IImsScanRecord>>)this).Clear();
        }
     
        public MsScanFileHeader MsScanFileHeader
        {
            get
            {
                return m_msScanFileHeader;
            }
            set
            {
                m_msScanFileHeader = value;
            }
        }

        /// <summary>
        /// While the flag is set, the call returns at once, even when a different format collection
        /// is passed. A new collection takes effect only after some change to the contents has
        /// cleared the flag.
        /// </summary>
        public void LinkToSpectrumFormats(IMsSpecFmtCollection formats)
        {
            if (m_linkedToFormats) return;

            foreach (var r0 in m_dict)
            {
                IImsScanRecord r = r0.Value;

                // A record without profile parameters is skipped; the same check is made for peak
                // parameters below.
                if (r.ProfileParams != null)
                {
                    short id1 = r.ProfileParams.SpecFmtId;
                    // Only positive IDs are linked. An ID of zero or below, such as the -1 set by
                    // the MsSpecAccessParams constructor, leaves SpecFmtReference as it was. The
                    // cast below throws InvalidCastException if the parameters object does not
                    // implement the internal interface.
                    if (id1 > 0)
                    {
                        // An unknown ID throws a plain Exception partway through the loop. Records
                        // already visited stay linked, but the flag stays false, so the next call
                        // walks every record again.
                        if (!formats.ContainsKey(id1))
                        {
                            throw new Exception("No spectrum format with specified ID");
                        }
                        ((IMsSpecAccessParamsInternal)(r.ProfileParams)).SpecFmtReference = formats[id1];
                    }
                }

                if (r.PeakParams != null)
                {
                    short id2 = r.PeakParams.SpecFmtId;
                    if (id2 > 0)
                    {
                        if (!formats.ContainsKey(id2))
                        {
                            throw new Exception("No spectrum format with specified ID");
                        }
                        ((IMsSpecAccessParamsInternal)(r.PeakParams)).SpecFmtReference = formats[id2];
                    }
                }
            }

            // Reached only when every record has been processed, so the flag is never set after a
            // partial pass.
            m_linkedToFormats = true;
        }

        #region Implementation of IDictionary<int,IImsScanRecord>

        void IDictionary<int, IImsScanRecord>.Add(int key, IImsScanRecord value)
        {
            m_linkedToFormats = false;
            m_dict.Add(key, value);
        }

        bool IDictionary<int, IImsScanRecord>.ContainsKey(int key)
        {
            return m_dict.ContainsKey(key);
        }

        ICollection<int> IDictionary<int, IImsScanRecord>.Keys
        {
            get { return m_dict.Keys; }
        }

        /// <summary>
        /// Returns false when the key is absent, but clears the flag in either case.
        /// </summary>
        bool IDictionary<int, IImsScanRecord>.Remove(int key)
        {
            m_linkedToFormats = false;
            return m_dict.Remove(key);
        }

        bool IDictionary<int, IImsScanRecord>.TryGetValue(int key, out IImsScanRecord value)
        {
            return m_dict.TryGetValue(key, out value);
        }

        ICollection<IImsScanRecord> IDictionary<int, IImsScanRecord>.Values
        {
            get { return m_dict.Values; }
        }

        IImsScanRecord IDictionary<int, IImsScanRecord>.this[int key]
        {
            get
            {
                return m_dict[key];
            }
            set
            {
                // Replacing or adding a record through the indexer clears the flag so the new
                // record is linked on the next call.
                m_linkedToFormats = false;
                m_dict[key] = value;
            }
        }

        #endregion

        #region Implementation of ICollection<KeyValuePair<int,IImsScanRecord>>

        /// <summary>
        /// Called only through an ICollection cast. A duplicate key throws just as the keyed Add
        /// does.
        /// </summary>
        void ICollection<KeyValuePair<int, IImsScanRecord>>.Add(KeyValuePair<int, IImsScanRecord> item)
        {
            m_linkedToFormats = false;
            ((ICollection<KeyValuePair<int, IImsScanRecord>>)m_dict).Add(item);
        }

        void ICollection<KeyValuePair<int, IImsScanRecord>>.Clear()
        {
            m_linkedToFormats = false;
            m_dict.Clear();
        }

        bool ICollection<KeyValuePair<int, IImsScanRecord>>.Contains(KeyValuePair<int, IImsScanRecord> item)
        {
            // Matches only when a record exists under the key and it equals the given value under
            // default equality.
            return ((ICollection<KeyValuePair<int, IImsScanRecord>>)m_dict).Contains(item);
        }

        void ICollection<KeyValuePair<int, IImsScanRecord>>.CopyTo(KeyValuePair<int, IImsScanRecord>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<int, IImsScanRecord>>)m_dict).CopyTo(array, arrayIndex);
        }

        int ICollection<KeyValuePair<int, IImsScanRecord>>.Count
        {
            get { return m_dict.Count; }
        }

        bool ICollection<KeyValuePair<int, IImsScanRecord>>.IsReadOnly
        {
            get { return ((ICollection<KeyValuePair<int,IImsScanRecord>>)m_dict).IsReadOnly; }
        }

        /// <summary>
        /// Removes the entry only when both the key and the value match; otherwise it returns
        /// false.
        /// </summary>
        bool ICollection<KeyValuePair<int, IImsScanRecord>>.Remove(KeyValuePair<int, IImsScanRecord> item)
        {
            m_linkedToFormats = false;
            return ((ICollection<KeyValuePair<int, IImsScanRecord>>)m_dict).Remove(item);
        }

        #endregion

        #region Implementation of IEnumerable<KeyValuePair<int,IImsScanRecord>>

        /// <summary>
        /// The enumerator comes straight from the wrapped Dictionary, so changing the collection
        /// during enumeration makes the next MoveNext throw InvalidOperationException.
        /// </summary>
        IEnumerator<KeyValuePair<int, IImsScanRecord>> System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<int, IImsScanRecord>>
        .GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<int, IImsScanRecord>>)m_dict).GetEnumerator();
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
