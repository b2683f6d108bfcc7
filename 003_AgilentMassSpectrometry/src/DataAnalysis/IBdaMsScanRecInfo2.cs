/*
 * Extends the scan record view with two read-only quadrupole detector values.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface IBdaMsScanRecInfo2 : IBdaMsScanRecInfo
    {
        double QuadDetectorGain { get; }
        double QuadEMV { get; }
    }
}
