// Stand-in for the vendor's RLZ compression library: the RLZ-byte encoder.
using System;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry
{
    /// <summary>
    /// RLZ-byte form: the int-array RLZ form (see RlzIntIterator) stored word by word as Int32 in
    /// the machine's byte order (little-endian), as BitConverter reads it: word 0 = 0xA0000000 |
    /// number of values, word 1 = minus the leading zero count, then each nonzero value as itself
    /// and each run of n zeros as -n. Trailing zeros are not stored; an all-zero array is the
    /// header word alone. Values of 0 or less count as zeros; Tic stops at int.MaxValue. The bin
    /// of the first value is not stored: the reader passes it to RlzIterator.
    /// </summary>
    public class RlzByteCompression
    {
        public RlzArrayMetrics Compress(int firstBin, int[] values, out byte[] rlzBytes)
        {
            RlzArrayMetrics metrics = new RlzArrayMetrics();
            metrics.FirstBin = firstBin;
            metrics.NumValues = values.Length;
            List<int> words = new List<int>();
            words.Add(RlzIntIterator.HeaderMark | (values.Length & 0x0fffffff));
            long tic = 0;
            int zeros = 0;
            for (int i = 0; i < values.Length; i++)
            {
                int value = values[i];
                if (value <= 0)
                {
                    zeros++;
                    continue;
                }
                if (zeros > 0 || words.Count == 1)
                {
                    words.Add(-zeros);
                }
                zeros = 0;
                words.Add(value);
                int bin = firstBin + i;
                if (metrics.FirstNzBin < 0)
                {
                    metrics.FirstNzBin = bin;
                }
                metrics.LastNzBin = bin;
                if (value > metrics.MaxValue)
                {
                    metrics.MaxValue = value;
                    metrics.MaxValueBin = bin;
                }
                metrics.NumNzValues++;
                tic += value;
            }
            metrics.Tic = (int)Math.Min(tic, int.MaxValue);
            rlzBytes = new byte[words.Count * 4];
            Buffer.BlockCopy(words.ToArray(), 0, rlzBytes, 0, rlzBytes.Length);
            metrics.NumCompactedBytes = rlzBytes.Length;
            return metrics;
        }
    }
}
