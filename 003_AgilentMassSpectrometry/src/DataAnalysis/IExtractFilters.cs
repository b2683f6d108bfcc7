namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Which data an extraction takes (spectrum or chromatogram filters).
    /// </summary>
    public interface IExtractFilters
    {
    }
}
