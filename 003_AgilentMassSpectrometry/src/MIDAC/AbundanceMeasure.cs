/*
 * How abundance is combined; Unspecified is 0, which is the default value.
 */
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.MIDAC
{
    public enum AbundanceMeasure
    {
        Unspecified,
        Sum,
        Average,
        Max
    }
}
