using System;
using System.Collections.Generic;
using Agilent.MassSpectrometry;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// properties of a retention time vs mz/range requests
    /// </summary>
    public interface IEicRtMzRanges
    {
        /// <summary>
        /// Clear resets the lists and the retention time window before the object is reused for
        /// another request.
        /// </summary>
        void Clear();
        /// <summary>
        /// ID tells one request apart from another when several are processed together.
        /// </summary>
        int ID { get; set; }
        /// <summary>
        /// Masses can be given as single values or as ranges; both lists live on the same request.
        /// </summary>
        double RtMin { get; set; }
        double RtMax { get; set; }
        List<Double> MzList { get; set; }
        List<IRange> MzRangeList { get; set; }
    }
}
