using System;
using Agilent.MassSpectrometry;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// File-writing helpers; create the data file before writing devices, time segments or
    /// calibration.
    /// </summary>
    public interface IBdaMsWriteUtils
    {
        /// <summary>
        /// <para>Creates a Baseline(new) data file in the specified directory</para>
        /// <para>and opens it for Baseline(new) file access.</para>
        /// <para>Baseline(new) directory must exist and the write permission is assumed.</para>
        /// <para>Performs no action if Baseline(new) file already exists.</para>
        /// </summary>
        void CreateDataFile(string dataFilePath);

        /// <summary>
        /// <para>Clear Baseline(new) data along with its directory</para>
        /// </summary>
        /// <param name="acqDataOption">Specifies the acquisition data option.</param>
        void ClearDataFile(string dataFilePath, AcqDataClearOptions acqDataOption);

        /// <summary>
        /// <para>Create a device file in the specified directory and writes the first device</para>
        /// <para>along with the device version in Baseline(new) file.</para>
        /// <para>Device directory must exist and the write permision is assumed.</para>
        /// </summary>
        /// <param name="dataFilePath">The data file path.</param>
        /// <param name="firstDevice">The first device.</param>
        void CreateDeviceFile(string dataFilePath, IBdaDevice firstDevice);
        
        /// <summary>
        /// <para>Writes the mass spectrum data as a profile of the spectrum.</para>
        /// </summary>
        long WriteProfileScanData(System.IO.BinaryWriter profileBinWriter, System.Array[] pointArrays, IMsSpectrumFmt spectrumFormat, out Int32 byteCountWritten, out Int32 pointCountWritten, out Int32 uncompressedByteCount);

        /// <summary>
        /// <para>Writes the mass spectrum data as a stand-alone set of centroids of the spectrum.</para>
        /// </summary>
        long WritePeakDetectedScanData(System.IO.BinaryWriter peakScanWriter, System.Array[] pointArrays, IMsSpectrumFmt spectrumFormat, out Int32 byteCountWritten, out Int32 pointCountWritten);

        /// <summary>
        /// <para>Writes TimeSegmentCollection details to the specified Baseline(new) </para>
        /// <para>file.</para>
        /// </summary>
        /// <param name="dataFilePath">The path of the data file.</param>
        void WriteTimeSegmentFile(string dataFilePath, IBdaTimeSegmentCollection timeSegments);

        /// <summary>
        /// Writes the tof default calibration.
        /// </summary>
        /// <param name="dataFilePath">The data file path.</param>
        /// <param name="tofCal">The tof cal.</param>
        /// <returns>The calibration Id</returns>
        Int16 WriteTofDefaultCalibration(string assemblyPath, string dataFilePath, ITofCal tofCal);
    }
}
