/*
 * Extends the read-only spectrum view with a scan id, parent scan ids and the MS settings that
 * IMidacMsDetailsSpec exposes as settable. The exceptions are TOF bin width and acquisition-time
 * ranges; the base interface's AcquiredTimeRanges covers the latter.
 */
namespace Agilent.MassSpectrometry.MIDAC
{
    public interface IMidacSpecDataMs : IMidacSpecData
    {
        double AbundanceLimit { get; }
        IDoubleRange CompensationFieldRange { get; }
        IDoubleRange DispersionFieldRange { get; }
        IDoubleRange[] DriftTimeRanges { get; }
        FragmentationClass FragmentationClass { get; }
        IDoubleRange FragmentationEnergyRange { get; }
        FragmentationOpMode FragmentationOpMode { get; }
        IDoubleRange FragmentorVoltageRange { get; }
        Ionization IonizationMode { get; }
        Polarity IonPolarity { get; }
        MsLevel MsLevel { get; }
        MsScanType MsScanType { get; }
        MsStorageMode MsStorageMode { get; }
        IDoubleRange[] MzOfInterestRanges { get; }
        /// <summary>
        /// Parent ids are an array, so one spectrum can list more than one parent scan.
        /// </summary>
        int[] ParentScanIdArray { get; }
        int ScanId { get; }
    }
}
