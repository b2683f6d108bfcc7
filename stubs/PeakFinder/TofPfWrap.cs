// Stand-in for the vendor's TOF peak finder. It is not rebuilt: this plain finder returns the
// local maxima of the profile that pass the height filters.
using System;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class TofPfWrap
    {
        private PeakFilterParamWrapper m_filter = new PeakFilterParamWrapper();

        public void SetParameters(SpectrumParamWrapper spectrumParams, BaselineParamWrapper baselineParams,
                                  PeakLocateParamWrapper peakLocateParams, PeakFilterParamWrapper peakFilterParams)
        {
            m_filter = peakFilterParams;
        }

        public void SetAdvancedParameters(AdvancedParamWrapper advParams)
        {
        }

        /// <summary>
        /// Point i (startIndex to count - 1) lies at x = startX + i * deltaX. A peak is a point
        /// inside [minX, maxX] that is above zero, higher than the point before it and not lower
        /// than the one after it (the first point of a flat top). Peaks below PkHtThresholdAbs or
        /// below PkHtThresholdPct percent of the tallest are dropped; with MaxPeakCount > 0 only
        /// the tallest ones are kept. Returned in rising x; the three flags are not used.
        /// </summary>
        public LwMsPeak[] FindPeaksLw(double startX, double deltaX, float[] y, int count, int startIndex,
                                      double minX, double maxX, bool flag1, bool flag2, bool flag3)
        {
            List<LwMsPeak> peaks = new List<LwMsPeak>();
            double tallest = 0;
            for (int i = startIndex; i < count; i++)
            {
                double x = startX + i * deltaX;
                if (x < minX || x > maxX || y[i] <= 0 || (i > startIndex && y[i - 1] >= y[i]) || (i + 1 < count && y[i + 1] > y[i]))
                {
                    continue;
                }
                peaks.Add(new LwMsPeak(x, y[i]));
                tallest = Math.Max(tallest, y[i]);
            }
            double threshold = Math.Max(m_filter.PkHtThresholdAbs, tallest * m_filter.PkHtThresholdPct / 100);
            peaks.RemoveAll(p => p.Height < threshold);
            if (m_filter.MaxPeakCount > 0 && peaks.Count > m_filter.MaxPeakCount)
            {
                List<LwMsPeak> byHeight = new List<LwMsPeak>(peaks);
                byHeight.Sort((p, q) => p.Height != q.Height ? q.Height.CompareTo(p.Height) : p.CenterX.CompareTo(q.CenterX));
                HashSet<LwMsPeak> keep = new HashSet<LwMsPeak>(byHeight.GetRange(0, m_filter.MaxPeakCount));
                peaks.RemoveAll(p => !keep.Contains(p));
            }
            return peaks.ToArray();
        }
    }
}
