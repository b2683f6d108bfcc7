/*
 * An integer range whose Clone, declared new, returns IIntRange instead.
 */
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.MIDAC
{
    public interface IIntRange : IRange<int>
    {
        new IIntRange Clone();
    }
}
