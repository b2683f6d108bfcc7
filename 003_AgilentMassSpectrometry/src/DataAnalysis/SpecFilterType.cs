/*
 * Min is 0, so the default value is Min, not Unspecified.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal enum SpecFilterType
    {
        Min,
        Max,
        Sum,
        Average,
        Unspecified
    }
}
