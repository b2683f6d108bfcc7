/*
 * MRM is 0, so the default value is MRM, not Unspecified.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal enum MrmType
    {
        MRM,
        DynamicMRM,
        TriggeredMRM,
        Unspecified
    }
}
