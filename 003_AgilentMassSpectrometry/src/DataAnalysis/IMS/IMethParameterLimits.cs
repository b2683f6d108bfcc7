/*
 * Holds a minimum and a maximum, each with its own limit type, and renders them as text in the
 * given units.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    using Agilent.MassSpectrometry.MIDAC;

    public interface IMethParameterLimits<T>
    {
        string LimitString(MidacUnits units);
        T Maximum { get; set; }
        MethParameterLimitType MaximumLimitType { get; set; }
        T Minimum { get; set; }
        MethParameterLimitType MinimumLimitType { get; set; }
        IMethParameterLimits<T> Clone();
        bool Equals(object other);
    }

    /// <summary>
    /// NoLimit is 0, so a default value of this enum means no bound.
    /// </summary>
    public enum MethParameterLimitType
    {
        NoLimit,
        Inclusive,
        Exclusive
    }
}
