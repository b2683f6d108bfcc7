/*
 * Holds the string keys for a device's actuals: the device-level entries, the Actuals group and
 * its type, and the fields describing each single Actual. Code can refer to these shared constants
 * instead of repeating the literals.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public static class ActualsConstants
    {
        public const string DeviceMethod = "DeviceMethod";
        /// <summary>
        /// The stored spelling is "DeviceID" with a capital ID, not the member name's casing.
        /// </summary>
        public const string DeviceId = "DeviceID";
        public const string DeviceType = "DeviceType";

        public const string Actuals = "Actuals";
        /// <summary>
        /// The key is the bare "Type", not "ActualsType".
        /// </summary>
        public const string ActualsType = "Type";        

        public const string Actual = "Actual";
        public const string ActualId = "ActualID";
        public const string DisplayName = "DisplayName";
        public const string DataType = "DataType";
        public const string DisplayFormat = "DisplayFormat";
        public const string DisplayEffects = "DisplayEffects";
        public const string DisplayDigits = "DisplayDigits";
        public const string Unit = "Unit";
        public const string Category = "Category";
    
    }
}
