/*
 * Describes a region selected within a frame. It gives a double projection range and an integer
 * span for each of acquisition time, drift and mass, plus a map from each X line to its list of Y
 * ranges. Validate reports problems through its out message, and Clone and Equals let callers copy
 * and compare selections.
 */
using System.Collections.Generic;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface IAbundMapRegionSelection
    {
        bool Equals(IAbundMapRegionSelection other);

        FrameRegionShape SelectionShape
        { get;}

        IDoubleRange AcqTimeProjection
        { get; }

        IIntRange AcqTimeSpan
        { get; }

        IDoubleRange DriftProjection
        { get; }

        IIntRange DriftSpan
        { get; }

        IDoubleRange MassProjection
        { get; }

        IIntRange MassSpan
        { get; }

        bool Validate(out string message);

        // points in regions of selection within a frame
        System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<IIntRange>> XLineYRanges
        { get; }

        IAbundMapRegionSelection Clone();

    }
}
