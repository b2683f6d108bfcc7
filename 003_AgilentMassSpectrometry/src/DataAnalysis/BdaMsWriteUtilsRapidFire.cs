/*
 * Converts a data array into a new array whose element type matches a requested file value type,
 * overriding the base utility's conversion. Each branch copies element by element through Convert,
 * so the input may hold any numeric element type. A type outside the five listed cases returns the
 * input array as it is.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal class BdaMsWriteUtilsRapidFire : BdaMsWriteUtils
    {
        public BdaMsWriteUtilsRapidFire()
        {

        }

        /// <summary>
        /// Returns a new typed array of the same length for float, double, 16-, 32- and 64-bit
        /// integer targets, so the caller's array is not modified.
        /// </summary>
        protected override Array GetDataArrayForFileDataValueType(object dataArray, DataFileValueDataType dataType)
        {
            Array result = dataArray as Array;
            switch (dataType)
            {
                case DataFileValueDataType.IEEE4ByteFloat:
                    float[] floatArray = new float[result.Length];
                    for (int i = 0; i < result.Length; ++i)
                    {
                        floatArray[i] = Convert.ToSingle(result.GetValue(i));
                    }
                    result = floatArray;
                    break;
                case DataFileValueDataType.IEEE8ByteFloat:
                    double[] doubleArray = new double[result.Length];
                    for (int i = 0; i < result.Length; ++i)
                    {
                        doubleArray[i] = Convert.ToDouble(result.GetValue(i));
                    }
                    result = doubleArray;
                    break;
                // Integer targets go through Convert, which rounds fractional values to the
                // nearest even integer (2.5 becomes 2) and throws OverflowException when a value
                // does not fit, e.g. 40000 into a short.
                case DataFileValueDataType.TwoByteInteger:
                    short[] shortArray = new short[result.Length];
                    for (int i = 0; i < result.Length; ++i)
                    {
                        shortArray[i] = Convert.ToInt16(result.GetValue(i));
                    }
                    result = shortArray;
                    break;
                case DataFileValueDataType.FourByteInteger:
                    int[] intArray = new int[result.Length];
                    for (int i = 0; i < result.Length; ++i)
                    {
                        intArray[i] = Convert.ToInt32(result.GetValue(i));
                    }
                    result = intArray;
                    break;
                case DataFileValueDataType.EightByteInteger:
                    long[] longArray = new long[result.Length];
                    for (int i = 0; i < result.Length; ++i)
                    {
                        longArray[i] = Convert.ToInt64(result.GetValue(i));
                    }
                    result = longArray;
                    break;
            }
            return result;
        }

    }
}
