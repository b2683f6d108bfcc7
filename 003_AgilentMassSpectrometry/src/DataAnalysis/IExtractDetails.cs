namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// What an extraction produced (spectrum or chromatogram details).
    /// </summary>
    public interface IExtractDetails
    {
    }
}
