/*
 * Read-only details of a frame or a range of frames. It gives ranges of abundance, acquisition
 * time, drift bins, drift time, fragmentation energy, frame numbers, m/z and TOF bins, plus drift
 * field, pressures, temperature, TIC, transient count and time segment. FileInfo links back to the
 * file summary, and FrameUnitConverter sits beside that file's FileUnitConverter.
 */
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.MIDAC
{
    public interface IMidacFrameInfo
    {
        IDoubleRange AbundRange { get; }
        IDoubleRange AcqTimeRange { get; }
        IIntRange DriftBinRange { get; }
        double DriftField { get; }
        double DriftPressure { get; }
        double TrapPressure { get; }
        double DriftTemperature { get; }
        IDoubleRange DriftTimeRange { get; }
        IMidacFileInfo FileInfo { get; }
        IDoubleRange FragmentationEnergyRange { get; }
        FragmentationOpMode FragmentationOpMode { get; }
        IIntRange FrameNumRange { get; }
        IMidacUnitConverter FrameUnitConverter { get; }
        IMidacMsDetailsSpec SpectrumDetails { get; }
        IDoubleRange MzRange { get; }
        int NumTransients { get; }
        double Tic { get; }
        short TimeSegmentId { get; }
        IIntRange TofBinRange { get; }
        IMidacFrameInfo Clone();
    }
}
