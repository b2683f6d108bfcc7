/*
 * Builds the scan table and file-wide summary for an ion-mobility data file and serves them
 * through the common scan info manager interface. Init stores the folder above "AcqData".
 * ReadScanInfo then loads frame bin data, frame methods, raw scan records and spectrum formats
 * once, keeps only records with no drift bin as scans, and turns each into a scan record while
 * folding it into the file information and the overall flags. Those flags and the finished scan
 * table are passed to the base Initialize. The query members read these cached collections, and
 * Cleanup drops them so the next read reloads from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis.IMS;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Owns every IMS collection it loads; they stay null until ReadScanInfo runs and become null
    /// again after Cleanup.
    /// </summary>
    internal class MSScanInfoMgr_IMS : MSScanInfoMgr_Common
    {
        #region Constructors and Destructor

        /// <summary>
        /// Starts with empty transition and method lists and every overall value Undefined or
        /// false. The measured mass bounds stay at zero until ReadScanInfo sets them.
        /// </summary>
        public MSScanInfoMgr_IMS(DataFileMgr dataFileMgr)
        {
            m_dataFileMgr = dataFileMgr;
            ImsConstruct();
            m_scanTable = null;
            m_acqMetaData = null;
            m_uniqueTransitionList = new List<BDAFileTransitions>();
            m_uniqueScanMethodList = new CoreList<int>();
            m_cycleSumPossible = false;
            m_overallMSLevel = MSLevel.Undefined;
            m_overallScanType = MSScanType.Undefined;
            m_overallIonPolarity = IonPolarity.Undefined;
            m_overallIonMode = IonizationMode.Undefined;
            m_overallStorageMode = MSStorageMode.UndefinedSpectra;
            m_collisionEnergyExists = false;
            m_ionPolarityExists = false;
            m_mzOfInterestExists = false;
            m_ionizationModeExists = false;
        }

        #endregion

        #region Methods -- Overriden

        /// <summary>
        /// ImsClose nulls the loaded IMS collections, so a later ReadScanRecords passes its
        /// load-once guard and reads the files again. The scan table, metadata, lists and overall
        /// values are reset before the base cleanup runs.
        /// </summary>
        protected override void Cleanup()
        {
            ImsClose();

            if (m_scanTable != null)
            {
                m_scanTable.Clear();
            }
            m_scanTable = null;
            m_acqMetaData = null;
            m_uniqueTransitionList.Clear();
            m_uniqueScanMethodList.Clear();
            m_cycleSumPossible = false;
            m_overallMSLevel = MSLevel.Undefined;
            m_overallScanType = MSScanType.Undefined;
            m_overallIonPolarity = IonPolarity.Undefined;
            m_overallIonMode = IonizationMode.Undefined;
            m_overallStorageMode = MSStorageMode.UndefinedSpectra;
            m_mzOfInterestExists = false;
            base.Cleanup();
        }


        // ask Data File Manager to initialize itself using this path
        public override void Init(string acqDataPath)
        {
            m_acqDataFilePath = acqDataPath;
            // Only the first occurrence counts, and the kept prefix includes its trailing
            // separator. For "X.d/AcqData", m_dataFilePath becomes "X.d/". A path without the
            // marker throws before anything is stored in m_dataFilePath.
            int index = acqDataPath.IndexOf("AcqData", 0);
            if (index < 0) throw new Exception("Bad AcqData path");
            m_dataFilePath = acqDataPath.Substring(0, index);
        }

        // ask Data File Manager to read all scan info
        public override long ReadScanInfo(
            long maxScans, ITimeShiftModel timeShiftModel, ref BDAMSScanFileInformation scanFileInfo) 
        {
            // Fills scanFileInfo and sets the presence flags while converting scans. Initialize
            // must run after it because it reads m_scanTable, m_frameXsdData, m_msScanSchema and
            // those flags, and all of them are only set during this call.
            long totalNumberOfScans = ImsReadScanInfo(maxScans, ref scanFileInfo);
            m_overallMSLevel = scanFileInfo.MSLevel;
            m_overallScanType = scanFileInfo.ScanTypes;
            m_overallIonPolarity = scanFileInfo.IonPolarity;
            m_overallIonMode = scanFileInfo.IonModes;
            Initialize(
                m_scanTable, m_deviceType, m_overallMSLevel, m_overallScanType, m_overallIonPolarity, 
                m_overallIonMode, m_frameXsdData.HasValues(ImsFrameField.FrameSpecAbundLimit), 
                m_msScanSchema.HasValues(MsScanHdrField.ChromScaleFactor), m_cycleSumPossible, 
                m_ionPolarityExists, m_ionizationModeExists, false, m_collisionEnergyExists, m_mzOfInterestExists,
                false, false);
            return totalNumberOfScans;
        }

        // message MS Scan Info Manager to examine the XSD for a given MS storage type
        public override IMsScanSchemaReader MsScanXsdInfo
        {
            get
            {
                // Throws if ReadScanInfo has not loaded the schema yet, if Cleanup has cleared it,
                // or if the file's schema has no fields.
                if (m_msScanSchema == null || m_msScanSchema.Count == 0)
                {
                    throw new InvalidOperationException("MSScan schema reader not yet initialized.");
                }
                return m_msScanSchema;
            }
        }

        // message MS Scan Info Manager to return a reference to its acq meta data object
        public override IBDAAcquisitionData AcqMetaData { get { return m_acqMetaData; } }

        // ask Data File Manager to backup the internal Mz of interest list for addition or removal
        public override void BackupMzOfInterestColumn(bool add) { }

        // ask Data File Manager check if a profile, a profile peak and/or continuum spectra format exists
        public override bool CheckStoragModeExists(MSStorageMode msStorageMode)
        {
            // Mixed answers yes for any requested mode. Otherwise only an exact match counts. For
            // example, with ProfileData overall, asking for PeakMZandIntensityData returns false.
            if (m_overallStorageMode == MSStorageMode.Mixed || 
                m_overallStorageMode == msStorageMode)
            {
                return true;
            }
            return false;
        }

        // message MS Scan Info Manager to get all the spectra format IDs of the given file
        public override List<int> GetAllSpectraFormatIDs()
        {
            List<int> spectraFormatIDs = new List<int>();
            // The format keys are shorts and are widened to int. The order follows the
            // collection's key enumeration.
            foreach (short spectraFormatId in m_specFmts.Keys)
            {
                spectraFormatIDs.Add(spectraFormatId);
            }
            return spectraFormatIDs;
        }

        // message MS Scan Info Manager to get the current scan record collection -- IMS does not do DD storage
        public override IBdaMsScanRecordCollection GetDataDependentScanInfo() { return new MSScanRecordCollection(); }

        // message MS Scan Info Manager to get the data value type for a given profile type
        public override DataValueType GetDataValueType(MSStorageMode msStorageMode, int pointIndex)
        {
            IMsSpectrumFmt fmt;
            // Returns the point format of the first spectrum format whose storage mode matches.
            // Formats later in enumeration order with the same mode are never consulted.
            foreach (var pair in m_specFmts)
            {
                fmt = pair.Value;
                if (fmt.MsStorageMode == msStorageMode)
                {
                    return fmt.PointValueFmt(pointIndex).DataValueType;
                }
            }
            return DataValueType.UNDEFINED;
        }

        // message MS Scan Info Manager to get the DD child scan records for a given parent scan -- IMS does not do DD storage
        public override List<IBdaMsScanRecInfo> GetDDChildScanRecordsForParentScanID(int parentScanID) { return new List<IBdaMsScanRecInfo>(); }

        // message MS Scan Info Manager to get the Mz of Interest for a given parent scan -- IMS does not do DD storage
        public override List<double> GetDDChildScanMzOfInterestForParentScanID(int parentScanID) { return new List<double>(); }

        // message MS Scan Info Manager to get the overall file measured mass range. The value is legacy name "measured" - ignore it
        public override bool GetOverallFileMeasuredMassRange(out IRange range)
        {
            // The bounds come from ConvertScanRecord's running min and max over the peak access
            // parameters. They are reported only when the scan schema has both base-peak columns;
            // otherwise an unset range goes out with false. The schema must be loaded, or the
            // ContainsKey call dereferences null.
            bool exists = false;
            IMinMaxRange range1 = new MinMaxRange();
            if (m_msScanSchema.ContainsKey(MsScanHdrField.BasePeakMz) &&
                m_msScanSchema.ContainsKey(MsScanHdrField.BasePeakAbundance))
            {
                range1.Min = m_overallMeasuredMassMin;
                range1.Max = m_overallMeasuredMassMax;
                exists = true;
            }
            range = range1;
            return exists;
        }

        // ask Data File Manager to return its scan record collection
        public override IBdaMsScanRecordCollection GetScanTable() { return m_scanTable; }

        // ask Data File Manager to return the spectrum format object for a given spectra format ID
        public override MSSpectrumFormat GetSpectrumFormat(int iSpecFormatID)
        {
            // The ID is narrowed to short to match the key type. An unknown ID returns null
            // instead of throwing.
            if (m_specFmts.ContainsKey((short)iSpecFormatID))
            {
                return ConvertSpecFormat(m_specFmts[(short)iSpecFormatID]);
            }
            return null;
        }

        // ask Data File Manager to return the spectrum format object for a given index into the list
        public override MSSpectrumFormat GetSpectrumFormatByIndex(int index)
        {
            // Copies the keys so that an index maps to the collection's key enumeration order. An
            // out-of-range index, including a negative one, returns null.
            List<short> keys = new List<short>(m_specFmts.Keys);
            if (index >= 0 && index < keys.Count)
            {
                return ConvertSpecFormat(m_specFmts[keys[index]]);
            }
            return null;
        }

        // message MS Scan Info Manager to inquire if chrom scale factor is supported, give the XSD
        public override bool IsChromScaleFactorPresent { get { return m_msScanSchema.HasValues(MsScanHdrField.ChromScaleFactor); } }

        // message MS Scan Info Manager to inquire if cycle info is supported, give the XSD
        public override bool IsCycleInfoPresent() { return m_frameXsdData.HasValues(ImsFrameField.CycleNumber); }

        // message MS Scan Info Manager to inquire if cycle sum is possible
        public override bool IsCycleSumPossible() { return m_cycleSumPossible; }

        // message MS Scan Info Manager to inquire if MRM scan type is present
        public override bool IsMRMScanTypePresent { get { return false; } }

        // message MS Scan Info Manager to inquire if SIM scan type is present
        public override bool IsSIMScanTypePresent { get { return false; } }

        // message MS Scan Info Manager to inquire if data-dependent info is present or supported, give the XSD -- IMS does not support data-dependent
        public override bool IsDataDependentScanInfoPresent() { return false; }

        // message MS Scan Info Manager to get the number of spectra formats currently defined
        public override int NumOfSpectraFormats { get { return m_specFmts.Count; } }

        // message MS Scan Info Manager to get the number of different types of spectra per scan
        public override int NumOfSpectraPerScan { get { return m_numSpectraPerScan; } }

        // message MS Scan Info Manager to get the ion polarity value for a given scan
        public override IonPolarity ScanIonPolarity(int scanId)
        {
            IBdaMsScanRecInfo msScanRecordInfoObj = null;
            // A scan ID that is missing, or that maps to a null record, yields Undefined instead
            // of an exception.
            return (m_scanTable.TryGetValue(scanId, out msScanRecordInfoObj) && msScanRecordInfoObj != null) 
                ? msScanRecordInfoObj.IonPolarity : IonPolarity.Undefined;
        }

        // message MS Scan Info Manager to retrieve the list of scan method numbers in the file
        public override ICoreList<int> UniqueScanMethodNumberList
        {
            get
            {
                // Rebuilt from the transition list whenever it is empty, so the list exists again
                // after Cleanup once the scans have been read again. Duplicates are skipped. For
                // example, transitions with method numbers 5, 5 and 7 give [5, 7].
                if (m_uniqueScanMethodList.Count <= 0)
                {
                    //Must be able to regenerate this list
                    m_uniqueScanMethodList = new CoreList<int>();
                    List<BDAFileTransitions> transitions = m_uniqueTransitionList;
                    if (transitions.Count > 0)
                    {
                        foreach (BDAFileTransitions transition in transitions)
                        {
                            if (!m_uniqueScanMethodList.Contains(transition.ScanMethodNumber))
                            {
                                m_uniqueScanMethodList.Add(transition.ScanMethodNumber);
                            }
                        }
                    }
                }
                return m_uniqueScanMethodList;
            }
        }

        #endregion

        #region Construction and Destruction of Data Type instances related to IMS

        /// <summary>
        /// Both construction and close null the same six IMS references. Being null is what the
        /// load-once guards in ReadFileEssentials and ReadScanRecords test.
        /// </summary>
        private void ImsConstruct() 
        {
            m_frameMethods = null;
            m_frameBinData = null;
            m_scanRecords = null;
            m_specFmts = null;
            m_msScanSchema = null;
            m_frameXsdData = null;
        }

        private void ImsClose() 
        {
            m_frameMethods = null;
            m_frameBinData = null;
            m_scanRecords = null;
            m_specFmts = null;
            m_msScanSchema = null;
            m_frameXsdData = null;
        }

        #endregion

        #region Internal methods

        private long ImsReadScanInfo(long maxScans, ref BDAMSScanFileInformation scanFileInfo)
        {
            // Rejects a null info object before any file is touched.
            if (scanFileInfo == null) throw new ArgumentNullException(Resources.NullScanFileInfo);
            // Loads the files only on the first call. Later calls reuse the cached records.
            ReadScanRecords();
            m_scanTable = new MSScanRecordCollection();
            scanFileInfo.DeviceType = m_deviceType;

            // Only these device types mark the file as holding mass spectral data. Any other type
            // leaves the flag as the caller set it.
            switch (m_deviceType)
            {
                case DeviceType.TimeOfFlight:
                case DeviceType.TandemQuadrupole:
                case DeviceType.Quadrupole:
                case DeviceType.QTOF:
                case DeviceType.IonTrap:
                    scanFileInfo.FileHasMassSpectralData = true;
                    break;
            }
            scanFileInfo.SpectraFormat = MSStorageMode.UndefinedSpectra;
            // Snapshot of the record keys, so each row index maps to a scan ID in the collection's
            // key order.
            List<int> scanIds = new List<int>(m_scanRecords.Keys);
            List<double> scanTimes = new List<double>();
            List<double> massArray = new List<double>();
            IMsScanRec prevScan = null;
            m_overallStorageMode = MSStorageMode.UndefinedSpectra;
            // Starting min at MaxValue and max at MinValue lets the first peak range replace both.
            // If no scan has peak parameters, min stays above max and both are reset to zero after
            // the loop.
            m_overallMeasuredMassMin = Double.MaxValue;
            m_overallMeasuredMassMax = Double.MinValue;
            int scanCount = 0;

            // Walks every raw record, but only those with a drift bin of zero or less become
            // scans.
            for (int row = 0; row < m_scanRecords.Count; row++)
            {
                IImsScanRecord scanRec = m_scanRecords[scanIds[row]];
                // only records without a drift bin become scans
                if (scanRec.DriftBin > 0) continue;

                // A maxScans of zero or less means no limit. Records skipped for their drift bin
                // do not count, so maxScans 3 stops after the third kept scan.
                if (maxScans > 0 && scanCount >= maxScans) break;
                // Incremented before conversion, so the row number passed to ConvertScanRecord is
                // 1-based.
                scanCount++;

                // Scan time and the frame method both come from the frame this record belongs to,
                // looked up by its frame ID.
                IImsFrameBinRecord frameRec = m_frameBinData[scanRec.FrameID];
                scanTimes.Add(frameRec.FrameScanTime);
                massArray.Add(scanRec.TfsBaseMz);

                // The conversion also updates scanFileInfo, the transition list, the presence
                // flags, the measured mass bounds and the cycle-sum flag.
                IMsScanRec newRec = ConvertScanRecord(scanCount, frameRec, scanRec, prevScan, ref scanFileInfo);
                if (!Double.IsNaN(newRec.MzOfInterest)) m_mzOfInterestExists = true;

                // Retention times of kept scans must rise strictly. Two scans in the same frame
                // share a frame time and hit the "not unique" error, and a drop hits the "must be
                // increasing" error.
                if (prevScan != null)
                {
                    if (newRec.ScanTime == prevScan.ScanTime)
                    {
                        throw new InvalidDataException(Resources.RTValuesNotUnique);
                    }
                    if (newRec.ScanTime < prevScan.ScanTime)
                    {
                        throw new InvalidDataException(Resources.RTValuesMustBeIncreasing);
                    }
                }

                // Storage mode moves from UndefinedSpectra to Peak or Profile when a nonzero
                // offset appears, then to Mixed once the other kind appears, and Mixed is final. A
                // first scan with both offsets becomes Peak at the first check and then Mixed at
                // the second.
                if (m_overallStorageMode != MSStorageMode.Mixed)
                {
                    if (scanRec.PeakParams.ByteOffset > 0 &&
                        m_overallStorageMode != MSStorageMode.PeakMZandIntensityData)
                    {
                        if (m_overallStorageMode == MSStorageMode.UndefinedSpectra)
                            m_overallStorageMode = MSStorageMode.PeakMZandIntensityData;
                        else if (m_overallStorageMode == MSStorageMode.ProfileData)
                            m_overallStorageMode = MSStorageMode.Mixed;
                    }
                    if (scanRec.ProfileParams.ByteOffset > 0 &&
                        m_overallStorageMode != MSStorageMode.ProfileData)
                    {
                        if (m_overallStorageMode == MSStorageMode.UndefinedSpectra)
                            m_overallStorageMode = MSStorageMode.ProfileData;
                        else if (m_overallStorageMode == MSStorageMode.PeakMZandIntensityData)
                            m_overallStorageMode = MSStorageMode.Mixed;
                    }
                }

                ((MSScanRecordCollection)m_scanTable).Add(newRec.ScanId, (IBdaMsScanRecInfo)newRec);
                // prevScan is the last kept scan. Drift-bin records in between are ignored for the
                // time checks and the file-info merge.
                prevScan = newRec;
            }

            // No peak range was seen, so both bounds are reported as zero instead of the
            // sentinels.
            if (m_overallMeasuredMassMin > m_overallMeasuredMassMax)
            {
                m_overallMeasuredMassMin = 0.0;
                m_overallMeasuredMassMax = 0.0;
            }
            scanFileInfo.TotalScansPresent = scanCount;
            scanFileInfo.SpectraFormat = m_overallStorageMode;
            // The two arrays are parallel, with one entry per kept scan. The base-peak m/z is
            // copied raw and can be NaN.
            m_acqMetaData = new BDAAcquisitionData();
            m_acqMetaData.BPMassArray = massArray.ToArray();
            m_acqMetaData.RetentionTimeArray = scanTimes.ToArray();
            m_acqMetaData.PointCount = scanTimes.Count;
            return scanCount;
        }

        private void ReadFileEssentials()
        {
            // Already loaded, so the files are not read again.
            if (m_frameBinData != null && m_frameMethods != null) return;
            if (m_dataFileMgr != null) m_dataFileMgr.ValidateFileOpen();
            // Init must have run first, because the readers need the folder path.
            if (String.IsNullOrEmpty(m_dataFilePath))
            {
                throw new Exception("MsScanInfoMgr_IMS not correctly initialized before use");
            }

            IMsScanInfoAccessInternal msScanInfoAcc = null;
            ImsFrameMethReader ims_FrameMeth_Reader = null;
            try
            {
                // Frame bin data and the frame XSD field set both come from this accessor after
                // ReadFiles.
                msScanInfoAcc = BdaMsFileAccess.GetMsScanInfoAccessor(m_dataFilePath) as IMsScanInfoAccessInternal;
                msScanInfoAcc.ReadFiles();
                m_frameBinData = msScanInfoAcc.FrameBinData;
                m_frameXsdData = msScanInfoAcc.FrameXsdData;

                // The frame method reader is closed in the finally block whether or not reading
                // succeeds. Any exception is rethrown unchanged.
                ims_FrameMeth_Reader = new ImsFrameMethReader();
                ims_FrameMeth_Reader.ReadFile(m_dataFilePath);
                m_frameMethods = ims_FrameMeth_Reader.FrameMethods;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (ims_FrameMeth_Reader != null)
                {
                    ims_FrameMeth_Reader.Close();
                }
                ims_FrameMeth_Reader = null;
            }
        } // end of ReadFileEssentials()

        private void ReadScanRecords()
        {
            // Load-once guard. ReadFileEssentials comes first so frame data and frame methods
            // exist before scans are converted.
            if (m_scanRecords != null && m_specFmts != null) return;
            ReadFileEssentials();

            ImsMsScanReader msScanReader = null;
            try
            {
                msScanReader = new ImsMsScanReader();
                int defaultFrameDisplayNumber = -1;  // default value indicating to load all the frames

                // The scan reader is closed in the finally block even if reading fails, and any
                // exception is rethrown.
                msScanReader.ReadFile(m_dataFilePath, defaultFrameDisplayNumber);

                m_specFmts = msScanReader.SpectrumFormats;
                m_scanRecords = msScanReader.ScanRecords;
                m_msScanSchema = msScanReader.MsScanSchema;
                // Linking needs both the records and the formats, so it follows both assignments.
                m_scanRecords.LinkToSpectrumFormats(m_specFmts);
                m_deviceType = msScanReader.DeviceType;
                m_numSpectraPerScan = msScanReader.NumOfSpectraPerScan;
            }
            catch
            {
                throw;
            }
            finally
            {
                if (msScanReader != null)
                {
                    msScanReader.Close();
                }
                msScanReader = null;
            }
        } // end of ReadScanRecords()

        private IMsScanRec ConvertScanRecord(
            int iRow, IImsFrameBinRecord frameRec, IImsScanRecord thisRec,
            IMsScanRec prevScan, ref BDAMSScanFileInformation scanFileInfoClass)
        {
            // The frame's method supplies the method number, calibration, polarity, ionization
            // mode and sampling values for the scan.
            IImsFrameMethod frameMethod = m_frameMethods[frameRec.FrameMethodId];
            IMsSpecAccessParams pa = thisRec.PeakParams;
            IMsSpecAccessParams pp = thisRec.ProfileParams;

            IMsScanRec newRec = new MSScanRecInfo();
            newRec.ScanIdValue = thisRec.ScanId;
            newRec.ScanMethNumberValue = frameMethod.FrameMethId;
            newRec.TimeSegmentIdValue = frameRec.TimeSegmentId;
            newRec.ScanTimeValue = frameRec.FrameScanTime;
            // Defaults to an MS full scan. The isolation m/z check below switches it to MS/MS
            // product ion.
            newRec.MsLevelValue = MSLevel.MS;
            newRec.MsScanTypeValue = MSScanType.Scan;
            newRec.TicValue = thisRec.Tic;
            // NaN base-peak values leave the record's fields unset instead of storing NaN.
            if (!Double.IsNaN(thisRec.TfsBaseMz)) newRec.BasePeakMzValue = thisRec.TfsBaseMz;
            if (!Double.IsNaN(thisRec.TfsBaseAbund)) newRec.BasePeakAbundanceValue = thisRec.TfsBaseAbund;
            newRec.DefaultCalibrationIdValue = frameMethod.DefMassCalId;
            // A cycle number of zero or less is treated as absent.
            if (frameRec.CycleNumber > 0) newRec.CycleNumberValue = frameRec.CycleNumber;
            // These presence flags are passed to Initialize once all scans are read. Once set they
            // stay true for the rest of the read.
            if (frameMethod.IonizationMode != IonizationMode.Undefined)
            {
                newRec.IonizationModeValue = frameMethod.IonizationMode;
                m_ionizationModeExists = true;
            }
            if (frameMethod.FrameIonPolarity != IonPolarity.Undefined)
            {
                newRec.IonPolarityValue = frameMethod.FrameIonPolarity;
                m_ionPolarityExists = true;
            }
            if (!Double.IsNaN(frameRec.FragEnergy))
            {
                newRec.CollisionEnergyValue = frameRec.FragEnergy;
                m_collisionEnergyExists = true;
            }
            // Only applies when the frame XSD has values for this field. For example, a limit of
            // 1000 with MaxMsPerFrame 5 gives 1000 × 4 = 4000.
            if (m_frameXsdData.HasValues(ImsFrameField.FrameSpecAbundLimit))
            {
                // FrameSpecAbundLimit is just 1 thing that contributes towards the total, so it has to be multiplied by the actual MSes
                newRec.AbundanceLimitValue = Convert.ToSingle(frameRec.FrameSpecAbundLimit * (frameMethod.MaxMsPerFrame - 1));
            }
            newRec.XSamplingPeriodValue = frameMethod.FrameMsXPeriod;
            // Only the peak parameters set the measured range and widen the file-wide bounds.
            // Profile ranges are not included.
            if (pa != null)
            {
                newRec.MeasuredMassRangeMinValue = pa.MinMz;
                newRec.MeasuredMassRangeMaxValue = pa.MaxMz;
                m_overallMeasuredMassMin = Math.Min(m_overallMeasuredMassMin, pa.MinMz);
                m_overallMeasuredMassMax = Math.Max(m_overallMeasuredMassMax, pa.MaxMz);
            }
            newRec.ThresholdValue = frameMethod.Threshold;
            // The scale factor is fixed at 1 for every IMS scan.
            newRec.ChromScaleFactorValue = 1.0f;
            newRec.MassCalOffsetValue = frameRec.MassCalOffset;
            newRec.ActualsOffsetValue = frameRec.ActualsOffset;
            newRec.NumActualsPerScanValue = frameMethod.NumActuals;
            // An isolation m/z marks the scan as a CID MS/MS product ion scan. The width is set
            // only when both ends exist, for example 502.0 − 498.0 = 4.0.
            if (!Double.IsNaN(frameRec.IsolationMz))
            {
                newRec.FragmentationModeValue = FragmentationMode.CID;
                newRec.MsLevelValue = MSLevel.MSMS;
                newRec.MsScanTypeValue = MSScanType.ProductIon;
                newRec.MzOfInterestValue = frameRec.IsolationMz;
                newRec.ChargeStateValue = frameRec.IsolationZ;
                if (!Double.IsNaN(frameRec.IsolationEndMz) && !Double.IsNaN(frameRec.IsolationStartMz))
                {
                    newRec.MzIsolationWidthValue = Convert.ToSingle(frameRec.IsolationEndMz - frameRec.IsolationStartMz);
                }
            }

            // Keyed by spectrum format ID. If the peak and profile parameters carried the same ID,
            // the second Add would throw ArgumentException.
            Dictionary<int, MSSpectrumParams> plist = new Dictionary<int, MSSpectrumParams>();
            if (pa != null)
            {
                MSSpectrumParams specParams = new MSSpectrumParams();
                specParams.ByteCount = pa.ByteCount;
                specParams.MaxX = pa.MaxMz;
                specParams.MinX = pa.MinMz;
                specParams.Offset = pa.ByteOffset;
                specParams.PointCount = pa.PointCount;
                specParams.SpectraID = pa.SpecFmtId;
                specParams.StorageMode = MSStorageMode.PeakMZandIntensityData;
                // For peak data the uncompressed size equals the stored byte count. Profile data
                // uses FullByteCount instead.
                specParams.UncompressedByteCount = pa.ByteCount;
                plist.Add(specParams.SpectraID, specParams);
            }
            if (pp != null)
            {
                MSSpectrumParams specParams = new MSSpectrumParams();
                specParams.ByteCount = pp.ByteCount;
                specParams.MaxX = pp.MaxMz;
                specParams.MinX = pp.MinMz;
                specParams.Offset = pp.ByteOffset;
                specParams.PointCount = pp.PointCount;
                specParams.SpectraID = pp.SpecFmtId;
                specParams.StorageMode = MSStorageMode.ProfileData;
                specParams.UncompressedByteCount = pp.FullByteCount;
                plist.Add(specParams.SpectraID, specParams);
            }
            newRec.SpectrumParamsListValue = plist;

            // Records each distinct time segment and method pair once, with a zero range.
            // UniqueScanMethodNumberList is later derived from this list.
            BDAFileTransitions f = new BDAFileTransitions(newRec.TimeSegmentId, newRec.ScanMethNumber, 0.0, 0.0);
            if (!m_uniqueTransitionList.Contains(f)) m_uniqueTransitionList.Add(f);
            // Becomes true when two consecutive kept scans share a nonzero cycle number but differ
            // in method number, for example cycle 4 with method 1 followed by cycle 4 with method
            // 2. Once true, the check is skipped.
            if (m_frameXsdData.ContainsKey(ImsFrameField.CycleNumber) && !m_cycleSumPossible && prevScan != null)
            {
                int prevCycleNumber = prevScan.CycleNumber;
                if (newRec.CycleNumber != 0 && prevCycleNumber != 0 && prevCycleNumber == newRec.CycleNumber &&
                    prevScan.ScanMethNumber != newRec.ScanMethNumber)
                {
                    m_cycleSumPossible = true;
                }
            }
            // Runs after every field is set, because the merge reads the new record's type,
            // polarity, level, m/z of interest and collision energy.
            FillMSScanFileInformation(iRow, prevScan, newRec, ref scanFileInfoClass);
            return newRec;
        }

        /// <summary>
        /// The first row sets the file-wide values. Later rows combine scan types and ion modes
        /// with bitwise OR, and turn a conflicting polarity into Mixed and a conflicting MS level
        /// into Undefined.
        /// </summary>
        private void FillMSScanFileInformation(
            int iRow, IMsScanRec prevRow, IMsScanRec thisRow, ref BDAMSScanFileInformation scanFileInfoClass)
        {
            MSScanType scanType = thisRow.MsScanType;
            IonPolarity ionPolarity = thisRow.IonPolarity;
            MSLevel msLevel = thisRow.MsLevel;
            bool handleIonPolarity = (ionPolarity != IonPolarity.Undefined);
            bool isMSMS = false;
            // Counts as MS/MS only if the frame XSD has an IsolationMz column and the m/z is a
            // positive number.
            if (m_frameXsdData.ContainsKey(ImsFrameField.IsolationMz) && 
                !Double.IsNaN(thisRow.MzOfInterest) && thisRow.MzOfInterest > 0.0)
            {
                isMSMS = true;
            }

            // The first kept scan seeds the summary instead of merging into it.
            if (prevRow == null)
            {
                scanFileInfoClass.ScanTypes = thisRow.MsScanType;
                if (thisRow.IonizationMode != IonizationMode.Undefined)
                {
                    scanFileInfoClass.IonModes = thisRow.IonizationMode;
                }
                if (handleIonPolarity)
                {
                    scanFileInfoClass.IonPolarity = ionPolarity;
                }
                // A per-scan-type entry is made only when there is an m/z of interest or a known
                // polarity.
                if (isMSMS || handleIonPolarity)
                {
                    // Must be SIM/MSMS
                    BDAMSScanTypeInformation scanTypeInfoClass = new BDAMSScanTypeInformation();
                    scanTypeInfoClass.MSScanType = scanType;
                    if (isMSMS && BaseUtilities.IsScanTypeMSMS(scanType)) 
                    {
                        if (m_mzOfInterest_OrgAdded)
                        {
                            scanTypeInfoClass.AddMzOfInterest(iRow, thisRow.MzOfInterest);
                        }
                        else
                        {
                            scanTypeInfoClass.AddMzOfInterest(thisRow.MzOfInterest);
                        }
                    }
                    if (handleIonPolarity)
                    {
                        scanTypeInfoClass.IonPolaritiesUsedForScanType = ionPolarity;
                    }
                    scanFileInfoClass.SetMSScanTypeInformation(scanType, scanTypeInfoClass);
                }
                if (!Double.IsNaN(thisRow.CollisionEnergy))
                {
                    scanFileInfoClass.AddCollisionEnergy(thisRow.CollisionEnergy);
                }
                scanFileInfoClass.MSLevel = msLevel;
            }
            else
            {
                // Scan types and ionization modes are bit flags, so each new kind is added to the
                // set.
                scanFileInfoClass.ScanTypes = scanFileInfoClass.ScanTypes | scanType;
                if (thisRow.IonizationMode != IonizationMode.Undefined)
                {
                    scanFileInfoClass.IonModes = scanFileInfoClass.IonModes | thisRow.IonizationMode;
                }
                IonPolarity experimentMaskIonPolarity = scanFileInfoClass.IonPolarity;
                // An Undefined summary takes the row's polarity, and a matching polarity keeps it.
                // A different polarity gives Mixed, for example Positive then Negative. Mixed
                // never changes back.
                if (handleIonPolarity && IonPolarity.Mixed != experimentMaskIonPolarity)
                {
                    if (experimentMaskIonPolarity == IonPolarity.Undefined ||
                        experimentMaskIonPolarity == ionPolarity)
                        scanFileInfoClass.IonPolarity = ionPolarity;
                    else
                        scanFileInfoClass.IonPolarity = IonPolarity.Mixed;
                }

                if (isMSMS || handleIonPolarity)
                {
                    IBDAMSScanTypeInformation scanTypeInfo =
                        scanFileInfoClass.GetMSScanTypeInformation(scanType);

                    BDAMSScanTypeInformation scanInfo = null;
                    bool setInformation = false;

                    // Reuses the existing entry for this scan type. A new one is registered only
                    // after it has been filled.
                    if (scanTypeInfo != null)
                    {
                        scanInfo = scanTypeInfo as BDAMSScanTypeInformation;
                    }
                    else
                    {
                        scanInfo = new BDAMSScanTypeInformation();
                        scanTypeInfo = scanInfo;
                        setInformation = true;
                    }
                    scanInfo.MSScanType = scanType;
                    if (isMSMS && BaseUtilities.IsScanTypeMSMS(scanType))
                    {
                        if (m_mzOfInterest_OrgAdded)
                        {
                            scanInfo.AddMzOfInterest(iRow, thisRow.MzOfInterest);
                        }
                        else
                        {
                            scanInfo.AddMzOfInterest(thisRow.MzOfInterest);
                        }
                    }

                    // The same polarity merge is applied at the scan-type level, using the entry's
                    // current polarities.
                    IonPolarity scanTypeMaskIonPolarity = scanTypeInfo.IonPolarities;
                    if (handleIonPolarity && (IonPolarity.Mixed != scanTypeMaskIonPolarity))
                    {
                        if (scanTypeMaskIonPolarity == IonPolarity.Undefined ||
                            scanTypeMaskIonPolarity == ionPolarity)
                            scanInfo.IonPolaritiesUsedForScanType = ionPolarity;
                        else
                            scanInfo.IonPolaritiesUsedForScanType = IonPolarity.Mixed;
                    }
                    if (setInformation)
                    {
                        scanFileInfoClass.SetMSScanTypeInformation(scanType, scanTypeInfo);
                    }
                }
                if (!Double.IsNaN(thisRow.CollisionEnergy))
                {
                    scanFileInfoClass.AddCollisionEnergy(thisRow.CollisionEnergy);
                }
                // Any row whose level differs from the summary sets it to Undefined, for example
                // MS followed by MSMS. Because Undefined is skipped by the check, it then stays
                // Undefined.
                MSLevel experimentMaskMsLevel = scanFileInfoClass.MSLevel;
                if (experimentMaskMsLevel != MSLevel.Undefined &&
                    experimentMaskMsLevel != msLevel)
                {
                    // Not consistent MSn levels
                    scanFileInfoClass.MSLevel = MSLevel.Undefined;
                }
            }
        }

        /// <summary>
        /// Copies the format header and every point value format, keyed by point value ID, into the
        /// public format type.
        /// </summary>
        private MSSpectrumFormat ConvertSpecFormat(IMsSpectrumFmt fmt) 
        {
            MSSpectrumFormat specFmt = new MSSpectrumFormat();
            specFmt.CompressionScheme = fmt.CompressionScheme;
            specFmt.MSStorageMode = fmt.MsStorageMode;
            specFmt.NumOfValuesPerPoint = fmt.NumValuesPerPoint;
            specFmt.SpectraID = fmt.ID;
            specFmt.XSamplingType = fmt.XSamplingType;
            for (int i = 0; i < fmt.NumValuesPerPoint; i++)
            {
                IMsValueFmt pointFmt = fmt.PointValueFmt(i);
                PointValueFormat pv = new PointValueFormat();
                pv.DataType = pointFmt.FileValueDataType;
                pv.PointValueID = pointFmt.ID;
                pv.ScaleFactor = pointFmt.ScaleFactor;
                pv.StorageScheme = pointFmt.StorageScheme;
                pv.Type = pointFmt.DataValueType;
                specFmt.AddElement(pointFmt.ID, pv);
            }
            return specFmt;
        }
        #endregion
        #region internal members
        private DataFileMgr m_dataFileMgr;
        private string m_dataFilePath;
        private string m_acqDataFilePath;
        /// <summary>
        /// Frame records indexed by frame ID. They supply scan time, cycle number, isolation values
        /// and offsets.
        /// </summary>
        IImsFrameBinData m_frameBinData;
        /// <summary>
        /// Field set of the frame table. It decides whether cycle numbers, abundance limits and
        /// isolation m/z are used.
        /// </summary>
        IImsFrameXsdData m_frameXsdData;
        /// <summary>
        /// Frame methods indexed by frame method ID.
        /// </summary>
        Agilent.MassSpectrometry.DataAnalysis.IMS.ImsFrameMethodCollection m_frameMethods;
        /// <summary>
        /// Raw scan records, including drift-bin rows, before filtering.
        /// </summary>
        Agilent.MassSpectrometry.DataAnalysis.IMS.ImsScanRecordCollection m_scanRecords;
        IMsSpecFmtCollection m_specFmts;
        IMsScanSchemaReader m_msScanSchema;
        /// <summary>
        /// Holds only the kept scans, keyed by scan ID. It is null until ReadScanInfo runs.
        /// </summary>
        IBdaMsScanRecordCollection m_scanTable;
        BDAAcquisitionData m_acqMetaData;
        DeviceType m_deviceType;
        int m_numSpectraPerScan;
        bool m_collisionEnergyExists;
        bool m_ionPolarityExists;
        bool m_ionizationModeExists;
        MSLevel m_overallMSLevel;
        MSScanType m_overallScanType;
        IonPolarity m_overallIonPolarity;
        IonizationMode m_overallIonMode;
        /// <summary>
        /// Follows the Undefined, Peak or Profile, then Mixed progression set during ReadScanInfo.
        /// </summary>
        MSStorageMode m_overallStorageMode;
        /// <summary>
        /// File-wide measured m/z bounds from peak parameters. Both are zero when no scan had peak
        /// parameters.
        /// </summary>
        double m_overallMeasuredMassMin;
        double m_overallMeasuredMassMax;
        /// <summary>
        /// Distinct time segment and method pairs collected during conversion.
        /// </summary>
        List<BDAFileTransitions> m_uniqueTransitionList;
        ICoreList<int> m_uniqueScanMethodList;
        /// <summary>
        /// Set once two consecutive kept scans in the same cycle use different methods.
        /// </summary>
        bool m_cycleSumPossible;
        bool m_mzOfInterestExists;
        bool m_mzOfInterest_OrgAdded;
        #endregion
    }
}
