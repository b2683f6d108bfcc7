using System;
using System.Collections.Generic;
using System.IO;

using BaseTofConvert;
using BaseCommon;
using Agilent.MassSpectrometry.DataAccess.ImsScanBinary;
using Agilent.MassSpectrometry.FileIO.MIDAC;
using Agilent.MassSpectrometry.MIDAC;
using Agilent.MassSpectrometry;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    /// <summary>
    /// Primary internal class for managing access to MassHunter .d MS binary file contents
    /// </summary>
    internal class MsScanInfoAccess : DisposableBase, IMsScanInfoAccessInternal, IMsScanInfoAccess, ITofMassCalibrations, IInterruptAlgorithm
    {
        private string m_dataFilePath;
        private string m_acqDataPath;
        // indicates whether or not the accessed file is IMS or Archer data
        private Boolean m_hasFrames;
        private ContentsXmlReader m_contentsReader;
        // drift field correction derived from the effective drift length
        private double m_fieldCorrectionFactor;

        // indicates the acquisition has completed (we're doing after the fact processing)
        private bool m_acqComplete;

        // number of time segment entries found; the flag tells whether the time segments have been read
        private Boolean m_timeSegmentsRead;
        private long m_numTimeSegEntries;
        private Boolean m_hasFixedCycleLengthData;

        // indicates that reads are complete - must be read by a caller in same thread to know that data is valid  
        private Boolean m_readComplete;
        private Boolean m_calOverridesRead;

        // IMS interfaces for file reading
        private ImsFrameMethXmlIo m_methIo;
        private IImsFrameBinIo m_frameIo;
        private IMsScanBinIo m_scanIo;
        private object m_lockObj = new object();
        private ITofMassCalReader m_calReader;
        private Dictionary<short, Agilent.MassSpectrometry.ITofCal> m_fileAverageTofCalDict;

        // interfaces for transferring between systems of measurement units
        private IImsUnitConverter m_imsFileUnitConverter;
        private IMsScanInfoCollection m_scanInfoColl;
        private int[] m_lastFrameUnitConverterFrameNumArray;
        private IImsUnitConverter m_lastFrameUnitConverter;

        private CancelIndicator m_cancelIndicator;

        //  IInterruptAlgorithm implementation
        private Int32 m_lastReportedPct = 0;
        private ProgressEventHandler m_lowerLevelAlgorithm_ProgressEventHandler = null;
        private Int32 m_lowerLevelAlgorithm_PercentStart = 0;
        private Int32 m_lowerLevelAlgorithm_PercentEnd = 100;

        public MsScanInfoAccess(ContentsXmlReader contentsReader)
        {
            // no effective length was specified so use the hardcoded DTS value
            this.Init(contentsReader, ImsCcsCalIo.AgilentImsDriftLengthCm);
        }
        public MsScanInfoAccess(ContentsXmlReader contentsReader, double effectiveDriftLengthCm)
        {
            this.Init(contentsReader, effectiveDriftLengthCm);
        }
        void Init(ContentsXmlReader contentsReader, double effectiveDriftLengthCm)
        {
            // The contents reader is required, because every read and every lock goes through it.
            if (contentsReader == null)
            {
                throw new System.ArgumentNullException();
            }

            this.m_contentsReader = contentsReader;
            this.m_acqDataPath = null;
            this.m_dataFilePath = null;

            // calculate correction factor defaulting to the factory drift length if effectiveDriftLengthCm is not sane

            double factoryDriftLength = ImsCcsCalIo.AgilentImsDriftLengthCm;
            // The critical length starts at the factory value so that every rejected input still
            // leaves a positive, finite divisor for the correction factor.
            double criticalDriftLength = factoryDriftLength;
            if (!double.IsNaN(effectiveDriftLengthCm) && effectiveDriftLengthCm > 0)
            {
                criticalDriftLength = effectiveDriftLengthCm;
            }
            // Worked example: the correction factor is factory length over effective length, so an
            // effective length twice the factory length gives 0.5 and an equal length gives 1.0. A
            // NaN, zero or negative effective length falls back to the factory length, which makes
            // the factor exactly 1.0 and also rules out a division by zero.
            this.m_fieldCorrectionFactor = factoryDriftLength / criticalDriftLength;

            // resets all variables
            ((IMsScanInfoAccess)this).Clear();

            // setup to detect which file access class to use
            m_hasFrames = BdaMsFileAccess.FileIsAMassHunterImsFile(this.m_contentsReader.DataFilePath);

            // prepare to read in the IMS classes
            m_lowerLevelAlgorithm_ProgressEventHandler = new ProgressEventHandler(OnLowerLevelAlgorithm_ProgressEvent);
        }
        protected override void Cleanup()
        {
            // call the interface to cleanup internal variable contents before clearing the variables themselves
            ((IMsScanInfoAccess)this).Clear();

            // clear this class's variables
            this.m_contentsReader = null;

            // The instance state is cleared before the base cleanup runs.
            base.Cleanup();
        }




        // Implementation of the contractual portion of IMsScanInfoAccess

        Boolean IMsScanInfoAccess.AcquisitionIsComplete
        {
            get
            {
                Boolean complete = false;
                lock (m_lockObj)
                {
                    complete = false;
                    try
                    {
                        if (m_contentsReader.AcquireLock())
                        {
                            complete = (m_contentsReader.AcqStatus == AcqStatus.Complete ||
                                        m_contentsReader.AcqStatus == AcqStatus.Stopped);
                        }
                    }
                    catch (System.Exception)
                    {
                        // status could not be read; report the acquisition as not complete
                    }
                    finally
                    {
                        // ReleaseLock runs even when AcquireLock returned false or threw, so the
                        // contents reader has to tolerate a release without a matching acquire.
                        m_contentsReader.ReleaseLock();
                    }
                }
                return complete;
            }
        }
        Boolean IMsScanInfoAccess.HasFixedCycleData
        {
            get
            {
                lock (m_lockObj)
                {
                    // The time segments are read lazily, on first use.
                    if (!m_timeSegmentsRead)
                    {
                        Boolean fileLockNeeded = true;
                        // this call when presented with data reads the TimeSegment.bin so we can fix cycle length 
                        UpdateTimeSegmentInfo(fileLockNeeded);
                    }
                    return m_hasFixedCycleLengthData;
                }
            }
        }
        Boolean IMsScanInfoAccess.HasImsFrames
        {
            get
            {
                Boolean framesPresent = false;
                lock (m_lockObj)
                {
                    // The frame check is done once, in Init, so this only reports the result that
                    // was stored then.
                    framesPresent = m_hasFrames;
                }
                return framesPresent;
            }
        }
        /// <summary>
        /// Clear() also runs from Init and Cleanup. It resets the read state, so the next accessor
        /// reads the files again. It does not reset m_imsFileUnitConverter, m_contentsReader or the
        /// paths.
        /// </summary>
        void IMsScanInfoAccess.Clear()
        {
            lock (m_lockObj)
            {
                // set member variables back to initial (ie, after constructor) values )
                this.m_acqComplete = false;
                this.m_readComplete = false;
                this.m_numTimeSegEntries = 0L;
                this.m_timeSegmentsRead = false;
                this.m_hasFixedCycleLengthData = false;

                this.m_methIo = null;  // The IMSFrameMeth.xml
                this.m_frameIo = null; // The MSScanBinaryFormat.xsd and IMSFrame.bin files
                this.m_scanIo = null;  // The MSScanBinaryFormat.xsd and MSScan.bin files
                this.m_calReader = null;     // recorded calibration data
                this.m_calOverridesRead = false;
                this.m_fileAverageTofCalDict = null;
                this.m_scanInfoColl = null;  // MSScanBinaryFormat.bin file scan data
                this.m_lastFrameUnitConverter = null;
                this.m_lastFrameUnitConverterFrameNumArray = null;
            }
        }

        /// <summary>
        /// Reads the number of time segment entries and whether the data has a fixed cycle length.
        /// </summary>
        /// <param name="fileLockNeeded">True if the contents file lock must be taken here; false if the caller already holds it.</param>
        private void UpdateTimeSegmentInfo(Boolean fileLockNeeded)
        {
            lock (m_lockObj)
            {
                if (m_contentsReader == null)
                {
                    throw new System.InvalidOperationException("Initialize must be called before GetTimeSegmentInfo is called");
                }
                try
                {
                    // default to no entries and unknown cycle length status
                    m_numTimeSegEntries = 0L;
                    m_hasFixedCycleLengthData = false;
                    // This starts as true so that a caller who already holds the lock
                    // (fileLockNeeded is false) goes straight to the read.
                    Boolean fileLockWasObtained = true;

                    // aquisition lock causes more than one threat from interfering with the other.
                    // Discovery and post processing threads seem to run into one another when calls are made to "acquisition status" or "contents update check"
                    // Data read calls assume this lock has been grabbed
                    if (fileLockNeeded)
                    {
                        fileLockWasObtained = m_contentsReader.AcquireLock();
                    }
                    if (fileLockWasObtained)
                    {
                        TimeSegmentsReader reader = null;
                        try
                        {
                            // Read the time segment file to see how many entries there are
                            reader = new TimeSegmentsReader();

                            // it's the highest level folder .d then the subfolder AcqData, not where the schema is located; it handles that
                            string acqDataFolder = Path.Combine(m_contentsReader.DataFilePath, "AcqData");
                            reader.Init(acqDataFolder);
                            m_numTimeSegEntries = reader.ReadTimeSegmentFile(m_contentsReader.AcqStatus, out m_hasFixedCycleLengthData);
                            // The flag is set only after a successful read. If ReadTimeSegmentFile
                            // throws, the flag stays false and the next HasFixedCycleData call
                            // tries again.
                            m_timeSegmentsRead = true;
                        }
                        finally
                        {
                            if (reader != null)
                            {
                                reader.Close();
                            }
                            reader = null;  // let GC clean it up later
                        }
                    }
                }
                finally
                {
                    // The lock is released only if this method took it. When the caller passed
                    // false, the caller owns the lock and releases it.
                    if (fileLockNeeded && m_contentsReader != null)
                    {
                        m_contentsReader.ReleaseLock();
                    }
                }
            }
        }
        void IMsScanInfoAccess.ReadFiles()
        {
            lock (m_lockObj)
            {
                // If we're complete, I've got all the default data I want anyway
                if (m_readComplete)
                {
                    return;
                }
                if (m_contentsReader == null)
                {
                    throw new System.InvalidOperationException("Initialize must be called before ReadFiles is called");
                }
                try
                {
                    // reset progress reporting
                    ClearProgress();

                    // aquisition lock causes more than one threat from interfering with the other.
                    // Discovery and post processing threads seem to run into one another when calls are made to "acquisition status" or "contents update check"
                    // Data read calls assume this lock has been grabbed
                    if (m_contentsReader.AcquireLock())
                    {
                        // This captures the previous entry count before UpdateTimeSegmentInfo
                        // overwrites it. Keep this line ahead of that call, or the comparison
                        // below always sees equal counts.
                        Int64 numScans = (m_scanIo == null) ? 0L : m_numTimeSegEntries;
                        AcqStatus acqStatus = m_contentsReader.AcqStatus;
                        m_acqComplete = (acqStatus == AcqStatus.Complete || acqStatus == AcqStatus.Stopped);

                        // get local copies of the file location data while the file lock is locked
                        m_dataFilePath = m_contentsReader.DataFilePath;           // the original MH .D folder
                        m_acqDataPath = Path.Combine(m_dataFilePath,
                                                     "AcqData"); // it's the highest level folder .d then the subfolder AcqData ...

                        // this call reads the time segment file to see how many entries there are
                        // we're recording the state of aquisition complete and entry count before reading the binary data which can change out from under us
                        Boolean fileLockNeeded = false;
                        // The contents file lock is already held here, so the update must not take
                        // it again or release it. Passing false leaves the release to the finally
                        // block of this method.
                        UpdateTimeSegmentInfo(fileLockNeeded);

                        // if I've found new entries
                        if (m_numTimeSegEntries > numScans)
                        {
                            if (m_hasFrames)
                            {
                                // read files
                                ReadImsFiles();
                            }
                            else
                            {
                                // MHDAC can't handle more than 2147483647 so throw an exception
                                // so that no one is surprised about a crash
                                if (m_numTimeSegEntries > (Int64)Int32.MaxValue)
                                {
                                    throw new System.Exception("number of scans exceeds capacity of Int32");
                                }
                                // read files
                                ReadArcherFiles((Int32)m_numTimeSegEntries);
                            }
                            // accommodate cancel 
                            if (m_cancelIndicator != null && m_cancelIndicator.Cancel)
                            {
                                m_dataFilePath = null;
                                m_acqDataPath = null;
                                m_readComplete = false;
                                return;
                            }
                        }
                        // we can get away not reading the IMS binary files for a file IO if we're already done
                        if (m_acqComplete)
                        {
                            m_readComplete = true;
                        }
                    }
                }
                finally
                {
                    if (m_contentsReader != null)
                    {
                        m_contentsReader.ReleaseLock();
                    }
                }
            }
        }

        IMsScanInfoCollection IMsScanInfoAccess.ScanInfoCollection
        {
            get
            {
                lock (m_lockObj)
                {
                    // if we haven not read anything because this method was the first called
                    if (m_scanIo == null)
                    {
                        ((IMsScanInfoAccess)this).ReadFiles();

                        // and I've still got nothing
                        if (m_scanIo == null)
                        {
                            return null;
                        }
                    }

                    // create an IMsScanInfoCollection slightly different according to whether we are reading Archer or IMS data

                    // if there's not a cached value, get one
                    if (this.m_scanInfoColl == null)
                    {
                        // look for invariant SCAN info (identical no matter what type of data is being read)
                        IMsScanBinData scanBinData = this.m_scanIo.Data;
                        int[] scanNumbers = scanBinData.OrderedScanIds;

                        // put it in cache
                        MsScanInfoCollection scanInfoColl = new MsScanInfoCollection();
                        scanInfoColl.ScanIdArray = scanNumbers;
                        m_scanInfoColl = scanInfoColl;
                        Dictionary<short, int> frameScanDict = scanInfoColl.FrameTfsScanNumDict;
                        // Scan numbers are 1-based positions in the ordered id array. For example,
                        // the id at index 0 becomes scan 1, no matter what the stored scan id is.
                        for (int indx = 0; indx < scanNumbers.Length; ++indx)
                        {
                            int scanNum = indx + 1;
                            IMsScanBinRecord scanBinRec = scanBinData[scanNumbers[indx]];
                            if (m_hasFrames)
                            {
                                // add to the "universal info" dictionary a wrapper ons an IMS data source
                                m_scanInfoColl.Add(scanNum, new MsScanInfoIms(scanBinRec));
                                // Only non-frame records are entered in the frame-to-scan map, so
                                // each frame id maps to one scan number. A frame id that appears
                                // twice among these records makes Dictionary.Add throw.
                                if (!scanBinRec.IsFrameSpectrum)
                                {
                                    frameScanDict.Add(scanBinRec.FrameId, scanNum);
                                }
                            }
                            else
                            {
                                // add to the "universal info" dictionary a wrapper ons an archer data source
                                m_scanInfoColl.Add(scanNum, new MsScanInfoArcher(scanBinRec));
                            }
                        }
                    }

                    // I should have a cached value now
                    return this.m_scanInfoColl;
                }
            }
        }
        /// <summary>
        /// get a collection of conversion delegates from one frame of reference to another for IMS data
        /// </summary>
        /// <remarks>This object class already defines drift conversion to saturation corrected TOF so a lot of the elements are already specified</remarks>
        IImsUnitConverter IMsScanInfoAccess.FileUnitConverter
        {
            get
            {
                lock (m_lockObj)
                {
                    // The file-level converter is built once and cached. Clear() does not reset
                    // it, so it stays in place across rereads.
                    if (m_imsFileUnitConverter == null)
                    {
                        m_imsFileUnitConverter = new ImsUnitConverter();

                        //
                        //  MASS - average mass cal found in the file
                        //
                        Agilent.MassSpectrometry.ITofCal fileAverageTofCal = null;
                        ITofMassCalibrations tofMassCalReader = this;
                        Agilent.MassSpectrometry.DataAnalysis.IonPolarity desiredPolarity = tofMassCalReader.CalibratedPolarities;
                        // A file average calibration exists only for a single polarity. With mixed
                        // polarity, or when there is no calibration reader, the mass calibration
                        // stays null.
                        if (desiredPolarity == IonPolarity.Positive || desiredPolarity == IonPolarity.Negative)
                        {
                            fileAverageTofCal = tofMassCalReader.FileAverageTofCal(desiredPolarity);
                        }
                        //
                        //  DRIFT - sampling periods and drift range
                        //
                        double massSpecSamplingPeriodMs = 0.0;
                        int maxMsBins = 0;
                        Agilent.MassSpectrometry.MIDAC.IDoubleRange tofRange = null;

                        // loop through methods
                        IImsFrameMethXmlData methData = ((IMsScanInfoAccessInternal)this).FrameMethXmlData;
                        foreach (KeyValuePair<short, IImsFrameMethod> imsFrameMeth in methData)
                        {
                            // reach into the "frame function" for what we need to access specific "by file" meth information
                            IImsFrameMethod methXml = imsFrameMeth.Value;
                            // extract the sampling period and drift range
                            if (massSpecSamplingPeriodMs == 0.0)
                            {
                                massSpecSamplingPeriodMs = methXml.FrameMsXPeriod;
                            }
                            if (methXml.MaxMsBin > maxMsBins)
                            {
                                // The stored maximum is the bin count minus one, so it is the last
                                // valid bin index. The next method is compared against the raw
                                // MaxMsBin, not against this reduced value.
                                maxMsBins = methXml.MaxMsBin - 1;
                                // Worked example: a MaxMsBin of 1000 with a FrameDtPeriod of 0.1
                                // ms gives bins 0 to 999 and a drift range of 0 to 99.9 ms.
                                tofRange = new DoubleRange(0.0, maxMsBins * methXml.FrameDtPeriod, MidacUnits.Milliseconds);
                            }
                        }

                        // collect acquisition times and base peak m/z of the non-frame scans
                        List<double> acqTimeMinuteList = new List<double>();
                        List<double> actualsList = new List<double>();
                        IMsScanInfoCollection scanInfoCollection = ((IMsScanInfoAccess)this).ScanInfoCollection;
                        double scanTime = double.NaN;
                        foreach (KeyValuePair<int, IMsScanInfo> scanNumInfoPair in scanInfoCollection)
                        {
                            IMsScanInfo scanInfo = scanNumInfoPair.Value;
                            // Frame scans are left out, so the acquisition-time axis is built only
                            // from the individual non-frame scans and their base peak m/z.
                            if (!scanInfo.IsFrameScan)
                            {
                                scanTime = scanInfo.AcqTime;
                                acqTimeMinuteList.Add(scanTime);
                                actualsList.Add(scanInfo.BasePeakMz);
                            }
                        }
                        double[] acqTimeMinutes = acqTimeMinuteList.ToArray();
                        double[] actuals = actualsList.ToArray();

                        //
                        //  Give the converter the information it needs  
                        //
                        ((ImsUnitConverter)m_imsFileUnitConverter).DriftXUnitValues(new IntRange(0, maxMsBins), tofRange);
                        ((ImsUnitConverter)m_imsFileUnitConverter).MassXUnitValues(fileAverageTofCal, massSpecSamplingPeriodMs);
                        ((ImsUnitConverter)m_imsFileUnitConverter).AcqTimeXUnitValues(acqTimeMinutes, actuals);
                    }

                    // return the finished converter
                    return m_imsFileUnitConverter;
                }
            }
        }
        /// <summary>
        /// Provide interfaces for transferring between systems of measurement units.
        /// </summary>
        /// <remarks>This object class already defines drift conversion to saturation corrected TOF so a lot of the elements are already specified.</remarks>
        /// <param name="startFrameNum">The first frame number in the range</param>
        /// <param name="endFrameNum">The last frame number in the range</param>
        /// <returns>A collection of conversion delegates from one frame of reference to another for IMS data. </returns>
        IImsUnitConverter IMsScanInfoAccess.FrameUnitConverter(Int32 startFrameNum, Int32 endFrameNum)
        {
            lock (m_lockObj)
            {
                List<Int32> frameNumList = new List<Int32>();
                // The range is inclusive at both ends. For example, 3 to 5 gives frames 3, 4 and
                // 5. If the start is greater than the end, the result is an empty list.
                for (Int32 frameNum = startFrameNum; frameNum <= endFrameNum; frameNum++)
                {
                    frameNumList.Add(frameNum);
                }
                return ((IMsScanInfoAccess)this).FrameUnitConverter(frameNumList);
            }
        }
        /// <summary>
        /// Provide interfaces for transferring between systems of measurement units.
        /// </summary>
        /// <remarks>This object class already defines drift conversion to saturation corrected TOF so a lot of the elements are already specified.</remarks>
        /// <param name="frameNumList">The list of frame numbers</param>
        /// <returns>A collection of conversion delegates from one frame of reference to another for IMS data. </returns>
        IImsUnitConverter IMsScanInfoAccess.FrameUnitConverter(List<Int32> frameNumList)
        {
            lock (m_lockObj)
            {
                return ((IMsScanInfoAccess)this).FrameUnitConverter(frameNumList.ToArray());
            }
        }
        /// <summary>
        /// Provide interfaces for transferring between systems of measurement units.
        /// </summary>
        /// <remarks>This object class already defines drift conversion to saturation corrected TOF so a lot of the elements are already specified.</remarks>
        /// <param name="frameNumArray">The frame numbers</param>
        /// <returns>A collection of conversion delegates from one frame of reference to another for specific IMS frames. </returns>
        IImsUnitConverter IMsScanInfoAccess.FrameUnitConverter(Int32[] frameNumArray)
        {
            //
            // cache reference frame conversion collection in this file wrapper class once we find what we're looking for
            //
            lock (m_lockObj)
            {
                // already cached so return that
                if (m_lastFrameUnitConverter != null &&
                    m_lastFrameUnitConverterFrameNumArray.Length == frameNumArray.Length)
                {
                    Boolean bothArraysMatch = true;
                    for (Int32 i = 0; i < frameNumArray.Length; i++)
                    {
                        if (frameNumArray[i] != m_lastFrameUnitConverterFrameNumArray[i])
                        {
                            bothArraysMatch = false;
                            break;
                        }
                    }
                    if (bothArraysMatch)
                    {
                        return m_lastFrameUnitConverter;
                    }
                }

                //copy the file unit converter. We'll modify the coppied interface with the correct frame information.
                ImsUnitConverter ret = ((IMsScanInfoAccess)this).FileUnitConverter.Clone() as ImsUnitConverter;

                IImsFrameBinData frameData = ((IMsScanInfoAccessInternal)this).FrameBinData;
                IMsScanInfoCollectionInternal scData = ((IMsScanInfoAccess)this).ScanInfoCollection as IMsScanInfoCollectionInternal;

                // get the frame's units
                List<Int32> frameScanNumList = new List<Int32>();
                // A method id of 0 marks that no reference frame has been read yet. An empty frame
                // array leaves all of these values at zero.
                int imsMethodId = 0;
                short frameMassCalId = 0;
                double frameMassPeriodMs = 0.0;
                int frameMaxMs = 0;
                double driftPeriodMs = 0;
                for (Int32 i = 0; i < frameNumArray.Length; i++)
                {
                    Int32 frameNum = frameNumArray[i];
                    short frameId = frameData.FrameIdFromFrameNumber(frameNum);
                    Int32 scanNum32 = scData.FrameTfsScanNumber(frameId);
                    frameScanNumList.Add(scanNum32);

                    // "remember" also the prime reference frame information
                    if (imsMethodId == 0)
                    {
                        IImsFrameBinRecord frameRec = frameData[frameId];
                        IImsFrameMethod imsMeth = frameRec.FrameMethod;
                        imsMethodId = frameRec.FrameMethodId;
                        frameMassCalId = imsMeth.DefMassCalId;
                        frameMassPeriodMs = imsMeth.FrameMsXPeriod;
                        // frameMaxMs is one less than MaxMsPerFrame, so it is the last bin
                        // index. Worked example: a MaxMsPerFrame of 100 gives
                        // frameMaxMs = 99, a bin range of 0 to 99, and a drift end of 99 times
                        // driftPeriodMs.
                        frameMaxMs = imsMeth.MaxMsPerFrame - 1;
                        driftPeriodMs = imsMeth.FrameDtPeriod;
                    }
                }

                // try to use the first method's ref calibration
                ITofMassCalReader localCalReader = this.TofMassCalReader;
                ITofMassCalInfo refCalInfo = localCalReader.GetMassCalInfo(frameMassCalId);
                ITofCal combinedCal = refCalInfo.TofCal(frameScanNumList);

                //
                //  Give the converter the information it needs (mass, time and ion mobility)
                //
                IDoubleRange tof = new DoubleRange(0, frameMaxMs * driftPeriodMs, MidacUnits.Milliseconds);

                ret.MassXUnitValues(combinedCal, frameMassPeriodMs);
                ret.DriftXUnitValues(new IntRange(0, frameMaxMs), tof);

                // cache informtion for the next file unit conversion
                m_lastFrameUnitConverter = ret;
                m_lastFrameUnitConverterFrameNumArray = frameNumArray;

                // return the new converter
                return m_lastFrameUnitConverter;
            }
        }

        /// <summary>
        /// Returns the calibration info object for the specified frame.
        /// </summary>
        ITofMassCalInfo IMsScanInfoAccess.FrameTofMassCalInfo(Int32 frameNumber)
        {
            // this method is a back door to the file reader
            lock (m_lockObj)
            {
                //
                // get the mass calibration id from the frame
                //

                IImsFrameBinData frameData = ((IMsScanInfoAccessInternal)this).FrameBinData;
                short frameId = frameData.FrameIdFromFrameNumber(frameNumber);
                IImsFrameBinRecord frameRec = frameData[frameId];
                IImsFrameMethod imsMeth = frameRec.FrameMethod;
                short massCalId = imsMeth.DefMassCalId;

                ITofMassCalReader localCalReader = this.TofMassCalReader;
                ITofMassCalInfo refCalInfo = localCalReader.GetMassCalInfo(massCalId);
                return refCalInfo;
            }
        }

        /// <summary>
        /// Writes the binary files; makes backups first if requested
        /// </summary>
        /// <param name="makeBackups">True if backup copies should be made before overwriting; false if not</param>
        void IMsScanInfoAccess.WriteFiles(Boolean makeBackups)
        {
            lock (m_lockObj)
            {
                // Writing is refused while acquisition is still running, because the files on disk
                // may still be growing under the acquisition process.
                if (!((IMsScanInfoAccess)this).AcquisitionIsComplete)
                {
                    throw new System.InvalidOperationException("WriteFiles() not a valid call when acquisition is not complete");
                }

                if (m_hasFrames)
                {
                    WriteImsFiles(makeBackups);
                }
                else
                {
                    WriteArcherFiles(makeBackups);
                }
            }
        }

        IonPolarity ITofMassCalibrations.CalibratedPolarities
        {
            get
            {
                lock (m_lockObj)
                {
                    ITofMassCalReader calReader = this.TofMassCalReader;
                    if (calReader != null)
                    {
                        return calReader.CalibrationPolarities;
                    }
                    else
                    {
                        // With no calibration reader the result is Mixed, which keeps the file
                        // converter from requesting an average calibration.
                        return IonPolarity.Mixed;
                    }
                }
            }
        }
        Agilent.MassSpectrometry.ITofCal ITofMassCalibrations.FileAverageTofCal(IonPolarity desiredPolarity)
        {
            lock (m_lockObj)
            {
                if (m_fileAverageTofCalDict == null)
                {
                    m_fileAverageTofCalDict = new Dictionary<short, Agilent.MassSpectrometry.ITofCal>();
                }
                Agilent.MassSpectrometry.ITofCal ret = null;
                ITofMassCalReader calReader = this.TofMassCalReader;
                if (calReader != null)
                {
                    Agilent.MassSpectrometry.DataAnalysis.ITofMassCalInfo calInfo = calReader.GetMassCalInfo(desiredPolarity);
                    if (calInfo != null)
                    {
                        short defaultCalId = calInfo.DefaultCalId;
                        // Averaged calibrations are cached per default calibration id, so repeat
                        // calls do not rebuild the average.
                        if (m_fileAverageTofCalDict.ContainsKey(defaultCalId))
                        {
                            ret = m_fileAverageTofCalDict[defaultCalId];
                            return ret;
                        }
                        // This call creates an average cal based on multiple cal curves in the file - and should always pick the default curve id first
                        m_fileAverageTofCalDict.Add(defaultCalId, calInfo.TofCal(0, 0));
                        ret = m_fileAverageTofCalDict[defaultCalId];
                        return ret;
                    }
                }
                return null;
            }
        }
        Agilent.MassSpectrometry.ITofCal ITofMassCalibrations.ScanTofCal(Int32 scanNumber)
        {
            lock (m_lockObj)
            {
                Agilent.MassSpectrometry.ITofCal ret = null;
                // if we can find the scan header
                IMsScanInfoCollection scInfoColl = ((IMsScanInfoAccess)this).ScanInfoCollection;
                // An unknown scan number returns null. Building the collection may trigger
                // ReadFiles, and if nothing has been read the collection is null and this line
                // throws.
                if (scInfoColl.ContainsKey(scanNumber))
                {
                    // get the frame's mass calibration
                    short massCalId = (short)scInfoColl[scanNumber].DefaultMassCalId;
                    ITofMassCalReader calReader = this.TofMassCalReader;

                    // the paranoia check should never happen
                    if (calReader != null && calReader.ContainsCalId(massCalId))
                    {
                        ITofMassCalInfo calInfo = calReader.GetMassCalInfo(massCalId);

                        // use the frame's mass calibration to get the mass from time delegate
                        ret = calInfo.TofCal(scanNumber);
                        return ret;
                    }
                }
                return null;
            }
        }
        ITofMassCalReader ITofMassCalibrations.TofCalReader
        {
            get
            {
                lock (m_lockObj)
                {
                    return this.TofMassCalReader;
                }
            }
        }

        // Implementation of the inta-library contractual portion of IMsScanInfoAccess

        IMsScanBinHeader IMsScanInfoAccessInternal.MsScanBinHeader
        {
            get
            {
                lock (m_lockObj)
                {
                    // if we haven not read anything because this method was the first called
                    if (m_scanIo == null)
                    {
                        ((IMsScanInfoAccess)this).ReadFiles();
                    }

                    if (m_scanIo != null)
                    {
                        IMsScanBinDataPrivate msBinData = m_scanIo.Data as IMsScanBinDataPrivate;
                        if (msBinData != null)
                        {
                            return msBinData.ScanBinHeader;
                        }
                    }
                    return null;
                }
            }
        }
        IImsFrameBinData IMsScanInfoAccessInternal.FrameBinData
        {
            get
            {
                lock (m_lockObj)
                {
                    // if we haven not read anything because this method was the first called
                    if (m_frameIo == null)
                    {
                        ((IMsScanInfoAccess)this).ReadFiles();
                    }

                    if (m_frameIo != null)
                    {
                        return m_frameIo.Data;
                    }
                    return null;
                }
            }
        }
        IImsFrameXsdData IMsScanInfoAccessInternal.FrameXsdData
        {
            get
            {
                lock (m_lockObj)
                {
                    // if we haven not read anything because this method was the first called
                    if (m_frameIo == null)
                    {
                        ((IMsScanInfoAccess)this).ReadFiles();
                    }

                    if (m_frameIo != null)
                    {
                        return m_frameIo.CurrentSchema;
                    }
                    return null;
                }
            }
        }
        Agilent.MassSpectrometry.DataAnalysis.IImsFrameMethXmlData IMsScanInfoAccessInternal.FrameMethXmlData
        {
            get
            {
                lock (m_lockObj)
                {
                    // go get the data if I need it
                    if (m_methIo == null)
                    {
                        ((IMsScanInfoAccess)this).ReadFiles();
                    }

                    if (m_methIo != null)
                    {
                        return m_methIo.Data;
                    }
                    return null;
                }
            }
        }
        #region COMMON INTERFACE IMPLEMENTATION

        public CancelIndicator CancelIndicator
        {
            get
            {
                return m_cancelIndicator;
            }
            set
            {
                m_cancelIndicator = value;
            }
        }

        public event ProgressEventHandler ProgressEvent;

        private void ClearProgress()
        {
            m_lastReportedPct = 0;
        }

        /// <summary>
        /// We're trying to find about how much of the post processing is complete
        /// </summary>
        /// <param name="stage"></param>
        /// <param name="message"></param>
        /// <param name="pctComplete"></param>
        /// <param name="forceMessage"></param>
        private void NotifyAlgorithmProgress(ProgressStage stage, String message, double pctComplete, Boolean forceMessage)
        {
            // The value is capped below 100 so that this class never reports completion itself.
            // 99.99 rounds to 100 only when it is passed through Math.Round.
            if (pctComplete >= 100) { pctComplete = 99.99; }
            int pctInt = (int)Math.Round(pctComplete, 0);

            // Events are raised only when the whole percentage goes up, which suppresses repeated
            // or falling values unless forceMessage is set. ClearProgress resets the baseline to
            // 0.
            if (forceMessage || pctInt > m_lastReportedPct)
            {
                m_lastReportedPct = pctInt;
                ProgressEventArgs args = new ProgressEventArgs(stage, message, pctInt);
                EventHelper.FireEventSynchronously(ProgressEvent, new object[] { this, args });
            }
        }

        /// <summary>
        /// The IMS scan file reader relays progress back to us here. The progress indicator should match that of 
        /// the lower-level algorithm progress which starts at the low numbers and moves up towards 100. 
        /// However, before raising an event up oour chain we need to protect against our subscribers
        /// mistakenly thinking we're all the way done when really only the low-level algorithm is
        /// done
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="progressEventArgs"></param>
        private void OnLowerLevelAlgorithm_ProgressEvent(object sender, ProgressEventArgs progressEventArgs)
        {
            // don't raise a "done" if the low-level algorithm is done (next level has to raise that)
            double rawLowerValue = (progressEventArgs.PercentComplete >= 100) ? 95 : progressEventArgs.PercentComplete;

            // scale the "lower level" to where we put it
            double amountSoFar = (m_lowerLevelAlgorithm_PercentEnd - m_lowerLevelAlgorithm_PercentStart) * (rawLowerValue / 100.0);
            double scaledPercentComplete = m_lowerLevelAlgorithm_PercentStart + amountSoFar;

            // raise the event
            NotifyAlgorithmProgress(progressEventArgs.ProgressStage, progressEventArgs.StageMessage, scaledPercentComplete, false);
        }


        #endregion

        /// <summary>
        /// Reads the MSScan.bin file of non-IMS data
        /// </summary>
        /// <param name="maxNumScans">The maximum number of scans to read</param>
        private void ReadArcherFiles(Int32 maxNumScans)
        {
            lock (m_lockObj)
            {
                // Any failure in the non-IMS read leaves m_scanIo null and is passed on to the
                // caller.
                try
                {
                    m_scanIo = null;
                    try
                    {
                        m_scanIo = new MsScanBinIo_Archer(m_dataFilePath);
                        m_scanIo.ReadFile(maxNumScans);
                    }
                    finally
                    {
                        // Close runs even after a successful read. The data stays reachable
                        // through m_scanIo.Data afterwards, and later WriteFile calls go to the
                        // same object.
                        if (m_scanIo != null)
                        {
                            m_scanIo.Close();
                        }
                    }
                }
                catch (System.Exception)
                {
                    // a partly read reader is not kept
                    m_scanIo = null;
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads the IMS method, frame and scan files and links their contents
        /// </summary>
        /// <returns>True if all files were read; false if the read was cancelled</returns>
        private Boolean ReadImsFiles()
        {
            lock (m_lockObj)
            {
                ImsFrameBinRecord.ISSUE_ZERO_FIELD_WARNING = true;
                NotifyAlgorithmProgress(ProgressStage.Processing, "Reading IM-MS files", 0.0, false);

                // The member readers are cleared first and assigned only after all three reads
                // finish without cancel. Until then, a failed or cancelled read leaves them null,
                // and callers see nothing read.
                m_frameIo = null;
                m_scanIo = null;
                ImsFrameMethXmlIo methIo = null;
                IImsFrameBinIo frameIo = null;
                IMsScanBinIo scanIo = null;

                // the frame methods
                try
                {
                    methIo = new ImsFrameMethXmlIo(m_dataFilePath);
                    methIo.ReadFile();
                }
                catch (System.Exception exc)
                {
                    // A method-file failure is wrapped with the file name. Frame and scan failures
                    // propagate as they were thrown.
                    throw new System.Exception("Error reading IMSFrameMeth.xml file: " + exc.Message, exc);
                }
                if (m_cancelIndicator != null && m_cancelIndicator.Cancel)
                {
                    return false;
                }

                // the frames
                try
                {
                    frameIo = new ImsFrameBinIo(m_dataFilePath, m_fieldCorrectionFactor);
                    frameIo.ReadFile(-1);
                }
                finally
                {
                    if (frameIo != null)
                    {
                        frameIo.Close();
                    }
                }
                if (m_cancelIndicator != null && m_cancelIndicator.Cancel)
                {
                    return false;
                }

                // the scans, which report their own progress
                m_lowerLevelAlgorithm_PercentStart = 1;
                m_lowerLevelAlgorithm_PercentEnd = 98;
                try
                {
                    scanIo = new MsScanBinIo_Ims(m_dataFilePath);
                    IInterruptAlgorithm interruptible = scanIo as IInterruptAlgorithm;
                    if (interruptible != null)
                    {
                        interruptible.CancelIndicator = m_cancelIndicator;
                        interruptible.ProgressEvent += m_lowerLevelAlgorithm_ProgressEventHandler;
                    }
                    try
                    {
                        scanIo.ReadFile(-1);
                    }
                    finally
                    {
                        if (interruptible != null)
                        {
                            // The handler is detached in finally so that a reader that has thrown
                            // does not keep a reference to this object.
                            interruptible.ProgressEvent -= m_lowerLevelAlgorithm_ProgressEventHandler;
                        }
                    }
                }
                finally
                {
                    if (scanIo != null)
                    {
                        scanIo.Close();
                    }
                }
                if (m_cancelIndicator != null && m_cancelIndicator.Cancel)
                {
                    return false;
                }

                // keep what was read
                m_methIo = methIo;
                m_frameIo = frameIo;
                m_scanIo = scanIo;

                NotifyAlgorithmProgress(ProgressStage.Processing, "Link data", 99.0, false);
                // Linking comes after all three readers are assigned. Frames must be linked to
                // methods and scans before frame records expose their FrameMethod.
                m_frameIo.Data.LinkToMethods(m_methIo.Data);
                m_frameIo.Data.LinkToScanRecords(m_scanIo.Data);
                return true;
            }
        }

        /// <summary>
        /// Writes the IMS method, frame and scan files; restores the backups if writing fails
        /// </summary>
        /// <param name="makeBackups">True if backup copies should be made before overwriting; false if not</param>
        private void WriteImsFiles(Boolean makeBackups)
        {
            // Writing needs the readers from an earlier successful ReadFiles, and Clear() disposes
            // of them.
            if (m_methIo == null || m_frameIo == null || m_scanIo == null)
            {
                throw new System.InvalidOperationException("Can't write files; none are currently open");
            }

            string methBackupPath = null;
            string frameBackupPath = null;
            string scanBackupPath = null;
            string methFilePath = Path.Combine(m_acqDataPath, "IMSFrameMeth.xml");
            string frameFilePath = Path.Combine(m_acqDataPath, "IMSFrame.bin");
            string scanFilePath = Path.Combine(m_acqDataPath, "MSScan.bin");

            if (makeBackups)
            {
                methBackupPath = MsFileActions.GetNewAcqDataTempFilePath(m_dataFilePath, "IMSFrameMeth.xml");
                frameBackupPath = MsFileActions.GetNewAcqDataTempFilePath(m_dataFilePath, "IMSFrame.bin");
                scanBackupPath = MsFileActions.GetNewAcqDataTempFilePath(m_dataFilePath, "MSScan.bin");
                try
                {
                    // The files are moved, not copied, so the original names are free until the
                    // write recreates them. The order is method, frame, then scan.
                    File.Move(methFilePath, methBackupPath);
                    File.Move(frameFilePath, frameBackupPath);
                    File.Move(scanFilePath, scanBackupPath);
                }
                catch (System.Exception exc)
                {
                    // put back whatever was already moved
                    if (File.Exists(scanBackupPath))
                    {
                        File.Move(scanBackupPath, scanFilePath);
                    }
                    if (File.Exists(frameBackupPath))
                    {
                        File.Move(frameBackupPath, frameFilePath);
                    }
                    if (File.Exists(methBackupPath))
                    {
                        File.Move(methBackupPath, methFilePath);
                    }
                    throw new System.Exception("Couldn't back up all IMS output files; none were changed", exc);
                }
            }

            try
            {
                m_methIo.WriteFile();
                m_frameIo.WriteFile();
                m_scanIo.WriteFile();
            }
            catch (System.Exception)
            {
                // restore the backups over whatever was partially written
                if (methBackupPath != null && File.Exists(methBackupPath))
                {
                    if (File.Exists(methFilePath))
                    {
                        File.Delete(methFilePath);
                    }
                    File.Move(methBackupPath, methFilePath);
                }
                if (frameBackupPath != null && File.Exists(frameBackupPath))
                {
                    if (File.Exists(frameFilePath))
                    {
                        File.Delete(frameFilePath);
                    }
                    File.Move(frameBackupPath, frameFilePath);
                }
                if (scanBackupPath != null && File.Exists(scanBackupPath))
                {
                    if (File.Exists(scanFilePath))
                    {
                        File.Delete(scanFilePath);
                    }
                    File.Move(scanBackupPath, scanFilePath);
                }
                // The original exception is rethrown with its stack trace kept once the files have
                // been restored.
                throw;
            }
        }

        /// <summary>
        /// Writes the MSScan.bin file of non-IMS data; restores the backup if writing fails
        /// </summary>
        /// <param name="makeBackups">True if a backup copy should be made before overwriting; false if not</param>
        private void WriteArcherFiles(Boolean makeBackups)
        {
            if (m_scanIo == null)
            {
                throw new System.InvalidOperationException("Can't write files; none is currently open");
            }

            string scanBackupPath = null;
            string scanFilePath = Path.Combine(m_acqDataPath, "MSScan.bin");

            if (makeBackups)
            {
                scanBackupPath = MsFileActions.GetNewAcqDataTempFilePath(m_dataFilePath, "MSScan.bin");
                try
                {
                    // Moving the file out of the way leaves the scan path free for WriteFile.
                    File.Move(scanFilePath, scanBackupPath);
                }
                catch (System.Exception exc)
                {
                    // If the move failed, File.Exists is normally false here and nothing is moved
                    // back.
                    if (File.Exists(scanBackupPath))
                    {
                        File.Move(scanBackupPath, scanFilePath);
                    }
                    throw new System.Exception("Couldn't back up all MassHunter output files; none was changed", exc);
                }
            }

            try
            {
                m_scanIo.WriteFile();
            }
            catch (System.Exception)
            {
                // restore the backup over whatever was partially written
                if (scanBackupPath != null && File.Exists(scanBackupPath))
                {
                    if (File.Exists(scanFilePath))
                    {
                        File.Delete(scanFilePath);
                    }
                    File.Move(scanBackupPath, scanFilePath);
                }
                throw;
            }
        }

        /// <summary>
        /// Maps a scan header field to the equivalent scan info field
        /// </summary>
        private ScanInfoField ScanHdrToScanInfoField(MsScanHdrField hdrField)
        {
            switch (hdrField)
            {
                case MsScanHdrField.AbundLimit:
                    return ScanInfoField.AbundLimit;
                case MsScanHdrField.ActualsOffset:
                    return ScanInfoField.ActualsOffset;
                case MsScanHdrField.BaseMsAbund:
                    return ScanInfoField.BaseMsAbund;
                case MsScanHdrField.BaseMsBin:
                    return ScanInfoField.BaseMsBin;
                case MsScanHdrField.BasePeakMz:
                    return ScanInfoField.BasePeakMz;
                case MsScanHdrField.BasePeakAbund:
                    return ScanInfoField.BasePeakAbund;
                case MsScanHdrField.ChargeState:
                    return ScanInfoField.ChargeState;
                case MsScanHdrField.ChromScaleFactor:
                    return ScanInfoField.ChromScaleFactor;
                case MsScanHdrField.CollisionEnergy:
                    return ScanInfoField.CollisionEnergy;
                case MsScanHdrField.CompensationField:
                    return ScanInfoField.CompensationField;
                case MsScanHdrField.CycleNumber:
                    return ScanInfoField.CycleNumber;
                case MsScanHdrField.DdParentMzOfInterest:
                    return ScanInfoField.DdParentMzOfInterest;
                case MsScanHdrField.DdScanId1:
                    return ScanInfoField.DdScanID1;
                case MsScanHdrField.DdScanId2:
                    return ScanInfoField.DdScanID2;
                case MsScanHdrField.DdScanId3:
                    return ScanInfoField.DdScanID3;
                case MsScanHdrField.DefaultMassCalId:
                    return ScanInfoField.DefaultMassCalId;
                case MsScanHdrField.DetectorGain:
                    return ScanInfoField.DetectorGain;
                case MsScanHdrField.DispersionField:
                    return ScanInfoField.DispersionField;
                case MsScanHdrField.DriftBin:
                    return ScanInfoField.DriftBin;
                case MsScanHdrField.DwellTime:
                    return ScanInfoField.DwellTime;
                case MsScanHdrField.FirstNzMsBin:
                    return ScanInfoField.FirstNzMsBin;
                case MsScanHdrField.FragMode:
                    return ScanInfoField.FragMode;
                case MsScanHdrField.Fragmentor:
                    return ScanInfoField.Fragmentor;
                case MsScanHdrField.IonizationMode:
                    return ScanInfoField.IonizationMode;
                case MsScanHdrField.IonPolarity:
                    return ScanInfoField.IonPolarity;
                case MsScanHdrField.IsCollisionEnergyDynamic:
                    return ScanInfoField.CollisionEnergyIsDynamic;
                case MsScanHdrField.IsFragmentorDynamic:
                    return ScanInfoField.FragmentorIsDynamic;
                case MsScanHdrField.LastNzMsBin:
                    return ScanInfoField.LastNzMsBin;
                case MsScanHdrField.MassCalOffset:
                    return ScanInfoField.MassCalOffset;
                case MsScanHdrField.MeasuredMzMax:
                    return ScanInfoField.MeasuredMzMax;
                case MsScanHdrField.MeasuredMzMin:
                    return ScanInfoField.MeasuredMzMin;
                case MsScanHdrField.MsLevel:
                    return ScanInfoField.MsLevel;
                case MsScanHdrField.MsPeakByteCount:
                    return ScanInfoField.MsPeakByteCount;
                case MsScanHdrField.MsPeakMaxMz:
                    return ScanInfoField.MsPeakMaxMz;
                case MsScanHdrField.MsPeakMinMz:
                    return ScanInfoField.MsPeakMinMz;
                case MsScanHdrField.MsPeakByteOffset:
                    return ScanInfoField.MsPeakByteOffset;
                case MsScanHdrField.MsPeakPointCount:
                    return ScanInfoField.MsPeakPointCount;
                case MsScanHdrField.MsPeakFmtId:
                    return ScanInfoField.MsPeakFmtId;
                case MsScanHdrField.MsProfByteCount:
                    return ScanInfoField.MsProfByteCount;
                case MsScanHdrField.MsProfFullByteCount:
                    return ScanInfoField.MsProfFullByteCount;
                case MsScanHdrField.MsProfByteOffset:
                    return ScanInfoField.MsProfByteOffset;
                case MsScanHdrField.MsProfPointCount:
                    return ScanInfoField.MsProfPointCount;
                case MsScanHdrField.MsProfNzPointCount:
                    return ScanInfoField.MsProfNzPointCount;
                case MsScanHdrField.MsProfFmtId:
                    return ScanInfoField.MsProfFmtId;
                case MsScanHdrField.MzIsolationWidth:
                    return ScanInfoField.MzIsolationWidth;
                case MsScanHdrField.MzOfInterest:
                    return ScanInfoField.MzOfInterest;
                case MsScanHdrField.NumActuals:
                    return ScanInfoField.NumActuals;
                case MsScanHdrField.ScanId:
                    return ScanInfoField.ScanId;
                case MsScanHdrField.ScanTime:
                    return ScanInfoField.AcqTime;
                case MsScanHdrField.ScanType:
                    return ScanInfoField.MsScanType;
                case MsScanHdrField.Status:
                    return ScanInfoField.Status;
                case MsScanHdrField.Threshold:
                    return ScanInfoField.Threshold;
                case MsScanHdrField.Tic:
                    return ScanInfoField.Tic;
                case MsScanHdrField.TimeSegmentId:
                    return ScanInfoField.TimeSegId;
                case MsScanHdrField.TofBasePeakAbund:
                    return ScanInfoField.BasePeakAbund;
                case MsScanHdrField.TofBasePeakMz:
                    return ScanInfoField.BasePeakMz;
                case MsScanHdrField.XPeriod:
                    return ScanInfoField.MsXPeriod;
                case MsScanHdrField.XSpecificByteCount:
                    return ScanInfoField.XSpecificByteCount;
                case MsScanHdrField.XSpecificOffset:
                    return ScanInfoField.XSpecificOffset;
                case MsScanHdrField.Unspecified:
                default:
                    return ScanInfoField.Unspecified;
            }
        }

        /// <summary>
        /// Maps an IMS frame field to the equivalent scan info field
        /// </summary>
        private ScanInfoField FrameFieldToScanInfoField(ImsFrameField frameField)
        {
            switch (frameField)
            {
                case ImsFrameField.ActualsOffset:
                    return ScanInfoField.ActualsOffset;
                case ImsFrameField.CycleNumber:
                    return ScanInfoField.CycleNumber;
                case ImsFrameField.FirstNonzeroDriftBin:
                    return ScanInfoField.FirstNzDriftBin;
                case ImsFrameField.FragClass:
                    return ScanInfoField.FragClass;
                case ImsFrameField.FragEnergy:
                    return ScanInfoField.FragEnergy;
                case ImsFrameField.FrameBaseAbund:
                    return ScanInfoField.FrameBaseAbund;
                case ImsFrameField.FrameBaseDriftBin:
                    return ScanInfoField.FrameBaseDriftBin;
                case ImsFrameField.FrameBaseMsBin:
                    return ScanInfoField.FrameBaseMsBin;
                case ImsFrameField.FrameScanTime:
                    return ScanInfoField.AcqTime;
                case ImsFrameField.FrameSpecAbundLimit:
                    return ScanInfoField.AbundLimit;
                case ImsFrameField.FrameTic:
                    return ScanInfoField.FrameTic;
                case ImsFrameField.ImsField:
                    return ScanInfoField.DriftField;
                case ImsFrameField.ImsPressure:
                    return ScanInfoField.DriftPressure;
                case ImsFrameField.ImsTrapPressure:
                    return ScanInfoField.TrapPressure;
                case ImsFrameField.ImsTemperature:
                    return ScanInfoField.DriftTemperature;
                case ImsFrameField.ImsTrapTime:
                    return ScanInfoField.ImsTrapTime;
                case ImsFrameField.IsolationEndMz:
                    return ScanInfoField.IsolationEndMz;
                case ImsFrameField.IsolationMz:
                    return ScanInfoField.IsolationMz;
                case ImsFrameField.IsolationStartMz:
                    return ScanInfoField.IsolationStartMz;
                case ImsFrameField.IsolationZ:
                    return ScanInfoField.ChargeState;
                case ImsFrameField.LastNonzeroDriftBin:
                    return ScanInfoField.LastNzDriftBin;
                case ImsFrameField.MassCalOffset:
                    return ScanInfoField.MassCalOffset;
                case ImsFrameField.NumTransients:
                    return ScanInfoField.NumTransients;
                case ImsFrameField.TimeSegmentId:
                    return ScanInfoField.TimeSegId;
                case ImsFrameField.UnknownByte:
                    return ScanInfoField.UnknownByte;
                case ImsFrameField.UnknownDouble:
                    return ScanInfoField.UnknownDouble;
                case ImsFrameField.UnknownFloat:
                    return ScanInfoField.UnknownFloat;
                case ImsFrameField.UnknownInt:
                    return ScanInfoField.UnknownInt;
                case ImsFrameField.UnknownLong:
                    return ScanInfoField.UnknownLong;
                case ImsFrameField.UnknownShort:
                    return ScanInfoField.UnknownShort;
                case ImsFrameField.Unknown:
                default:
                    return ScanInfoField.Unspecified;
            }
        }

        /// <summary>
        /// True if MSPeak.bin was last written within 5 seconds of MSScan.bin
        /// </summary>
        private Boolean MsPeakTimeMatchesMsScanTime()
        {
            string scanFileName = "MSScan.bin";
            string peakFileName = "MSPeak.bin";
            DirectoryInfo acqDataDir = new DirectoryInfo(m_acqDataPath);
            FileInfo[] files = acqDataDir.GetFiles(scanFileName);
            // If the file is missing, or the name matches more than one file, the result is false.
            if (files.Length == 1)
            {
                DateTime scanWriteTime = files[0].LastWriteTime;
                files = acqDataDir.GetFiles(peakFileName);
                if (files.Length == 1)
                {
                    // The window is inclusive at both ends. For example, a scan file written at
                    // 10:00:00 matches a peak file written between 09:59:55 and 10:00:05.
                    DateTime earliest = scanWriteTime.AddSeconds(-5.0);
                    DateTime latest = scanWriteTime.AddSeconds(5.0);
                    DateTime peakWriteTime = files[0].LastWriteTime;
                    if (DateTime.Compare(peakWriteTime, earliest) >= 0 && DateTime.Compare(peakWriteTime, latest) <= 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True if MSMassCal.bin was last written within 5 seconds of MSScan.bin
        /// </summary>
        private Boolean MsCalTimeMatchesMsScanTime()
        {
            string scanFileName = "MSScan.bin";
            string calFileName = "MSMassCal.bin";
            DirectoryInfo acqDataDir = new DirectoryInfo(m_acqDataPath);
            FileInfo[] files = acqDataDir.GetFiles(scanFileName);
            if (files.Length == 1)
            {
                DateTime scanWriteTime = files[0].LastWriteTime;
                files = acqDataDir.GetFiles(calFileName);
                if (files.Length == 1)
                {
                    // The window is inclusive at both ends, ±5 seconds around the last write of
                    // MSScan.bin.
                    DateTime earliest = scanWriteTime.AddSeconds(-5.0);
                    DateTime latest = scanWriteTime.AddSeconds(5.0);
                    DateTime calWriteTime = files[0].LastWriteTime;
                    if (DateTime.Compare(calWriteTime, earliest) >= 0 && DateTime.Compare(calWriteTime, latest) <= 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the name of the oldest MSScan.bin backup file, or null if there is none
        /// </summary>
        private string OldestBackupMSScanFile()
        {
            // This builds the search pattern "MSScan[*].bin" for bracketed backup names.
            string prefix = "MSScan.bin".Replace(".bin", "");
            string searchPattern = string.Format("{0}[*].bin", prefix);
            DirectoryInfo acqDataDir = new DirectoryInfo(m_acqDataPath);
            FileInfo[] files = acqDataDir.GetFiles(searchPattern);
            // Starting at the current time means a backup dated in the future is never chosen. An
            // empty directory returns null.
            DateTime oldestTime = DateTime.Now;
            string oldestName = null;
            foreach (FileInfo file in files)
            {
                DateTime writeTime = file.LastWriteTime;
                if (DateTime.Compare(writeTime, oldestTime) < 0)
                {
                    oldestTime = writeTime;
                    oldestName = file.Name;
                }
            }
            return oldestName;
        }

        /// <summary>
        /// Returns the name of the backup file written closest in time to the given scan file (within 45 seconds), or null
        /// </summary>
        /// <param name="msScanFile">The scan file to compare against</param>
        /// <param name="prefix">The backup file name prefix</param>
        /// <param name="extNoDot">The backup file extension without the dot</param>
        /// <param name="othersExist">True if other backup files exist besides the one returned</param>
        private string MatchingBackupFileName(string msScanFile, string prefix, string extNoDot, out Boolean othersExist)
        {
            othersExist = false;
            DirectoryInfo acqDataDir = new DirectoryInfo(m_acqDataPath);
            FileInfo[] files = acqDataDir.GetFiles(msScanFile);
            // The method returns null unless exactly one scan file matches. othersExist stays
            // false in that case.
            if (files.Length != 1)
            {
                return null;
            }
            DateTime scanWriteTime = files[0].LastWriteTime;
            string searchPattern = string.Format("{0}[*].{1}", prefix, extNoDot);
            files = acqDataDir.GetFiles(searchPattern);
            // More than one backup on disk always means others exist, whichever one is matched.
            if (files.Length > 1)
            {
                othersExist = true;
            }
            string matchName = null;
            double smallestDiffMs = double.MaxValue;
            foreach (FileInfo file in files)
            {
                DateTime writeTime = file.LastWriteTime;
                TimeSpan diff = scanWriteTime.Subtract(writeTime);
                // Days are not included in this difference, so write times one or more whole days
                // apart can appear close. Worked example: 1 minute 2.5 seconds gives 62500 ms.
                double diffMs = Math.Abs(diff.Milliseconds + diff.Seconds * 1000 + diff.Minutes * 60000 + diff.Hours * 3600000);
                if (diffMs < smallestDiffMs)
                {
                    smallestDiffMs = diffMs;
                    matchName = file.Name;
                }
                else
                {
                    othersExist = true;
                }
                // A best match more than 45000 ms away is discarded. Because this check runs
                // inside the loop, a later and closer file can still become the match.
                if (smallestDiffMs > 45000.0 && matchName != null)
                {
                    matchName = null;
                    othersExist = true;
                }
            }
            return matchName;
        }

        /// <summary>
        /// Deletes all backup files with the given prefix and extension
        /// </summary>
        private void RemoveBackupFiles(string prefix, string extNoDot)
        {
            DirectoryInfo acqDataDir = new DirectoryInfo(m_acqDataPath);
            string searchPattern = string.Format("{0}[*].{1}", prefix, extNoDot);
            FileInfo[] files = acqDataDir.GetFiles(searchPattern);
            foreach (FileInfo file in files)
            {
                // Files can disappear between the listing and the delete, so each one is checked
                // first.
                if (File.Exists(file.FullName))
                {
                    File.Delete(file.FullName);
                }
            }
        }

        /// <summary>
        /// The mass calibration reader, created and given the calibration overrides on first use
        /// </summary>
        private ITofMassCalReader TofMassCalReader
        {
            get
            {
                lock (m_lockObj)
                {
                    // The default calibration is read once per reader. Clear() drops the reader,
                    // so the next access reads it again.
                    if (m_calReader == null)
                    {
                        m_calReader = new TofMassCalReader(m_contentsReader);
                        m_calReader.ReadDefaultCalibration();
                    }
                    // Overrides are applied on first access after creation or after Clear().
                    // Passing this object gives the reader access back to the scan data, so
                    // ReadFiles may be triggered inside this lock. That is allowed because the
                    // monitor is re-entrant.
                    if (!m_calOverridesRead)
                    {
                        m_calReader.ReadCalibrationOverrides(this);
                        m_calOverridesRead = true;
                    }
                    return m_calReader;
                }
            }
        }
    }
}
