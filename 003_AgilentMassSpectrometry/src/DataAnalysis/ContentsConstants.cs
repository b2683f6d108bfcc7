using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Constants for contents
    /// </summary>
    public static class ContentsConstants
    {
        /// <summary>
        /// Contents tag
        /// </summary>
        public const string Contents = "Contents";

        /// <summary>
        /// The version
        /// </summary>
        public const string Version = "Version";

        /// <summary>
        /// The acq software version
        /// </summary>
        public const string AcqSoftwareVersion = "AcqSoftwareVersion";

        /// <summary>
        /// The status
        /// </summary>
        public const string AcqStatus = "AcqStatus";

        /// <summary>
        /// The acquired time
        /// </summary>
        public const string AcquiredTime = "AcquiredTime";

        /// <summary>
        /// The name of the instrument
        /// </summary>
        public const string InstrumentName = "InstrumentName";

        /// <summary>
        /// the locked mode
        /// </summary>
        public const string LockedMode = "LockedMode";

        /// <summary>
        /// Method Run or Session
        /// </summary>
        public const string MeasurementType = "MeasurementType";

        /// <summary>
        /// ChromSep (LC,GC,CE)
        /// </summary>
        public const string SeparationTechnique = "SeparationTechnique";
    }
}
