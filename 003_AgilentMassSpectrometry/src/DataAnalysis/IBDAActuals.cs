using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Interface to read the sample Actuals(e.g. Syringe type/needle type) information
    /// </summary>
    [System.Runtime.InteropServices.Guid("00A84F11-0427-4fdf-A4A7-809709250E1F")]
    [ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IBDAActuals
    {
        /// <summary>
        /// Extract flag to indicate whether the Actuals are present or not
        /// </summary>
        /// <returns></returns>
        bool IsActualsPresent();

        /// <summary>
        /// Gets the actual counter values. We check for a overall timeInMins to next time event
        /// </summary>
        /// <param name="timeInMins"></param>
        /// <returns></returns>
        [ComVisible(false)]
        DataSet GetActuals(double timeInMins);

        /// <summary>
        /// the actual names for which actual value is available
        /// we are using DisplayName and not InternalNames as InternalNames are rarely used.
        /// </summary>
        /// <returns></returns>
        string[] GetActualNames();

        /// <summary>
        /// Method to return the actual counter data valid at the requested timepoint
        /// NOTE: WE MATCH ACTUAL NAME WITH DISPLAY NAME, NOT INTERNAL NAME.
        /// </summary>
        /// <param name="actualDisplayName"></param>
        /// <param name="xArrayValues"></param>
        /// <param name="yArrayValues"></param>
        void GetActualValue(string actualDisplayName, out double[] xArrayValues, out double[] yArrayValues);

        /// <summary>
        /// Return the List of Actuals valid at the requested time
        /// </summary>
        /// <param name="timeInMins"></param>
        /// <returns>VirtualActual list</returns>
        IBDAActualData[] GetActualCollection(double timeInMins);

    }
}
