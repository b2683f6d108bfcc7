using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Agilent.MassSpectrometry.MIDAC;
using System.Collections.Concurrent;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Scan records keyed by scan id and backed by a dictionary, as the key and value collection
    /// types show.
    /// </summary>
    public interface IBdaMsScanRecordCollection
    {
        /// <summary>
        /// Removes every record, leaving Count at zero.
        /// </summary>
        void Clear();
        /// <summary>
        /// <para>the property enumerable collection</para>
        /// <para>for easy enumeration by a foreach statement.</para>
        /// </summary>
        System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<int, IBdaMsScanRecInfo>> Enumerator { get; }

        /// <summary>
        /// <para>the property enumerable collection</para>
        /// <para>for easy enumeration of the collection values ONLY by a foreach statement.</para>
        /// </summary>
        System.Collections.Generic.Dictionary<int, IBdaMsScanRecInfo>.ValueCollection Values { get; }

        /// <summary>
        /// <para>the property enumerable collection</para>
        /// <para>for easy enumeration of the collection keys ONLY by a foreach statement.</para>
        /// </summary>
        System.Collections.Generic.Dictionary<int, IBdaMsScanRecInfo>.KeyCollection Keys { get; }

        /// <summary>
        /// <para>the read-only property that returns the count of scan record items.</para>
        /// </summary>
        Int32 Count { get; }

        /// <summary>
        /// <para>Attempts to get the value associated with the specified key from this dictionary.</para>
        /// </summary>
        bool TryGetValue(int scanId, out IBdaMsScanRecInfo value);


        /// <summary>
        /// <para>1-based scan or chrom index lookup property for IMsScanInfo</para>
        /// <para>with 0-relative data offset for current spectrum</para>
        /// </summary>
        IBdaMsScanRecInfo ItemForIndex(int msScanIndex);

        /// <summary>
        /// <para>function to determine and return the 0-relative collection index of the input spectrum scan record.</para>
        /// </summary>
        int IndexOf(IBdaMsScanRecInfo scanRec);

        /// <summary>
        /// <para>Returns the spectrum scan records that meet the search criteria sorted by ScanId.</para>
        /// </summary>
        List<IBdaMsScanRecInfo> Select(IonPolarity ionPolarity, MSLevel msLevel, IRange[] mzOfInterest);

        /// <summary>
        /// <para>Returns the collection of contiguous scan records that meet the input array of scan id criteria.</para>
        /// </summary>
        IBdaMsScanRecordCollection Select(int[] scanIdArray);

        /// <summary>
        /// <para>Returns the list of child scan records of the input ScanID,</para>
        /// <para>sorted by increasing values of MzIsolationCenter.</para>
        /// </summary>
        List<IBdaMsScanRecInfo> ChildMsScans(int parentScanId);

        /// <summary>
        /// <para>Returns the mz-of-interest values of the child scans of the input parent scan id.</para>
        /// </summary>
        List<double> ChildMsScanMzOfInterest(int parentScanId);
    }
}
