/*
 * Presents one ion-mobility scan record as an IMsScanInfo by reading and writing through three
 * objects: the scan's own bin record, the frame record it refers to, and that frame's method. Most
 * properties map directly onto one of these, so a setter on a frame-level or method-level property
 * changes that record rather than anything specific to this scan. A scan whose stored drift bin is
 * at least 1 is a frame scan, and any other is treated as the TFS case named in the messages. For
 * TFS scans, the abundance limit and transient count are frame values multiplied by MaxMsPerFrame
 * - 1 and cannot be set directly. Drift bins are stored 1-based and exposed 0-based, and members
 * the IMS format does not carry throw when used.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    using System;

    using Agilent.MassSpectrometry;
    using Agilent.MassSpectrometry.DataAnalysis;
    using Agilent.MassSpectrometry.MIDAC;

    internal class MsScanInfoIms : IMsScanInfoIms, IMsScanInfo
    {
        /// <summary>
        /// Per-scan record holding values that differ between scans, such as TIC, base abundance,
        /// nonzero m/z bin bounds and the drift bin.
        /// </summary>
        private IMsScanBinRecord m_scan;
        /// <summary>
        /// Frame record taken from the scan. Frame-level properties such as AcqTime, CycleNumber,
        /// pressures and the drift bin bounds are read and written here rather than on the scan.
        /// </summary>
        private IImsFrameBinRecord m_frame;
        /// <summary>
        /// Method record reached through the frame and read once in the constructor. Acquisition
        /// settings like ion polarity, gate mode, bin limits and threshold go through it.
        /// </summary>
        private IImsFrameMethod m_frameMeth;
        /// <summary>
        /// Assigned only in the constructor. Setting DriftBin later does not update it, so
        /// IsFrameScan and every frame/TFS branch keep the value decided at construction.
        /// </summary>
        private bool m_isFrameScan;

        public MsScanInfoIms (IMsScanBinRecord scan)
        {
            m_scan = scan;
            // Only MsScanBinRecord_Ims carries a frame reference. For any other record type the
            // as-cast gives null, and the next line throws NullReferenceException.
            MsScanBinRecord_Ims scan_ims = scan as MsScanBinRecord_Ims;
            m_frame = scan_ims.FrameRef;
            m_frameMeth = m_frame.FrameMethod;
            // Stored drift bins are 1-based, so 1 and above mark a drift (frame) spectrum, and a
            // value such as 0 marks the TFS case.
            m_isFrameScan = (m_scan.DriftBin >= 1);
        }

        #region IMsScanInfo members

        #region Legacy LcParameters

        double IMsScanInfo.AbundLimit
        {
            // The TFS value is the frame limit scaled by the count MaxNonTfsMsPerFrame exposes.
            // For example, MaxMsPerFrame 5 and FrameSpecAbundLimit 1000 give 4 * 1000 = 4000.
            get { return m_isFrameScan ? m_frame.FrameSpecAbundLimit : (m_frameMeth.MaxMsPerFrame - 1) * m_frame.FrameSpecAbundLimit; }
            set
            {
                // Only the frame case is settable, since a TFS total cannot be split back into its
                // two factors.
                if (m_isFrameScan)
                    m_frame.FrameSpecAbundLimit = value;
                else
                    throw new System.InvalidOperationException ("For TFS, must set MaxMsPerFrame and FrameSpecAbundLimit");
            }
        }

        double IMsScanInfo.AcqTime
        {
            // Acquisition time is the frame's scan time, so every scan built over the same frame
            // record reports the same value.
            get { return m_frame.FrameScanTime; }
            set { m_frame.FrameScanTime = value; }
        }

        long IMsScanInfo.ActualsOffset
        {
            get { return m_frame.ActualsOffset; }
            set { m_frame.ActualsOffset = value; }
        }

        int IMsScanInfo.BaseMsAbund
        {
            get { return m_scan.BaseAbund; }
            set { m_scan.BaseAbund = value; }
        }

        int IMsScanInfo.BaseMsBin
        {
            get { return m_scan.BaseMsBin; }
            set { m_scan.BaseMsBin = value; }
        }

        double IMsScanInfo.BasePeakAbund
        {
            // Frame scans report the same BaseAbund field that BaseMsAbund uses; TFS scans use
            // BasePeakAbundance instead.
            get { return m_isFrameScan ? m_scan.BaseAbund : m_scan.BasePeakAbundance; }
            set
            {
                // The range check comes first. A value inside the range is then truncated toward
                // zero by the cast, so 12.9 is stored as 12.
                if (value > int.MaxValue || value < int.MinValue)
                {
                    throw new ArgumentOutOfRangeException ("IMS base peak abundance must fit in an int");
                }
                if (m_isFrameScan)
                {
                    m_scan.BaseAbund = (int)value;
                }
                else
                {
                    m_scan.BasePeakAbundance = (int)value;
                }
            }
        }

        double IMsScanInfo.BasePeakMz
        {
            get
            {
                // Frame scans have no m/z base peak here, so both accessors throw for them and
                // point callers to BaseMsBin.
                if (m_isFrameScan)
                {
                    throw new InvalidOperationException ("BasePeakMz for drift spectrum - use BaseMsBin");
                }
                return m_scan.BasePeakMz;
            }
            set
            {
                if (m_isFrameScan)
                {
                    throw new InvalidOperationException ("BasePeakMz for drift spectrum - use BaseMsBin");
                }
                m_scan.BasePeakMz = value;
            }
        }

        int IMsScanInfo.ChargeState
        {
            get { return m_frame.IsolationZ; }
            // This setter, like those of CycleNumber and DefaultMassCalId, narrows to short
            // without the range check that NumActuals and NumTransients apply.
            set { m_frame.IsolationZ = (short) value; }
        }

        int IMsScanInfo.CycleNumber
        {
            get { return m_frame.CycleNumber; } // same for all scans in a frame
            set { m_frame.CycleNumber = (short) value; }
        }

        int IMsScanInfo.DefaultMassCalId
        {
            get { return m_frameMeth.DefMassCalId; }
            set { m_frameMeth.DefMassCalId = (short) value; }
        }

        IonDetectorGain IMsScanInfo.DetectorGain
        {
            get { return m_scan.DetectorGain; }
            set { m_scan.DetectorGain = value; }
        }

        double IMsScanInfo.DetectorGainDeltaTo
        {
            get { return m_frameMeth.DetectorGainDeltaTo; }
            set { m_frameMeth.DetectorGainDeltaTo = value; }
        }

        TofMsProcessingMode IMsScanInfo.DetectorGainMode
        {
            get { return m_frameMeth.DetectorGainMode; }
            set { m_frameMeth.DetectorGainMode = value; }
        }

        double IMsScanInfo.DetectorGainRatio
        {
            get { return m_frameMeth.DetectorGainRatio; }
            set { m_frameMeth.DetectorGainRatio = value; }
        }

        short IMsScanInfo.DriftBin
        {
            // A stored 1 is read as 0, and setting 0 stores 1. A TFS scan's stored value below 1
            // therefore reads as negative, so a stored 0 reads as -1.
            get { return (short) (m_scan.DriftBin - 1); } // drift bin numbers start at 0
            set { m_scan.DriftBin = (short) (value + 1); }
        }

        double IMsScanInfo.DriftField
        {
            get { return m_frame.ImsField; }
            set { m_frame.ImsField = value; }
        }

        string IMsScanInfo.DriftGas
        {
            get { return m_frameMeth.ImsGas; }
            set { m_frameMeth.ImsGas = value; }
        }

        double IMsScanInfo.DriftPressure
        {
            get { return m_frame.ImsPressure; }
            set { m_frame.ImsPressure = value; }
        }

        double IMsScanInfo.TrapPressure
        {
            get { return m_frame.ImsTrapPressure; }
            set { m_frame.ImsTrapPressure = value; }
        }

        double IMsScanInfo.DriftTemperature
        {
            get { return m_frame.ImsTemperature; }
            set { m_frame.ImsTemperature = value; }
        }

        short IMsScanInfo.FirstNzDriftBin
        {
            // Uses the same shift as DriftBin, stored 1-based and exposed 0-based;
            // FrameBaseDriftBin and LastNzDriftBin follow it too.
            get { return (short) (m_frame.FirstNonzeroDriftBin - 1); }
            set { m_frame.FirstNonzeroDriftBin = (short) (value + 1); }
        }

        int IMsScanInfo.FirstNzMsBin
        {
            get { return m_scan.FirstNzMsBin; }
            set { m_scan.FirstNzMsBin = value; }
        }

        Agilent.MassSpectrometry.MIDAC.FragmentationClass IMsScanInfo.FragClass
        {
            get { return m_frame.FragClass; }
            set { m_frame.FragClass = value; }
        }

        float IMsScanInfo.FragEnergy
        {
            get { return m_frame.FragEnergy; }
            set { m_frame.FragEnergy = value; }
        }

        FragmentationMode IMsScanInfo.FragMode
        {
            // Always reports NotDefined. MsLevel and MsScanType likewise return fixed values and
            // reject writes with NotImplementedException.
            get { return FragmentationMode.NotDefined; }
            set { throw new NotImplementedException (); }
        }

        Agilent.MassSpectrometry.MIDAC.FragmentationOpMode IMsScanInfo.FragOpMode
        {
            get { return m_frameMeth.FragOpMode; }
            set { m_frameMeth.FragOpMode = value; }
        }

        double IMsScanInfo.FrameBaseAbund
        {
            get { return m_frame.FrameBaseAbund; }
            set { m_frame.FrameBaseAbund = value; }
        }

        short IMsScanInfo.FrameBaseDriftBin
        {
            get { return (short) (m_frame.FrameBaseDriftBin - 1); }
            set { m_frame.FrameBaseDriftBin = (short) (value + 1); }
        }

        int IMsScanInfo.FrameBaseMsBin
        {
            get { return m_frame.FrameBaseMsBin; }
            set { m_frame.FrameBaseMsBin = value; }
        }

        double IMsScanInfo.FrameDtPeriod
        {
            get { return m_frameMeth.FrameDtPeriod; }
            set { m_frameMeth.FrameDtPeriod = value; }
        }

        double IMsScanInfo.FrameTic
        {
            get { return m_frame.FrameTic; }
            set { m_frame.FrameTic = value; }
        }

        ImsGateMode IMsScanInfo.ImsGateMode
        {
            get { return m_frameMeth.ImsGateMode; }
            set { m_frameMeth.ImsGateMode = value; }
        }

        ImsMuxProcessing IMsScanInfo.ImsMuxProcessing
        {
            get { return m_frameMeth.ImsMuxProcessing; }
            set { m_frameMeth.ImsMuxProcessing = value; }
        }

        ImsTrapMode IMsScanInfo.ImsTrapMode
        {
            get { return m_frameMeth.ImsTrapMode; }
            set { m_frameMeth.ImsTrapMode = value; }
        }

        double IMsScanInfo.ImsTrapTime
        {
            get { return m_frame.ImsTrapTime; }
            set { m_frame.ImsTrapTime = value; }
        }

        IonizationMode IMsScanInfo.IonizationMode
        {
            get { return m_frameMeth.IonizationMode; }
            set { m_frameMeth.IonizationMode = value; }
        }

        IonPolarity IMsScanInfo.IonPolarity
        {
            get { return m_frameMeth.FrameIonPolarity; }
            set { m_frameMeth.FrameIonPolarity = value; }
        }

        bool IMsScanInfo.IsFrameScan
        {
            get { return m_isFrameScan; }
        }

        short IMsScanInfo.LastNzDriftBin
        {
            get { return (short) (m_frame.LastNonzeroDriftBin - 1); }
            set { m_frame.LastNonzeroDriftBin = (short) (value + 1); }
        }

        int IMsScanInfo.LastNzMsBin
        {
            get { return m_scan.LastNzMsBin; }
            set { m_scan.LastNzMsBin = value; }
        }

        long IMsScanInfo.MassCalOffset
        {
            get { return m_frame.MassCalOffset; }
            set { m_frame.MassCalOffset = value; }
        }

        int IMsScanInfo.MaxMsBin
        {
            get { return m_frameMeth.MaxMsBin; }
            set { m_frameMeth.MaxMsBin = value; }
        }

        short IMsScanInfo.MaxNonTfsMsPerFrame
        {
            // The stored per-frame count is one more than the exposed value, so a stored 5 reads
            // as 4. This is the multiplier AbundLimit and NumTransients apply in the TFS case.
            get { return (short) (m_frameMeth.MaxMsPerFrame - 1); }
            set { m_frameMeth.MaxMsPerFrame = (short) (value + 1); }
        }

        int IMsScanInfo.MinMsBin
        {
            get { return m_frameMeth.MinMsBin; }
            set { m_frameMeth.MinMsBin = value; }
        }

        MSLevel IMsScanInfo.MsLevel
        {
            get { return MSLevel.MS; }
            set { throw new NotImplementedException (); }
        }

        short IMsScanInfo.MsPeakFmtId
        {
            get
            {
                // Returns 0 while PeakSpectrumAccess is unassigned; MsProfFmtId does the same for
                // ProfileSpectrumAccess.
                if (m_scan.PeakParams == null)
                {
                    return 0; // not a valid ID
                }
                return m_scan.PeakParams.SpecFmtId;
            }
        }

        short IMsScanInfo.MsProfFmtId
        {
            get
            {
                if (m_scan.ProfileParams == null)
                {
                    return 0; // not a valid ID
                }
                return m_scan.ProfileParams.SpecFmtId;
            }
        }

        MSScanType IMsScanInfo.MsScanType
        {
            get { return MSScanType.Scan; }
            set { throw new NotImplementedException (); }
        }

        MSStorageMode IMsScanInfo.MSStorageMode
        {
            // Frame spectra are always reported as profile. Only the TFS storage mode comes from
            // the frame method, and only it can be written back there.
            get { return m_isFrameScan ? MSStorageMode.ProfileSpectrum : m_frameMeth.TfsStorageMode; }
            set
            {
                if (!m_isFrameScan)
                {
                    m_frameMeth.TfsStorageMode = value;
                }
                else
                {
                    throw new InvalidOperationException ("Cannot set MSStorageMode for IMS frame spectra");
                }
            }
        }

        double IMsScanInfo.MsXPeriod
        {
            get { return m_frameMeth.FrameMsXPeriod; }
            set { m_frameMeth.FrameMsXPeriod = value; }
        }

        float IMsScanInfo.MzIsolationWidth
        {
            // NaN in either isolation bound gives NaN. Otherwise the width is end minus start
            // narrowed to float, so bounds 499.5 and 500.5 give 1.0.
            get { return 
                double.IsNaN(m_frame.IsolationEndMz) || double.IsNaN(m_frame.IsolationStartMz) ?
                                 float.NaN : (float)(m_frame.IsolationEndMz - m_frame.IsolationStartMz);}
            set { throw new NotImplementedException(); }
        }

        double IMsScanInfo.MzOfInterest
        {
            get { return m_frame.IsolationMz; }
            set { m_frame.IsolationMz = value; }
        }

        int IMsScanInfo.NumActuals
        {
            get { return m_frameMeth.NumActuals; }
            set
            {
                // Rejects values outside short's range before narrowing, so 40000 throws instead
                // of being stored.
                if (value < short.MinValue || value > short.MaxValue)
                {
                    throw new ArgumentOutOfRangeException ("int doesn't fit in a short");
                }
                m_frameMeth.NumActuals = (short) value;
            }
        }

        int IMsScanInfo.NumTransients
        {
            get
            {
                // The TFS count is the per-frame count times MaxMsPerFrame - 1, so 3 transients
                // with MaxMsPerFrame 5 give 12.
                return m_isFrameScan ? m_frame.NumTransients : (m_frameMeth.MaxMsPerFrame - 1) * m_frame.NumTransients;
            }
            set
            {
                // The range check runs before the frame-scan check, so an out-of-range value
                // throws ArgumentOutOfRangeException even for a TFS scan.
                if (value < short.MinValue || value > short.MaxValue)
                {
                    throw new ArgumentOutOfRangeException ("int doesn't fit in a short");
                }
                if (m_isFrameScan)
                {
                    m_frame.NumTransients = (short) value;
                }
                else
                {
                    throw new InvalidOperationException ("for TFS, must set Frame.NumTransients and frameMeth.MaxMsPerFrame");
                }
            }
        }

        int IMsScanInfo.ScanId
        {
            get { return m_scan.ScanId; }
        }

        double IMsScanInfo.Threshold
        {
            get { return m_frameMeth.Threshold; }
            set { m_frameMeth.Threshold = value; }
        }

        double IMsScanInfo.Tic
        {
            get { return m_scan.Tic; }
            set { m_scan.Tic = value; }
        }

        /// <summary>
        /// Read-only here: the segment comes from the frame record and has no setter.
        /// </summary>
        int IMsScanInfo.TimeSegId
        {
            get { return m_frame.TimeSegmentId; }
        }
        #endregion Legacy LcParameters

        IMsSpecAccessParams IMsScanInfo.PeakSpectrumAccess
        {
            // MsPeakFmtId reads its ID from this object, so assigning null makes that property
            // return 0.
            get { return m_scan.PeakParams; }
            set { m_scan.PeakParams = value; }
        }

        IMsSpecAccessParams IMsScanInfo.ProfileSpectrumAccess
        {
            get { return m_scan.ProfileParams; }
            set { m_scan.ProfileParams = value; }
        }
        #endregion IMsScanInfo members

        #region IMsScanInfoIms members
        short IMsScanInfoIms.FrameId
        {
            get { return m_frame.FrameId; }
        }
        #endregion IMsScanInfoIms members

        // these members used in some classes that remain in the DataAccess project
        #region Unused IMsScanInfo members
        float IMsScanInfo.ChromScaleFactor
        {
            // These accessors, and every member after them in this region, throw a plain Exception
            // with the shared message. The exceptions are MeasuredMzMax and MeasuredMzMin, which
            // throw NotImplementedException.
            get { throw new Exception (s_notAnImsProperty); }
            set { throw new Exception (s_notAnImsProperty); }
        }

        double IMsScanInfo.CollisionEnergy
        {
            get { throw new Exception (s_notAnImsProperty); }
            set { throw new Exception (s_notAnImsProperty); }
        }

        bool IMsScanInfo.CollisionEnergyIsDynamic
        {
            get { throw new Exception (s_notAnImsProperty); }
            set { throw new Exception (s_notAnImsProperty); }
        }

        float IMsScanInfo.CompensationField
        {
            get { throw new Exception (s_notAnImsProperty); }
            set { throw new Exception (s_notAnImsProperty); }
        }

        double IMsScanInfo.DdParentMzOfInterest
        {
            get { throw new Exception (s_notAnImsProperty); }
            set { throw new Exception (s_notAnImsProperty); }
        }

        int IMsScanInfo.DdScanID1
        {
            get { throw new Exception (s_notAnImsProperty); }
        }

        int IMsScanInfo.DdScanID2
        {
            get { throw new Exception (s_notAnImsProperty); }
        }

        int IMsScanInfo.DdScanID3
        {
            get { throw new Exception (s_notAnImsProperty); }
        }

        float IMsScanInfo.DispersionField
        {
            get { throw new Exception (s_notAnImsProperty); }
            set { throw new Exception (s_notAnImsProperty); }
        }

        int IMsScanInfo.DwellTime
        {
            get { throw new Exception (s_notAnImsProperty); }
            set { throw new Exception (s_notAnImsProperty); }
        }

        double IMsScanInfo.Fragmentor
        {
            get { throw new Exception (s_notAnImsProperty); }
            set { throw new Exception (s_notAnImsProperty); }
        }

        bool IMsScanInfo.FragmentorIsDynamic
        {
            get { throw new Exception (s_notAnImsProperty); }
            set { throw new Exception (s_notAnImsProperty); }
        }

        double IMsScanInfo.MeasuredMzMax
        {
            get { throw new NotImplementedException (); }
            set { throw new NotImplementedException (); }
        }

        double IMsScanInfo.MeasuredMzMin
        {
            get { throw new NotImplementedException (); }
            set { throw new NotImplementedException (); }
        }

        int IMsScanInfo.Status
        {
            get { throw new Exception (s_notAnImsProperty); }
            set { throw new Exception (s_notAnImsProperty); }
        }

        int IMsScanInfo.XSpecificByteCount
        {
            get { throw new Exception (s_notAnImsProperty); }
            set { throw new Exception (s_notAnImsProperty); }
        }

        long IMsScanInfo.XSpecificOffset
        {
            get { throw new Exception (s_notAnImsProperty); }
            set { throw new Exception (s_notAnImsProperty); }
        }
        #endregion Unused IMsScanInfo members

        /// <summary>
        /// Message shared by the throwing members above. Its static initializer runs before any
        /// instance exists, so declaring it after its uses changes nothing.
        /// </summary>
        static string s_notAnImsProperty = "This IMsScanInfo field is not supported for IMS data files";
    }
}
