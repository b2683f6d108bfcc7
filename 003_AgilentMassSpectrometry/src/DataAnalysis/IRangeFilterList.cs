/*
 * An internal list of RangeFilter entries that tests a double x value against them.
 * IsValueInRanges also returns the indexes of the matching ranges, and Count is a method rather
 * than a property.
 */
using Agilent.MassSpectrometry.DataAnalysis;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal interface IRangeFilterList
    {
        void Clear();
        void Add(RangeFilter obj);
        List<RangeFilter> RangeFilterListList { get; }
        int Count();
        FlagInRange IsValueFound(double streamXValue);
        FlagInRange IsValueInRanges(double streamXValue, out List<int> indexList);
        bool IsFilterEnabled { get; }
        double MaxValue { get; }
        double MinValue { get; }

    }
}
