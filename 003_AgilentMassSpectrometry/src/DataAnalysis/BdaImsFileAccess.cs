/*
 * Reads an ion-mobility mass spectrometry data folder. Opening only checks the AcqData layout;
 * frame records, frame methods and a whole-file summary are loaded lazily by ReadFileEssentials
 * the first time a query needs them. Public entry points lock one object, reset per-call progress,
 * load essentials, then hand off to private Func* and Get* helpers. Those helpers combine frame
 * and scan records into extraction details, frame info, filtered frame lists, chromatograms and 2D
 * or 3D slices. High/low fragmentation files are handled as cycles of frames, which shapes
 * frame-range expansion, cycle lists, chromatogram pairing and the overview slices. Slices live in
 * three bookmark-keyed caches, the last MakeMsSpecDetails result is memoized, and long reads
 * report progress and poll a cancel indicator.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using Agilent.MassSpectrometry.DataAnalysis.IMS;           // ImsMassSpectrumReader
    using Agilent.MassSpectrometry.MIDAC;
    using Agilent.MSAcquisition.SampleInfoRW;  // IAgtSampleInfoReader
    using Agilent.MassSpectrometry.MSData;
    using MidacLib = Agilent.MassSpectrometry.MIDAC;
    using Agilent.MSTofFactory;
    using Agilent.TofMethodXml;

    /// <summary>
    /// One object implements file access, raw data access, progress/cancellation and the 4D slice
    /// interface, so FourDSlice hands back this same instance. Most interface members take
    /// m_lockObj before touching file state. The private helpers below assume the caller already
    /// holds it, or at least that no other thread is using the object at the same time.
    /// </summary>
    class BdaImsFileAccess : DisposableBase, IBdaImsFileAccess, IBdaImsFileData, IInterruptAlgorithm, IIms4DSlice
    {
        /// <summary>
        /// Guards all file state. .NET monitors are reentrant, so a locked member may call another
        /// locking member on the same thread. FuncFileInfo relies on this when it calls
        /// FrameCycleInfo, and ReadFileEssentials relies on it when it calls GetSampleInfoData.
        /// </summary>
        object m_lockObj = new object();

        /// <summary>
        /// Set only after every reader in OpenFile has been built. ValidateFileIsOpen treats a null
        /// or empty path as meaning no file is open.
        /// </summary>
        string m_dataFilePath;
        ContentsXmlReader m_contentsXmlReader;
        IMsScanInfoAccess m_msScanInfoAccess;
        IMsScanInfoAccessInternal m_msScanInfoAccessInternal;
        ITofMassCalReader m_tofMassCalReader;
        /// <summary>
        /// m_frameBinData, m_frameMethData and m_imsFileInfo are the file essentials.
        /// ReadFileEssentials fills them and ValidateEssentialsAreRead requires all three. Most
        /// frame lookups below index m_frameBinData by frame id and m_frameMethData by frame method
        /// id.
        /// </summary>
        IImsFrameBinData m_frameBinData;
        IImsFrameMethXmlData m_frameMethData;
        IImsFileInfo m_imsFileInfo;
        /// <summary>
        /// Whole-file cycle list, built lazily by FuncFileInfo and handed to the file info object.
        /// It is reset to null whenever essentials are rebuilt or the file is closed, so the next
        /// FuncFileInfo call builds it again.
        /// </summary>
        List<IImsFrameCycleInfo> m_wholeFileCycleInfo;
        /// <summary>
        /// Created on first use by the SpectrumReader property and closed by FuncClose.
        /// </summary>
        ImsMassSpectrumReader m_spectrumReader;
        /// <summary>
        /// Holds Mz-vs-Dt slices produced by GetMzVsDtSlice.
        /// </summary>
        Ims3DSliceCache m_frameSliceCache;
        /// <summary>
        /// Holds the Dt-vs-Rt and Mz-vs-Rt overview slices.
        /// </summary>
        Ims3DSliceCache m_overviewSliceCache;
        /// <summary>
        /// Holds chromatograms from both the single-class and the high/low chromatogram paths.
        /// </summary>
        Ims2DSliceCache m_chromatogramSliceCache;
        /// <summary>
        /// These five fields memoize the last MakeMsSpecDetails call. The sorted frame numbers, a
        /// converter clone and the abundance measure form the key. The returned details, the
        /// drift-bin count and the trap-pressure flag form the cached value.
        /// </summary>
        int[] m_lastMakeMsSpecDetailsFrameNumArray;
        IImsUnitConverter m_lastMakeMsSpecDetailsImsConverter;
        AbundanceMeasure m_lastMakeMsSpecDetailsAbundMeasure;
        IExtractDetailsMsSpec m_lastMakeMsSpecDetailsReturn;
        int m_lastMakeMsSpecDetailsMaxNonTfsDtBins;
        bool m_lastFileHasTrapPressure;
        /// <summary>
        /// Drift length handed to the scan info access when a file is opened. Init chooses between
        /// the standard and the effective length.
        /// </summary>
        double m_effectiveDriftLengthCm;
        CancelIndicator m_cancelIndicator;
        /// <summary>
        /// Highest rounded percent already reported in the current call. NotifyAlgorithmProgress
        /// fires an event only when a new value exceeds it, unless the message is forced.
        /// </summary>
        int m_lastReportedPct;
        /// <summary>
        /// Text placed in front of stage messages forwarded from a lower-level algorithm.
        /// </summary>
        string m_progressMessagePrefix;
        /// <summary>
        /// Delegate cached once, so ReadFileEssentials can add and later remove the identical
        /// instance on the inner algorithm's ProgressEvent.
        /// </summary>
        ProgressEventHandler m_lowerLevelAlgorithm_ProgressEventHandler;
        /// <summary>
        /// Start and end of the window, in percent of this call's progress, into which a
        /// lower-level algorithm's 0-100 progress is mapped.
        /// </summary>
        int m_lowerLevelAlgorithm_PercentStart;
        int m_lowerLevelAlgorithm_PercentEnd = 100;

        /// <summary>
        /// When true, NoteException raises a debug assertion carrying the exception text before the
        /// caller rethrows. Debug.Assert is compiled out of builds without DEBUG, so the flag then
        /// has no visible effect.
        /// </summary>
        public static bool AssertOnNotedExceptions = true;

        /// <summary>
        /// Uses the standard drift length.
        /// </summary>
        public BdaImsFileAccess()
        {
            Init(false);
        }

        /// <summary>
        /// Passing true makes the scan info access use the effective drift length instead of the
        /// standard one.
        /// </summary>
        public BdaImsFileAccess(bool adjustFieldValues)
        {
            Init(adjustFieldValues);
        }

        /// <summary>
        /// Resets file state and creates the three slice caches. The cache objects survive
        /// FuncClose and are dropped only by Cleanup.
        /// </summary>
        void Init(bool adjustFieldValues)
        {
            m_dataFilePath = null;
            m_contentsXmlReader = null;
            m_msScanInfoAccess = null;
            m_msScanInfoAccessInternal = null;
            m_tofMassCalReader = null;
            m_spectrumReader = null;
            m_wholeFileCycleInfo = null;

            m_frameSliceCache = new Ims3DSliceCache(20);
            m_overviewSliceCache = new Ims3DSliceCache(5);
            m_chromatogramSliceCache = new Ims2DSliceCache(10);

            m_lastMakeMsSpecDetailsAbundMeasure = AbundanceMeasure.Unspecified;
            m_lastMakeMsSpecDetailsFrameNumArray = null;
            m_lastMakeMsSpecDetailsImsConverter = null;
            m_lastMakeMsSpecDetailsMaxNonTfsDtBins = 0;
            m_lastFileHasTrapPressure = false;
            m_lastMakeMsSpecDetailsReturn = null;

            // The handler is bound once here, so the same delegate instance can be subscribed and
            // unsubscribed in ReadFileEssentials.
            m_lowerLevelAlgorithm_ProgressEventHandler = OnLowerLevelAlgorithm_ProgressEvent;
            m_effectiveDriftLengthCm = ImsCcsCalIo.AgilentImsDriftLengthCm;
            if (adjustFieldValues)
            {
                m_effectiveDriftLengthCm = ImsCcsCalIo.EffectiveImsDriftLengthCm;
            }
        }

        /// <summary>
        /// Disposal path. It closes the file, then releases the caches and the memoized
        /// MakeMsSpecDetails state before the base class cleans up.
        /// </summary>
        protected override void Cleanup()
        {
            FuncClose();

            m_contentsXmlReader = null;
            m_msScanInfoAccess = null;
            m_msScanInfoAccessInternal = null;
            m_tofMassCalReader = null;

            m_frameSliceCache = null;
            m_chromatogramSliceCache = null;
            m_overviewSliceCache = null;
            m_lastMakeMsSpecDetailsFrameNumArray = null;
            m_lastMakeMsSpecDetailsImsConverter = null;
            m_lastMakeMsSpecDetailsReturn = null;

            base.Cleanup();
        }

        #region IBdaImsFileAccess Members

        /// <summary>
        /// Open the specified data file
        /// </summary>
        /// <param name="dataFilePath">Path of data file to open</param>
        void IBdaImsFileAccess.OpenFile(string dataFilePath)
        {
            lock (m_lockObj)
            {
                // Each public call starts its progress reporting from zero with the full 0-100
                // window.
                ClearProgress();

                // A null or empty path raises ArgumentNullException with no parameter name.
                if (string.IsNullOrEmpty(dataFilePath))
                {
                    throw new ArgumentNullException();
                }

                // See if it looks like a valid data file folder
                if (!Directory.Exists(dataFilePath))
                {
                    throw new Exception(string.Format(
                        "Data file {0} does not exist", dataFilePath));
                }

                // The folder must contain AcqData holding Contents.xml, MSTS.xml and MSScan.bin.
                // Otherwise the folder is rejected as incomplete before any reader is created.
                string acqDataFolder = Path.Combine(
                    dataFilePath, "AcqData");
                string contentsXmlPath = Path.Combine(
                    acqDataFolder, "Contents.xml");
                string mstsXmlPath = Path.Combine(
                    acqDataFolder, "MSTS.xml");
                string msScanBinPath = Path.Combine(
                    acqDataFolder, "MSScan.bin");
                if (!Directory.Exists(acqDataFolder)
                    || !File.Exists(contentsXmlPath) || !File.Exists(mstsXmlPath) || !File.Exists(msScanBinPath))
                {
                    throw new Exception(string.Format(
                        "Data file {0} is not a complete MassHunter data file", dataFilePath));
                }
                // IMS data also needs DefaultMassCal.xml, IMSFrameMeth.xml, IMSFrame.xsd and
                // IMSFrame.bin. A folder that has only the general files fails with a different
                // message.
                string defaultMassCalPath = Path.Combine(
                    acqDataFolder, "DefaultMassCal.xml");
                string imsFrameMethPath = Path.Combine(
                    acqDataFolder, "IMSFrameMeth.xml");
                string imsFrameSchemaPath = Path.Combine(
                    acqDataFolder, "IMSFrame.xsd");
                string imsFrameBinPath = Path.Combine(
                    acqDataFolder, "IMSFrame.bin");
                if (!File.Exists(defaultMassCalPath) || !File.Exists(imsFrameMethPath) || !File.Exists(imsFrameSchemaPath) || !File.Exists(imsFrameBinPath))
                {
                    throw new Exception(string.Format(
                        "Data file {0} is not a MassHunter IMS data file", dataFilePath));
                }

                try
                {
                    // The previously open file is closed only here, after all path checks have
                    // passed. A bad path therefore throws while leaving the current file open.
                    FuncClose();

                    // The contents reader feeds both the scan info access and the mass calibration
                    // reader, so it must be created first.
                    m_contentsXmlReader = new ContentsXmlReader(dataFilePath);
                    m_msScanInfoAccess = new IMS.MsScanInfoAccess(m_contentsXmlReader, m_effectiveDriftLengthCm);
                    m_msScanInfoAccessInternal = m_msScanInfoAccess as IMsScanInfoAccessInternal;
                    m_tofMassCalReader = new TofMassCalReader(m_contentsXmlReader);

                    // Assigned last, so if any constructor above throws, ValidateFileIsOpen still
                    // reports that no file is open.
                    m_dataFilePath = dataFilePath;
                }
                catch (Exception ex)
                {
                    // Noted for debugging and then rethrown unchanged.
                    NoteException(ex);
                    throw;
                }
                finally
                {
                    // The contents reader's lock is released on success and on failure alike.
                    // FuncClose calls ReleaseLock again when the file is closed.
                    if (m_contentsXmlReader != null)
                    {
                        m_contentsXmlReader.ReleaseLock();
                    }
                }
            }
        }

        /// <summary>
        /// Close the file if it is open
        /// </summary>
        void IBdaImsFileAccess.Close()
        {
            lock (m_lockObj)
            {
                // Closing through the interface takes the same lock as every data query, so a
                // close cannot interleave with a read in progress.
                FuncClose();
            }
        }

        /// <summary>
        /// 4D IMS (RT-DT-McQ-Abund) slice of the open data file
        /// </summary>
        IIms4DSlice IBdaImsFileAccess.FourDSlice
        {
            get
            {
                lock (m_lockObj)
                {
                    ClearProgress();

                    // Returns this object once essentials are loaded. Returns null when loading
                    // stopped because the cancel indicator was set.
                    if (ReadFileEssentials())
                    {
                        return this;
                    }

                    return null;
                }
            }
        }

        ///<summary>
        /// Information about the open file
        /// </summary> 
        /// <returns>IImsFileInfo object</returns>
        IImsFileInfo IBdaImsFileAccess.FileInfo
        {
            get
            {
                lock (m_lockObj)
                {
                    ClearProgress();

                    // FuncFileInfo also loads essentials and, on first access, builds the
                    // whole-file cycle list.
                    return FuncFileInfo;
                }
            }
        }

        /// <summary>
        /// Make a mass spectrum with values integrated over the frames and drift bins in the specified arguments
        /// </summary>
        /// <param name="frameNumberArray">An array of frame numbers, with values integrated over all frames in the array</param>
        /// <param name="abundMeasure">Abundance measure to use in summing the abundance values</param>
        /// <returns>An IExtractDetailsMsSpec initialized with the details of the extracted spectrum, will return null if there are no
        /// data in the open file</returns>
        IExtractDetailsMsSpec IBdaImsFileAccess.TfsSpecDetails(int[] frameNumberArray, AbundanceMeasure abundMeasure)
        {
            lock (m_lockObj)
            {
                ClearProgress();

                // Summarizes the total-frame spectra of the given frames using a converter
                // specific to those frames. The array may be sorted in place, and an identical
                // earlier request is served from the MakeMsSpecDetails memo.
                if (ReadFileEssentials())
                {
                    return FuncTfsSpecDetails(frameNumberArray, abundMeasure);
                }

                return null;
            }
        }

        /// <summary>
        /// Fill the details fields of an IMidacMsDetails with summary information about a mass spectrum with values integrated over the
        /// the frames and drift bins in the indicated arguments
        /// </summary>
        /// <param name="frameNumArray">An array of frame numbers, with values integrated over all frames in the array</param>
        /// <param name="minDriftIdx">The lowest drift time bin to integrate</param>
        /// <param name="maxDriftIdx">The highest drift time bin to integrate</param>
        /// <param name="converter">Data set from which the details were extracted</param>
        /// <param name="driftAbundCombine">Method that will be used to combine abundance values in drift bins</param>
        /// <param name="frameAbundCombine">Method that will be used to combine abundance values in frames</param>
        /// <param name="details">The IMidacMsDetails object to be loaded with metadata</param>
        void IBdaImsFileAccess.FillExtractDetails(int[] frameNumArray, int minDriftIdx, int maxDriftIdx, IImsUnitConverter converter, AbundanceMeasure driftAbundCombine, AbundanceMeasure frameAbundCombine, ref IMidacMsDetails details)
        {
            lock (m_lockObj)
            {
                ClearProgress();
                // When loading was cancelled nothing is written, and the caller's details object
                // keeps its prior contents.
                if (ReadFileEssentials())
                {
                    FuncMsSpecDetails(frameNumArray, minDriftIdx, maxDriftIdx, converter, driftAbundCombine, frameAbundCombine, ref details);
                }
            }
        }

        /// <summary>
        /// Information about one or more frames from the open data file
        /// </summary>
        /// <param name="acqTimeRange">The acquisition time range for which frame information is desired, if <b>completeCycle</b> is true the boundaries of 
        /// this range are expanded as necessary so the range begins and ends at boundaries of IMS cycles</param>
        /// <param name="abundMeasure">Method that will be used to summarize abundance data over the frames included in acqTimeRange</param>
        /// <param name="completeCycle">Flag whether or not to expand acqTimeRange to include complete IMS cycles</param>
        /// <returns>An IImsFrameInfo object describing the requested frames</returns>
        /// <remarks>If there are no data frames in the specified acquisition time range (following any adjustment necessary) then this method will return null</remarks>
        IImsFrameInfo IBdaImsFileAccess.FrameInfo(IDoubleRange acqTimeRange, AbundanceMeasure abundMeasure, bool completeCycle)
        {
            lock (m_lockObj)
            {
                ClearProgress();
                if (ReadFileEssentials())
                {
                    // Converts the time range to frames, optionally expands it to whole cycles,
                    // and summarizes those frames. Returns null when cancelled or when no frame
                    // falls in the range.
                    return FuncFrameInfo(acqTimeRange, abundMeasure, completeCycle);
                }

                return null;
            }
        }

        /// <summary>
        /// Information about specified frames from the open data file
        /// </summary>
        /// <param name="frameNumberList">A list of frame numbers for which theframe information is desired</param>
        /// <param name="abundMeasure">Method that will be used to summarize abundance data over the frames included in acqTimeRange</param>
        /// <param name="completeCycle">Flag whether or not to include complete IMS cycles</param>
        /// <returns>An IImsFrameInfo object describing the requested frames</returns>
        /// <remarks>If there are no data frames in the specified list then this method will return null</remarks>
        IImsFrameInfo IBdaImsFileAccess.FrameInfo(List<int> frameNumberList, AbundanceMeasure abundMeasure, bool completeCycle)
        {
            lock (m_lockObj)
            {
                ClearProgress();
                if (ReadFileEssentials())
                {
                    // The list overload expands the frame list itself when completeCycle is set,
                    // and may sort the caller's list in place.
                    return FuncFrameInfo(frameNumberList, abundMeasure, completeCycle);
                }

                return null;
            }
        }

        /// <summary>
        /// The frame number range of all frames contained in a requested range of acquisition times.  The acquisition time range
        /// is converted to a frame number range.  If the frame number boundaries don't coincide with the acquisition time boundaries
        /// the frame number range is expanded so that all of the requested acquisition time range is covered.  If requested, the
        /// range of frame numbers is additionally expanded to include any other frames with which these have been combined in the
        /// source file.
        /// </summary>
        /// <param name="acqTimeRange">Requested range of acquisition times</param>
        /// <param name="completeCycle">Flag indicating if the known result extents should be expanded to include all frames constituting an IMS experiment cycle</param>
        /// <returns>A range of acquisition times expanded to include all of the requested range and, optionally, expanded to include all frames contained IMS experiment cycles (for e.g. high/low fragmentation)</returns>
        IIntRange IBdaImsFileAccess.ExpandedFrameNumberRange(IDoubleRange acqTimeRange, bool completeCycle)
        {
            // No lock is taken here. A null range yields null and an empty range yields an empty
            // IntRange, both before any file access.
            if (acqTimeRange == null)
            {
                return null;
            }

            if (acqTimeRange.IsEmpty)
            {
                return new IntRange();
            }

            // Only units of the acquisition time dimension are accepted. Frame numbers count as
            // such, as the unit test just below shows.
            if (ImsUnitSet.DimensionOfUnits(acqTimeRange.Units) != ImsDimension.AcqTime)
            {
                throw new InvalidOperationException(
                    "Range units must be for the AcqTime dimension");
            }

            // First expand to fit on frame boundaries
            IDoubleRange useRange = acqTimeRange;
            // FuncFileInfo loads essentials if needed, which the m_frameBinData lookups further
            // down depend on.
            IImsFileInfo fileInfo = FuncFileInfo;
            // A clone is converted to frame numbers so the caller's range is left unchanged. A
            // range already in frame numbers is used as it is.
            if (acqTimeRange.Units != MidacUnits.FrameNumber)
            {
                useRange = acqTimeRange.Clone();
                fileInfo.FileUnitConverter.Convert(MidacUnits.FrameNumber, ref useRange);
            }
            // Each end is rounded to the nearest frame and clamped to 1..NumFrames. For example,
            // 0.4 to 12.6 in a 10-frame file rounds to 0 and 13, then clamps to 1 and 10.
            int min = (int)Math.Round(useRange.Min, 0);
            if (min < 1)
            {
                min = 1;
            }
            else if (min > fileInfo.NumFrames)
            {
                min = fileInfo.NumFrames;
            }
            int max = (int)Math.Round(useRange.Max, 0);
            if (max < 1)
            {
                max = 1;
            }
            else if (max > fileInfo.NumFrames)
            {
                max = fileInfo.NumFrames;
            }

            // Then expand if necessary on IMS cycle boundaries
            if (completeCycle)
            {
                // With high/low data, min walks back over preceding frames whose cycle number is
                // not lower, and max walks forward over frames whose cycle number is not higher.
                // With cycles 1,1,2,2,3,3 and frames 2..5, the range becomes 1..6.
                IImsFileInfo imsFileInfo = FuncFileInfo;
                if (imsFileInfo.HasHiLoFragData)
                {
                    short frameId = m_frameBinData.FrameIdFromFrameNumber(min);
                    short cycleNum = m_frameBinData[frameId].CycleNumber;
                    for (int i = min - 1; i >= 1; i--)
                    {
                        // Frame number i is frame index i - 1, which is why the index form of the
                        // lookup is passed i - 1.
                        frameId = m_frameBinData.FrameIdFromFrameIndex(i - 1);
                        short loopCycleNum = m_frameBinData[frameId].CycleNumber;
                        if (loopCycleNum < cycleNum)
                        {
                            break;
                        }
                        min = i;
                    }

                    frameId = m_frameBinData.FrameIdFromFrameNumber(max);
                    cycleNum = m_frameBinData[frameId].CycleNumber;
                    for (int i = max + 1; i <= fileInfo.NumFrames; i++)
                    {
                        frameId = m_frameBinData.FrameIdFromFrameIndex(i - 1);
                        short loopCycleNum = m_frameBinData[frameId].CycleNumber;
                        if (loopCycleNum > cycleNum)
                        {
                            break;
                        }
                        max = i;
                    }
                }
            }

            return new IntRange(min, max);
        }

        List<int> IBdaImsFileAccess.ExpandedFrameNumberList(List<int> frameNumbers, bool completeCycle)
        {
            // Null or empty input is returned as it is. Otherwise the caller's own list is sorted
            // in place, so the caller sees the new order even when no expansion happens.
            if (frameNumbers == null || frameNumbers.Count == 0)
            {
                return frameNumbers;
            }

            frameNumbers.Sort();
            if (!completeCycle)
            {
                return frameNumbers;
            }

            IImsFileInfo fileInfo = FuncFileInfo;
            // Without frames or without high/low data, the sorted input list itself is returned
            // rather than a copy.
            if (fileInfo.NumFrames <= 0 || !fileInfo.HasHiLoFragData)
            {
                return frameNumbers;
            }

            // Builds a new list holding each input frame plus neighbours of its cycle, found by
            // walking backward and forward. prevFrameNumber tracks the highest frame added, so
            // input entries already covered by a forward walk are skipped.
            List<int> newList = new List<int>();
            short frameId = 0;
            short cycleNum = 0;
            int prevFrameNumber = -1;
            for (int i = 0; i < frameNumbers.Count; i++)
            {
                int frameNumber = frameNumbers[i];
                if (frameNumber > prevFrameNumber)
                {
                    frameId = m_frameBinData.FrameIdFromFrameNumber(frameNumber);
                    cycleNum = m_frameBinData[frameId].CycleNumber;
                    // The backward walk runs only when there is a gap before this frame. With no
                    // gap, the preceding frame was itself an input entry and was handled already.
                    if (frameNumber - prevFrameNumber > 1)
                    {
                        // Stops at the first earlier frame with a lower cycle number. Frames are
                        // added in descending order here, and the final sort puts everything back
                        // in ascending order.
                        for (int j = frameNumber - 1; j >= 1; j--)
                        {
                            frameId = m_frameBinData.FrameIdFromFrameNumber(j);
                            short loopCycleNum = m_frameBinData[frameId].CycleNumber;
                            if (loopCycleNum < cycleNum)
                            {
                                break;
                            }
                            newList.Add(j);
                        }
                    }

                    newList.Add(frameNumber);
                    prevFrameNumber = frameNumber;

                    if (i >= frameNumbers.Count - 1 || frameNumbers[i + 1] != i + 1)
                    {
                        // Adds following frames until one has a higher cycle number, moving
                        // prevFrameNumber past each so later input entries inside this cycle are
                        // not processed again.
                        for (int j = frameNumber + 1; j <= fileInfo.NumFrames; j++)
                        {
                            frameId = m_frameBinData.FrameIdFromFrameNumber(j);
                            short loopCycleNum = m_frameBinData[frameId].CycleNumber;
                            if (loopCycleNum > cycleNum)
                            {
                                break;
                            }
                            newList.Add(j);
                            prevFrameNumber = j;
                        }
                    }
                }
            }

            newList.Sort();
            return newList;
        }

        /// <summary>
        /// Frame numbers for frames that meet a specified set of filter criteria
        /// </summary>
        /// <param name="frameNumRange">Range of frames in which to search for the qualifed frames</param>
        /// <param name="filters">Object specifying the filtering criteria that frames must have in order
        /// to be included in the returned frame number list</param>
        /// <returns>List of frame numbers for frames that match the filter criteria</returns>
        List<int> IBdaImsFileAccess.QualifiedFrameNumbers(IIntRange frameNumRange, IMidacMsFilters filters)
        {
            lock (m_lockObj)
            {
                ClearProgress();
                if (ReadFileEssentials())
                {
                    // Returns every frame in the range that passes the filters; returns null when
                    // essentials loading was cancelled.
                    return FuncQualifiedFrameNumbers(frameNumRange, filters);
                }

                return null;
            }
        }

        /// <summary>
        /// Cycle numbers and low fragmentation and high fragmentation frame numbers for all cycles in the
        /// specified region
        /// </summary> 
        /// <param name="frameNumRange">Range of frames to include in the returned list</param>
        /// <param name="filters">Filter criteria that frames must match in order to be included in the returned list</param>
        /// <returns>Cycle information</returns>
        /// <remarks>Results are invalid when frameCount=0</remarks>
        List<IImsFrameCycleInfo> IBdaImsFileAccess.FrameCycleInfo(IIntRange frameNumRange, IMidacMsFilters filters, out int frameCount)
        {
            lock(m_lockObj)
            {
                // Set first so the out value reads 0 on every early return.
                frameCount = 0;

                // Requires essentials to be loaded already; this method never loads them itself,
                // which lets FuncFileInfo call it during loading.
                ValidateEssentialsAreRead();
                // Returns null for files without high/low data, whereas a file that has such data
                // but no qualifying frames returns an empty list.
                if (!m_imsFileInfo.HasHiLoFragData)
                {
                    // If not HiLow the caller should have known not to call this method
                    return null;
                }

                // Apply the filter
                List<int> frameNumbers = FuncQualifiedFrameNumbers(frameNumRange, filters);

                List<IImsFrameCycleInfo> returnList = new List<IImsFrameCycleInfo>();
                if (frameNumbers == null || frameNumbers.Count == 0)
                {
                    return returnList;
                }

                // Walks every frame in the file, not just the requested range. A frame is paired
                // with the next one when both carry the same cycle number, so a cycle here is at
                // most two frames. With cycles 1,1,2,2 the result holds cycles (1,2) and (3,4),
                // and i is advanced past each partner.
                for (int i = 1; i <= m_imsFileInfo.NumFrames; i++)
                {
                    int frameNumber = i;
                    short frameId = m_frameBinData.FrameIdFromFrameNumber(i);
                    IImsFrameBinRecord record = m_frameBinData[frameId];
                    int cycleNum = record.CycleNumber;
                    MidacLib.FragmentationClass whichCycle = record.FragClass;

                    int secondFrame = -1;
                    MidacLib.FragmentationClass otherWhichCycle = MidacLib.FragmentationClass.None;
                    if (i < m_imsFileInfo.NumFrames)
                    {
                        frameId = m_frameBinData.FrameIdFromFrameNumber(i + 1);
                        record = m_frameBinData[frameId];
                        if (record.CycleNumber == cycleNum)
                        {
                            secondFrame = i + 1;
                            otherWhichCycle = record.FragClass;
                            i++;
                        }
                    }

                    // Take the cycle if either of its frames pass the filter
                    if (frameNumbers.Contains(frameNumber) || frameNumbers.Contains(secondFrame))
                    {
                        IImsFrameCycleInfo cycleInfo = new ImsFrameCycleInfo();
                        cycleInfo.CycleNumber = cycleNum;
                        // A frame whose class is anything other than LowFrag is stored as the
                        // high-fragmentation frame of the cycle.
                        if (whichCycle == MidacLib.FragmentationClass.LowFrag)
                        {
                            cycleInfo.LownlyFragFrameNumber = frameNumber;
                        }
                        else
                        {
                            cycleInfo.HighFragFrameNumber = frameNumber;
                        }
                        frameCount++;
                        if (secondFrame > 0)
                        {
                            if (otherWhichCycle == MidacLib.FragmentationClass.LowFrag)
                            {
                                cycleInfo.LownlyFragFrameNumber = secondFrame;
                            }
                            else
                            {
                                cycleInfo.HighFragFrameNumber = secondFrame;
                            }
                            frameCount++;
                        }
                        returnList.Add(cycleInfo);
                    }
                }

                Debug.Assert(frameCount == frameNumbers.Count);
                return returnList;
            }
        }

        /// <summary>
        /// A MsScanInfoAccess object for the underlying 3D data
        /// </summary>
        IMsScanInfoAccess IBdaImsFileData.MsScanInfoAccess
        {
            get
            {
                lock (m_lockObj)
                {
                    // These data accessors require an open file but not loaded essentials.
                    ValidateFileIsOpen();

                    return m_msScanInfoAccess;
                }
            }
        }

        /// <summary>
        /// An ITofMassCalibrations object for the underlying 3D data
        /// </summary>
        ITofMassCalibrations IBdaImsFileData.TofMassCalibrations
        {
            get
            {
                lock (m_lockObj)
                {
                    ValidateFileIsOpen();

                    // The same scan info object viewed through its calibration interface. The as
                    // cast yields null if it does not implement that interface.
                    return m_msScanInfoAccess as ITofMassCalibrations;
                }
            }
        }

        /// <summary>
        /// An IMsScanFileHeader object for the underlying 3D data
        /// </summary>
        IMsScanBinHeader IBdaImsFileData.MsScanBinHeader
        {
            get
            {
                lock (m_lockObj)
                {
                    ValidateFileIsOpen();

                    return m_msScanInfoAccessInternal.MsScanBinHeader;
                }
            }
        }

        /// <summary>
        /// An IImsFrameBinData object for the underlying 3D data
        /// </summary>
        IImsFrameBinData IBdaImsFileData.ImsFrameBinData
        {
            get
            {
                lock (m_lockObj)
                {
                    ValidateFileIsOpen();

                    // Taken straight from the internal scan info rather than from m_frameBinData,
                    // so it is available before ReadFileEssentials has run.
                    return m_msScanInfoAccessInternal.FrameBinData;
                }
            }
        }

        /// <summary>
        /// An IImsFrameXsdData object for the underlying 3D data
        /// </summary>
        IImsFrameXsdData IBdaImsFileData.ImsFrameXsdData
        {
            get
            {
                lock (m_lockObj)
                {
                    ValidateFileIsOpen();

                    return m_msScanInfoAccessInternal.FrameXsdData;
                }
            }
        }

        /// <summary>
        /// An IImsFrameMethXmlData object for the underlying 3D data
        /// </summary>
        IImsFrameMethXmlData IBdaImsFileData.ImsFrameMethXmlData
        {
            get
            {
                lock (m_lockObj)
                {
                    ValidateFileIsOpen();

                    return m_msScanInfoAccessInternal.FrameMethXmlData;
                }
            }
        }
        #endregion

        #region Algorithm cancellation/progress notification

        /// <summary>
        /// An IAssignableCancelIndicator for cancelling long running operations from external requests.
        /// </summary>
        public CancelIndicator CancelIndicator
        {
            // No lock is taken here. ReadFileEssentials passes the current value to the inner scan
            // info access, and the long read loops poll it between frames.
            get
            {
                return m_cancelIndicator;
            }
            set
            {
                m_cancelIndicator = value;
            }
        }

        void ClearProgress()
        {
            // Called at the top of each locked public entry, so m_lastReportedPct restarts at 0
            // and any lower-level algorithm maps to the full 0-100 window.
            m_lastReportedPct = 0;
            m_progressMessagePrefix = null;
            m_lowerLevelAlgorithm_PercentStart = 0;
            m_lowerLevelAlgorithm_PercentEnd = 100;
        }

        /// <summary>
        /// A progress event to be fired by the algorithm class.
        /// </summary>
        public event ProgressEventHandler ProgressEvent;

        void NotifyAlgorithmProgress(
            ProgressStage stage, string message, double pctComplete, bool forceMessage)
        {
            // Values at 100 or more are held at 99.99 before rounding. An event fires only when
            // forced or when the rounded percent exceeds the last one reported, so a run of
            // updates that all round to 42 produces a single event.
            if (pctComplete >= 100)
            {
                pctComplete = 99.99;
            }
            int intPct = (int)Math.Round(pctComplete, 0);
            if (forceMessage || intPct > m_lastReportedPct)
            {
                m_lastReportedPct = intPct;
                ProgressEventArgs args = new ProgressEventArgs(stage, message, intPct);
                EventHelper.FireEventSynchronously(ProgressEvent, this, args);
            }
        }

        void OnLowerLevelAlgorithm_ProgressEvent(object sender, ProgressEventArgs progressEventArgs)
        {
            // Maps a lower-level algorithm's percent into this call's window. With a window of 0
            // to 85, a child at 40% reports 34%. A child at 100% is held at 95%, giving 80.75 and
            // a report of 81, which leaves room for this call's own later steps.
            double pctAlgorithm = progressEventArgs.PercentComplete;
            if (pctAlgorithm >= 100.0)
            {
                // This algorithm still has reporting to do when the other algorithm reaches 100%
                pctAlgorithm = 95.0;
            }
            double range = m_lowerLevelAlgorithm_PercentEnd - m_lowerLevelAlgorithm_PercentStart;
            double pct = range * (pctAlgorithm / 100);
            // The stage message is forwarded with the current prefix, such as the spectrum-index
            // text set by ReadFileEssentials.
            string message = string.Format("{0}{1}", m_progressMessagePrefix, progressEventArgs.StageMessage);
            NotifyAlgorithmProgress(
                progressEventArgs.ProgressStage, 
                message, 
                m_lowerLevelAlgorithm_PercentStart + pct, 
                false);
        }

        #endregion

        #region Private members

        void FuncClose()
        {
            // Releases the contents lock, clears the inner readers' data and closes the spectrum
            // reader. Every file-bound field is then nulled, so both ValidateFileIsOpen and
            // ValidateEssentialsAreRead fail. Slice caches and the MakeMsSpecDetails memo are left
            // in place; the slice bookmarks carry the data file path.
            if (m_contentsXmlReader != null)
            {
                m_contentsXmlReader.ReleaseLock();
            }
            m_contentsXmlReader = null;
            if (m_msScanInfoAccess != null)
            {
                m_msScanInfoAccess.Clear();
            }
            m_msScanInfoAccess = null;
            m_msScanInfoAccessInternal = null;
            m_tofMassCalReader = null;
            m_dataFilePath = null;
            if (m_spectrumReader != null)
            {
                m_spectrumReader.Close();
            }
            m_spectrumReader = null;
            if (m_frameBinData != null)
            {
                m_frameBinData.Clear();
            }
            m_frameBinData = null;
            if (m_frameMethData != null)
            {
                m_frameMethData.Clear();
            }
            m_frameMethData = null;
            m_imsFileInfo = null;
            m_wholeFileCycleInfo = null;
        }

        List<string> ExcludedSampleInfoFields
        {
            get
            {
                // A fresh list is built on each access. It holds field names that
                // GetSampleInfoData leaves out even when they have values.
                return new List<string>(new string[] { "RunCompletedFlag", "SampleLockedRunMode", "AcqTime", "Data File" });
            }
        }

        void GetSampleInfoData(out List<string> displayNames, out List<string> dataValues, out List<string> dataUnits)
        {
            lock (m_lockObj)
            {
                // Uses m_dataFilePath, so a file must be open; essentials are not needed.
                ValidateFileIsOpen();

                displayNames = new List<string>();
                dataValues = new List<string>();
                dataUnits = new List<string>();

                // A folder without sample_info.xml yields three empty lists rather than an error.
                string sampleInfoPath = Path.Combine(m_dataFilePath, "AcqData", "sample_info.xml");
                if (!File.Exists(sampleInfoPath))
                {
                    return;
                }
                IAgtSampleInfoReader SI_reader = new AgtSampleInfo();
                string[] sampleInfo_fields;
                string[] sampleInfo_descriptions;
                string[] sampleInfo_values;
                int[] sampleInfo_DataTypes;
                string[] sampleInfo_units;
                try
                {
                    SI_reader.GetSampleInfo(m_dataFilePath, null, out sampleInfo_fields, out sampleInfo_descriptions,
                                           out sampleInfo_values, out sampleInfo_DataTypes, out sampleInfo_units);
                    // Array.Sort(keys, items) reorders both arrays and consumes the key array. A
                    // fresh clone of the descriptions therefore keys the values, another keys the
                    // units, and the last sort reorders the descriptions with the field names. All
                    // four arrays end up in the same description order.
                    string[] sortedFields = (string[])sampleInfo_descriptions.Clone();
                    Array.Sort(sortedFields, sampleInfo_values);
                    sortedFields = (string[])sampleInfo_descriptions.Clone();
                    Array.Sort(sortedFields, sampleInfo_units);
                    Array.Sort(sampleInfo_descriptions, sampleInfo_fields);
                    List<string> excludedFields = ExcludedSampleInfoFields;
                    // Entries with blank values, and entries whose internal field name is in the
                    // excluded list, are skipped. The three output lists stay index-aligned.
                    for (int i = 0; i < sampleInfo_values.Length; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(sampleInfo_values[i]) &&
                            !excludedFields.Contains(sampleInfo_fields[i]))
                        {
                            displayNames.Add(sampleInfo_descriptions[i]);
                            dataValues.Add(sampleInfo_values[i]);
                            dataUnits.Add(sampleInfo_units[i]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Printed to debug output and rethrown unchanged.
                    Debug.Print(ex.Message);
                    throw;
                }
            }
        }

        IImsFileInfo FuncFileInfo
        {
            get
            {
                // Loads essentials first. On the first access it builds the whole-file cycle list
                // and passes it to the file info. For files without high/low data FrameCycleInfo
                // returns null, so the field stays null and the call repeats on the next access.
                // If loading was cancelled, FrameCycleInfo fails its essentials check and throws.
                ReadFileEssentials();
                if (m_wholeFileCycleInfo == null)
                {
                    int frameCount = 0;
                    m_wholeFileCycleInfo = ((IBdaImsFileAccess)this).FrameCycleInfo(null, null, out frameCount);
                    ((ImsFileInfo)m_imsFileInfo).SetWholeFileCycleInfo(m_wholeFileCycleInfo);
                }
                return m_imsFileInfo;
            }
        }

        IExtractDetailsMsSpec FuncTfsSpecDetails(int[] frameNumberArray, AbundanceMeasure abundMeasure)
        {
            // The drift-bin count that PrepareExtractDetails also returns is discarded here.
            int maxDtBins;
            return PrepareExtractDetails(frameNumberArray, abundMeasure, out maxDtBins);
        }

        #region FillExtractDetails implementation

        void FuncMsSpecDetails(int[] frameNumArray, int minDriftIdx, int maxDriftIdx, IImsUnitConverter converter, AbundanceMeasure driftAbundCombine, AbundanceMeasure frameAbundCombine, ref IMidacMsDetails details)
        {
            // Builds details over the drift-bin window minDriftIdx..maxDriftIdx, whereas
            // MakeMsSpecDetails covers whole frames. Per-frame and per-method attributes are
            // merged into single values, with Mixed, Grouped or -1 marking disagreement. The
            // results go into the caller's details object, which is cleared first. Extra fields
            // are set only when that object also implements IExtractDetailsMsSpec.
            if (converter == null)
            {
                throw new ArgumentNullException();
            }
            // Only Sum and Average are accepted for both combine modes, so Max is rejected before
            // any frame is read.
            if (frameAbundCombine != AbundanceMeasure.Average && frameAbundCombine != AbundanceMeasure.Sum)
            {
                throw new ArgumentException("frameAbundCombine must be Sum or Average");
            }
            if (driftAbundCombine != AbundanceMeasure.Average && driftAbundCombine != AbundanceMeasure.Sum)
            {
                throw new ArgumentException("driftAbundCombine must be Sum or Average");
            }
            ValidateEssentialsAreRead();
            // A negative lower index is clamped to 0. maxDriftIdx is capped per frame inside the
            // loop instead.
            int minDriftBin = minDriftIdx;
            if (minDriftBin < 0)
            {
                minDriftBin = 0;
            }

            // Starts below any index, so the first frame's cap always becomes the running maximum.
            int maxDriftBin = int.MinValue;
            double totalAbund = 0;
            double maxAbund = 0;
            int framesRepresented = 0;
            IDoubleRange driftTimeRange = null;
            int scanID = -1;
            int parentScanID = -1;
            MidacLib.FragmentationClass fragmentClass = MidacLib.FragmentationClass.None;
            List<double> fragEnergyList = new List<double>();
            MidacLib.FragmentationOpMode fragOpModes = MidacLib.FragmentationOpMode.Undefined;
            IonizationMode ionMode = IonizationMode.Unassigned;
            IonPolarity ionPolarity = IonPolarity.NA;
            MSScanType msScanType = MSScanType.Unspecified;
            List<double> centerMzList = new List<double>();
            List<IDoubleRange> mzRangeList = new List<IDoubleRange>();
            int mzOfInterestChargeState = -2;
            bool rangeHasMsLevels = false;
            MSLevel msLevel = MSLevel.MS1;
            int maxFlightTimeBin = 0;
            int minFlightTimeBin = int.MaxValue;
            MSScanType allowedMsScanTypes = MSScanType.Scan | MSScanType.ProductIon;
            List<short> methodsGathered = new List<short>();
            // Sorts the caller's array in place. Its first and last elements later give the
            // acquisition time range.
            Array.Sort<int>(frameNumArray);
            for (int i = 0; i < frameNumArray.Length; i++)
            {
                int frameNum = frameNumArray[i];
                short frameId = m_frameBinData.FrameIdFromFrameNumber(frameNum);
                IImsFrameBinRecord record = m_frameBinData[frameId];
                short methodId = record.FrameMethodId;
                IImsFrameMethod method = m_frameMethData[methodId];

                // Some frames can have fewer scans than others, use the largest value to
                //  avoid discarding valid scans
                int methDriftCount = method.MaxMsPerFrame;
                // The upper index is capped at each frame's MaxMsPerFrame - 1, and the largest cap
                // is kept. With maxDriftIdx 500 and methods of 400 and 450 scans per frame,
                // maxDriftBin becomes 449.
                int methFrameMax = maxDriftIdx;
                if (methFrameMax >= methDriftCount)
                {
                    methFrameMax = methDriftCount - 1;
                }
                if (methFrameMax > maxDriftBin)
                {
                    maxDriftBin = methFrameMax;
                }

                framesRepresented++;

                if (method.MaxMsBin > maxFlightTimeBin)
                {
                    maxFlightTimeBin = method.MaxMsBin;
                }
                if (method.MinMsBin < minFlightTimeBin)
                {
                    minFlightTimeBin = method.MinMsBin;
                }

                // Class merge: it stays None until a frame has a class, then takes that class
                // while all frames agree, and becomes Mixed for good once two classes differ.
                // Frames with class None never change the result.
                if (fragmentClass != MidacLib.FragmentationClass.Mixed)
                {
                    MidacLib.FragmentationClass newFragmentClass = record.FragClass;
                    if (fragmentClass == MidacLib.FragmentationClass.None)
                    {
                        if (newFragmentClass != MidacLib.FragmentationClass.None)
                        {
                            fragmentClass = newFragmentClass;
                        }
                    }
                    else if (newFragmentClass != MidacLib.FragmentationClass.None &&
                        newFragmentClass != fragmentClass)
                    {
                        fragmentClass = MidacLib.FragmentationClass.Mixed;
                    }
                }

                // Fixed-energy frames add their record energy once per distinct value, and NaN
                // energies are skipped.
                if (method.FragEnergyMode == FragEnergyMode.Fixed)
                {
                    float fragEnergy = record.FragEnergy;
                    if (!float.IsNaN(fragEnergy) && !fragEnergyList.Contains(fragEnergy))
                    {
                        fragEnergyList.Add(fragEnergy);
                    }
                }

                // A frame with an isolation center contributes that m/z. Otherwise its start/end
                // window contributes a range, kept once per distinct value using DoubleRange
                // equality.
                double ctrMz = record.IsolationMz;
                int zState = record.IsolationZ;
                if (!double.IsNaN(ctrMz))
                {
                    if (!centerMzList.Contains(ctrMz))
                    {
                        centerMzList.Add(ctrMz);
                    }
                    // The charge state uses -2 for none seen, then the first charge, then -1 once
                    // charges differ. Charges 2, 2, 3 give 2 and then -1, and a leftover -2 is
                    // written out as 0.
                    if (mzOfInterestChargeState == -2)
                    {
                        mzOfInterestChargeState = zState;
                    }
                    else if (mzOfInterestChargeState >= 0 && mzOfInterestChargeState != zState)
                    {
                        mzOfInterestChargeState = -1;
                    }
                }
                else
                {
                    double startMz = record.IsolationStartMz;
                    double endMz = record.IsolationEndMz;
                    if (!double.IsNaN(startMz) && !double.IsNaN(endMz))
                    {
                        IDoubleRange newRange = new DoubleRange(startMz, endMz, MidacUnits.MassToCharge);
                        bool rangeIsNew = true;
                        foreach (IDoubleRange mzRange in mzRangeList)
                        {
                            if (newRange.Equals(mzRange))
                            {
                                rangeIsNew = false;
                                break;
                            }
                        }
                        if (rangeIsNew)
                        {
                            mzRangeList.Add(newRange);
                        }
                    }
                }

                // A single scan id is reported only for one frame and one drift bin. In that case
                // the record for scan bin minDriftIdx + 1 is looked up, since scan bin numbers
                // start at 1 for drift index 0. Any wider request or a missing record sets 0,
                // which ends the checks for later frames.
                if (scanID != 0)
                {
                    // If only a single frame and single drift bin were specified, then use the value for the
                    // specified drift bin as the result.
                    if (frameNumArray.Length > 1 || maxDriftIdx > minDriftIdx)
                    {
                        scanID = 0;
                    }
                    else
                    {
                        short binNum = (short)(minDriftIdx + 1);
                        IMsScanBinRecord scanRecord = record.ScanRecordByBin(binNum);
                        if (scanRecord == null)
                        {
                            scanID = 0;
                        }
                        else if (scanID < 0)
                        {
                            scanID = scanRecord.ScanId;
                        }
                        else if (scanID != scanRecord.ScanId)
                        {
                            scanID = 0;
                        }
                    }
                }

                // Each frame's method abundance limit is added to the total and the maximum is
                // kept. NaN limits are skipped.
                double abundLimit = method.FrameSpecAbundLimit;
                if (!double.IsNaN(abundLimit))
                {
                    totalAbund += method.FrameSpecAbundLimit;
                    if (abundLimit > maxAbund)
                    {
                        maxAbund = abundLimit;
                    }
                }

                MidacLib.FragmentationOpMode opMode = method.FragOpMode;
                // The MS level is MSn when the method's op mode has the Precursor flag and MS1
                // otherwise. Once two frames disagree it becomes Grouped and is no longer
                // recomputed.
                if (!rangeHasMsLevels || msLevel != MSLevel.Grouped)
                {
                    MSLevel newLevel = ((opMode & MidacLib.FragmentationOpMode.Precursor) > 0 ? MSLevel.MSn : MSLevel.MS1);
                    if (!rangeHasMsLevels)
                    {
                        msLevel = newLevel;
                        rangeHasMsLevels = true;
                    }
                    else if (newLevel != msLevel)
                    {
                        msLevel = MSLevel.Grouped;
                    }
                }
                // Scan types accumulate by OR. Once both Scan and ProductIon are present, the test
                // skips further work.
                if (msScanType != allowedMsScanTypes)
                {
                    MSScanType newScanType = ((opMode & MidacLib.FragmentationOpMode.Precursor) > 0 ? MSScanType.ProductIon : MSScanType.Scan);
                    msScanType |= newScanType;
                }
                // Method-level attributes are merged once per frame method id, however many frames
                // share that method.
                bool methodExtracted = methodsGathered.Contains(methodId);
                if (!methodExtracted)
                {
                    methodsGathered.Add(methodId);
                    fragOpModes |= method.FragOpMode;
                    IonizationMode methIonMode = method.IonizationMode;
                    // Unassigned modes are ignored. The first assigned mode is taken, and a
                    // different one later turns the result into Mixed.
                    if (methIonMode != IonizationMode.Unassigned)
                    {
                        if (ionMode == IonizationMode.Unassigned)
                        {
                            ionMode = methIonMode;
                        }
                        else if (ionMode != methIonMode)
                        {
                            ionMode = IonizationMode.Mixed;
                        }
                    }
                    // NA polarities are ignored. A second, different polarity makes the result
                    // Mixed, after which no more methods are examined for polarity.
                    if (ionPolarity != IonPolarity.Mixed)
                    {
                        IonPolarity methPolarity = method.FrameIonPolarity;
                        if (methPolarity != IonPolarity.NA)
                        {
                            if (ionPolarity == IonPolarity.NA)
                            {
                                ionPolarity = methPolarity;
                            }
                            else if (ionPolarity != methPolarity)
                            {
                                ionPolarity = IonPolarity.Mixed;
                            }
                        }
                    }
                    // For multi-segment energies, FrameCECalculator supplies the energies at
                    // minDriftBin and the current maxDriftBin, and each distinct non-NaN end is
                    // added to the energy list.
                    if (method.FragEnergyMode == FragEnergyMode.MultiSegment)
                    {
                        float minCe = float.NaN;
                        float maxCe = float.NaN;
                        List<IFragEnergySegmentEndPoint> ceSegments = method.FragEnergySegments;
                        FrameCECalculator.CeRangeLimits(ceSegments, minDriftBin, maxDriftBin, out minCe, out maxCe);
                        if (!float.IsNaN(minCe) && !fragEnergyList.Contains(minCe))
                        {
                            fragEnergyList.Add(minCe);
                        }
                        if (!float.IsNaN(maxCe) && !fragEnergyList.Contains(maxCe))
                        {
                            fragEnergyList.Add(maxCe);
                        }
                    }
                }
            }
            // minDriftBin 0 and maxDriftBin 449 give 450 bins. NumCombinedSpectra is frames times
            // bins, so 3 frames give 1350.
            int binCount = maxDriftBin - minDriftBin + 1;
            details.Clear();
            IExtractDetailsMsSpec ext = details as IExtractDetailsMsSpec;
            if (ext != null)
            {
                ext.NumCombinedSpectra = framesRepresented * binCount;
            }

            double abundLimitValue = 0;
            // Frames are combined first: Sum keeps the total of the method limits and Average
            // divides it by the frame count. The drift combination then keeps that value for
            // Average or multiplies it by binCount for Sum. Limits 100, 100 and 200 with Average,
            // followed by Sum over 10 bins, give 133.3 times 10, about 1333.
            switch (frameAbundCombine)
            {
                case AbundanceMeasure.Average:
                    if (framesRepresented > 0)
                    {
                        abundLimitValue = totalAbund / framesRepresented;
                    }
                    break;
                case AbundanceMeasure.Sum:
                    abundLimitValue = totalAbund;
                    break;
                default:
                    throw new InvalidOperationException(
                        "Unexpected abundance measure: " + frameAbundCombine.ToString());
            }

            if (ext != null)
            {
                switch (driftAbundCombine)
                {
                    case AbundanceMeasure.Average:
                        ext.AbundanceLimit = abundLimitValue;
                        break;
                    case AbundanceMeasure.Sum:
                        ext.AbundanceLimit = abundLimitValue * binCount;
                        break;
                    default:
                        throw new InvalidOperationException(
                            "Unexpected abundance measure: " + driftAbundCombine.ToString());
                }
            }

            // The drift window is expressed in bin indices and converted to milliseconds with the
            // caller's converter.
            driftTimeRange = new DoubleRange(minDriftBin, maxDriftBin, MidacUnits.DriftBinIndex);
            converter.Convert(MidacUnits.Milliseconds, ref driftTimeRange);
            details.DriftTimeRanges = new IDoubleRange[] { driftTimeRange };
            details.FragmentationClass = fragmentClass;
            // An energy range is set only when some frame method used a fragmenting op mode. The
            // sorted energy list's first and last entries give its ends.
            if (fragOpModes != MidacLib.FragmentationOpMode.Undefined &&
                fragOpModes != MidacLib.FragmentationOpMode.SingleStageMs)
            {
                fragEnergyList.Sort();
                details.FragmentationEnergyRange = new DoubleRange(
                    fragEnergyList[0], fragEnergyList[fragEnergyList.Count - 1], MidacUnits.Volts);
            }
            details.FragmentationOpMode = fragOpModes;
            details.FragmentorVoltageRange = null;
            // These casts convert by numeric value between the data-layer enums and their MIDAC
            // counterparts.
            details.IonizationMode = (Ionization)ionMode;
            details.IonPolarity = (Polarity)ionPolarity;
            details.MsLevel = (MsLevel)msLevel;
            details.MsScanType = (MidacLib.MsScanType)msScanType;
            if (ext != null)
            {
                ext.MaxFlightTimeBin = maxFlightTimeBin;
                ext.MinFlightTimeBin = minFlightTimeBin;
            }

            // The storage mode is always reported as profile here, whereas MakeMsSpecDetails
            // merges the methods' storage modes.
            details.MsStorageMode = MidacLib.MsStorageMode.ProfileSpectrum;

            // Isolation centers become zero-width center/width ranges, listed before the isolation
            // windows.
            if (centerMzList.Count > 0 || mzRangeList.Count > 0)
            {
                List<IDoubleRange> mzRanges = new List<IDoubleRange>();
                foreach (double mz in centerMzList)
                {
                    mzRanges.Add(new DoubleCwRange(mz, mz, mz, MidacUnits.MassToCharge));
                }
                mzRanges.AddRange(mzRangeList);

                details.MzOfInterestRanges = mzRanges.ToArray();
            }

            if (ext != null)
            {
                if (mzOfInterestChargeState == -2)
                {
                    ext.MzOfInterestChargeState = 0;
                }
                else
                {
                    ext.MzOfInterestChargeState = mzOfInterestChargeState;
                }
                if (parentScanID >= 0)
                {
                    ext.ParentScanID = parentScanID;
                }
                if (scanID >= 0)
                {
                    ext.ScanID = scanID;
                }
            }

            if (converter != null)
            {
                if (ext != null)
                {
                    ext.TofBinWidth = converter.TofBinWidth;
                    ext.TofMassCalibration = converter.TofMassCalibration;
                }
                // The acquisition time range spans the first to the last sorted frame number and
                // is converted to minutes.
                IDoubleRange tempRange = new DoubleRange(
                    frameNumArray[0], frameNumArray[frameNumArray.Length - 1], MidacUnits.FrameNumber);
                converter.Convert(MidacUnits.Minutes, ref tempRange);
                details.AcqTimeRanges = new IDoubleRange[] { tempRange };
            }
        }

        #endregion

        IImsFrameInfo FuncFrameInfo(IDoubleRange acqTimeRange, AbundanceMeasure abundMeasure, bool completeCycle)
        {
            if (acqTimeRange == null)
            {
                // A null range throws here, whereas ExpandedFrameNumberRange would return null for
                // it.
                throw new ArgumentNullException();
            }
            IImsFileInfo fileInfo = FuncFileInfo;
            // Returns null for an empty range or for a file with no frames.
            if (fileInfo.NumFrames <= 0 || acqTimeRange.IsEmpty)
            {
                return null;
            }
            // The range becomes a consecutive frame list, already expanded to whole cycles when
            // requested, so the list overload is told not to expand again.
            List<int> wantedFrameNumList = FrameNumberList(acqTimeRange, completeCycle);
            bool expandToCompleteCycle = false; // We've already been expanded
            return FuncFrameInfo(wantedFrameNumList, abundMeasure, expandToCompleteCycle);
        }

        IImsFrameInfo FuncFrameInfo(List<int> frameNumberList, AbundanceMeasure abundMeasure, bool completeCycle)
        {
            // Expands the list, which also sorts the caller's list in place, and returns null when
            // nothing remains.
            List<int> wantedFrameNumList = ((IBdaImsFileAccess)this).ExpandedFrameNumberList(frameNumberList, completeCycle);
            if (wantedFrameNumList == null || wantedFrameNumList.Count == 0)
            {
                return null;
            }
            return PrepareFrameInfo(wantedFrameNumList.ToArray(), abundMeasure);
        }

        /// <summary>
        /// Frame numbers for frames that meet a specified set of filter criteria
        /// </summary>
        /// <param name="frameNumRange">Range of frames in which to search for the qualifed frames</param>
        /// <param name="filters">Object specifying the filtering criteria that frames must have in order
        /// to be included in the returned frame number list</param>
        /// <returns>List of frame numbers for frames that match the filter criteria</returns>
        List<int> FuncQualifiedFrameNumbers(IIntRange frameNumRange, IMidacMsFilters dataFilters)
        {
            // Without filters, every frame in the range, or every frame in the file, is returned
            // in increasing order. This path reads m_imsFileInfo directly and therefore needs
            // essentials already loaded.
            List<int> returnList = new List<int>();
            if (dataFilters == null || dataFilters.ApplicableFilters == ApplicableFilters.NoFilter)
            {
                if (!IntRange.IsNullOrEmpty(frameNumRange))
                {
                    for (int i = frameNumRange.Min; i <= frameNumRange.Max; i++)
                    {
                        returnList.Add(i);
                    }
                }
                else
                {
                    for (int i = 1; i <= m_imsFileInfo.NumFrames; i++)
                    {
                        returnList.Add(i);
                    }
                }
                return returnList;
            }

            // With filters, a null or empty range means the whole file.
            if (IntRange.IsNullOrEmpty(frameNumRange))
            {
                IImsFileInfo fileInfo = FuncFileInfo;
                frameNumRange = new IntRange(1, fileInfo.NumFrames);
            }

            // Data filter args
            ApplicableFilters appFilters = dataFilters.ApplicableFilters;
            // Each check is enabled only by its flag in ApplicableFilters. Filter values belonging
            // to disabled checks are ignored.
            bool checkFragClass = (appFilters & ApplicableFilters.FragmentationClass) > 0;
            bool checkFragOpMode = (appFilters & ApplicableFilters.FragmentationMode) > 0;
            bool checkIonMode = (appFilters & ApplicableFilters.IonizationMode) > 0;
            bool checkIonPolarity = (appFilters & ApplicableFilters.IonPolarity) > 0;
            bool checkFragEnergy = (appFilters & ApplicableFilters.FragmentationEnergyRange) > 0;
            bool checkMzOfInterest = (appFilters & ApplicableFilters.MzOfInterest) > 0;
            FragmentationClass fragmentClass = dataFilters.FragmentationClass;
            FragmentationOpMode fragOpMode = dataFilters.FragmentationOpMode;
            IonizationMode ionMode = (IonizationMode)dataFilters.IonizationMode;
            IonPolarity ionPolarity = (IonPolarity)dataFilters.IonPolarity;
            IDoubleRange fragEnergyRange = dataFilters.FragmentationEnergyRange;
            IDoubleRange[] mzOfInterestRange = dataFilters.MzOfInterestRanges;

            for (int i = frameNumRange.Min; i <= frameNumRange.Max; i++)
            {
                short frameId = m_frameBinData.FrameIdFromFrameNumber(i);
                IImsFrameBinRecord record = m_frameBinData[frameId];
                IImsFrameMethod frameMeth = m_frameMethData[record.FrameMethodId];

                // A Mixed class in the filter matches every frame.
                if (checkFragClass && fragmentClass != MidacLib.FragmentationClass.Mixed &&
                    fragmentClass != record.FragClass)
                {
                    continue;
                }

                // A frame passes when its method's op mode contains every flag of the filter mode.
                // The second clause makes an Undefined filter match only frames whose mode is
                // Undefined as well.
                if (checkFragOpMode &&
                    ((fragOpMode & frameMeth.FragOpMode) != fragOpMode ||
                     (fragOpMode == MidacLib.FragmentationOpMode.Undefined &&
                      frameMeth.FragOpMode != fragOpMode)))
                {
                    continue;
                }

                // The ionization mode must match exactly, with no wildcard value.
                if (checkIonMode && ionMode != frameMeth.IonizationMode)
                {
                    continue;
                }

                // A Mixed polarity in the filter matches every frame.
                if (checkIonPolarity && ionPolarity != IonPolarity.Mixed &&
                    ionPolarity != frameMeth.FrameIonPolarity)
                {
                    continue;
                }

                // The energy comes from the frame record, or from its method when the record holds
                // NaN. A frame without any energy, or a null filter range, fails the check.
                if (checkFragEnergy)
                {
                    float fragEnergy = record.FragEnergy;
                    if (float.IsNaN(fragEnergy))
                    {
                        fragEnergy = frameMeth.FragEnergy;
                    }
                    if (float.IsNaN(fragEnergy) || fragEnergyRange == null || !fragEnergyRange.Contains(fragEnergy))
                    {
                        continue;
                    }
                }

                if (checkMzOfInterest)
                {
                    // Only frames with an isolation center can match, so window-only frames fail.
                    // A center that lies inside any non-empty filter range is enough to pass.
                    double ctrMz = record.IsolationMz;
                    if (double.IsNaN(ctrMz))
                    {
                        continue;
                    }

                    bool foundInRange = false;
                    foreach (IDoubleRange mzOfInterest in mzOfInterestRange)
                    {
                        if (!DoubleRange.IsNullOrEmpty(mzOfInterest) && mzOfInterest.Contains(ctrMz))
                        {
                            foundInRange = true;
                            break;
                        }
                    }
                    if (!foundInRange)
                    {
                        continue;
                    }
                }

                returnList.Add(i);
            }

            return returnList;
        }

        void NoteException(Exception ex)
        {
            // Only reports the exception; callers rethrow it afterwards.
            if (AssertOnNotedExceptions)
            {
                Debug.Assert(false, ex.ToString());
            }
        }

        void ValidateFileIsOpen()
        {
            // Checks only that OpenFile completed. Essentials may still be unread at this point.
            if (string.IsNullOrEmpty(m_dataFilePath) ||
                m_msScanInfoAccess == null ||
                m_contentsXmlReader == null)
            {
                throw new InvalidOperationException("No data file is open");
            }
        }

        void ValidateEssentialsAreRead()
        {
            // Checks the three fields that ReadFileEssentials fills. Used by methods that must not
            // trigger loading themselves.
            if (m_frameBinData == null || m_frameMethData == null || m_imsFileInfo == null)
            {
                throw new InvalidOperationException("File essentials haven't yet been read from file");
            }
        }

        bool ReadFileEssentials()
        {
            // Loads frame records and methods and then builds the file info. Returns true at once
            // when all three fields are present, returns false when cancelled, and rethrows any
            // other failure after noting it. m_imsFileInfo is assigned last, so a failed or
            // cancelled load leaves it null and the next call starts over.
            if (m_imsFileInfo != null && m_frameBinData != null && m_frameMethData != null)
            {
                return true;
            }

            // Progress settings are saved here and restored in the finally block, so loading
            // inside another operation does not disturb that operation's progress window.
            string priorProgressMessagePrefix = m_progressMessagePrefix;
            int priorPercentEnd = m_lowerLevelAlgorithm_PercentEnd;
            int priorPercentStart = m_lowerLevelAlgorithm_PercentStart;

            try
            {
                ValidateFileIsOpen();

                // Reading the spectrum index is mapped to 0-85% of this call's progress.
                m_progressMessagePrefix = "Reading spectrum index: ";
                m_lowerLevelAlgorithm_PercentStart = 0;
                m_lowerLevelAlgorithm_PercentEnd = 85;
                // The inner object receives the cancel indicator and forwards its progress through
                // OnLowerLevelAlgorithm_ProgressEvent. The handler is removed in the finally block
                // even when reading throws.
                IInterruptAlgorithm asInterruptAlgorithm = m_msScanInfoAccessInternal as IInterruptAlgorithm;
                if (asInterruptAlgorithm != null)
                {
                    asInterruptAlgorithm.CancelIndicator = m_cancelIndicator;
                    asInterruptAlgorithm.ProgressEvent += m_lowerLevelAlgorithm_ProgressEventHandler;
                }
                IImsFrameBinData frameBinData;
                IImsFrameMethXmlData frameMethodData;
                try
                {
                    frameBinData = m_msScanInfoAccessInternal.FrameBinData;
                    // The two fields are assigned only when no cancel was seen after either read,
                    // so a cancelled load never leaves just one of them set.
                    if (m_cancelIndicator == null || !m_cancelIndicator.Cancel)
                    {
                        frameMethodData = m_msScanInfoAccessInternal.FrameMethXmlData;
                        if (m_cancelIndicator == null || !m_cancelIndicator.Cancel)
                        {
                            m_frameBinData = frameBinData;
                            m_frameMethData = frameMethodData;
                        }
                    }
                }
                finally
                {
                    if (asInterruptAlgorithm != null)
                    {
                        asInterruptAlgorithm.ProgressEvent -= m_lowerLevelAlgorithm_ProgressEventHandler;
                    }
                }
                // Cancellation is reported as false rather than thrown, and m_imsFileInfo stays
                // null.
                if (m_cancelIndicator != null && m_cancelIndicator.Cancel)
                {
                    return false;
                }

                ImsFileInfo imsFileInfo = new ImsFileInfo();

                // Get sample information from sample_info.xml file
                List<string> sampleInfoNames;
                List<string> sampleInfoValues;
                List<string> sampleInfoUnits;
                // Sample info is read before the file info is published. It requires only an open
                // file, not loaded essentials.
                GetSampleInfoData(out sampleInfoNames, out sampleInfoValues, out sampleInfoUnits);
                imsFileInfo.SetSampleInfo(sampleInfoNames, sampleInfoValues, sampleInfoUnits);

                imsFileInfo.SetFilePath(m_dataFilePath);

                // The frame count is the number of frame records, and frame numbers run from 1 to
                // this count.
                imsFileInfo.SetNumFrames(m_frameBinData.Count);
                imsFileInfo.SetNumCycles(m_frameBinData.NumCycles);

                // Forced, so the 85% message appears even if that percent was already reported by
                // the index read.
                NotifyAlgorithmProgress(ProgressStage.Working, "Reading calibraton data", 85, true);

                // Transform the IMS drift time, IMS drift bin, TOF flight time, TOF flight time
                // bin number and other data frame units to user units.
                IImsUnitConverter converter = m_msScanInfoAccessInternal.FileUnitConverter;
                // The file-wide converter translates frame numbers, drift bins and flight-time
                // bins into user units for the rest of this object.
                imsFileInfo.SetFileUnitConverter(converter);

                imsFileInfo.SetAcquisitionDate(m_contentsXmlReader.AcqDateTime);
                // Finished or archived acquisitions count as complete, and any other status is
                // marked incomplete.
                if (m_contentsXmlReader.AcqStatus == AcqStatus.FinishedAcq ||
                    m_contentsXmlReader.AcqStatus == AcqStatus.Archived)
                {
                    imsFileInfo.SetAcquisitionIsComplete(true);
                }
                else
                {
                    imsFileInfo.SetAcquisitionIsComplete(false);
                }

                imsFileInfo.SetAcquisitionSoftwareVersion(m_contentsXmlReader.AcqSoftwareVersion);
                imsFileInfo.SetInstrumentName(m_contentsXmlReader.InstrumentName);
                imsFileInfo.SetMeasurementType(m_contentsXmlReader.MeasurementType);
                imsFileInfo.SetSeparationTechnique(m_contentsXmlReader.SeparationTechnique);
                string driftGas = null;
                // Every method that names a drift gas must name the same one. Blank names are
                // ignored, and two different names throw.
                foreach (KeyValuePair<short, IImsFrameMethod> methodInfo in m_frameMethData)
                {
                    string methodDriftGas = methodInfo.Value.ImsGas;
                    if (!string.IsNullOrWhiteSpace(methodDriftGas))
                    {
                        if (string.IsNullOrWhiteSpace(driftGas))
                        {
                            driftGas = methodDriftGas;
                        }
                        else if (driftGas != methodDriftGas)
                        {
                            string msg = string.Format(
                                "Drift gas must be the same for all frame methods, but this file has values of {0} an {1}",
                                driftGas, methodDriftGas);
                            throw new Exception(msg);
                        }
                    }
                }
                imsFileInfo.SetDriftGas(driftGas);

                // Determine if file contains high/low fragmentation data
                if (m_msScanInfoAccess.HasFixedCycleData)
                {
                    // High/low data requires fixed-cycle data and at least two frame methods with
                    // the HiLoFrag flag. A single such method is not enough.
                    int otherFragClassMethods = 0;
                    foreach (KeyValuePair<short, IImsFrameMethod> methodInfo in m_frameMethData)
                    {
                        if ((methodInfo.Value.FragOpMode & MidacLib.FragmentationOpMode.HiLoFrag) > 0)
                        {
                            otherFragClassMethods++;
                        }
                        if (otherFragClassMethods >= 2)
                        {
                            imsFileInfo.SetHasHiLoFragData(true);
                            break;
                        }
                    }
                }

                // Determine if file contains targeted MS/MS data
                List<short> targetedMsMsAcqMethodIds = new List<short>();
                // Methods whose op mode is exactly Precursor mark targeted MS/MS, but only when at
                // least one frame record uses one of them.
                foreach (KeyValuePair<short, IImsFrameMethod> methodInfo in m_frameMethData)
                {
                    if (methodInfo.Value.FragOpMode == MidacLib.FragmentationOpMode.Precursor)
                    {
                        targetedMsMsAcqMethodIds.Add(methodInfo.Value.FrameMethId);
                    }
                }
                if (targetedMsMsAcqMethodIds.Count > 0)
                {
                    foreach (KeyValuePair<short, IImsFrameBinRecord> frameInfo in m_frameBinData)
                    {
                        if (targetedMsMsAcqMethodIds.Contains(frameInfo.Value.FrameMethodId))
                        {
                            imsFileInfo.SetHasTgtMsMsData(true);
                            break;
                        }
                    }
                }

                int maxNonTfsDriftBins;
                // A whole-file Sum summary over frames 1..Count supplies the extraction details,
                // trap-pressure flag, drift-bin count and flight-time bin bounds stored on the
                // file info. It goes through, and refreshes, the MakeMsSpecDetails memo.
                IIntRange tempRange = new IntRange(1, m_frameBinData.Count);
                bool fileHasTrapPressure;
                IExtractDetailsMsSpec sums = MakeMsSpecDetails(
                     tempRange, converter, AbundanceMeasure.Sum, out maxNonTfsDriftBins, out fileHasTrapPressure);
                imsFileInfo.SetExtractDetails(sums);
                imsFileInfo.SetHasTrapPressure(fileHasTrapPressure);
                imsFileInfo.SetMaxNonTfsDriftBins(maxNonTfsDriftBins);
                imsFileInfo.SetMaxMassBin(sums.MaxFlightTimeBin);
                imsFileInfo.SetMinMassBin(sums.MinFlightTimeBin);
                imsFileInfo.SetTfsStorageMode(sums.MsStorageMode);
                // A file mixing polarities is rejected before any calibration is read.
                if (sums.IonPolarity == IonPolarity.Mixed)
                {
                    throw new Exception("Mixed ion polarity data is not yet supported for IMS data files.");
                }

                ITofMassCalReader calReader = ((ITofMassCalibrations)m_msScanInfoAccess).TofCalReader;
                // Only the default TOF calibration for the file's single polarity is stored, so a
                // file with polarity NA stores none.
                if (sums.IonPolarity == IonPolarity.Negative)
                {
                    imsFileInfo.SetDefaultTofCalibration(
                        IonPolarity.Negative,
                        calReader.GetMassCalInfo(IonPolarity.Negative).DefaultTofCal);
                }
                if (sums.IonPolarity == IonPolarity.Positive)
                {
                    imsFileInfo.SetDefaultTofCalibration(
                        IonPolarity.Positive,
                        calReader.GetMassCalInfo(IonPolarity.Positive).DefaultTofCal);
                }
                sums.TofBinWidth = converter.TofBinWidth;
                sums.TofMassCalibration = converter.TofMassCalibration;

                // The file's acquisition time range covers frame 1 to the last frame, converted to
                // minutes.
                IDoubleRange acqTimeRange = new DoubleRange(1, m_frameBinData.Count, MidacUnits.FrameNumber);
                converter.Convert(MidacUnits.Minutes, ref acqTimeRange);
                sums.AcqTimeRanges = new IDoubleRange[] { acqTimeRange };

                // Published only after every step has succeeded. The stale cycle list is dropped
                // so FuncFileInfo rebuilds it against the new file info.
                m_imsFileInfo = imsFileInfo;
                m_wholeFileCycleInfo = null;

                NotifyAlgorithmProgress(ProgressStage.Working, "File opened", 90, true);
                return true;
            }
            catch (Exception ex)
            {
                NoteException(ex);
                throw;
            }
            finally
            {
                m_progressMessagePrefix = priorProgressMessagePrefix;
                m_lowerLevelAlgorithm_PercentStart = priorPercentStart;
                m_lowerLevelAlgorithm_PercentEnd = priorPercentEnd;
            }
        }

        List<int> FrameNumberList(IDoubleRange acqTimeRange, bool completeCycle)
        {
            // Lists every frame number from the expanded range's Min to its Max inclusive.
            IIntRange numberRange = ((IBdaImsFileAccess)this).ExpandedFrameNumberRange(acqTimeRange, completeCycle);
            List<int> expandedFrameNumList = new List<int>();
            int min = numberRange.Min;
            int max = numberRange.Max;
            for (int i = min; i <= max; i++)
            {
                expandedFrameNumList.Add(i);
            }
            return expandedFrameNumList;
        }

        IExtractDetailsMsSpec PrepareExtractDetails(int[] frameNumArray, AbundanceMeasure abundMeasure, out int maxDtBins)
        {
            // Uses a converter for these frames rather than the file-wide one and passes through
            // the MakeMsSpecDetails memo. The trap-pressure flag is discarded.
            IImsUnitConverter converter = m_msScanInfoAccess.FrameUnitConverter(frameNumArray);

            bool fileHasTrapPressure;

            return MakeMsSpecDetails(frameNumArray, converter, abundMeasure, out maxDtBins, out fileHasTrapPressure);
        }

        /// <summary>
        /// Summary information about the 3D spectra with drift times ranges from minDtIdx to maxDtIdx
        /// </summary>
        /// <param name="frameNumArray">An array of frame numbers, with values integrated over all frames in the array</param>
        /// <param name="abundMeasure">Abundance measure to use in summing the abundance values</param>
        /// <returns>An IImsFrameInfo object initialized with the metadata</returns>
        IImsFrameInfo PrepareFrameInfo(int[] frameNumArray, AbundanceMeasure abundMeasure)
        {
            // Requires loaded essentials; the FuncFrameInfo callers have loaded them through their
            // public entry points.
            ValidateEssentialsAreRead();

            IImsUnitConverter converter = m_msScanInfoAccess.FrameUnitConverter(frameNumArray);

            int maxNonTfsDtBins;
            bool fileHasTrapPressure;
            // Whole-frame summary details for the frames. Their m/z-of-interest ranges are
            // replaced below.
            IExtractDetailsMsSpec details = MakeMsSpecDetails(frameNumArray, converter, abundMeasure, out maxNonTfsDtBins, out fileHasTrapPressure);

            List<short> methodsGathered = new List<short>();
            double field = 0;
            double pressure = 0;
            double trapPressure = 0;
            double temperature = 0;
            // The TIC stays NaN until some frame has a non-NaN TIC. Frames without a TIC add
            // nothing, and input that is all NaN leaves it NaN.
            double ticSum = double.NaN;
            double maxTic = 0;
            IImsFrameBinRecord recordOne = null;
            // -1 until the first frame sets it, then that frame's time segment, and -1 again once
            // the frames span more than one segment.
            short segmentId = -1;
            MidacLib.FragmentationClass fragmentClass = MidacLib.FragmentationClass.None;
            bool haveFragmentClass = false;
            MidacLib.FragmentationOpMode allFragOpModes = MidacLib.FragmentationOpMode.Undefined;
            int countOfFrames = 0;
            int numTransientsSum = 0;
            int maxTransients = 0;
            List<CwRangeValues> precursorRangeList = new List<CwRangeValues>();

            // Get info about frames requested
            FrameCECalculator ceCalculator = new FrameCECalculator();
            for (int i = 0; i < frameNumArray.Length; i++)
            {
                int frameNum = frameNumArray[i];
                short frameIndex = m_frameBinData.FrameIdFromFrameNumber(frameNum);
                IImsFrameBinRecord record = m_frameBinData[frameIndex];
                if (recordOne == null)
                {
                    recordOne = record;
                    segmentId = record.TimeSegmentId;
                }
                else if (record.TimeSegmentId != segmentId)
                {
                    segmentId = -1;
                }

                // The class follows the same merge as elsewhere: None is ignored, the first class
                // is kept, and a disagreement gives Mixed.
                if (record.FragClass != MidacLib.FragmentationClass.None)
                {
                    if (!haveFragmentClass)
                    {
                        haveFragmentClass = true;
                        fragmentClass = record.FragClass;
                    }
                    else if (record.FragClass != fragmentClass)
                    {
                        fragmentClass = MidacLib.FragmentationClass.Mixed;
                    }
                }

                int fTrans = record.NumTransients;
                numTransientsSum += fTrans;
                if (fTrans > maxTransients)
                {
                    maxTransients = fTrans;
                }

                // Instrument readings are summed here and divided by the frame count further down
                // to give averages.
                field += record.ImsField;
                pressure += record.ImsPressure;
                trapPressure += record.ImsTrapPressure;
                temperature += record.ImsTemperature;
                double frameTic = record.FrameTic;
                if (!double.IsNaN(frameTic))
                {
                    if (double.IsNaN(ticSum))
                    {
                        ticSum = frameTic;
                    }
                    else
                    {
                        ticSum += frameTic;
                    }
                    if (frameTic > maxTic)
                    {
                        maxTic = frameTic;
                    }
                }
                countOfFrames++;
                short methodId = record.FrameMethodId;
                if (!methodsGathered.Contains(methodId))
                {
                    methodsGathered.Add(methodId);
                }
                IImsFrameMethod frameMethod = m_frameMethData[methodId];
                // Each frame and its method go to the CE calculator, which is attached to the
                // result only if it reports data.
                ceCalculator.AddFrameInfo(record, frameMethod);
                allFragOpModes |= frameMethod.FragOpMode;
                // Precursor ranges are deduplicated through CwRangeValues.Equals, which treats NaN
                // parts as equal.
                CwRangeValues newRange = new CwRangeValues(record.IsolationMz, record.IsolationStartMz, record.IsolationEndMz);
                if (!precursorRangeList.Contains(newRange))
                {
                    precursorRangeList.Add(newRange);
                }
            }

            // Validate that some settings are consistent for this set of frames
            IImsFrameMethod method1 = m_frameMethData[methodsGathered[0]];
            // A mux sequence is kept only for PRBS-gated methods that define one; otherwise it is
            // empty.
            string muxSequence = string.Empty;
            if (method1.ImsGateMode == ImsGateMode.MuxPrbs && !string.IsNullOrWhiteSpace(method1.ImsMuxSequence))
            {
                muxSequence = method1.ImsMuxSequence;
            }
            double minDtBinWidth = method1.FrameDtPeriod;
            double frameMsXBinWidth = method1.FrameMsXPeriod;
            short defMassCalId = method1.DefMassCalId;
            // The first gathered method supplies the bin widths and calibration id. Every other
            // method must match its drift period, flight-time period and default calibration id,
            // or the frames cannot be combined and an exception is thrown.
            for (int i = 1; i < methodsGathered.Count; i++)
            {
                IImsFrameMethod otherMethod = m_frameMethData[methodsGathered[i]];
                if (otherMethod.FrameDtPeriod != minDtBinWidth)
                {
                    throw new Exception("Cannot add frames with different drift bin spacings");
                }
                if (otherMethod.FrameMsXPeriod != frameMsXBinWidth)
                {
                    throw new Exception("Cannot add frames with different flight time bin widths");
                }
                if (otherMethod.DefMassCalId != defMassCalId)
                {
                    throw new Exception("Cannot add frames with different default mass calibrations");
                }
            }
            int maxDtBins = maxNonTfsDtBins;

            // Create the IImsFrameInfo
            IMS.FrameInfo imsFrameInfo = new IMS.FrameInfo();
            IImsFrameInfo returnFrameInfo = imsFrameInfo;
            IImsFileInfo fileInfo = FuncFileInfo;
            imsFrameInfo.FrameCountValues(countOfFrames, 0);
            imsFrameInfo.FileInfoValue = fileInfo;
            imsFrameInfo.FrameUnitConverterValue = converter;
            imsFrameInfo.FrameBinRecordValue = recordOne;
            imsFrameInfo.FrameMethodValue = method1;
            imsFrameInfo.MuxSequenceValue = muxSequence;
            if (countOfFrames > 0)
            {
                imsFrameInfo.DriftFieldValue = field / countOfFrames;
                imsFrameInfo.DriftPressureValue = pressure / countOfFrames;
                imsFrameInfo.TrapPressureValue = trapPressure / countOfFrames;
                imsFrameInfo.DriftTemperatureValue = temperature / countOfFrames;

                // Sum and Max use totals and peaks. Average divides the TIC sum, and divides the
                // transient total with integer division, so 10, 10 and 11 transients give 10.
                switch (abundMeasure)
                {
                    case AbundanceMeasure.Average:
                        imsFrameInfo.TicValue = ticSum / countOfFrames;
                        imsFrameInfo.NumTransientsValue = numTransientsSum / countOfFrames;
                        break;
                    case AbundanceMeasure.Max:
                        imsFrameInfo.TicValue = maxTic;
                        imsFrameInfo.NumTransientsValue = maxTransients;
                        break;
                    case AbundanceMeasure.Sum:
                        imsFrameInfo.TicValue = ticSum;
                        imsFrameInfo.NumTransientsValue = numTransientsSum;
                        break;
                    default:
                        throw new InvalidOperationException(
                            "Unexpected abundance measure: " + abundMeasure.ToString());
                }

                // Sorted with an instance as the comparer, since CwRangeValues implements
                // IComparer. Centered ranges come first by center value, then window-only ranges
                // by lower bound.
                precursorRangeList.Sort(precursorRangeList[0]);
                List<IDoubleRange> rangeList = new List<IDoubleRange>();
                foreach (CwRangeValues v in precursorRangeList)
                {
                    rangeList.Add(v.GetRange());
                }
                // These ranges replace any m/z-of-interest ranges that MakeMsSpecDetails set on
                // the details object.
                details.MzOfInterestRanges = rangeList.ToArray();

                if (ceCalculator.HasData)
                {
                    imsFrameInfo.CECalculator = ceCalculator;
                }
            }

            imsFrameInfo.ExtractDetails = details;
            imsFrameInfo.TimeSegmentIdValue = segmentId;
            imsFrameInfo.FragmentationOpMode = allFragOpModes;

            // The acquisition time range spans the first and last entries of frameNumArray, each
            // converted from frame number to minutes.
            double startMinutes = frameNumArray[0];
            double stopMinutes = frameNumArray[frameNumArray.Length - 1];
            converter.Convert(MidacUnits.FrameNumber, MidacUnits.Minutes, ref startMinutes);
            converter.Convert(MidacUnits.FrameNumber, MidacUnits.Minutes, ref stopMinutes);
            returnFrameInfo.AcqTimeRange.SetMinMax(startMinutes, stopMinutes);
            returnFrameInfo.AcqTimeRange.Units = MidacUnits.Minutes;

            returnFrameInfo.TofBinRange.SetMinMax(
                details.MinFlightTimeBin, details.MaxFlightTimeBin);

            // The upper end is (maxDtBins - 1) times the first method's drift period. maxDtBins
            // arrives from MakeMsSpecDetails already one less than the largest MaxMsPerFrame, so
            // 400 scans per frame and a 0.1 ms period give 398 times 0.1, or 39.8 ms.
            returnFrameInfo.DriftTimeRange.SetMinMax(0, (maxDtBins - 1) * minDtBinWidth);
            returnFrameInfo.DriftTimeRange.Units = MidacUnits.Milliseconds;

            // Each frame's total-frame-spectrum scan id is gathered, so the IRM and user
            // calibrations are formed for exactly these scans. The calibration info itself comes
            // from the first frame.
            IMsScanInfoCollectionInternal scanInfo = m_msScanInfoAccess.ScanInfoCollection as
                IMsScanInfoCollectionInternal;
            List<int> scanIds = new List<int>();
            for (int i = 0; i < frameNumArray.Length; i++)
            {
                int frameNum = frameNumArray[i];
                short frameIndex = m_frameBinData.FrameIdFromFrameNumber(frameNum);
                int scanId = scanInfo.FrameTfsScanNumber(frameIndex);
                scanIds.Add(scanId);
            }

            ITofMassCalInfoInternal calInfo = m_msScanInfoAccess.FrameTofMassCalInfo(frameNumArray[0]) as ITofMassCalInfoInternal;
            if (calInfo != null)
            {
                imsFrameInfo.TofIrmCalibrationValue = calInfo.IrmTofCal(scanIds);
                imsFrameInfo.TofUserCalibrationValue = calInfo.UserTofCal(scanIds);
            }

            return returnFrameInfo;
        }

        IExtractDetailsMsSpec MakeMsSpecDetails(IIntRange frameNumberRange, IImsUnitConverter converter, AbundanceMeasure abundMeasure, out int maxNonTfsDtBins, out bool fileHasTrapPressure)
        {
            // Expands an inclusive range into an array; a range with Min above Max gives an empty
            // array.
            List<int> frameNumList = new List<int>();
            for (int frameNum = frameNumberRange.Min; frameNum <= frameNumberRange.Max; frameNum++)
            {
                frameNumList.Add(frameNum);
            }
            return MakeMsSpecDetails(frameNumList.ToArray(), converter, abundMeasure, out maxNonTfsDtBins, out fileHasTrapPressure);
        }

        IExtractDetailsMsSpec MakeMsSpecDetails(int[] frameNumArray, IImsUnitConverter converter, AbundanceMeasure abundMeasure, out int maxNonTfsDtBins, out bool fileHasTrapPressure)
        {
            // Memo check: the abundance measure must match, the array must equal the last sorted
            // copy element by element, and the converter must Equal the stored clone. A caller
            // array in a different order than last time misses the memo.
            if (m_lastMakeMsSpecDetailsReturn != null &&
                m_lastMakeMsSpecDetailsFrameNumArray.Length == frameNumArray.Length &&
                m_lastMakeMsSpecDetailsAbundMeasure == abundMeasure)
            {
                bool sameFrames = true;
                for (int i = 0; i < frameNumArray.Length; i++)
                {
                    if (frameNumArray[i] != m_lastMakeMsSpecDetailsFrameNumArray[i])
                    {
                        sameFrames = false;
                        break;
                    }
                }

                if (sameFrames &&
                    m_lastMakeMsSpecDetailsImsConverter != null &&
                    m_lastMakeMsSpecDetailsImsConverter.Equals(converter))
                {
                    maxNonTfsDtBins = m_lastMakeMsSpecDetailsMaxNonTfsDtBins;
                    fileHasTrapPressure = m_lastFileHasTrapPressure;
                    // Returns a clone because callers may change the details object, and the
                    // stored copy must stay as it was computed.
                    return m_lastMakeMsSpecDetailsReturn.Clone();
                }
            }

            double totalAbund = 0;
            double maxAbund = 0;
            int framesRepresented = 0;
            IDoubleRange[] driftTimeRanges = null;
            IDoubleRange fragmentorVoltageRange = null;
            int parentScanID = -1;
            int scanID = -1;
            MidacLib.FragmentationClass fragmentClass = MidacLib.FragmentationClass.None;
            List<double> fragEnergyList = new List<double>();
            MidacLib.FragmentationOpMode fragOpModes = MidacLib.FragmentationOpMode.Undefined;
            IonizationMode ionisationMode = IonizationMode.Unassigned;
            IonPolarity ionPolarity = IonPolarity.NA;
            MSScanType msScanType = MSScanType.Unspecified;
            MSStorageMode msStorageMode = MSStorageMode.Unspecified;
            List<double> precursorMzList = new List<double>();
            List<IDoubleRange> precursorMzRangeList = new List<IDoubleRange>();
            int precChargeState = -2;
            bool rangeHasMsLevels = false;
            MSLevel msLevel = MSLevel.MS1;
            int maxFlightTimeBin = 0;
            int minFlightTimeBin = int.MaxValue;
            maxNonTfsDtBins = -1;
            fileHasTrapPressure = false;
            MSScanType allowedMsScanTypes = MSScanType.Scan | MSScanType.ProductIon;
            List<short> methodsGathered = new List<short>();
            // Sorts the caller's array in place before summarizing, and the sorted order is what
            // gets memoized.
            Array.Sort<int>(frameNumArray);
            for (int i = 0; i < frameNumArray.Length; i++)
            {
                int frameNum = frameNumArray[i];
                short frameId = m_frameBinData.FrameIdFromFrameNumber(frameNum);
                IImsFrameBinRecord record = m_frameBinData[frameId];
                short methodId = record.FrameMethodId;
                IImsFrameMethod method = m_frameMethData[methodId];

                if (method.MaxMsBin > maxFlightTimeBin)
                {
                    maxFlightTimeBin = method.MaxMsBin;
                }
                if (method.MinMsBin < minFlightTimeBin)
                {
                    minFlightTimeBin = method.MinMsBin;
                }

                // Largest MaxMsPerFrame across the frames; it is reduced by one before returning.
                if (method.MaxMsPerFrame > maxNonTfsDtBins)
                {
                    maxNonTfsDtBins = method.MaxMsPerFrame;
                }

                // Trap pressure counts as present when any frame record has a non-NaN value.
                if (!fileHasTrapPressure && !double.IsNaN(record.ImsTrapPressure))
                {
                    fileHasTrapPressure = true;
                }

                framesRepresented++;

                if (fragmentClass != MidacLib.FragmentationClass.Mixed)
                {
                    MidacLib.FragmentationClass newFragmentClass = record.FragClass;
                    if (fragmentClass == MidacLib.FragmentationClass.None)
                    {
                        if (newFragmentClass != MidacLib.FragmentationClass.None)
                        {
                            fragmentClass = newFragmentClass;
                        }
                    }
                    else if (newFragmentClass != MidacLib.FragmentationClass.None &&
                        newFragmentClass != fragmentClass)
                    {
                        fragmentClass = MidacLib.FragmentationClass.Mixed;
                    }
                }

                if (method.FragEnergyMode == FragEnergyMode.Fixed)
                {
                    float fragEnergy = record.FragEnergy;
                    if (!float.IsNaN(fragEnergy) && !fragEnergyList.Contains(fragEnergy))
                    {
                        fragEnergyList.Add(fragEnergy);
                    }
                }
                else if (method.FragEnergyMode == FragEnergyMode.MultiSegment)
                {
                    // Adds the lowest and highest segment energies of the method. A method with no
                    // segments adds nothing, since minSeg then stays at MaxValue.
                    double minSeg = double.MaxValue;
                    double maxSeg = double.MinValue;
                    foreach (IFragEnergySegmentEndPoint segment in method.FragEnergySegments)
                    {
                        if (segment.FragmentationEnergy < minSeg)
                        {
                            minSeg = segment.FragmentationEnergy;
                        }
                        if (segment.FragmentationEnergy > maxSeg)
                        {
                            maxSeg = segment.FragmentationEnergy;
                        }
                    }
                    if (minSeg < double.MaxValue)
                    {
                        if (!fragEnergyList.Contains(minSeg))
                        {
                            fragEnergyList.Add(minSeg);
                        }
                        if (!fragEnergyList.Contains(maxSeg))
                        {
                            fragEnergyList.Add(maxSeg);
                        }
                    }
                }

                // The storage mode takes the first method's mode, becomes Mixed when peak-detected
                // and profile modes both appear, and stays Mixed afterwards. Other combinations
                // leave it unchanged.
                if (msStorageMode != MSStorageMode.Mixed)
                {
                    MSStorageMode newTfsStorageMode = method.TfsStorageMode;
                    switch (msStorageMode)
                    {
                        case MSStorageMode.Unspecified:
                            msStorageMode = newTfsStorageMode;
                            break;
                        case MSStorageMode.PeakDetectedSpectrum:
                            if (newTfsStorageMode == MSStorageMode.ProfileSpectrum)
                            {
                                msStorageMode = MSStorageMode.Mixed;
                            }
                            break;
                        case MSStorageMode.ProfileSpectrum:
                            if (newTfsStorageMode == MSStorageMode.PeakDetectedSpectrum)
                            {
                                msStorageMode = MSStorageMode.Mixed;
                            }
                            break;
                        default:
                            break;
                    }
                }

                double ctrMz = record.IsolationMz;
                int zState = record.IsolationZ;
                if (!double.IsNaN(ctrMz))
                {
                    if (!precursorMzList.Contains(ctrMz))
                    {
                        precursorMzList.Add(ctrMz);
                    }
                    if (precChargeState == -2)
                    {
                        precChargeState = zState;
                    }
                    else if (precChargeState >= 0 && precChargeState != zState)
                    {
                        precChargeState = -1;
                    }
                }
                else
                {
                    double startMz = record.IsolationStartMz;
                    double endMz = record.IsolationEndMz;
                    if (!double.IsNaN(startMz) && !double.IsNaN(endMz))
                    {
                        IDoubleRange newRange = new DoubleRange(startMz, endMz, MidacUnits.MassToCharge);
                        bool rangeIsNew = true;
                        foreach (IDoubleRange mzRange in precursorMzRangeList)
                        {
                            if (newRange.Equals(mzRange))
                            {
                                rangeIsNew = false;
                                break;
                            }
                        }
                        if (rangeIsNew)
                        {
                            precursorMzRangeList.Add(newRange);
                        }
                    }
                }

                // Tracks the scan id of bin 0, the record without a drift time. The same id across
                // frames is kept, any difference sets 0, and 0 ends the checks.
                if (scanID != 0)
                {
                    IMsScanBinRecord scanRecord = record.ScanRecordByBin(0);
                    if (scanID < 0)
                    {
                        scanID = scanRecord.ScanId;
                    }
                    else if (scanID != scanRecord.ScanId)
                    {
                        scanID = 0;
                    }
                }

                double abundLimit = method.FrameSpecAbundLimit;
                if (!double.IsNaN(abundLimit))
                {
                    totalAbund += method.FrameSpecAbundLimit;
                    if (abundLimit > maxAbund)
                    {
                        maxAbund = abundLimit;
                    }
                }

                MidacLib.FragmentationOpMode opMode = method.FragOpMode;
                if (!rangeHasMsLevels || msLevel != MSLevel.Grouped)
                {
                    MSLevel newLevel = ((opMode & MidacLib.FragmentationOpMode.Precursor) > 0 ? MSLevel.MSn : MSLevel.MS1);
                    if (!rangeHasMsLevels)
                    {
                        msLevel = newLevel;
                        rangeHasMsLevels = true;
                    }
                    else if (newLevel != msLevel)
                    {
                        msLevel = MSLevel.Grouped;
                    }
                }
                if (msScanType != allowedMsScanTypes)
                {
                    MSScanType newScanType = ((opMode & MidacLib.FragmentationOpMode.Precursor) > 0 ? MSScanType.ProductIon : MSScanType.Scan);
                    msScanType |= newScanType;
                }
                bool methodExtracted = methodsGathered.Contains(methodId);
                if (!methodExtracted)
                {
                    methodsGathered.Add(methodId);
                    fragOpModes |= method.FragOpMode;
                    IonizationMode methIonMode = method.IonizationMode;
                    if (methIonMode != IonizationMode.Unassigned)
                    {
                        if (ionisationMode == IonizationMode.Unassigned)
                        {
                            ionisationMode = methIonMode;
                        }
                        else if (ionisationMode != methIonMode)
                        {
                            ionisationMode = IonizationMode.Mixed;
                        }
                    }
                    if (ionPolarity != IonPolarity.Mixed)
                    {
                        IonPolarity methPolarity = method.FrameIonPolarity;
                        if (methPolarity != IonPolarity.NA)
                        {
                            if (ionPolarity == IonPolarity.NA)
                            {
                                ionPolarity = methPolarity;
                            }
                            else if (ionPolarity != methPolarity)
                            {
                                ionPolarity = IonPolarity.Mixed;
                            }
                        }
                    }
                }
            }

            IExtractDetailsMsSpec summaries = new ExtractDetailsMsSpec();
            // Average divides by the frame count, so limits 100, 100 and 200 give about 133.3. Max
            // gives 200 and Sum gives 400.
            switch (abundMeasure)
            {
                case AbundanceMeasure.Average:
                    if (frameNumArray.Length > 0)
                    {
                        summaries.AbundanceLimit = totalAbund / frameNumArray.Length;
                    }
                    break;
                case AbundanceMeasure.Max:
                    summaries.AbundanceLimit = maxAbund;
                    break;
                case AbundanceMeasure.Sum:
                    summaries.AbundanceLimit = totalAbund;
                    break;
                default:
                    throw new InvalidOperationException(
                        "Unexpected abundance measure: " + abundMeasure.ToString());
            }
            // Whole-frame summaries carry no drift time range; this local is never assigned a
            // value.
            summaries.DriftTimeRanges = driftTimeRanges;
            summaries.FragmentationClass = fragmentClass;
            if (fragOpModes != MidacLib.FragmentationOpMode.Undefined &&
                fragOpModes != MidacLib.FragmentationOpMode.SingleStageMs)
            {
                fragEnergyList.Sort();
                summaries.FragmentationEnergyRange = new DoubleRange(
                    fragEnergyList[0], fragEnergyList[fragEnergyList.Count - 1], MidacUnits.Volts);
            }
            summaries.FragmentationOpMode = fragOpModes;
            summaries.FragmentorVoltageRange = fragmentorVoltageRange;
            summaries.IonizationMode = ionisationMode;
            summaries.IonPolarity = ionPolarity;
            summaries.MaxFlightTimeBin = maxFlightTimeBin;
            summaries.MinFlightTimeBin = minFlightTimeBin;
            summaries.MsLevel = msLevel;
            summaries.MsScanType = msScanType;
            summaries.MsStorageMode = msStorageMode;
            if (precursorMzList.Count > 0 || precursorMzRangeList.Count > 0)
            {
                List<IDoubleRange> mzRanges = new List<IDoubleRange>();
                foreach (double mz in precursorMzList)
                {
                    mzRanges.Add(new DoubleCwRange(mz, mz, mz, MidacUnits.MassToCharge));
                }
                mzRanges.AddRange(precursorMzRangeList);

                summaries.MzOfInterestRanges = mzRanges.ToArray();
            }

            if (precChargeState == -2)
            {
                summaries.MzOfInterestChargeState = 0;
            }
            else
            {
                summaries.MzOfInterestChargeState = precChargeState;
            }
            // Counts frames only, whereas FuncMsSpecDetails multiplies by the number of drift
            // bins.
            summaries.NumCombinedSpectra = framesRepresented;
            if (parentScanID >= 0)
            {
                summaries.ParentScanID = parentScanID;
            }

            if (converter != null)
            {
                summaries.TofBinWidth = converter.TofBinWidth;
                summaries.TofMassCalibration = converter.TofMassCalibration;

                IDoubleRange temp = new DoubleRange(
                    frameNumArray[0], frameNumArray[frameNumArray.Length - 1], MidacUnits.FrameNumber);
                converter.Convert(MidacUnits.Minutes, ref temp);
                summaries.AcqTimeRanges = new IDoubleRange[] { temp };
            }
            // Turns a scan count into the highest 0-based drift index, so 400 scans per frame
            // becomes 399. The file info stores this value as MaxNonTfsDriftBins.
            maxNonTfsDtBins -= 1;

            // Cache the extraction details.  The details objects are mutable.  They will
            // be returned to callers potentially.  Cache a clone.
            m_lastMakeMsSpecDetailsMaxNonTfsDtBins = maxNonTfsDtBins;
            m_lastFileHasTrapPressure = fileHasTrapPressure;
            // A clone is cached and the original is returned, so caller edits to the result never
            // reach the memo.
            m_lastMakeMsSpecDetailsReturn = summaries.Clone();
            m_lastMakeMsSpecDetailsAbundMeasure = abundMeasure;
            // The frame array and the converter are cloned so later changes by callers cannot
            // alter the memo key.
            m_lastMakeMsSpecDetailsFrameNumArray = (int[])frameNumArray.Clone();
            if (converter != null)
            {
                m_lastMakeMsSpecDetailsImsConverter = converter.Clone();
            }
            else
            {
                m_lastMakeMsSpecDetailsImsConverter = null;
            }

            return summaries;
        }

        /// <summary>
        /// Describes one experiment slot of a high/low cycle: frame method id, fragmentation class,
        /// and whether the energy is fixed and its value. Two frames share a slot when these
        /// compare equal.
        /// </summary>
        class ExperimentInfo
        {
            public int FrameMethId = -1;
            public bool FixedFragEnergy = true;
            public float FragEnergy = float.NaN;
            public MidacLib.FragmentationClass FragmentationClass;

            /// <summary>
            /// Unlike float ==, two NaN energies count as equal here. Ramped experiments, whose
            /// energy stays NaN, therefore match each other when their method id and class agree.
            /// </summary>
            public bool Equals(ExperimentInfo other)
            {
                if (other == null)
                {
                    return false;
                }

                if (object.ReferenceEquals(this, other))
                {
                    return true;
                }

                if (FrameMethId != other.FrameMethId || FragmentationClass != other.FragmentationClass ||
                    FixedFragEnergy != other.FixedFragEnergy)
                {
                    return false;
                }

                if (float.IsNaN(FragEnergy))
                {
                    if (!float.IsNaN(other.FragEnergy))
                    {
                        return false;
                    }
                }
                else
                {
                    if (float.IsNaN(other.FragEnergy))
                    {
                        return false;
                    }
                    if (FragEnergy != other.FragEnergy)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        ImsMassSpectrumReader SpectrumReader
        {
            get
            {
                // Created on first use with the open file's path and the internal scan info, so an
                // open file is needed; FuncClose closes and drops it.
                if (m_spectrumReader == null)
                {
                    m_spectrumReader = new ImsMassSpectrumReader(m_dataFilePath, m_msScanInfoAccessInternal);
                }

                return m_spectrumReader;
            }
        }

        #region IIms4DSlice Members

        /// <summary>
        /// Get a 3D slice into the IMS 4D data
        /// </summary>
        /// <param name="xDimension">Dimension to use for the X dimension of the 3D slice, this must be one of RT or DT</param>
        /// <param name="yDimension">Dimension to use for the Y dimension of the 3D slice, this must be one of the remaining 
        /// of RT, DT or McQ</param>
        /// <param name="zRange">Range of values to lump together in the 3rd dimension of the slice.  For example, if this is a 
        /// DT vs. RT slice then the zRange values would specify a set of mass values to accumulate in the slice's data points
        /// If zRange is null or IsEmpty, then the method should return a slice covering the full range of the underlying data
        /// file</param>
        /// <param name="abundMeasure">Flag used to determine how to combine the abundance values from all the 4D slice data points 
        /// that correspond to a single point in the 3D slice.  Typcially these values will be Sum or Max.</param>
        /// <param name="dataFilters">MIDAC data filters that specify which frames/scans should be considered in
        /// generating the 3D slice.  Note that while the MIDAC spec has methods for setting the filter values
        /// their purpose is only to allow applications to maintain filter settings.  They are not used by 
        /// implementers of this interface.</param>
        /// <param name="histogram">Data will be accumulated into this array.  This method defines the number of
        /// entries in the array, and the method that logs data to bins within the array.  The method will 
        /// return a trimmed copy of the array, so that the caller won't have to process the empty tail of 
        /// the returned array.  The caller can drop the returned trimmed arrary and reuse the original 
        /// untrimmed array for multiple calls to this method.</param>
        /// <returns>An IIms3DSlice object with a copy of the data corresponding to the specified range, or null
        /// if no data in the open data file met the slice requirements</returns>
        IIms3DSlice IIms4DSlice.Get3DSlice(ImsDimension xDimension, ImsDimension yDimension, IDoubleRange zRange, AbundanceMeasure abundMeasure, IMidacMsFilters dataFilters, ref int[] histogram)
        {
            lock (m_lockObj)
            {
                ClearProgress();

                // Returns null, without validating the arguments, when loading essentials was
                // cancelled.
                if (!ReadFileEssentials())
                {
                    return null;
                }

                try
                {
                    // Valid pairs are RT with DT, RT with m/z, and DT with m/z. Every other
                    // combination throws before any data is read.
                    if (xDimension != ImsDimension.AcqTime && xDimension != ImsDimension.DriftTime)
                    {
                        throw new InvalidOperationException(
                            "X dimension must be RT or DT");
                    }
                    if (yDimension == xDimension)
                    {
                        throw new InvalidOperationException(
                            "Y dimension must not be the same as the X dimension");
                    }
                    if (yDimension != ImsDimension.DriftTime && yDimension != ImsDimension.Mass)
                    {
                        throw new InvalidOperationException(
                            "Y dimension must be DT or MZ");
                    }

                    // The caller's histogram array is zeroed so each call counts from scratch. Its
                    // length sets the number of histogram bins.
                    if (histogram != null && histogram.Length > 0)
                    {
                        for (int i = 0; i < histogram.Length; i++)
                        {
                            histogram[i] = 0;
                        }
                    }
                    IIms3DSlice returnSlice = null;
                    // RT/DT goes to the overview map, RT/m/z to the mass overview, and DT/m/z to
                    // the per-frame drift-by-mass slice.
                    if (xDimension == ImsDimension.AcqTime)
                    {
                        if (yDimension == ImsDimension.DriftTime)
                        {
                            returnSlice = GetDtVsRtSlice(zRange, abundMeasure, dataFilters, ref histogram);
                        }
                        else
                        {
                            returnSlice = GetMzVsRtSlice(zRange, abundMeasure, dataFilters, ref histogram);
                        }
                    }
                    else
                    {
                        returnSlice = GetMzVsDtSlice(zRange, abundMeasure, dataFilters, ref histogram);
                    }

                    return returnSlice;
                }
                catch (Exception ex)
                {
                    NoteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Get a 2D slice into the data, i.e. Y vs. X, where Y is Abundance
        /// </summary>
        /// <param name="resultXRange">Range of X axis values for the slice</param>
        /// <param name="orthoRange1">First range of values defining the region orthogonal to the result X-Y plane.</param>
        /// <param name="orthoRange2">Second range of values defining the region orthogonal to the result X-Y plane.</param>
        /// <param name="instCurveType">An instrument curve type to use in calulating the Y axis "abundance" values.  If this argument is
        /// specified then the <b>abundMeasure</b> argument is ignored and the average of the instrument curve values (for whatever
        /// type of instrument curve is specified) over the  specified scan ranges is used for the ordinate value</param>
        /// <param name="abundMeasure">Method to use for summarizing the abundances over the specified scan ranges in order
        /// to produce a single result value for that region in the X-Y plane</param>
        /// <param name="dataFilters">MIDAC data filters that specify which frames/scans should be considered in
        /// generating the 3D slice.  Note that while the MIDAC spec has methods for setting the filter values
        /// their purpose is only to allow applications to maintain filter settings.  They are not used by 
        /// implementers of this interface.</param>
        /// <param name="histogram">Data will be accumulated into this array.  This method defines the number of
        /// entries in the array, and the method that logs data to bins within the array.  The method will 
        /// return a trimmed copy of the array, so that the caller won't have to process the empty tail of 
        /// the returned array.  The caller can drop the returned trimmed arrary and reuse the original 
        /// untrimmed array for multiple calls to this method.</param>
        /// <returns>An IIms2DSlice object with a copy of the data corresponding to the specified range</returns>
        IIms2DSlice IIms4DSlice.Get2DSlice(IDoubleRange resultXRange, IDoubleRange orthoRange1, IDoubleRange orthoRange2,
            InstrumentCurveType instCurveType, AbundanceMeasure abundMeasure, IMidacMsFilters dataFilters, ref int[] histogram)
        {
            lock (m_lockObj)
            {
                ClearProgress();

                if (!ReadFileEssentials())
                {
                    return null;
                }

                try
                {
                    ImsDimension resultDimension = ImsDimension.Unspecified;
                    ImsDimension orthoDimension1 = ImsDimension.Unspecified;
                    ImsDimension orthoDimension2 = ImsDimension.Unspecified;
                    IDoubleRange resultRange = null;
                    IDoubleRange orthoRange1Clone = null;
                    IDoubleRange orthoRange2Clone = null;
                    if (resultXRange == null)
                    {
                        // The result range is required, since its units decide the result
                        // dimension.
                        throw new ArgumentNullException();
                    }
                    resultDimension = ImsUnitSet.DimensionOfUnits(resultXRange.Units);
                    if (!DimensionSuitableForX(resultDimension))
                    {
                        throw new InvalidOperationException(
                            "Result X dimension must be RT, DT or MZ");
                    }
                    // Each ortho range must use a different dimension that is RT, DT or m/z. A
                    // second range is checked only when a first one is present.
                    if (orthoRange1 != null)
                    {
                        orthoDimension1 = ImsUnitSet.DimensionOfUnits(orthoRange1.Units);
                        if (orthoDimension1 == resultDimension)
                        {
                            throw new InvalidOperationException(
                                "Second dimension may not be the same as X dimension");
                        }
                        if (!DimensionSuitableForX(orthoDimension1))
                        {
                            throw new IndexOutOfRangeException(
                                "Second dimension must be RT, DT or MZ");
                        }
                        if (orthoRange2 != null)
                        {
                            orthoDimension2 = ImsUnitSet.DimensionOfUnits(orthoRange2.Units);
                            if (orthoDimension2 == resultDimension ||
                                orthoDimension2 == orthoDimension1)
                            {
                                throw new InvalidOperationException(
                                    "Third dimension may not be the same as another dimension");
                            }
                            if (!DimensionSuitableForX(orthoDimension2))
                            {
                                throw new IndexOutOfRangeException(
                                    "Third dimension must be RT, DT or MZ");
                            }
                        }
                    }

                    InferMissingDimensions(resultDimension, ref orthoDimension1, ref orthoDimension2);
                    // Non-empty ranges are cloned and converted to frame-number, drift-bin-index
                    // or flight-time-bin-index units, so the chromatogram code works entirely in
                    // bin units.
                    if (!resultXRange.IsEmpty)
                    {
                        resultRange = ConvertToBinUnits(resultXRange);
                    }
                    if (!DoubleRange.IsNullOrEmpty(orthoRange1))
                    {
                        orthoRange1Clone = ConvertToBinUnits(orthoRange1);
                    }
                    if (!DoubleRange.IsNullOrEmpty(orthoRange2))
                    {
                        orthoRange2Clone = ConvertToBinUnits(orthoRange2);
                    }
                    // Only acquisition time is accepted as the result axis; drift time and m/z
                    // results throw.
                    switch (resultDimension)
                    {
                        case ImsDimension.AcqTime:
                            return GetChromatogram(resultRange, orthoRange1Clone, orthoRange2Clone, instCurveType, abundMeasure, dataFilters, ref histogram);
                        case ImsDimension.DriftTime:
                        case ImsDimension.Mass:
                        default:
                            throw new Exception("Unexpected x dimension: " + resultDimension.ToString());
                    }
                }
                catch (Exception ex)
                {
                    NoteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Calculate a profile of values with the result unit on the X-axis, accumulating data from
        /// regions bounded by one or more orthogonal axes
        /// </summary>
        /// <param name="resultXRange">Range of values on the 2D slice's X-axis</param>
        /// <param name="orthoRegions">Orthogonal bounds for the slice</param>
        /// <param name="includeDataInsideRegions">Include data inside or outside of multi-segment graphics slice region</param>
        /// <param name="abundMeasure">Method to use when accumulating the Y value from bins with the same X value</param>
        /// <param name="dataFilters">MidacLib data filters to apply when producing the 2D slice</param>
        /// <param name="histogram">Pre-allocated histogram to accumulate into, can specify null to skip uasge</param>
        /// <returns>2D slice representation of the data</returns>
        IIms2DSlice IIms4DSlice.Get2DSlice(IDoubleRange resultXRange, 
            IGraphics2DRegion[] orthoRegions,
            bool includeDataInsideRegions,
            AbundanceMeasure abundMeasure, 
            IMidacMsFilters dataFilters, 
            ref int[] histogram)
        {
            lock (m_lockObj)
            {
                ClearProgress();

                if (!ReadFileEssentials())
                {
                    return null;
                }

                throw new NotSupportedException();
            }
        }

        bool DimensionSuitableForX(ImsDimension dimension)
        {
            // Unspecified and Abundance return false. Any value outside the listed ones throws
            // rather than returning false.
            switch (dimension)
            {
                case ImsDimension.Unspecified:
                case ImsDimension.Abundance:
                    return false;
                case ImsDimension.AcqTime:
                case ImsDimension.DriftTime:
                case ImsDimension.Mass:
                    return true;
                default:
                    throw new Exception("Unexpected dimension: " + dimension.ToString());
            }
        }

        IDoubleRange ConvertToBinUnits(IDoubleRange range)
        {
            // Works on a clone, so the caller's range keeps its units. Null gives null, and ranges
            // of other dimensions come back as unconverted clones.
            IDoubleRange clone = range;
            if (range != null)
            {
                clone = range.Clone();
                switch (ImsUnitSet.DimensionOfUnits(clone.Units))
                {
                    case ImsDimension.AcqTime:
                        m_imsFileInfo.FileUnitConverter.Convert(MidacUnits.FrameNumber, ref clone);
                        break;
                    case ImsDimension.DriftTime:
                        m_imsFileInfo.FileUnitConverter.Convert(MidacUnits.DriftBinIndex, ref clone);
                        break;
                    case ImsDimension.Mass:
                        m_imsFileInfo.FileUnitConverter.Convert(MidacUnits.FlightTimeBinIndex, ref clone);
                        break;
                    default:
                        break;
                }
            }
            return clone;
        }

        void InferMissingDimensions(ImsDimension xDim, ref ImsDimension dim2, ref ImsDimension dim3)
        {
            // Fills unset dimensions with the remaining axes in AcqTime, DriftTime, Mass order. x
            // = Mass with both others unset gives AcqTime and DriftTime. x = AcqTime with dim2 =
            // Mass gives dim3 = DriftTime.
            List<ImsDimension> allDims = new List<ImsDimension>(new ImsDimension[] { ImsDimension.AcqTime, ImsDimension.DriftTime, ImsDimension.Mass });
            if (!DimensionSuitableForX(xDim))
            {
                throw new InvalidOperationException(
                    "Unsuitable X dimension");
            }
            allDims.Remove(xDim);
            if (DimensionSuitableForX(dim2))
            {
                allDims.Remove(dim2);
                if (DimensionSuitableForX(dim3))
                {
                    return;
                }
                dim3 = allDims[0];
                return;
            }
            if (DimensionSuitableForX(dim3))
            {
                allDims.Remove(dim3);
                dim2 = allDims[0];
                return;
            }
            dim2 = allDims[0];
            dim3 = allDims[1];
        }

        void AddToHistogram(int[] histogram, int abund)
        {
            // Bins by ten times log10 of the abundance. Abundance 1 goes to bin 0, 5 to bin 6 and
            // 1000 to bin 30; with a 20-bin histogram, 1000 is clamped into bin 19. Values of 0 or
            // less, and null or empty histograms, are ignored.
            if (abund > 0 && histogram != null && histogram.Length > 0)
            {
                int bin = (int)(Math.Log10(abund) * 10);
                if (bin < 0)
                {
                    bin = 0;
                }
                else if (bin >= histogram.Length)
                {
                    bin = histogram.Length - 1;
                }
                histogram[bin]++;
            }
        }

        int[] TrimHistogram(int[] histogram)
        {
            // Copies the histogram up to its last non-zero bin, so the caller can keep reusing its
            // own array: bins 3, 0, 5, 0, 0 give 3, 0, 5. An all-zero histogram gives an empty
            // array, and null or zero-length input is returned unchanged.
            if (histogram == null || histogram.Length == 0)
            {
                return histogram;
            }
            int lastUsed = -1;
            int sum = 0;
            for (int i = 0; i < histogram.Length; i++)
            {
                sum += histogram[i];
                if (histogram[i] > 0)
                {
                    lastUsed = i;
                }
            }
            if (lastUsed >= 0)
            {
                int[] returnHistogram = new int[lastUsed + 1];
                Array.Copy(histogram, 0, returnHistogram, 0, lastUsed + 1);
                return returnHistogram;
            }

            return new int[0];
        }

        IIntRange FlightTimeBinRange(IDoubleRange ftBinRange, out bool rangeSpansFile)
        {
            // Rounds to bins, throws when the range lies wholly outside MinMassBin..MaxMassBin,
            // and clamps a partial overlap. With file bins 100..50000, a request of 50.4..60000.6
            // becomes 100..50000 and is flagged as spanning the file.
            rangeSpansFile = false;
            if (DoubleRange.IsNullOrEmpty(ftBinRange))
            {
                return null;
            }
            int min = (int)Math.Round(ftBinRange.Min);
            int max = (int)Math.Round(ftBinRange.Max);
            if (min > m_imsFileInfo.MaxMassBin)
            {
                string spec = BdaMsFileAccess.ResourceKeyMsg(IMS.FAResourceKeys.FT_BIN_OUT_OF_RANGE, true);
                throw new Exception(string.Format(spec, min, m_imsFileInfo.FilePath));
            }
            if (max < m_imsFileInfo.MinMassBin)
            {
                string spec = BdaMsFileAccess.ResourceKeyMsg(IMS.FAResourceKeys.FT_BIN_OUT_OF_RANGE, true);
                throw new Exception(string.Format(spec, max, m_imsFileInfo.FilePath));
            }
            if (min < m_imsFileInfo.MinMassBin)
            {
                min = m_imsFileInfo.MinMassBin;
            }
            if (max > m_imsFileInfo.MaxMassBin)
            {
                max = m_imsFileInfo.MaxMassBin;
            }
            if (min == m_imsFileInfo.MinMassBin && max == m_imsFileInfo.MaxMassBin)
            {
                rangeSpansFile = true;
            }
            return new IntRange(min, max);
        }

        IIntRange DriftBinIdxRange(IDoubleRange dtBinRange, bool doFloorCeiling, out bool rangeSpansFile)
        {
            // Valid drift indices run from 0 to MaxNonTfsDriftBins - 1. With 400, a range of
            // 2.6..7.4 gives 2..8 using floor/ceiling and 3..7 using rounding, and -5..500 clamps
            // to 0..399 and spans the file. A range lying wholly outside throws.
            rangeSpansFile = false;
            if (DoubleRange.IsNullOrEmpty(dtBinRange))
            {
                return null;
            }
            int min = (int)(doFloorCeiling ? Math.Floor(dtBinRange.Min) : Math.Round(dtBinRange.Min));
            int max = (int)(doFloorCeiling ? Math.Ceiling(dtBinRange.Max) : Math.Round(dtBinRange.Max));
            if (min >= m_imsFileInfo.MaxNonTfsDriftBins)
            {
                string spec = BdaMsFileAccess.ResourceKeyMsg(IMS.FAResourceKeys.DRIFT_BIN_OUT_OF_RANGE, true);
                throw new Exception(string.Format(spec, min, m_imsFileInfo.FilePath));
            }
            if (max < 0)
            {
                string spec = BdaMsFileAccess.ResourceKeyMsg(IMS.FAResourceKeys.DRIFT_BIN_OUT_OF_RANGE, true);
                throw new Exception(string.Format(spec, max, m_imsFileInfo.FilePath));
            }
            if (min < 0)
            {
                min = 0;
            }
            if (max >= m_imsFileInfo.MaxNonTfsDriftBins)
            {
                max = m_imsFileInfo.MaxNonTfsDriftBins - 1;
            }
            if (min == 0 && max == m_imsFileInfo.MaxNonTfsDriftBins - 1)
            {
                rangeSpansFile = true;
            }
            return new IntRange(min, max);
        }

        IIntRange FrameNumRange(IDoubleRange rtBinRange)
        {
            // Rounds to frame numbers, throws when the range lies wholly outside 1..NumFrames, and
            // clamps a partial overlap. 0.3..12.7 in a 10-frame file gives 1..10.
            if (DoubleRange.IsNullOrEmpty(rtBinRange))
            {
                return null;
            }
            int min = (int)Math.Round(rtBinRange.Min);
            int max = (int)Math.Round(rtBinRange.Max);
            if (min > m_imsFileInfo.NumFrames)
            {
                string spec = BdaMsFileAccess.ResourceKeyMsg(IMS.FAResourceKeys.FRAME_NUM_OUT_OF_RANGE, true);
                throw new Exception(string.Format(spec, min, m_imsFileInfo.FilePath));
            }
            if (max < 1)
            {
                string spec = BdaMsFileAccess.ResourceKeyMsg(IMS.FAResourceKeys.FRAME_NUM_OUT_OF_RANGE, true);
                throw new Exception(string.Format(spec, max, m_imsFileInfo.FilePath));
            }
            if (min < 1)
            {
                min = 1;
            }
            if (max > m_imsFileInfo.NumFrames)
            {
                max = m_imsFileInfo.NumFrames;
            }
            return new IntRange(min, max);
        }

        // The abundance array was passed by callers only if they wanted it.  This 
        // method is only called when one of such callers has made a change to the
        // histogram, which means that the caller has been given a reference to the
        // slice's actual array.  We have to make a copy.
        void UpdateHistogram(IIms3DSlice slice, ref int[] histogram)
        {
            // Recounts every point of the slice into the caller's histogram and stores the trimmed
            // copy on the slice, which changes the cached slice object itself.
            int min, max, sum;
            ((Slice3D)slice).AbundanceHistogram =
                GetAbundanceMetrics(slice, out min, out max, out sum, ref histogram);
        }

        int[] GetAbundanceMetrics(IIms3DSlice slice, out int minAbund,
            out int maxAbund, out int totalAbund, ref int[] histogram)
        {
            // Walks each X bin's spectrum once, collecting maximum, total and histogram counts per
            // point. minAbund drops to 0 when an X bin has no spectrum, or when a point's mass
            // index is lower than any seen before, and once 0 it stays 0; otherwise it follows the
            // smallest abundance. The return value is the trimmed histogram.
            minAbund = int.MaxValue;
            maxAbund = 0;
            totalAbund = 0;
            int minAbundMass = int.MaxValue;
            for (int xBin = 0; xBin < slice.XBinCount; xBin++)
            {
                IRlzArrayIterator chr = slice.SpecIterator(xBin);
                if (chr == null)
                {
                    minAbund = 0;
                    continue;
                }

                int loMass;
                int abund;
                chr.Reset();
                while (chr.Next(out loMass, out abund))
                {
                    if (minAbund > 0)
                    {
                        if (minAbundMass == int.MaxValue)
                        {
                            minAbundMass = loMass;
                        }
                        else if (loMass < minAbundMass)
                        {
                            minAbundMass = loMass;
                            minAbund = 0;
                        }

                        if (abund < minAbund)
                        {
                            minAbund = abund;
                        }
                    }
                    if (abund > maxAbund)
                    {
                        maxAbund = abund;
                    }
                    totalAbund += abund;
                    AddToHistogram(histogram, abund);
                }
            }

            return TrimHistogram(histogram);
        }

        // The abundance array was passed by callers only if they wanted it.  This 
        // method is only called when one of such callers has made a change to the
        // histogram, which means that the caller has been given a reference to the
        // slice's actual array.  We have to make a copy.
        void UpdateHistogram(IIms2DSlice slice, ref int[] histogram)
        {
            // Have to force the method to create a new histogram just in case there is still another object
            // with a reference to the same array
            float min, max;
            // As in the 3D overload, but the metrics come from the slice's low- and
            // high-fragmentation arrays added point by point.
            double sum;
            ((Slice2D)slice).AbundanceHistogram =
                GetAbundanceMetrics(slice, out min, out max, out sum, ref histogram);
        }

        int[] GetAbundanceMetrics(IIms2DSlice slice, out float minAbund,
            out float maxAbund, out double totalAbund, ref int[] histogram)
        {
            // Each point's abundance is its low-fragmentation value plus the high one when a high
            // array exists; 40 and 15 give 55, counted once in the histogram. An empty slice
            // leaves all metrics at 0 and returns the histogram untrimmed.
            minAbund = 0;
            maxAbund = 0;
            totalAbund = 0;
            if (slice == null || slice.XArray == null || slice.XArray.Length == 0)
            {
                return histogram;
            }

            float[] y = slice.YArray;
            float[] yhf = slice.YArrayHighFrag;
            minAbund = float.MaxValue;
            for (int i = 0; i < y.Length; i++)
            {
                float abund = y[i];
                if (yhf != null)
                {
                    abund += yhf[i];
                }
                if (abund < minAbund)
                {
                    minAbund = abund;
                }
                if (abund > maxAbund)
                {
                    maxAbund = abund;
                }
                totalAbund += abund;
                AddToHistogram(histogram, (int)abund);
            }
            return TrimHistogram(histogram);
        }

        class CwRangeValues : IComparer<CwRangeValues>
        {
            /// <summary>
            /// Holds an isolation center and window for a precursor, with NaN meaning absent. The
            /// class also serves as its own comparer for List.Sort.
            /// </summary>
            public CwRangeValues()
            {
                m_center = double.NaN;
                m_min = double.NaN;
                m_max = double.NaN;
            }

            public CwRangeValues(double center, double min, double max)
            {
                m_center = center;
                m_min = min;
                m_max = max;
            }

            public override bool Equals(object obj)
            {
                // Compares center, then min, then max. NaN equals NaN and never equals a number,
                // so List.Contains finds a repeated window-only or center-only entry.
                CwRangeValues other = obj as CwRangeValues;
                if (other == null)
                {
                    return false;
                }

                if (object.ReferenceEquals(this, obj))
                {
                    return true;
                }

                bool isEqual = true;
                if (double.IsNaN(m_center))
                {
                    if (!double.IsNaN(other.m_center))
                    {
                        isEqual = false;
                    }
                }
                else if (double.IsNaN(other.m_center))
                {
                    isEqual = false;
                }
                else
                {
                    isEqual = m_center.Equals(other.m_center);
                }

                if (isEqual)
                {
                    if (double.IsNaN(m_min))
                    {
                        if (!double.IsNaN(other.m_min))
                        {
                            isEqual = false;
                        }
                    }
                    else if (double.IsNaN(other.m_min))
                    {
                        isEqual = false;
                    }
                    else
                    {
                        isEqual = m_min.Equals(other.m_min);
                    }
                }

                if (isEqual)
                {
                    if (double.IsNaN(m_max))
                    {
                        if (!double.IsNaN(other.m_max))
                        {
                            isEqual = false;
                        }
                    }
                    else if (double.IsNaN(other.m_max))
                    {
                        isEqual = false;
                    }
                    else
                    {
                        isEqual = m_max.Equals(other.m_max);
                    }
                }

                return isEqual;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            public IDoubleRange GetRange()
            {
                // Neither center nor a full window gives an empty range. A window alone gives a
                // plain range, a center alone a zero-width center/width range, and both together a
                // center/width range. All carry m/z units.
                IDoubleRange range = null;
                if (double.IsNaN(m_center))
                {
                    if (double.IsNaN(m_min) || double.IsNaN(m_max))
                    {
                        range = new DoubleRange();
                    }
                    else
                    {
                        range = new DoubleRange(m_min, m_max);
                    }
                }
                else if (double.IsNaN(m_min) || double.IsNaN(m_max))
                {
                    range = new DoubleCwRange(m_center, m_center, m_center);
                }
                else
                {
                    range = new DoubleCwRange(m_center, m_min, m_max);
                }
                range.Units = MidacUnits.MassToCharge;
                return range;
            }

            double m_center;
            double m_min;
            double m_max;

            #region IComparer<CwRangeValues> Members

            int IComparer<CwRangeValues>.Compare(CwRangeValues x, CwRangeValues y)
            {
                // Nulls sort first. Entries with a center sort before window-only ones and compare
                // by center. Window-only entries compare by lower bound, and entries lacking both
                // compare equal.
                if (x == null)
                {
                    if (y == null)
                    {
                        return 0;
                    }
                    return -1;
                }
                if (y == null)
                {
                    return 1;
                }
                if (object.ReferenceEquals(x, y))
                {
                    return 0;
                }
                double xVal;
                double yVal;
                xVal = x.m_center;
                yVal = y.m_center;
                if (!double.IsNaN(xVal))
                {
                    if (double.IsNaN(yVal))
                    {
                        return -1;
                    }
                    return xVal.CompareTo(yVal);
                }
                if (!double.IsNaN(yVal))
                {
                    return 1;
                }
                xVal = x.m_min;
                yVal = y.m_min;
                if (!double.IsNaN(xVal))
                {
                    if (double.IsNaN(yVal))
                    {
                        return -1;
                    }
                    return xVal.CompareTo(yVal);
                }
                if (!double.IsNaN(yVal))
                {
                    return 1;
                }
                return 0;
            }

            #endregion
        }

        IIms2DSlice GetChromatogram(IDoubleRange xRange, IDoubleRange orthoRange1, IDoubleRange orthoRange2,
            InstrumentCurveType instCurveType, AbundanceMeasure abundMeasure, IMidacMsFilters dataFilters, ref int[] histogram)
        {
            // Average is rejected, so chromatograms support only Sum and Max or an instrument
            // curve.
            if (abundMeasure == AbundanceMeasure.Average)
            {
                throw new NotSupportedException(
                    "Average abundance is not currently supported for chromatogram extraction");
            }

            // Check result range \\
            if (!DoubleRange.IsNullOrEmpty(xRange))
            {
                // The overlap test runs only when the file's range uses other units than xRange.
                // The file range is then converted to xRange's units, and an xRange lying entirely
                // outside it throws.
                IDoubleRange fileRange = m_imsFileInfo.AcqTimeRange;
                if (fileRange.Units != xRange.Units)
                {
                    fileRange = fileRange.Clone();
                    IImsUnitConverter converter = m_imsFileInfo.FileUnitConverter;
                    converter.Convert(xRange.Units, ref fileRange);
                    if (xRange.Min > fileRange.Max || xRange.Max < fileRange.Min)
                    {
                        throw new InvalidOperationException("Chromatogram extraction range doesn't overlap the range of the data file");
                    }
                }
            }

            // Check ortho ranges \\
            IIntRange massBinRange = null;
            IIntRange driftBinIdxRange = null;
            bool massRangeSpansFile = false;
            bool driftRangeSpansFile = false;
            // The ortho ranges arrive already in bin units from Get2DSlice. Their units decide
            // whether each one limits mass or drift, and ranges in other units are ignored.
            if (orthoRange1 != null)
            {
                if (orthoRange1.Units == MidacUnits.FlightTimeBinIndex)
                {
                    massBinRange = FlightTimeBinRange(orthoRange1, out massRangeSpansFile);
                }
                else if (orthoRange1.Units == MidacUnits.DriftBinIndex)
                {
                    driftBinIdxRange = DriftBinIdxRange(orthoRange1, false, out driftRangeSpansFile);
                }
            }
            if (orthoRange2 != null)
            {
                if (orthoRange2.Units == MidacUnits.FlightTimeBinIndex)
                {
                    massBinRange = FlightTimeBinRange(orthoRange2, out massRangeSpansFile);
                }
                else if (orthoRange2.Units == MidacUnits.DriftBinIndex)
                {
                    driftBinIdxRange = DriftBinIdxRange(orthoRange2, false, out driftRangeSpansFile);
                }
            }

            // Determine if we should do high/low combo paring \\
            bool includeBothFragTypes = m_imsFileInfo.HasHiLoFragData;
            // High/low files take the paired path unless the caller filters on fragmentation
            // class, which sends them to the single-class path.
            if (dataFilters != null && (dataFilters.ApplicableFilters & ApplicableFilters.FragmentationClass) > 0)
            {
                includeBothFragTypes = false;
            }

            if (includeBothFragTypes)
            {
                return GetHiLowFragChromatograms(xRange, driftBinIdxRange, driftRangeSpansFile,
                    massBinRange, massRangeSpansFile, instCurveType, abundMeasure, dataFilters, ref histogram);
            }
            return GetSingleFragChromatogram(xRange, driftBinIdxRange, driftRangeSpansFile,
                massBinRange, massRangeSpansFile, instCurveType, abundMeasure, dataFilters, ref histogram);
        }

        IIms2DSlice GetSingleFragChromatogram(IDoubleRange xRange, IIntRange driftBinIdxRange, bool dtRangeSpansFile,
            IIntRange flightTimeBinNumRange, bool ftRangeSpansFile,
            InstrumentCurveType instCurveType, AbundanceMeasure abundMeasure, IMidacMsFilters dataFilters, ref int[] histogram)
        {
            // A high/low file may come here only with a fragmentation class filter, which the
            // guard enforces.
            if (m_imsFileInfo.HasHiLoFragData)
            {
                if (dataFilters == null || (dataFilters.ApplicableFilters & ApplicableFilters.FragmentationClass) == 0)
                {
                    throw new InvalidOperationException(
                        "Wrong function to call for files with high/low fragmentation data");
                }
            }
            // Reading takes 0-98% of this call's progress and building the slice takes the last
            // 2%.
            const int readingPhaseSpan = 98;
            const int producingPhaseSpan = 2;
            string mainProgressMessage = "Reading chromatogram data";
            string finishedMessage = "Returning chromatogram data";
            NotifyAlgorithmProgress(ProgressStage.Working, mainProgressMessage, 0, false);
            int readProgressReported = 0;

            // Compose the user-defined filter \\
            IIntRange frameNumRange = ((IBdaImsFileAccess)this).ExpandedFrameNumberRange(xRange, false);
            // Frames come from the range rounded to whole frames, without cycle expansion, and are
            // then filtered. A null xRange gives a null frame range, which the filter treats as
            // the whole file.
            List<int> filteredFrameNumberList = FuncQualifiedFrameNumbers(frameNumRange, dataFilters);
            List<float> filteredData = new List<float>();

            // Check to see if we have this slice cached
            IIms2DSliceBookmark bookmark = new Ims2DSliceBookmark();
            // The bookmark records everything that shapes the result, including a clone of the
            // filters and the data file path, and serves as the chromatogram cache key.
            bookmark.AbundanceMeasure = abundMeasure;
            bookmark.InstCurveType = instCurveType;
            bookmark.DataFilePath = m_dataFilePath;
            bookmark.DataFilters = null;
            if (dataFilters != null)
            {
                bookmark.DataFilters = dataFilters.Clone();
            }
            bookmark.FragmentationClass = MidacLib.FragmentationClass.None;
            bookmark.XDimension = ImsDimension.AcqTime;
            bookmark.XRange = frameNumRange;
            bookmark.YDimension = ImsDimension.DriftTime;
            bookmark.YRange = driftBinIdxRange;
            bookmark.ZDimension = ImsDimension.Mass;
            bookmark.ZRange = flightTimeBinNumRange;
            bool wantHistogram = histogram != null && histogram.Length > 0;
            // A cached slice that lacks a histogram gets one computed into the caller's array and
            // stored on the cached object before cloning. The clone handed out drops its histogram
            // when none was wanted, while the cached copy keeps it.
            IIms2DSlice priorSlice = m_chromatogramSliceCache.Retrieve(bookmark);
            if (priorSlice != null)
            {
                if (wantHistogram && priorSlice.AbundanceHistogram == null)
                {
                    UpdateHistogram(priorSlice, ref histogram);
                }
                priorSlice = priorSlice.Clone();
                if (!wantHistogram && priorSlice.AbundanceHistogram != null)
                {
                    ((Slice2D)priorSlice).AbundanceHistogram = null;
                }
                return priorSlice;
            }
            // No qualifying frames gives an empty slice, which is not cached.
            if (filteredFrameNumberList.Count == 0)
            {
                Slice2D emptySlice = new Slice2D();
                emptySlice.ImsFileInfo = m_imsFileInfo;
                emptySlice.Bookmark = bookmark;
                emptySlice.AbundanceHistogram = null;
                return emptySlice;
            }

            // Read the data
            ImsMassSpectrumReader reader = SpectrumReader;
            MSStorageMode storageMode = m_imsFileInfo.TfsStorageMode;
            bool massRangeSpecified = flightTimeBinNumRange != null;
            bool driftRangeSpecified = driftBinIdxRange != null;
            for (int frameIndex = 0; frameIndex < filteredFrameNumberList.Count; frameIndex++)
            {
                int frameNum = filteredFrameNumberList[frameIndex];
                double abund = double.NaN;

                int framesProcessedCount = frameIndex + 1;
                // Cancellation is polled once per frame and returns null. Progress is reported
                // only when the rounded percent rises, so frame 100 of 200 reports 49%.
                if (m_cancelIndicator != null && m_cancelIndicator.Cancel)
                {
                    return null;
                }
                double readPct = (double)framesProcessedCount / (double)filteredFrameNumberList.Count * readingPhaseSpan;
                int intReadPct = (int)Math.Round(readPct);
                if (intReadPct > readProgressReported)
                {
                    NotifyAlgorithmProgress(ProgressStage.Working, mainProgressMessage, readPct, false);
                    readProgressReported = intReadPct;
                }
                abund = ExtractChromAbundance(
                    abundMeasure, instCurveType, flightTimeBinNumRange, driftBinIdxRange, ftRangeSpansFile,
                    dtRangeSpansFile, massRangeSpecified, driftRangeSpecified, reader, frameNum);

                // NaN abundances, which instrument curves can produce, are stored in the data but
                // kept out of the histogram.
                filteredData.Add((float)abund);
                if (!double.IsNaN(abund))
                {
                    AddToHistogram(histogram, (int)abund);
                }
            }

            if (m_cancelIndicator != null && m_cancelIndicator.Cancel)
            {
                return null;
            }
            NotifyAlgorithmProgress(ProgressStage.Working, finishedMessage, readingPhaseSpan, false);

            // Create a new Slice2D object
            Slice2D returnSlice = new Slice2D();
            if (wantHistogram)
            {
                returnSlice.AbundanceHistogram = TrimHistogram(histogram);
            }
            returnSlice.Bookmark = bookmark;
            returnSlice.ImsFileInfo = m_imsFileInfo;
            float[] dataArray = filteredData.ToArray();
            int[] frameArray = filteredFrameNumberList.ToArray();
            // Frame numbers and abundances are sorted together so each value stays with its frame,
            // and the frame numbers become the X values.
            Array.Sort<int, float>(frameArray, dataArray);
            double[] xArray = new double[frameArray.Length];
            for (int i = 0; i < frameArray.Length; i++)
            {
                xArray[i] = (double)frameArray[i];
            }
            returnSlice.FrameNumbers = frameArray;
            returnSlice.SetData(xArray, dataArray, null, null);
            // A clone goes into the cache, so later changes to the returned slice do not reach it.
            m_chromatogramSliceCache.Add(((IIms2DSlice)returnSlice).Clone());

            NotifyAlgorithmProgress(ProgressStage.Working, finishedMessage, readingPhaseSpan + producingPhaseSpan, false);
            return returnSlice;
        }



        /// <summary>
        /// Builds separate low- and high-fragmentation chromatograms from cycles of frames. It
        /// picks a template cycle, maps each cycle's frames onto the template's experiment slots,
        /// and reads one abundance per mapped frame. Slots of the same class are merged into one
        /// X/Y series per class. A class missing from a cycle gets NaN, with its X placed half a
        /// frame from the partner class's frame.
        /// </summary>
        IIms2DSlice GetHiLowFragChromatograms(IDoubleRange xRange, IIntRange driftBinIdxRange, bool dtRangeSpansFile,
                IIntRange flightTimeBinNumRange, bool ftRangeSpansFile,
                InstrumentCurveType instCurveType, AbundanceMeasure abundMeasure, IMidacMsFilters dataFilters, ref int[] histogram)
        {
            try
            {
                // Reaching this method without high/low data throws.
                if (!m_imsFileInfo.HasHiLoFragData)
                {
                    throw new InvalidOperationException(
                        "Wrong function to call for files without high/low fragmentation data");
                }

                const int readingPhaseSpan = 98;
                const int producingPhaseSpan = 2;
                string mainProgressMessage = "Reading chromatogram data";
                string finishedMessage = "Returning chromatogram data";
                NotifyAlgorithmProgress(ProgressStage.Working, mainProgressMessage, 0, false);
                int readProgressReported = 0;

                // Compose the user-defined filter \\
                IIntRange frameNumRange = ((IBdaImsFileAccess)this).ExpandedFrameNumberRange(xRange, true);
                // The range is expanded to complete cycles before filtering, so cycles cut by the
                // range ends are filled out.
                List<int> filteredFrameNumberList = FuncQualifiedFrameNumbers(frameNumRange, dataFilters);
                // Mixed is stored in the bookmark, whereas the single-class path stores None, so
                // the two paths record different fragmentation classes in their bookmarks.
                FragmentationClass fragClassArg = FragmentationClass.Mixed;
                bool wantHistogram = histogram != null && histogram.Length > 0;

                // Check to see if we have this slice cached
                IIms2DSliceBookmark bookmark = new Ims2DSliceBookmark();
                bookmark.AbundanceMeasure = abundMeasure;
                bookmark.InstCurveType = instCurveType;
                bookmark.DataFilePath = m_dataFilePath;
                bookmark.DataFilters = null;
                if (dataFilters != null)
                {
                    bookmark.DataFilters = dataFilters.Clone();
                }
                bookmark.FragmentationClass = fragClassArg;
                bookmark.XDimension = ImsDimension.AcqTime;
                bookmark.XRange = frameNumRange;
                bookmark.YDimension = ImsDimension.DriftTime;
                bookmark.YRange = driftBinIdxRange;
                bookmark.ZDimension = ImsDimension.Mass;
                bookmark.ZRange = flightTimeBinNumRange;
                // Here the empty check runs before the cache lookup, unlike the single-class path.
                // The empty slice is not cached.
                if (filteredFrameNumberList.Count == 0)
                {
                    Slice2D slice = new Slice2D();
                    slice.ImsFileInfo = m_imsFileInfo;
                    slice.Bookmark = bookmark;
                    slice.AbundanceHistogram = null;
                    return slice;
                }

                // Check for prior generated slice
                IIms2DSlice priorSlice = m_chromatogramSliceCache.Retrieve(bookmark);
                if (priorSlice != null)
                {
                    if (wantHistogram && priorSlice.AbundanceHistogram == null)
                    {
                        UpdateHistogram(priorSlice, ref histogram);
                    }
                    priorSlice = priorSlice.Clone();
                    if (!wantHistogram && priorSlice.AbundanceHistogram != null)
                    {
                        ((Slice2D)priorSlice).AbundanceHistogram = null;
                    }
                    return priorSlice;
                }

                // Check first few cycles until we know cycle composition
                int firstFrameNum = filteredFrameNumberList[0];
                int lastFrameNum = filteredFrameNumberList[filteredFrameNumberList.Count - 1];
                // Template search: frames are grouped by cycle number from the first qualifying
                // frame, the longest group seen so far becomes the template, and the search stops
                // once the template holds four frames. If the range holds only one group, that
                // group is used. With cycles 1,1,2,2,3,3, cycle 1's frames become the template and
                // the scan runs to the end.
                int templateCycleNumber = -1;
                List<int> templateCycleFrameNums = new List<int>();
                int lastCycleNumber = -1;
                List<int> currentCycleFrameNums = new List<int>();
                for (int frameNum = firstFrameNum; frameNum <= lastFrameNum; frameNum++)
                {
                    IImsFrameBinRecord frameRecord = m_frameBinData[
                        m_frameBinData.FrameIdFromFrameNumber((short)frameNum)
                        ];
                    int cycleNum = frameRecord.CycleNumber;
                    // A negative cycle number throws, since -1 is the sentinel for no cycle seen
                    // yet.
                    if (cycleNum < 0)  // Invalid data?
                    {
                        throw new Exception("Invalid cycle number; values must be >= 0");
                    }
                    if (cycleNum == lastCycleNumber)
                    {
                        currentCycleFrameNums.Add(frameNum);
                    }
                    else
                    {
                        if (currentCycleFrameNums.Count > templateCycleFrameNums.Count)
                        {
                            // Use longest cycle so we don't drop anything accidentally
                            templateCycleFrameNums.Clear();
                            templateCycleFrameNums.AddRange(currentCycleFrameNums);
                            templateCycleNumber = lastCycleNumber;
                        }

                        currentCycleFrameNums.Clear();
                        currentCycleFrameNums.Add(frameNum);
                        lastCycleNumber = cycleNum;
                        if (templateCycleFrameNums.Count >= 4)
                        {
                            break;
                        }
                    }
                    if (frameNum == lastFrameNum && templateCycleNumber < 0 && currentCycleFrameNums.Count > 0)
                    {
                        templateCycleNumber = lastCycleNumber;
                        templateCycleFrameNums.Clear();
                        templateCycleFrameNums.AddRange(currentCycleFrameNums);
                    }
                }

                // Validate frag energy and frag class of each experiment type in first cycle
                List<ExperimentInfo> sampleCycleExpMethodIds = new List<ExperimentInfo>();
                // The template's frames are validated as the first cycle, which rejects repeated
                // fixed high energies within it. The tracked method ids and energy list carry over
                // to the later cycles.
                int prevLoFragMethodId = -1;
                int prevHiFragMethodId = -1;
                bool highFragIsFixedEnergy = true;
                List<float> highFragFixedEnergies = new List<float>();
                foreach (int frameNum in templateCycleFrameNums)
                {
                    short frameIndex = m_frameBinData.FrameIdFromFrameNumber((short)frameNum);
                    IImsFrameBinRecord record = m_frameBinData[frameIndex];
                    ExperimentInfo info = GetExperimentInfoForFrame(record);
                    ValidateExperimentInfo(true, ref prevLoFragMethodId, ref prevHiFragMethodId, ref highFragIsFixedEnergy,
                        highFragFixedEnergies, record, info);
                    sampleCycleExpMethodIds.Add(info);
                }

                // Set up the arrays to hold results
                List<List<int>> cycleToIdxArray = new List<List<int>>();
                // cycleToIdxArray holds one list per template slot and one entry per cycle: the
                // frame number read for that slot, or -1 when the cycle has no matching frame.
                for (int i = 0; i < sampleCycleExpMethodIds.Count; i++)
                {
                    cycleToIdxArray.Add(new List<int>());
                }
                List<float[]> dataMatrix = new List<float[]>();
                int dataPointCount = 0;

                // Begin reading cycles
                List<int> frameNumsReadList = new List<int>();
                // Each pass consumes one cycle. Following frames with the same cycle number join
                // it, a higher number ends it, and a lower number throws, so cycle numbers must
                // not decrease.
                for (int frameNum = firstFrameNum; frameNum <= lastFrameNum; )
                {
                    List<int> cycleFrameNumArray = new List<int>();
                    List<IImsFrameBinRecord> cycleFrameArray = new List<IImsFrameBinRecord>();
                    int curFrameNum = frameNum;
                    IImsFrameBinRecord curFrame = m_frameBinData[
                        m_frameBinData.FrameIdFromFrameNumber((short)curFrameNum)
                        ];
                    int cycleNum = curFrame.CycleNumber;
                    cycleFrameArray.Add(curFrame);
                    cycleFrameNumArray.Add(curFrameNum);
                    curFrameNum++;
                    for (; curFrameNum <= lastFrameNum; curFrameNum++)
                    {
                        curFrame = m_frameBinData[
                            m_frameBinData.FrameIdFromFrameNumber((short)curFrameNum)
                            ];
                        int loopCycleNum = curFrame.CycleNumber;
                        if (loopCycleNum == cycleNum)
                        {
                            cycleFrameArray.Add(curFrame);
                            cycleFrameNumArray.Add(curFrameNum);
                        }
                        else if (loopCycleNum > cycleNum)
                        {
                            break;
                        }
                        else
                        {
                            throw new Exception("Cycle numbers are not in increasing order");
                        }
                    }

                    List<ExperimentInfo> experimentInfoList = new List<ExperimentInfo>();
                    foreach (IImsFrameBinRecord record in cycleFrameArray)
                    {
                        ExperimentInfo info = GetExperimentInfoForFrame(record);
                        // Later cycles follow the same rules, except that a fixed high energy may
                        // repeat across cycles.
                        ValidateExperimentInfo(false, ref prevLoFragMethodId, ref prevHiFragMethodId, ref highFragIsFixedEnergy,
                            highFragFixedEnergies, record, info);
                        experimentInfoList.Add(info);
                    }

                    // Initialize indeces for this cycle
                    for (int i = 0; i < sampleCycleExpMethodIds.Count; i++)
                    {
                        // Every slot first receives -1 for this cycle; the mapping below
                        // overwrites the slots that get a frame.
                        cycleToIdxArray[i].Add(-1);
                    }

                    // Place each frame into its preferred cycle-relative slot
                    int lastCycleMappedIndex = -1;
                    // Frames are matched to slots in order: each frame takes the first equal slot
                    // after the last one filled, so a cycle's frames keep the template's order.
                    // With template slots Low, High and a cycle holding only a high frame, the Low
                    // entry stays -1. A frame with no match still advances the slot pointer by
                    // one.
                    for (int i = 0; i < experimentInfoList.Count; i++)
                    {
                        int usingFrameNum = cycleFrameNumArray[i];
                        ExperimentInfo checkInfo = experimentInfoList[i];
                        bool foundMethod = false;
                        for (int j = lastCycleMappedIndex + 1; j < sampleCycleExpMethodIds.Count; j++)
                        {
                            if (checkInfo.Equals(sampleCycleExpMethodIds[j]))
                            {
                                try
                                {
                                    lastCycleMappedIndex = j;
                                    cycleToIdxArray[j][dataPointCount] = usingFrameNum;
                                    frameNumsReadList.Add(usingFrameNum);
                                    foundMethod = true;
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    Debug.Print(ex.Message);
                                }
                            }
                        }
                        if (!foundMethod)
                        {
                            lastCycleMappedIndex++;
                        }
                    }

                    // dataPointCount counts cycles, and frameNum jumps past every frame of the
                    // cycle just read.
                    dataPointCount++;
                    frameNum += cycleFrameNumArray.Count;
                }

                // Count low and high frag frames
                int lowFragFrameCount = 0;
                int highFragFrameCount = 0;
                // Template slots are counted by class, with anything not low counting as high. A
                // template needs at least one slot of each class and at most four slots in all.
                foreach (ExperimentInfo info in sampleCycleExpMethodIds)
                {
                    if (info.FragmentationClass == MidacLib.FragmentationClass.LowFrag)
                    {
                        lowFragFrameCount++;
                    }
                    else
                    {
                        highFragFrameCount++;
                    }
                }

                if (lowFragFrameCount == 0 || highFragFrameCount == 0)
                {
                    throw new Exception(
                        "Did not find at least one low fragmentation and one high fragmentation experiment in the first cycle");
                }

                if (highFragFrameCount + lowFragFrameCount > 4)
                {
                    throw new Exception("More than 4 experiments per cycle");
                }

                // Read frame data
                for (int i = 0; i < sampleCycleExpMethodIds.Count; i++)
                {
                    // dataMatrix mirrors cycleToIdxArray: one float array per slot, holding one
                    // value per cycle.
                    dataMatrix.Add(new float[dataPointCount]);
                }
                ImsMassSpectrumReader reader = SpectrumReader;
                MSStorageMode storageMode = m_imsFileInfo.TfsStorageMode;
                bool massRangeSpecified = flightTimeBinNumRange != null;
                bool driftRangeSpecified = driftBinIdxRange != null;
                // One data point per cycle. Progress and cancellation are checked per cycle, and
                // the histogram counts the sum of all the cycle's slot abundances.
                for (int dataPtIndex = 0; dataPtIndex < dataPointCount; dataPtIndex++)
                {
                    if (m_cancelIndicator != null && m_cancelIndicator.Cancel)
                    {
                        return null;
                    }
                    double readPct = ((double)dataPtIndex + 1) / (double)dataPointCount * readingPhaseSpan;
                    int intReadPct = (int)Math.Round(readPct);
                    if (intReadPct > readProgressReported)
                    {
                        NotifyAlgorithmProgress(ProgressStage.Working, mainProgressMessage, readPct, false);
                        readProgressReported = intReadPct;
                    }
                    float cycleAbund = 0;
                    for (int expIndex = 0; expIndex < sampleCycleExpMethodIds.Count; expIndex++)
                    {
                        int useFrameNum = cycleToIdxArray[expIndex][dataPtIndex];
                        if (useFrameNum > 0)
                        {
                            float abund = (float)ExtractChromAbundance(
                                abundMeasure, instCurveType, flightTimeBinNumRange, driftBinIdxRange, 
                                ftRangeSpansFile, dtRangeSpansFile, massRangeSpecified, driftRangeSpecified, reader, useFrameNum);
                            dataMatrix[expIndex][dataPtIndex] = abund;
                            cycleAbund += abund;
                        }
                        else
                        {
                            // Note that high and low will almost always have slightly different length abundance
                            // arrays.  At the end of the file the abundance arrays end at an unequal number of
                            // elements so to compensate we will have to set it to NaN elsewhere
                            dataMatrix[expIndex][dataPtIndex] = float.NaN;
                        }
                    }
                    AddToHistogram(histogram, (int)cycleAbund);
                }

                if (m_cancelIndicator != null && m_cancelIndicator.Cancel)
                {
                    return null;
                }

                NotifyAlgorithmProgress(ProgressStage.Working, finishedMessage, readingPhaseSpan, false);

                // The frame numbers actually read, in ascending order, become the slice's frame
                // list.
                frameNumsReadList.Sort();

                bool[] isLowFragSlot = new bool[sampleCycleExpMethodIds.Count];
                for (int i = 0; i < sampleCycleExpMethodIds.Count; i++)
                {
                    isLowFragSlot[i] = sampleCycleExpMethodIds[i].FragmentationClass == MidacLib.FragmentationClass.LowFrag;
                }

                // Produce one or both X-axis arrays and Y-axis arrays
                bool firstExperimentIsLowFrag = (sampleCycleExpMethodIds[0].FragmentationClass == MidacLib.FragmentationClass.LowFrag);
                // When the template starts with a low frame, a missing low point goes 0.5 before
                // the partner high frame and a missing high point 0.5 after the partner low frame;
                // otherwise the offsets are reversed. With low first and only high frame 101 in
                // the last cycle, the low X value is 100.5.
                double[] xLoFrag = null;
                float[] yLoFrag = null;
                double[] xHiFrag = null;
                float[] yHiFrag = null;

                // With a single low slot, that slot's value array is used directly and X is its
                // frame numbers.
                if (lowFragFrameCount == 1)
                {
                    for (int expIndex = 0; expIndex < isLowFragSlot.Length; expIndex++)
                    {
                        if (isLowFragSlot[expIndex])
                        {
                            List<double> useXArray = new List<double>();
                            List<int> cycleLookupList = cycleToIdxArray[expIndex];
                            yLoFrag = dataMatrix[expIndex];
                            for (int dataPt = 0; dataPt < cycleLookupList.Count; dataPt++)
                            {
                                if (cycleLookupList[dataPt] > 0)
                                {
                                    useXArray.Add((double)cycleLookupList[dataPt]);
                                }
                                else
                                {
                                    // Need to get X value from partner frag
                                    int xVal = 0;
                                    // The partner X comes from the first slot of the other class
                                    // in the template.
                                    for (int otherExpIndex = 0; otherExpIndex < isLowFragSlot.Length; otherExpIndex++)
                                    {
                                        if (!isLowFragSlot[otherExpIndex])
                                        {
                                            xVal = cycleToIdxArray[otherExpIndex][dataPt];
                                            break;
                                        }
                                    }

                                    // This is the last, partial data point, prior to whatever that low frag frame is
                                    if (firstExperimentIsLowFrag)
                                    {
                                        useXArray.Add((double)xVal - 0.5);
                                    }
                                    else
                                    {
                                        useXArray.Add((double)xVal + 0.5);
                                    }
                                }
                            }
                            xLoFrag = useXArray.ToArray();
                            break;
                        }
                    }
                }
                else
                {
                    // With several low slots, each cycle's X is the lowest frame among them and Y
                    // is the slot sum divided by the number of low slots in the template. Values
                    // 10 and 20 from frames 5 and 6 give X 5 and Y 15.
                    List<List<int>> cycleLookupSubList = new List<List<int>>();
                    List<float[]> dataMatrixSubList = new List<float[]>();
                    for (int expIndex = 0; expIndex < isLowFragSlot.Length; expIndex++)
                    {
                        if (isLowFragSlot[expIndex])
                        {
                            cycleLookupSubList.Add(cycleToIdxArray[expIndex]);
                            dataMatrixSubList.Add(dataMatrix[expIndex]);
                        }
                    }

                    List<double> newXList = new List<double>();
                    List<float> newYList = new List<float>();
                    for (int dataIndex = 0; dataIndex < dataPointCount; dataIndex++)
                    {
                        int minFrame = int.MaxValue;
                        float abundSum = 0;
                        for (int cycleExpIndex = 0; cycleExpIndex < cycleLookupSubList.Count; cycleExpIndex++)
                        {
                            int frameNum = cycleLookupSubList[cycleExpIndex][dataIndex];
                            if (frameNum > 0)
                            {
                                if (frameNum < minFrame)
                                {
                                    minFrame = frameNum;
                                }
                                abundSum += dataMatrixSubList[cycleExpIndex][dataIndex];
                            }
                        }

                        if (minFrame < int.MaxValue)
                        {
                            newXList.Add((double)minFrame);
                            newYList.Add(abundSum / lowFragFrameCount);
                        }
                        else
                        {
                            // Need to get X value from partner frag
                            int xVal = 0;
                            for (int otherCycleExpIndex = 0; otherCycleExpIndex < isLowFragSlot.Length; otherCycleExpIndex++)
                            {
                                if (!isLowFragSlot[otherCycleExpIndex])
                                {
                                    xVal = cycleToIdxArray[otherCycleExpIndex][dataIndex];
                                    break;
                                }
                            }

                            // This is the last, partial data point, prior to whatever that low frag frame is
                            if (firstExperimentIsLowFrag)
                            {
                                newXList.Add((double)xVal - 0.5);
                            }
                            else
                            {
                                newXList.Add((double)xVal + 0.5);
                            }
                            newYList.Add(float.NaN);
                        }
                    }
                    xLoFrag = newXList.ToArray();
                    yLoFrag = newYList.ToArray();
                }

                // The high-fragmentation series is built the same way, with the class tests and
                // the half-frame offsets swapped.
                if (highFragFrameCount == 1)
                {
                    for (int expIndex = 0; expIndex < isLowFragSlot.Length; expIndex++)
                    {
                        if (!isLowFragSlot[expIndex])
                        {
                            List<double> useXArray = new List<double>();
                            List<int> cycleLookupList = cycleToIdxArray[expIndex];
                            yHiFrag = dataMatrix[expIndex];
                            for (int dataPt = 0; dataPt < cycleLookupList.Count; dataPt++)
                            {
                                if (cycleLookupList[dataPt] > 0)
                                {
                                    useXArray.Add((double)cycleLookupList[dataPt]);
                                }
                                else
                                {
                                    // Need to get X value from partner frag
                                    int xVal = 0;
                                    for (int otherExpIndex = 0; otherExpIndex < isLowFragSlot.Length; otherExpIndex++)
                                    {
                                        if (isLowFragSlot[otherExpIndex])
                                        {
                                            xVal = cycleToIdxArray[otherExpIndex][dataPt];
                                            break;
                                        }
                                    }

                                    // This is the last, partial data point, prior to whatever that low frag frame is
                                    if (firstExperimentIsLowFrag)
                                    {
                                        useXArray.Add((double)xVal + 0.5);
                                    }
                                    else
                                    {
                                        useXArray.Add((double)xVal - 0.5);
                                    }
                                }
                            }
                            xHiFrag = useXArray.ToArray();
                            break;
                        }
                    }
                }
                else
                {
                    List<List<int>> cycleLookupSubList = new List<List<int>>();
                    List<float[]> dataMatrixSubList = new List<float[]>();
                    for (int matrixIndex = 0; matrixIndex < isLowFragSlot.Length; matrixIndex++)
                    {
                        if (!isLowFragSlot[matrixIndex])
                        {
                            cycleLookupSubList.Add(cycleToIdxArray[matrixIndex]);
                            dataMatrixSubList.Add(dataMatrix[matrixIndex]);
                        }
                    }

                    List<double> newXList = new List<double>();
                    List<float> newYList = new List<float>();
                    for (int dataIndex = 0; dataIndex < dataPointCount; dataIndex++)
                    {
                        int minFrame = int.MaxValue;
                        float abundSum = 0;
                        for (int cycleExpIndex = 0; cycleExpIndex < cycleLookupSubList.Count; cycleExpIndex++)
                        {
                            int frameNum = cycleLookupSubList[cycleExpIndex][dataIndex];
                            if (frameNum > 0)
                            {
                                if (frameNum < minFrame)
                                {
                                    minFrame = frameNum;
                                }
                                abundSum += dataMatrixSubList[cycleExpIndex][dataIndex];
                            }
                        }

                        if (minFrame < int.MaxValue)
                        {
                            newXList.Add((double)minFrame);
                            newYList.Add(abundSum / highFragFrameCount);
                        }
                        else
                        {
                            // Need to get X value from partner frag
                            int xVal = 0;
                            for (int otherCycleExpIndex = 0; otherCycleExpIndex < isLowFragSlot.Length; otherCycleExpIndex++)
                            {
                                if (isLowFragSlot[otherCycleExpIndex])
                                {
                                    xVal = cycleToIdxArray[otherCycleExpIndex][dataIndex];
                                    break;
                                }
                            }

                            // This is the last, partial data point, prior to whatever that low frag frame is
                            if (firstExperimentIsLowFrag)
                            {
                                newXList.Add((double)xVal + 0.5);
                            }
                            else
                            {
                                newXList.Add((double)xVal - 0.5);
                            }
                            newYList.Add(float.NaN);
                        }
                    }
                    xHiFrag = newXList.ToArray();
                    yHiFrag = newYList.ToArray();
                }

                // Create a new Slice2D object
                Slice2D returnSlice = new Slice2D();
                if (wantHistogram)
                {
                    returnSlice.AbundanceHistogram = TrimHistogram(histogram);
                }
                returnSlice.Bookmark = bookmark;
                returnSlice.ImsFileInfo = m_imsFileInfo;
                // The slice keeps both series; SetData takes the low series first and the high
                // series second.
                returnSlice.FrameNumbers = frameNumsReadList.ToArray();
                returnSlice.SetData(xLoFrag, yLoFrag, xHiFrag, yHiFrag);
                // A clone goes into the cache, so changes to the returned slice do not reach it.
                m_chromatogramSliceCache.Add(((IIms2DSlice)returnSlice).Clone());

                NotifyAlgorithmProgress(ProgressStage.Working, finishedMessage, readingPhaseSpan + producingPhaseSpan, false);
                return returnSlice;
            }
            catch (Exception ex)
            {
                // Printed to debug output and rethrown unchanged.
                Debug.Print(ex.Message);
                throw;
            }
        }

        static void ValidateExperimentInfo(bool asFirstCycle, ref int firstLoFragFrameMethId, ref int firstHiFragFrameMethId,
            ref bool highFragIsFixedEnergy, List<float> highFragFixedEnergies,
            IImsFrameBinRecord record, ExperimentInfo info)
        {
            // Checks one frame's experiment against what earlier frames established and updates
            // the ref arguments as it goes. Low frames must share one method id and use a fixed
            // energy of exactly 0. The first high frame decides whether high frames are fixed or
            // ramped, and all later ones must agree.
            if (info.FragmentationClass == MidacLib.FragmentationClass.LowFrag)
            {
                if (firstLoFragFrameMethId < 0)
                {
                    firstLoFragFrameMethId = info.FrameMethId;
                }
                else if (info.FrameMethId != firstLoFragFrameMethId)
                {
                    throw new Exception(string.Format(
                        "Low fragment experiments have different method IDs: {0} and {1}",
                        info.FrameMethId, firstLoFragFrameMethId));
                }
                if (!info.FixedFragEnergy)
                {
                    throw new Exception(
                        "Low energy experiments must have fixed fragmentation energy but this one has " +
                        info.FixedFragEnergy.ToString());
                }
                if (info.FragEnergy != (float)0)
                {
                    throw new Exception(
                        "Low energy experiments must have fragmentation energy of 0.0, this one has " +
                        info.FragEnergy.ToString());
                }
            }
            else
            {
                if (firstHiFragFrameMethId < 0)
                {
                    firstHiFragFrameMethId = info.FrameMethId;
                    highFragIsFixedEnergy = info.FixedFragEnergy;
                    if (highFragIsFixedEnergy)
                    {
                        // Fixed high energies must be at least 0. Only the first high frame's
                        // method id is recorded; later high frames are not compared against it.
                        if (record.FragEnergy < 0)
                        {
                            throw new Exception(
                                "Fixed energy experiments must have fragmentation energy >= 0");
                        }
                        highFragFixedEnergies.Add(record.FragEnergy);
                    }
                }
                else
                {
                    if (highFragIsFixedEnergy != info.FixedFragEnergy)
                    {
                        throw new Exception(
                            "High energy experiments must all be fixed energy or all ramped.");
                    }
                    if (highFragIsFixedEnergy)
                    {
                        if (record.FragEnergy < 0)
                        {
                            throw new Exception(
                                "Fixed energy experiments must have fragmentation energy > 0");
                        }
                        // Do we already have this energy as a fixed frame?
                        if (highFragFixedEnergies.Contains(record.FragEnergy))
                        {
                            // A repeated fixed energy is rejected only while validating the
                            // template cycle. Later cycles legitimately reuse the template's
                            // energies.
                            if (asFirstCycle)
                            {
                                throw new Exception("High energy experiments with fixed energies must have different energies");
                            }
                        }
                        else
                        {
                            highFragFixedEnergies.Add(record.FragEnergy);
                        }
                    }
                }
            }
        }

        static ExperimentInfo GetExperimentInfoForFrame(IImsFrameBinRecord record)
        {
            // Reads the frame's own method, which must be exactly HiLoFrag; the frame class must
            // be High or Low, or it throws. Ramped methods leave FragEnergy NaN so that
            // ExperimentInfo.Equals groups them together.
            IImsFrameMethod method = record.FrameMethod;
            if (method.FragOpMode != MidacLib.FragmentationOpMode.HiLoFrag)
            {
                throw new Exception(
                    "Incorrect FrameMethod.FragOpMode for high/low data processing: " +
                    method.FragOpMode.ToString());
            }

            ExperimentInfo returnInfo = new ExperimentInfo();
            returnInfo.FixedFragEnergy = (method.FragEnergyMode == FragEnergyMode.Fixed);
            if (returnInfo.FixedFragEnergy)
            {
                returnInfo.FragEnergy = record.FragEnergy;
            }
            if (record.FragClass != MidacLib.FragmentationClass.HighFrag &&
                record.FragClass != MidacLib.FragmentationClass.LowFrag)
            {
                throw new Exception(
                    "Incorrect FragmentationClass for high/low data processing: " +
                    record.FragClass.ToString());
            }
            returnInfo.FragmentationClass = record.FragClass;
            returnInfo.FrameMethId = record.FrameMethodId;
            return returnInfo;
        }

        double ExtractChromAbundance(AbundanceMeasure abundMeasure, InstrumentCurveType instCurveType,
            IIntRange flightTimeBinNumRange, IIntRange driftBinIdxRange, 
            bool ftRangeSpansFile, bool dtRangeSpansFile, bool massFilterSpecified, bool driftFilterSpecified,
            ImsMassSpectrumReader msReader, int frameNum)
        {
            // Returns one frame's chromatogram value. An instrument curve type returns the frame
            // record's reading and ignores abundMeasure. For Sum, a range spanning the file counts
            // as no limit, and record TICs are used unless the mass range forces spectra to be
            // read. For Max, record base peaks are used when they lie inside the mass range.
            double abund = 0;
            if (instCurveType != MidacLib.InstrumentCurveType.NoInstrumentCurve &&
                instCurveType != InstrumentCurveType.None)
            {
                short frameIdx = m_frameBinData.FrameIdFromFrameNumber(frameNum);
                IImsFrameBinRecord frameRecord = m_frameBinData[frameIdx];
                switch (instCurveType)
                {
                    case MidacLib.InstrumentCurveType.DriftField:
                        return frameRecord.ImsField;
                    case MidacLib.InstrumentCurveType.DriftPressure:
                        return frameRecord.ImsPressure;
                    case MidacLib.InstrumentCurveType.DriftTemperature:
                        return frameRecord.ImsTemperature;
                    case MidacLib.InstrumentCurveType.TrapPressure:
                        return frameRecord.ImsTrapPressure;
                    default:
                        throw new Exception("Unrecognized InstrumentCurveType: " + instCurveType.ToString());
                }
            }

            // Sum paths: mass and drift limits read the drift region's spectra; a mass limit alone
            // sums the total-frame spectrum; a drift limit alone adds the per-bin TICs.
            if (abundMeasure == AbundanceMeasure.Sum)
            {
                if (massFilterSpecified && !ftRangeSpansFile)
                {
                    if (driftFilterSpecified && !dtRangeSpansFile)
                    {
                        abund = FrameSpectraAbundanceSum(msReader, frameNum, driftBinIdxRange, flightTimeBinNumRange);
                    }
                    else
                    {
                        abund = ProfileTfsAbundanceSum(msReader, frameNum, flightTimeBinNumRange);
                    }
                }
                else if (driftFilterSpecified && !dtRangeSpansFile)
                {
                    List<IMsScanBinRecord> binList = FrameScanBinRecords(frameNum, driftBinIdxRange);
                    foreach (IMsScanBinRecord record in binList)
                    {
                        if (record != null && !double.IsNaN(record.Tic))
                        {
                            abund += record.Tic;
                        }
                    }
                }
                else
                {
                    // Without limits, the total-frame record's TIC is used, or the sum of every
                    // drift bin's TIC when that record is missing.
                    IMsScanBinRecord scanBin = TfsScanBinRecord(frameNum);
                    if (scanBin != null)
                    {
                        abund = scanBin.Tic;
                    }
                    else
                    {
                        List<IMsScanBinRecord> allBinList = FrameScanBinRecords(frameNum, null);
                        foreach (IMsScanBinRecord record in allBinList)
                        {
                            if (record != null && !double.IsNaN(record.Tic))
                            {
                                abund += record.Tic;
                            }
                        }
                    }
                }
            }
            else if (abundMeasure == AbundanceMeasure.Max)
            {
                // For Max, a drift range is honoured even when it spans the file. Records whose
                // base peak falls outside the mass range are set aside, and their spectra are read
                // to find the largest point inside the range.
                if (driftFilterSpecified)
                {
                    List<IMsScanBinRecord> massfilterRecords = new List<IMsScanBinRecord>();
                    List<IMsScanBinRecord> binList = FrameScanBinRecords(frameNum, driftBinIdxRange);
                    foreach (IMsScanBinRecord record in binList)
                    {
                        if (massFilterSpecified && !flightTimeBinNumRange.Contains(record.BaseMsBin))
                        {
                            massfilterRecords.Add(record);
                            continue;
                        }
                        if (record.BaseAbund > abund)
                        {
                            abund = record.BaseAbund;
                        }
                    }

                    if (massfilterRecords.Count > 0)
                    {
                        int useMinMassBin = 0;
                        int useMaxMassBin = int.MaxValue;
                        if (massFilterSpecified)
                        {
                            useMinMassBin = flightTimeBinNumRange.Min;
                            useMaxMassBin = flightTimeBinNumRange.Max;
                        }
                        List<IRlzArrayIterator> arrays;
                        List<RlzArrayMetrics> metrics;
                        msReader.ReadMassSpectra(massfilterRecords, out arrays, out metrics);
                        foreach (IRlzArrayIterator spec in arrays)
                        {
                            if (spec != null)
                            {
                                spec.Reset();
                                int massIdx;
                                int massAbund;
                                // The loop relies on mass-bin indices rising along each spectrum,
                                // so it stops at the first index above the range.
                                while (spec.Next(out massIdx, out massAbund))
                                {
                                    if (massFilterSpecified)
                                    {
                                        if (massIdx < useMinMassBin)
                                        {
                                            continue;
                                        }
                                        if (massIdx > useMaxMassBin)
                                        {
                                            break;
                                        }
                                    }
                                    if (massAbund > abund)
                                    {
                                        abund = massAbund;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without a drift range, the total-frame record's base peak is used when it
                    // lies in the mass range.
                    IMsScanBinRecord scanBin = TfsScanBinRecord(frameNum);
                    if (scanBin != null &&
                        (!massFilterSpecified || flightTimeBinNumRange.Contains(scanBin.BaseMsBin)))
                    {
                        if (scanBin.BasePeakAbundance > abund)
                        {
                            abund = scanBin.BasePeakAbundance;
                        }
                    }
                    else
                    {
                        // Otherwise the whole frame is read and its drift spectra summed. The
                        // summed base peak is used when it falls inside the range; if not, the
                        // summed spectrum is scanned within the range.
                        List<IRlzArrayIterator> arrays;
                        List<RlzArrayMetrics> metrics;
                        msReader.ReadFrame(frameNum, out arrays, out metrics);
                        RlzAccumulator frameAccum = null;
                        foreach (IRlzArrayIterator values in arrays)
                        {
                            if (values != null)
                            {
                                if (frameAccum == null)
                                {
                                    frameAccum = new RlzAccumulator(AbundanceMeasure.Sum, values);
                                }
                                else
                                {
                                    frameAccum.Add(values);
                                }
                            }
                        }

                        if (frameAccum != null)
                        {
                            if (!massFilterSpecified || flightTimeBinNumRange.Contains(frameAccum.BaseBin))
                            {
                                if (frameAccum.BaseAbundance > abund)
                                {
                                    abund = frameAccum.BaseAbundance;
                                }
                            }
                            else
                            {
                                int useMinMassBin = flightTimeBinNumRange.Min;
                                int useMaxMassBin = flightTimeBinNumRange.Max;
                                IRlzArrayIterator sum = frameAccum.Result;
                                sum.Reset();
                                int massIdx;
                                int massAbund;
                                while (sum.Next(out massIdx, out massAbund))
                                {
                                    if (massIdx < useMinMassBin)
                                    {
                                        continue;
                                    }
                                    if (massIdx > useMaxMassBin)
                                    {
                                        break;
                                    }
                                    if (massAbund > abund)
                                    {
                                        abund = massAbund;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return abund;
        }

        double ProfileTfsAbundanceSum(ImsMassSpectrumReader msReader, int frameNum, IIntRange ftBinRange)
        {
            List<IRlzArrayIterator> arrays = null;
            List<RlzArrayMetrics> metrics;
            // Sums one frame's abundances inside the flight-time range. Profile or mixed files
            // read the stored total-frame profile spectrum, and a failed read leaves the sum at 0.
            // Other files read drift bins 1 through MaxNonTfsDriftBins and add them. A null or
            // empty range means every bin.
            int ftBinMin = 0;
            int ftBinMax = int.MaxValue;
            if (!IntRange.IsNullOrEmpty(ftBinRange))
            {
                ftBinMin = ftBinRange.Min;
                ftBinMax = ftBinRange.Max;
            }

            MSStorageMode storageMode = m_imsFileInfo.TfsStorageMode;
            if (storageMode == MSStorageMode.Mixed ||
                storageMode == MSStorageMode.ProfileSpectrum)
            {
                try
                {
                    List<short> frameArray = new List<short>();
                    frameArray.Add(m_frameBinData.FrameIdFromFrameNumber(frameNum));
                    msReader.ReadProfileTfs(frameArray, out arrays);
                }
                catch
                {
                }
            }
            else
            {
                msReader.ReadFrameRegion(frameNum, 1, m_imsFileInfo.MaxNonTfsDriftBins, out arrays, out metrics);
            }

            int total = 0;
            if (arrays != null)
            {
                foreach (IRlzArrayIterator values in arrays)
                {
                    if (values != null)
                    {
                        values.Reset();
                        int massIdx;
                        int abund;
                        while (values.Next(out massIdx, out abund))
                        {
                            if (massIdx < ftBinMin)
                            {
                                continue;
                            }
                            if (massIdx > ftBinMax)
                            {
                                break;
                            }
                            total += abund;
                        }
                    }
                }
            }

            return (double)total;
        }

        double FrameSpectraAbundanceSum(ImsMassSpectrumReader msReader, int frameNum, IIntRange driftIdxRange, IIntRange ftBinRange)
        {
            List<IRlzArrayIterator> arrays = null;
            List<RlzArrayMetrics> metrics;
            // Drift indices are 0-based but scan bin numbers start at 1, so indices 0..9 read bins
            // 1..10. Without a drift range, bins 1 through MaxNonTfsDriftBins are read.
            int minDriftBin = 1;
            int maxDriftBin = m_imsFileInfo.MaxNonTfsDriftBins;
            if (!IntRange.IsNullOrEmpty(driftIdxRange))
            {
                minDriftBin = driftIdxRange.Min + 1;
                maxDriftBin = driftIdxRange.Max + 1;
            }
            int ftBinMin = 0;
            int ftBinMax = int.MaxValue;
            if (!IntRange.IsNullOrEmpty(ftBinRange))
            {
                ftBinMin = ftBinRange.Min;
                ftBinMax = ftBinRange.Max;
            }

            // The sum is accumulated as an int and returned as a double.
            int total = 0;
            msReader.ReadFrameRegion(frameNum, minDriftBin, maxDriftBin, out arrays, out metrics);
            foreach (IRlzArrayIterator values in arrays)
            {
                if (values != null)
                {
                    values.Reset();
                    int massIdx;
                    int abund;
                    while (values.Next(out massIdx, out abund))
                    {
                        if (massIdx < ftBinMin)
                        {
                            continue;
                        }
                        if (massIdx > ftBinMax)
                        {
                            break;
                        }
                        total += abund;
                    }
                }
            }

            return (double)total;
        }

        IMsScanBinRecord TfsScanBinRecord(int frameNum)
        {
            // Bin 0 holds the frame's record without a drift time, the one used as the total-frame
            // spectrum.
            short frameIdx = m_frameBinData.FrameIdFromFrameNumber(frameNum);
            IImsFrameBinRecord frameRecord = m_frameBinData[frameIdx];
            return frameRecord.ScanRecordByBin(0);
        }

        List<IMsScanBinRecord> FrameScanBinRecords(int frameNum, IIntRange driftBinRange)
        {
            short frameIdx = m_frameBinData.FrameIdFromFrameNumber(frameNum);
            IImsFrameBinRecord frameRecord = m_frameBinData[frameIdx];
            // Bin 0 is removed so only drift-bin records remain. Bins outside the range are
            // removed from the end backward, so removals do not shift entries still to be checked;
            // a null range keeps every bin.
            List<short> allBins = frameRecord.ScanRecordDriftBinList;
            allBins.Remove((short)0);
            if (driftBinRange != null)
            {
                for (int i = allBins.Count - 1; i >= 0; i--)
                {
                    // Records are filtered by scan bin number, which starts at 1, so it is
                    // shifted to a 0-based drift index before comparing with the range supplied.
                    if (!driftBinRange.Contains((int)allBins[i] - 1))
                    {
                        allBins.RemoveAt(i);
                    }
                }
            }

            return frameRecord.ScanRecordsByBin(allBins);
        }

        IIms3DSlice GetMzVsDtSlice(IDoubleRange zRange, AbundanceMeasure abundMeasure, IMidacMsFilters dataFilters, ref int[] histogram)
        {
            try
            {
                // Builds a drift-by-m/z slice: one spectrum per drift bin, combined with
                // abundMeasure over the qualifying frames in the acquisition time range. A cache
                // hit returns the cached object itself after adding or dropping its histogram, and
                // new results are cached without cloning.
                if (zRange != null && ImsUnitSet.DimensionOfUnits(zRange.Units) != ImsDimension.AcqTime)
                {
                    throw new InvalidOperationException(
                        "Z range must have acquisition time units");
                }

                bool wantHistogram = histogram != null && histogram.Length > 0;

                const int readingPhaseSpan = 98;
                const int producingPhaseSpan = 2;
                string mainProgressMessage = "Reading frames";
                string finishedMessage = "Returning frame data";
                NotifyAlgorithmProgress(ProgressStage.Working, mainProgressMessage, 0, false);
                int lastReadProgressReported = 0;
                IIntRange frameNumRange = null;
                // A null or empty zRange means all frames. Otherwise it is converted to frame
                // numbers, rounded and clamped.
                if (!DoubleRange.IsNullOrEmpty(zRange))
                {
                    IDoubleRange tempRange = zRange.Clone();
                    m_imsFileInfo.FileUnitConverter.Convert(
                        MidacUnits.FrameNumber, ref tempRange);
                    frameNumRange = FrameNumRange(tempRange);
                }

                // Look in cache for a copy first
                IIms3DSliceBookmark bookmark = new Ims3DSliceBookmark();
                bookmark.AbundanceMeasure = abundMeasure;
                bookmark.DataFilePath = m_dataFilePath;
                bookmark.DataFilters = null;
                if (dataFilters != null)
                {
                    bookmark.DataFilters = dataFilters.Clone();
                }
                bookmark.XDimension = ImsDimension.DriftTime;
                bookmark.YDimension = ImsDimension.Mass;
                bookmark.ZDimension = ImsDimension.AcqTime;
                bookmark.ZRange = frameNumRange;
                IIms3DSlice priorSlice = m_frameSliceCache.Retrieve(bookmark);
                if (priorSlice != null)
                {
                    if (wantHistogram && priorSlice.AbundanceHistogram == null)
                    {
                        UpdateHistogram(priorSlice, ref histogram);
                    }
                    else if (!wantHistogram && priorSlice.AbundanceHistogram != null)
                    {
                        ((Slice3D)priorSlice).AbundanceHistogram = null;
                    }
                    return priorSlice;
                }

                // Filtering works on the clamped range, or on the whole file when none was given.
                List<int> filteredFrameNumberList = FuncQualifiedFrameNumbers(frameNumRange, dataFilters);

                // We're done...no range qualifies
                if (filteredFrameNumberList.Count == 0)
                {
                    // An empty slice with no bins; it is not cached.
                    return new Slice3D(0) { ImsFileInfo = m_imsFileInfo };
                }

                bool expandToIncludeCompleteCycle = false;  // We don't have to expand since we were driven by FrameNumRange method
                // Frame info for the same frames is computed first and attached to the slice. Its
                // TIC is replaced below with the slice's total.
                IImsFrameInfo frameInfo = FuncFrameInfo(
                    filteredFrameNumberList, abundMeasure, expandToIncludeCompleteCycle);

                // Read the data
                List<IRlzArrayIterator> arrayList = null;
                List<RlzArrayMetrics> metricsList = null;
                List<RlzArrayMetricsL> metricsLList = null;
                try
                {
                    ImsMassSpectrumReader reader = SpectrumReader;
                    // The first frame's spectra, one per drift bin, seed the result. For a single
                    // frame they are used as they are.
                    reader.ReadFrame(filteredFrameNumberList[0], out arrayList, out metricsList);
                    if (filteredFrameNumberList.Count > 1)
                    {
                        // Each drift bin gets an accumulator built from the first frame's
                        // spectrum, or null when that frame has fewer bins. Later frames are added
                        // bin by bin, creating accumulators where one is missing.
                        int numBins = m_imsFileInfo.MaxNonTfsDriftBins;
                        List<RlzAccumulator> accumulatorList = new List<RlzAccumulator>(numBins);
                        for (int driftIdx = 0; driftIdx < numBins; driftIdx++)
                        {
                            if (driftIdx < arrayList.Count)
                            {
                                accumulatorList.Add(new RlzAccumulator(abundMeasure, arrayList[driftIdx]));
                            }
                            else
                            {
                                accumulatorList.Add(null);
                            }
                        }
                        for (int i = 1; i < filteredFrameNumberList.Count; i++)
                        {
                            if (m_cancelIndicator != null && m_cancelIndicator.Cancel)
                            {
                                return null;
                            }
                            double readPct = (double)i / (double)filteredFrameNumberList.Count * readingPhaseSpan;
                            int intReadPct = (int)Math.Round(readPct);
                            if (intReadPct > lastReadProgressReported)
                            {
                                NotifyAlgorithmProgress(ProgressStage.Working, mainProgressMessage, readPct, false);
                                lastReadProgressReported = intReadPct;
                            }

                            int frameNum = filteredFrameNumberList[i];
                            reader.ReadFrame(frameNum, out arrayList, out metricsList);
                            for (int driftIdx = 0; driftIdx < arrayList.Count; driftIdx++)
                            {
                                if (accumulatorList[driftIdx] == null)
                                {
                                    accumulatorList[driftIdx] =
                                        new RlzAccumulator(abundMeasure, arrayList[driftIdx]);
                                }
                                else
                                {
                                    accumulatorList[driftIdx].Add(arrayList[driftIdx]);
                                }
                            }
                        }

                        // Accumulated spectra replace the first frame's. Their metrics are rebuilt
                        // from the accumulators, starting from the first frame's metrics where
                        // present.
                        List<IRlzArrayIterator> newArrayList = new List<IRlzArrayIterator>(arrayList.Count);
                        metricsLList = new List<RlzArrayMetricsL>();
                        for (int i = 0; i < arrayList.Count; i++)
                        {
                            newArrayList.Add(null);
                            metricsLList.Add(null);
                            IRlzArrayIterator iter = accumulatorList[i].Result;
                            if (iter != null)
                            {
                                newArrayList[i] = iter;
                                if (metricsList[i] == null)
                                {
                                    metricsLList[i] = new RlzArrayMetricsL();
                                }
                                else
                                {
                                    metricsLList[i] = new RlzArrayMetricsL(metricsList[i]);
                                }
                                RlzAccumulator accum = accumulatorList[i];
                                RlzArrayMetricsL metrics = metricsLList[i];
                                metrics.FirstNzBin = accum.FirstNzBin;
                                metrics.LastNzBin = accum.LastNzBin;
                                metrics.MaxValue = accum.BaseAbundance;
                                metrics.MaxValueBin = accum.BaseBin;
                                metrics.NumNzValues = accum.NumNzPoints;
                                metrics.Tic = accum.TotalAbund;
                            }
                        }
                        arrayList = newArrayList;
                    }
                }
                catch (Exception ex)
                {
                    NoteException(ex);
                    throw;
                }

                // Single-frame path: the reader's metrics are wrapped in the long form the slice
                // expects, keeping nulls in place.
                if (metricsLList == null)
                {
                    metricsLList = new List<RlzArrayMetricsL>();
                    foreach (RlzArrayMetrics metrics in metricsList)
                    {
                        if (metrics == null)
                        {
                            metricsLList.Add(null);
                        }
                        else
                        {
                            metricsLList.Add(new RlzArrayMetricsL(metrics));
                        }
                    }
                }

                if (m_cancelIndicator != null && m_cancelIndicator.Cancel)
                {
                    return null;
                }
                NotifyAlgorithmProgress(ProgressStage.Working, finishedMessage, readingPhaseSpan, false);

                // Create a new Slice3D object
                Slice3D returnSlice = new Slice3D(arrayList.Count);
                // Drift bins with no spectrum or a zero TIC are left unset in the slice.
                for (int driftIdx = 0; driftIdx < arrayList.Count; driftIdx++)
                {
                    IRlzArrayIterator array = arrayList[driftIdx];
                    if (array != null && metricsLList[driftIdx] != null)
                    {
                        // Different types of constructors
                        if (metricsLList[driftIdx] != null && metricsLList[driftIdx].Tic > 0)
                        {
                            returnSlice.SetIteratorData(driftIdx, array, metricsLList[driftIdx]);
                        }
                        else if (metricsLList[driftIdx].Tic > 0)
                        {
                            returnSlice.SetIteratorData(driftIdx, array,
                                new RlzArrayMetricsL(metricsLList[driftIdx]));
                        }
                    }
                }
                returnSlice.ImsFrameInfo = frameInfo;
                int min;
                int max;
                int sum;
                // One pass over the slice gives minimum, maximum, total and the trimmed histogram.
                // The total becomes the frame info's TIC.
                int[] trimmedHistogram = GetAbundanceMetrics(returnSlice, out min, out max, out sum, ref histogram);
                ((IMS.FrameInfo)frameInfo).TicValue = (double)sum;
                if (min < int.MaxValue && max > int.MinValue)
                {
                    frameInfo.AbundRange.SetMinMax((double)min, (double)max);
                    returnSlice.AbundanceRange = new DoubleRange((double)min, (double)max, MidacUnits.Counts);
                }
                if (wantHistogram)
                {
                    returnSlice.AbundanceHistogram = trimmedHistogram;
                }
                returnSlice.Bookmark = bookmark;

                // Update the cache
                priorSlice = returnSlice;
                // Stored as it is, so later callers receive this same object from the cache.
                m_frameSliceCache.Add(priorSlice);

                NotifyAlgorithmProgress(ProgressStage.Working, finishedMessage, readingPhaseSpan + producingPhaseSpan, false);
                return priorSlice;
            }
            catch (Exception ex)
            {
                Debug.Print(ex.Message);
                throw;
            }
        }

        IIms3DSlice GetDtVsRtSlice(IDoubleRange zRange, AbundanceMeasure abundMeasure, IMidacMsFilters dataFilters, ref int[] histogram)
        {
            // Builds the drift-by-acquisition-time overview: for each qualifying frame, a vector
            // with one value per drift bin (base abundance for Max, TIC or a summed region for
            // Sum), stored as an RLZ-compressed array. High/low files list frames cycle by cycle
            // through FrameCycleInfo, while other files treat each qualifying frame as its own
            // cycle.
            if (zRange != null && ImsUnitSet.DimensionOfUnits(zRange.Units) != ImsDimension.Mass)
            {
                throw new InvalidOperationException(
                    "Z range must have mass units");
            }
            if (abundMeasure != AbundanceMeasure.Max && abundMeasure != AbundanceMeasure.Sum)
            {
                throw new InvalidOperationException(
                    "DT vs. RT slice must use abundance measure of Sum or Max");
            }

            bool wantHistogram = histogram != null && histogram.Length > 0;
            bool sliceHasHiLow = m_imsFileInfo.HasHiLoFragData;

            const int readingPhaseSpan = 98;
            const int producingPhaseSpan = 2;
            string mainProgressMessage = "Reading abundance map data";
            string finishedMessage = "Returning abundance map data";
            NotifyAlgorithmProgress(ProgressStage.Working, mainProgressMessage, 0, false);
            int lastReadProgressReported = 0;
            IIntRange massBinRange = null;
            bool massRangeSpansFile = false;
            // The mass range is converted to flight-time bins, then rounded and clamped against
            // the file.
            if (!DoubleRange.IsNullOrEmpty(zRange))
            {
                IDoubleRange tempRange = zRange.Clone();
                m_imsFileInfo.FileUnitConverter.Convert(MidacUnits.FlightTimeBinIndex, ref tempRange);
                massBinRange = FlightTimeBinRange(tempRange, out massRangeSpansFile);
            }

            // Check to see if we've already done it for this combination
            IIms3DSliceBookmark bookmark = new Ims3DSliceBookmark();
            bookmark.AbundanceMeasure = abundMeasure;
            bookmark.DataFilePath = m_dataFilePath;
            bookmark.DataFilters = null;
            if (dataFilters != null)
            {
                bookmark.DataFilters = dataFilters.Clone();
            }
            bookmark.XDimension = ImsDimension.AcqTime;
            bookmark.YDimension = ImsDimension.DriftTime;
            bookmark.ZDimension = ImsDimension.Mass;
            bookmark.ZRange = massBinRange;
            // The bookmark keeps the clamped mass range. A range spanning the whole file is then
            // dropped for reading, so each record's stored values can be used without opening
            // spectra.
            if (massRangeSpansFile)
            {
                massBinRange = null;
            }
            // A cache hit returns the cached slice itself after its histogram is added or removed.
            IIms3DSlice priorSlice = m_overviewSliceCache.Retrieve(bookmark);
            if (priorSlice != null)
            {
                if (wantHistogram && priorSlice.AbundanceHistogram == null)
                {
                    UpdateHistogram(priorSlice, ref histogram);
                }
                else if (!wantHistogram && priorSlice.AbundanceHistogram != null)
                {
                    ((Slice3D)priorSlice).AbundanceHistogram = null;
                }
                return priorSlice;
            }

            int cycleCount = 0;
            List<IImsFrameCycleInfo> wholeFileCycleInfo = new List<IImsFrameCycleInfo>();
            // For high/low files, cycleCount is the number of frames in the kept cycles rather
            // than the number of cycles, so it matches the number of arrays produced.
            if (sliceHasHiLow)
            {
                int findCount = 0;
                wholeFileCycleInfo = ((IBdaImsFileAccess)this).FrameCycleInfo(null, dataFilters, out findCount);
                cycleCount = findCount;
            }
            else
            {
                // Each passing frame becomes a one-frame cycle numbered from 1 and is recorded as
                // that cycle's low-fragmentation frame.
                List<int> filteredFrameNumberList = FuncQualifiedFrameNumbers(null, dataFilters);
                if (filteredFrameNumberList != null && filteredFrameNumberList.Count > 0)
                {
                    wholeFileCycleInfo = new List<IImsFrameCycleInfo>();
                    int cycleNum = 1;
                    foreach (int frameNum in filteredFrameNumberList)
                    {
                        IImsFrameCycleInfo cycleInfo = new ImsFrameCycleInfo();
                        cycleInfo.CycleNumber = cycleNum++;
                        cycleInfo.LownlyFragFrameNumber = frameNum;
                        wholeFileCycleInfo.Add(cycleInfo);
                    }
                    cycleCount = filteredFrameNumberList.Count;
                }
            }

            // We're done...no ranges qualify
            if (cycleCount == 0)
            {
                return new Slice3D(0) { ImsFileInfo = m_imsFileInfo };
            }

            // Read the data
            int maxDriftBins = m_imsFileInfo.MaxNonTfsDriftBins;
            List<IRlzArrayIterator> returnArrayList = new List<IRlzArrayIterator>(cycleCount);
            List<RlzArrayMetrics> returnMetricsList = new List<RlzArrayMetrics>(cycleCount);
            RlzByteCompression compressor = new RlzByteCompression();
            // One reusable drift vector, cleared for every frame.
            int[] driftBins = new int[maxDriftBins];
            ImsMassSpectrumReader reader = SpectrumReader;
            bool massRangeSpecified = massBinRange != null;
            int minMassBin = massRangeSpecified ? massBinRange.Min : 0;
            int maxMassBin = massRangeSpecified ? massBinRange.Max : 0;
            int lowestInt = int.MaxValue;
            int highestInt = int.MinValue;
            foreach (IImsFrameCycleInfo cycleInfo in wholeFileCycleInfo)
            {
                List<int> cycleFramesToDo = new List<int>();
                // A cycle's frames are processed in ascending frame order, and each frame adds
                // exactly one array.
                if (cycleInfo.LownlyFragFrameNumber > 0)
                {
                    cycleFramesToDo.Add(cycleInfo.LownlyFragFrameNumber);
                }
                if (cycleInfo.HighFragFrameNumber > 0)
                {
                    cycleFramesToDo.Add(cycleInfo.HighFragFrameNumber);
                    cycleFramesToDo.Sort();
                }
                for (int useIdx = 0; useIdx < cycleFramesToDo.Count; useIdx++)
                {
                    int loopCount = returnArrayList.Count;
                    if (m_cancelIndicator != null && m_cancelIndicator.Cancel)
                    {
                        return null;
                    }
                    // Progress counts arrays produced against cycleCount, so frame 100 of 200
                    // reports 49%.
                    double readPct = (double)(loopCount + 1) / (double)cycleCount * readingPhaseSpan;
                    int intReadPct = (int)Math.Round(readPct);
                    if (intReadPct > lastReadProgressReported)
                    {
                        NotifyAlgorithmProgress(ProgressStage.Working, mainProgressMessage, readPct, false);
                        lastReadProgressReported = intReadPct;
                    }

                    int frameNum = cycleFramesToDo[useIdx];
                    short frameId = m_frameBinData.FrameIdFromFrameNumber(frameNum);
                    IImsFrameBinRecord frameRecord = m_frameBinData[frameId];
                    // Bin 0 is skipped, and scan bin b fills drift index b - 1.
                    List<short> binList = frameRecord.ScanRecordDriftBinList;
                    binList.Remove((short)0);   // No drift time
                    Array.Clear(driftBins, 0, driftBins.Length);
                    #region Loop on scans in frame
                    foreach (short binNum in binList)
                    {
                        int driftBinIdx = binNum - 1;
                        int data = 0;
                        IMsScanBinRecord binRecord = frameRecord.ScanRecordByBin(binNum);
                        // Without a mass range the record's stored values are used directly: base
                        // abundance for Max and TIC for Sum.
                        if (!massRangeSpecified)
                        {
                            switch (abundMeasure)
                            {
                                case AbundanceMeasure.Max:
                                    data = binRecord.BaseAbund;
                                    break;
                                case AbundanceMeasure.Sum:
                                    data = (int)binRecord.Tic;
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            // With a mass range, Max can use the record's base abundance when its
                            // base peak lies inside the range. Otherwise the bin's spectrum is
                            // read, and its points within the range are maxed or summed.
                            int binTofPeakIndex = binRecord.BaseMsBin;
                            if (abundMeasure == AbundanceMeasure.Max &&
                                massBinRange.Contains(binTofPeakIndex))
                            {
                                data = binRecord.BaseAbund;
                            }
                            else
                            {
                                // Must actually read the points
                                data = 0;
                                List<IRlzArrayIterator> iter;
                                List<RlzArrayMetrics> metrics;
                                reader.ReadFrameRegion(frameNum, binNum, binNum, out iter, out metrics);
                                if (iter != null && iter.Count > 0 && iter[0] != null)
                                {
                                    IRlzArrayIterator values = iter[0];
                                    int massIdx;
                                    int abund;
                                    while (values.Next(out massIdx, out abund))
                                    {
                                        if (massIdx < minMassBin)
                                        {
                                            continue;
                                        }
                                        if (massIdx > maxMassBin)
                                        {
                                            break;
                                        }
                                        switch (abundMeasure)
                                        {
                                            case AbundanceMeasure.Max:
                                                if (abund > data)
                                                {
                                                    data = abund;
                                                }
                                                break;
                                            case AbundanceMeasure.Sum:
                                                data += abund;
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }
                            }
                        }

                        // Negative values are clamped to 0 before they reach the histogram, the
                        // range or the vector.
                        if (data < 0)
                        {
                            data = 0;
                        }
                        if (wantHistogram)
                        {
                            AddToHistogram(histogram, data);
                        }
                        if (data > highestInt)
                        {
                            highestInt = data;
                        }
                        if (data < lowestInt)
                        {
                            lowestInt = data;
                        }
                        driftBins[driftBinIdx] = data;
                    }
                    #endregion Loop on scans in frame

                    // If the cycle is missing any bin(s) then the lowest value is 0
                    foreach (int binVal in driftBins)
                    {
                        if (binVal == 0)
                        {
                            lowestInt = 0;
                            break;
                        }
                    }

                    // Link this cycle to its bin index value
                    if (cycleInfo.LownlyFragFrameNumber == frameNum)
                    {
                        // loopCount, the number of arrays produced before this one, is this
                        // frame's X index, so the cycle info can find its vector in the slice.
                        cycleInfo.LownlyFragSpecIdx = loopCount;
                    }
                    else if (cycleInfo.HighFragFrameNumber == frameNum)
                    {
                        cycleInfo.HighFragSpecIdx = loopCount;
                    }
                    byte[] rlzArray = null;
                    // The drift vector is compressed from offset 0 into a fresh RLZ byte array,
                    // and an iterator over it is stored together with the compressor's metrics.
                    returnMetricsList.Add(compressor.Compress(0, driftBins, out rlzArray));
                    returnArrayList.Add(RlzUtilities.RlzIterator(0, rlzArray, 0));
                }
            }
            if (m_cancelIndicator != null && m_cancelIndicator.Cancel)
            {
                return null;
            }
            NotifyAlgorithmProgress(ProgressStage.Working, finishedMessage, readingPhaseSpan, false);

            // Create a new Slice3D object
            Slice3D returnSlice = new Slice3D(cycleCount);
            // Arrays whose metrics show a zero TIC, such as frames with no counts in range, are
            // left unset in the slice.
            for (int i = 0; i < returnArrayList.Count; i++)
            {
                if (returnArrayList[i] != null && returnMetricsList[i] != null)
                {
                    // Different types of constructors
                    if (returnMetricsList[i] is RlzArrayMetricsL && returnMetricsList[i].Tic > 0)
                    {
                        returnSlice.SetIteratorData(i, returnArrayList[i], (RlzArrayMetricsL)returnMetricsList[i]);
                    }
                    else if (returnMetricsList[i].Tic > 0)
                    {
                        returnSlice.SetIteratorData(i, returnArrayList[i], new RlzArrayMetricsL(returnMetricsList[i]));
                    }
                }
            }
            returnSlice.FrameCycleList = wholeFileCycleInfo;
            returnSlice.ImsFileInfo = m_imsFileInfo;
            if (lowestInt < int.MaxValue && highestInt > int.MinValue)
            {
                returnSlice.AbundanceRange = new DoubleRange((double)lowestInt, (double)highestInt, MidacUnits.Counts);
            }
            returnSlice.Bookmark = bookmark;
            // The histogram is trimmed even when not wanted; TrimHistogram returns null for a null
            // array.
            returnSlice.AbundanceHistogram = TrimHistogram(histogram);

            // Update the slice cache
            priorSlice = returnSlice;
            m_overviewSliceCache.Add(priorSlice);

            NotifyAlgorithmProgress(ProgressStage.Working, finishedMessage,
                readingPhaseSpan + producingPhaseSpan, false);

            return priorSlice;
        }

        IIms3DSlice GetMzVsRtSlice(IDoubleRange zRange, AbundanceMeasure abundMeasure, IMidacMsFilters dataFilters, ref int[] histogram)
        {
            // Builds the m/z-by-acquisition-time overview: one mass spectrum per qualifying frame,
            // summed or maxed over the drift bins in zRange. Whole-file Sum requests on profile or
            // mixed storage read the stored total-frame profile spectra in one call. Every other
            // request reads each frame's drift region and accumulates it.
            if (zRange != null && ImsUnitSet.DimensionOfUnits(zRange.Units) != ImsDimension.DriftTime)
            {
                throw new InvalidOperationException(
                    "Z range must have drift time units");
            }
            if (abundMeasure != AbundanceMeasure.Max && abundMeasure != AbundanceMeasure.Sum)
            {
                throw new InvalidOperationException(
                    "MZ vs. RT slice must use abundance measure of Sum or Max");
            }
            bool wantHistogram = histogram != null && histogram.Length > 0;
            bool sliceHasHiLow = m_imsFileInfo.HasHiLoFragData;

            const int readingPhaseSpan = 98;
            const int producingPhaseSpan = 2;
            string mainProgressMessage = "Reading abundance map data";
            string finishedMessage = "Returning abundance map data";
            NotifyAlgorithmProgress(ProgressStage.Working, mainProgressMessage, 0, false);
            int lastReadProgressReported = 0;
            IIntRange driftBinRange = null;
            bool driftRangeSpansFile = false;
            if (zRange != null)
            {
                IDoubleRange tempRange = zRange.Clone();
                m_imsFileInfo.FileUnitConverter.Convert(MidacUnits.DriftBinIndex, ref tempRange);
                // Drift bounds use floor and ceiling so a partly covered bin is included. A range
                // spanning all bins is dropped after the bookmark has recorded it.
                driftBinRange = DriftBinIdxRange(tempRange, true, out driftRangeSpansFile);
            }

            // Check to see if we've already done it for this combination
            IIms3DSliceBookmark bookmark = new Ims3DSliceBookmark();
            bookmark.AbundanceMeasure = abundMeasure;
            bookmark.DataFilePath = m_dataFilePath;
            bookmark.DataFilters = null;
            if (dataFilters != null)
            {
                bookmark.DataFilters = dataFilters.Clone();
            }
            bookmark.XDimension = ImsDimension.AcqTime;
            bookmark.YDimension = ImsDimension.Mass;
            bookmark.ZDimension = ImsDimension.DriftTime;
            bookmark.ZRange = driftBinRange;
            if (driftRangeSpansFile)
            {
                driftBinRange = null;
            }
            IIms3DSlice priorSlice = m_overviewSliceCache.Retrieve(bookmark);
            if (priorSlice != null)
            {
                if (wantHistogram && priorSlice.AbundanceHistogram == null)
                {
                    UpdateHistogram(priorSlice, ref histogram);
                }
                else if (!wantHistogram && priorSlice.AbundanceHistogram != null)
                {
                    ((Slice3D)priorSlice).AbundanceHistogram = null;
                }
                return priorSlice;
            }

            MSStorageMode storageMode = m_imsFileInfo.TfsStorageMode;
            // The one-call profile read is used only without a drift limit, with Sum, and when the
            // stored total-frame spectra are profiles.
            bool useProfileStorage = driftBinRange == null &&
                abundMeasure == AbundanceMeasure.Sum &&
                (storageMode == MSStorageMode.ProfileSpectrum || storageMode == MSStorageMode.Mixed);


            int cycleCount = 0;
            List<IImsFrameCycleInfo> wholeFileCycleInfo = new List<IImsFrameCycleInfo>();
            List<int> frameNumbers = new List<int>();
            if (sliceHasHiLow)
            {
                int findCount = 0;
                wholeFileCycleInfo = ((IBdaImsFileAccess)this).FrameCycleInfo(null, dataFilters, out findCount);
                cycleCount = findCount;

                // For the one-call read, the frame list is flattened in cycle order, and each
                // cycle records where its frames fall in that list.
                if (useProfileStorage)
                {
                    foreach (IImsFrameCycleInfo cycleInfo in wholeFileCycleInfo)
                    {
                        List<int> cycleFramesToDo = new List<int>();
                        if (cycleInfo.LownlyFragFrameNumber > 0)
                        {
                            cycleFramesToDo.Add(cycleInfo.LownlyFragFrameNumber);
                        }
                        if (cycleInfo.HighFragFrameNumber > 0)
                        {
                            cycleFramesToDo.Add(cycleInfo.HighFragFrameNumber);
                            cycleFramesToDo.Sort();
                        }

                        foreach (int frameNum in cycleFramesToDo)
                        {
                            int specIdx = frameNumbers.Count;
                            if (cycleInfo.LownlyFragFrameNumber == frameNum)
                            {
                                cycleInfo.LownlyFragSpecIdx = specIdx;
                            }
                            else if (cycleInfo.HighFragFrameNumber == frameNum)
                            {
                                cycleInfo.HighFragSpecIdx = specIdx;
                            }
                            frameNumbers.Add(frameNum);
                        }
                    }
                }
            }
            else
            {
                // Take just the passing frames as a series of cycles
                frameNumbers = FuncQualifiedFrameNumbers(null, dataFilters);
                // Each passing frame forms its own cycle, and its spectrum index is its position
                // in the frame list.
                if (frameNumbers != null && frameNumbers.Count > 0)
                {
                    wholeFileCycleInfo = new List<IImsFrameCycleInfo>();
                    int cycleNum = 1;
                    foreach (int frameNum in frameNumbers)
                    {
                        IImsFrameCycleInfo cycleInfo = new ImsFrameCycleInfo();
                        cycleInfo.LownlyFragSpecIdx = cycleNum - 1; // Direct linkage
                        cycleInfo.CycleNumber = cycleNum++;
                        cycleInfo.LownlyFragFrameNumber = frameNum;
                        wholeFileCycleInfo.Add(cycleInfo);
                    }
                    cycleCount = frameNumbers.Count;
                }
            }

            // We're done...no ranges qualify
            if (cycleCount == 0)
            {
                return new Slice3D(0) { ImsFileInfo = m_imsFileInfo };
            }

            // Read the data
            List<IRlzArrayIterator> returnArrayList = new List<IRlzArrayIterator>(cycleCount);
            List<RlzArrayMetrics> returnMetricsList = new List<RlzArrayMetrics>(cycleCount);
            ImsMassSpectrumReader reader = SpectrumReader;
            if (useProfileStorage)
            {
                List<short> frameId = new List<short>();
                foreach (int frameNum in frameNumbers)
                {
                    frameId.Add(m_frameBinData.FrameIdFromFrameNumber(frameNum));
                }
                // All frames are read together, and the returned arrays and metrics are used in
                // list order.
                reader.ReadProfileTfs(frameId, out returnArrayList, out returnMetricsList);
            }
            else
            {
                // Without a drift range, all drift indices from 0 to MaxNonTfsDriftBins - 1 are
                // read.
                int minDriftBin = 0;
                int maxDriftBin = m_imsFileInfo.MaxNonTfsDriftBins - 1;
                if (!IntRange.IsNullOrEmpty(driftBinRange))
                {
                    minDriftBin = driftBinRange.Min;
                    maxDriftBin = driftBinRange.Max;
                }

                foreach (IImsFrameCycleInfo cycleInfo in wholeFileCycleInfo)
                {
                    List<int> cycleFramesToDo = new List<int>();
                    if (cycleInfo.LownlyFragFrameNumber > 0)
                    {
                        cycleFramesToDo.Add(cycleInfo.LownlyFragFrameNumber);
                    }
                    if (cycleInfo.HighFragFrameNumber > 0)
                    {
                        cycleFramesToDo.Add(cycleInfo.HighFragFrameNumber);
                        cycleFramesToDo.Sort();
                    }

                    for (int useIdx = 0; useIdx < cycleFramesToDo.Count; useIdx++)
                    {
                        int loopCount = returnArrayList.Count;
                        if (m_cancelIndicator != null && m_cancelIndicator.Cancel)
                        {
                            return null;
                        }
                        double readPct = (double)(loopCount + 1) / (double)cycleCount * readingPhaseSpan;
                        int intReadPct = (int)Math.Round(readPct);
                        if (intReadPct > lastReadProgressReported)
                        {
                            NotifyAlgorithmProgress(ProgressStage.Working, mainProgressMessage, readPct, false);
                            lastReadProgressReported = intReadPct;
                        }

                        int frameNum = cycleFramesToDo[useIdx];
                        short frameId = m_frameBinData.FrameIdFromFrameNumber(frameNum);

                        // Read the mass spectrum with the specified drift bin index(es)
                        // Add the frame to the accumulation
                        List<IRlzArrayIterator> arrays = null;
                        List<RlzArrayMetrics> metricsArray = null;
                        RlzAccumulator accum = new RlzAccumulator(abundMeasure);
                        RlzArrayMetricsL totalMetrics = null;
                        IRlzArrayIterator summedSpec = null;
                        // The frame's drift region is read and accumulated. Metrics start from the
                        // first bin with a positive TIC and are overwritten with the accumulator's
                        // totals, peak and non-zero bounds. A frame with no such bin keeps null
                        // metrics and is left out of the slice.
                        reader.ReadFrameRegion(
                            frameNum, minDriftBin, maxDriftBin, out arrays, out metricsArray);
                        if (arrays != null)
                        {
                            foreach (IRlzArrayIterator spec in arrays)
                            {
                                accum.Add(spec);
                            }
                            if (accum.ArrayCount > 0)
                            {
                                summedSpec = accum.Result;
                                foreach (RlzArrayMetrics metrics in metricsArray)
                                {
                                    if (metrics != null && metrics.Tic > 0)
                                    {
                                        totalMetrics = new RlzArrayMetricsL(metrics);
                                        break;
                                    }
                                }
                                if (totalMetrics != null)
                                {
                                    totalMetrics.MaxValue = accum.BaseAbundance;
                                    totalMetrics.MaxValueBin = accum.BaseBin;
                                    totalMetrics.FirstNzBin = accum.FirstNzBin;
                                    totalMetrics.LastNzBin = accum.LastNzBin;
                                    totalMetrics.NumNzValues = accum.NumNzPoints;
                                    totalMetrics.Tic = accum.TotalAbund;
                                }
                            }
                        }

                        // The spectrum index is the number of arrays produced before this frame,
                        // so the cycle info can find its spectrum in the slice.
                        if (cycleInfo.LownlyFragFrameNumber == frameNum)
                        {
                            cycleInfo.LownlyFragSpecIdx = loopCount;
                        }
                        else if (cycleInfo.HighFragFrameNumber == frameNum)
                        {
                            cycleInfo.HighFragSpecIdx = loopCount;
                        }
                        returnArrayList.Add(summedSpec);
                        returnMetricsList.Add(totalMetrics);
                    }
                }
            }
            if (m_cancelIndicator != null && m_cancelIndicator.Cancel)
            {
                return null;
            }
            NotifyAlgorithmProgress(ProgressStage.Working, finishedMessage, readingPhaseSpan, false);

            // Create a new Slice3D object
            Slice3D returnSlice = new Slice3D(cycleCount);
            // Spectra with null metrics or a zero TIC are left unset in the slice.
            for (int i = 0; i < returnArrayList.Count; i++)
            {
                IRlzArrayIterator array = returnArrayList[i];
                if (array != null && returnMetricsList[i] != null)
                {
                    // Different types of constructors
                    if (returnMetricsList[i] is RlzArrayMetricsL &&
                        ((RlzArrayMetricsL)returnMetricsList[i]).Tic > 0)
                    {
                        returnSlice.SetIteratorData(i, array,
                            (RlzArrayMetricsL)returnMetricsList[i]);
                    }
                    else if (returnMetricsList[i].Tic > 0)
                    {
                        returnSlice.SetIteratorData(i, array,
                            new RlzArrayMetricsL(returnMetricsList[i]));
                    }
                }
            }
            returnSlice.FrameCycleList = wholeFileCycleInfo;
            returnSlice.ImsFileInfo = m_imsFileInfo;
            int min, max, totalAbund;
            // One pass over the slice gives the abundance range and the trimmed histogram. The
            // histogram is attached only when the caller asked for one.
            int[] trimmedHistogram = GetAbundanceMetrics(returnSlice, out min, out max, out totalAbund, ref histogram);
            if (min < int.MaxValue && max > int.MinValue)
            {
                returnSlice.AbundanceRange = new DoubleRange((double)min, (double)max, MidacUnits.Counts);
            }
            if (wantHistogram)
            {
                returnSlice.AbundanceHistogram = trimmedHistogram;
            }

            returnSlice.Bookmark = bookmark;

            // Update the bookmark cache
            priorSlice = returnSlice;
            // Stored as it is, so later callers receive this same object from the cache.
            m_overviewSliceCache.Add(priorSlice);

            NotifyAlgorithmProgress(ProgressStage.Working, finishedMessage,
                readingPhaseSpan + producingPhaseSpan, false);
            return priorSlice;
        }

        #endregion private members

        #endregion

    }
}
