/*
 * Holds the metadata for one ion mobility frame, along with an index of that frame's scan records
 * keyed by drift bin. Every field starts as a sentinel, mostly NaN or -1, so that it reads as
 * unset. Several getters fall back to the linked frame method when this frame's own value is unset
 * and REPORT_LINKED_VALUES is true. ImsField also treats zero as unset and multiplies its result
 * by the correction factor given at construction. Scan records are added one per drift bin, must
 * carry this frame's id, and are read back as a sorted bin list or by bin.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    class ImsFrameBinRecord : IImsFrameBinRecord
    {
        /// <summary>
        /// Unset doubles and floats start as NaN so that the fallback getters can detect them with
        /// IsNaN. Bins, indices and offsets start at -1, and NumTransients' -1 reads as unset
        /// because its getter only accepts values above zero. The correction factor is fixed here
        /// and has no setter, so it can only change by building a new record.
        /// </summary>
        public ImsFrameBinRecord(double fieldCorrectionFactor)
        {
            this.m_frameMethodRef = null;
            this.m_fieldCorrectionFactor = fieldCorrectionFactor;
            this.m_frameId = 0;
            this.m_frameMethodId = 0;
            this.m_timeSegmentId = 0;
            this.m_actualsOffset = -1;
            this.m_cycleNumber = -1;
            this.m_firstNonzeroDriftBin = -1;
            // FragClass has no fallback in its getter, so the enum default is what callers see
            // until it is set.
            this.m_fragClass = default(FragmentationClass);
            this.m_fragEnergy = float.NaN;
            this.m_frameBaseAbund = double.NaN;
            this.m_frameBaseDriftBin = -1;
            this.m_frameBaseMsBin = -1;
            this.m_frameScanTime = double.NaN;
            this.m_frameSpecAbundLimit = double.NaN;
            this.m_frameTic = double.NaN;
            this.m_imsField = double.NaN;
            this.m_imsPressure = double.NaN;
            this.m_imsTrapPressure = double.NaN;
            this.m_imsTemperature = double.NaN;
            this.m_imsTrapTime = double.NaN;
            this.m_isolationEndMz = double.NaN;
            this.m_isolationMz = double.NaN;
            this.m_isolationStartMz = double.NaN;
            // Unlike the other isolation values, the charge starts at 0 rather than NaN, since a
            // short has no NaN.
            this.m_isolationZ = (short)0;
            this.m_lastNonzeroDriftBin = -1;
            this.m_massCalOffset = -1;
            this.m_numTransients = -1;

            this.m_frameMethodRef = null;

            this.m_firstNonzeroMsBin = -1;
            this.m_lastNonzeroMsBin = -1;
            this.m_firstScanRecordIdx = -1;
            this.m_lastScanRecordIdx = -1;
            this.m_tfsScanRecordIdx = -1;

            //create a dictionary to hold the scan records
            m_scanRecordDict = new Dictionary<short, IMsScanBinRecord>();
        }

        /// <summary>
        /// Copy constructor.  Should result in a 2nd fully capable read-write object
        /// This is used by the clone operation.  The clone operation is here so we don't have to
        /// make all the properties public.
        /// </summary>
        /// <param name="src">The source frame bin record</param>
        public ImsFrameBinRecord(ImsFrameBinRecord src)
        {
            // The copy keeps the correction factor, so the clone scales ImsField exactly as the
            // source does.
            m_frameId = src.m_frameId;
            m_frameMethodId = src.m_frameMethodId;
            m_timeSegmentId = src.m_timeSegmentId;
            m_actualsOffset = src.m_actualsOffset;
            m_cycleNumber = src.m_cycleNumber;
            m_firstNonzeroDriftBin = src.m_firstNonzeroDriftBin;
            m_fragClass = src.m_fragClass;
            m_fragEnergy = src.m_fragEnergy;
            m_frameBaseAbund = src.m_frameBaseAbund;
            m_frameBaseDriftBin = src.m_frameBaseDriftBin;
            m_frameBaseMsBin = src.m_frameBaseMsBin;
            m_frameScanTime = src.m_frameScanTime;
            m_frameSpecAbundLimit = src.m_frameSpecAbundLimit;
            m_frameTic = src.m_frameTic;
            m_imsField = src.m_imsField;
            m_imsPressure = src.m_imsPressure;
            m_imsTrapPressure = src.m_imsTrapPressure;
            m_imsTemperature = src.m_imsTemperature;
            m_imsTrapTime = src.m_imsTrapTime;
            m_isolationEndMz = src.m_isolationEndMz;
            m_isolationMz = src.m_isolationMz;
            m_isolationZ = src.m_isolationZ;
            m_isolationStartMz = src.m_isolationStartMz;
            m_lastNonzeroDriftBin = src.m_lastNonzeroDriftBin;
            m_massCalOffset = src.m_massCalOffset;
            m_numTransients = src.m_numTransients;
            m_fieldCorrectionFactor = src.m_fieldCorrectionFactor;

            this.m_firstNonzeroMsBin = src.m_firstNonzeroMsBin;
            this.m_lastNonzeroMsBin = src.m_lastNonzeroMsBin;
            this.m_firstScanRecordIdx = src.m_firstScanRecordIdx;
            this.m_lastScanRecordIdx = src.m_lastScanRecordIdx;
            this.m_tfsScanRecordIdx = src.m_tfsScanRecordIdx;
            // The frame method reference is shared with the source, not duplicated, so the
            // fallback values of both records come from the same method object.
            this.m_frameMethodRef = src.m_frameMethodRef;

            //copy the dictionary of scan records
            this.m_scanRecordDict = new Dictionary<short, IMsScanBinRecord>(src.m_scanRecordDict);
        }

        /// <summary>
        /// ISSUE_ZERO_FIELD_WARNING is cleared the first time a zero field value is encountered in this object.
        /// </summary>
        public static bool ISSUE_ZERO_FIELD_WARNING = true;

        /// <summary>
        /// If REPORT_LINKED_VALUES, then if the frame bin has a method linked in, it will try to return
        /// the linked frame method value for any property that is not set.  In other words, if the 
        /// bin doesn't have a value, it will use the frame method's value
        /// </summary>
        public static bool REPORT_LINKED_VALUES = true;

        #region IImsFrameBinRecord Members

        #region Properties
        /// <summary>
        /// AddScanRecordReference compares each incoming record against this id. Records already
        /// added are not rechecked if the id changes later.
        /// </summary>
        Int16 IImsFrameBinRecord.FrameId
        {
            get
            {
                return this.m_frameId;
            }
            set
            {
                this.m_frameId = value;
            }
        }
        Int16 IImsFrameBinRecord.FrameMethodId
        {
            get
            {
                return this.m_frameMethodId;
            }
            set
            {
                this.m_frameMethodId = value;
            }
        }
        Int16 IImsFrameBinRecord.TimeSegmentId
        {
            get
            {
                return this.m_timeSegmentId;
            }
            set
            {
                this.m_timeSegmentId = value;
            }
        }
        long IImsFrameBinRecord.ActualsOffset
        {
            get
            {
                return this.m_actualsOffset;
            }
            set
            {
                this.m_actualsOffset = value;
            }
        }
        Int16 IImsFrameBinRecord.CycleNumber
        {
            get
            {
                return this.m_cycleNumber;
            }
            set
            {
                this.m_cycleNumber = value;
            }
        }
        Int16 IImsFrameBinRecord.FirstNonzeroDriftBin
        {
            get
            {
                return this.m_firstNonzeroDriftBin;
            }
            set
            {
                this.m_firstNonzeroDriftBin = value;
            }
        }
        FragmentationClass IImsFrameBinRecord.FragClass
        {
            get
            {
                return this.m_fragClass;
            }
            set
            {
                this.m_fragClass = value;
            }
        }
        /// <summary>
        /// A value set on this frame wins over the method's value. For example, with m_fragEnergy
        /// NaN and a linked method reporting 20, this returns 20. Clearing REPORT_LINKED_VALUES or
        /// unlinking the method makes it return NaN instead.
        /// </summary>
        float IImsFrameBinRecord.FragEnergy
        {
            get
            {
                if (!float.IsNaN(this.m_fragEnergy))
                    return this.m_fragEnergy;
                else if ((REPORT_LINKED_VALUES)
                    && (this.m_frameMethodRef != null)
                    && !float.IsNaN(this.m_frameMethodRef.FragEnergy))
                    return m_frameMethodRef.FragEnergy;
                else
                    return float.NaN;
            }
            set
            {
                this.m_fragEnergy = value;
            }
        }
        double IImsFrameBinRecord.FrameBaseAbund
        {
            get
            {
                return this.m_frameBaseAbund;
            }
            set
            {
                this.m_frameBaseAbund = value;
            }
        }
        Int16 IImsFrameBinRecord.FrameBaseDriftBin
        {
            get
            {
                return this.m_frameBaseDriftBin;
            }
            set
            {
                this.m_frameBaseDriftBin = value;
            }
        }
        Int32 IImsFrameBinRecord.FrameBaseMsBin
        {
            get
            {
                return this.m_frameBaseMsBin;
            }
            set
            {
                this.m_frameBaseMsBin = value;
            }
        }
        double IImsFrameBinRecord.FrameScanTime
        {
            get
            {
                return this.m_frameScanTime;
            }
            set
            {
                this.m_frameScanTime = value;
            }
        }
        /// <summary>
        /// Uses the same fallback order as FragEnergy: this frame's value first, then the linked
        /// method's value, then NaN.
        /// </summary>
        double IImsFrameBinRecord.FrameSpecAbundLimit
        {
            get
            {
                if (!double.IsNaN(this.m_frameSpecAbundLimit))
                    return this.m_frameSpecAbundLimit;
                else if ((REPORT_LINKED_VALUES)
                    && (this.m_frameMethodRef != null)
                    && !double.IsNaN(m_frameMethodRef.FrameSpecAbundLimit))
                    return m_frameMethodRef.FrameSpecAbundLimit;
                else
                    return double.NaN;
            }
            set
            {
                this.m_frameSpecAbundLimit = value;
            }
        }
        double IImsFrameBinRecord.FrameTic
        {
            get
            {
                return this.m_frameTic;
            }
            set
            {
                this.m_frameTic = value;
            }
        }
        /// <summary>
        /// Returns the field strength after the correction factor is applied. A zero stored on this
        /// frame counts as unset.
        /// </summary>
        double IImsFrameBinRecord.ImsField
        {
            get
            {
                double newField = double.NaN;
                // Reading a stored zero permanently replaces it with NaN. Later reads therefore
                // fall straight through to the method value until a setter stores a new value.
                if ((!double.IsNaN(m_imsField)) && (m_imsField == 0))
                {
                    // The flag is static, so it is cleared once for the whole process, not once
                    // per record. Nothing else in this getter acts on it.
                    if (ISSUE_ZERO_FIELD_WARNING)
                    {
                        ISSUE_ZERO_FIELD_WARNING = false;
                    }
                    this.m_imsField = double.NaN;
                }

                // Worked example: m_imsField is 0, the linked method reports 15 and the correction
                // factor is 1.02. The zero becomes NaN, newField takes the method's 15, and the
                // getter returns 15.3.
                if (!double.IsNaN(this.m_imsField))
                    newField = this.m_imsField;
                else if ((REPORT_LINKED_VALUES)
                    && (this.m_frameMethodRef != null)
                    && !double.IsNaN(m_frameMethodRef.ImsField))
                    newField = m_frameMethodRef.ImsField;

                // Both a value from this frame and a value from the method are scaled, while NaN
                // passes through unchanged. Callers therefore always receive corrected values and
                // must not apply the factor again.
                if (!double.IsNaN(newField))
                    return (newField * m_fieldCorrectionFactor);
                else
                    return newField;
            }
            // Stores the raw value, with no correction applied. Storing 0 here leads to the
            // zero-to-NaN reset on the next read.
            set
            {
                this.m_imsField = value;
            }
        }
        double IImsFrameBinRecord.ImsPressure
        {
            get
            {
                return this.m_imsPressure;
            }
            set
            {
                // Values above 5 only produce a debug message, which Debug.WriteLine emits only in
                // DEBUG builds. The value is stored regardless.
                if (value > 5)
                    Debug.WriteLine("Did you mean to set this to a value that high?");

                this.m_imsPressure = value;
            }
        }
        double IImsFrameBinRecord.ImsTrapPressure
        {
            get
            {
                return this.m_imsTrapPressure;
            }
            set
            {
                // The threshold here is 10 rather than the 5 used for ImsPressure, and it is
                // likewise advisory only.
                if (value > 10.0)
                    Debug.WriteLine("Did you mean to set this to a value that high?");

                this.m_imsTrapPressure = value;
            }
        }
        double IImsFrameBinRecord.ImsTemperature
        {
            get
            {
                return this.m_imsTemperature;
            }
            set
            {
                this.m_imsTemperature = value;
            }
        }
        /// <summary>
        /// Same fallback order as FragEnergy.
        /// </summary>
        double IImsFrameBinRecord.ImsTrapTime
        {
            get
            {
                if (!double.IsNaN(this.m_imsTrapTime))
                    return this.m_imsTrapTime;
                else if ((REPORT_LINKED_VALUES)
                    && (this.m_frameMethodRef != null)
                    && !double.IsNaN(m_frameMethodRef.ImsTrapTime))
                    return m_frameMethodRef.ImsTrapTime;
                else
                    return double.NaN;
            }
            set
            {
                this.m_imsTrapTime = value;
            }
        }
        double IImsFrameBinRecord.IsolationEndMz
        {
            get
            {
                return this.m_isolationEndMz;
            }
            set
            {
                this.m_isolationEndMz = value;
            }
        }
        double IImsFrameBinRecord.IsolationMz
        {
            get
            {
                return this.m_isolationMz;
            }
            set
            {
                this.m_isolationMz = value;
            }
        }
        double IImsFrameBinRecord.IsolationStartMz
        {
            get
            {
                return this.m_isolationStartMz;
            }
            set
            {
                this.m_isolationStartMz = value;
            }
        }
        Int16 IImsFrameBinRecord.IsolationZ
        {
            get
            {
                return this.m_isolationZ;
            }
            set
            {
                this.m_isolationZ = value;
            }
        }
        Int16 IImsFrameBinRecord.LastNonzeroDriftBin
        {
            get
            {
                return this.m_lastNonzeroDriftBin;
            }
            set
            {
                this.m_lastNonzeroDriftBin = value;
            }
        }
        long IImsFrameBinRecord.MassCalOffset
        {
            get
            {
                return this.m_massCalOffset;
            }
            set
            {
                this.m_massCalOffset = value;
            }
        }
        Int16 IImsFrameBinRecord.NumTransients
        {
            get
            {
                // Any count of zero or below, including the initial -1, is treated as unset. The
                // getter returns 0 rather than -1 when neither this frame nor the method has a
                // positive count.
                if (this.m_numTransients > 0)
                    return this.m_numTransients;
                else if ((REPORT_LINKED_VALUES)
                    && (this.m_frameMethodRef != null)
                    && (m_frameMethodRef.NumTransients > 0))
                    return m_frameMethodRef.NumTransients;
                else
                    return 0;
            }
            set
            {
                this.m_numTransients = value;
            }
        }
        /// <summary>
        /// Setting this links the source of the fallback values. Setting it to null turns off every
        /// fallback, whatever REPORT_LINKED_VALUES says.
        /// </summary>
        IImsFrameMethod IImsFrameBinRecord.FrameMethod
        {
            get
            {
                return this.m_frameMethodRef;
            }
            set
            {
                this.m_frameMethodRef = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Stores a reference keyed by the record's drift bin. If the frame id does not match, or
        /// the bin is already taken, it throws before anything is added, so the dictionary is never
        /// partly changed. A null record fails on the FrameId access.
        /// </summary>
        void IImsFrameBinRecord.AddScanRecordReference(IMsScanBinRecord scanRecord)
        {
            //do some bookkeeping
            if (scanRecord.FrameId != this.m_frameId)
               //oops, we're trying to add an illegal record!
                throw new Exception("Attempt to add a scan record to the wrong frame");

            //get the drift bin
            Int16 driftBin = scanRecord.DriftBin;
            // Existing records cannot be replaced through this method, and no method here removes
            // one, so each bin is written at most once per record object.
            if (this.m_scanRecordDict.ContainsKey(driftBin))
                //  we're trying to replace an existing record!
                throw new Exception(
                    "Attempt to add a scan record to a frame that already has that drift bin filled");

            //finally, do what we came here to do... add a scan record
            this.m_scanRecordDict.Add(driftBin, scanRecord);
        }
        /// <summary>
        /// Builds a fresh list on each call, sorted in ascending order. For example, keys added as
        /// 7, 2, 5 come back as 2, 5, 7. Changing the returned list does not affect the stored
        /// records.
        /// </summary>
        List<short> IImsFrameBinRecord.ScanRecordDriftBinList
        {
            get
            {
                Dictionary<Int16, IMsScanBinRecord>.KeyCollection driftBinKeyCollection = this.m_scanRecordDict.Keys;
                List<Int16> driftBinList = new List<Int16>(driftBinKeyCollection);
                driftBinList.Sort();
                return driftBinList;
            }
        }
        /// <summary>
        /// Results keep the order of the requested list, not the bin order. Bins with no record are
        /// skipped silently, so the result may be shorter than the request. A bin requested twice
        /// appears twice.
        /// </summary>
        List<IMsScanBinRecord> IImsFrameBinRecord.ScanRecordsByBin(List<Int16> driftBinList)
        {
            List<IMsScanBinRecord> scanRecordList = new List<IMsScanBinRecord>();

            foreach (Int16 driftBin in driftBinList)
            {
                if (this.m_scanRecordDict.ContainsKey(driftBin))
                {
                    IMsScanBinRecord scanBinRecord = this.m_scanRecordDict[driftBin];
                    scanRecordList.Add(scanBinRecord);
                }
            }
            return scanRecordList;
        }
        /// <summary>
        /// Returns null, rather than throwing, when no record is stored for the bin, so callers
        /// must check the result.
        /// </summary>
        IMsScanBinRecord IImsFrameBinRecord.ScanRecordByBin(Int16 driftBin)
        {
            if (this.m_scanRecordDict.ContainsKey(driftBin))
                return this.m_scanRecordDict[driftBin];
            else
                return null;
        }
        /// <summary>
        /// Goes through the copy constructor, so the clone gets its own dictionary that holds the
        /// same scan record objects. Adding a record to one record's dictionary does not add it to
        /// the other.
        /// </summary>
        IImsFrameBinRecord IImsFrameBinRecord.Clone()
        {
            ImsFrameBinRecord newObj = new ImsFrameBinRecord(this);
            return newObj;
        }

        #endregion

        #endregion

        #region Data elements

        Int16 m_frameId;
        Int16 m_frameMethodId;
        Int16 m_timeSegmentId;
        long m_actualsOffset;
        Int16 m_cycleNumber;
        Int16 m_firstNonzeroDriftBin;
        FragmentationClass m_fragClass;
        float m_fragEnergy;
        double m_frameBaseAbund;
        Int16 m_frameBaseDriftBin;
        Int32 m_frameBaseMsBin;
        double m_frameScanTime;
        double m_frameSpecAbundLimit;
        double m_frameTic;
        /// <summary>
        /// Raw value as stored by the setter, before the correction factor. NaN means unset.
        /// </summary>
        double m_imsField;
        double m_imsPressure;
        double m_imsTrapPressure;
        double m_imsTemperature;
        double m_imsTrapTime;
        double m_isolationMz;
        double m_isolationStartMz;
        double m_isolationEndMz;
        Int16 m_isolationZ;
        Int16 m_lastNonzeroDriftBin;
        long m_massCalOffset;
        /// <summary>
        /// Starts at -1. Only positive values count as set.
        /// </summary>
        Int16 m_numTransients;
        /// <summary>
        /// May be null. When it is non-null and REPORT_LINKED_VALUES is true, its values fill in
        /// for unset FragEnergy, FrameSpecAbundLimit, ImsField, ImsTrapTime and NumTransients.
        /// </summary>
        IImsFrameMethod m_frameMethodRef;

        int m_firstNonzeroMsBin;        //first nonzero scan bin covered by any drift bin
        int m_lastNonzeroMsBin;         //last nonzero scan bin covered by any drift bin
        int m_firstScanRecordIdx;       //first scan record index if fully populated
        int m_lastScanRecordIdx;        //last scan record index if fully populated
        int m_tfsScanRecordIdx;         //the cal pgm index if the cal pgm is stored in a frame

        //a dictionary to hold the scan records
        Dictionary<Int16, IMsScanBinRecord> m_scanRecordDict;

        /// <summary>
        /// Multiplier applied on every non-NaN read of ImsField. It never changes what is stored.
        /// </summary>
        double m_fieldCorrectionFactor;

        #endregion
    }
}
