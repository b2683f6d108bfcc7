/*
 * Groups parameters that are looked up by usage key through the indexer, lists those keys, counts
 * them, and copies values in from another set.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    using Agilent.MassSpectrometry.MIDAC;
    using System.Collections;
    using System.Collections.Generic;

    public interface IMethParameterSet : IMethParameter, IMethParameterXmlIo, IEnumerable
    {
        IMethParameterSet Clone();
        int Count { get; }
        void CopyValues(IMethParameterSet source);
        List<string> UsageKeys { get; }
        IMethParameter this[string parameterUsageKey] { get;
        }
    }
}
