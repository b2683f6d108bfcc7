namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// DBA Progress EventHandler signature.
    /// </summary>
    public delegate void BDAProgressEventHandler(object sender, BDAProgressEventArgs args);
}
