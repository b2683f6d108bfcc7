/*
 * Keeps the scan-info objects of a data file in an int-keyed dictionary, plus two tables that
 * convert between 1-based scan numbers, scan IDs and frame IDs. Every dictionary member, public or
 * explicit, forwards to one private Dictionary, so the public shortcuts behave exactly like
 * Dictionary's own. The conversion tables are not built here. The constructor leaves the scan ID
 * array null, and a caller must assign ScanIdArray, sorted ascending, and fill or replace
 * FrameTfsScanNumDict before the internal ScanId, ScanNumber and FrameTfsScanNumber conversions
 * can succeed.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Implements the collection interfaces explicitly and re-exposes a subset publicly, so code
    /// holding the concrete type and code holding an interface reach the same entries.
    /// </summary>
    internal class MsScanInfoCollection
        :
        IMsScanInfoCollection,
        IMsScanInfoCollectionInternal
    {
        object m_lockObj = new object();
        /// <summary>
        /// Backing store for every dictionary operation. Keys are unique, so Add with an existing
        /// key throws ArgumentException, while the indexer setter replaces the entry.
        /// </summary>
        Dictionary<int, IMsScanInfo> m_dict;
        /// <summary>
        /// Holds the scan ID for 1-based scan number n at index n - 1. It must be sorted ascending
        /// for ScanNumber's binary search and is null until ScanIdArray is set.
        /// </summary>
        int[] m_scanIdArray;
        /// <summary>
        /// Frame ID to scan number table read by FrameTfsScanNumber. It starts empty, but the
        /// setter can replace it with null, which is why that lookup checks for null.
        /// </summary>
        Dictionary<short, int> m_frameFirstScanNumDict;
        /// <summary>
        /// Field table supplied through AddFieldInfo; null until then.
        /// </summary>
        Dictionary<ScanInfoField, bool> m_fieldDict;

        public MsScanInfoCollection ()
        {
            m_dict = new Dictionary<int, IMsScanInfo>();
            m_frameFirstScanNumDict = new Dictionary<short, int>();
            m_scanIdArray = null;
            m_fieldDict = null;
        }

        #region IDictionary members

        public int Count
        {
            // Goes through the explicit ICollection implementation, which returns the private
            // dictionary's count, so both views agree.
            get     { return ((ICollection<KeyValuePair<int,IMsScanInfo>>)this).Count; }
        }

        public IMsScanInfo this[int key]
        {
            // A missing key makes the getter throw KeyNotFoundException; the setter adds or
            // overwrites.
            get     { return ((IDictionary<int,IMsScanInfo>)this)[key]; }
            set     { ((IDictionary<int,IMsScanInfo>)this)[key] = value; }
        }

        public ICollection<int> Keys
        {
            get     { return ((IDictionary<int,IMsScanInfo>)this).Keys; }
        }

        public bool ContainsKey (int key)
        {
            return ((IDictionary<int,IMsScanInfo>)this).ContainsKey(key);
        }

        public void Add (int key, IMsScanInfo value)
        {
            ((IDictionary<int,IMsScanInfo>)this).Add(key, value);
        }
 
        public void Clear ()
        {
            ((ICollection<KeyValuePair<int,IMsScanInfo>>)this).Clear();
        }

        #endregion IDictionary members

        internal void AddFieldInfo (Dictionary<ScanInfoField, bool> fieldDict)
        {
            // Keeps the caller's dictionary by reference rather than a copy and replaces any
            // earlier one, so later changes the caller makes are visible here.
            m_fieldDict = fieldDict;
        }
    
        #region Internal members
        internal int[] ScanIdArray
        {
            get     { return m_scanIdArray; }
            set     { m_scanIdArray = value; }
        }

        /// <summary>
        /// Exposes the frame table under a different name from its field; assigning replaces the
        /// whole table.
        /// </summary>
        internal Dictionary<short, int> FrameTfsScanNumDict
        {
            get     { return m_frameFirstScanNumDict; }
            set     { m_frameFirstScanNumDict = value; }
        }
        #endregion Internal members

        #region IDictionary<int,IMsScanInfo> members
        void IDictionary<int,IMsScanInfo>.Add (int key, IMsScanInfo value)
        {
            m_dict.Add (key, value);
        }

        bool IDictionary<int,IMsScanInfo>.ContainsKey (int key)
        {
            return m_dict.ContainsKey (key);
        }

        ICollection<int> IDictionary<int,IMsScanInfo>.Keys
        {
            get { return m_dict.Keys; }
        }

        bool IDictionary<int,IMsScanInfo>.Remove (int key)
        {
            return m_dict.Remove (key);
        }

        bool IDictionary<int,IMsScanInfo>.TryGetValue (int key, out IMsScanInfo value)
        {
            return m_dict.TryGetValue (key, out value);
        }

        ICollection<IMsScanInfo> IDictionary<int,IMsScanInfo>.Values
        {
            get { return m_dict.Values; }
        }

        IMsScanInfo IDictionary<int,IMsScanInfo>.this[int key]
        {
            get         { return m_dict[key]; }
            set         { m_dict[key] = value; }
        }

        #endregion IDictionary<int,IMsScanInfo> members

        #region ICollection<KeyValuePair<int,IMsScanInfo>> members

        void ICollection<KeyValuePair<int,IMsScanInfo>>.Add (KeyValuePair<int, IMsScanInfo> item)
        {
            ((ICollection<KeyValuePair<int, IMsScanInfo>>) m_dict).Add (item);
        }

        void ICollection<KeyValuePair<int,IMsScanInfo>>.Clear ()
        {
            m_dict.Clear ();
        }

        bool ICollection<KeyValuePair<int,IMsScanInfo>>.Contains (KeyValuePair<int, IMsScanInfo> item)
        {
            return ((ICollection<KeyValuePair<int, IMsScanInfo>>)m_dict).Contains (item);
        }

        void ICollection<KeyValuePair<int,IMsScanInfo>>.CopyTo (KeyValuePair<int, IMsScanInfo>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<int, IMsScanInfo>>)m_dict).CopyTo (array, arrayIndex);
        }

        int ICollection<KeyValuePair<int,IMsScanInfo>>.Count
        {
            get { return m_dict.Count; }
        }

        bool ICollection<KeyValuePair<int,IMsScanInfo>>.IsReadOnly
        {
            get { return ((ICollection<KeyValuePair<int, IMsScanInfo>>)m_dict).IsReadOnly; }
        }

        bool ICollection<KeyValuePair<int,IMsScanInfo>>.Remove (KeyValuePair<int, IMsScanInfo> item)
        {
            return ((ICollection<KeyValuePair<int, IMsScanInfo>>)m_dict).Remove (item);
        }
        #endregion ICollection<KeyValuePair<int,IMsScanInfo>> members

        #region IEnumerable<KeyValuePair<int,IMsScanInfo>> members

        IEnumerator<KeyValuePair<int, IMsScanInfo>> IEnumerable<KeyValuePair<int, IMsScanInfo>>.GetEnumerator ()
        {
            return ((IEnumerable<KeyValuePair<int, IMsScanInfo>>) m_dict).GetEnumerator ();
        }

        #endregion IEnumerable<KeyValuePair<int,IMsScanInfo>> members

        #region IEnumerable members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
        {
            return ((System.Collections.IEnumerable)m_dict).GetEnumerator ();
        }

        #endregion IEnumerable members

        #region IMsScanInfoCollectionInternal members
        /// <summary>
        /// Converts a 1-based scan number to a scan ID. For example, with ScanIdArray {10, 20, 35},
        /// scan number 2 reads index 1 and returns 20, while 0 or 4 throws
        /// IndexOutOfRangeException.
        /// </summary>
        int IMsScanInfoCollectionInternal.ScanId (int scanNumber)
        {
            if (m_scanIdArray == null)
            {
                throw new Exception ("ScanID array not initialized");
            }
            int arrayIndex = scanNumber - 1;
            if (arrayIndex < 0 || arrayIndex >= m_scanIdArray.Length)
            {
                throw new IndexOutOfRangeException ("Scan Number out of range");
            }
            return m_scanIdArray [arrayIndex];
        }

        /// <summary>
        /// Inverse of ScanId: the binary search finds the ID's index, and adding 1 gives the scan
        /// number. For example, ID 35 in {10, 20, 35} is at index 2, so 3 is returned. An absent ID
        /// gives a negative result and throws.
        /// </summary>
        int IMsScanInfoCollectionInternal.ScanNumber (int scanId)
        {
            // Array.BinarySearch needs an ascending array, and it throws ArgumentNullException
            // itself if ScanIdArray was never set.
            int number = Array.BinarySearch (m_scanIdArray, scanId);
            if (number < 0)
            {
                throw new Exception (string.Format ("There is no scan with ID = {0}", scanId));
            }
            return number + 1;
        }

        /// <summary>
        /// Returns the scan number recorded for a frame ID. It throws a general Exception both when
        /// the table is null and when the frame is absent.
        /// </summary>
        int IMsScanInfoCollectionInternal.FrameTfsScanNumber (short frameId)
        {
            if (m_frameFirstScanNumDict == null)
            {
                throw new Exception ("FrameIdToScanNumber dictionary is not initialized");
            }
            if (! m_frameFirstScanNumDict.ContainsKey (frameId))
            {
                throw new Exception (string.Format ("No record of a frame with ID = {0}", frameId));
            }
            return m_frameFirstScanNumDict [frameId];
        }
        #endregion IMsScanInfoCollectionInternal members
    }

}
