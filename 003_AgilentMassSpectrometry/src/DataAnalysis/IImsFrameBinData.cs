using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    // This defines the bdaImsFrames.Frames file data, which contains multiple frame records
    internal interface IImsFrameBinData : IDictionary<short, IImsFrameBinRecord>
    {
        /// <summary>
        /// Frame ids in record order, so index positions here match the frame index used by
        /// FrameIdFromFrameIndex.
        /// </summary>
        short[] OrderedFrameIds { get; }
        /// <summary>
        /// Acquisition time per frame, in the same order as OrderedFrameIds.
        /// </summary>
        double[] AcqTimes { get; }
        short FrameIdFromFrameIndex(int frameIdx);
        short FrameIdFromFrameNumber(int frameNumber);
        /// <summary>
        /// Links each frame record to its frame method, so FrameMethod on a record is usable only
        /// after this call.
        /// </summary>
        void LinkToMethods(IImsFrameMethXmlData frameMethods);
        /// <summary>
        /// Links frames to their scan records, so drift-bin lookups on a frame depend on this call.
        /// </summary>
        void LinkToScanRecords(IMsScanBinData scanRecords);
        int NumCycles { get; }
    }
}
