namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// A spectrum read from a data file, as far as peak finding needs it: the sampling period
    /// of its points and its TOF mass calibration.
    /// </summary>
    public interface IBDASpecData
    {
        double SamplingPeriod { get; }

        ITofCal TofCalibration { get; }
    }
}
