namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// minimal device properties for IBdaDevice; 
    /// when opening IMS file, IMS context is created separately and device list created only if indiccated by UtcMax 
    /// Actual device services are not available, 
    /// though we plan multi-file handling thru some subset similar to devices
    /// </summary>
    public interface IBdaDevice
    {
        /// <summary>
        /// Ordinal number may be enough to size per-file vectors when several files are handled.
        /// </summary>
        int DeviceId { get; set; }
        string DeviceName { get; set; } // sourc.quad... or e.g. AttachedGC.MSD for gcmsd file"
        string ModelName { get; set; }
        string SerialNumber { get; set; }
        int OrdinalNumber { get; set; } // may be enough to dimension all the vectors for multi files

        /// <summary>
        /// Delay is held per device; its unit is not fixed by this contract.
        /// </summary>
        double Delay { get; set; }
       
        // DeviceType.Other should be grounds to use alternate file reader
        DeviceType DeviceType { get; set; }

        // StoredDataType is important for subsequent extract method
        StoredDataType StoredDataType { get; set; }
        
        /// <summary>
        /// Vendor, driver and firmware describe the device and take no part in reading its data.
        /// </summary>
        DeviceVendor DeviceVendor { get; set; }

        string DriverVersion { get; set; }
        string FirmwareVersion { get; set; }

        /// <summary>
        /// Returns a separate copy so that a caller can change it without touching the device list.
        /// </summary>
        IBdaDevice Clone();
    }
}
