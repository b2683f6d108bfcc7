using System;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// <para>Used to identify a class instance with file-system artifacts </para>
    /// </summary>
    public interface IIms3DSliceBookmark
    {
        //-----------------------------------------------------------------------------
        //  Properties
        //-----------------------------------------------------------------------------

        /// <summary>
        /// <para>Makes a deep-copy (clone) of the bookmark set</para>
        /// </summary>
        IIms3DSliceBookmark Clone();

        /// <summary>
        /// Two bookmarks that compare equal describe the same slice.
        /// </summary>
        Boolean Equals(IIms3DSliceBookmark other);

        /// <summary>
        /// <para>Path of the data file</para>
        /// </summary>
        string DataFilePath { get; set; }

        /// <summary>
        /// <para>Abundance measure used if needed.</para>
        /// </summary>
        AbundanceMeasure AbundanceMeasure { get; set; }

        /// <summary>
        /// <para>Data filters, by value</para>
        /// </summary>
        IMidacMsFilters DataFilters { get; set; }

        /// <summary>
        /// <para>X axis dimension, by value</para>
        /// </summary>
        ImsDimension XDimension { get; set; }

        /// <summary>
        /// <para>Y axis dimension, by value</para>
        /// </summary>
        ImsDimension YDimension { get; set; }

        /// <summary>
        /// <para>Z axis dimension, by value</para>
        /// </summary>
        ImsDimension ZDimension { get; set; }

        /// <summary>
        /// <para>Z dimension range, held row-wise by value</para>
        /// </summary>
        IIntRange ZRange { get; set; }
    }
}
