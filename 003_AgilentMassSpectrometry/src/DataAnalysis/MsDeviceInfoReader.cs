/*
 * Reads mass spectrometer device details for one data file into cached fields and exposes them
 * through two explicit interfaces: one for the values and one for their display names. Read takes
 * an instance lock, resets every field through Init and scans the data access's device table for
 * the first typed device, taking its type and its firmware and driver versions. Only when that
 * type is Tof or TandemTof does it also load the file's device configuration and pick TOF tuning
 * parameters out of its Parameter table. The interface getters then return whatever the last Read
 * left in the fields.
 */
using System;
using System.Globalization;
using System.Data;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    // Read device info (e.g., tof) from data file
    internal class MsDeviceInfoReader : IBDAMsDeviceInfo2, IBDAMsDeviceInfoDisplayNames
    {
        /// <summary>
        /// Calling Init here lets the getters return the sentinel defaults even before any Read.
        /// </summary>
        public MsDeviceInfoReader()
        {
            Init();
        }

        public void Read(IBDADataAccess dataAccess)
        {
            // Read resets and refills the same fields in place, so the lock keeps concurrent Read
            // calls on one instance from mixing values from two files.
            lock (m_lockObj)
            {
                // Resetting first means values found in a previously read file never carry over to
                // a file that lacks them.
                Init();
                m_deviceType = GetMsDeviceInfo(dataAccess);

                // Other device types skip the configuration read and keep the defaults from Init
                // for every TOF parameter.
                if (m_deviceType == DeviceType.Tof || m_deviceType == DeviceType.TandemTof)
                {
                    GetDeviceConfigInfo(dataAccess.DataFileName);
                }
            }
        }

        /// <summary>
        /// Sets the "not found" sentinels that callers see for any parameter the file does not
        /// supply: NaN for floating values, -1 for nominal mass resolution, 0 for the DDE mode,
        /// Standard processing mode and null strings. Only the device type display name gets a
        /// fixed text.
        /// </summary>
        private void Init()
        {
            m_deviceType = DeviceType.None;
            m_baseAdcInterval = float.NaN;
            m_firmwareVersion = null;
            m_ddeMode = 0;
            m_ddeVersion = null;
            m_driverVersion = null;
            m_dualGainRatio = double.NaN;
            m_msProcessingMode = TofMsProcessingMode.Standard;
            m_nominalMassResolution = -1;
            m_preampOffsetHighGain = double.NaN;
            m_preampOffsetLowGain = double.NaN;
            m_tuneMassRangeMax = double.NaN;
            m_tuneMassRangeMin = double.NaN;
            m_tuneFile = null;

            m_dn_deviceType = "Device Type";
            m_dn_baseAdcInterval = null;
            m_dn_ddeMode = null;
            m_dn_ddeVersion = null;
            m_dn_driverVersion = null;
            m_dn_dualGainRatio = null;
            m_dn_firmwareVersion = null;
            m_dn_msProcessingMode = null;
            m_dn_nominalMassResolution = null;
            m_dn_preampOffsetHighGain = null;
            m_dn_preampOffsetLowGain = null;
            m_dn_tuneMassRangeMax = null;
            m_dn_tuneMassRangeMin = null;
            m_dn_tuneFile = null;
            m_dn_ddeMode = null;
            m_dn_ddeVersion = null;
        }

        private DeviceType GetMsDeviceInfo(IBDADataAccess dataAccess)
        {
            DeviceType deviceType = DeviceType.None;
            // Only the concrete BDADataAccess offers GetDeviceTable; any other implementation
            // yields DeviceType.None and no versions.
            BDADataAccess bdaDataAccess = dataAccess as BDADataAccess;
            if (bdaDataAccess == null)
                return deviceType;

            DataTable deviceTable = bdaDataAccess.GetDeviceTable();

            object value;
            DeviceType type;
            // The loop stops at the first row whose Type is non-null and converts to something
            // other than DeviceType.None, so later devices in the table are ignored.
            foreach (DataRow row in deviceTable.Rows)
            {
                value = row["Type"];

                type = DeviceType.None;
                if (!Convert.IsDBNull(value))
                    type = (DeviceType)Convert.ToInt32(value);

                // Only these four types are adopted as the result; if the first typed row is any
                // other type, the method returns None yet still records that row's versions below.
                switch (type)
                {
                    case DeviceType.MassSelectiveDetector:
                    case DeviceType.TandemTof:
                    case DeviceType.Tof:
                    case DeviceType.Dpa:
                        deviceType = type;
                        break;
                }

                if (type != DeviceType.None)
                {
                    // With a null Name the display names start with a space, for example "
                    // Firmware Version".
                    string devName = "";
                    value = row["Name"];
                    if (!Convert.IsDBNull(value))
                        devName = Convert.ToString(value);

                    value = row["FirmwareVersion"];
                    if (!Convert.IsDBNull(value))
                    {
                        m_firmwareVersion = Convert.ToString(value);
                        m_dn_firmwareVersion = String.Format("{0} Firmware Version", devName);
                    }

                    value = row["DriverVersion"];
                    if (!Convert.IsDBNull(value))
                    {
                        m_driverVersion = Convert.ToString(value);
                        m_dn_driverVersion = String.Format("{0} Driver Version", devName);
                    }

                    // Leaving here makes the first typed row the only one whose firmware and
                    // driver versions are read.
                    break;
                }
            }

            return deviceType;
        }

        /// <summary>
        /// Loads the device configuration stored with the data file into a typed dataset and walks
        /// its Parameter table, matching each row's bracketed ResourceID to one cached TOF field
        /// and its display name.
        /// </summary>
        private void GetDeviceConfigInfo(string dataFilePath)
        {
            Agilent.MSAcquisition.SampleInfoRW.DeviceConfigInformation typedDataset = new Agilent.MSAcquisition.SampleInfoRW.DeviceConfigInformation();
            Agilent.MSAcquisition.SampleInfoRW.IDeviceConfigDataMgr dataSetMgr = typedDataset;
            dataSetMgr.ReadDeviceConfig(dataFilePath);

            DataTable parameterTable = typedDataset.DeviceConfigInfo.DataSet.Tables["Parameter"];
            for (int pi = 0; pi < parameterTable.Rows.Count; pi++)
            {
                DataRow paraRow = parameterTable.Rows[pi];

                object value = paraRow["DeviceID"];
                string deviceID;
                // Rows whose DeviceID is present but lacks "TOF_" are skipped; rows with a null
                // DeviceID are still processed.
                if (!Convert.IsDBNull(value))
                {
                    deviceID = Convert.ToString(value);
                    if (deviceID.IndexOf("TOF_") < 0)
                        continue;
                }

                value = paraRow["ResourceID"];
                string resourceID = null;
                if (!Convert.IsDBNull(value))
                {
                    string tmp = Convert.ToString(value);

                    // Extracts the text between ".NDR[" and the last "]": for "x.NDR[TUNEFILE]"
                    // the start lands just past the bracket and the result is "TUNEFILE". A null
                    // ResourceID leaves resourceID null, which matches no case below.
                    int startIndex = tmp.IndexOf(".NDR[");
                    if (startIndex < 0)
                        continue;

                    startIndex += 5;

                    int endIndex = tmp.LastIndexOf("]");

                    // When "]" sits immediately after ".NDR[" the substring is empty and matches
                    // no case.
                    if (endIndex < 0 || endIndex < startIndex)
                        continue;

                    resourceID = tmp.Substring(startIndex, (endIndex - startIndex));
                }

                value = paraRow["Value"];
                // A row with a null Value is ignored entirely, so its display name stays null as
                // well.
                if (!Convert.IsDBNull(value))
                {
                    string displayName = null;
                    object temp = paraRow["DisplayName"];
                    if (!Convert.IsDBNull(temp))
                        displayName = Convert.ToString(temp);

                    // If the same ResourceID occurs in several rows, the last matching row
                    // overwrites the earlier values.
                    switch (resourceID)
                    {
                        case "BASEADCINTERVAL":
                            // Invariant culture makes a stored value such as "0.5" parse the same
                            // way whatever the machine's locale.
                            m_baseAdcInterval = Convert.ToSingle(value, CultureInfo.InvariantCulture);
                            m_dn_baseAdcInterval = displayName;
                            break;

                        case "DDEMODE":
                            // The DDE mode is stored only for TandemTof files, but its display
                            // name is recorded for any TOF file that has the row.
                            if (m_deviceType == DeviceType.TandemTof)
                                m_ddeMode = Convert.ToInt32(value, CultureInfo.InvariantCulture);

                            m_dn_ddeMode = displayName;
                            break;

                        case "DDEVERSION":
                            if (m_deviceType == DeviceType.TandemTof)
                                m_ddeVersion = Convert.ToString(value, CultureInfo.InvariantCulture);

                            m_dn_ddeVersion = displayName;
                            break;

                        case "DUALGAINRATIO":
                            m_dualGainRatio = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                            m_dn_dualGainRatio = displayName;
                            break;

                        case "MSPROCESSINGMODE":
                            // A Value that is not a string becomes null and fails to parse; on
                            // failure TryParse sets the out field to the enum's default value,
                            // replacing the Standard set by Init.
                            if (!Enum.TryParse< TofMsProcessingMode>(value as string, out m_msProcessingMode))
                                continue;

                            m_dn_msProcessingMode = displayName;
                            break;

                        case "NOMINALMASSRESOLUTION":
                            m_nominalMassResolution = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                            m_dn_nominalMassResolution = displayName;
                            break;

                        case "PREAMPOFFSETHIGAIN":
                            m_preampOffsetHighGain = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                            m_dn_preampOffsetHighGain = displayName;
                            break;

                        case "PREAMPOFFSETLOWGAIN":
                            m_preampOffsetLowGain = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                            m_dn_preampOffsetLowGain = displayName;
                            break;

                        case "TUNEMASSRANGEMAX":
                            m_tuneMassRangeMax = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                            m_dn_tuneMassRangeMax = displayName;
                            break;

                        case "TUNEMASSRANGEMIN":
                            m_tuneMassRangeMin = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                            m_dn_tuneMassRangeMin = displayName;
                            break;

                        case "TUNEFILE":
                            m_tuneFile = Convert.ToString(value, CultureInfo.InvariantCulture);
                            m_dn_tuneFile = displayName;
                            break;
                    }
                }
            }
        }

        #region IBDAMsDeviceInfo2 Members

        /// <summary>
        /// The getters read the cached fields without taking the lock, so they reflect whatever the
        /// most recent Read has written.
        /// </summary>
        DeviceType IBDAMsDeviceInfo.DeviceType { get { return m_deviceType; } }

        float IBDAMsDeviceInfo.BaseAdcInterval { get { return m_baseAdcInterval; } }

        string IBDAMsDeviceInfo.DriverVersion { get { return m_driverVersion; } }

        string IBDAMsDeviceInfo.FirmwareVersion { get { return m_firmwareVersion; } }

        int IBDAMsDeviceInfo.DecisionEngineMode { get { return m_ddeMode; } }

        string IBDAMsDeviceInfo.DecisionEngineVersion { get { return m_ddeVersion; } }

        double IBDAMsDeviceInfo.DualGainRatio { get { return m_dualGainRatio; } }

        TofMsProcessingMode IBDAMsDeviceInfo.MsProcessingMode { get { return m_msProcessingMode; } }

        int IBDAMsDeviceInfo.NominalMassResolution { get { return m_nominalMassResolution; } }

        double IBDAMsDeviceInfo.PreampOffsetHighGain { get { return m_preampOffsetHighGain; } }

        double IBDAMsDeviceInfo.PreampOffsetLowGain { get { return m_preampOffsetLowGain; } }

        double IBDAMsDeviceInfo.TuneMassRangeMax { get { return m_tuneMassRangeMax; } }

        double IBDAMsDeviceInfo.TuneMassRangeMin { get { return m_tuneMassRangeMin; } }

        string IBDAMsDeviceInfo2.TuneFile { get { return m_tuneFile; } }

        #endregion

        #region IBDAMsDeviceInfoDisplayNames

        /// <summary>
        /// Apart from the device type, each display name stays null until a matching parameter row
        /// with a non-null value has been read.
        /// </summary>
        string IBDAMsDeviceInfoDisplayNames.DeviceType { get { return m_dn_deviceType; } }

        string IBDAMsDeviceInfoDisplayNames.BaseAdcInterval { get { return m_dn_baseAdcInterval; } }

        string IBDAMsDeviceInfoDisplayNames.DriverVersion { get { return m_dn_driverVersion; } }

        string IBDAMsDeviceInfoDisplayNames.FirmwareVersion { get { return m_dn_firmwareVersion; } }

        string IBDAMsDeviceInfoDisplayNames.DecisionEngineMode { get { return m_dn_ddeMode; } }

        string IBDAMsDeviceInfoDisplayNames.DecisionEngineVersion { get { return m_dn_ddeVersion; } }

        string IBDAMsDeviceInfoDisplayNames.DualGainRatio { get { return m_dn_dualGainRatio; } }

        string IBDAMsDeviceInfoDisplayNames.MsProcessingMode { get { return m_dn_msProcessingMode; } }

        string IBDAMsDeviceInfoDisplayNames.NominalMassResolution { get { return m_dn_nominalMassResolution; } }

        string IBDAMsDeviceInfoDisplayNames.PreampOffsetHighGain { get { return m_dn_preampOffsetHighGain; } }

        string IBDAMsDeviceInfoDisplayNames.PreampOffsetLowGain { get { return m_dn_preampOffsetLowGain; } }

        string IBDAMsDeviceInfoDisplayNames.TuneMassRangeMax { get { return m_dn_tuneMassRangeMax; } }

        string IBDAMsDeviceInfoDisplayNames.TuneMassRangeMin { get { return m_dn_tuneMassRangeMin; } }

        string IBDAMsDeviceInfoDisplayNames.TuneFile { get { return m_dn_tuneFile; } }

        #endregion

        /// <summary>
        /// Filled from the device table in GetMsDeviceInfo; it decides whether the configuration
        /// parameters are read at all.
        /// </summary>
        DeviceType m_deviceType;

        /// <summary>
        /// Stays NaN unless a BASEADCINTERVAL parameter row with a value is found.
        /// </summary>
        float m_baseAdcInterval;

        /// <summary>
        /// The driver and firmware versions come from the device table; the remaining fields in
        /// this group come from the configuration Parameter table.
        /// </summary>
        string m_driverVersion;
        double m_dualGainRatio;
        string m_firmwareVersion;
        TofMsProcessingMode m_msProcessingMode;
        int m_nominalMassResolution;
        double m_preampOffsetHighGain;
        double m_preampOffsetLowGain;
        double m_tuneMassRangeMax;
        double m_tuneMassRangeMin;
        string m_tuneFile;

        /// <summary>
        /// Set only when the device is TandemTof.
        /// </summary>
        int m_ddeMode;
        string m_ddeVersion;

        // Display name of parameters  
        string m_dn_deviceType; 
        /// <summary>
        /// Each holds the DisplayName text of the parameter row that supplied the matching value,
        /// or the device-name-based text for the driver and firmware versions.
        /// </summary>
        string m_dn_baseAdcInterval;
        string m_dn_driverVersion;
        string m_dn_dualGainRatio;
        string m_dn_firmwareVersion;
        string m_dn_msProcessingMode;
        string m_dn_nominalMassResolution;
        string m_dn_preampOffsetHighGain;
        string m_dn_preampOffsetLowGain;
        string m_dn_tuneMassRangeMax;
        string m_dn_tuneMassRangeMin;
        string m_dn_tuneFile;
        string m_dn_ddeMode;
        string m_dn_ddeVersion;

        /// <summary>
        /// A private lock object, one per instance, so Read calls on separate readers do not block
        /// one another.
        /// </summary>
        object m_lockObj = new object();
    }
}
