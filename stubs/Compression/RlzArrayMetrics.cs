// Stand-in for the vendor's RLZ compression library: the metrics of one compressed array.
namespace Agilent.MassSpectrometry
{
    /// <summary>
    /// Bins are absolute (FirstBin is the bin of the array's first value); -1 marks a bin that
    /// is unknown or absent (an empty array). NumCompactedBytes is the size of the RLZ bytes.
    /// </summary>
    public class RlzArrayMetrics
    {
        public RlzArrayMetrics()
            : this(0, -1, -1, 0, -1, 0, 0, 0, 0)
        {
        }

        public RlzArrayMetrics(RlzArrayMetrics src)
            : this(src.FirstBin, src.FirstNzBin, src.LastNzBin, src.MaxValue, src.MaxValueBin,
                   src.NumCompactedBytes, src.NumNzValues, src.NumValues, src.Tic)
        {
        }

        public RlzArrayMetrics(int firstBin, int firstNzBin, int lastNzBin, int maxValue, int maxValueBin,
                               int numCompactedBytes, int numNzValues, int numValues, int tic)
        {
            FirstBin = firstBin;
            FirstNzBin = firstNzBin;
            LastNzBin = lastNzBin;
            MaxValue = maxValue;
            MaxValueBin = maxValueBin;
            NumCompactedBytes = numCompactedBytes;
            NumNzValues = numNzValues;
            NumValues = numValues;
            Tic = tic;
        }

        public int FirstBin { get; set; }
        public int FirstNzBin { get; set; }
        public int LastNzBin { get; set; }
        public int MaxValue { get; set; }
        public int MaxValueBin { get; set; }
        public int NumCompactedBytes { get; set; }
        public int NumNzValues { get; set; }
        public int NumValues { get; set; }
        public int Tic { get; set; }
    }
}
