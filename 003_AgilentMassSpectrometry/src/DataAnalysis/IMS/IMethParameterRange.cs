namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    using System;
    using Agilent.MassSpectrometry.MIDAC;

    /// <summary>
    /// A parameter whose value is a range of T, with limits in T.
    /// </summary>
    public interface IMethParameterRange<T> : IMethParameterLimited<IRange<T>, T>
        where T : struct, IComparable
    {
    }
}
