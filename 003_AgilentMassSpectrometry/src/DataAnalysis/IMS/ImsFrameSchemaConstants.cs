/*
 * Lists the field names of a frame record. Every value except FrameRecordType matches the name of
 * an ImsFrameField member, so a name can be mapped to that enum by name; the enum has no
 * FrameRecordType and has FrameRecordStart instead. TimeSegmentId here ends in a lowercase "Id",
 * while TimeSegmentConstants spells it "TimeSegmentID".
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    public static class ImsFrameSchemaConstants
    {
        public const string FrameRecordType = "FrameRecordType";
        public const string FrameId = "FrameId";
        public const string FrameMethodId = "FrameMethodId";
        public const string TimeSegmentId = "TimeSegmentId";
        public const string ActualsOffset = "ActualsOffset";
        public const string CycleNumber = "CycleNumber";
        public const string FirstNonzeroDriftBin = "FirstNonzeroDriftBin";
        public const string FragClass = "FragClass";
        public const string FragEnergy = "FragEnergy";
        public const string FrameBaseAbund = "FrameBaseAbund";
        public const string FrameBaseDriftBin = "FrameBaseDriftBin";
        public const string FrameBaseMsBin = "FrameBaseMsBin";
        public const string FrameScanTime = "FrameScanTime";
        public const string FrameSpecAbundLimit = "FrameSpecAbundLimit";
        public const string FrameTic = "FrameTic";
        public const string ImsField = "ImsField";
        public const string ImsPressure = "ImsPressure";
        public const string ImsTrapPressure = "ImsTrapPressure";
        public const string ImsTemperature = "ImsTemperature";
        public const string ImsTrapTime = "ImsTrapTime";
        public const string IsolationEndMz = "IsolationEndMz";
        public const string IsolationMz = "IsolationMz";
        public const string IsolationStartMz = "IsolationStartMz";
        public const string IsolationZ = "IsolationZ";
        public const string LastNonzeroDriftBin = "LastNonzeroDriftBin";
        public const string MassCalOffset = "MassCalOffset";
        public const string NumTransients = "NumTransients";
        /// <summary>
        /// The six Unknown names are listed alphabetically here, while ImsFrameField orders them
        /// Byte, Short, Int, Long, Float, Double; order has no effect in this class, but in the
        /// enum it sets the numbers.
        /// </summary>
        public const string UnknownByte = "UnknownByte";
        public const string UnknownDouble = "UnknownDouble";
        public const string UnknownFloat = "UnknownFloat";
        public const string UnknownInt = "UnknownInt";
        public const string UnknownLong = "UnknownLong";
        public const string UnknownShort = "UnknownShort";
    }
}
