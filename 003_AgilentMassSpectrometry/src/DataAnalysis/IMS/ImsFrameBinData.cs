using System;
using System.Collections.Generic;
using System.Collections;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    /// <summary>
    /// Holds all the IMS "raw" bin data from the FrameScan.bin
    /// file. Holds the collection of frame bin records and the
    /// FrameScan.bin file's header.
    /// </summary>
    internal class ImsFrameBinData : IImsFrameBinDataPrivate
    {
        public ImsFrameBinData()
        {
            // Keyed by frame ID; the dictionary's enumeration order is not acquisition order, so
            // ordered views come only from GenerateLists.
            m_records = new Dictionary<short, IImsFrameBinRecord>();
            m_header = null;
            // Starts dirty so the first read of OrderedFrameIds, AcqTimes or NumCycles builds the
            // ordered arrays, giving empty arrays and zero cycles when no record has been added.
            MarkDirty();
        }

        public int Count
        {
            // Routes through the explicit interface members so counting, indexing and adding share
            // one path, and adds go through MarkDirty.
            get { return ((ICollection <KeyValuePair <short, IImsFrameBinRecord>>)this).Count; }
        }

        public IImsFrameBinRecord this[short key]
        {
            get { return ((IDictionary <short, IImsFrameBinRecord>)this)[key]; }
            // The setter calls MarkDirty, so the cached ordered arrays, cycle count and link flags
            // are rebuilt after a record is replaced or added.
            set { ((IDictionary <short, IImsFrameBinRecord>)this)[key] = value; }
        }

        public ICollection<short> Keys
        {
            get { return ((IDictionary<short, IImsFrameBinRecord>)this).Keys; }
        }

        public ICollection<IImsFrameBinRecord> Values
        {
            get { return ((IDictionary<short, IImsFrameBinRecord>)this).Values; }
        }

        public bool ContainsKey(short key)
        {
            return ((IDictionary<short, IImsFrameBinRecord>)this).ContainsKey(key); 
        }

        public void Add(short key, IImsFrameBinRecord value)
        {
            ((IDictionary<short, IImsFrameBinRecord>)this).Add(key, value); 
        }


        #region IImsFrameBinData Members

        short[] IImsFrameBinData.OrderedFrameIds
        {
            get
            {
                // Rebuilds only when the records changed; callers get the cached array itself, so
                // writing into it alters what later callers see.
                GenerateLists();
                return m_orderedFrameIds;
            }
        }

        double[] IImsFrameBinData.AcqTimes
        {
            get
            {
                GenerateLists();
                return m_orderedAcqTimes;
            }
        }

        int IImsFrameBinData.NumCycles
        {
            get 
            { 
                // A negative count is the MarkDirty sentinel; a built count is zero or more, so
                // zero does not trigger a rebuild.
                if (m_numCycles < 0)
                {
                    GenerateLists();
                }
                return m_numCycles; 
            }
        }

        short IImsFrameBinData.FrameIdFromFrameIndex(int frameIdx)
        {
            // Indices refer to acquisition-time order, not to frame ID order or dictionary order.
            short[] ids = ((IImsFrameBinData)this).OrderedFrameIds;
            if (frameIdx < 0 || frameIdx >= ids.Length)
            {
                string rscStr = BaseUtilities.GetResourceString(
                    FAResourceKeys.FRAME_NUM_OUT_OF_RANGE, true);
                // The message reports the one-based frame number, so index 4 is reported as frame
                // 5.
                throw new ArgumentOutOfRangeException(string.Format(rscStr, 
                    frameIdx + 1, ""));
            }

            return ids[frameIdx];
        }

        short IImsFrameBinData.FrameIdFromFrameNumber(int frameNumber)
        {
            // Frame numbers are one-based: frame number 1 maps to index 0, the earliest frame by
            // acquisition time.
            return ((IImsFrameBinData)this).FrameIdFromFrameIndex(frameNumber - 1);
        }

        void IImsFrameBinData.LinkToMethods(IImsFrameMethXmlData frameMethods)
        {
            // Linking runs once per unmodified collection; a null argument leaves the flag unset
            // so a later call with real methods still links.
            if (m_methodsLinked || frameMethods == null)
            {
                return; 
            }

            foreach (KeyValuePair <short, IImsFrameBinRecord> pair in m_records)
            {
                IImsFrameBinRecord frameRec = pair.Value;
                short methodId = frameRec.FrameMethodId;
                if (frameMethods.ContainsKey(methodId))
                {
                    // NOTE: At this point the ImsFrameMethRecord.MethodParams
                    // are not yet populated. The hosting ImsFrameMethXmlData 
                    // instance's MethodParamsPopulated flag dictates whether it
                    // should be populated. This will typically have already been
                    // done by DataReader, whose ctor requires successful reading 
                    // of both the frame-bin and method files.
                    frameRec.FrameMethod = frameMethods[methodId];
                }
                else
                {
                    // Throws on the first frame whose method ID is absent; frames visited before
                    // it keep their new method reference while the linked flag stays false.
                    throw new Exception(String.Concat(
                        "No IMS frame method for ID ", frameRec.FrameMethodId));
                }
            }

            m_methodsLinked = true;
        }

        void IImsFrameBinData.LinkToScanRecords(IMsScanBinData scanRecords)
        {
            if (m_scanRecordsLinked || scanRecords == null)
            {
                return;
            }

            // Each scan is attached to exactly one frame; a scan whose FrameId is unknown stops
            // linking with an exception, leaving earlier scans already attached.
            foreach (KeyValuePair <int, IMsScanBinRecord> scanPair in scanRecords)
            {
                IMsScanBinRecord scanRec = scanPair.Value;
                short frameId = scanRec.FrameId;
                if (!m_records.ContainsKey(frameId))
                {
                    throw new Exception(
                        "An MSScan.bin record specifies a FrameID that does not exist");
                }

                IImsFrameBinRecord frameRec = m_records[frameId];
                // The link is two-way: the frame records the scan and the scan points back to the
                // frame.
                frameRec.AddScanRecordReference(scanRec);
                ((MsScanBinRecord_Ims)scanRec).FrameRef = frameRec; 
            }

            // Guards against a second call adding every scan to its frame again.
            m_scanRecordsLinked = true;
        }
        #endregion

        #region IImsFrameBinDataPrivate Members

        IImsFrameBinHeader IImsFrameBinDataPrivate.FrameBinFileHeader
        {
            get { return m_header; }
            set { m_header = value; }
        }

        #endregion

        #region IDictionary<short,IImsFrameBinRecord> Members

        void IDictionary<short, IImsFrameBinRecord>.Add(short key, IImsFrameBinRecord value)
        {
            m_records.Add(key, value);
            MarkDirty();
        }

        bool IDictionary<short, IImsFrameBinRecord>.ContainsKey(short key)
        {
            return m_records.ContainsKey(key); 
        }

        ICollection<short> IDictionary<short, IImsFrameBinRecord>.Keys
        {
            get { return m_records.Keys; }
        }

        bool IDictionary<short, IImsFrameBinRecord>.Remove(short key)
        {
            // Marked dirty even when the key is absent and nothing is removed, which also clears
            // both link flags.
            MarkDirty();
            return m_records.Remove(key); 
        }

        bool IDictionary<short, IImsFrameBinRecord>.TryGetValue(short key, out IImsFrameBinRecord value)
        {
            return m_records.TryGetValue(key, out value); 
        }

        ICollection<IImsFrameBinRecord> IDictionary<short, IImsFrameBinRecord>.Values
        {
            get { return m_records.Values; }
        }

        IImsFrameBinRecord IDictionary<short, IImsFrameBinRecord>.this[short key]
        {
            get { return m_records[key]; }
            // Same path as the public indexer: MarkDirty invalidates cached order and links.
            set { m_records[key] = value; MarkDirty(); }
        }

        #endregion

        #region ICollection<KeyValuePair<short,IImsFrameBinRecord>> Members

        void ICollection<KeyValuePair<short, IImsFrameBinRecord>>.Add(KeyValuePair<short, IImsFrameBinRecord> item)
        {
            m_records.Add(item.Key, item.Value);
            MarkDirty();
        }

        void ICollection<KeyValuePair<short, IImsFrameBinRecord>>.Clear()
        {
            m_records.Clear(); 
            MarkDirty();
        }

        bool ICollection<KeyValuePair<short, IImsFrameBinRecord>>.Contains(KeyValuePair<short, IImsFrameBinRecord> item)
        {
            return ((ICollection<KeyValuePair<short, IImsFrameBinRecord>>)m_records).Contains(item); 
        }

        void ICollection<KeyValuePair<short, IImsFrameBinRecord>>.CopyTo(KeyValuePair<short, IImsFrameBinRecord>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<short, IImsFrameBinRecord>>)m_records).CopyTo(array, arrayIndex); 
        }

        int ICollection<KeyValuePair<short, IImsFrameBinRecord>>.Count
        {
            get { return m_records.Count; }
        }

        bool ICollection<KeyValuePair<short, IImsFrameBinRecord>>.IsReadOnly
        {
            get { return ((ICollection<KeyValuePair<short, IImsFrameBinRecord>>)m_records).IsReadOnly; }
        }

        bool ICollection<KeyValuePair<short, IImsFrameBinRecord>>.Remove(KeyValuePair<short, IImsFrameBinRecord> item)
        {
            // Like Remove by key, this invalidates caches whether or not the pair was present.
            MarkDirty();
            return ((ICollection<KeyValuePair<short, IImsFrameBinRecord>>)m_records).Remove(item); 
        }

        #endregion

        #region IEnumerable<KeyValuePair<short, IImsFrameBinRecord>> Members

        IEnumerator<KeyValuePair<short, IImsFrameBinRecord>> IEnumerable<KeyValuePair<short, IImsFrameBinRecord>>.GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<short, IImsFrameBinRecord>>)m_records).GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)m_records).GetEnumerator();
        }

        #endregion

        // Marks both the scan cycle data and collections and the linkage 
        // data as dirty.
        void MarkDirty()
        {
            // Clearing the link flags allows LinkToMethods and LinkToScanRecords to run again
            // after records change; records already linked keep their old references until then.
            m_dirty = true;
            m_numCycles = -1;
            m_orderedFrameIds = null;
            m_orderedAcqTimes = null;
            m_methodsLinked = false;
            m_scanRecordsLinked = false;
        }

        // The frame bin records might have changed. Generate lists ordered
        // by acquisition time of all frame IDs, and separately all acq times.
        // For each entry in frame id list, there will always be a matching 
        // acq time entry.
        void GenerateLists()
        {
            if (!m_dirty)
            {
                return;
            }

            List<short> frameIdList = new List <short>(m_records.Count);
            List<double> acqTimesList = new List<double>(m_records.Count);
            // Cycle numbers of zero or less are not counted, and each positive cycle is counted
            // once however many frames share it.
            List<short> cycleList = new List <short>();
            foreach (KeyValuePair<short, IImsFrameBinRecord> pair in m_records)
            {
                frameIdList.Add(pair.Key);
                acqTimesList.Add(pair.Value.FrameScanTime);
                short cycle = pair.Value.CycleNumber;
                // List.Contains makes this quadratic in the number of distinct cycles.
                if (cycle > 0 && !cycleList.Contains(cycle))
                {
                    cycleList.Add(cycle);
                }
            }

            // Both arrays are filled in the same enumeration, so position i in each belongs to the
            // same frame before sorting.
            m_orderedAcqTimes = acqTimesList.ToArray();
            m_orderedFrameIds = frameIdList.ToArray();
            // Sort parallel arrays by acq times
            Array.Sort(m_orderedAcqTimes, m_orderedFrameIds);

            m_numCycles = cycleList.Count;
            // Cleared last so an exception above leaves the collection dirty and the next read
            // rebuilds.
            m_dirty = false;
        }

        private IImsFrameBinHeader m_header; // File header from FrameScan.bin file.
        private Dictionary <short, IImsFrameBinRecord> m_records; // Collection of frame bin records.

        // Members from here on are for optimization of datafile reads.
        private bool m_dirty; // Whether m_records has been modified or not.
        private int m_numCycles; // Number of cycles currently found in m_records.
        private short[] m_orderedFrameIds; // Array of frame ids, ordered by acquisition time.
        private double[] m_orderedAcqTimes; // Ordered array of frame acquisition times.
        private bool m_methodsLinked; // Method linkage records have been done.
        private bool m_scanRecordsLinked; // Scan record linkage records have been done.
    }
}
