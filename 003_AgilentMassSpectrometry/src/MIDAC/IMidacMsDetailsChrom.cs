/*
 * Declares a settable, cloneable set of MS parameters for chromatograms. It holds
 * acquisition-time, field, voltage and drift-time ranges, m/z lists and a scan-segment range,
 * together with ionization, polarity, level, scan-type and storage settings.
 */
namespace Agilent.MassSpectrometry.MIDAC
{
    public interface IMidacMsDetailsChrom
    {
        /// <summary>
        /// Clone returns IMidacMsDetailsChrom, so callers can edit the copy through the same
        /// interface without a cast.
        /// </summary>
        IMidacMsDetailsChrom Clone();

        IDoubleRange AcqTimeRange { get; set; }
        IDoubleRange CompensationFieldRange { get; set; }
        IDoubleRange DispersionFieldRange { get; set; }
        /// <summary>
        /// Drift time and each of the m/z lists take an array of ranges, while acquisition time
        /// takes a single range.
        /// </summary>
        IDoubleRange[] DriftTimeRanges { get; set; }
        FragmentationClass FragmentationClass { get; set; }
        IDoubleRange FragmentationEnergyRange { get; set; }
        FragmentationOpMode FragmentationOpMode { get; set; }
        IDoubleRange FragmentorVoltageRange { get; set; }
        Ionization IonizationMode { get; set; }
        Polarity IonPolarity { get; set; }
        MsLevel MsLevel { get; set; }
        MsScanType MsScanType { get; set; }
        MsStorageMode MsStorageMode { get; set; }
        IDoubleRange[] MzExclusionRanges { get; set; }
        IDoubleRange[] MzInclusionRanges { get; set; }
        IDoubleRange[] MzOfInterestRanges { get; set; }
        IIntRange ScanSegmentRange { get; set; }
    }
}
