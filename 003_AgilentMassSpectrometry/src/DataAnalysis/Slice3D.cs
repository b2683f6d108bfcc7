/*
 * Holds a 3D IMS slice as a sparse set of per-bin spectra: each x bin index from 0 to the
 * constructor's maxIterIdx may have a run-length iterator and its metrics. SetIteratorData maps
 * each bin index to a position in two parallel lists. SpecIterator and SpecMetrics read back
 * through that map and return null for bins never set. The remaining descriptive data is set
 * through write-only public properties and read through explicit IIms3DSlice getters.
 */
using System;
using System.Collections.Generic;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    // -----------------------------------------------------------------------
    internal class Slice3D : IIms3DSlice
    {
        private IIms3DSliceBookmark m_bookmark;
        private int[] m_histogram;
        private int m_maxIterIdx;
        private IImsFileInfo m_fileInfo;
        private IImsFrameInfo m_frameInfo;
        private IDoubleRange m_abundRange;
        /// <summary>
        /// Maps a bin index to its position in m_iterList and m_metricList. The two lists stay the
        /// same length and share positions because SetIteratorData always writes both together.
        /// </summary>
        private Dictionary<int, int> m_binToListIdx;
        private List<IRlzArrayIterator> m_iterList;
        private List<RlzArrayMetricsL> m_metricList;
        private List<IImsFrameCycleInfo> m_frameCycleList;

        public Slice3D(int maxIterIdx)
        {
            m_abundRange = null;
            m_bookmark = null;
            m_histogram = null;
            m_maxIterIdx = maxIterIdx;
            m_fileInfo = null;
            m_frameInfo = null;
            m_binToListIdx = new Dictionary<int, int>();
            m_iterList = new List<IRlzArrayIterator>();
            m_metricList = new List<RlzArrayMetricsL>();
            // Unlike the other collections, the frame-cycle list starts null until a caller
            // assigns one.
            m_frameCycleList = null;
        }


        public int[] AbundanceHistogram { set { m_histogram = value; } }

        public IDoubleRange AbundanceRange { set { m_abundRange = value; } }

        public IIms3DSliceBookmark Bookmark { set { m_bookmark = value; } }

        public List<IImsFrameCycleInfo> FrameCycleList { set { m_frameCycleList = value; } }

        public IImsFileInfo ImsFileInfo { set { m_fileInfo = value; } }

        public IImsFrameInfo ImsFrameInfo { set { m_frameInfo = value; } }

        public void SetIteratorData(int idx, IRlzArrayIterator iter, RlzArrayMetricsL metrics)
        {
            // Both ends are inclusive. With maxIterIdx 10, indexes 0 through 10 are accepted and
            // 11 throws.
            if  ((idx < 0) || (idx > m_maxIterIdx) )
            {
                throw new IndexOutOfRangeException("Index not within specified range");
            }

            Int32 listIdx = 0;
            // A bin that was already set keeps its list position, and its iterator and metrics are
            // overwritten in place.
            if( m_binToListIdx.ContainsKey(idx) )
            {
                listIdx = m_binToListIdx[idx];
                m_iterList[listIdx] = iter;
                m_metricList[listIdx] = metrics;
            }
            else
            {
                // A new bin is appended at the end. For example, setting bin 7 then bin 2 puts
                // them at positions 0 and 1, and setting bin 7 again later overwrites position 0.
                listIdx = m_iterList.Count;
                m_binToListIdx.Add(idx, listIdx);
                m_iterList.Add(iter);
                m_metricList.Add(metrics);
            }
        }
        int[] IIms3DSlice.AbundanceHistogram { get { return m_histogram; } }

        IDoubleRange IIms3DSlice.AbundanceRange { get { return m_abundRange; } }

        IIms3DSliceBookmark IIms3DSlice.Bookmark { get { return m_bookmark; } }

        List<IImsFrameCycleInfo> IIms3DSlice.FrameCycleList { get { return m_frameCycleList; } }

        IImsFileInfo IIms3DSlice.ImsFileInfo { get { return m_fileInfo; } }

        IImsFrameInfo IIms3DSlice.ImsFrameInfo { get { return m_frameInfo; } }

        /// <summary>
        /// Returns the constructor's maxIterIdx. Since that index is itself accepted by
        /// SetIteratorData, the count may be one less than the number of usable bins.
        /// </summary>
        Int32 IIms3DSlice.XBinCount { get { return m_maxIterIdx; } }

        IRlzArrayIterator IIms3DSlice.SpecIterator(int xIdx)
        {
            if (m_binToListIdx.ContainsKey(xIdx))
            {
                return m_iterList[m_binToListIdx[xIdx]];
            }
            else return null;
        }

        /// <summary>
        /// Metrics are stored as RlzArrayMetricsL but returned as the base type; a caller needing
        /// the 64-bit Tic must downcast.
        /// </summary>
        RlzArrayMetrics IIms3DSlice.SpecMetrics(int xIdx)
        {
            if (m_binToListIdx.ContainsKey(xIdx))
            {
                return m_metricList[m_binToListIdx[xIdx]];
            }
            else return null;
        }


        /// <summary>
        /// Both Get2DSlice overloads throw NotSupportedException for every argument.
        /// </summary>
        IIms2DSlice IIms3DSlice.Get2DSlice(ImsDimension resultXDimension, IGraphics2DRegion[] selectionRegions, bool includeDataInsideRegions, AbundanceMeasure abundMeasure, IMidacMsFilters dataFilters)
        {
            throw new NotSupportedException();
        }

        IIms2DSlice IIms3DSlice.Get2DSlice(ImsDimension resultXDimension, IDoubleRange[] orthoRange, bool includeDataInsideRegions, AbundanceMeasure abundMeasure, IMidacMsFilters dataFilters)
        {
            throw new NotSupportedException();
        }
    }
}
