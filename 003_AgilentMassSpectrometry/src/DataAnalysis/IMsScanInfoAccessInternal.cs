/*
 * Widens the public scan info access with internal views of the scan header, frame records, frame
 * schema and frame methods.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal interface IMsScanInfoAccessInternal : IMsScanInfoAccess
    {
        #region Properties
        IMsScanBinHeader MsScanBinHeader { get; }
        IImsFrameBinData FrameBinData { get; }
        IImsFrameXsdData FrameXsdData { get; }
        IImsFrameMethXmlData FrameMethXmlData { get; }
        #endregion Properties
    }
}
