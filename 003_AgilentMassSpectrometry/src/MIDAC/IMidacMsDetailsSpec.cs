/*
 * Declares the settable, cloneable parameter set for spectra. Unlike the chromatogram version, it
 * holds several acquisition-time ranges, an abundance limit and a TOF bin width, and it has no m/z
 * inclusion, exclusion or scan-segment settings.
 */
namespace Agilent.MassSpectrometry.MIDAC
{
    public interface IMidacMsDetailsSpec
    {
        IMidacMsDetailsSpec Clone();

        double AbundanceLimit { get; set; }
        /// <summary>
        /// This is an array, so one set of spectrum parameters can cover several separate time
        /// windows.
        /// </summary>
        IDoubleRange[] AcqTimeRanges { get; set; }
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
        double TofBinWidth { get; set; }
    }
}
