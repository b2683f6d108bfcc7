/*
 * One acquisition time segment: an id, start and end times, a scan count, a fixed-cycle flag, and
 * absolute and relative thresholds for MS and MS/MS. Clone returns another segment.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface IBdaTimeSegment
    {
        Int32   ID { get; set; }
        Double  StartTime { get; set; }
        Double  EndTime { get; set; }
        Int32   NumberOfScans { get; set; }
        Boolean FixedCycleLength { get; set; }
        Double  MsAbsPfThreshold { get; set; }
        Double  MsRelPfThreshold { get; set; }
        Double  MsMsAbsPfThreshold { get; set; }
        Double  MsMsRelPfThreshold { get; set; }

        IBdaTimeSegment Clone();
    }
}
