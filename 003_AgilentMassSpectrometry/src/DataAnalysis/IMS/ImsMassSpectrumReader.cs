/*
 * Reads ion-mobility frame spectra and total-frame spectra from an acquisition's MSPeak.bin and
 * MSProfile.bin files, locating each block through the per-frame scan records supplied by the
 * scan-info access object given to the constructor. Every public read takes the instance lock,
 * acquires a read lock through a lazily created contents reader (which also reports whether
 * acquisition is still active), and releases that lock in a finally block. Frame and profile reads
 * go through GetFrameSpectra, which opens MSProfile.bin on demand, seeks to each record's block
 * and wraps the bytes after a 16-byte header in an RLZ iterator paired with a metrics object.
 * Binary readers stay open between calls only while the contents reader reports acquisition as not
 * active, and are closed after each read otherwise. Close releases both readers and the read lock
 * and drops every reference the instance holds.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    /// <summary>
    /// Disposal reaches Close through Cleanup, so disposing and calling Close release the same
    /// resources.
    /// </summary>
    internal class ImsMassSpectrumReader : DisposableBase
    {
        /// <summary>
        /// Buffer size, in bytes, passed to every FileStream opened on the .bin files (64 KiB).
        /// </summary>
        const int BUFFER_SIZE = 65536;
        const int MAXCHECKSUMBYTES = 64;

        string m_filePath;
        /// <summary>
        /// Null when MSPeak.bin did not exist at construction or after Close; PeakMsStorageExists
        /// and ReadCentroidTfs depend on this path.
        /// </summary>
        string m_peakPath;
        /// <summary>
        /// Null when MSProfile.bin did not exist at construction or after Close; GetFrameSpectra
        /// throws when it is null or empty.
        /// </summary>
        string m_profPath;
        /// <summary>
        /// Created on the first AcquireReadLock and reused by later reads until Close drops it.
        /// </summary>
        ContentsXmlReader m_contentsReader;
        IImsFrameMethXmlData m_frameMethods;
        IImsFrameBinData m_frameBinData;
        IMsSpecFmtCollection m_specFmts;
        IMsScanInfoCollection m_scanInfoCollection;
        /// <summary>
        /// Starts true and is refreshed on every AcquireReadLock; while true, each read closes the
        /// reader it used so the next read opens a new stream.
        /// </summary>
        bool m_acqIsActive;
        /// <summary>
        /// Opened lazily on MSProfile.bin by GetFrameSpectra or ReadProfileTfs and shared between
        /// calls while it stays open.
        /// </summary>
        BinaryReader m_profBinReader;
        /// <summary>
        /// Opened lazily on MSPeak.bin by ReadCentroidTfs.
        /// </summary>
        BinaryReader m_peakBinReader;
        /// <summary>
        /// Serializes every public read with Close, since they share the readers, the contents
        /// reader and m_acqIsActive.
        /// </summary>
        object m_lockObj = new object();

        /// <summary>
        /// Requires at least one of the two .bin files under AcqData; a missing one is recorded as
        /// a null path, and the constructor throws only when both are missing.
        /// </summary>
        public ImsMassSpectrumReader(string filePath, IMsScanInfoAccessInternal msScanInfoAccess)
        {
            if (string.IsNullOrEmpty(filePath) || msScanInfoAccess == null)
            {
                throw new ArgumentNullException("All arguments must be specified and non-null");
            }
            //verify existence of .bin files
            m_peakPath = Path.Combine(filePath, "AcqData", "MSPeak.bin");
            if (!File.Exists(m_peakPath))
            {
                m_peakPath = null;
            }
            m_profPath = Path.Combine(filePath, "AcqData", "MSProfile.bin");
            if (!File.Exists(m_profPath))
            {
                m_profPath = null;
            }
            if (m_peakPath == null && m_profPath == null)
            {
                throw new System.Exception("File has neither MSPeak.bin nor MSProfile.bin");
            }
            // Stored only after the .bin checks pass; AcquireReadLock later builds the contents
            // reader from it.
            m_filePath = filePath;

            // Contents reader is deferred to the first read, so construction does not take the
            // file lock.
            m_contentsReader = null;
            m_frameMethods = msScanInfoAccess.FrameMethXmlData;
            m_frameBinData = msScanInfoAccess.FrameBinData;
            m_specFmts = msScanInfoAccess.MsScanBinHeader.SpectrumFormats;
            m_scanInfoCollection = msScanInfoAccess.ScanInfoCollection;

            // Assumed active until the first lock reports real status, so the first read closes
            // its reader afterwards.
            m_acqIsActive = true;
            m_profBinReader = null;
            m_peakBinReader = null;
        }

        protected override void Cleanup()
        {
            Close();
            base.Cleanup();
        }

        /// <summary>
        /// Runs under the instance lock so it cannot interleave with a read in progress.
        /// </summary>
        public void Close()
        {
            lock (m_lockObj)
            {
                if (m_profBinReader != null)
                {
                    m_profBinReader.Close();
                }
                m_profBinReader = null;
                if (m_peakBinReader != null)
                {
                    m_peakBinReader.Close();
                }
                m_peakBinReader = null;
                // Must come before m_contentsReader is cleared, because ReleaseReadLock releases
                // nothing once that field is null.
                ReleaseReadLock();
                m_contentsReader = null;
                m_frameMethods = null;
                m_frameBinData = null;
                m_specFmts = null;
                m_scanInfoCollection = null;
                m_filePath = null;
                m_peakPath = null;
                m_profPath = null;
            }
        }

        /// <summary>
        /// True when MSPeak.bin existed at construction and Close has not run since.
        /// </summary>
        public bool PeakMsStorageExists
        {
            get
            {
                bool exists;
                lock (m_lockObj)
                {
                    exists = (m_peakPath != null);
                }
                return exists;
            }
        }

        /// <summary>
        /// True when MSProfile.bin existed at construction and Close has not run since.
        /// </summary>
        public bool ProfileMsStorageExists
        {
            get
            {
                bool exists;
                lock (m_lockObj)
                {
                    exists = (m_profPath != null);
                }
                return exists;
            }
        }

        /// <summary>
        /// Returns lists indexed by drift bin minus one, with null in every slot whose bin has no
        /// data in the frame. For example, with MaxMsPerFrame 5 the lists have 4 slots and bins 1
        /// to 4 land at indexes 0 to 3.
        /// </summary>
        public void ReadFrame(int frameNum, out List<IRlzArrayIterator> specList, out List<RlzArrayMetrics> metricsList)
        {
            lock (m_lockObj)
            {
                try
                {
                    // Acquired inside the try so the finally releases the lock on every path,
                    // including when acquisition itself throws.
                    AcquireReadLock();

                    // Read frame
                    // Get spectra (one per drift bin represented in frame) for relevant frame
                    short frameId = m_frameBinData.FrameIdFromFrameNumber(frameNum);
                    IImsFrameBinRecord frameBinRecord = m_frameBinData[frameId];

                    // Get list of drift bins represented in the frame
                    List<short> driftBinList = frameBinRecord.ScanRecordDriftBinList;

                    // Remove drift bin 0, if it is present, to ensure that drift bin list won't
                    // include it - that is a special bin that contains a single-drift time spectrum
                    // (the raw profile spectrum) that is redundant with info in MSPeak.bin/MSProfile.bin
                    driftBinList.Remove((short)0);

                    // Get the scan records for these drift bins, so that we can pass them to a function
                    // to get the spectrum structures from the MSProfile.bin file
                    List<IMsScanBinRecord> scanRecordList = frameBinRecord.ScanRecordsByBin(driftBinList);

                    // Now, get the actual drift spectra
                    GetFrameSpectra(scanRecordList,
                                    out specList, out metricsList);

                    // Determine the drift bin range appropriate for the type of frame
                    // and create a list of spectra and metrics that represents the range
                    int arraySize = frameBinRecord.FrameMethod.MaxMsPerFrame - 1;
                    // specList has one entry per scan record. When that count equals
                    // MaxMsPerFrame, one slot is added: MaxMsPerFrame 5 with 5 spectra gives
                    // arraySize 5 instead of 4.
                    if (specList != null && specList.Count == arraySize + 1)
                    {
                        //This capacity only occurs for 2 packet qtof-IMS dual gain mode.  We need to add room
                        arraySize++;
                    }

                    List<IRlzArrayIterator> rlzArrayIterList = new List<IRlzArrayIterator>(arraySize);
                    List<RlzArrayMetrics> rlzMetricList = new List<RlzArrayMetrics>(arraySize);
                    // Prefilled with nulls because the List indexer used below throws for any
                    // index at or beyond Count.
                    for (int driftPos = 0; driftPos < arraySize; driftPos++)
                    {
                        rlzArrayIterList.Add(null);
                        rlzMetricList.Add(null);
                    }

                    // Go through each drift bin and put in element minus 1 (i.e., drift bin 1 will be first element)
                    for (int i = 0; i < driftBinList.Count; i++)
                    {
                        // A bin larger than arraySize gives an index past the end, and the
                        // resulting ArgumentOutOfRangeException is rethrown by the catch below.
                        int driftPos = driftBinList[i];
                        rlzArrayIterList[driftPos-1] = specList[i];
                        rlzMetricList[driftPos-1] = metricsList[i];
                    }

                    // Finally, update output parameters
                    specList = rlzArrayIterList;
                    metricsList = rlzMetricList;

                }
                catch (Exception e)
                {
                    string msg = e.Message;
                    throw;
                }
                finally
                {
                    ReleaseReadLock();
                }
            }
        }

        /// <summary>
        /// Returns lists covering the inclusive drift-bin range, with slot 0 holding minDriftBin.
        /// For example, min 3 and max 6 give 4 slots with bin 3 at index 0 and bin 6 at index 3. A
        /// minDriftBin of 0 means the whole frame, and maxDriftBin is then replaced.
        /// </summary>
        public void ReadFrameRegion(int frameNum, int minDriftBin, int maxDriftBin,
                                    out List<IRlzArrayIterator> specList, out List<RlzArrayMetrics> metricsList)
        {
            lock (m_lockObj)
            {
                try
                {
                    AcquireReadLock();

                    // Read frame
                    // Get spectra (one per drift bin represented in frame) for relevant frame
                    short frameId = m_frameBinData.FrameIdFromFrameNumber(frameNum);
                    IImsFrameBinRecord frameBinRecord = m_frameBinData[frameId];

                    // Get list of drift bins represented in the frame
                    List<short> driftBinList = frameBinRecord.ScanRecordDriftBinList;

                    // Remove drift bin 0, if it is present, to ensure that drift bin list won't
                    // include it - that is a special bin that contains a single-drift time spectrum
                    // (the raw profile spectrum) that is redundant with info in MSPeak.bin/MSProfile.bin
                    driftBinList.Remove((short)0);

                    // Remove any drift bins outside specified range
                    if (minDriftBin > 0)
                    {
                        // Walks backwards so RemoveAt does not shift elements that have not been
                        // checked yet.
                        for (int i = driftBinList.Count - 1; i >= 0; i--)
                        {
                            short driftBin = driftBinList[i];
                            if ((driftBin < minDriftBin) || (driftBin > maxDriftBin))
                            {
                                driftBinList.RemoveAt(i);
                            }
                        }
                    }

                    // Get the scan records for these drift bins, so that we can pass them to a function
                    // to get the spectrum structures from the MSProfile.bin file
                    List<IMsScanBinRecord> scanRecordList = frameBinRecord.ScanRecordsByBin(driftBinList);

                    // Now, get the actual drift spectra
                    GetFrameSpectra(scanRecordList,
                                    out specList, out metricsList);

                    // Determine the drift bin range appropriate for the type of frame
                    // and create a list of spectra and metrics that represents the range
                    if (minDriftBin == 0)
                    {
                        // With minDriftBin 0 the size becomes MaxMsPerFrame. Because baseBin is 1
                        // in this case, MaxMsPerFrame 5 gives 5 slots with bins 1 to 4 at indexes
                        // 0 to 3, and index 4 stays null.
                        maxDriftBin = frameBinRecord.FrameMethod.MaxMsPerFrame - 1;
                    }

                    int arraySize = maxDriftBin - minDriftBin + 1;
                    List<IRlzArrayIterator> rlzArrayIterList = new List<IRlzArrayIterator>(arraySize);
                    List<RlzArrayMetrics> rlzMetricList = new List<RlzArrayMetrics>(arraySize);
                    for (int driftBin = minDriftBin; driftBin <= maxDriftBin; driftBin++)
                    {
                        rlzArrayIterList.Add(null);
                        rlzMetricList.Add(null);
                    }

                    // Go through each drift bin and put in element minus minDriftBin (i.e., minDriftBin will be first element)
                    try
                    {
                        int baseBin;
                        baseBin = minDriftBin;
                        // Bin 0 was removed above, so for a whole-frame read bin 1 becomes the
                        // first element.
                        if (baseBin == 0)
                        {
                            baseBin++;
                        }
                        for (int i = 0; i < driftBinList.Count; i++)
                        {
                            int driftPos = driftBinList[i] - baseBin;
                            rlzArrayIterList[driftPos] = specList[i];
                            rlzMetricList[driftPos] = metricsList[i];
                        }
                    }
                    catch (Exception e)
                    {
                        string msg = e.Message;
                    }

                    // Finally, update output parameters
                    specList = rlzArrayIterList;
                    metricsList = rlzMetricList;

                }
                finally
                {
                    ReleaseReadLock();
                }
            }
        }

        /// <summary>
        /// Locked wrapper over GetFrameSpectra; the output lists run parallel to scanRecordList,
        /// with nulls where a record is null or has no usable block.
        /// </summary>
        public void ReadMassSpectra(List<IMsScanBinRecord> scanRecordList,
                                    out List<IRlzArrayIterator> specIterList, out List<RlzArrayMetrics> metricsList)
        {
            lock (m_lockObj)
            {
                try
                {
                    AcquireReadLock();
                    GetFrameSpectra(scanRecordList, out specIterList, out metricsList);
                }
                finally
                {
                    ReleaseReadLock();
                }
            }
        }

        /// <summary>
        /// For each frame id, reads the drift-bin-0 peak spectrum from MSPeak.bin as double x
        /// values and float y values. Outputs are parallel to frameIdList with null entries for
        /// frames without data, and the result is true when at least one spectrum was read.
        /// </summary>
        public bool ReadCentroidTfs(List<short> frameIdList,
                                    out List<double[]> xArrayList, out List<float[]> yArrayList)
        {
            lock (m_lockObj)
            {
                // Assigned before the try so both out parameters are set whichever way the method
                // exits.
                xArrayList = new List<double[]>(frameIdList.Count);
                yArrayList = new List<float[]>(frameIdList.Count);

                bool validCentroidTfsWasFound = false;
                try
                {
                    AcquireReadLock();

                    List<IMsSpecAccessParams> specAccessParamsList = new List<IMsSpecAccessParams>(frameIdList.Count);
                    List<DataFileValueDataType> fileValueTypeList = new List<DataFileValueDataType>(frameIdList.Count);

                    // Assume pos rate is constant - access 0th bin in every frame (only one if CT, more if DT)
                    short driftBin = 0;
                    // Tracks the position in frameIdList; a null slot is added for each frame
                    // first, so specAccessParamsList and fileValueTypeList stay parallel to it
                    // even when frames are skipped.
                    int validFramesIdx = -1;
                    foreach (short frameId in frameIdList)
                    {
                        validFramesIdx++;
                        specAccessParamsList.Add(null);
                        fileValueTypeList.Add(DataFileValueDataType.Unspecified);
                        IImsFrameBinRecord frameBinRecord = m_frameBinData[frameId];
                        IMsScanBinRecord scanRecord = frameBinRecord.ScanRecordByBin(driftBin);
                        if (scanRecord != null)
                        {
                            IMsSpecAccessParams specAccessParams = scanRecord.PeakParams;
                            // A zero offset or byte count is treated as no stored spectrum, and
                            // the frame's slot stays null.
                            if ((specAccessParams.ByteOffset > 0) && (specAccessParams.ByteCount > 0))
                            {
                                specAccessParamsList[validFramesIdx] = specAccessParams;

                                // Determine Y-storage data type (from scan format) - should just be one
                                IMsSpectrumFmt specFormat = m_specFmts[frameBinRecord.FrameMethod.TfsPeakFmtId];
                                // Takes the PeakHeight value format nearest the end of the point
                                // layout. If none exists, the type stays Unspecified and the
                                // conversion below throws for that frame.
                                for (int valueIdx = specFormat.NumValuesPerPoint - 1;
                                     valueIdx >= 0; valueIdx--)
                                {
                                    IMsValueFmt valFmt = specFormat.PointValueFmt(valueIdx);
                                    if (valFmt.DataValueType == DataValueType.PeakHeight)
                                    {
                                        fileValueTypeList[validFramesIdx] = valFmt.FileValueDataType;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Reuses a reader left open by an earlier call when acquisition was not
                    // active.
                    if (m_peakBinReader == null)
                    {
                        FileStream profileBinStream = new FileStream(m_peakPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, BUFFER_SIZE);
                        m_peakBinReader = new BinaryReader(profileBinStream);
                    }

                    for (int i = 0; i < frameIdList.Count; i++)
                    {
                        if (specAccessParamsList[i] == null)
                        {
                            xArrayList.Add(null);
                            yArrayList.Add(null);
                            continue;
                        }

                        // Get block from binary file
                        byte[] dataBuffer = ReadSpec_FileRead(m_peakBinReader,
                                                                specAccessParamsList[i].ByteOffset,
                                                                specAccessParamsList[i].ByteCount);

                        // Convert to arrays of coord values and peak heights
                        int numPoints = specAccessParamsList[i].PointCount;
                        // Each block holds numPoints 8-byte x values followed by numPoints 4-byte
                        // y values. With 100 points, x comes from bytes 0 to 799 and y from bytes
                        // 800 to 1199, so BlockCopy throws if the block is shorter than 1200
                        // bytes.
                        double[] xArr = new double[numPoints];
                        float[] yArr = new float[numPoints];

                        Buffer.BlockCopy(dataBuffer, 0, xArr, 0, (numPoints * 8));
                        // Int32 heights are converted one by one to float; Real32 heights already
                        // match float and are copied as raw bytes.
                        if (fileValueTypeList[i] == DataFileValueDataType.Int32)
                        {
                            int[] abArr = new int[numPoints];
                            Buffer.BlockCopy(dataBuffer, (numPoints * 8), abArr, 0, (numPoints * 4));
                            for (int j = 0; j < numPoints; j++)
                            {
                                yArr[j] = (float)abArr[j];
                            }
                        }
                        else if (fileValueTypeList[i] == DataFileValueDataType.Real32)
                        {
                            Buffer.BlockCopy(dataBuffer, (numPoints * 8), yArr, 0, (numPoints * 4));
                        }
                        else
                        {
                            throw new Exception("Unsupported Y type for Centroid TFS");
                        }

                        // Store
                        xArrayList.Add(xArr);
                        yArrayList.Add(yArr);
                        validCentroidTfsWasFound = true;
                    }
                }
                finally
                {
                    // m_acqIsActive is the value set by the last AcquireReadLock; when acquisition
                    // has finished, the reader stays open for reuse by later calls.
                    if ((m_acqIsActive) && (m_peakBinReader != null))
                    {
                        m_peakBinReader.Close();
                        m_peakBinReader = null;
                    }

                    ReleaseReadLock();
                }
                return validCentroidTfsWasFound;
            }
        }

        /// <summary>
        /// Builds one RLZ iterator per frame id from the drift-bin-0 profile block in
        /// MSProfile.bin, with null for frames without data or with too short a block. Returns true
        /// if any iterator was built, and throws if a frame's total-frame profile format is not
        /// RlzByte.
        /// </summary>
        public bool ReadProfileTfs(List<short> frameIdList,
                                   out List<IRlzArrayIterator> specIterList)
        {
            lock (m_lockObj)
            {
                specIterList = new List<IRlzArrayIterator>();

                bool validProfTfsWasFound = false;
                try
                {
                    AcquireReadLock();

                    List<IMsSpecAccessParams> specAccessParamsList = new List<IMsSpecAccessParams>(frameIdList.Count);

                    // Assume pos rate is constant - access 0th bin in every frame (only one if CT, more if DT)
                    short driftBin = 0;
                    int validFramesIdx = -1;
                    foreach (short frameId in frameIdList)
                    {
                        validFramesIdx++;
                        specAccessParamsList.Add(null);
                        IImsFrameBinRecord frameBinRecord = m_frameBinData[frameId];
                        IMsScanBinRecord scanRecord = frameBinRecord.ScanRecordByBin(driftBin);
                        if (scanRecord != null)
                        {
                            IMsSpecAccessParams specAccessParams = scanRecord.ProfileParams;
                            if ((specAccessParams.ByteOffset > 0) && (specAccessParams.ByteCount > 0))
                            {
                                specAccessParamsList[validFramesIdx] = specAccessParams;

                                // Determine Y-storage data type (from scan format) - should just be one
                                IMsSpectrumFmt specFormat = m_specFmts[frameBinRecord.FrameMethod.TfsProfileFmtId];
                                // The format is checked only for frames that actually have a
                                // stored block.
                                if (specFormat.CompressionScheme != CompressionScheme.RlzByte)
                                {
                                    throw new Exception("Only RlzByte compression supported for overview extraction from profile TFS");
                                }
                            }
                        }
                    }
                    if (m_profBinReader == null)
                    {
                        FileStream profileBinStream = new FileStream(m_profPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, BUFFER_SIZE);
                        m_profBinReader = new BinaryReader(profileBinStream);
                    }

                    // Compressed data starts at byte 16 of the block
                    int rlzByteOffset = 16;
                    for (int i = 0; i < frameIdList.Count; i++)
                    {
                        IRlzArrayIterator rlzIter = null;
                        if (specAccessParamsList[i] != null)
                        {
                            // Get block from binary file
                            byte[] dataBuffer = ReadSpec_FileRead(m_profBinReader,
                                                                    specAccessParamsList[i].ByteOffset,
                                                                    specAccessParamsList[i].ByteCount);

                            // Determine first point (is just before metadata)
                            int firstPointBin = (int)(BitConverter.ToDouble(dataBuffer, 0) / BitConverter.ToDouble(dataBuffer, 8));
                            // The block must be longer than 20 bytes, meaning the 16-byte header
                            // plus more than 4 bytes of data; otherwise the entry stays null and
                            // does not count as found.
                            if (dataBuffer.Length > (4 + rlzByteOffset))
                            {
                                rlzIter = RlzUtilities.RlzIterator(firstPointBin, dataBuffer, rlzByteOffset);
                                validProfTfsWasFound = true;
                            }
                        }
                        specIterList.Add(rlzIter);
                    }
                }
                finally
                {
                    if ((m_acqIsActive) && (m_profBinReader != null))
                    {
                        m_profBinReader.Close();
                        m_profBinReader = null;
                    }

                    ReleaseReadLock();
                }
                return validProfTfsWasFound;
            }
        }

        /// <summary>
        /// This variant keeps null scan records in the list, and GetFrameSpectra leaves their slots
        /// null.
        /// </summary>
        public void ReadProfileTfs(List<short> frameIdList,
                                   out List<IRlzArrayIterator> specIterList, out List<RlzArrayMetrics> metricList)
        {
            // Unlike the bool overload, this one also fills metrics. Records with a zero offset or
            // byte count still go into the list and GetFrameSpectra leaves their slots null.
            // GetFrameSpectra checks the format again through each record's own format reference.
            lock (m_lockObj)
            {
                try
                {
                    AcquireReadLock();

                    // Assume pos rate is constant - access 0th bin in every frame (only one if CT, more if DT)
                    short driftBin = 0;
                    List<IMsScanBinRecord> scanRecordList = new List<IMsScanBinRecord>();
                    foreach (short frameId in frameIdList)
                    {
                        IImsFrameBinRecord frameBinRecord = m_frameBinData[frameId];
                        IMsScanBinRecord scanRecord = frameBinRecord.ScanRecordByBin(driftBin);
                        scanRecordList.Add(scanRecord);
                        if (scanRecord != null)
                        {
                            IMsSpecAccessParams specAccessParams = scanRecord.ProfileParams;
                            if ((specAccessParams.ByteOffset > 0) && (specAccessParams.ByteCount > 0))
                            {
                                // Determine Y-storage data type (from scan format) - should just be one
                                IMsSpectrumFmt specFormat = m_specFmts[frameBinRecord.FrameMethod.TfsProfileFmtId];
                                if (specFormat.CompressionScheme != CompressionScheme.RlzByte)
                                {
                                    throw new Exception("Only RlzByte compression supported for overview extraction from profile TFS");
                                }
                            }
                        }
                    }
                    GetFrameSpectra(scanRecordList,
                                    out specIterList, out metricList);
                }
                finally
                {
                    ReleaseReadLock();
                }
            }
        }

        /// <summary>
        /// Creates the contents reader on first use, throws if the lock is refused, and sets
        /// m_acqIsActive to true only for the AcqActive and AcqSummarizing states.
        /// </summary>
        private void AcquireReadLock()
        {
            if (m_contentsReader == null)
            {
                m_contentsReader = new ContentsXmlReader(m_filePath);
            }
            if (!m_contentsReader.AcquireLock())
            {
                throw new Exception("Can't get read lock on file " + m_filePath);
            }
            m_acqIsActive = ((m_contentsReader.AcqStatus == AcqStatus.AcqActive) || (m_contentsReader.AcqStatus == AcqStatus.AcqSummarizing))
                            ? true : false;
        }

        /// <summary>
        /// Does nothing when no contents reader has been created yet.
        /// </summary>
        private void ReleaseReadLock()
        {
            if (m_contentsReader != null)
            {
                m_contentsReader.ReleaseLock();
            }
        }

        /// <summary>
        /// Seeks to an absolute offset and reads the block with a single Read call. Both a seek
        /// that lands elsewhere and a read returning fewer bytes than requested throw, so callers
        /// receive either a full block or an exception.
        /// </summary>
        private static byte[] ReadSpec_FileRead(BinaryReader binReader, long offset, int blockLength)
        {
            if (binReader.BaseStream.Seek(offset, SeekOrigin.Begin) != offset)
            {
                throw new System.Exception("Problem seeking to start of spectrum");
            }
            byte[] data = new byte[blockLength];
            int numRead = binReader.Read(data, 0, blockLength);
            if (numRead != blockLength)
            {
                throw new System.Exception("Problem reading block from MSProfile.bin");
            }
            return data;
        }

        /// <summary>
        /// Validates that a scan record's profile block can be decoded, throwing on null access
        /// parameters, a null format reference or any compression other than RlzByte, and returns
        /// the block's offset and length. driftBinIdx converts the 1-based drift bin to a 0-based
        /// index.
        /// </summary>
        private static void ReadSpec_Prep(IMsScanBinRecord scanRecord,
                                         out int driftBinIdx, out long offset, out int blockLength)
        {
            // Get index to place in passed-in array (bins are 1-based)
            driftBinIdx = scanRecord.DriftBin - 1;

            // Get spectrum offset and length
            IMsSpecAccessParams msParams = scanRecord.ProfileParams;
            if (msParams == null)
            {
                throw new System.Exception("profile parameters are null for a frame spectrum");
            }
            IMsSpectrumFmt msSpecFmt = msParams.SpecFmtReference;
            if (msSpecFmt == null)
            {
                throw new System.Exception("profile spectrum format is null for a frame spectrum");
            }
            if (msSpecFmt.CompressionScheme != CompressionScheme.RlzByte)
            {
                throw new Exception("Only RlzByte compression is currently supported for frame spectra");
            }
            offset = msParams.ByteOffset;
            blockLength = msParams.ByteCount;
        }

        /// <summary>
        /// Returns lists parallel to scanRecords, with null where a record is null, has a zero
        /// offset or byte count, or has a block of 20 bytes or fewer. Callers hold the instance
        /// lock and read lock, and this method closes the profile reader itself when acquisition is
        /// active.
        /// </summary>
        private void GetFrameSpectra(List<IMsScanBinRecord> scanRecords,
                                out List<IRlzArrayIterator> specList, out List<RlzArrayMetrics> metricsList)
        {
            // If file doesn't have a MSProfile.bin file, throw exception
            if (string.IsNullOrEmpty(m_profPath))
            {
                // The check comes before the empty-input check, so even an empty request throws
                // when the file has no MSProfile.bin.
                throw new Exception("Can't read Frame spectra - there are no profile spectra in the file");
            }

            specList = new List<IRlzArrayIterator>();
            metricsList = new List<RlzArrayMetrics>();

            // Null or empty input gives two empty lists rather than null.
            if ((scanRecords == null) || (scanRecords.Count == 0))
            {
                return;
            }

            try
            {
                // Initialize arrays (separate output array into drift bins, so nulls, for all requested
                // drift spectra that we don't get data for)
                for (int i = 0; i < scanRecords.Count; i++)
                {
                    specList.Add(null);
                    metricsList.Add(null);
                }

                // Open profile spectrum file
                if (m_profBinReader == null)
                {
                    FileStream profileBinStream = new FileStream(m_profPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, BUFFER_SIZE);
                    m_profBinReader = new BinaryReader(profileBinStream);
                }
                int arrIndex = -1;
                foreach (IMsScanBinRecord scanRec in scanRecords)
                {
                    // Get array index and spectrum location data
                    int driftBinIdx;
                    long offset;
                    int blockLength;
                    // Incremented before the null check, so a skipped record still consumes its
                    // position and later results stay aligned with scanRecords.
                    arrIndex++;
                    if (scanRec == null)
                    {
                        continue;
                    }
                    // Throws for records whose format is not RlzByte, and the catch below rethrows
                    // it to the caller.
                    ReadSpec_Prep(scanRec, out driftBinIdx, out offset, out blockLength);

                    // Get block from binary file
                    if ((offset > 0) && (blockLength > 0))
                    {
                        byte[] dataBuffer = ReadSpec_FileRead(m_profBinReader, offset, blockLength);


                        // Determine first point (is just before metadata)
                        int firstPointBin = (int)(BitConverter.ToDouble(dataBuffer, 0) /
                                                    BitConverter.ToDouble(dataBuffer, 8));

                        // Determine compression byte offset into RLZ data
                        int rlzByteOffset = 16;

                        // Create metrics object
                        if (dataBuffer.Length > (4 + rlzByteOffset))
                        {
                            RlzArrayMetrics rlzMetrics = new RlzArrayMetrics();
                            rlzMetrics.FirstBin = firstPointBin;
                            rlzMetrics.FirstNzBin = scanRec.FirstNzMsBin;
                            rlzMetrics.LastNzBin = scanRec.LastNzMsBin;
                            rlzMetrics.MaxValue = scanRec.BaseAbund;
                            rlzMetrics.MaxValueBin = scanRec.BaseMsBin;
                            // Byte count of the run data alone, excluding the 16-byte header; for
                            // example a 1040-byte block gives 1024.
                            rlzMetrics.NumCompactedBytes = scanRec.ProfileParams.ByteCount - rlzByteOffset;
                            rlzMetrics.NumValues = scanRec.ProfileParams.PointCount;
                            rlzMetrics.NumNzValues = scanRec.ProfileParams.NzPointCount;
                            // The cast to int drops any fractional part of the stored total ion
                            // count.
                            rlzMetrics.Tic = (int)scanRec.Tic;

                            // Create RLZ iterator over the binary data block
                            IRlzArrayIterator rlzIter = RlzUtilities.RlzIterator(firstPointBin, dataBuffer, rlzByteOffset);

                            // Store metrics and RLZ array structures
                            metricsList[arrIndex] = rlzMetrics;
                            specList[arrIndex] = rlzIter;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string msg = e.Message;
                throw;
            }
            finally
            {
                // Same closing rule as the TFS reads, so while acquisition is active each
                // GetFrameSpectra call opens and closes its own stream.
                if ((m_acqIsActive) && (m_profBinReader != null))
                {
                    m_profBinReader.Close();
                    m_profBinReader = null;
                }
            }
        }
    }
}
