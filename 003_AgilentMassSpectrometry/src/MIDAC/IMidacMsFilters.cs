/*
 * Declares a cloneable filter set made of every member of the chromatogram filters plus the
 * spectrum filters' AcqTimeRanges. It therefore carries both a single AcqTimeRange and an
 * AcqTimeRanges array, alongside ApplicableFilters and the m/z, drift, field, fragmentation and
 * scan criteria.
 */
namespace Agilent.MassSpectrometry.MIDAC
{
    public interface IMidacMsFilters
    {
        IMidacMsFilters Clone();

        /// <summary>
        /// The single range and the array are separate properties, and nothing here ties them
        /// together, so each implementation decides which one it reads.
        /// </summary>
        IDoubleRange AcqTimeRange { get; set; }
        IDoubleRange[] AcqTimeRanges { get; set; }
        ApplicableFilters ApplicableFilters { get; set; }
        IDoubleRange CompensationFieldRange { get; set; }
        IDoubleRange DispersionFieldRange { get; set; }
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
        /// <summary>
        /// Exclusion, inclusion and of-interest m/z lists are separate arrays, so each one can hold
        /// several windows.
        /// </summary>
        IDoubleRange[] MzExclusionRanges { get; set; }
        IDoubleRange[] MzInclusionRanges { get; set; }
        IDoubleRange[] MzOfInterestRanges { get; set; }
        IIntRange ScanSegmentRange { get; set; }
    }
}
