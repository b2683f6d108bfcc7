/*
 * Holds string keys for device entries and their signals. Several constant names differ from the
 * strings they hold.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public static class DevicesConstants
    {
        /// <summary>
        /// This holds the same "Version" string that ContentsConstants.Version holds.
        /// </summary>
        public const string FileVersion = "Version";

        public const string Devices = "Devices";
        public const string Device = "Device";
        /// <summary>
        /// This holds the same string as DeviceConfigInfoConstants.Col_DeviceId.
        /// </summary>
        public const string DeviceID = "DeviceID";
        /// <summary>
        /// The stored key is "Name", not "DeviceName"; match on the value.
        /// </summary>
        public const string DeviceName = "Name";
        public const string ModelNumber = "ModelNumber";
        public const string OrdinalNumber = "OrdinalNumber";
        public const string SerialNumber = "SerialNumber";
        /// <summary>
        /// The stored key is "Type", not "DeviceType".
        /// </summary>
        public const string DeviceType = "Type";
        public const string StoredDataType = "StoredDataType";
        public const string Delay = "Delay";
        public const string DisplayName = "DisplayName";
        public const string MultipleDevicesPresent = "MultipleDevicesPresent";

        public const string SignalName = "SignalName";
        public const string SignalDescription = "SignalDescription";
        public const string SignalType = "SignalType";
        /// <summary>
        /// The stored key is "Vendor", not "DeviceVendor".
        /// </summary>
        public const string DeviceVendor = "Vendor";
        public const string DriverVersion = "DriverVersion";
        public const string FirmwareVersion = "FirmwareVersion";
    }

}
