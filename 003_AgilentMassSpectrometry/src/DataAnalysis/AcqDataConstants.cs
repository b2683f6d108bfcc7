namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Options to use to Clear MS data, Bin & Xml file.
    /// </summary>
    public enum AcqDataClearOptions
    {
        /// <summary>
        /// Keep the Ms and Xml files.
        /// </summary>
        ClearNothing,
        /// <summary>
        /// Clear MS data, keep Bin & Xml file.
        /// </summary>
        ClearMsOnly,
        /// <summary>
        /// Clear both MS data and Bin & Xml file.
        /// </summary>
        ClearAll
    }

    /// <summary>
    /// Names of the sections of the AcqTimeShift indexing file.
    /// </summary>
    internal static class AcqTimeShiftFileConstants
    {
        /// <summary>
        /// These strings are XML names matched exactly, so renaming one breaks reading of existing
        /// files.
        /// </summary>
        public const string Contents = "Contents";
        public const string Version = "Version";
        public const string ModelType = "ModelType";
        public const string ModelRangeMin = "ModelRangeMin";
        public const string ModelRangeMax = "ModelRangeMax";
        public const string Coefficients = "Coefficients";
        /// <summary>
        /// The element named "n" holds the coefficient count, so a reader can size its array before
        /// reading the values.
        /// </summary>
        public const string NCoeffs = "n";
        /// <summary>
        /// Each coefficient name is this prefix with a suffix appended.
        /// </summary>
        public const string CoefficientPfx = "C_";
    }
}
