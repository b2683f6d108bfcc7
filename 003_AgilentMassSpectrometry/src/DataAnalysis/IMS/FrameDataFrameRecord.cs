/*
 * Presents one IMS frame's header values, and the scan records filed under it, through the
 * IImsFrameRecord interface. Every header property reads and writes straight through to a clone of
 * the frame bin record taken at construction, so setters change that clone rather than the
 * instance the caller passed in. Scan records are held by reference in a dictionary keyed by drift
 * bin. AddScanRecordReference fills that dictionary, allowing one record per bin and only for the
 * matching frame ID, and the list and lookup members read it back. Clone builds a copy with its
 * own cloned header and a new dictionary that points at the same scan records.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices; 

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    internal class FrameDataFrameRecord : IImsFrameRecord
    {
        /// <summary>
        /// Holds all header values; every pass-through property below reads and writes this clone.
        /// </summary>
        private IImsFrameBinRecord m_frameBinRecord;
        /// <summary>
        /// Frame method reference taken from the bin record at construction and set again by the
        /// FrameMethod setter; the FrameMethod getter reads through the bin record instead of this
        /// field.
        /// </summary>
        private IImsFrameMethod m_frameMethodRef;
        /// <summary>
        /// Scan records keyed by drift bin, at most one per bin; copying the dictionary copies the
        /// references, not the records.
        /// </summary>
        private Dictionary<short, IImsScanRecord> m_scanRecordDict;
        
        /// <summary>
        /// Clones the incoming bin record first and then takes the frame method from that clone.
        /// The scan dictionary starts empty, so each scan must be added through
        /// AddScanRecordReference.
        /// </summary>
        public FrameDataFrameRecord(IImsFrameBinRecord frameBinRecord)
        {
            m_frameBinRecord = frameBinRecord.Clone();
            m_frameMethodRef = m_frameBinRecord.FrameMethod;
            m_scanRecordDict = new Dictionary<short, IImsScanRecord>();
        }

        /// <summary>
        /// Copy constructor used by Clone: the bin record is cloned again, the frame method
        /// reference is shared, and the new dictionary holds the same scan record objects as the
        /// source. Later additions to either frame don't show in the other, but edits made to a
        /// shared scan record appear in both.
        /// </summary>
        public FrameDataFrameRecord(FrameDataFrameRecord src)
        {
            m_frameBinRecord = src.m_frameBinRecord.Clone();
            m_frameMethodRef = src.m_frameMethodRef;
            m_scanRecordDict = new Dictionary<short, IImsScanRecord>(src.m_scanRecordDict);
        }
        
        #region IImsFrameRecord Members

        /// <summary>
        /// FrameId passes straight through to the cloned bin record, like the header properties
        /// after it. Changing it does not re-check scans already added, but AddScanRecordReference
        /// compares later scans against the new value.
        /// </summary>
        short IImsFrameRecord.FrameId
        {
            get
            {
                return m_frameBinRecord.FrameId;
            }
            set
            {
                m_frameBinRecord.FrameId = value;
            }
        }

        short IImsFrameRecord.FrameMethodId
        {
            get
            {
                return m_frameBinRecord.FrameMethodId;
            }
            set
            {
                m_frameBinRecord.FrameMethodId = value;
            }
        }

        short IImsFrameRecord.TimeSegmentId
        {
            get
            {
                return m_frameBinRecord.TimeSegmentId;
            }
            set
            {
                m_frameBinRecord.TimeSegmentId = value;
            }
        }

        long IImsFrameRecord.ActualsOffset
        {
            get
            {
                return m_frameBinRecord.ActualsOffset;
            }
            set
            {
                m_frameBinRecord.ActualsOffset = value;
            }
        }

        short IImsFrameRecord.CycleNumber
        {
            get
            {
                return m_frameBinRecord.CycleNumber;
            }
            set
            {
                m_frameBinRecord.CycleNumber = value;
            }
        }

        short IImsFrameRecord.FirstNonzeroDriftBin
        {
            get
            {
                return m_frameBinRecord.FirstNonzeroDriftBin;
            }
            set
            {
                m_frameBinRecord.FirstNonzeroDriftBin = value;
            }
        }

        Agilent.MassSpectrometry.MIDAC.FragmentationClass IImsFrameRecord.FragClass
        {
            get
            {
                return m_frameBinRecord.FragClass;
            }
            set
            {
                m_frameBinRecord.FragClass = value;
            }
        }

        float IImsFrameRecord.FragEnergy
        {
            get
            {
                return m_frameBinRecord.FragEnergy;
            }
            set
            {
                m_frameBinRecord.FragEnergy = value;
            }
        }

        double IImsFrameRecord.FrameBaseAbund
        {
            get
            {
                return m_frameBinRecord.FrameBaseAbund;
            }
            set
            {
                m_frameBinRecord.FrameBaseAbund = value;
            }
        }

        short IImsFrameRecord.FrameBaseDriftBin
        {
            get
            {
                return m_frameBinRecord.FrameBaseDriftBin;
            }
            set
            {
                m_frameBinRecord.FrameBaseDriftBin = value;
            }
        }

        int IImsFrameRecord.FrameBaseMsBin
        {
            get
            {
                return m_frameBinRecord.FrameBaseMsBin;
            }
            set
            {
                m_frameBinRecord.FrameBaseMsBin = value;
            }
        }

        double IImsFrameRecord.FrameScanTime
        {
            get
            {
                return m_frameBinRecord.FrameScanTime;
            }
            set
            {
                m_frameBinRecord.FrameScanTime = value;
            }
        }

        double IImsFrameRecord.FrameSpecAbundLimit
        {
            get
            {
                return m_frameBinRecord.FrameSpecAbundLimit;
            }
            set
            {
                m_frameBinRecord.FrameSpecAbundLimit = value;
            }
        }

        double IImsFrameRecord.FrameTic
        {
            get
            {
                return m_frameBinRecord.FrameTic;
            }
            set
            {
                m_frameBinRecord.FrameTic = value;
            }
        }

        double IImsFrameRecord.ImsField
        {
            get
            {
                return m_frameBinRecord.ImsField;
            }
            set
            {
                m_frameBinRecord.ImsField = value;
            }
        }

        double IImsFrameRecord.ImsPressure
        {
            get
            {
                return m_frameBinRecord.ImsPressure;
            }
            set
            {
                m_frameBinRecord.ImsPressure = value;
            }
        }

        double IImsFrameRecord.ImsTemperature
        {
            get
            {
                return m_frameBinRecord.ImsTemperature;
            }
            set
            {
                m_frameBinRecord.ImsTemperature = value;
            }
        }

        double IImsFrameRecord.ImsTrapTime
        {
            get
            {
                return m_frameBinRecord.ImsTrapTime;
            }
            set
            {
                m_frameBinRecord.ImsTrapTime = value;
            }
        }

        double IImsFrameRecord.IsolationEndMz
        {
            get
            {
                return m_frameBinRecord.IsolationEndMz;
            }
            set
            {
                m_frameBinRecord.IsolationEndMz = value;
            }
        }

        double IImsFrameRecord.IsolationStartMz
        {
            get
            {
                return m_frameBinRecord.IsolationStartMz;
            }
            set
            {
                m_frameBinRecord.IsolationStartMz = value;
            }
        }

        short IImsFrameRecord.IsolationZ
        {
            get
            {
                return m_frameBinRecord.IsolationZ;
            }
            set
            {
                m_frameBinRecord.IsolationZ = value;
            }
        }

        short IImsFrameRecord.LastNonzeroDriftBin
        {
            get
            {
                return m_frameBinRecord.LastNonzeroDriftBin;
            }
            set
            {
                m_frameBinRecord.LastNonzeroDriftBin = value;
            }
        }

        long IImsFrameRecord.MassCalOffset
        {
            get
            {
                return m_frameBinRecord.MassCalOffset;
            }
            set
            {
                m_frameBinRecord.MassCalOffset = value;
            }
        }

        short IImsFrameRecord.NumTransients
        {
            get
            {
                return m_frameBinRecord.NumTransients;
            }
            set
            {
                m_frameBinRecord.NumTransients = value;
            }
        }

        /// <summary>
        /// The getter returns the bin record's method, and the setter updates both the cached
        /// reference and the bin record so that the two agree.
        /// </summary>
        IImsFrameMethod IImsFrameRecord.FrameMethod
        {
            get
            {
                return m_frameBinRecord.FrameMethod;
            }
            set
            {
                m_frameMethodRef = value;
                m_frameBinRecord.FrameMethod = m_frameMethodRef;
            }
        }

        /// <summary>
        /// Checks the frame ID first and the drift bin second, and adds the record only if both
        /// pass, so a rejected call leaves the dictionary unchanged. Example: with FrameId 4, a
        /// scan with FrameID 4 and DriftBin 17 is stored, and a second scan for bin 17 throws.
        /// </summary>
        void IImsFrameRecord.AddScanRecordReference(IImsScanRecord scanRecord)
        {
            if (scanRecord.FrameID != m_frameBinRecord.FrameId)
            {
                throw new Exception("Attempt to add a scan record to the wrong frame");
            }

            short driftBin = scanRecord.DriftBin;
            if (m_scanRecordDict.ContainsKey(driftBin))
            {
                throw new Exception("Attempt to add a scan record to a frame that already has that drift bin filled");
            }

            m_scanRecordDict.Add(driftBin,scanRecord);
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        List<short> IImsFrameRecord.ScanRecordDriftBinList
        {
            get
            {
                // Keys come out in dictionary order, so the copy is sorted to return drift bins in
                // ascending order; scans added for bins 12, 3 and 7 yield [3, 7, 12]. A frame with
                // no scans yields an empty list, and each call returns a new list.
                Dictionary<short, IImsScanRecord>.KeyCollection keyList = m_scanRecordDict.Keys;
                List<short> driftBinList = new List<short>(keyList);
                driftBinList.Sort();
                return driftBinList;
            }
        }

        /// <summary>
        /// Always returns 0; it sits beside the list property that is marked ComVisible(false).
        /// </summary>
        int IImsFrameRecord.ComDummy_ScanRecordDriftBinList
        {
            get { return 0; }
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        List<IImsScanRecord> IImsFrameRecord.ScanRecordsByBin(List<short> driftBinList)
        {
            // The result follows the order of driftBinList, not bin order. Bins with no scan are
            // skipped, and a bin listed twice yields its record twice. For example, [9, 2, 40]
            // with scans only at bins 2 and 9 returns the record for 9 and then the record for 2.
            List<IImsScanRecord> recordList = new List<IImsScanRecord>();
            foreach(short driftBin in driftBinList)
            {
                if (m_scanRecordDict.ContainsKey(driftBin))
                {
                    recordList.Add(m_scanRecordDict[driftBin]);
                }
            }
            return recordList;
        }

        /// <summary>
        /// Always returns 0, alongside the ScanRecordsByBin method that is marked
        /// ComVisible(false).
        /// </summary>
        int IImsFrameRecord.ComDummy_ScanRecordsByBin
        {
            get { return 0; }
        }

        IImsScanRecord IImsFrameRecord.ScanRecordByBin(short driftBin)
        {
            // A drift bin with no scan returns null instead of throwing, so callers must check the
            // result.
            if (m_scanRecordDict.ContainsKey(driftBin))
            {
                return m_scanRecordDict[driftBin];
            }
            else
            {
                return null;
            }
        }

        IImsFrameRecord IImsFrameRecord.Clone()
        {
            return new FrameDataFrameRecord(this);
        }

        double IImsFrameRecord.ImsTrapPressure
        {
            get
            {
                return m_frameBinRecord.ImsTrapPressure;
            }
            set
            {
                m_frameBinRecord.ImsTrapPressure = value;
            }
        }

        double IImsFrameRecord.IsolationMz
        {
            get
            {
                return m_frameBinRecord.IsolationMz;
            }
            set
            {
                m_frameBinRecord.IsolationMz = value;
            }
        }
        #endregion
    }
}
