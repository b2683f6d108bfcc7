namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// One scan record from the scans binary file, keyed by ScanId in IMsScanBinData.
    /// </summary>
    internal interface IMsScanBinRecord
    {
        IMsScanBinRecord Clone();
        /// <summary>
        /// True when the record belongs to an ion-mobility frame, so FrameId and DriftBin are
        /// meaningful.
        /// </summary>
        bool IsImsRecord { get; }
        #region Properties

        double AbundanceLimit { get; set; }

        long ActualsOffset { get; set; }

        /// <summary>
        /// Actual acquisition time, used for arranging spectra in
        /// proper time order
        /// </summary>
        double AcqTime { get; set; }

        /// <summary>
        /// Absolute base peak abundance
        /// </summary>
        int BaseAbund { get; set; }

        /// <summary>
        /// Bin of largest peak (papa location bin of subscan data)
        /// </summary>
        int BaseMsBin { get; set; }
        /// <summary>
        /// (Updated on load from microSpecAccess structure persisted as part of max m/z spectra.)
        /// M/z value of the largest peak for the scan record
        /// </summary>
        double BasePeakMz { get; set; }

        /// <summary>
        /// Size or height of largest peak in M/z level units
        /// </summary>
        double BasePeakAbundance { get; set; }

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

        /// <summary>
        /// Compensation field strength (volts)
        /// </summary>
        float CompensationField { get; set; }

        /// <summary>
        /// Cycle number
        /// </summary>
        int CycleNumber { get; set; }

        /// <summary>
        /// Default calibration ID
        /// </summary>
        int DefaultCalibrationId { get; set; }
        /// <summary>
        /// Parent ion information for data-dependent scans
        /// </summary>
        double DdParentMzOfInterest { get; set; }

        /// <summary>
        /// Scan ID of scan that generated this data (negative of paired MS1 scan)
        /// </summary>
        int DdScanId1 { get; set; }

        /// <summary>
        /// Scan ID of data-dependent dive still better ??? (negative of paired data-dependent dive still better ??? )
        /// </summary>
        int DdScanId2 { get; set; }

        /// <summary>
        /// Scan ID of data-dependent dive still better... (negative of paired data-dependent dive still better ??? )
        /// </summary>
        int DdScanId3 { get; set; }

        /// <summary>
        /// MS1 Parent m/z value. Or for ETD scan, the m/z of the ETD reagent...
        /// </summary>
        double DdScanParamMz { get; set; }

        /// <summary>
        /// The detector gain to use 
        /// </summary>
        IonDetectorGain DetectorGain { get; set; }

        /// <summary>
        /// Dispersion field, volts
        /// </summary>
        float DispersionField { get; set; }

        /// <summary>
        /// Dwell time (by ion class, in msec) per MS scan.
        /// "Temporal spacing" between measurements in Ion Trap.
        /// </summary>
        int DwellTime { get; set; }

        /// <summary>
        /// Drift Bin which produced this record.
        /// For TOF Scans (even TOF/TOF scans), set this to zero...
        /// </summary>
        short DriftBin { get; set; }

        /// <summary>
        /// FirstNzMsBin and LastNzMsBin bound the mass bins holding non-zero data.
        /// </summary>
        int FirstNzMsBin { get; set; }

        FragmentationMode FragmentationMode { get; set; }

        double Fragmentor { get; set; }

        bool FragmentorIsDynamic { get; set; }

        short FrameId { get; set; }

        IonizationMode IonizationMode { get; set; }

        IonPolarity IonPolarity { get; set; }

        /// <summary>
        /// True when this record holds the spectrum of a whole frame rather than of a single drift
        /// bin.
        /// </summary>
        bool IsFrameSpectrum { get; }

        int LastNzMsBin { get; set; }

        /// <summary>
        /// Byte offset of the mass calibration used for this scan.
        /// </summary>
        long MassCalOffset { get; set; }

        /// <summary>
        /// Max m/z scanned
        /// </summary>
        double MeasuredMassRangeMax { get; set; }

        /// <summary>
        /// Minimum m/z scanned
        /// </summary>
        double MeasuredMassRangeMin { get; set; }

        MSLevel MsLevel { get; set; }

        MSScanType MsScanType { get; set; }

        /// <summary>
        /// Isolation width (FWHM) in Q1, amu
        /// </summary>
        float MzIsolationWidth { get; set; }

        double MzOfInterest { get; set; }

        int NumActualsPerScan { get; set; }

        /// <summary>
        /// Access parameters for the peak and profile forms of the spectrum; either may describe no
        /// data when that form is not stored.
        /// </summary>
        IMsSpecAccessParams PeakParams { get; set; }

        IMsSpecAccessParams ProfileParams { get; set; }

        double QuadDetectorGain { get; set; }

        double QuadEMV { get; set; }

        int ScanId { get; set; }

        int ScanMethId { get; set; }

        int Status { get; set; }

        double Tic { get; set; }

        double Threshold { get; set; }

        int TimeSegmentId { get; set; }

        /// <summary>
        /// XSamplingPeriod is used only for MS2 storage mode (DefaultMSScanRecordFixedPartHdr version 1.2)
        /// </summary>
        double XSamplingPeriod { get; set; }

        /// <summary>
        /// XSpecificOffset and XSpecificByteCount locate extra device-specific bytes for this scan.
        /// </summary>
        long XSpecificOffset { get; set; }
        int XSpecificByteCount { get; set; }
        #endregion Properties
    }
}
