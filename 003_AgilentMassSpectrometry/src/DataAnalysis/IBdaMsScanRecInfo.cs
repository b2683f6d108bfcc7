/*
 * A read-only view of one mass spectrum scan record. It covers scan identity and timing, ion
 * source and fragmentation settings, base peak and TIC, and offsets into the data file. Every
 * member has only a getter; IBdaMsScanRecInfoSet declares matching write-only setters. Clone
 * returns a deep copy, so a caller can hold a copy that later changes to the source do not reach.
 */
using Agilent.MassSpectrometry;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface IBdaMsScanRecInfo
    {
        double AbundanceLimit { get; }
        /// <summary>
        /// ActualsOffset, MassCalOffset and XSpecificOffset are long, so positions beyond the int
        /// range can be held.
        /// </summary>
        long ActualsOffset { get; }
        double BasePeakMz { get; }
        double BasePeakAbundance { get; }
        int ChargeState { get; }
        float ChromScaleFactor { get; }
        double CollisionEnergy { get; }
        bool CollisionEnergyIsDynamic { get; }
        float CompensationField { get; }
        int CycleNumber { get; }
        int DefaultCalibrationId { get; }
        int DdParentScanId { get; }
        double DdParentMzOfInterest { get; }
        int DdScanId1 { get; }
        int DdScanId2 { get; }
        int DdScanId3 { get; }
        float DispersionField { get; }
        int DwellTime { get; }
        FragmentationMode FragmentationMode { get; }
        double Fragmentor { get; }
        bool FragmentorIsDynamic { get; }
        IonizationMode IonizationMode { get; }
        IonPolarity IonPolarity { get; }
        long MassCalOffset { get; }
        IRange MeasuredMassRange { get; }
        MSLevel MsLevel { get; }
        MSScanType MsScanType { get; }

        /// <summary>
        /// Isolation width in m/z
        /// </summary>
        float MzIsolationWidth { get; }
        double MzOfInterest { get; }
        int NumActualsPerScan { get; }
        int ScanMethNumber { get; }
        int ScanId { get; }
        double ScanTime { get; }
        int Status { get; }
        double TIC { get; }
        double Threshold { get; }
        int TimeSegmentId { get; }
        double XSamplingPeriod { get; }
        /// <summary>
        /// XSpecificOffset and XSpecificByteCount together describe a byte block by its start and
        /// its length.
        /// </summary>
        long XSpecificOffset { get; }
        int XSpecificByteCount { get; }

        /// <summary>
        /// make a deep copy
        /// </summary>
        IBdaMsScanRecInfo Clone();
    }
}
