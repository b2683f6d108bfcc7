/*
 * Extends RlzArrayMetrics with a 64-bit total abundance (TIC). The base class's int Tic is kept in
 * step but clamped to int.MaxValue when the total does not fit. The value constructor and the Tic
 * setter both maintain that pairing, while the long Tic property hides the base one for callers
 * holding this type.
 */
namespace Agilent.MassSpectrometry
{
    // -------------------------------------------------------------------------
    public class RlzArrayMetricsL : RlzArrayMetrics
    {
        private long m_tic; 

        // -------------------------------------------------------------------------
        public RlzArrayMetricsL()
        {
            m_tic = 0;
            return;
        }

        public RlzArrayMetricsL(RlzArrayMetricsL src)
            : base(src)
        {
            m_tic = src.m_tic;
        }
        public RlzArrayMetricsL( RlzArrayMetrics src)
            : base(src)
        {
            // When built from a plain RlzArrayMetrics, the 64-bit total starts from the source's
            // int Tic, so it can never exceed int.MaxValue.
            m_tic = base.Tic;
        }
        public RlzArrayMetricsL(
            int firstBin,
            int firstNzBin,
            int lastNzBin,
            int maxValue,
            int maxValueBin,
            int numCompactedBytes,
            int numNzValues,
            int numValues,
            long  tic)
            : base(
                firstBin, firstNzBin, lastNzBin, maxValue, maxValueBin, numCompactedBytes, numNzValues, numValues,
                (int) tic)
        {
            m_tic = tic;
            // The base constructor received (int)tic, which wraps for large totals. For example,
            // 3,000,000,000 is first cast to a negative int and then reset here to 2147483647.
            if (tic >= int.MaxValue)
            {
              // The base class Tic cannot hold values this large; clamp it to int.MaxValue.
              base.Tic = int.MaxValue;
            }
        }
        public long Tic
        { 
          get { return m_tic; }
          set
          {
            m_tic = value;
            // Values below Int32.MaxValue pass through unchanged, and anything larger sets the
            // base Tic to Int32.MaxValue.
            if (value < System.Int32.MaxValue)
            {
              base.Tic = (int)value;
            }
            else
            {
              base.Tic = System.Int32.MaxValue;
            }
          }
        } 
    }
}
