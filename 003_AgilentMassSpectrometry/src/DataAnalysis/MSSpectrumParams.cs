namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Where one stored spectrum of a scan record lies and what it holds.
    /// </summary>
    internal class MSSpectrumParams
    {
    }
}
