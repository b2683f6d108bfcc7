/*
 * Names for per-segment ion records: id, x-value expansion settings, masses, name and accumulation
 * time. TimeSegmentId has the same value as TimeSegmentConstants.TimeSegmentId.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public static class TimeSegment_XSpecificConstants
    {
        public const string IonRecords = "IonRecords";
        public const string IonRecord = "IonRecord";
        public const string TimeSegmentId = "TimeSegmentID";
        public const string ExpandXValue = "ExpandXValue";
        public const string LowXExpandLimit = "LowXExpandLimit";
        public const string HighXExpandLimit = "HighXExpandLimit";
        public const string Masses = "Masses";
        /// <summary>
        /// The XValue member holds "Mass", so refer to this member rather than a literal "XValue".
        /// </summary>
        public const string XValue = "Mass";
        public const string Name = "Name";
        public const string AccumulationTime = "AccumulationTime";
    }
}
