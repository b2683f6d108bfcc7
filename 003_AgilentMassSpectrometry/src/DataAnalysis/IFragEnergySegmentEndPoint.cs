/*
 * Pairs a drift bin with a fragmentation energy; Clone returns another end point.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface IFragEnergySegmentEndPoint
    {
        IFragEnergySegmentEndPoint Clone();
        int DriftBin { get; set; }
        float FragmentationEnergy { get; set; }
    }
}
