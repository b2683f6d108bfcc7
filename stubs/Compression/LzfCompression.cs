// Stand-in for the vendor's LZF compression library: an LZF compressor (the public-domain LZF
// block format: no header, the uncompressed size is kept by the caller).
using System;

namespace Agilent.MassSpectrometry
{
    /// <summary>
    /// LZF blocks: a control byte below 32 is followed by (control + 1) literal bytes; otherwise
    /// its top 3 bits hold the match length - 2 (7 = one more byte follows holding the rest) and
    /// its low 5 bits with the next byte the distance - 1 back into the output.
    /// </summary>
    public class LzfCompression
    {
        private const int HashBits = 14;
        private const int MaxDistance = 1 << 13;
        private const int MaxMatch = 7 + 255 + 2;
        private const int MaxLiterals = 32;

        /// <summary>
        /// Compresses input[0..inputLength) into output and returns the number of bytes written.
        /// Throws if output is too small.
        /// </summary>
        public int CompressToBuffer(byte[] input, int inputLength, byte[] output)
        {
            int[] lastPos = new int[1 << HashBits];
            for (int i = 0; i < lastPos.Length; i++)
            {
                lastPos[i] = -1;
            }
            int ip = 0;
            int op = 0;
            int litStart = 0;
            while (ip + 2 < inputLength)
            {
                int h = (int)((uint)((input[ip] << 16) | (input[ip + 1] << 8) | input[ip + 2]) * 2654435761u >> (32 - HashBits));
                int r = lastPos[h];
                lastPos[h] = ip;
                int distance = ip - r - 1;
                if (r < 0 || distance >= MaxDistance || input[r] != input[ip] || input[r + 1] != input[ip + 1] || input[r + 2] != input[ip + 2])
                {
                    ip++;
                    continue;
                }
                int maxLen = Math.Min(MaxMatch, inputLength - ip);
                int len = 3;
                while (len < maxLen && input[r + len] == input[ip + len])
                {
                    len++;
                }
                op = PutLiterals(input, litStart, ip, output, op);
                int lenCode = len - 2;
                Reserve(output, op, lenCode < 7 ? 2 : 3);
                if (lenCode < 7)
                {
                    output[op++] = (byte)((lenCode << 5) | (distance >> 8));
                }
                else
                {
                    output[op++] = (byte)((7 << 5) | (distance >> 8));
                    output[op++] = (byte)(lenCode - 7);
                }
                output[op++] = (byte)distance;
                ip += len;
                litStart = ip;
            }
            return PutLiterals(input, litStart, inputLength, output, op);
        }

        private static int PutLiterals(byte[] input, int start, int end, byte[] output, int op)
        {
            while (start < end)
            {
                int count = Math.Min(MaxLiterals, end - start);
                Reserve(output, op, count + 1);
                output[op++] = (byte)(count - 1);
                Buffer.BlockCopy(input, start, output, op, count);
                op += count;
                start += count;
            }
            return op;
        }

        private static void Reserve(byte[] output, int op, int count)
        {
            if (op + count > output.Length)
            {
                throw new ArgumentException("LZF output buffer is too small");
            }
        }
    }
}
