// Stand-in for the vendor's TOF peak finder: its parameter blocks. The stand-in finder only
// uses PeakFilterParamWrapper's MaxPeakCount, PkHtThresholdAbs and PkHtThresholdPct.
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class SpectrumParamWrapper
    {
        public int MaxCountsPerTrans { get; set; }
        public double CalA { get; set; }
        public double CalTo { get; set; }
    }

    public class AdvancedParamWrapper
    {
        public double EP2 { get; set; }
        public double EP4 { get; set; }
    }

    public class BaselineParamWrapper
    {
        public bool FastBaseline { get; set; }
    }

    public class PeakLocateParamWrapper
    {
        public double RequiredValley { get; set; }
    }

    public class PeakFilterParamWrapper
    {
        /// <summary>Keep at most this many of the tallest peaks; 0 keeps all.</summary>
        public int MaxPeakCount { get; set; }
        public double PkHtThresholdAbs { get; set; }
        public double PkHtThresholdDisplay { get; set; }
        /// <summary>Minimum height in percent of the tallest peak.</summary>
        public double PkHtThresholdPct { get; set; }
        public double PkSNRThreshold { get; set; }
    }
}
