/*
 * Scan-level names; AccumulationTime has the same value as
 * TimeSegment_XSpecificConstants.AccumulationTime.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public static class MSScan_XSpecificConstants
    {
        public const string IonDetectorMode = "IonDetectorMode";
        public const string AccumulationTime = "AccumulationTime";
    }
}
