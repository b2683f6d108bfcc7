namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// One range of a range filter list.
    /// </summary>
    internal class RangeFilter
    {
    }
}
