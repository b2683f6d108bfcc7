// Stand-in for the vendor's RLZ compression library: reading RLZ-byte data.
using System;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry
{
    public static class RlzUtilities
    {
        /// <summary>
        /// Iterates the RLZ-byte data that starts at data[offset] and runs to the end of data (the
        /// layout is in RlzByteCompression); firstBin is the bin of its first value.
        /// </summary>
        public static IRlzArrayIterator RlzIterator(int firstBin, byte[] data, int offset)
        {
            if (RlzScheme(data, offset) != (int)CompressionScheme.RlzByte)
            {
                throw new InvalidDataException("Data is not RLZ-byte encoded");
            }
            int[] words = new int[(data.Length - offset) / 4];
            Buffer.BlockCopy(data, offset, words, 0, words.Length * 4);
            return new RlzIntIterator(2, firstBin, words);
        }

        /// <summary>
        /// The compression scheme of the RLZ data at data[offset]: RlzByte when its header word
        /// carries the RLZ mark, else -1.
        /// </summary>
        public static int RlzScheme(byte[] data, int offset)
        {
            if (data == null || data.Length < offset + 4)
            {
                return -1;
            }
            int header = BitConverter.ToInt32(data, offset);
            return ((uint)header >> 28) == 0xA ? (int)CompressionScheme.RlzByte : -1;
        }
    }
}
