/*
 * Loads the scan index of one acquired data set, a binary file holding a header record followed by
 * scan records and laid out by a companion XML schema, and gives callers the resulting scan table
 * and whole-file summaries. One of the Init overloads must run first to pick the source: a
 * directory path, to which "MSScan.xsd" and "MSScan.bin" are appended, or an external stream
 * provider. ReadScanInfo copies the whole binary into memory and hands one BinaryReader first to
 * the header reader and then to the record reader. It then caches the overall MS level, scan type,
 * polarity and ionization mode and passes them, with flags for which optional fields hold values,
 * to the base class's Initialize. RefreshData rereads the records only after ReadScanInfo has run
 * or a stream provider is set. Most other members forward to the two readers or query the cached
 * scan table for spectrum formats, data-dependent parent and child scans, and scan method numbers.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Diagnostics;
    using System.IO;
    using Agilent.MassSpectrometry.GeneralCollections;

    ///<summary>
    /// Class that handles the MSScan.xsd for Archer. It is internal to the BDA layer.
    ///</summary>
    internal class MSScanInfoMgr_Archer : MSScanInfoMgr_Common
    {
        #region Private Members

        private MSScanHeaderReader m_ScanHeaderReader;              // Reads the MSScan.bin header record
        private MSScanRecordReader m_ScanRecordReader;              // Reads the scan records MSScan.bin file beyond the header recrod. That is, after the 1536 bytes
        private string m_AcqDataPath;                               // the path of the MassHunter acquired data
        private string m_IndexFileName;                             // The file name of the binary file that contains the header record and the scan records.
        private MemoryStream m_IndexMemStream;                      // The memory stream associated with the above file.
        private BinaryReader m_IndexBinReader;                      // The binary reader of the above file.
        private IBdaMsScanRecordCollection m_ScanTable;             // This data structure stores the relevant fields of the scan records.
        private BDAAcquisitionData m_AcqMetaData;                   // This data structure stores the meta data associated with the MassHunter acquired data file.
        private RangeTranslator m_RangeTranslator;                  // This object translates the scan and mass time ranges to indices into the the Scan Table above.

        private MSLevel m_OverallMSLevel;                           // This reflects the MS level encountered in the file. It supports one MS Level currently - MS or MS2
        private MSScanType m_OverallScanType;                       // This reflects the MS scan type encountered in a file. It supports one Scan Type - MS, Full Spectrum, Product or Data Dependent
        private bool m_AcqStatusComplete;                           // Checks if Acquisition is complete.
        private IonPolarity m_OverallIonPolarity = IonPolarity.Both;// Negative, Positive or Both

        private IonizationMode m_OverallIonMode;                    // Multimode, DualSprayAPCI, DualSprayAPPI
        
        /// <summary>
        /// Cache filled lazily by UniqueScanMethodNumberList and emptied by DoClose, so the next
        /// file's method numbers are computed again.
        /// </summary>
        private ICoreList<int> m_UniqueScanMethodList = new CoreList<int>();

        #region External File Stream Provider
        /// <summary>
        /// Set only by the stream overload of Init; the path overload sets it back to null.
        /// </summary>
        FileStreamsProvider m_FileStreamsExtPassed;
        /// <summary>
        /// Chooses the byte source in ReadScanInfo and RefreshData: true reads the provider's
        /// MsScanBinStream and MsScanXsdStream, false reads the files built from m_AcqDataPath.
        /// </summary>
        bool m_UseExternalFileStream;
        #endregion

        #endregion Private Members

        ///<summary>
        /// Constructor for the MS Scan Info manager for MSScan.xsd.
        ///</summary>
        ///<param name="dataFileMgr"> The Data File Manager that manages MS Scan Data (in MSScan.bin file) </param>
        internal MSScanInfoMgr_Archer(DataFileMgr dataFileMgr)
        {
            // Both readers get the same data file manager, and both are built even when it is
            // null.
            m_ScanHeaderReader = new MSScanHeaderReader(dataFileMgr);
            m_ScanRecordReader = new MSScanRecordReader(dataFileMgr);

            // With no data file manager the acquisition counts as complete, so ReadScanInfo reads
            // the index file with File.ReadAllBytes instead of the shared-access FileStream
            // branch.
            if (dataFileMgr != null)
            {
                m_AcqStatusComplete = dataFileMgr.IsAcquisitionStatusComplete();
            }
            else
            {
                m_AcqStatusComplete = true;
            }

            m_RangeTranslator = new RangeTranslator();
            
        }// MSScanInfoMgr_Archer Constructor

        #region Cleanup

        /// <summary>
        /// Calls DoClose before the readers are set to null, because DoClose calls Close on each
        /// reader only while it is non-null; reversing the order would skip those Close calls.
        /// </summary>
        protected override void Cleanup()
        {
            DoClose();

            m_ScanHeaderReader = null;
            m_ScanRecordReader = null;

            if (m_RangeTranslator != null)
            {
                m_RangeTranslator.Clear();
                m_RangeTranslator = null;
            }
            m_AcqStatusComplete = false;

            base.Cleanup();
        }

        #endregion

        /// <summary>
        /// Resets per-file state so the same instance can read another data set; the overall values
        /// go back to All, All, Both and Multimode. It leaves m_UseExternalFileStream unchanged, so
        /// the last Init call still chooses the source.
        /// </summary>
        private void DoClose()
        {
            m_AcqDataPath = null;
            m_FileStreamsExtPassed = null;

            if (m_ScanHeaderReader != null)
                m_ScanHeaderReader.Close();

            if (m_ScanRecordReader != null)
                m_ScanRecordReader.Close();

            m_ScanTable = null;

            m_IndexFileName = null;

            if (m_IndexMemStream != null)
            {
                m_IndexMemStream.Close();
                m_IndexMemStream = null;
            }
            if (m_IndexBinReader != null)
            {
                m_IndexBinReader.Close();
                m_IndexBinReader = null;
            }

            if (m_AcqMetaData != null)
                m_AcqMetaData = null;

            m_OverallMSLevel = MSLevel.All;
            m_OverallScanType = MSScanType.All;
            m_OverallIonPolarity = IonPolarity.Both;
            m_OverallIonMode = IonizationMode.Multimode;

            // Emptying the cache makes UniqueScanMethodNumberList rebuild it from the next file's
            // scan method list.
            m_UniqueScanMethodList.Clear();
        }

        #region  Section: Initialization and read

        ///<summary>
        /// Initializes the MS Scan Info Manager for MSScan.xsd with the acq data path.
        ///</summary>
        ///<param name="acqDataPath"> The acquisition path of the acquired data. </param>
        public override void Init(string acqDataPath)
        {
            // The path is joined to the file names by plain string concatenation, so it is
            // expected to end with a directory separator; "C:\data\" gives "C:\data\MSScan.bin".
            m_AcqDataPath = acqDataPath;

            #region External File Stream Provider
            // Dropping any earlier stream provider makes the path the only source for later reads.
            m_FileStreamsExtPassed = null;
            m_UseExternalFileStream = false;
            #endregion
        }// Init

        public override void Init(FileStreamsProvider fileStreams)
        {
            // m_AcqDataPath is left as it was; the flag set below makes the streams win in
            // ReadScanInfo and RefreshData.
            m_FileStreamsExtPassed = fileStreams;

            #region External File Stream Provider
            m_UseExternalFileStream = true;
            #endregion
        }

        ///<summary>
        /// Reads the MSScan.xsd to get the MS Scan Info values
        ///</summary>
        ///<param name="totNumOfScans"> Number of scans is the file </param>
        ///<param name="timeShiftModel"> The Time Shift model </param>
        ///<param name="scanFileInfo"> The MS Scan Info Object. This object stores the MS scan info for the file or for a retention time </param>
        public override long ReadScanInfo(long totNumOfScans, ITimeShiftModel timeShiftModel, ref BDAMSScanFileInformation scanFileInfo)
        {
            Trace.WriteLineIf(GC.TS.TraceVerbose, Tm.Start);

            string msScanXSDPath = string.Empty;

            // One of the Init overloads must have run, otherwise there is nothing to read.
            if ((m_AcqDataPath == null) && (m_FileStreamsExtPassed == null))
            {
                throw new InvalidOperationException(Resources.InitFunctionNotCalled);
            }

            if (scanFileInfo == null)
            {
                throw new ArgumentNullException(Resources.NullScanFileInfo);
            }

            // Only in path mode: a previous successful read leaves m_IndexFileName set, so Close
            // runs before the file names are built again.
            if (m_UseExternalFileStream == false)
            {
                if (m_IndexFileName != null)
                {
                    Close();
                }

                msScanXSDPath = m_AcqDataPath + "MSScan.xsd";
                BUF.Validate(msScanXSDPath);

                m_IndexFileName = m_AcqDataPath + "MSScan.bin";
                BUF.Validate(m_IndexFileName);

            }


            // the number of bytes to read to reach the 1536 th position
            long numBytesToReach1536 = 0;

            try
            {

                byte[] msScanRecordArray = null;
                // Three sources. An external stream is read into a buffer sized to its full
                // Length. A completed acquisition is read in one File.ReadAllBytes call. An
                // acquisition still running is opened with FileShare.ReadWrite, so the open
                // succeeds while another process still has the file open for writing.
                if (m_UseExternalFileStream == true)
                {
                    int streamFileLen = (int)m_FileStreamsExtPassed.MsScanBinStream.Length;
                    msScanRecordArray = new byte[streamFileLen];
                    m_FileStreamsExtPassed.MsScanBinStream.Read(msScanRecordArray, 0, streamFileLen);
                }
                else if (m_AcqStatusComplete == true)
                {
                    msScanRecordArray = File.ReadAllBytes(m_IndexFileName);
                }
                else
                {
                    FileStream indexFileStream = new FileStream(m_IndexFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    int indexFileStreamLength = (int)indexFileStream.Length;
                    msScanRecordArray = new byte[indexFileStreamLength];
                    indexFileStream.Read(msScanRecordArray, 0, indexFileStreamLength);
                    indexFileStream.Close();
                }

                // All parsing below works on this in-memory copy. The finally block closes the
                // stream and reader, so they exist only for this call.
                m_IndexMemStream = new MemoryStream(msScanRecordArray);
                m_IndexBinReader = new BinaryReader(m_IndexMemStream);

                m_AcqMetaData = new BDAAcquisitionData();

                // The header is read first and the same reader is then passed to ReadScanRecords,
                // so the records are read from wherever the header reader left the position.
                m_ScanHeaderReader.ReadScanHeader(ref m_IndexBinReader, ref scanFileInfo);
                if (m_UseExternalFileStream == true)
                {
                    m_ScanRecordReader.ReadSchema(m_FileStreamsExtPassed.MsScanXsdStream);
                }
                else
                {
                    m_ScanRecordReader.ReadSchema(msScanXSDPath);
                }

                // This check needs both the loaded schema and the header's FileVersion, which is
                // why it comes after ReadScanHeader and ReadSchema.
                m_ScanRecordReader.ValidateVersionCompatibility(m_ScanHeaderReader.FileVersion);

                // The record reader is given the header reader before it reads records, so it can
                // consult the parsed header while decoding them.
                m_ScanRecordReader.ScanHeaderInfo = m_ScanHeaderReader;

                // The byte count the record reader returns is passed back to the caller unchanged.
                numBytesToReach1536 = m_ScanRecordReader.ReadScanRecords(ref m_IndexBinReader, totNumOfScans, timeShiftModel, ref scanFileInfo, ref m_AcqMetaData);

                // The readers have filled scanFileInfo, and its overall values are copied into
                // fields that feed Initialize below and that DoClose later resets.
                m_OverallMSLevel = scanFileInfo.MSLevel;
                m_OverallScanType = scanFileInfo.ScanTypes;
                m_OverallIonPolarity = scanFileInfo.IonPolarity;
                m_OverallIonMode = scanFileInfo.IonModes;

                m_ScanTable = m_ScanRecordReader.GetScanTable();

                // Gives the base class the scan table and device type, along with booleans saying
                // which optional record fields actually carry values in this file, such as
                // resolution, uncalibrated m/z and intensity, collision energy and pole mass
                // cutoffs.
                Initialize(m_ScanTable, m_ScanHeaderReader.DeviceType, m_OverallMSLevel, m_OverallScanType,
                    m_OverallIonPolarity, m_OverallIonMode,
                    m_ScanRecordReader.FieldValsExist(MsScanHdrField.Resolution),
                    m_ScanRecordReader.FieldValsExist(MsScanHdrField.ChromScaleFactor),
                    m_ScanRecordReader.IsCycleSumPossible(),
                    m_ScanRecordReader.FieldValsExist(MsScanHdrField.MzUncalibrated),
                    m_ScanRecordReader.FieldValsExist(MsScanHdrField.IntensityUncalibrated),
                    m_ScanRecordReader.FieldValsExist(MsScanHdrField.MarkedAsBad),
                    m_ScanRecordReader.FieldValsExist(MsScanHdrField.CollisionEnergy),
                    m_ScanRecordReader.FieldValsExist(MsScanHdrField.CompensationField),
                    m_ScanRecordReader.FieldValsExist(MsScanHdrField.MsPoleLowMassCutoff),
                    m_ScanRecordReader.FieldValsExist(MsScanHdrField.MsPoleHighMassCutoff));
                
                return numBytesToReach1536;
            }// try
            catch (Exception e)
            {
                // On any failure the trace is dumped and Close discards the half-built state. The
                // bare throw then rethrows the exception with its original stack.
                BUF.DumpTrace(e);
                Close();
                throw;
            }// catch
            finally
            {
                // Runs on success too: by now the scan table has been taken from the record
                // reader, so the in-memory copy of the file is released.
                if (m_IndexMemStream != null)
                {
                    m_IndexMemStream.Close();
                    m_IndexMemStream = null;
                }
                if (m_IndexBinReader != null)
                {
                    m_IndexBinReader.Close();
                    m_IndexBinReader = null;
                }
                Trace.WriteLineIf(GC.TS.TraceVerbose, Tm.Finish);
            }// finally
        }// ReadScanInfo

        /// <summary>
        /// Rereads the whole binary to take in records added since the last read. In path mode it
        /// always uses the shared-access FileStream, whatever the acquisition status.
        /// </summary>
        public override long RefreshData(long newNumOfScans, ITimeShiftModel timeShiftModel, ref BDAMSScanFileInformation scanFileInfo)
        {
            // m_IndexFileName is set only by ReadScanInfo in path mode, so without a stream
            // provider ReadScanInfo must come first.
            if ((m_IndexFileName == null) && (m_FileStreamsExtPassed == null))
            {
                throw new InvalidOperationException(Resources.ReadFuncNotCalled);
            }

            if (scanFileInfo == null)
            {
                throw new ArgumentNullException(Resources.NullScanFileInfo);
            }

            try
            {

                byte[] msScanRecordArray = null;

                if (m_UseExternalFileStream == true)
                {
                    int streamFileLen = (int)m_FileStreamsExtPassed.MsScanBinStream.Length;
                    msScanRecordArray = new byte[streamFileLen];
                    m_FileStreamsExtPassed.MsScanBinStream.Read(msScanRecordArray, 0, streamFileLen);
                }
                else
                {
                    FileStream indexFileStream = new FileStream(m_IndexFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    int indexFileStreamLength = (int)indexFileStream.Length;
                    msScanRecordArray = new byte[indexFileStreamLength];
                    indexFileStream.Read(msScanRecordArray, 0, indexFileStreamLength);
                    indexFileStream.Close();
                }

                m_IndexMemStream = new MemoryStream(msScanRecordArray);
                m_IndexBinReader = new BinaryReader(m_IndexMemStream);

                // The header is not parsed again: the header reader's stored values are copied
                // into scanFileInfo, and the records are then refreshed with the existing
                // m_AcqMetaData.
                m_ScanHeaderReader.GetScanFileInfo(ref scanFileInfo);
                long numBytesToReach1536 = m_ScanRecordReader.RefreshScanRecords(ref m_IndexBinReader, newNumOfScans, timeShiftModel, ref scanFileInfo, ref m_AcqMetaData);

                // Only MS level and scan type are updated here. Polarity and ionization mode keep
                // their values from ReadScanInfo, and the base Initialize is not called again.
                m_OverallMSLevel = scanFileInfo.MSLevel;
                m_OverallScanType = scanFileInfo.ScanTypes;

                // The cached table is replaced by the record reader's current one, which later
                // lookups such as ScanIonPolarity and the data-dependent queries use.
                m_ScanTable = m_ScanRecordReader.GetScanTable();

                return numBytesToReach1536;
            }// try
            catch (Exception e)
            {
                // Unlike ReadScanInfo, a failure here does not call Close, so the state from the
                // last successful read stays in place.
                BUF.DumpTrace(e);
                throw;
            }// catch
            finally
            {
                if (m_IndexMemStream != null)
                {
                    m_IndexMemStream.Close();
                    m_IndexMemStream = null;
                }
                if (m_IndexBinReader != null)
                {
                    m_IndexBinReader.Close();
                    m_IndexBinReader = null;
                }
                Trace.WriteLineIf(GC.TS.TraceVerbose, Tm.Finish);
            }// finally

        }// RefreshData

        #endregion Section: Initialization and read

        #region Section: Public properties

        public override IMsScanSchemaReader MsScanXsdInfo
        {
            get
            {
                // Usable only after ReadScanInfo has loaded the schema and the schema holds at
                // least one entry; before that, and after the readers are set to null, it throws.
                if ((m_ScanRecordReader == null) || (m_ScanRecordReader.SchemaReader == null) || (m_ScanRecordReader.SchemaReader.Count == 0))
                {
                    throw new InvalidOperationException("MSScan schema reader not yet initialized.");
                }

                return m_ScanRecordReader.SchemaReader;
            }
        }

        public override IBDAAcquisitionData AcqMetaData
        {
            get
            {
                // Null until ReadScanInfo creates it, and null again after DoClose.
                return m_AcqMetaData;
            }
        }

        public override void BackupMzOfInterestColumn(bool add)
        {
            m_ScanRecordReader.BackupMzOfInterestColumn(add);
        }

        public override int NumOfSpectraFormats
        {
            get
            {
                return (m_ScanHeaderReader.NumOfSpectraFormats);
            }
        }

        public override int NumOfSpectraPerScan
        {
            get
            {
                return (m_ScanHeaderReader.NumOfSpectraPerScan);
            }
        }// NumOfSpectraPerScan


        #endregion Section: Public properties

        #region Section: Get Acquisition, SpectrumFormat and Record Info

        public override void GetScanFileInfo(double retentionTime, ref BDAMSScanFileInformation scanFileInfo)
        {
            // Starts with the header-wide values, then overlays the details of the scan record
            // that GetClosestScanInfo picks for retentionTime.
            m_ScanHeaderReader.GetScanFileInfo(ref scanFileInfo);

            IMsScanRec closestMsScanRec = GetClosestScanInfo(retentionTime);

            m_ScanRecordReader.GetScanFileInfo(closestMsScanRec, ref scanFileInfo);
        }

        public override bool IsDataDependentScanInfoPresent()
        {
            return m_ScanRecordReader.IsDDEInformationPresentInFile;
        }

        public override List<int> GetAllSpectraFormatIDs()
        {
            return (m_ScanHeaderReader.GetAllSpectraFormatIDs());
        }

        public override MSSpectrumFormat GetSpectrumFormat(int iSpecFormatID)
        {
            return m_ScanHeaderReader.GetSpectrumFormat(iSpecFormatID);
        }
        
        public override MSSpectrumFormat GetSpectrumFormatByIndex(int index)
        {
            return m_ScanHeaderReader.GetSpectrumFormatByIndex(index);
        }

        public override List<int> GetSpectraFormatIDs(DesiredMSStorageType desiredStorageType)
        {
            return (m_ScanHeaderReader.GetSpectraFormatIDs(desiredStorageType));
        }

        public override bool CheckStoragModeExists(MSStorageMode msStorageMode)
        {
            return (m_ScanHeaderReader.Contains(msStorageMode));
        }

        public override DataValueType GetDataValueType(MSStorageMode msStorageMode, int pointIndex)
        {
            return (m_ScanHeaderReader.GetDataValueType(msStorageMode, pointIndex));
        }

        #endregion Section: Get Acquisition, SpectrumFormat and Record Info



        public override bool IsChromScaleFactorPresent
        {
            get
            {
                return m_ScanRecordReader.FieldValsExist(MsScanHdrField.ChromScaleFactor);
            }
        }// IsChromScaleFactorPresent

        public override bool GetOverallFileMeasuredMassRange(out IRange range)
        {
            return m_ScanRecordReader.GetOverallMeasuredMassRange(out range);
        }

        public override bool IsCycleInfoPresent()
        {
            return m_ScanRecordReader.FieldValsExist(MsScanHdrField.Cycle);
        }// IsCycleInfoPresent

        public override bool IsMRMScanTypePresent
        {
            get
            {
                return m_ScanRecordReader.IsMRMScanTypePresent;
            }
        }

        public override bool IsSIMScanTypePresent
        {
            get
            {
                return m_ScanRecordReader.IsSIMScanTypePresent;
            }
        }

        public override bool IsCycleSumPossible()
        {
            return m_ScanRecordReader.IsCycleSumPossible();
        }

        /// <summary>
        /// Built on first use by removing duplicates from the scan method numbers, keeping
        /// first-seen order: method numbers 3, 1, 3, 2 give 3, 1, 2.
        /// </summary>
        public override ICoreList<int> UniqueScanMethodNumberList
        {
            get
            {
                if (m_UniqueScanMethodList.Count <= 0)
                {
                    List<BDAFileTransitions> scanMethodNumberList = m_ScanRecordReader.ScanMethodNumberList;
                    ICoreList<int> uniqueScanMethodList = new CoreList<int>();

                    // An empty result is returned without being cached, so each later call checks
                    // the source list again.
                    if (scanMethodNumberList.Count <= 0)
                    {
                        return uniqueScanMethodList;
                    }

                    BDAFileTransitions transitionData = null;

                    for (int i = 0; i < scanMethodNumberList.Count; i++)
                    {
                        transitionData = scanMethodNumberList[i];

                        if (uniqueScanMethodList.Contains(transitionData.ScanMethodNumber) == false)
                        {
                            uniqueScanMethodList.Add(transitionData.ScanMethodNumber);
                        }
                    }// for

                    m_UniqueScanMethodList = uniqueScanMethodList;
                }// if

                return m_UniqueScanMethodList;
            }
        }

        public override IBdaMsScanRecordCollection GetScanTable()
        {
            return m_ScanTable;
        }

        public override List<BDAFileTransitions> ScanMethodNumberList
        {
            get
            {
                return m_ScanRecordReader.ScanMethodNumberList;
            }
        }

        public override string ScanReadingErrorMessage
        {
            get
            {
                return m_ScanRecordReader.ReadingErrorMessage;
            }
        }

        /// <summary>
        /// Needs m_ScanTable from ReadScanInfo. A scan ID that is not in the table, or that maps to
        /// a null record, gives Both.
        /// </summary>
        public override IonPolarity ScanIonPolarity(int scanId)
        {
            IBdaMsScanRecInfo scanRecord = null;

            if (m_ScanTable.TryGetValue(scanId, out scanRecord))
            {
                if (scanRecord != null)
                {
                    return scanRecord.IonPolarity;
                }
            }

            // for some reason can't find the scan record. just return Both

            return IonPolarity.Both;
        }

        #region Data Dependent Scan Info
        /// <summary>
        /// Returns an empty list when the file has no data-dependent information; otherwise the
        /// scan table supplies the children of the given parent.
        /// </summary>
        public override List<IBdaMsScanRecInfo> GetDDChildScanRecordsForParentScanID(int parentScanID)
        {
            List<IBdaMsScanRecInfo> childMsScanRecords = new List<IBdaMsScanRecInfo>();

            if (m_ScanRecordReader.IsDDEInformationPresentInFile == false)
            {
                return childMsScanRecords;
            }

            childMsScanRecords = m_ScanTable.ChildMsScans(parentScanID);
            return childMsScanRecords;
        }

        /// <summary>
        /// Same guard as above, but it returns the children's m/z-of-interest values from the scan
        /// table.
        /// </summary>
        public override List<double> GetDDChildScanMzOfInterestForParentScanID(int parentScanID)
        {
            List<double> msScanMzOfInterests = new List<double>();

            if (m_ScanRecordReader.IsDDEInformationPresentInFile == false)
            {
                return msScanMzOfInterests;
            }

            msScanMzOfInterests = m_ScanTable.ChildMsScanMzOfInterest(parentScanID);
            return msScanMzOfInterests;
        }

        /// <summary>
        /// The result is also stored in the base field m_cycleSumIsPossible, so the base class's
        /// flag matches the record reader after cycle numbers are updated.
        /// </summary>
        public override bool UpdateScanRecordsForCycleNumber()
        {
            return (m_cycleSumIsPossible = m_ScanRecordReader.UpdateScanRecordsForCycleNumber());
        }

        /// <summary>
        /// Builds a new collection of cloned records holding every MS2 data-dependent scan with a
        /// positive parent ID, plus each parent once. For example, children 12 and 13 of parent 10
        /// give 10 (added when 12 is met), then 12, then 13. A file without data-dependent
        /// information gives an empty collection.
        /// </summary>
        public override IBdaMsScanRecordCollection GetDataDependentScanInfo()
        {
            MSScanRecordCollection ddScanInfo = new MSScanRecordCollection();

            if (m_ScanRecordReader.IsDDEInformationPresentInFile == false)
            {
                return ddScanInfo;
            }

            int ddParentScanID = 0;
            bool bIsSuccess = false;
            foreach (KeyValuePair<int, IBdaMsScanRecInfo> kvPair in m_ScanTable.Enumerator) // ScanID, Record
            {
                IBdaMsScanRecInfo msScanRecord = kvPair.Value;
                ddParentScanID = msScanRecord.DdParentScanId;

                if (msScanRecord.MsLevel == MSLevel.MSMS && msScanRecord.MsScanType == MSScanType.DataDependent && ddParentScanID > 0)
                {
                    // The ContainsKey check adds a parent only the first time one of its children
                    // appears. A parent ID missing from the scan table raises InvalidDataException
                    // with that ID in the message.
                    if(ddScanInfo.ContainsKey(ddParentScanID)==false)
                    {
                        IBdaMsScanRecInfo tmpMsScanRecord;
                        bIsSuccess = m_ScanTable.TryGetValue(ddParentScanID, out tmpMsScanRecord);
                        if (bIsSuccess == true)
                        {
                            ddScanInfo.Add(ddParentScanID, tmpMsScanRecord.Clone());
                        }
                        else
                        {
                            string rowNotFoundexMsg= Resources.RowNotFound;
                            throw new InvalidDataException(string.Format(CultureInfo.CurrentUICulture, rowNotFoundexMsg, ddParentScanID));
                        }
                    }

                    // The child itself is added under its own scan ID; clones go into the
                    // collection rather than the table's own record objects.
                    ddScanInfo.Add(kvPair.Key, msScanRecord.Clone());
                }// if
            }// foreach

            return ddScanInfo;
        }// GetDataDependentScanInfo
        #endregion
    }// MSScanInfoMgr_Archer
}// Agilent.MassSpectrometry.DataAnalysis
