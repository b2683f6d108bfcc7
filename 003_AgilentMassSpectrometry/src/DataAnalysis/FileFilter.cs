using System;
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Category values.
    /// </summary>
    internal enum FilterCategory
    {
        /// <summary>
        /// Only InvalidCategory is set explicitly; the rest count up from zero, so MS_Positive is 0
        /// and MSMS_Unassigned is 5. Inserting a member shifts every later value.
        /// </summary>
        InvalidCategory = -1,
        MS_Positive,
        MS_Negative,
        MS_Unassigned,
        MSMS_Positive,
        MSMS_Negative,
        MSMS_Unassigned
    }

    /// <summary>
    /// Flag to indicate a value-in-range,value-not-in-range or not-in-range conditions
    /// </summary>
    internal enum FlagInRange
    {
        /// <summary>
        /// Value is not in range
        /// </summary>
        False = 0,

        /// <summary>
        /// value is in range
        /// </summary>
        True,

        /// <summary>
        /// Range is not valid
        /// </summary>
        NotInRange
    }
    /// <summary>
    /// Flag to filter the scan records depending on the number of segments present in every cycle
    /// </summary>
    internal enum FilterScanRecordsOnScanMethodsForCycles
    {
        /// <summary>
        /// No filtering is required
        /// </summary>
        None=0,
        /// <summary>
        /// Values 1 and 2 choose how filtering is applied across cycles, over all time segments
        /// together or per time segment; 0 (None) means no filtering.
        /// </summary>
        All_TimeSegments=1,
        Per_TimeSegments=2
    }
}
