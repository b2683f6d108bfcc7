using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using Agilent.TofMSTools.SampleInformation;


namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// This is the main interface to access the data file.
    /// </summary>
    [GuidAttribute("0B423064-67FC-4906-BD0A-64C52D97E04C")]
    [ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IBDADataAccess:IBDAReadChromatogram, IBDAReadSpectra, IBDASample, IBDAActuals, IBDAUserCalibration
    {

        #region Explicit DataAcquisitionOpen and Close

        /// <summary>
        /// Open the data file. Specify the datafile to be opened, and a flag
        /// indicate whether we are to optimize the file
        /// handling technique when opening this file.
        /// most the time you want to use the default parameter, 
        /// which will cause the file to be opened "as usual".
        /// false is used in cases such as file conversion or optimizaton,
        /// or any time you will be making a large number of requests and
        /// you want to cache up the information.
        /// give us the location where the schema is persisted. This will be needed only for S7 data
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        bool OpenDataFile(string filename);

        /// <summary>
        /// Open the data file specify the datafile to be opened, and a flag
        /// indicate whether we are to optimize the file
        /// handling technique when opening this file.
        /// most the time you want to use the default parameter, 
        /// which will cause the file to be opened "as usual".
        /// false is used in cases such as file conversion or optimizaton,
        /// or any time you will be making a large number of requests and
        /// you want to cache up the information.
        /// give us the location where the schema is persisted. This will be needed only for S7 data
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="bOptimizeFileHandling"></param>
        /// <returns></returns>
        bool OpenDataFile(string filename, bool bOptimizeFileHandling);

        /// <summary>
        /// Close the opened data file.
        /// </summary>
        void CloseDataFile();

        /// <summary>
        /// Refreshes the contents of opened data file, i.e closes and reopens the currently open data file and 
        /// determine whether new data has been added to the file and then refreshes all the caches.
        /// </summary>
        /// <param name="isNewDataPresent">Is indicative of whether new data has been added to the file.</param>
        /// <returns>Status indicating whether of not refresh succeeded.</returns>
        bool RefreshDataFile(out bool isNewDataPresent);

        /// <summary>
        /// Flag to indicate acquisition if complete.
        /// </summary>
        /// <returns></returns>
        bool IsAcquisitionStatusComplete();

        /// <summary>
        /// This API retrieves TOF m/z ranges used during the course of acquisition.
        /// </summary>
        /// <returns></returns>
        IRange[] GetTimeSegmentRanges();
        #endregion

        #region File information

        /// <summary>
        /// Overall TOF m/z range.
        /// </summary>
        IRange MassRangesOverallLimit { get;}

        /// <summary>
        /// File information accessor.
        /// </summary>
        IBDAFileInformation FileInformation { get;}

        /// <summary>
        /// Returns ms scan file information for a particular retention time.
        /// </summary>
        /// <param name="retentionTime"></param>
        /// <returns></returns>
        IBDAMSScanFileInformation GetMSScanInformation(double retentionTime);

        /// <summary>
        /// Gets name of data file
        /// </summary>
        string DataFileName { get; }

        /// <summary>
        /// Acquisition metadata
        /// </summary>
        IBDAAcquisitionData AcquisitionMetaData { get; }

        /// <summary>
        /// DataDependent ScanRecord Info
        /// </summary>
        /// <returns></returns>
        [ComVisible(false)]
        IBdaMsScanRecordCollection GetDataDependentScanInfo();

        /// <summary>
        /// Method to determine whether data dependent scan info is present within the datafile
        /// </summary>
        /// <returns>boolean, true if present, false otherwise</returns>
        bool IsDataDependentScanInfoPresent();

        /// <summary>
        /// Method to determine whether datafile is open or not
        /// </summary>
        /// <returns>boolean, true if datafile is open, false otherwise</returns>
        bool IsDataFileOpen();

        /// <summary>
        /// Get bdascanInformation
        /// </summary>
        /// <returns></returns>
        [ComVisible(false)]
        IBdaMsScanRecordCollection GetScanRecordsInfo(MSScanType scanType);

        /// <summary>
        /// Setter for the ScanRejection values persisting into a DataTable, take up by the receiver
        /// </summary>
        DataTable ScanRejectionFlagValueTable { get; set; }

        /// <summary>
        /// Clears the ScanRejection DataTable
        /// </summary>
        void ClearScanRejectionFlagValueTable();

        /// <summary>
        /// Persits the ScanRejection DataTable into the DataFile.
        /// </summary>
        void PersistScanRejectionFlagValueTable();



        /// <summary>
        /// GetElementNameCollection
        /// </summary>
        /// <returns></returns>
        [ComVisible(false)]
        Dictionary<double, string> GetElementNameCollection(int timesegmentID);

        /// <summary>
        /// Returns the details of the timesegmentID, if valid; null otherwise
        /// </summary>
        /// <param name="timesegmentID"></param>
        /// <returns></returns>           
        IRange GetTimeSegmentDetails(int timesegmentID, out int numOfScans);

        /// <summary>
        /// Returns the entire set of timeSegment IDs present in the file
        /// </summary>
        /// <returns></returns>
        int[] GetTimeSegmentsIDArray();
        #endregion

        /// <summary>
        /// Useful in the case of quad, when we are trying to read metadata from a file, like extended actuals that are 
        /// not stored along with the file, but rather persisted to a meta-data file at the save of the S7 
        /// schema file stored in the DefaultSchemaDirectory
        /// </summary>
        string SchemaDefaultDirectory { get; set; }

        /// <summary>
        /// Used in the QQQ to retrieve desired mass range (normal, true, or centroid)
        /// </summary>
        DesiredMSStorageType DesiredMSStorageTypeToUse { get; set; }

        /// <summary>
        /// Get the BdaMsScanRecInfo at the i'th index for either RT scan recs or DD scan recs
        /// Presence of multiple scan types within this file has caused the below two API to be added.
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        [ComVisible(false)]
        IBdaMsScanRecInfo GetScanRecord(int i);

        /// <summary>
        /// QqqAcqMethodReader
        /// Note: low level, internally used interface - return may change
        /// </summary>
        /// <returns></returns>
        QqqAcqMethodReader QqqAcqMethodReader { get; }
  }

    /// <summary>
    /// Hidden from COM because it opens the file from a stream provider instead of a file name.
    /// </summary>
    [ComVisible(false)]
    public interface IBDADataAccess2 : IBDADataAccess
    {
        /// <summary>
        /// An overload that opens data supplied by a FileStreamsProvider rather than a path.
        /// </summary>
        bool OpenDataFile(FileStreamsProvider streamsProvider);
    }
}
