/*
 * Identifies a device by name, ordinal number and DevType, and can be cloned.
 */
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.MIDAC
{
    public interface IMidacDeviceInfo
    {
        IMidacDeviceInfo Clone();
        string DeviceName { get; }
        int OrdinalNumber { get; }
        DevType DeviceType { get; }
    }
}
