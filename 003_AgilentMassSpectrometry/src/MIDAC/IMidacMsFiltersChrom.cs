/*
 * Declares the cloneable filter set for chromatograms. Its members match IMidacMsDetailsChrom
 * exactly, plus ApplicableFilters: one acquisition-time range, drift-time and m/z range arrays, an
 * integer scan-segment range, and the enum criteria.
 */
namespace Agilent.MassSpectrometry.MIDAC
{
    public interface IMidacMsFiltersChrom
    {
        IMidacMsFiltersChrom Clone();

        ApplicableFilters ApplicableFilters { get; set; }
        IDoubleRange AcqTimeRange { get; set; }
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
        IDoubleRange[] MzOfInterestRanges { get; set; }
        IDoubleRange[] MzExclusionRanges { get; set; }
        IDoubleRange[] MzInclusionRanges { get; set; }
        /// <summary>
        /// ScanSegmentRange is the only integer range here; every other range is an IDoubleRange.
        /// </summary>
        IIntRange ScanSegmentRange { get; set; }
    }
}
