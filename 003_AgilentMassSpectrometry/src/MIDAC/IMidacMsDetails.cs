/*
 * A writable set of spectrum selection criteria that can be cleared and cloned. Each nonzero
 * ApplicableFilters bit has a similarly named property here; for example, the MzInclusionRange bit
 * matches MzInclusionRanges. Acquisition time is held both as a single range and as an array of
 * ranges, and both can be set.
 */
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.MIDAC
{
    public interface IMidacMsDetails
    {
        void Clear();
        IMidacMsDetails Clone();
        IDoubleRange AcqTimeRange { get; set; }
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
        IDoubleRange[] MzExclusionRanges { get; set; }
        IDoubleRange[] MzInclusionRanges { get; set; }
        IDoubleRange[] MzOfInterestRanges { get; set; }
        IIntRange ScanSegmentRange { get; set; }
    }
}
