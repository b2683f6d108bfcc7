using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// <para>File object for m/z axis operations</para>
    /// </summary>
    public interface IIms3DSlice
    {
        /// <summary>
        /// <para> map input rectangular or general closed-graphics filled region to 2D sample description</para>
        /// <para>return a slice in the same coordinate system</para>
        /// </summary>
        IIms2DSlice Get2DSlice(ImsDimension resultXDimension, IGraphics2DRegion[] selectionRegions, bool includeDataInsideRegions, AbundanceMeasure abundMeasure, IMidacMsFilters dataFilters);
        /// <summary>
        /// Overload that selects with orthogonal ranges instead of graphics regions.
        /// </summary>
        IIms2DSlice Get2DSlice(ImsDimension resultXDimension, IDoubleRange[] orthoRange, bool includeDataInsideRegions, AbundanceMeasure abundMeasure, IMidacMsFilters dataFilters);

        /// <summary>
        /// Returns: slice abundance histogram provided by engine
        /// </summary>
        int[] AbundanceHistogram { get; }

        /// <summary>
        /// Returns: dataset min/max Y values
        /// </summary>
        IDoubleRange AbundanceRange { get; }

        /// <summary>
        /// Returns: bookmark of the slice.
        /// </summary>
        IIms3DSliceBookmark Bookmark { get; }

        /// <summary>
        /// Returns:  file info
        /// </summary>
        IImsFileInfo ImsFileInfo { get; }

        /// <summary>
        /// Frame info and the frame cycle list describe which frames the slice was built from.
        /// </summary>
        IImsFrameInfo ImsFrameInfo { get; }

        /// <summary>
        /// Returns: spectrum iterator for the input x index
        /// </summary>
        IRlzArrayIterator SpecIterator(int xIdx);

        /// <summary>
        /// Returns: spectrum metrics for the input x index
        /// </summary>
        RlzArrayMetrics SpecMetrics(int xIdx);

        /// <summary>
        /// Returns: number of bins on the x axis
        /// </summary>
        int XBinCount { get; }
        /// <summary>
        /// The spectrum iterator and spectrum metrics take an x index between 0 and XBinCount minus
        /// 1.
        /// </summary>
        System.Collections.Generic.List<IImsFrameCycleInfo> FrameCycleList { get; }
    }
}
