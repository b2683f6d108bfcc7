/*
 * Groups an array of time segments with an IRM status; Clone returns another collection.
 */
using Agilent.MassSpectrometry;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface IBdaTimeSegmentCollection
    {
        IBdaTimeSegment[]      TimeSegments { get; set; }
        IRMStatus IrmStatus { get; set; }

        IBdaTimeSegmentCollection Clone();
    }
}
