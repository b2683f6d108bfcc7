/*
 * Declares a read-only view of one spectrum: X values with their unit and sampling period, Y
 * values, type, format, point counts and device info.
 */
namespace Agilent.MassSpectrometry.MIDAC
{
    public interface IMidacSpecData
    {
        IDoubleRange[] AcquiredTimeRanges { get; }
        bool IsAverage { get; }
        int MaxProfilePoints { get; }
        int NonZeroPoints { get; }
        int SpectrumCount { get; }
        MidacSpecType SpectrumType { get; }
        MidacSpecFormat SpectrumFormat { get; }
        double[] XArray { get; }
        double XSamplingPeriod { get; }
        MidacUnits XUnit { get; }
        /// <summary>
        /// YArray is float while XArray is double, so Y values keep less precision than X values.
        /// </summary>
        float[] YArray { get; }

        IMidacDeviceInfo DeviceInfo { get; }
    }
}
