/*
 * Maps short frame method IDs to frame methods, and exposes the ID list.
 */
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal interface IImsFrameMethXmlData : IDictionary<short, IImsFrameMethod>
    {
        List<short> FrameMethIdList { get; }
    }
}
