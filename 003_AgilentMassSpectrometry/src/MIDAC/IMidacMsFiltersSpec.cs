/*
 * Declares the cloneable filter set for spectra. It takes several acquisition-time ranges, and
 * unlike the chromatogram filters it has no m/z inclusion or exclusion lists and no scan-segment
 * range.
 */
namespace Agilent.MassSpectrometry.MIDAC
{
    public interface IMidacMsFiltersSpec
    {
        IMidacMsFiltersSpec Clone();

        /// <summary>
        /// Compared with IMidacMsDetailsSpec, this set adds ApplicableFilters and drops
        /// AbundanceLimit and TofBinWidth.
        /// </summary>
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
        IDoubleRange[] MzOfInterestRanges { get; set; }
    }
}
