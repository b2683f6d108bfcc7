using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Interface used to retrieve device configuration information from the config
    /// info file from within an acquisition data file.
    /// </summary>
    public interface IBDAMsDeviceInfo
    {
        /// <summary>
        /// Values are read from the device configuration file; the resource names are in
        /// DeviceConfigInfoConstants.
        /// </summary>
        DeviceType DeviceType { get;}

        /// <summary>
        /// Read from BASEADCINTERVAL.
        /// </summary>
        float BaseAdcInterval { get;}

        string DriverVersion { get;}

        string FirmwareVersion { get;}

        /// <summary>
        /// Read from DDEMODE and stored as an integer mode.
        /// </summary>
        Int32 DecisionEngineMode { get;}

        /// <summary>
        /// Read from DDEVERSION.
        /// </summary>
        string DecisionEngineVersion { get;}

        double DualGainRatio { get;}

        TofMsProcessingMode MsProcessingMode { get;}

        /// <summary>
        /// Read from NOMINALMASSRESOLUTION.
        /// </summary>
        Int32 NominalMassResolution { get;}

        double PreampOffsetHighGain { get;}

        double PreampOffsetLowGain { get;}

        /// <summary>
        /// TuneMassRangeMax and TuneMassRangeMin come from TUNEMASSRANGEMAX and TUNEMASSRANGEMIN.
        /// </summary>
        double TuneMassRangeMax { get;}

        double TuneMassRangeMin { get;}
    }

    /// <summary>
    /// TuneFile is kept in a derived interface so the members of IBDAMsDeviceInfo stay unchanged.
    /// </summary>
    public interface IBDAMsDeviceInfo2 : IBDAMsDeviceInfo
    {
        string TuneFile { get; }
    }

    /// <summary>
    /// A place to store the display names for the subset of device config information we wish to show to our users.
    /// </summary>
    interface IBDAMsDeviceInfoDisplayNames
    {
        /// <summary>
        /// Each member gives the display string for the property of the same name in
        /// IBDAMsDeviceInfo and IBDAMsDeviceInfo2.
        /// </summary>
        string DeviceType { get;}

        string BaseAdcInterval { get;}

        string DriverVersion { get;}

        string FirmwareVersion { get; }

        string DecisionEngineMode { get; }

        string DecisionEngineVersion { get; }

        string DualGainRatio { get; }

        string MsProcessingMode { get; }

        string NominalMassResolution { get; }

        string PreampOffsetHighGain { get; }

        string PreampOffsetLowGain { get; }

        string TuneMassRangeMax { get; }

        string TuneMassRangeMin { get; }

        string TuneFile { get; }

    }
}
