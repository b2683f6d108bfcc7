/*
 * Collects the string names used for frame-method settings. Each const is compiled into the code
 * that uses it, so changing a value here reaches only callers rebuilt against it. Most values
 * equal their member names; the exceptions are noted where they occur. The strings FragEnergy,
 * FrameSpecAbundLimit, ImsField, ImsTrapTime and NumTransients also appear in
 * ImsFrameSchemaConstants, each scoped by its own class.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    public static class ImsFrameMethConstants
    {
        public const string FileVersion = "FileVersion";

        public const string FrameMethodGroup = "FrameMethods";
        public const string FrameMethod = "FrameMethod";
        public const string FrameMethId = "FrameMethId";
        public const string DefMassCalId = "DefMassCalId";
        public const string DetectorGainDeltaTo = "DetectorGainDeltaTo";
        public const string DetectorGainMode = "DetectorGainMode";
        public const string DetectorGainRatio = "DetectorGainRatio";
        public const string FragEnergy = "FragEnergy";
        public const string FragEnergyMode = "FragEnergyMode";
        public const string FragEnergySegments = "FragEnergySegments";
        /// <summary>
        /// The three FragEnergySegment constants have short values that differ from their names
        /// ("EndPoint", "db", "e"), so search stored text by value, not by member name.
        /// </summary>
        public const string FragEnergySegmentPoint = "EndPoint";
        public const string FragEnergySegmentDriftBin = "db";
        public const string FragEnergySegmentFragEnergy = "e";
        public const string FragOpMode = "FragOpMode";
        public const string FrameDtPeriod = "FrameDtPeriod";
        public const string FrameMsXPeriod = "FrameMsXPeriod";
        public const string FrameSpecAbundLimit = "FrameSpecAbundLimit";
        public const string FrameSpecFmtId = "FrameSpecFmtId";
        public const string FrameType = "FrameType";
        public const string ImsField = "ImsField";
        public const string ImsGas = "ImsGas";
        public const string ImsGateMode = "ImsGateMode";
        public const string ImsGateOpenTime = "ImsGateOpenTime";
        public const string ImsMuxProcessing = "ImsMuxProcessing";
        public const string ImsMuxSequence = "ImsMuxSequence";
        public const string ImsTrapMode = "ImsTrapMode";
        public const string ImsTrapTime = "ImsTrapTime";
        public const string IonizationMode = "IonizationMode";
        public const string IonPolarity = "IonPolarity";
        public const string MaxMsBin = "MaxMsBin";
        public const string MaxMsPerFrame = "MaxMsPerFrame";
        public const string MinMsBin = "MinMsBin";
        public const string NumActuals = "NumActuals";
        public const string NumTransients = "NumTransients";
        public const string Threshold = "Threshold";
        /// <summary>
        /// Each _Pre constant pairs with the Tfs constant above it and holds the same name with Tms
        /// in place of Tfs; TfsPeakFmtId and TfsProfileFmtId also differ from their values, which
        /// spell out SpecFormatId.
        /// </summary>
        public const string TfsPeakFmtId = "TfsPeakSpecFormatId";
        public const string TfsPeakFmtId_Pre = "TmsPeakSpecFormatId";
        public const string TfsProfileFmtId = "TfsProfileSpecFormatId";
        public const string TfsProfileFmtId_Pre = "TmsProfileSpecFormatId";
        public const string TfsStorageMode = "TfsStorageMode";
        public const string TfsStorageMode_Pre = "TmsStorageMode";
    }
}
