namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// BDA Progress EventHandler signature.
    /// </summary>
    public delegate void BDAProgressEventHandler(object sender, BDAProgressEventArgs args);
}
