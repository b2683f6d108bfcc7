namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal interface IMsScanInfoIms : IMsScanInfo
    {
        #region Properties
        /// <summary>
        /// Valid only when IsFrameScan is true.
        /// </summary>
        short FrameId { get; } // valid only if IsFrameScan is true...
        #endregion Properties
    }
}
