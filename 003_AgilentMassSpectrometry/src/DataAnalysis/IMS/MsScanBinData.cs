namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Container for data read and written to scan.bin file.  Data includes
    /// header, ms spectrum format(s), and ms scans.
    /// </summary>
    internal class MsScanBinData : IMsScanBinDataPrivate
    {
        // <summary>
        // File header data for 'scan.bin' file.
        // </summary>
        private IMsScanBinHeader m_header;
        
        // <summary>
        // MSScanFile records stored in scan.bin file.
        // </summary>
        private Dictionary<int, IMsScanBinRecord> m_records;

        // <summary>
        // Flag indicates 'm_...' indices need to be rebuilt.
        // </summary>
        private bool m_dirty;

        // <summary>
        // All ScanIds, ordered by AcqTime.
        // </summary>
        // <remarks>
        //  Index: m_allScanIds[index] = scanId;
        // </remarks>
        private List<int> m_allScanIds;

        // <summary>
        // Primary ScanIds, ordered by AcqTime; used for IonsForScanRange, TotalScanRange.
        // </summary>
        // <remarks>
        //  Index: m_primaryScanIdx[index] = scanId;
        // </remarks>
        private List<int> m_primaryScanIdx;

        /// <summary>
        /// Acquisition time for primary scan id (ms); used for AcqTimeRange.
        /// </summary>
        private List<double> m_primaryAcqTime;

        /// <summary>
        /// Initializes a new instance of the MsScanBinData class.
        /// </summary>
        public MsScanBinData()
        {
            m_records = new Dictionary<int, IMsScanBinRecord>();
            // The indices start out stale, so the first ordered-id request builds them from the
            // record dictionary.
            m_dirty = true;

            m_allScanIds = null;
            m_primaryScanIdx = null;
            m_primaryAcqTime = null;
        }

        /// <summary>
        /// Gets or sets header information for scan.bin file.
        /// </summary>
        IMsScanBinHeader IMsScanBinDataPrivate.ScanBinHeader
        {
            get
            {
                return this.m_header;
            }

            set
            {
                this.m_header = value;
            }
        }

        /// <summary>
        /// Gets array of all scan ids in ascending order.
        /// </summary>
        int[] IMsScanBinData.OrderedScanIds
        {
            get
            {
                this.GenerateIndices();
                // A fresh copy is returned each time, so callers cannot change the cached index.
                return this.m_allScanIds.ToArray();
            }
        }

        /// <summary>
        /// Gets array of acquistion times for primary frames.
        /// </summary>
        double[] IMsScanBinData.AcqTimes
        {
            get
            {
                this.GenerateIndices();
                return this.m_primaryAcqTime.ToArray();
            }
        }

        /// <summary>
        /// Gets array of all primary scan ids sorted by acquisition time.
        /// </summary>
        int[] IMsScanBinData.PrimaryScanIds
        {
            get
            {
                this.GenerateIndices();
                return this.m_primaryScanIdx.ToArray();
            }
        }

        /// <summary>
        /// Adds item.
        /// </summary>
        /// <param name="key">Integer key to be added.</param>
        /// <param name="value">IMsScanBinRecord value to be added.</param>
        void IDictionary<int, IMsScanBinRecord>.Add(int key, IMsScanBinRecord value)
        {
            // Every change to the set of keys marks the indices stale; they are rebuilt only when
            // an ordered list is next requested.
            this.m_dirty = true;
            m_records.Add(key, value);
        }

        /// <summary>
        /// Returns true/false indicating if key exists.
        /// </summary>
        /// <param name="key">Integer key to be searched.</param>
        /// <returns>
        /// True if key exists else false.
        /// </returns>
        bool IDictionary<int, IMsScanBinRecord>.ContainsKey(int key)
        {
            return m_records.ContainsKey(key);
        }

        /// <summary>
        /// Gets collection of keys.
        /// </summary>
        ICollection<int> IDictionary<int, IMsScanBinRecord>.Keys
        {
            get { return m_records.Keys; }
        }

        /// <summary>
        /// Removes key and value.
        /// </summary>
        /// <param name="key">Key to be removed.</param>
        /// <returns>
        /// True if value and key is removed else false.
        /// </returns>
        bool IDictionary<int, IMsScanBinRecord>.Remove(int key)
        {
            this.m_dirty = true;
            return m_records.Remove(key);
        }

        /// <summary>
        /// Tries to get value based on key.
        /// </summary>
        /// <param name="key">Key to be searched.</param>
        /// <param name="value">Value of the key.</param>
        /// <returns>
        /// True if key and value found else false.
        /// </returns>
        bool IDictionary<int, IMsScanBinRecord>.TryGetValue(int key, out IMsScanBinRecord value)
        {
            return m_records.TryGetValue(key, out value);
        }

        /// <summary>
        /// Gets collection of values from scan file.
        /// </summary>
        ICollection<IMsScanBinRecord> IDictionary<int, IMsScanBinRecord>.Values
        {
            get { return m_records.Values; }
        }

        /// <summary>
        /// Gets or sets the item for a given key.
        /// </summary>
        /// <param name="key">Key to be searched.</param>
        /// <returns>
        /// Value of the key.
        /// </returns>
        IMsScanBinRecord IDictionary<int, IMsScanBinRecord>.this[int key]
        {
            get
            {
                return m_records[key];
            }

            set
            {
                // Replacing or adding a record through the indexer sets m_dirty, so the indices
                // are built again.
                this.m_dirty = true;
                m_records[key] = value;
            }
        }

        /// <summary>
        /// Adds item to the collection.
        /// </summary>
        /// <param name="item">Item to be added.</param>
        void ICollection<KeyValuePair<int, IMsScanBinRecord>>.Add(KeyValuePair<int, IMsScanBinRecord> item)
        {
            this.m_dirty = true;
            ((ICollection<KeyValuePair<int, IMsScanBinRecord>>)m_records).Add(item);
        }

        /// <summary>
        /// Clears the collection.
        /// </summary>
        void ICollection<KeyValuePair<int, IMsScanBinRecord>>.Clear()
        {
            this.m_dirty = true;
            m_records.Clear();
        }

        /// <summary>
        /// Returns true/false if item exists in the collection.
        /// </summary>
        /// <param name="item">Item to be checked.</param>
        /// <returns>
        /// True if item exists else false.
        /// </returns>
        bool ICollection<KeyValuePair<int, IMsScanBinRecord>>.Contains(KeyValuePair<int, IMsScanBinRecord> item)
        {
            return ((ICollection<KeyValuePair<int, IMsScanBinRecord>>)m_records).Contains(item);
        }

        /// <summary>
        /// Copies all elements of the collection to the specified array.
        /// </summary>
        /// <param name="array">The one-dimensional System.Array that is the destination of the elements copied from the collection.</param>
        /// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
        void ICollection<KeyValuePair<int, IMsScanBinRecord>>.CopyTo(KeyValuePair<int, IMsScanBinRecord>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<int, IMsScanBinRecord>>)m_records).CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of element in the collection.
        /// </summary>
        int ICollection<KeyValuePair<int, IMsScanBinRecord>>.Count
        {
            get { return m_records.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether the collection is read-only.
        /// </summary>
        bool ICollection<KeyValuePair<int, IMsScanBinRecord>>.IsReadOnly
        {
            get { return ((ICollection<KeyValuePair<int, IMsScanBinRecord>>)m_records).IsReadOnly; }
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the collection.
        /// </summary>
        /// <param name="item">The object to be removed from the collection.</param>
        /// <returns>
        /// True if the object was successfully removed from the collection;
        /// otherwise, false.  This method also returns false if item is not found 
        /// in the original collection.
        /// </returns>
        bool ICollection<KeyValuePair<int, IMsScanBinRecord>>.Remove(KeyValuePair<int, IMsScanBinRecord> item)
        {
            this.m_dirty = true;
            return ((ICollection<KeyValuePair<int, IMsScanBinRecord>>)m_records).Remove(item);
        }
        
        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A System.Collections.Generic.IEnumerator2 that can be used to iterate through the
        /// collection.
        /// </returns>
        IEnumerator<KeyValuePair<int, IMsScanBinRecord>> IEnumerable<KeyValuePair<int, IMsScanBinRecord>>.GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<int, IMsScanBinRecord>>)m_records).GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An System.Collections.IEnumerator2 object that can be used to iterate through
        /// the collection.
        /// </returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)m_records).GetEnumerator();
        }

        // <summary>
        // Generates indices for IMsHelper interface.
        // </summary>
        private void GenerateIndices()
        {
            // The indices are rebuilt only after the set of records has changed, which saves
            // sorting on every request.
            if (!m_dirty)
            {
                return;
            }

            List<IndexInfo> indexInfo = new List<IndexInfo>(m_records.Count);

            // get the scan ids and acquisition timestamps

            foreach (KeyValuePair<int, IMsScanBinRecord> kvp in m_records)
            {
                IMsScanBinRecord scnRec = kvp.Value;

                if (scnRec.IsImsRecord)
                {
                    // An IMS record is expected to be a MsScanBinRecord_Ims; any other type throws
                    // InvalidCastException here.
                    IImsFrameBinRecord imsHdr = ((MsScanBinRecord_Ims)scnRec).FrameRef;

                    // The time of an IMS record is the scan time of its frame, so all records from
                    // one frame share a single timestamp.
                    if (scnRec.IsFrameSpectrum)
                    {
                        // individual drift bin spectrum (drift bin above 0)
                        indexInfo.Add(new IndexInfo(scnRec.ScanId, scnRec.DriftBin, imsHdr.FrameScanTime));
                    }
                    else
                    {
                        // combined mobility frame spectrum profile
                        indexInfo.Add(new IndexInfo(scnRec.ScanId, 0, imsHdr.FrameScanTime));
                    }
                }
                else
                {
                    // not an ims record
                    indexInfo.Add(new IndexInfo(scnRec.ScanId, 0, scnRec.AcqTime));
                }
            }

            // The list is sorted by time and then by drift bin. The sort is not stable, so records
            // with equal time and equal bin may come out in any order.
            indexInfo.Sort(new IndexInfoComparer());

            m_allScanIds = new List<int>(m_records.Count);
            m_primaryScanIdx = new List<int>();
            m_primaryAcqTime = new List<double>();
            foreach (IndexInfo entry in indexInfo)
            {
                // Only entries with bin 0 go into the primary lists, which keeps the primary ids
                // and the acquisition times parallel, index for index.
                if (entry.DriftBin == 0)
                {
                    m_primaryAcqTime.Add(entry.AcqTime);
                    m_primaryScanIdx.Add(entry.ScanId);
                }

                // Every record appears in the all-ids list, in the same order as the sort.
                m_allScanIds.Add(entry.ScanId);
            }

            m_dirty = false;
        }

        // <summary>
        // Utility class used for sorting scan id indices
        // </summary>
        private class IndexInfo
        {
            // <summary>
            // Scan Id
            // </summary>
            public int ScanId;
            
            // <summary>
            // Drift bin (or 0)
            // </summary>
            public short DriftBin;
            
            // <summary>
            // Acquisition timestamp
            // </summary>
            public double AcqTime;

            // <summary>
            // Initializes a new instance of the IndexInfo class.
            // </summary>
            // <param name="scanId">For initializing ScanId.</param>
            // <param name="driftBin">For initializing DriftBin.</param>
            // <param name="acqTime">For initializing AcqTime.</param>
            public IndexInfo(int scanId, short driftBin, double acqTime)
            {
                this.ScanId = scanId;
                this.DriftBin = driftBin;
                this.AcqTime = acqTime;
            }
        }

        // <summary>
        // Sorts index entries by acquisition then drift bin (ascending)
        // </summary>
        private class IndexInfoComparer : IComparer<IndexInfo>
        {
            /// <summary>
            /// Compares two IndexInfo objects and returns a value indicating whether one is 
            /// less than, equal to, or greater than the other.
            /// </summary>
            /// <param name="x">First IndexInfo to compare.</param>
            /// <param name="y">Second IndexInfo to compare.</param>
            /// <returns>
            /// Less than zero if x is less than y; zero if x equals y; 
            /// greater than zero if x is greater than y.
            /// </returns>
            int IComparer<IndexInfo>.Compare(IndexInfo x, IndexInfo y)
            {
                // Nulls sort before all other entries, and two nulls are equal.
                if (null == x)
                {
                    if (y == null)
                    {
                        return 0;
                    }

                    return -1;
                }
                else if (null == y)
                {
                    return 1;
                }
                else if (x == y)
                {
                    return 0;
                }
                else
                {
                    // AcqTime is compared with double.CompareTo, which places NaN before every
                    // other number.
                    int comp = x.AcqTime.CompareTo(y.AcqTime);

                    if (comp == 0)
                    {
                        comp = x.DriftBin.CompareTo(y.DriftBin);
                    }

                    return comp;
                }
            }
        }
    }
}
