using Agilent.MassSpectrometry.MIDAC;
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Combined scan and frame information given to callers, mixing scan fields with IMS frame
    /// fields.
    /// </summary>
    public interface IMsScanInfo
    {
        /// <summary>
        /// Absolute size of largest peak in spectrum
        /// </summary>
        double AbundLimit { get; set; }

        /// <summary>
        /// Header acquisition time relative to MSS Daemon start, min-e.g., 4.2
        /// </summary>
        double AcqTime { get; set; }

        /// <summary>
        /// Byte offset of this scan's actuals data.
        /// </summary>
        long ActualsOffset { get; set; }

        /// <summary>
        /// Absolute base peak abundance
        /// </summary>
        int BaseMsAbund { get; set; }

        /// <summary>
        /// Bin number of largest peak (papa bin location of subscan data)
        /// </summary>
        int BaseMsBin { get; set; }

        /// <summary>
        /// Size or height of largest peak in M/z level units
        /// </summary>
        double BasePeakAbund { get; set; }

        double BasePeakMz { get; set; }

        /// <summary>
        /// Charge of impact particle, bit-encoded
        /// </summary>
        int ChargeState { get; set; }

        /// <summary>
        /// Scale factor used to store peaks
        /// </summary>
        float ChromScaleFactor { get; set; }

        /// <summary>
        /// Collision energy in volts
        /// </summary>
        double CollisionEnergy { get; set; }

        /// <summary>
        ///  Is collision energy dynamic
        /// </summary>
        bool CollisionEnergyIsDynamic { get; set; }

        float CompensationField { get; set; }

        /// <summary>
        /// Cycle number
        /// </summary>
        int CycleNumber { get; set; }

        double DdParentMzOfInterest { get; set; }

        /// <summary>
        /// Scan ID of scan that generated this data (negative of paired MS1 scan)
        /// </summary>
        int DdScanID1 { get; }

        /// <summary>
        /// Scan ID of data-dependent dive still better ??? (negative of paired data-dependent dive still better ??? )
        /// </summary>
        int DdScanID2 { get; }

        /// <summary>
        /// Scan ID of data-dependent dive still better... (negative of paired data-dependent dive still better ??? )
        /// </summary>
        int DdScanID3 { get; }

        int DefaultMassCalId { get; set; }

        /// <summary>
        /// The detector gain to use for scans (we expect this to go away starting with Pegasus)
        /// 
        /// The photomultiplier detector voltage to use for scans (Atlantis notion - use instead of Obj.DetectorGain)
        /// Legal values for enumeration: #ionDetectorSetbyTune..ionDetector2200
        /// </summary>
        IonDetectorGain DetectorGain { get; set; }

        /// <summary>
        /// Detector gain settings copied from the frame method; a DetectorGainDeltaTo of zero means
        /// off.
        /// </summary>
        double DetectorGainDeltaTo { get; set; }
        TofMsProcessingMode DetectorGainMode { get; set; }
        double DetectorGainRatio { get; set; }

        float DispersionField { get; set; }

        /// <summary>
        /// Drift bin of this scan; drift conditions follow in the next fields.
        /// </summary>
        short DriftBin { get; set; }
        double DriftField { get; set; }
        string DriftGas { get; set; }

        double DriftPressure { get; set; }

        double DriftTemperature { get; set; }

        /// <summary>
        /// Dwell time (by ion class, in msec) per MS scan
        /// </summary>
        int DwellTime { get; set; }

        /// <summary>
        /// FirstNzDriftBin and LastNzDriftBin bound the drift bins holding non-zero data in the
        /// frame.
        /// </summary>
        short FirstNzDriftBin { get; set; }

        int FirstNzMsBin { get; set; }

        FragmentationClass FragClass { get; set; }

        /// <summary>
        /// General trap fragmentation amplitude in arb units
        /// </summary>
        float FragEnergy { get; set; }

        double Fragmentor { get; set; }

        bool FragmentorIsDynamic { get; set; }

        FragmentationMode FragMode { get; set; }
        FragmentationOpMode FragOpMode { get; set; }
        double FrameBaseAbund { get; set; }

        short FrameBaseDriftBin { get; set; }

        int FrameBaseMsBin { get; set; }

        double FrameDtPeriod { get; set; }

        double FrameTic { get; set; }
        ImsGateMode ImsGateMode { get; set; }

        ImsMuxProcessing ImsMuxProcessing { get; set; }
        ImsTrapMode ImsTrapMode { get; set; }
        double ImsTrapTime { get; set; }
        IonizationMode IonizationMode { get; set; }
        IonPolarity IonPolarity { get; set; }
        /// <summary>
        /// True for a scan that stands for a whole frame.
        /// </summary>
        bool IsFrameScan { get; }
        short LastNzDriftBin { get; set; }

        int LastNzMsBin { get; set; }

        long MassCalOffset { get; set; }

        /// <summary>
        /// MinMsBin and MaxMsBin bound the mass bins configured for the acquisition.
        /// </summary>
        int MaxMsBin { get; set; }

        // For TFS files, set this value to the # of MS index inside this element of a single MuxCycle.
        short MaxNonTfsMsPerFrame { get; set; }

        // Expanded to a double to accomodate resolution of 5 PPM at m/z=1000...
        double MeasuredMzMax { get; set; }

        double MeasuredMzMin { get; set; }

        int MinMsBin { get; set; }

        MSLevel MsLevel { get; set; }

        /// <summary>
        /// Spectrum format ids for peak and profile data, read-only because they follow from the
        /// access parameters.
        /// </summary>
        short MsPeakFmtId { get; }
        short MsProfFmtId { get; }
        MSScanType MsScanType { get; set; }

        MSStorageMode MSStorageMode { get; set; }

        double MsXPeriod { get; set; }

        /// <summary>
        /// Isolation width (FWHM) in Q1, amu
        /// </summary>
        float MzIsolationWidth { get; set; }

        double MzOfInterest { get; set; }

        int NumActuals { get; set; }

        int NumTransients { get; set; }

        /// <summary>
        /// Key of this scan, so it cannot be set through this view.
        /// </summary>
        int ScanId { get; }

        int Status { get; set; }

        double Threshold { get; set; }

        double Tic { get; set; }

        /// <summary>
        /// Time segment of this scan, read-only in this view.
        /// </summary>
        int TimeSegId { get; }

        double TrapPressure { get; set; }

        int XSpecificByteCount { get; set; }

        long XSpecificOffset { get; set; }
        #region Access
        /// <summary>
        /// Locate the stored peak and profile spectra for this scan.
        /// </summary>
        IMsSpecAccessParams PeakSpectrumAccess { get; set; }
        IMsSpecAccessParams ProfileSpectrumAccess { get; set; }
        #endregion Access
    }
}
