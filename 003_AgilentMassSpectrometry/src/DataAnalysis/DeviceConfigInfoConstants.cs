namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Constant for device config information (qDADeviceConfigInfo)
    /// </summary>
    public static class DeviceConfigInfoConstants
    {
        /// <summary>
        /// Constant for the SYSTEM BASEADCINTERVAL Resource
        /// </summary>
        public const string SysName_BaseAdcInterval = "BASEADCINTERVAL";

        /// <summary>
        /// Constant for the SYSTEM DDEMODE Resource
        /// </summary>
        public const string SysName_DDEMode = "DDEMODE";

        /// <summary>
        /// Constant for the SYSTEM DDEVERSION Resource
        /// </summary>
        public const string SysName_DDEVersion = "DDEVERSION";

        /// <summary>
        /// Constant for the SYSTEM DUALGAINRATIO Resource
        /// </summary>
        public const string SysName_DualGainRatio = "DUALGAINRATIO";

        /// <summary>
        /// Constant for the SYSTEM MSPROCESSINGMODE Resource
        /// </summary>
        public const string SysName_MsProcessingMode = "MSPROCESSINGMODE";

        /// <summary>
        /// Constant for the SYSTEM NOMINALMASSRESOLUTION Resource
        /// </summary>
        public const string SysName_NominalMassResolution = "NOMINALMASSRESOLUTION";

        /// <summary>
        /// Constant for the SYSTEM PREAMPOFFSETHIGAIN Resource
        /// </summary>
        public const string SysName_PreampOffsetHighGain = "PREAMPOFFSETHIGAIN";

        /// <summary>
        /// Constant for the SYSTEM PREAMPOFFSETLOWGAIN Resource
        /// </summary>
        public const string SysName_PreampOffsetLowGain = "PREAMPOFFSETLOWGAIN";

        /// <summary>
        /// Constant for the SYSTEM TUNEMASSRANGEMAX Resource
        /// </summary>
        public const string SysName_TuneMassRangeMax = "TUNEMASSRANGEMAX";

        /// <summary>
        /// Constant for the SYSTEM TUNEMASSRANGEMIN Resource
        /// </summary>
        public const string SysName_TuneMassRangeMin = "TUNEMASSRANGEMIN";

        /// <summary>
        /// Constant for the SYSTEM TUNEFILE Resource
        /// </summary>
        public const string SysName_TuneFile = "TUNEFILE";

        /// <summary>
        /// Constant for the Table TagName
        /// </summary>
        public const string Table_Parameters = "Parameter";

        /// <summary>
        /// Constant for the DeviceID Column Name
        /// </summary>
        public const string Col_DeviceId = "DeviceID";

        /// <summary>
        /// Constant for the ResourceName Column Name
        /// </summary>
        public const string Col_ResourceName = "ResourceName";

        /// <summary>
        /// Constant for the ResourceID Column Name
        /// </summary>
        public const string Col_ResourceId = "ResourceID";

        /// <summary>
        /// Constant for the Value Column Name
        /// </summary>
        public const string Col_Value = "Value";

        /// <summary>
        /// Constant for the DisplayName Column Name
        /// </summary>
        public const string Col_DisplayName = "DisplayName";

        /// <summary>
        /// Constant for the Units Column Name
        /// </summary>
        public const string Col_Units = "Units";
    }
}
