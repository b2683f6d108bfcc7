using Agilent.MassSpectrometry.MIDAC;
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Two-dimensional slice result; XArray pairs with YArray, and the high-energy arrays pair the
    /// same way.
    /// </summary>
    public interface IIms2DSlice
    {
        /// <summary>
        /// Returns:  natural x dims Y-Array abundance histogram
        /// </summary>
        Int32[] AbundanceHistogram { get; }

        /// <summary>
        /// Returns:  file info
        /// </summary>
        IImsFileInfo ImsFileInfo { get; }

        /// <summary>
        /// Returns:  bookmark for file access utilities
        /// </summary>
        IIms2DSliceBookmark Bookmark { get; }

        /// <summary>
        /// Returns:  frame numbers used for cascaded results
        /// </summary>
        Int32[] FrameNumbers { get; }

        /// <summary>
        /// Returns:  X-Array values
        /// </summary>
        Double[] XArray { get; }

        /// <summary>
        /// Returns:  Y-Array values
        /// </summary>
        Single[] YArray { get; }

        /// <summary>
        /// High-Energy X-Array-natural axis
        /// </summary>
        /// <returns>High-Energy X-Array</returns>
        Double[] XArrayHighFrag { get; }

        /// <summary>
        /// High-Energy Frag Y-Array
        /// </summary>
        /// <returns>High-Energy Y-Array</returns>
        Single[] YArrayHighFrag { get; }

        ///<summary>
        /// Deep-copy member function
        ///</summary>
        IIms2DSlice Clone();
    }
}
