namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// How the chromatogram log writes a range: in one field of the key hashed into the file name,
    /// and as two columns (start, end) of the CSV file; "none" when there is no range.
    /// </summary>
    public static partial class BdaRegressionTest
    {
        private static string RangeString(IRange range)
        {
            return range == null ? "none" : string.Format("{0:F7}~{1:F7}", range.Start, range.End);
        }

        private static string RangeCsvString(IRange range)
        {
            return range == null ? "none" : string.Format("{0:F7},{1:F7}", range.Start, range.End);
        }
    }
}
