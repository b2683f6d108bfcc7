using System.Collections.Concurrent;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// consolidates drift-retention yonly binary access
    /// </summary>
    interface IBdaImsFileData
    {
        ///<summary>
        /// access to Arrays global segment(0) scan info (actual ions etc)
        /// </summary>
        IMsScanInfoAccess MsScanInfoAccess { get; }
        /// <summary>
        /// segment(1) TOF calibration coefficient data
        /// </summary>
        ITofMassCalibrations TofMassCalibrations {get;}
        /// <summary>
        /// access to binary each driftbinarray header
        /// </summary>
        IMsScanBinHeader MsScanBinHeader { get; }

        /// <summary>
        /// Binary frame data, frame XSD data and method XML data are kept separate so each is read
        /// on its own.
        /// </summary>
        IImsFrameBinData ImsFrameBinData { get; }

        IImsFrameXsdData ImsFrameXsdData { get; }

        IImsFrameMethXmlData ImsFrameMethXmlData { get; }
    }
}
