using System;
using System.Collections.Generic;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Allows us to calculate CE for a data slice.
    /// Keep track of whether we use fixed CE or ramped CE.  If
    /// we have ramped CE, does the CONTENT of each ramp match.
    /// </summary>
    internal class FrameCECalculator : IFrameCECalculator
    {
        /// <summary>
        /// Number of frames seen so far that use fixed CE.
        /// </summary>
        private int m_numFixedCeFrames = 0;
        /// <summary>
        /// If all frames use fixed CE, range of allowed values.
        /// Null if we don't have fixed CE.
        /// </summary>
        private IDoubleRange m_fixedCeRange = null;
        /// <summary>
        /// Used to ensure that, when we are in multi-segment mode,
        /// we get only one 'ramp' no matter how many frames we examine.
        /// </summary>
        private List<short> m_frameMethodIds;
        /// <summary>
        /// Holds the single accepted ramp, sorted by drift bin; empty until the first ramped frame,
        /// and set to null once ramps conflict or a ramped frame has no end points, which then
        /// blocks all ramped results.
        /// </summary>
        private List<IFragEnergySegmentEndPoint> m_cePoints;

        /// <summary>
        /// Orders end points by drift bin, then by energy, with nulls first, so that two equal
        /// ramps sort into the same order and can be compared point by point.
        /// </summary>
        private class RampPointComparer : IComparer<IFragEnergySegmentEndPoint>
        {
            public int Compare(IFragEnergySegmentEndPoint x, IFragEnergySegmentEndPoint y)
            {
                if (x == null)
                {
                    if (y == null)
                    {
                        return 0;
                    }
                    return -1;
                }
                if (y == null)
                {
                    return 1;
                }
                if (ReferenceEquals(x, y))
                {
                    return 0;
                }
                int binCompare = x.DriftBin.CompareTo(y.DriftBin);
                if (binCompare != 0)
                {
                    return binCompare;
                }
                return x.FragmentationEnergy.CompareTo(y.FragmentationEnergy);
            }
        }

        /// <summary>
        /// Gives the lowest and highest CE over the closed bin span, taking the span in either
        /// order. The ramp points inside the span are scanned, then the interpolated values at both
        /// ends are added. Example: points (0, 10) and (100, 30) over bins 25..50 give 15..20.
        /// Sorts rampPoints in place. Both outputs stay NaN only when no value was found.
        /// </summary>
        public static void CeRangeLimits(List<IFragEnergySegmentEndPoint> rampPoints, int driftBinA, int driftBinB, out float minCe, out float maxCe)
        {
            // Initialize out parameters to indicate 'Unknown'
            minCe = float.NaN;
            maxCe = float.NaN;

            // First sort the ramp end points by drift bin
            rampPoints.Sort(new RampPointComparer());

            // Callers may pass the bins in either order.
            int minBin = Math.Min(driftBinA, driftBinB);
            int maxBin = Math.Max(driftBinA, driftBinB);

            // These sentinels only change when a real value is seen; a min still at MaxValue
            // leaves the outputs as NaN.
            float minResult = float.MaxValue;
            float maxResult = float.MinValue;

            foreach (IFragEnergySegmentEndPoint endPoint in rampPoints)
            {
                if ((endPoint.DriftBin >= minBin) && (endPoint.DriftBin <= maxBin))
                {
                    if (endPoint.FragmentationEnergy < minResult)
                    {
                        minResult = endPoint.FragmentationEnergy;
                    }
                    if (endPoint.FragmentationEnergy > maxResult)
                    {
                        maxResult = endPoint.FragmentationEnergy;
                    }
                }
            }
            // Make sure that the end point data for the two bins is included
            {
                // The ends of the span usually fall between ramp points, so the ramp is
                // interpolated there; without this, a span with no ramp point inside it would give
                // no value.
                float fragEnergyA = MatchingCeValue(rampPoints, minBin);
                if (fragEnergyA < minResult)
                {
                    minResult = fragEnergyA;
                }
                if (fragEnergyA > maxResult)
                {
                    maxResult = fragEnergyA;
                }
                // Skips the second lookup when the span is a single bin.
                if (maxBin != minBin)
                {
                    float fragEnergyB = MatchingCeValue(rampPoints, maxBin);
                    if (fragEnergyB < minResult)
                    {
                        minResult = fragEnergyB;
                    }
                    if (fragEnergyB > maxResult)
                    {
                        maxResult = fragEnergyB;
                    }
                }
                // Only MatchingCeValue returning NaN for both ends, with no point inside the span,
                // leaves minResult untouched.
                if (minResult < float.MaxValue)
                {
                    minCe = minResult;
                    maxCe = maxResult;
                }
            }
        }
        /// <summary>
        /// Finds the CE at a drift bin by linear interpolation between the ramp points on either
        /// side. A bin beyond the last point takes the last energy. An empty list gives 0 and a
        /// single point gives its energy. Requires rampPoints to be sorted by bin.
        /// </summary>
        private static float MatchingCeValue(List<IFragEnergySegmentEndPoint> rampPoints, int driftBin)
        {
            // If there are no points, or there is only one, the answer's easy
            if (rampPoints.Count == 0)
            {
                return 0;
            }
            if (rampPoints.Count == 1)
            {
                return rampPoints[0].FragmentationEnergy;
            }

            // Otherwise, we need to start by locating the two ramp points that surround the request.
            int indexBefore = -1;
            int indexAfter = -1;

            // Negative bins are treated as bin 0.
            if (driftBin < 0)
            {
                driftBin = 0;
            }
            // indexBefore keeps moving to the last point at or below the bin, and the loop stops
            // at the first point at or above it; an exact hit sets both to the same index.
            for (int i = 0; i < rampPoints.Count; ++i)
            {
                if (rampPoints[i].DriftBin <= driftBin)
                {
                    indexBefore = i;
                }
                if (rampPoints[i].DriftBin >= driftBin)
                {
                    indexAfter = i;
                    break;
                }
            }
            float result = float.NaN;
            if ((indexBefore >= 0) && (indexAfter >= 0))
            {
                // Usual case --- interpolate
                if (indexBefore == indexAfter)
                {
                    result = rampPoints[indexBefore].FragmentationEnergy;
                }
                else
                {
                    int minBin = rampPoints[indexBefore].DriftBin;
                    int maxBin = rampPoints[indexAfter].DriftBin;

                    double minCe = rampPoints[indexBefore].FragmentationEnergy;
                    double maxCe = rampPoints[indexAfter].FragmentationEnergy;

                    // Example: bin 25 between (0, 10) and (100, 30) gives x = 0.25 and a CE of 15.
                    // The two bins cannot be equal here, because equal bins would stop the loop at
                    // the first one.
                    double x = ((double)driftBin - (double)minBin) / ((double)maxBin - (double)minBin);
                    result = (float)(minCe + (x * (maxCe - minCe)));
                }
            }
            else if (indexBefore >= 0)
            {
                // Data is after our last ramp point
                result = rampPoints[indexBefore].FragmentationEnergy;
            }
            else if (indexAfter >= 0)
            {
                // Data is before our first ramp point
                result = rampPoints[0].FragmentationEnergy;
            }
            return result;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public FrameCECalculator()
        {
            m_frameMethodIds = new List<short>();
            m_numFixedCeFrames = 0;
            m_fixedCeRange = null;
            m_cePoints = new List<IFragEnergySegmentEndPoint>();
        }

        /// <summary>
        /// Copy constructor, makes deep copy.
        /// </summary>
        /// <param name="src"></param>
        public FrameCECalculator(FrameCECalculator src)
        {
            m_numFixedCeFrames = src.m_numFixedCeFrames;
            // The range and every end point are cloned so that the copy and the source never share
            // mutable objects.
            m_fixedCeRange = null;
            if (src.m_fixedCeRange != null)
            {
                m_fixedCeRange = src.m_fixedCeRange.Clone();
            }
            if (src.m_frameMethodIds != null)
            {
                m_frameMethodIds = new List<short>(src.m_frameMethodIds);
            }
            else
            {
                m_frameMethodIds = new List<short>();
            }
            // A null ramp list marks conflicting ramps and must stay null in the copy rather than
            // become empty.
            if (src.m_cePoints == null)
            {
                m_cePoints = null;
                return;
            }
            m_cePoints = new List<IFragEnergySegmentEndPoint>();
            foreach (IFragEnergySegmentEndPoint endPoint in src.m_cePoints)
            {
                m_cePoints.Add(endPoint.Clone());
            }
        }

        /// <summary>
        /// Reports whether we have any information to allow the calculator to
        /// determine CE values.
        /// </summary>
        public bool HasData
        {
            get
            {
                if ((m_cePoints != null) && (m_cePoints.Count > 0))
                {
                    return true;
                }
                if (m_numFixedCeFrames > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Provides another frame method to the calculator so that it can determine
        /// whether we are using a consistent ramp for ramped CE, and can determine
        /// the range of values used, if we use fixed CE.
        /// </summary>
        /// <param name="frameBinRecord"></param>
        /// <param name="frameMethod"></param>
        public void AddFrameInfo(IImsFrameBinRecord frameBinRecord, IImsFrameMethod frameMethod)
        {
            // Both arguments are required and must refer to the same frame method.
            if ((frameBinRecord == null) || (frameMethod == null))
            {
                throw new ArgumentNullException();
            }
            if (frameBinRecord.FrameMethodId != frameMethod.FrameMethId)
            {
                throw new InvalidOperationException("FrameMethod ID doesn't match ID in FrameBinRecord");
            }

            // Modes other than multi-segment and fixed are ignored and change no state.
            bool rampedCE = frameMethod.FragEnergyMode == FragEnergyMode.MultiSegment;
            bool uniformCE = frameMethod.FragEnergyMode == FragEnergyMode.Fixed;

            if (rampedCE)
            {
                // Use all of the trap energy ramps for all frames in the range.
                if (m_cePoints == null)
                {
                    // Somehow we already realized that a group of frames includes conflicting calibrations
                    return;
                }

                // Make sure we don't include multiple instances of the same calibration
                if (m_frameMethodIds.Contains(frameMethod.FrameMethId))
                {
                    return;
                }

                List<IFragEnergySegmentEndPoint> endPoints = frameMethod.FragEnergySegments;
                if ((endPoints == null) || (endPoints.Count == 0))
                {
                    // Should not happen, but if it does we can't report CE ranges properly.
                    m_cePoints = null;
                }
                else
                {
                    // Ensure that the end points are sorted by bin
                    endPoints.Sort(new RampPointComparer());

                    if (m_cePoints.Count == 0)
                    {
                        // We are accumulating the basis for ranges.
                        m_cePoints = endPoints;
                    }
                    else
                    {
                        // If the list we have already includes a different ramp
                        // than the one in this frame method, we can't provide
                        // results.
                        if (!EqualRamps(m_cePoints, endPoints))
                        {
                            m_cePoints = null;
                        }
                    }
                }
                // The ID is recorded even when the ramp was rejected; later frames with this
                // method return early at the null check.
                m_frameMethodIds.Add(frameMethod.FrameMethId);
            }
            else if (uniformCE)
            {
                // The record's own energy takes precedence; the method's value is used when the
                // record gives NaN. Frames with no value at all are not counted.
                double ceValue = frameBinRecord.FragEnergy;
                if (double.IsNaN(ceValue))
                {
                    ceValue = frameMethod.FragEnergy;
                }
                if (!double.IsNaN(ceValue))
                {
                    // Update min and max CE for all frames seen so far.
                    ++m_numFixedCeFrames;
                    if (m_numFixedCeFrames == 1)
                    {
                        // First frame
                        m_fixedCeRange = new DoubleRange(ceValue, ceValue, MidacUnits.Volts);
                    }
                    else
                    {
                        // Expand range if needed
                        if ((ceValue < m_fixedCeRange.Min) || (ceValue > m_fixedCeRange.Max))
                        {
                            m_fixedCeRange.SetMinMax(Math.Min(ceValue, m_fixedCeRange.Min), Math.Max(ceValue, m_fixedCeRange.Max));
                        }
                    }
                }
            }
        }

        // Implementation of interface
        #region IFrameCECalculator members

        IDoubleRange IFrameCECalculator.CollisionEnergy(int minDriftBin, int maxDriftBin)
        {
            // A mix of fixed and ramped frames satisfies neither check, so it returns null.
            if (HasFixedCe)
            {
                // A clone is returned so that callers cannot change the stored range.
                return m_fixedCeRange.Clone();
            }
            if (HasRampedCe)
            {
                float minCE, maxCE;
                CeRangeLimits(m_cePoints, minDriftBin, maxDriftBin, out minCE, out maxCE);
                if (float.IsNaN(minCE) || float.IsNaN(maxCE))
                {
                    // NaN limits mean the span produced no CE value.
                    return null;
                }
                return new DoubleRange(minCE, maxCE, MidacUnits.Volts);
            }
            return null;
        }

        IFrameCECalculator IFrameCECalculator.Clone()
        {
            return new FrameCECalculator(this);
        }

        #endregion

        #region Private methods and properties
        /// <summary>
        /// Returns true if we have only fixed CE values.
        /// </summary>
        private bool HasFixedCe
        {
            get
            {
                if (m_numFixedCeFrames == 0)
                {
                    return false;    // We haven't even seen fixed values yet.
                }
                // Now we know we have fixed values.  But have we seen ramps too?
                if ((m_cePoints == null) || (m_cePoints.Count > 0))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Returns true if we have only ramped CE values
        /// </summary>
        private bool HasRampedCe
        {
            get
            {
                // If we've seen any fixed CE values, no need to investigate ramps
                if (m_numFixedCeFrames > 0)
                {
                    return false;
                }
                // If the ramp list has become Null, we've seen multiple different ramps, wo we never record min and max CE 
                if (m_cePoints == null)
                {
                    return false;
                }
                // An empty ramp list also passes, and CeRangeLimits then gives 0 for both limits.
                return true;
            }
        }

        /// <summary>
        /// Ramps match when they have the same length and, position by position, the same drift
        /// bins and energies within 0.0001 V. Both lists must already be sorted.
        /// </summary>
        private bool EqualRamps(List<IFragEnergySegmentEndPoint> ramp1, List<IFragEnergySegmentEndPoint> ramp2)
        {
            if ((ramp1 == null) || (ramp2 == null))
            {
                throw new ArgumentNullException();
            }
            if (ramp1.Count != ramp2.Count)
            {
                return false;
            }
            for (int i = 0; i < ramp1.Count; ++i)
            {
                IFragEnergySegmentEndPoint point1 = ramp1[i];
                IFragEnergySegmentEndPoint point2 = ramp2[i];
                if (point1.DriftBin != point2.DriftBin)
                {
                    return false;
                }
                if (Math.Abs(point1.FragmentationEnergy - point2.FragmentationEnergy) > 0.0001)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
