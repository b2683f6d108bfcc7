/*
 * A double range whose Clone, declared new, returns IDoubleRange instead.
 */
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.MIDAC
{
    public interface IDoubleRange : IRange<double>
    {
        new IDoubleRange Clone();

    }
}
