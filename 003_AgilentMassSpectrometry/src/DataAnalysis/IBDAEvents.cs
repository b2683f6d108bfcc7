using System;
using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Events related to BDA
    /// </summary>
    [System.Runtime.InteropServices.Guid("26E46410-E7D3-4306-A123-82B49DE347D8")]
    [ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IBDAEvents
    {
        /// <summary>
        /// Register BDA progress event - Optional
        /// </summary>
        event BDAProgressEventHandler ProgressEvent;

        /// <summary>
        /// Returns the cancel indicator object. </summary>
        CancelIndicator CancelIndicator { get; set; }
    }

}
