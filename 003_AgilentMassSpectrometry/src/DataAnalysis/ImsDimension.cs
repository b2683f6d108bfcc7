/*
 * Names the axes of IMS data; Unspecified is 0, so it is the default value.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public enum ImsDimension
    {
        Unspecified = 0,
        Abundance,
        AcqTime,
        DriftTime,
        Mass
    }
}
