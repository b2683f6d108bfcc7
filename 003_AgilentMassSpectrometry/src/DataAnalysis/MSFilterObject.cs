namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// The filter a scan record is matched against.
    /// </summary>
    internal class MSFilterObject
    {
    }
}
