using System;
using System.Runtime.InteropServices;
using Agilent.MassSpectrometry;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Specifies access to UserCalibration component services.
    /// </summary>
    [Guid("7B2BF740-2F30-4731-8572-A7FD6376B893")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IBDAUserCalibration
    {
        /// <summary>
        /// Checks if the user calibration is present or not.
        /// </summary>
        /// <returns>true, if the user calibration is present; false, otherwise</returns>
        bool IsUserCalibrationPresent();

        /// <summary>
        /// Saves the user calibration.
        /// </summary>
        /// <param name="tofCalib">TOF Calibration details</param>
        /// <param name="ionPolarity">Ion polarity</param>
        void SaveUserCalibration(WtcCalibration tofCalib, IonPolarity ionPolarity);
        /// <summary>
        /// uses specfilter ionpolarity, fragmentor, ceff
        /// </summary>
        void SaveUserCalibration(WtcCalibration tofCalib, IBDASpecFilter[] specfilterArray);
 
        /// <summary>
        /// Clears the user calibration.
        /// </summary>
        void ClearUserCalibration();
    }
}
