/*
 * Stores a spectrum or trace as double x values with float y values of a given DataValueType, plus
 * extra float arrays keyed by type, and can trim the data to one or several inclusive x ranges.
 */
using System;
using System.Collections.Generic;
using Agilent.MassSpectrometry;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal interface IRawData : ICloneable
    {
        void GetXYData(out double[] arrayX, out float[] arrayY, out DataValueType yType);
        float[] GetNonXYArray(DataValueType yType);
        void SetNonXYData(Dictionary<DataValueType, float[]> arrayList);
        void SetXYData(double[] arrayX, float[] arrayY, DataValueType yType);
        void SetXYData(List<double> arrayX, List<float> arrayY, DataValueType yType);
        void TrimXYData(IRange inclusiveXRange);
        void TrimXYData(IRange[] inclusiveXRanges, bool addBoundingZeroes);
        double[] XArray
        {
            get;
            set;
        }
        float[] YArray
        {
            get; 
        }
        DataValueType GetYType
        {
            get;
        }
        int Count
        { 
            get; 
        }
        void Clear();
        /// <summary>
        /// This typed Clone hides ICloneable.Clone, so an implementer must still provide object
        /// Clone, usually as an explicit implementation.
        /// </summary>
        IRawData Clone();
    }
}
