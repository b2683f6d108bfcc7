/*
 * Loads the TOF mass calibrations of a data directory. Defaults come from
 * AcqData/DefaultMassCal.xml, IRM overrides from MSMassCal.bin, and user overrides from
 * MSUserCalIndex.bin plus MSUserCal.bin. Each scan's overrides are stored in the TofMassCalInfo of
 * the default calibration ID that the scan names. ReadDefaultCalibration resets all state.
 * ReadCalibrationOverrides needs the scan-info collection and runs the default read itself if that
 * is still pending. Several query members also start a default read while the info dictionary is
 * empty. Pending flags record which override files still need reading, and m_fileIonPolarities
 * records whether the scans had one polarity or Mixed. Most members take m_lockObj, and file
 * access happens while the contents reader's lock is held.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Agilent.MassSpectrometry;


namespace Agilent.MassSpectrometry.DataAnalysis
{
    // This is a read-only interface that should be thread safe.  It should be
    // called through the SampleInfo interface.
    internal class TofMassCalReader : ITofMassCalReader
    {
        /// <summary>
        /// Guards the flags and m_infoDict. C# lock is reentrant, so the nested
        /// ReadDefaultCalibration calls made while it is held do not deadlock.
        /// </summary>
        private Object m_lockObj = new Object();

        /// <summary>
        /// True until DefaultMassCal.xml has been parsed; it stays true if that file is absent.
        /// </summary>
        private bool m_defaultReadPending;
        /// <summary>
        /// True while MSMassCal.bin exists but has not been read into the infos.
        /// </summary>
        private bool m_irmReadPending;
        /// <summary>
        /// True while user override files may exist but have not been read into the infos.
        /// </summary>
        private bool m_userReadPending;
        /// <summary>
        /// Set once either override file has actually been read into the infos.
        /// </summary>
        private bool m_overridesWereRead;
        /// <summary>
        /// Undefined until some scans are examined; then it is the shared polarity of all non-frame
        /// scans, or Mixed if they differ.
        /// </summary>
        private IonPolarity m_fileIonPolarities;
        
        /// <summary>
        /// Supplies the data directory path and the lock that must be held while its files are
        /// read.
        /// </summary>
        private ContentsXmlReader   m_contentsReader;
        /// <summary>
        /// One info per default calibration ID; empty until the default file has been read.
        /// </summary>
        private Dictionary<Int16, ITofMassCalInfo> m_infoDict;

        /// <summary>
        /// Clear leaves every read pending and the info dictionary empty.
        /// </summary>
        public TofMassCalReader(ContentsXmlReader contentsReader)
        {
            m_contentsReader = contentsReader;
            Clear();
        }

        #region ITofMassCalReader Members
        void ITofMassCalReader.ReadDefaultCalibration()
        {
            lock (m_lockObj)
            {
                try
                {
                    // Discards all earlier infos and override state, so calling this after
                    // ReadCalibrationOverrides drops the overrides already loaded.
                    Clear();

                    if (!m_contentsReader.AcquireLock())
                    {
                        throw new Exception(string.Format("Can't get a read lock on {0}",
                                                                m_contentsReader.DataFilePath));
                    }

                    string acqDataDir = Path.Combine(m_contentsReader.DataFilePath, "AcqData");

                    string calFileNamePath = Path.Combine(acqDataDir, "MSMassCal.bin");
                    // Pending is based on file existence only, so a missing override file is never
                    // reported as pending.
                    m_irmReadPending = File.Exists(calFileNamePath);
                    string userCalFileNamePath = Path.Combine(acqDataDir, "MSUserCal.bin");
                    m_userReadPending = File.Exists(userCalFileNamePath);

                    m_overridesWereRead = false;

                    Dictionary<Int16, ITofCal> defDict = null;
                    string defFileNamePath = Path.Combine(acqDataDir, "DefaultMassCal.xml");
                    // Without this file the dictionary stays empty and m_defaultReadPending stays
                    // true, so later queries try the read again.
                    if (File.Exists(defFileNamePath))
                    {
                        DefaultTofMassCalReader defReader = new DefaultTofMassCalReader();
                        defDict = defReader.ReadFile(defFileNamePath);
                        // Keys come from a dictionary and m_infoDict was just cleared, so each Add
                        // gets a distinct ID.
                        foreach (KeyValuePair<Int16, ITofCal> keyValue in defDict)
                        {
                            TofMassCalInfo info = new TofMassCalInfo();
                            info.DefaultMassCalId = keyValue.Key;
                            info.DefaultCal = keyValue.Value;
                            m_infoDict.Add(keyValue.Key, info);
                        }
                        m_defaultReadPending = false;
                    }
                }
                finally
                {
                    // Runs after a successful read and also after any exception thrown while
                    // parsing.
                    m_contentsReader.ReleaseLock();
                }
            }
        }

        /// <summary>
        /// Reads both override files in order, then determines the file polarity if neither read
        /// did. It assigns each non-frame scan to the info for its default calibration ID and
        /// checks polarity consistency along the way.
        /// </summary>
        void ITofMassCalReader.ReadCalibrationOverrides(IMsScanInfoAccess msScanInfoAccess)
        {
            lock (m_lockObj)
            {
                IMsScanInfoCollection scanInfoCollection = msScanInfoAccess.ScanInfoCollection;
                try
                {
                    // Make sure there's something to do first.
                    if (!m_irmReadPending &&
                        !m_userReadPending &&
                        m_fileIonPolarities != IonPolarity.Undefined)
                    {
                        return;
                    }

                    // The default read must finish first, because scans are attached to infos
                    // looked up in m_infoDict; it takes and releases the contents lock before this
                    // method takes it.
                    if (m_defaultReadPending)
                    {
                        ((ITofMassCalReader)this).ReadDefaultCalibration();
                    }

                    if (!m_contentsReader.AcquireLock())
                    {
                        throw new Exception(string.Format("Can't get a read lock on {0}",
                                                                m_contentsReader.DataFilePath));
                    }

                    string acqDataDir = Path.Combine(m_contentsReader.DataFilePath, "AcqData");

                    string calFileNamePath = Path.Combine(acqDataDir, "MSMassCal.bin");
                    if (!File.Exists(calFileNamePath))
                    {
                        m_irmReadPending = false;
                    }
                    else
                    {
                        FileStream calFileStream = null;
                        BinaryReader calFileReader = null;
                        try
                        {
                            calFileStream = new FileStream(calFileNamePath, FileMode.Open,
                                                               FileAccess.Read, FileShare.ReadWrite);
                            calFileReader = new BinaryReader(calFileStream);

                            // Header layout: Int32 file type, 64 skipped bytes, Int32 version;
                            // both are checked before any offsets are followed.
                            FileType fileType = (FileType)calFileReader.ReadInt32();
                            calFileReader.ReadBytes(64); // skip
                            Int32 version = calFileReader.ReadInt32();
                            if (fileType != FileType.MassCal)
                            {
                                throw new Exception(string.Format("File {0} is not of type {1}",
                                                                        calFileNamePath,
                                                                        FileType.MassCal.ToString()));
                            }
                            if (version != 1)
                            {
                                throw new Exception(string.Format("File {0} is not version 1",
                                                                        calFileNamePath));
                            }
                            // Frame scans are skipped, so only non-frame scans affect the polarity
                            // and get calibration entries.
                            foreach (KeyValuePair<Int32, IMsScanInfo> keyValue in scanInfoCollection)
                            {
                                Int32 scanNumber = keyValue.Key;
                                IMsScanInfo scanInfo = keyValue.Value;
                                if (scanInfo.IsFrameScan)
                                {
                                    continue;
                                }
                                IonPolarity scanPolarity = scanInfo.IonPolarity;
                                // The first scan sets the polarity; a later scan that differs
                                // switches it to Mixed. Example: Positive, Positive, Negative
                                // gives Mixed, which is an error only when the data has IMS
                                // frames.
                                if (m_fileIonPolarities == IonPolarity.Undefined)
                                {
                                    m_fileIonPolarities = scanPolarity;
                                }
                                else if (scanPolarity != m_fileIonPolarities &&
                                        m_fileIonPolarities != IonPolarity.Mixed)
                                {
                                    m_fileIonPolarities = IonPolarity.Mixed;
                                    if (msScanInfoAccess.HasImsFrames)
                                    {
                                        throw new Exception("IMS data files with mixed ion polarities are not supported");
                                    }
                                }
                                // The ID is cast to Int16 to match the dictionary key; it must be
                                // positive and must name a default calibration that was loaded.
                                Int16 defCalId = (Int16)scanInfo.DefaultMassCalId;
                                if (defCalId <= 0 || !m_infoDict.ContainsKey(defCalId))
                                {
                                    throw new Exception(string.Format("Bad Default Mass Cal ID for scan number {0}",
                                                                            scanNumber));
                                }
                                ITofMassCalInfo info = m_infoDict[defCalId];
                                TofMassCalInfo internInfo = info as TofMassCalInfo;
                                // Each info takes the polarity of the first scan that refers to
                                // it, and every later scan of that calibration must match it.
                                if (info.IonPolarity == IonPolarity.Undefined)
                                {
                                    internInfo.IonPolarity = scanPolarity;
                                }
                                else if (info.IonPolarity != scanPolarity)
                                {
                                    throw new Exception(string.Format("Scan number {0} has polarity inconsistent with that of default calibration {1}",
                                                                        scanNumber, defCalId));
                                }
                                // The IRM dictionaries are created on the first scan for this
                                // info, and MostRecentIrmScanNumber restarts at 0 for it.
                                if (internInfo.IrmScanDict == null)
                                {
                                    internInfo.IrmScanDict = new Dictionary<int, int>();
                                    internInfo.IrmCoeffSetDict = new Dictionary<int, ICoeffSet>();
                                    internInfo.MostRecentIrmScanNumber = 0;
                                    if (internInfo.AllScanNumbersList == null)
                                    {
                                        internInfo.AllScanNumbersList = new List<int>();
                                    }
                                }
                                // The list check keeps scan numbers unique, since the user pass
                                // below adds the same scans again.
                                if (!internInfo.AllScanNumbersList.Contains(scanNumber))
                                {
                                    internInfo.AllScanNumbersList.Add(scanNumber);
                                }

                                ICoeffSet coeffSet = null;
                                Int64 coeffSetOffset = scanInfo.MassCalOffset;
                                // Only a positive offset points to a coefficient record: an Int32
                                // count followed by doubles. At least two values are needed to
                                // read A and To.
                                if (coeffSetOffset > 0)
                                {
                                    calFileStream.Seek(coeffSetOffset, SeekOrigin.Begin);
                                    Int32 numCoeffs = calFileReader.ReadInt32();
                                    if (numCoeffs >= 2)
                                    {
                                        double a = calFileReader.ReadDouble();
                                        double to = calFileReader.ReadDouble();
                                        coeffSet = new TradCoeffSet(a, to);
                                        internInfo.MostRecentIrmScanNumber = scanNumber;
                                    }
                                }

                                // Every non-frame scan gets an entry in both dictionaries, with a
                                // null coefficient set when it has none of its own. This keeps
                                // IrmScanDict's mapped values valid keys of IrmCoeffSetDict.
                                internInfo.IrmCoeffSetDict.Add(scanNumber, coeffSet);
                                // Example: scans 1 (coefficients), 2 (none), 3 (coefficients) give
                                // IrmScanDict {1→1, 2→1, 3→3}, so scan 2 uses the coefficients of
                                // scan 1.
                                internInfo.IrmScanDict.Add(scanNumber, internInfo.MostRecentIrmScanNumber);
                            }
                            // Only clear this flag if we have ingested the file.
                            m_irmReadPending = false;
                            m_overridesWereRead = true;
                        }
                        finally
                        {
                            if (calFileReader != null)
                            {
                                calFileReader.Close();
                            }
                            calFileReader = null;
                            calFileStream = null;
                        }
                    }

                    string indexFileNamePath = Path.Combine(acqDataDir, "MSUserCalIndex.bin");
                    string calFileUserNamePath = Path.Combine(acqDataDir, "MSUserCal.bin");
                    // User overrides need both the index and the data file; if either is missing,
                    // the user step counts as done.
                    if (!File.Exists(indexFileNamePath) || !File.Exists(calFileUserNamePath))
                    {
                        m_userReadPending = false;
                    }
                    else
                    {
                        FileStream indexFileStream = null;
                        BinaryReader indexFileReader = null;
                        FileStream calFileStream = null;
                        BinaryReader calFileReader = null;
                        try
                        {
                            indexFileStream = new FileStream(indexFileNamePath, FileMode.Open,
                                                                FileAccess.Read, FileShare.ReadWrite);
                            indexFileReader = new BinaryReader(indexFileStream);

                            // The index header adds an Int32 record count after the version. Each
                            // record is an Int32 scan number, a double and an Int64 offset.
                            FileType fileType = (FileType)indexFileReader.ReadInt32();
                            indexFileReader.ReadBytes(64); // skip
                            Int32 version = indexFileReader.ReadInt32();
                            Int32 numScansIndexed = indexFileReader.ReadInt32();
                            if (fileType != FileType.MassCalOverrideIndex)
                            {
                                throw new Exception(string.Format("File {0} is not of type {1}",
                                                                        indexFileNamePath,
                                                                        FileType.MassCalOverrideIndex.ToString()));
                            }
                            if (version != 1)
                            {
                                throw new Exception(string.Format("File {0} is not version 1",
                                                                        indexFileNamePath));
                            }

                            Dictionary<Int32, Int64> userOverrideDict = new Dictionary<Int32, Int64>();
                            for (Int32 i = 0; i < numScansIndexed; i++)
                            {
                                Int32 scanNumber = indexFileReader.ReadInt32();
                                double defCalUsed = indexFileReader.ReadDouble();
                                Int64 coeffSetOffset = indexFileReader.ReadInt64();
                                // Only records with a positive offset are kept; the double must
                                // not be negative for such a record, or an exception is thrown.
                                if (coeffSetOffset > 0)
                                {
                                    if (defCalUsed < 0.0)
                                    {
                                        throw new Exception("badness");
                                    }
                                    userOverrideDict.Add(scanNumber, coeffSetOffset);
                                }
                            }

                            // With no indexed offsets the data file is never opened and there is
                            // nothing more to read from it.
                            if (userOverrideDict.Count > 0)
                            {
                                calFileStream = new FileStream(calFileUserNamePath, FileMode.Open,
                                                                FileAccess.Read, FileShare.ReadWrite);
                                calFileReader = new BinaryReader(calFileStream);

                                fileType = (FileType)calFileReader.ReadInt32();
                                calFileReader.ReadBytes(64); // skip
                                version = calFileReader.ReadInt32();
                                if (fileType != FileType.MassCalOverride)
                                {
                                    throw new Exception(string.Format("File {0} is not of type {1}",
                                                                            calFileUserNamePath,
                                                                            FileType.MassCalOverride.ToString()));
                                }
                                if (version != 1)
                                {
                                    throw new Exception(string.Format("File {0} is not version 1",
                                                                            calFileUserNamePath));
                                }
                                // Same non-frame scan walk as the IRM pass, repeating the polarity
                                // and calibration ID checks before the user coefficients are
                                // attached.
                                foreach (KeyValuePair<Int32, IMsScanInfo> keyValue in scanInfoCollection)
                                {
                                    Int32 scanNumber = keyValue.Key;
                                    IMsScanInfo scanInfo = keyValue.Value;
                                    if (scanInfo.IsFrameScan)
                                    {
                                        continue;
                                    }
                                    IonPolarity scanPolarity = scanInfo.IonPolarity;
                                    if (m_fileIonPolarities == IonPolarity.Undefined)
                                    {
                                        m_fileIonPolarities = scanPolarity;
                                    }
                                    else if (scanPolarity != m_fileIonPolarities &&
                                            m_fileIonPolarities != IonPolarity.Mixed)
                                    {
                                        m_fileIonPolarities = IonPolarity.Mixed;
                                        if (msScanInfoAccess.HasImsFrames)
                                        {
                                            throw new Exception("IMS data files with mixed ion polarities are not supported");
                                        }
                                    }
                                    Int16 defCalId = (Int16)scanInfo.DefaultMassCalId;
                                    if (defCalId <= 0 || !m_infoDict.ContainsKey(defCalId))
                                    {
                                        throw new Exception(string.Format("Bad Default Mass Cal ID for scan number {0}",
                                                                                scanNumber));
                                    }
                                    ITofMassCalInfo info = m_infoDict[defCalId];
                                    TofMassCalInfo internInfo = info as TofMassCalInfo;
                                    if (info.IonPolarity == IonPolarity.Undefined)
                                    {
                                        internInfo.IonPolarity = scanPolarity;
                                    }
                                    else if (info.IonPolarity != scanPolarity)
                                    {
                                        throw new Exception(string.Format("Scan number {0} has polarity inconsistent with that of default calibration {1}",
                                                                            scanNumber, defCalId));
                                    }
                                    // The user dictionary is created on the first scan for this
                                    // info, and AllScanNumbersList only if the IRM pass did not
                                    // already create it.
                                    if (internInfo.UserCoeffSetDict == null)
                                    {
                                        internInfo.UserCoeffSetDict = new Dictionary<int, ICoeffSet>();
                                        if (internInfo.AllScanNumbersList == null)
                                        {
                                            internInfo.AllScanNumbersList = new List<int>();
                                        }
                                    }
                                    if (!internInfo.AllScanNumbersList.Contains(scanNumber))
                                    {
                                        internInfo.AllScanNumbersList.Add(scanNumber);
                                    }

                                    ICoeffSet coeffSet = null;
                                    // Is there an entry for the scan number in the index?
                                    if (userOverrideDict.ContainsKey(scanInfo.ScanId))
                                    {
                                        // The index is searched by the scan's ScanId, while the
                                        // result below is stored under the collection's scan
                                        // number key.
                                        Int64 coeffSetOffset = userOverrideDict[scanInfo.ScanId];
                                        if (coeffSetOffset > 0)
                                        {
                                            // Yes, so load the coefficients
                                            calFileStream.Seek(coeffSetOffset, SeekOrigin.Begin);
                                            Int32 numCoeffs = calFileReader.ReadInt32();
                                            if (numCoeffs >= 2)
                                            {
                                                double a = calFileReader.ReadDouble();
                                                double to = calFileReader.ReadDouble();
                                                coeffSet = new TradCoeffSet(a, to);
                                            }
                                        }
                                    }

                                    // Storing null for scans without user coefficients matters.
                                    // The user lookup then finds an exact entry for each of these
                                    // scans and falls through to IRM, instead of taking an earlier
                                    // scan's user override.
                                    internInfo.UserCoeffSetDict.Add(scanNumber, coeffSet);
                                }
                                m_overridesWereRead = true;
                                // Only clear this flag if we have ingested the file.
                                m_userReadPending = false;
                            }
                            else
                            {
                                // An index with no positive offsets counts as done without opening
                                // the data file, and m_overridesWereRead is not set.
                                m_userReadPending = false;
                            }
                        }
                        finally
                        {
                            if (indexFileReader != null)
                            {
                                indexFileReader.Close();
                            }
                            indexFileReader = null;
                            indexFileStream = null;
                            if (calFileReader != null)
                            {
                                calFileReader.Close();
                            }
                            calFileReader = null;
                            calFileStream = null;
                        }
                    }
                    // Reached when no override file supplied any non-frame scans. This pass only
                    // sets the file polarity and each info's polarity, and runs the same ID and
                    // consistency checks.
                    if (m_fileIonPolarities == IonPolarity.Undefined)
                    {
                        // This can happen if there are no calibration overrides
                        foreach (KeyValuePair<Int32, IMsScanInfo> keyValue in scanInfoCollection)
                        {
                            Int32 scanNumber = keyValue.Key;
                            IMsScanInfo scanInfo = keyValue.Value;
                            if (scanInfo.IsFrameScan)
                            {
                                continue;
                            }
                            IonPolarity scanPolarity = scanInfo.IonPolarity;
                            if (m_fileIonPolarities == IonPolarity.Undefined)
                            {
                                m_fileIonPolarities = scanPolarity;
                            }
                            else if (scanPolarity != m_fileIonPolarities &&
                                    m_fileIonPolarities != IonPolarity.Mixed)
                            {
                                m_fileIonPolarities = IonPolarity.Mixed;
                                if (!msScanInfoAccess.HasImsFrames)
                                {
                                    // On Mixed polarity without IMS frames the loop stops, so
                                    // infos used only by later scans keep an Undefined polarity.
                                    break; // no need to keep looking
                                }
                                throw new Exception("IMS data files with mixed ion polarities are not supported");
                            }
                            Int16 defCalId = (Int16)scanInfo.DefaultMassCalId;
                            if (defCalId <= 0 || !m_infoDict.ContainsKey(defCalId))
                            {
                                throw new Exception(string.Format("Bad Default Mass Cal ID for scan number {0}",
                                                                        scanNumber));
                            }
                            ITofMassCalInfo info = m_infoDict[defCalId];
                            TofMassCalInfo internInfo = info as TofMassCalInfo;
                            if (info.IonPolarity == IonPolarity.Undefined)
                            {
                                internInfo.IonPolarity = scanPolarity;
                            }
                            else if (info.IonPolarity != scanPolarity)
                            {
                                throw new Exception(string.Format("Scan number {0} has polarity inconsistent with that of default calibration {1}",
                                                                    scanNumber, defCalId));
                            }
                        }
                    }
                }
                finally
                {
                    m_contentsReader.ReleaseLock();
                }
            }
        }

        /// <summary>
        /// Before ReadCalibrationOverrides, this is true whenever an override file exists, since
        /// existence alone sets the pending flags; after reading, it is true only if an override
        /// file was actually read.
        /// </summary>
        bool ITofMassCalReader.OverrideCalibrationsExist
        {
            get
            {
                if (m_infoDict.Count == 0)
                {
                    ((ITofMassCalReader)this).ReadDefaultCalibration();
                }

                if (m_overridesWereRead || m_irmReadPending || m_userReadPending)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Loads the default calibrations first if none are loaded, so an unknown ID returns false
        /// instead of throwing.
        /// </summary>
        bool ITofMassCalReader.ContainsCalId(Int16 defaultCalId)
        {
            bool containsCalId = false;

            lock (m_lockObj)
            {
                if (m_infoDict.Count == 0)
                {
                    ((ITofMassCalReader)this).ReadDefaultCalibration();
                }
                containsCalId = m_infoDict.ContainsKey(defaultCalId);
            }
            return containsCalId;
        }

        List<Int16> ITofMassCalReader.CalIds
        {
            get
            {
                List<Int16> calIds;

                lock (m_lockObj)
                {
                    if (m_infoDict.Count == 0)
                    {
                        ((ITofMassCalReader)this).ReadDefaultCalibration();
                    }
                    // Returns a new list built from the keys, so callers can modify it without
                    // affecting m_infoDict.
                    calIds = new List<Int16>(m_infoDict.Keys);
                }
                return calIds;
            }
        }

        ITofMassCalInfo ITofMassCalReader.GetMassCalInfo(Int16 defaultCalId)
        {
            ITofMassCalInfo info;

            lock (m_lockObj)
            {
                if (m_infoDict.Count == 0)
                {
                    ((ITofMassCalReader)this).ReadDefaultCalibration();
                }
                // The dictionary indexer throws for an ID that was not loaded.
                info = m_infoDict[defaultCalId];
            }
            return info;
        }

        /// <summary>
        /// Info polarities stay Undefined until ReadCalibrationOverrides has run, so before that
        /// only a search for Undefined can match. Returns null when no info has the requested
        /// polarity.
        /// </summary>
        ITofMassCalInfo ITofMassCalReader.GetMassCalInfo(IonPolarity ionPolarity)
        {
            ITofMassCalInfo info;

            lock (m_lockObj)
            {
                if (m_infoDict.Count == 0)
                {
                    ((ITofMassCalReader)this).ReadDefaultCalibration();
                }
                info = null;
                foreach (KeyValuePair<Int16, ITofMassCalInfo> keyValuePair in m_infoDict)
                {
                    if (keyValuePair.Value.IonPolarity == ionPolarity)
                    {
                        info = keyValuePair.Value;
                        break;
                    }
                }
            }
            return info;
        }

        IonPolarity ITofMassCalReader.CalibrationPolarities
        {
            get
            {
                IonPolarity calPolarities;

                lock (m_lockObj)
                {
                    // Throws until the override files are read and a polarity has been found, for
                    // example when every scan is a frame scan.
                    if (m_irmReadPending || m_userReadPending ||
                        m_fileIonPolarities == IonPolarity.Undefined)
                    {
                        throw new InvalidOperationException("Must call ReadCalibrationOverrides before this");
                    }
                    calPolarities = m_fileIonPolarities;
                }
                return calPolarities;
            }
        }
        #endregion

        /// <summary>
        /// Resets all flags so every read counts as pending again, and replaces the info dictionary
        /// with an empty one.
        /// </summary>
        private void Clear()
        {
            m_defaultReadPending = true;
            m_irmReadPending = true;
            m_userReadPending = true;
            m_overridesWereRead = false;
            m_fileIonPolarities = IonPolarity.Undefined;
            m_infoDict = new Dictionary<Int16, ITofMassCalInfo>();
        }
    }
}
