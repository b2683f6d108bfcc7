/*
 * Holds one 2D IMS slice result: a low pair and a high-fragmentation pair of x/y arrays, an
 * abundance histogram, frame numbers, file info and the bookmark it came from. A builder fills it
 * through write-only public setters and SetData. Readers see it only through explicit IIms2DSlice
 * getters. Clone goes through the copy constructor.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    // -----------------------------------------------------------------------
    internal class Slice2D : IIms2DSlice
    {
        private int[] m_histogram;
        private int[] m_frameNumbers;
        private IImsFileInfo m_imsFileInfo;
        private IIms2DSliceBookmark m_bookmark;
        private double[] m_xArrayLownly;
        private float[] m_yArrayLownly;
        private double[] m_xArrayHigh;
        private float[] m_yArrayHigh;

        public Slice2D()
        {
            Init();
        }
        public Slice2D(Slice2D src)
        {
            Init();
            // Each source field is copied only when it is non-null. Init has already left the rest
            // null, so a partially filled slice clones to an equally partial one.
            if (src.m_histogram != null)
            {
                // Array.Clone makes a shallow copy. For int, double and float arrays that copies
                // the element values, so later edits to the copy's arrays do not reach the source.
                m_histogram = (int[]) src.m_histogram.Clone();
            }
            if (src.m_frameNumbers != null)
            {
                m_frameNumbers = (int[]) src.m_frameNumbers.Clone();
            }
            if (src.m_imsFileInfo != null)
            {
                m_imsFileInfo = src.m_imsFileInfo.Clone();
            }
            if (src.m_bookmark != null)
            {
                m_bookmark = src.m_bookmark.Clone();
            }
            if (src.m_xArrayLownly != null)
            {
                m_xArrayLownly = (double[]) src.m_xArrayLownly.Clone();
            }
            if (src.m_xArrayHigh != null)
            {
                m_xArrayHigh = (double[])src.m_xArrayHigh.Clone();
            }
            if (src.m_yArrayLownly != null)
            {
                m_yArrayLownly = (float[]) src.m_yArrayLownly.Clone();
            }
            if (src.m_yArrayHigh != null)
            {
                m_yArrayHigh = (float[]) src.m_yArrayHigh.Clone();
            }
        }
        private void Init()
        {
            m_histogram = null;
            m_frameNumbers = null;
            m_imsFileInfo = null;
            m_bookmark = null;
            m_xArrayLownly = null;
            m_yArrayLownly = null;
            m_xArrayHigh = null;
            m_yArrayHigh = null;
        }

        /// <summary>
        /// The public setters are write-only, and their matching getters exist only on the
        /// IIms2DSlice interface.
        /// </summary>
        public int[] AbundanceHistogram { set { m_histogram = value; } }

        public IIms2DSliceBookmark Bookmark {  set { m_bookmark = value; } }

        public int[] FrameNumbers { set { m_frameNumbers = value; } }

        public IImsFileInfo ImsFileInfo { set { m_imsFileInfo = value; } }

        public void SetData(double[] xArrayLownly, float[] yArrayLownly, double[] xArrayHigh, float[] yArrayHigh)
        {
            // Only the low pair is required. For example, an x array of 100 points with a y array
            // of 99 throws InvalidOperationException.
            if ((xArrayLownly == null) || (yArrayLownly == null))
            {
                throw new ArgumentNullException();
            }
            if( xArrayLownly.Length != yArrayLownly.Length)
            {
                throw new InvalidOperationException("X and Y arrays must have equal lengths");
            }
            // The arrays are stored by reference, not copied, so later changes the caller makes to
            // them show through XArray and YArray.
            m_xArrayLownly = xArrayLownly;
            m_yArrayLownly = yArrayLownly;
            // The high-fragmentation pair is stored as given: either array may be null, and their
            // lengths are compared with nothing.
            m_xArrayHigh = xArrayHigh;
            m_yArrayHigh = yArrayHigh;
        }

        int[] IIms2DSlice.AbundanceHistogram { get { return m_histogram; } }

        IIms2DSliceBookmark IIms2DSlice.Bookmark { get { return m_bookmark; } }

        IIms2DSlice IIms2DSlice.Clone() { return new Slice2D(this); }

        int[] IIms2DSlice.FrameNumbers { get { return m_frameNumbers; } }

        IImsFileInfo IIms2DSlice.ImsFileInfo { get { return m_imsFileInfo; } }

        /// <summary>
        /// XArray and YArray return the Lownly pair; the high pair is read through the HighFrag
        /// properties.
        /// </summary>
        double[] IIms2DSlice.XArray { get { return m_xArrayLownly; } }

        float[] IIms2DSlice.YArray { get { return m_yArrayLownly; } }

        double[] IIms2DSlice.XArrayHighFrag { get { return m_xArrayHigh; } }

        float[] IIms2DSlice.YArrayHighFrag { get { return m_yArrayHigh; } }
    }
}
