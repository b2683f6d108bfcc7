/*
 * Declares per-cycle frame bookkeeping: the cycle number, the frame numbers and spectrum indexes
 * for the LownlyFrag and HighFrag frames, and the cycle's frame-number span.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface IImsFrameCycleInfo
    {
        int CycleNumber { get; set; }
        int LownlyFragFrameNumber { get; set; }
        int LownlyFragSpecIdx { get; set; }
        int HighFragFrameNumber { get; set; }
        int HighFragSpecIdx { get; set; }
        int FirstFrameNumber { get; }
        int LastFrameNumber { get; }
        bool ContainsFrameNumber(int frameNumber);
    }
}
