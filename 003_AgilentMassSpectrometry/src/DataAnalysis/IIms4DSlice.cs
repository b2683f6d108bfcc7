using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Each slice method fills the histogram passed by ref along with returning the slice.
    /// </summary>
    public interface IIms4DSlice
    {
        /// <summary>
        /// <para>Returns: 3D slice of the 4D data</para>
        /// </summary>
        IIms3DSlice Get3DSlice(ImsDimension xDimension, ImsDimension yDimension, IDoubleRange zRange, AbundanceMeasure abundMeasure, IMidacMsFilters dataFilters, ref int[] histogram);

        /// <summary>
        /// Returns:  data slice of a 4D spread sheet
        /// </summary>
        IIms2DSlice Get2DSlice(IDoubleRange resultXRange, IDoubleRange orthoRange1, IDoubleRange orthoRange2, InstrumentCurveType instCurveType, AbundanceMeasure abundMeasure, IMidacMsFilters dataFilters, ref int[] histogram);

        /// <summary>
        /// <para>Returns: 2D slice restricted by the input graphics regions</para>
        /// </summary>
        IIms2DSlice Get2DSlice(IDoubleRange resultXRange, IGraphics2DRegion[] orthoRegions, bool includeDataInsideRegions, AbundanceMeasure abundMeasure, IMidacMsFilters dataFilters, ref int[] histogram);
    }
}
