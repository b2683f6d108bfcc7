namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Constants used when rounding data values
    /// </summary>
    public static class DataRoundingConstants
    {
        /// <summary>
        /// Number of digits used to round quad MRM values
        /// </summary>
        public const int ROUND_QUAD_MRM_DIGITS = 10;
    }
}
