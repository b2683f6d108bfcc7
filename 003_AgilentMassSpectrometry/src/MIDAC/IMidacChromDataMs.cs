/*
 * A read-only mass-spectrometry chromatogram: double x values in XUnit with float y values, plus
 * the filter settings attached to it. Drift-time and m/z settings are arrays of ranges, so several
 * windows can be set at once, and IsCycleSummed is a plain bool.
 */
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.MIDAC
{
    public interface IMidacChromDataMs
    {
        ChromatogramType ChromatogramType { get; }
        IDoubleRange CompensationFieldRange { get; }
        IDoubleRange DispersionFieldRange { get; }
        IDoubleRange[] DriftTimeRanges { get; }
        FragmentationClass FragmentationClass { get; }
        IDoubleRange FragmentationEnergyRange { get; }
        FragmentationOpMode FragmentationOpMode { get; }
        IDoubleRange FragmentorVoltageRange { get; }
        Ionization IonizationMode { get; }
        Polarity IonPolarity { get; }
        bool IsCycleSummed { get; }
        MsLevel MsLevel { get; }
        IDoubleRange[] MzExclusionRanges { get; }
        IDoubleRange[] MzInclusionRanges { get; }
        IDoubleRange[] MzOfInterestRanges { get; }
        IIntRange ScanSegmentRange { get; }
        double[] XArray { get; }
        MidacUnits XUnit { get; }
        float[] YArray { get; }
    }
}
