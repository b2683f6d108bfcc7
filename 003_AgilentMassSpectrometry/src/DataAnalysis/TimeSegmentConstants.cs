/*
 * Names for time-segment data: segment id, start and end times, scan count, cycle length, IRM
 * status, centroid settings and thresholds.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public static class TimeSegmentConstants
    {
        public const string Version = "Version";
        public const string TimeSegments = "TimeSegments";
        public const string TimeSegment = "TimeSegment";
        /// <summary>
        /// The value ends in an uppercase "ID", unlike ImsFrameSchemaConstants.TimeSegmentId, which
        /// ends in "Id".
        /// </summary>
        public const string TimeSegmentId = "TimeSegmentID";
        public const string StartTime = "StartTime";
        public const string EndTime = "EndTime";
        public const string NumOfScans = "NumOfScans";
        public const string FixedCycleLength = "FixedCycleLength";
        public const string IRMStatus = "IRMStatus";

        public const string MsCentroid = "MsCentroid";
        public const string MsMsCentroid = "MsMsCentroid";

        /// <summary>
        /// These two values are abbreviated to "AbsThresh" and "RelThresh".
        /// </summary>
        public const string AbsThreshold = "AbsThresh";
        public const string RelThreshold = "RelThresh";

    }
}
