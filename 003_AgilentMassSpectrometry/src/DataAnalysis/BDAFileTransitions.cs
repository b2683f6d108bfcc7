namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// A scan method of the data file with its transitions.
    /// </summary>
    internal class BDAFileTransitions
    {
    }
}
