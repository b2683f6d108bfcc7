using System;
using System.Runtime.InteropServices;


namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Interface to filter a particular Chromologram.
    /// </summary>
    [Guid("157D9FA2-57E5-49c8-A564-E75D1C417B6F")]
    [ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IBDAChromFilterIcp : IBDAChromFilter
    {
        #region Accessors

        /// <summary>
        /// BDAChromFilter Y Value in counts or abundance.
        /// </summary>
        DataValueType YDataValueType { get; set; }
        #endregion

        /// <summary>
        /// Explicit clone operator
        /// </summary>
        IBDAChromFilterIcp Clone();
  

    }
}
