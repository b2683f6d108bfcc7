using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    // This defines the MSScans file data, which contains multiple scan records
    internal interface IMsScanBinData : IDictionary<int, IMsScanBinRecord>
    {
        /// <summary>
        /// Scan ids in record order, matching the order of AcqTimes.
        /// </summary>
        int[] OrderedScanIds { get; }
        double[] AcqTimes { get; }
        /// <summary>
        /// Scan ids of primary scans only, a subset of OrderedScanIds.
        /// </summary>
        int[] PrimaryScanIds { get; }
    }
}
