/*
 * Holds the descriptive metadata for one instrument device and exposes it only through explicit
 * IBdaDevice members, so callers must work through that interface. Several setters validate their
 * input, and some defaults (empty name, UnknownType, NoDataStored) are values those setters would
 * reject, so a new device keeps them until it is filled in. The copy constructor duplicates all
 * eleven fields, and Clone builds on it to give an independent copy.
 */
using System;
using Agilent.MassSpectrometry.DataAnalysis;


namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Represents an instrument (device) in either one or multiple
    /// data file(s). A device must be present in data file to use in application.
    /// </summary>
    internal class BdaDevice : IBdaDevice
    {
        /// <summary>
        /// Initial values here are repeated in the parameterless constructor, so changing a default
        /// means changing both places.
        /// </summary>
        private int m_deviceID = 1;
        private string m_deviceName = string.Empty;
        private string m_modelName = string.Empty;
        private string m_serialNumber = string.Empty;
        private int m_ordinalNumber = 1;
        private double m_delay = 0.0;
        private DeviceType m_deviceType = DeviceType.UnknownType;
        private StoredDataType m_storedDataType = StoredDataType.NoDataStored;
        private DeviceVendor m_vendor = DeviceVendor.NoSpecificVendor;
        private string m_driverVersion = string.Empty;
        private string m_firmwareVersion = string.Empty;

        /// <summary>
        /// Create a valid, empty device.
        /// </summary>
        public BdaDevice()
        {
            // Assigns the same values as the field initializers; the device starts with ID 1 and
            // ordinal 1, which the validating setters would also accept.
            m_deviceID = 1;
            m_deviceName = string.Empty;
            m_modelName = string.Empty;
            m_serialNumber = string.Empty;
            m_ordinalNumber = 1;
            m_delay = 0.0;
            m_deviceType = DeviceType.UnknownType;
            m_storedDataType = StoredDataType.NoDataStored;
            m_vendor = DeviceVendor.NoSpecificVendor;
            m_driverVersion = string.Empty;
            m_firmwareVersion = string.Empty;
        }

        /// <summary>
        /// Create a device from an existing instance.
        /// </summary>
        /// <param name="src">Instrument device to copy from</param>
        public BdaDevice(BdaDevice src)
        {
            // Every field is a value type, enum or string, and strings are immutable, so the copy
            // shares no mutable state with src; a null src throws on the first field access.
            m_deviceID = src.m_deviceID;
            m_deviceName = src.m_deviceName;
            m_modelName = src.m_modelName;
            m_serialNumber = src.m_serialNumber;
            m_ordinalNumber = src.m_ordinalNumber;
            m_delay = src.m_delay;
            m_deviceType = src.m_deviceType;
            m_storedDataType = src.m_storedDataType;
            m_vendor = src.m_vendor;
            m_driverVersion = src.m_driverVersion;
            m_firmwareVersion = src.m_firmwareVersion;
        }

        /// <summary>
        /// Explicit implementation: these members are reachable only through an IBdaDevice
        /// reference, not through a BdaDevice variable.
        /// </summary>
        int IBdaDevice.DeviceId
        {
            get { return this.m_deviceID; }
            set 
            { 
                // Zero and negatives throw before assignment, so the stored ID is left unchanged;
                // for example 0 throws while 1 is stored.
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("DeviceId", value, "must be greater than zero");
                this.m_deviceID = value;
            }
        }

        string IBdaDevice.DeviceName
        {
            get { return this.m_deviceName; }
            set 
            {
                // Rejects null and "" but accepts whitespace such as " "; the empty default cannot
                // be restored through this setter.
                if (string.IsNullOrEmpty(value))
                    throw new System.ArgumentOutOfRangeException("DeviceName", value, "Invalid device name");
                this.m_deviceName = value;
            }
        }

        string IBdaDevice.ModelName 
        {
            get { return this.m_modelName; }
            // No check here, so null or empty model names are stored as given.
            set { this.m_modelName = value; }
        }

        string IBdaDevice.SerialNumber 
        {
            get { return this.m_serialNumber; }
            set { this.m_serialNumber = value; }
        }

        int IBdaDevice.OrdinalNumber
        {
            get { return this.m_ordinalNumber; }
            set
            {
                // Same rule as DeviceId: only values of 1 or more are stored.
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("OrdinalNumber", value, "must be greater than zero");
                this.m_ordinalNumber = value;
            }
        }

        double IBdaDevice.Delay 
        {
            get { return this.m_delay; }
            // Any double is accepted, including negative values.
            set { this.m_delay = value; }
        }

        DeviceType IBdaDevice.DeviceType 
        {
            get { return this.m_deviceType; }
            set
            {
                // Only UnknownType is refused, so once set the type cannot go back to its default.
                if (value == DeviceType.UnknownType)
                    throw new ArgumentOutOfRangeException("DeviceType", value, "must be specified");
                this.m_deviceType = value;
            }
        }

        StoredDataType IBdaDevice.StoredDataType 
        {
            get { return this.m_storedDataType; }
            set
            {
                // Only NoDataStored is refused, so the default cannot be assigned again after
                // construction.
                if (value == StoredDataType.NoDataStored)
                    throw new ArgumentOutOfRangeException("StoredDataType", value, "must be specified");
                this.m_storedDataType = value;
            }
        }

        DeviceVendor IBdaDevice.DeviceVendor 
        {
            get { return this.m_vendor; }
            // Unlike type and stored data type, the default NoSpecificVendor may be assigned
            // freely.
            set { this.m_vendor = value; }
        }

        string IBdaDevice.DriverVersion 
        {
            get { return this.m_driverVersion; }
            set { this.m_driverVersion = value; }
        }

        string IBdaDevice.FirmwareVersion 
        {
            get { return this.m_firmwareVersion; }
            set { this.m_firmwareVersion = value; }
        }

        IBdaDevice IBdaDevice.Clone()
        {
            // Returns a new instance through the copy constructor, so later changes to the clone
            // leave this device untouched.
            return new BdaDevice(this);
        }
    }
}
