namespace Agilent.MassSpectrometry.DataAnalysis
{
    // This defines the MSScans file data, which contains multiple scan records
    internal interface IMsScanBinDataPrivate : IMsScanBinData
    {
        /// <summary>
        /// Header kept internal so that only readers and writers can replace it.
        /// </summary>
        IMsScanBinHeader ScanBinHeader { get; set; }
    }
}
