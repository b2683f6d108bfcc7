using Agilent.MassSpectrometry.MIDAC;
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Records how a 2D slice was made, so a slice can be recognised or made again.
    /// </summary>
    public interface IIms2DSliceBookmark
    {
        /// <summary>
        /// Makes a deep-copy.
        /// </summary>
        IIms2DSliceBookmark Clone();

        /// <summary>
        /// region / cascade method check against another object
        /// </summary>
        Boolean Equals(IIms2DSliceBookmark other);

        /// <summary>
        /// File handler passes header value for internal conversions
        /// <para>ImsManager does not expose this property</para>
        /// </summary>
        FragmentationClass FragmentationClass { get; set; }

        /// <summary>
        /// Abundance measure for the slice data.
        /// </summary>
        AbundanceMeasure AbundanceMeasure { get; set; }

        /// <summary>
        /// Instrument curve type is also an argument of the 4D Get2DSlice.
        /// </summary>
        InstrumentCurveType InstCurveType { get; set; }

        /// <summary>
        /// backward compatible type for data results identifier
        /// </summary>
        string DataFilePath { get; set; }

        /// <summary>
        /// Additionally applied data filters.
        /// </summary>
        IMidacMsFilters DataFilters { get; set; }

        /// <summary>
        /// Describes the binned values on the x-Axis.
        /// </summary>
        ImsDimension XDimension { get; set; }

        /// <summary>
        /// Defines X boundary values.
        /// </summary>
        IIntRange XRange { get; set; }

        /// <summary>
        ///  Describes the binned values on the Y-Axis.
        /// </summary>
        ImsDimension YDimension { get; set; }

        /// <summary>
        /// Defines Y boundary values.
        /// </summary>
        IIntRange YRange { get; set; }

        /// <summary>
        /// Describes the binned values on the Result-Axis.. Z
        /// </summary>
        ImsDimension ZDimension { get; set; }

        /// <summary>
        /// Defines Z boundary values.
        /// </summary>
        IIntRange ZRange { get; set; }
    }
}
