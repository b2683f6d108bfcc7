/*
 * Holds a single sample name, DeviceType, whose value equals its member name.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public static class SampleConstants
    {
        public const string DeviceType = "DeviceType";
    }
}
