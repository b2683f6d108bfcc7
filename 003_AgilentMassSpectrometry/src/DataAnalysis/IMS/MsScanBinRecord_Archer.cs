/*
 * Holds the header values of one non-IMS scan record as plain fields behind explicit
 * IMsScanBinRecord properties. A new record starts with NaN in its floating-point measurements,
 * zero in its counts, ids and offsets, and named defaults for some enums. The copy constructor,
 * which Clone uses, copies every field and clones the peak and profile access params. IMS-specific
 * members are refused: BaseAbund, BaseMsBin, DriftBin, FirstNzMsBin, FrameId and LastNzMsBin throw
 * NotSupportedException. CompensationField and DispersionField read as NaN and ignore writes, and
 * IsImsRecord and IsFrameSpectrum are always false.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
	/// <summary>
	/// Members are explicit interface implementations, reachable only through an IMsScanBinRecord
	/// reference, except the internal DwellStoredAsXSamplePeriod; because the IMS-only getters
	/// throw, handing this record to MsScanBinIo_Ims.VAppendRecord fails at the first BaseAbund,
	/// BaseMsBin, Frame, TimeIndex, FirstNonZero or Last slot in its schema.
	/// </summary>
	internal class MsScanBinRecord_Archer : IMsScanBinRecord
    {
        /// <summary>
        /// NaN lets a reader tell an unset measurement apart from a real 0.0; for example, a fresh
        /// record reports Tic as NaN, not 0.
        /// </summary>
        public MsScanBinRecord_Archer()
        {
            // Standard values from ABC Set functions
            m_collisionEnergyIsDynamic = false;
            m_fragmentorIsDynamic = false;

            // NaN's for double values
            m_abundanceLimit = double.NaN;
            m_acqTime = double.NaN;
            m_basePeakMz = double.NaN;
            m_basePeakAbundance = double.NaN;
            m_collisionEnergy = double.NaN;
            m_ddParentMzOfInterest = double.NaN;
            m_ddScanParamMz = double.NaN;
            m_fragmentor = double.NaN;
            m_measuredMassRangeMax = double.NaN;
            m_measuredMassRangeMin = double.NaN;
            m_mzOfInterest = double.NaN;
            m_tic = double.NaN;
            m_threshold = double.NaN;
            m_xSamplingPeriod = double.NaN;

            // The quadrupole gain and EMV values start unset like the other doubles.
            m_quadDetectorGain = double.NaN;
            m_quadEMV = double.NaN;

            // (default is zero)
            m_actualsOffset = 0;
            m_massCalOffset = 0;
            m_xSpecificOffset = 0;

            // The two float values also start as NaN, as do the doubles above.
            m_chromScaleFactor = float.NaN;
            m_mzIsolationWidth = float.NaN;

            // 0's for the remaining data members
            m_chargeState = 0;
            m_cycleNumber = 0;
            m_defaultCalibrationId = 0;
            m_ddScanId1 = 0;
            m_ddScanId2 = 0;
            m_ddScanId3 = 0;
            m_dwellTime = 0;
            m_numActualsPerScan = 0;
            m_scanMethId = 0;
            m_scanId = 0;
            m_status = 0;
            m_timeSegmentId = 0;
            m_xSpecificByteCount = 0;

            // enum zeroes except for IonPolarity and MsLevel
            m_detectorGain = (IonDetectorGain)0;
            m_fragmentationMode = (FragmentationMode)0;
            m_ionizationMode = (IonizationMode)0;
            m_ionPolarity = IonPolarity.Unassigned;
            m_msLevel = MSLevel.MS;
            // MsScanType is also set by name, to Unspecified, rather than cast from 0.
            m_msScanType = MSScanType.Unspecified;

            // null for two spec params
            m_peakParams = null;
            m_profileParams = null;
            // A new record starts with this flag cleared, the state its field comment requires for
            // normal and non-IMS use.
            m_dwellStoredAsXSamplePeriod = false;
        }

        /// <summary>
        /// Copies field by field; value fields copy directly, so setting a value on the new record
        /// later never changes src.
        /// </summary>
        public MsScanBinRecord_Archer(MsScanBinRecord_Archer src)
        {
            m_collisionEnergyIsDynamic = src.m_collisionEnergyIsDynamic;
            m_fragmentorIsDynamic = src.m_fragmentorIsDynamic;
            m_abundanceLimit = src.m_abundanceLimit;
            m_acqTime = src.m_acqTime;
            m_basePeakMz = src.m_basePeakMz;
            m_basePeakAbundance = src.m_basePeakAbundance;
            m_collisionEnergy = src.m_collisionEnergy;
            m_ddParentMzOfInterest = src.m_ddParentMzOfInterest;
            m_ddScanParamMz = src.m_ddScanParamMz;
            m_fragmentor = src.m_fragmentor;
            m_measuredMassRangeMax = src.m_measuredMassRangeMax;
            m_measuredMassRangeMin = src.m_measuredMassRangeMin;
            m_mzOfInterest = src.m_mzOfInterest;
            m_tic = src.m_tic;
            m_threshold = src.m_threshold;
            m_xSamplingPeriod = src.m_xSamplingPeriod;
            m_quadDetectorGain = src.m_quadDetectorGain;
            m_quadEMV = src.m_quadEMV;
            m_actualsOffset = src.m_actualsOffset;
            m_massCalOffset = src.m_massCalOffset;
            m_xSpecificOffset = src.m_xSpecificOffset;
            m_chromScaleFactor = src.m_chromScaleFactor;
            m_mzIsolationWidth = src.m_mzIsolationWidth;
            m_chargeState = src.m_chargeState;
            m_cycleNumber = src.m_cycleNumber;
            m_defaultCalibrationId = src.m_defaultCalibrationId;
            m_ddScanId1 = src.m_ddScanId1;
            m_ddScanId2 = src.m_ddScanId2;
            m_ddScanId3 = src.m_ddScanId3;
            m_dwellTime = src.m_dwellTime;
            m_numActualsPerScan = src.m_numActualsPerScan;
            m_scanMethId = src.m_scanMethId;
            m_scanId = src.m_scanId;
            m_status = src.m_status;
            m_timeSegmentId = src.m_timeSegmentId;
            m_xSpecificByteCount = src.m_xSpecificByteCount;
            m_detectorGain = src.m_detectorGain;
            m_fragmentationMode = src.m_fragmentationMode;
            m_ionizationMode = src.m_ionizationMode;
            m_ionPolarity = src.m_ionPolarity;
            m_msLevel = src.m_msLevel;
            m_msScanType = src.m_msScanType;
            // null for two spec params unless the source has them
            m_peakParams = null;
            // The two params fields are the only reference fields, and each non-null one is
            // replaced by the result of its Clone(); a null param stays null.
            if (src.m_peakParams != null)
                m_peakParams = src.m_peakParams.Clone();
            m_profileParams = null;
            if (src.m_profileParams != null)
                m_profileParams = src.m_profileParams.Clone();
            // The dwell flag is copied too, so a clone keeps whatever value the source had.
            m_dwellStoredAsXSamplePeriod = src.m_dwellStoredAsXSamplePeriod;
        }

        /// <summary>
        /// Clone goes through the copy constructor, so any field added to this class must also be
        /// copied there, or clones will hold that field's default.
        /// </summary>
        IMsScanBinRecord IMsScanBinRecord.Clone()
        {
            return new MsScanBinRecord_Archer(this);
        }

        #region local variables that are not just null or 0

        /// <summary>
        /// Flags here start false, the offsets start at 0 and the floating-point fields start at
        /// NaN; see the default constructor.
        /// </summary>
        bool m_collisionEnergyIsDynamic;
        bool m_fragmentorIsDynamic;
        double m_abundanceLimit;
        long m_actualsOffset;
        double m_acqTime;
        double m_basePeakMz;
        double m_basePeakAbundance;
        float m_chromScaleFactor;
        double m_collisionEnergy;
        double m_ddParentMzOfInterest;
        double m_ddScanParamMz;
        double m_fragmentor;
        double m_measuredMassRangeMax;
        double m_measuredMassRangeMin;
        long m_massCalOffset;
        float m_mzIsolationWidth;
        double m_mzOfInterest;
        double m_quadDetectorGain;
        double m_quadEMV;
        double m_tic;
        double m_threshold;
        double m_xSamplingPeriod;
        long m_xSpecificOffset;

        #endregion

        #region most local variables are null or 0

        /// <summary>
        /// Counts and ids in this group start at 0, which also stands for unset since ints have no
        /// NaN.
        /// </summary>
        int m_chargeState;
        int m_cycleNumber;
        int m_defaultCalibrationId;
        int m_ddScanId1;
        int m_ddScanId2;
        int m_ddScanId3;
        int m_dwellTime;
        int m_numActualsPerScan;
        int m_scanMethId;
        int m_scanId;
        int m_status;
        int m_timeSegmentId;
        int m_xSpecificByteCount;
        IonDetectorGain m_detectorGain;
        FragmentationMode m_fragmentationMode;
        IonizationMode m_ionizationMode;
        IonPolarity m_ionPolarity;
        MSLevel m_msLevel;
        MSScanType m_msScanType;

        /// <summary>
        /// Peak and profile spectrum access params; both start null, and either may stay null.
        /// </summary>
        IMsSpecAccessParams m_peakParams;
        IMsSpecAccessParams m_profileParams;

        #endregion

        // This must revert to false in the normal case
        // This is for the IMS Scan Cal
        // For writing Archer (not IMS) records, this must revert to false
        private bool m_dwellStoredAsXSamplePeriod;       

        #region IMsScanBinRecord members
        /// <summary>
        /// Always false here, matching the IMS-only members near the end of this region, which
        /// throw.
        /// </summary>
        bool IMsScanBinRecord.IsImsRecord
        {
            get { return false; }
        }
        double IMsScanBinRecord.AbundanceLimit
        {
            get { return m_abundanceLimit; }
            set { m_abundanceLimit = value; }
        }
        long IMsScanBinRecord.ActualsOffset
        {
            get { return m_actualsOffset; }
            set { m_actualsOffset = value; }
        }
        double IMsScanBinRecord.AcqTime
        {
            get { return m_acqTime; }
            set { m_acqTime = value; }
        }
        double IMsScanBinRecord.BasePeakMz
        {
            get { return m_basePeakMz; }
            set { m_basePeakMz = value; }
        }
        double IMsScanBinRecord.BasePeakAbundance
        {
            get { return m_basePeakAbundance; }
            set { m_basePeakAbundance = value; }
        }
        int IMsScanBinRecord.ChargeState
        {
            get { return m_chargeState; }
            set { m_chargeState = value; }
        }
        float IMsScanBinRecord.ChromScaleFactor
        {
            get { return m_chromScaleFactor; }
            set { m_chromScaleFactor = value; }
        }
        double IMsScanBinRecord.CollisionEnergy
        {
            get { return m_collisionEnergy; }
            set { m_collisionEnergy = value; }
        }
        bool IMsScanBinRecord.CollisionEnergyIsDynamic
        {
            get { return m_collisionEnergyIsDynamic; }
            set { m_collisionEnergyIsDynamic = value; }
        }
        /// <summary>
        /// No backing field: a get always returns NaN and a set is discarded, so setting 5 and
        /// reading back still yields NaN.
        /// </summary>
        float IMsScanBinRecord.CompensationField
        {
            get { return float.NaN; }
            set { /* no storage */ }
        }
        int IMsScanBinRecord.CycleNumber
        {
            get { return m_cycleNumber; }
            set { m_cycleNumber = value; }
        }
        int IMsScanBinRecord.DefaultCalibrationId
        {
            get { return m_defaultCalibrationId; }
            set { m_defaultCalibrationId = value; }
        }
        double IMsScanBinRecord.DdParentMzOfInterest
        {
            get { return m_ddParentMzOfInterest; }
            set { m_ddParentMzOfInterest = value; }
        }
        int IMsScanBinRecord.DdScanId1
        {
            get { return m_ddScanId1; }
            set { m_ddScanId1 = value; }
        }
        int IMsScanBinRecord.DdScanId2
        {
            get { return m_ddScanId2; }
            set { m_ddScanId2 = value; }
        }
        int IMsScanBinRecord.DdScanId3
        {
            get { return m_ddScanId3; }
            set { m_ddScanId3 = value; }
        }
        double IMsScanBinRecord.DdScanParamMz
        {
            get { return m_ddScanParamMz; }
            set { m_ddScanParamMz = value; }
        }
        Agilent.MassSpectrometry.DataAnalysis.IonDetectorGain IMsScanBinRecord.DetectorGain
        {
            get { return m_detectorGain; }
            set { m_detectorGain = value; }
        }
        /// <summary>
        /// Behaves like CompensationField: NaN on every read, and writes are dropped.
        /// </summary>
        float IMsScanBinRecord.DispersionField
        {
            get { return float.NaN; }
            set { /* no storage */ }
        }
        /// <summary>
        /// A plain int field; nothing in this class links it to XSamplingPeriod or
        /// DwellStoredAsXSamplePeriod.
        /// </summary>
        int IMsScanBinRecord.DwellTime
        {
            get { return m_dwellTime; }
            set { m_dwellTime = value; }
        }
        Agilent.MassSpectrometry.DataAnalysis.FragmentationMode IMsScanBinRecord.FragmentationMode
        {
            get { return m_fragmentationMode; }
            set { m_fragmentationMode = value; }
        }
        double IMsScanBinRecord.Fragmentor
        {
            get { return m_fragmentor; }
            set { m_fragmentor = value; }
        }
        bool IMsScanBinRecord.FragmentorIsDynamic
        {
            get { return m_fragmentorIsDynamic; }
            set { m_fragmentorIsDynamic = value; }
        }
        Agilent.MassSpectrometry.DataAnalysis.IonizationMode IMsScanBinRecord.IonizationMode
        {
            get { return m_ionizationMode; }
            set { m_ionizationMode = value; }
        }
        Agilent.MassSpectrometry.DataAnalysis.IonPolarity IMsScanBinRecord.IonPolarity
        {
            get { return m_ionPolarity; }
            set { m_ionPolarity = value; }
        }
        /// <summary>
        /// Fixed at false, so MsScanBinIo_Ims.VAppendRecord never skips this record type as an
        /// empty frame spectrum.
        /// </summary>
        bool IMsScanBinRecord.IsFrameSpectrum
        { 
            get { return false; }
        }
		long IMsScanBinRecord.MassCalOffset
        {
            get { return m_massCalOffset; }
            set { m_massCalOffset = value; }
        }
        double IMsScanBinRecord.MeasuredMassRangeMax
        {
            get { return m_measuredMassRangeMax; }
            set { m_measuredMassRangeMax = value; }
        }
        double IMsScanBinRecord.MeasuredMassRangeMin
        {
            get { return m_measuredMassRangeMin; }
            set { m_measuredMassRangeMin = value; }
        }
        Agilent.MassSpectrometry.DataAnalysis.MSLevel IMsScanBinRecord.MsLevel
        {
            get { return m_msLevel; }
            set { m_msLevel = value; }
        }
        Agilent.MassSpectrometry.DataAnalysis.MSScanType IMsScanBinRecord.MsScanType
        {
            get { return m_msScanType; }
            set { m_msScanType = value; }
        }
        float IMsScanBinRecord.MzIsolationWidth
        {
            get { return m_mzIsolationWidth; }
            set { m_mzIsolationWidth = value; }
        }
        double IMsScanBinRecord.MzOfInterest
        {
            get { return m_mzOfInterest; }
            set { m_mzOfInterest = value; }
        }
        int IMsScanBinRecord.NumActualsPerScan
        {
            get { return m_numActualsPerScan; }
            set { m_numActualsPerScan = value; }
        }
        int IMsScanBinRecord.ScanMethId
        {
            get { return m_scanMethId; }
            set { m_scanMethId = value; }
        }
        /// <summary>
        /// The setter stores the reference as given; cloning happens only in the copy constructor.
        /// </summary>
        IMsSpecAccessParams IMsScanBinRecord.PeakParams
        {
            get { return m_peakParams; }
            set { m_peakParams = value; }
        }
        IMsSpecAccessParams IMsScanBinRecord.ProfileParams
        {
            get { return m_profileParams; }
            set { m_profileParams = value; }
        }
        double IMsScanBinRecord.QuadDetectorGain
        {
            get { return m_quadDetectorGain; }
            set { m_quadDetectorGain = value; }
        }
        double IMsScanBinRecord.QuadEMV
        {
            get { return m_quadEMV; }
            set { m_quadEMV = value; }
        }
        int IMsScanBinRecord.ScanId
        {
            get { return m_scanId; }
            set { m_scanId = value; }
        }
        int IMsScanBinRecord.Status
        {
            get { return m_status; }
            set { m_status = value; }
        }
        double IMsScanBinRecord.Tic
        {
            get { return m_tic; }
            set { m_tic = value; }
        }
        double IMsScanBinRecord.Threshold
        {
            get { return m_threshold; }
            set { m_threshold = value; }
        }
        int IMsScanBinRecord.TimeSegmentId
        {
            get { return m_timeSegmentId; }
            set { m_timeSegmentId = value; }
        }
        double IMsScanBinRecord.XSamplingPeriod
        {
            get { return m_xSamplingPeriod; }
            set { m_xSamplingPeriod = value; }
        }
        long IMsScanBinRecord.XSpecificOffset
        {
            get { return m_xSpecificOffset; }
            set { m_xSpecificOffset = value; }
        }
        int IMsScanBinRecord.XSpecificByteCount
        {
            get { return m_xSpecificByteCount; }
            set { m_xSpecificByteCount = value; }
        }
        /// <summary>
        /// These six IMS-only members throw NotSupportedException on both get and set, so even
        /// reading a default value fails; code that may receive either record kind should test
        /// IsImsRecord first.
        /// </summary>
        int IMsScanBinRecord.BaseAbund
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        int IMsScanBinRecord.BaseMsBin
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        short IMsScanBinRecord.DriftBin
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        int IMsScanBinRecord.FirstNzMsBin
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        short IMsScanBinRecord.FrameId
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        int IMsScanBinRecord.LastNzMsBin
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        #endregion

        /// <summary>
        /// Internal access to the dwell flag outside the interface; the default constructor clears
        /// it and the copy constructor copies it.
        /// </summary>
        internal bool DwellStoredAsXSamplePeriod
        {
            get { return m_dwellStoredAsXSamplePeriod; }
            set { m_dwellStoredAsXSamplePeriod = value; }
        }

    }
}
