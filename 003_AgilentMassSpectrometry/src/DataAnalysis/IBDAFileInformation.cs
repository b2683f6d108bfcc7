using System;
using System.Data;
using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Implements ICloneable and also declares a typed Clone, so implementers must provide both.
    /// </summary>
    [Guid("22857F71-9522-4475-A222-65842E4E50E7")]
    [ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IBDAFileInformation : ICloneable
    {
        /// <summary>
        /// data file related methods
        /// </summary>
        string DataFileName { get; }

        /// <summary>
        /// Acquisition time
        /// </summary>
        DateTime AcquisitionTime { get; }

        /// <summary>
        /// Useful in the case where we are interested in grabbing available information about the delay that each
        /// device (specified by the deviceName/ordinal number) associated with the requested StoredDataType
        /// </summary>
        /// <param name="desiredType"></param>
        /// <returns></returns>
        [ComVisible(false)]
        DataTable GetDeviceTable(StoredDataType desiredType);

        /// <summary>
        /// This API allows us to query the presence of registered device type (UV, CFD, MS, etc.) for a requested
        /// StoredDataType (ChromData, ScanData)
        /// </summary>
        /// <param name="deviceNameOrdinalNumber"></param>
        /// <param name="desiredType"></param>
        /// <returns></returns>
        bool IsStoredDataTypePresent(string deviceNameOrdinalNumber, StoredDataType desiredType);

        /// <summary>
        /// This API returns the first DeviceName of the requested DeviceType
        /// </summary>
        /// <param name="devType"></param>
        /// <returns></returns>
        string GetDeviceName(DeviceType devType);

        /// <summary>
        /// Flag to indicatype whether non MS data is found in the data file.
        /// </summary>
        /// <returns></returns>
        bool IsNonMSDataPresent();

        /// <summary>
        /// GetSignalTable
        /// </summary>
        /// <param name="deviceNameOrdinalNumber"></param>
        /// <param name="desiredType"></param>
        /// <returns></returns>
        [ComVisible(false)]
        DataTable GetSignalTable(string deviceNameOrdinalNumber, StoredDataType desiredType);

        /// <summary>
        /// GetSpectrumXAxisLimit
        /// </summary>
        /// <returns></returns>
        [ComVisible(false)]
        IRange GetSpectrumXAxisLimit(string deviceNameOrdinalNumber);

        /// <summary>
        /// Flag to indicate whether uv data is found.
        /// </summary>
        /// <returns></returns>
        bool IsUVSpectralDataPresent();

        /// <summary>
        /// Should return SEPARATION_GC_CE,SEPARATION_LC or SEPARATION_TECHNIQUE_UNSPECIFIED
        /// </summary>        
        SeparationTechnique SeparationTechnique { get; }

        /// <summary>
        /// IsUVSignalPresent
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="signalName"></param>
        /// <returns></returns>
        bool IsUVSignalPresent(DeviceType devType, string signalName, ref string devName);

        /// <summary>
        /// Flag to indicatype whether non MS data is found in the data file.
        /// </summary>
        /// <returns></returns>
        bool IsMSDataPresent();

        /// <summary>
        /// SindicatesMS information about the sacn file information.
        /// </summary>
        IBDAMSScanFileInformation MSScanFileInformation
        {
            // Read-only scan information for the MS data in the file.
            get;
        }

        /// <summary>
        /// Gets the acquisition type, i.e. LCMS Profile LCMS Centroid, CE Profile, CE Centroid or GCMS
        /// </summary>
        MeasurementType MeasurementType
        {
            // Read-only; the value comes from the acquired file.
            get;
        }

        /// <summary>
        /// Gets the Irm status
        /// </summary>
        IRMStatus IRMStatus
        {
            // Read-only IRM status for the acquired file.
            get;
        }

        /// <summary>
        /// Explicit clone operator
        /// </summary>
        IBDAFileInformation Clone();

        /// <summary>
        /// Clear the cache.
        /// </summary>
        void Clear();
    }

    /// <summary>
    /// Hidden from COM; it only adds string forms of the acquisition time.
    /// </summary>
    [ComVisible(false)]
    public interface IBDAFileInformation2 : IBDAFileInformation
    {
        /// <summary>
        /// Acquisition time string representation
        /// </summary>
        [ComVisible(false)]
        string AcqTimeString { get; }

        /// <summary>
        /// Acquisition time string representation in local time
        /// </summary>
        [ComVisible(false)]
        string LocalAcqTimeString { get; }

    }
}
