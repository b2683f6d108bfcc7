using System;
using System.Collections.Generic;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis
{

    public enum MsFileModificationActions
    {
        None = 0,
        RemoveBackups = 1,
        RemoveProfile = 2,
        RestoreOriginal = 3,
    }

    public enum MsFileModificationReadiness
    {
        Unknown,
        NoActionNeeded,
        NotPrepared,
        ReadyForAction,
    }

    public static class MsFileActions
    {
        /// <summary>
        /// Checks only, without changing any file. message stays null when the check passes, and is
        /// set for None, unsupported actions and most refusals.
        /// </summary>
        public static MsFileModificationReadiness TestReadinessForAction(
            string dataFilePath,
            MsFileModificationActions action,
            out string message
            )
        {
            message = null;

            MsFileModificationReadiness readiness = MsFileModificationReadiness.Unknown;

            switch (action)
            {
                case MsFileModificationActions.None:
                    message = "No action requested";
                    readiness = MsFileModificationReadiness.NoActionNeeded;
                    break;

                case MsFileModificationActions.RemoveBackups:
                    readiness = BackupRemovalPossible(dataFilePath, out message);
                    break;

                case MsFileModificationActions.RemoveProfile:
                    readiness = ProfileRemovalPossible(dataFilePath, out message);
                    break;

                case MsFileModificationActions.RestoreOriginal:
                    readiness = OriginalRestorePossible(dataFilePath, out message);
                    break;

                default:
                    message = "Action not yet supported: " + action.ToString();
                    readiness = MsFileModificationReadiness.Unknown;
                    break;
            }

            return readiness;
        }

        /// <summary>
        /// Each public action brackets its work in begin and end log lines with one indent level.
        /// The finally block restores the indent even when an exception escapes.
        /// </summary>
        public static bool RestoreOriginalFiles(string dataFilePath, IFileActionLogWriter logWriter)
        {
            if (logWriter != null)
            {
                logWriter.LogMessage("RestoreOriginalData - begin");
                logWriter.IncreaseIndent();
            }

            try
            {
                RestoreOriginalParameters parms;
                PrepRestoreOriginals(dataFilePath, logWriter, out parms);

                return DoRestoreOriginalFiles(parms, logWriter);
            }
            finally
            {
                if (logWriter != null)
                {
                    logWriter.DecreaseIndent();
                    logWriter.LogMessage("RestoreOriginalData - end");
                }
            }
        }


        /// <summary>
        /// Deletes the numbered backups; returns false only when the folder fails validation.
        /// </summary>
        public static bool RemoveBackupFiles(string dataFilePath, IFileActionLogWriter logWriter)
        {
            if (logWriter != null)
            {
                logWriter.LogMessage("Remove backup of original data - begin");
                logWriter.IncreaseIndent();
            }

            try
            {
                return DoRemoveAllBackupFiles(dataFilePath, logWriter);
            }
            finally
            {
                if (logWriter != null)
                {
                    logWriter.DecreaseIndent();
                    logWriter.LogMessage("Remove backup of original data - end");
                }
            }
        }

        /// <summary>
        /// Exceptions from the removal are rethrown to the caller after logging.
        /// </summary>
        public static bool RemoveProfileSpectra(string dataFilePath, IFileActionLogWriter logWriter)
        {
            if (logWriter != null)
            {
                logWriter.LogMessage("RemoveProfileData - begin");
                logWriter.IncreaseIndent();
            }

            try
            {
                return DoRemoveProfileFiles(dataFilePath, logWriter);
            }
            finally
            {
                if (logWriter != null)
                {
                    logWriter.DecreaseIndent();
                    logWriter.LogMessage("RemoveProfileData - end");
                }
            }
        }

        /// <summary>
        /// Returns a full path in the AcqData folder of dataFilePath for a new numbered copy of
        /// fileName. A failing lookup is retried once; a second failure is rethrown to the caller.
        /// </summary>
        public static string GetNewAcqDataTempFilePath(string dataFilePath, string fileName)
        {
            string acqDataFolder = Path.Combine(dataFilePath, "AcqData");
            string tempFileName = string.Empty;
            try
            {
                tempFileName = TempFileName(acqDataFolder, fileName);
            }
            catch (System.Exception)
            {
                // Try once more
                try
                {
                    tempFileName = TempFileName(acqDataFolder, fileName);
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
            return Path.Combine(acqDataFolder, tempFileName);
        }

        /// <summary>
        /// Returns the next free numbered name for fileName inside acqDataPath. Example: with
        /// MSProfile[1].bin and MSProfile[3].bin present, MSProfile.bin becomes MSProfile[4].bin;
        /// with none present it becomes MSProfile[1].bin. The folder is searched, so acqDataPath
        /// must exist.
        /// </summary>
        private static string TempFileName(string acqDataPath, string fileName)
        {
            // We are not testing the FilePath, since the caller will have done the test
            string extension = Path.GetExtension(fileName);
            string prefix = Path.ChangeExtension(fileName, "").TrimEnd(new char[] { '.' });

            // Both a stem and an extension are required; "MSProfile" alone or ".bin" alone throws
            // here before the folder is touched.
            if (string.IsNullOrEmpty(prefix) || string.IsNullOrEmpty(extension))
            {
                throw new System.ArgumentNullException("prefix and extension must be specified");
            }

            string pattern = string.Format("{0}[*]{1}", prefix, extension);
            int tempNum = -1;

            DirectoryInfo dInfo = new DirectoryInfo(acqDataPath);
            FileInfo[] fiTemp = dInfo.GetFiles(pattern);
            int num = -1;
            int high = -1;
            // get the layer of the highest file, add 1
            foreach (FileInfo fInfo in fiTemp)
            {
                string name = fInfo.Name;
                // Remove prefix
                int open = name.IndexOf('[');
                int close = name.IndexOf(']');

                // The number is taken between the first '[' and the first ']' of the name. A name
                // that does not parse as an integer is skipped by the empty catch and does not
                // affect the highest number.
                string layerStr = name.Substring(open + 1, close - open - 1);
                try
                {
                    num = System.Convert.ToInt32(layerStr);
                    if (num > high)
                    {
                        high = num;
                    }
                }
                catch
                {
                }
            }
            // No match at all starts numbering at 1. Matches that exist but none of which parses
            // leave high at -1 and throw below, so no name is ever reused by guessing.
            if (fiTemp.Length == 0)
            {
                tempNum = 1;
            }
            // Add 1 to the highest layer to get the next unique layer name
            else
            if (high >= 0)
            {
                tempNum = high + 1;
            }
            else
            {
                throw new InvalidDataException(string.Format("No files found matching '{0}'", pattern));
            }
            return string.Format("{0}[{1}]{2}", prefix, tempNum.ToString(), extension);
        }

        public static IFileActionLogWriter GetLogWriter(string dataFilePath, string logFileName)
        {
            return new FileActionLogWriter(dataFilePath, logFileName);
        }
        //
        // Support routines
        //
        private static MsFileModificationReadiness OriginalRestorePossible(
            string filePath,
            out string errMsg
            )
        {
            errMsg = null;

            bool isImsFile;
            string fullPath;

            // Validate the folder and structure
            if (!ValidateMsDataDirectory(filePath, out errMsg, out isImsFile, out fullPath))
            {
                return MsFileModificationReadiness.NotPrepared;
            }

            // Get all the information about which files are present

            string acqDataPath = Path.Combine(fullPath, "AcqData");

            DirectoryInfo info = new DirectoryInfo(acqDataPath);

            string msScanFile = OldestBackupMSScanFile(info);

            if (string.IsNullOrEmpty(msScanFile))
            {
                return MsFileModificationReadiness.NoActionNeeded;
            }


            return MsFileModificationReadiness.ReadyForAction;
        }

        /// <summary>
        /// ReadyForAction as soon as any numbered backup of the six data files exists; files in
        /// subfolders are not searched.
        /// </summary>
        private static MsFileModificationReadiness BackupRemovalPossible(
            string filePath,
            out string errMsg
            )
        {
            errMsg = null;

            bool isImsFile;
            string fullPath;

            // Validate the folder and structure
            if (!ValidateMsDataDirectory(filePath, out errMsg, out isImsFile, out fullPath))
            {
                return MsFileModificationReadiness.NotPrepared;
            }

            // This appears to be right
            // Anything in the MassCal folder is always left in place
            string[] files = new string[]{
                "MSScan.bin",
                "MSPeak.bin",
                "MSProfile.bin",
                "MSMassCal.bin",
                "IMSFrame.bin",
                "IMSFrameMeth.xml",
            };

            string acqDataPath = Path.Combine(fullPath, "AcqData");

            // See if there are any backup files at all
            foreach (string file in files)
            {
                string ext = Path.GetExtension(file);
                string name = Path.GetFileNameWithoutExtension(file).TrimEnd(new char[] { '.' });
                string pattern = string.Format("{0}[*]{1}", name, ext);
                string[] matches = Directory.GetFiles(acqDataPath, pattern, SearchOption.TopDirectoryOnly);
                if (matches != null && matches.Length > 0)
                {
                    // At least one file exists with this mask
                    return MsFileModificationReadiness.ReadyForAction;
                }
            }

            // We have no backup files at all; default action is to not do anything
            errMsg = string.Format("{0} has no backup files; nothing to remove", filePath);
            return MsFileModificationReadiness.NoActionNeeded;
        }

        /// <summary>
        /// Ready only for a non-IMS set with both MSProfile.bin and MSPeak.bin present. Without a
        /// profile file there is nothing to do; without peak spectra no data would remain once
        /// profiles are removed.
        /// </summary>
        private static MsFileModificationReadiness ProfileRemovalPossible(
            string filePath,
            out string errMsg
            )
        {
            errMsg = null;

            bool isImsFile;
            string fullPath;
            // Validate the folder and structure
            if (!ValidateMsDataDirectory(filePath, out errMsg, out isImsFile, out fullPath))
            {
                return MsFileModificationReadiness.NotPrepared;
            }

            // For now, we will not allow removal of profile spectra from an IMS dataset.
            if (isImsFile)
            {
                errMsg = string.Format("Removal of profile data from IMS data files is not currently supported");
                return MsFileModificationReadiness.NotPrepared;
            }

            string acqDataPath = Path.Combine(fullPath, "AcqData");

            string msProfFilePath = Path.Combine(acqDataPath, "MSProfile.bin");
            string msPeakFilePath = Path.Combine(acqDataPath, "MSPeak.bin");

            // MSProfile.bin
            if (!File.Exists(msProfFilePath))
            {
                errMsg = string.Format("File {0} does not contain profile spectra; nothing to do", filePath);
                return MsFileModificationReadiness.NoActionNeeded;
            }

            // MSPeak.bin but no MSProfile.bin
            if (!File.Exists(msPeakFilePath))
            {
                errMsg = string.Format("File {0} does not contain peak spectra; profile spectra cannot be removed", filePath);
                return MsFileModificationReadiness.NotPrepared;
            }

            return MsFileModificationReadiness.ReadyForAction;
        }

        /// <summary>
        /// ValidateMsDataDirectory ensures that the path provided is an actual .d folder 
        /// containing the expected files.
        /// 
        /// On successful return :
        /// 1. The AcqData folder filenames can be reliably predicted
        /// 2. The filePath and fullPath are the FQPaths
        /// </summary>
        private static bool ValidateMsDataDirectory(string filePath, out string errMsg, out bool isImsFile, out string fullPath)
        {
            errMsg = null;

            isImsFile = false;  // Assume this is not an IMS data set
            fullPath = null;    // Full, canonical path

            // filePath is required
            try
            {
                // Path.GetFullPath throws on a null, empty or malformed path; that becomes a false
                // result with a message instead of an exception.
                fullPath = Path.GetFullPath(filePath);
            }
            catch (System.Exception ex)
            {
                errMsg = string.Format("File path {0} is not valid: {1}", filePath, ex.Message);
                return false;
            }

            string ext = Path.GetExtension(fullPath);
            string name = Path.GetFileName(fullPath);
            if (string.IsNullOrEmpty(ext) || string.Compare(ext, ".d", true) != 0)
            {
                errMsg = string.Format("File {0} does not have the required '.d' extension", fullPath);
                return false;
            }

            // Exists and is a folder
            if (!Directory.Exists(fullPath))
            {
                errMsg = string.Format("Folder {0} does not exist", fullPath);
                return false;
            }

            string acqDataPath = Path.Combine(fullPath, "AcqData");
            if (!Directory.Exists(acqDataPath))
            {
                errMsg = string.Format("Folder {0} does not exist", acqDataPath);
                return false;
            }

            // REQUIRED : Contents.xml, MSTS.xml, MSScan.xsd, MSScan.bin
            if (!TestForRequiredFile(acqDataPath, name, "Contents.xml", out errMsg)) return false;
            if (!TestForRequiredFile(acqDataPath, name, "MSTS.xml", out errMsg)) return false;
            if (!TestForRequiredFile(acqDataPath, name, "MSScan.xsd", out errMsg)) return false;
            if (!TestForRequiredFile(acqDataPath, name, "MSScan.bin", out errMsg)) return false;

            bool imsFrameBinExists = File.Exists(Path.Combine(acqDataPath, "IMSFrame.bin"));
            bool imsFrameMethXmlExists = File.Exists(Path.Combine(acqDataPath, "IMSFrameMeth.xml"));
            bool imsFrameSchemaExists = File.Exists(Path.Combine(acqDataPath, "IMSFrame.xsd"));
            if (imsFrameBinExists || imsFrameMethXmlExists || imsFrameSchemaExists)
            {
                isImsFile = true;

                if (!imsFrameBinExists)
                {
                    errMsg = string.Format("IMS data file {0} is incomplete (missing {1})", name, "IMSFrame.bin");
                    return false;
                }

                if (!imsFrameMethXmlExists)
                {
                    errMsg = string.Format("IMS data file {0} is incomplete (missing {1})", name, "IMSFrameMeth.xml");
                    return false;
                }

                if (!imsFrameSchemaExists)
                {
                    errMsg = string.Format("IMS data file {0} is incomplete (missing {1})", name, "IMSFrame.xsd");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true when testFile exists in acqDataPath; otherwise errMsg names fileName and
        /// the missing file.
        /// </summary>
        private static bool TestForRequiredFile(string acqDataPath, string fileName, string testFile, out string errMsg)
        {
            errMsg = null;

            string fullTestPath = Path.Combine(acqDataPath, testFile);
            if (File.Exists(fullTestPath)) return true;

            errMsg = string.Format("{0} does not contain the required file {1}", fileName, testFile);
            return false;
        }

        /// <summary>
        /// Fills parms for DoRestoreOriginalFiles and never throws on a failed check. Readiness
        /// tells the outcome: NotPrepared on a bad folder or a missing match, NoActionNeeded when
        /// no MSScan backup exists, otherwise ReadyForAction. Each early return leaves the later
        /// file names null.
        /// </summary>
        private static void PrepRestoreOriginals(string dataFilePath, IFileActionLogWriter logWriter, out RestoreOriginalParameters parms)
        {
            parms = new RestoreOriginalParameters();

            // Validate the folder and structure
            string message;
            string fullPath;
            // IsImsFile is written straight into parms here, so the IMS branch below sees the
            // result of validation.
            if (!ValidateMsDataDirectory(dataFilePath, out message, out parms.IsImsFile, out fullPath))
            {
                parms.Readiness = MsFileModificationReadiness.NotPrepared;
                parms.MessageList.Add(message);
                return;
            }

            parms.AcqDataPath = Path.Combine(fullPath, "AcqData");

            DirectoryInfo info = new DirectoryInfo(parms.AcqDataPath);

            // If there are any backup files, MSScan.bin will have been moved there.
            // So get the "oldest" version of MSScan[n].bin, which is the most recent actual version of this file

            parms.MsScanBinFileName = OldestBackupMSScanFile(info);
            if (string.IsNullOrEmpty(parms.MsScanBinFileName))
            {
                string specificMsg = string.Format("There is no backup version of {0}; nothing to restore", "MSScan.bin");
                parms.MessageList.Add(specificMsg);
                if (logWriter != null) logWriter.LogMessage(specificMsg);
                parms.Readiness = MsFileModificationReadiness.NoActionNeeded;
                return;
            }

            bool othersExist;

            // MaxValue here means "use the default 60 s window" inside MatchingBackupFileName.
            DateTime earliestAllowedTime = DateTime.MaxValue;

            if (parms.IsImsFile)
            {
                // The mass cal file is only 5 seconds off the range, but other files may be within 60s

                DateTime earliestDefMassCalFileTime = DateTime.MaxValue;
                // A single DefaultMassCal.xml sets the window start for the IMS method file. With
                // zero or several such files the start stays MaxValue and the default window
                // applies.
                FileInfo[] defMassCalFiles = info.GetFiles("DefaultMassCal.xml");
                if (defMassCalFiles.Length == 1)
                {
                    earliestDefMassCalFileTime = defMassCalFiles[0].LastWriteTime;
                }

                // For IMS data both the frame file and the method file must have a matching
                // backup, or the restore is refused as NotPrepared.
                parms.ImsFrameBinFileName = MatchingBackupFileName(info, parms.MsScanBinFileName, "IMSFrame", "bin", earliestAllowedTime, out othersExist);
                if (string.IsNullOrEmpty(parms.ImsFrameBinFileName))
                {
                    string specificMsg = string.Format("No ImsFrame.bin file matches timestamp of {0}", parms.MsScanBinFileName);
                    parms.MessageList.Add(specificMsg);
                    if (logWriter != null) logWriter.LogMessage(specificMsg);
                    parms.Readiness = MsFileModificationReadiness.NotPrepared;
                    return;
                }

                parms.ImsFrameMethXmlFileName = MatchingBackupFileName(info, parms.MsScanBinFileName, "IMSFrameMeth", "xml", earliestDefMassCalFileTime, out othersExist);
                if (string.IsNullOrEmpty(parms.ImsFrameMethXmlFileName))
                {
                    string specificMsg = string.Format("No ImsFrame.bin file matches timestamp of {0}", parms.MsScanBinFileName);
                    parms.MessageList.Add(specificMsg);
                    if (logWriter != null) logWriter.LogMessage(specificMsg);
                    parms.Readiness = MsFileModificationReadiness.NotPrepared;
                    return;
                }
            }

            // The corresponding file may or may not exist at all
            // Mismatch => files are there, but none is close to this MSScan file
            // OK at this point if the pair doesn't exist
            parms.MsProfileBinFileName = MatchingBackupFileName(info, parms.MsScanBinFileName, "MSProfile", "bin", earliestAllowedTime, out othersExist);
            if (string.IsNullOrEmpty(parms.MsProfileBinFileName))
            {
                if (othersExist)
                {
                    string specificMsg = string.Format("No MSProfile.bin file matches timestamp of {0}, but there ARE MSProfile[n].bin backup files", parms.MsScanBinFileName);
                    parms.MessageList.Add(specificMsg);
                    if (logWriter != null) logWriter.LogMessage(specificMsg);

                    parms.Readiness = MsFileModificationReadiness.NotPrepared;
                    return;
                }
            }

            // We have to have the correct primary MS data, or we bail out
            parms.Readiness = MsFileModificationReadiness.ReadyForAction;

            // 
            // If no backup of a data set element exists, there is no corresponding set of files.
            //
            parms.MsPeakBinFileName = MatchingBackupFileName(info, parms.MsScanBinFileName, "MSPeak", "bin", earliestAllowedTime, out othersExist);
            parms.MsMassCalBinFileName = MatchingBackupFileName(info, parms.MsScanBinFileName, "MSMassCal", "bin", earliestAllowedTime, out othersExist);
            // Only the MSMassCal lookup sets this flag, because it is the last call that writes
            // othersExist.
            parms.OtherMsMassCalFilesExist = othersExist;

            //
            // This is a normal or an IMS type .d directory;
            // *** but in either case MSProfile files are optional.
            //
            // However, if we are restoring the original files, all the other files that should be there have to be there.
            // If they aren't, then we can bail out now.
            // File matching is time-based, so we packed up what we could.
            //

            parms.CurrentMsMassCalFileExists = CurrentFileExists(info, "MSMassCal.bin");
            parms.CurrentMsPeakFileExists = CurrentFileExists(info, "MSPeak.bin");

            // These flags mark current files whose time is more than 45 s from the MSScan backup.
            // The restore may delete such files when no backup of them exists.
            parms.CreatedMsPeakFileExists = ExistingFileMismatch(info, parms.MsScanBinFileName, "MSPeak.bin");
            parms.CreatedMsMassCalFileExists = ExistingFileMismatch(info, parms.MsScanBinFileName, "MSMassCal.bin");
        }

        /// <summary>
        /// True when a file of exactly this name exists directly in the folder.
        /// </summary>
        private static bool CurrentFileExists(DirectoryInfo info, string fileName)
        {
            FileInfo[] files = info.GetFiles(fileName, SearchOption.TopDirectoryOnly);
            return (files.Length > 0);
        }

        /// <summary>
        /// Returns the name of the MSScan[n].bin with the earliest write time, or null when there
        /// is none. Files stamped at or after the current clock never win, because the search
        /// starts from DateTime.Now.
        /// </summary>
        private static string OldestBackupMSScanFile(DirectoryInfo info)
        {
            // Builds the wildcard MSScan[*].bin; the brackets are literal in the file system
            // wildcard, so only the numbered backups match, not MSScan.bin itself.
            string name = "MSScan.bin".Replace(".bin", "");
            string pattern = string.Format("{0}[*].bin", name);

            FileInfo[] msScanFiles = info.GetFiles(pattern, SearchOption.TopDirectoryOnly);

            DateTime oldestTime = DateTime.Now;
            string oldestFile = null;

            foreach (FileInfo file in msScanFiles)
            {
                DateTime writeTime = file.LastWriteTime;
                if (DateTime.Compare(writeTime, oldestTime) < 0)
                {
                    oldestTime = writeTime;
                    oldestFile = file.Name;
                }
            }
            return oldestFile;
        }

        private static string MatchingBackupFileName(
            DirectoryInfo info,
            string msScanFile,
            string prefix,
            string extNoDot,
            DateTime earliestAllowedTime,
            out bool othersExist
            )
        {
            othersExist = false;

            // msScanFile is a plain name, so this finds exactly one file or none. Anything other
            // than one match returns null and leaves othersExist false.
            FileInfo[] baseFiles = info.GetFiles(msScanFile);
            if (baseFiles.Length != 1)
            {
                return null;
            }

            // Now, we'll take the latest file that is at most 60s off of the latest MSScan file time
            DateTime baseTimeStamp = baseFiles[0].LastWriteTime;

            // DateTime.MaxValue means "no start given"; only then does the window open 60 s before
            // the MSScan backup. A caller-supplied start is used unchanged, even if it is later
            // than the MSScan time.
            if (earliestAllowedTime == DateTime.MaxValue)
            {
                earliestAllowedTime = baseTimeStamp.AddSeconds(-60);
            }

            string pattern = string.Format("{0}[*].{1}", prefix, extNoDot);

            FileInfo[] files = info.GetFiles(pattern);

            int rejected = 0;
            string bestMatch = null;
            double bestDiff = double.MaxValue;
            foreach (FileInfo file in files)
            {
                DateTime writeTime = file.LastWriteTime;

                var sinceEarliestAllowed = writeTime.Subtract(earliestAllowedTime);
                var sinceMsScanBackup = writeTime.Subtract(baseTimeStamp);

                // Both bounds are inclusive. A file exactly 60 s after the MSScan backup is still
                // considered.
                bool considerFile = (sinceEarliestAllowed.TotalSeconds >= 0)
                                    &&
                                    (sinceMsScanBackup.TotalSeconds <= 60);

                if (considerFile)
                {
                    var timeDiff = sinceMsScanBackup.TotalMilliseconds;
                    var absDiff = System.Math.Abs(timeDiff);
                    if (absDiff < bestDiff)
                    {
                        bestDiff = absDiff;
                        bestMatch = file.Name;
                    }
                }
                else
                {
                    rejected++;
                }
            }

            // We have two cases here
            // 1. There are no files that have mask that has any files in the allowed time window, and so bestMatch is still null
            // 2. The best match is not the right name, and so will need to be changed.  But there is some data to restore from.

            othersExist = (rejected > 0);

            return bestMatch;
        }

        /// <summary>
        /// True only when both the MSScan backup and testFile exist once each and their write times
        /// are more than 45 s apart. Any missing or duplicated file gives false.
        /// </summary>
        private static bool ExistingFileMismatch(DirectoryInfo info, string msScanFile, string testFile)
        {
            FileInfo[] files = info.GetFiles(msScanFile, SearchOption.TopDirectoryOnly);
            if (files.Length == 1)
            {
                DateTime msScanTimeStamp = files[0].LastWriteTime;
                files = info.GetFiles(testFile, SearchOption.TopDirectoryOnly);
                if (files.Length == 1)
                {
                    DateTime testTimeStamp = files[0].LastWriteTime;
                    // If the stamps differ by more than one file-save cycle, then there is something else in there
                    // Given that this app doesn't do any long reads, 45s should be OK, and so this calculation should always work
                    {
                        TimeSpan span = msScanTimeStamp.Subtract(testTimeStamp);
                        // Only the hours-and-below part of the difference is used, so whole days
                        // drop out. Example: stamps 1 day and 10 s apart give 10000 ms and count
                        // as matching; stamps 50 s apart give 50000 ms, which exceeds 45000, and
                        // return true.
                        double durInMS = System.Math.Abs(span.Milliseconds
                                        + span.Seconds * 1000
                                        + span.Minutes * 60 * 1000
                                        + span.Hours * 60 * 60 * 1000);
                        //days are ignored as we don't care about a 24 hour span

                        if (durInMS > 45000)    // Anything over 45s is rather suspect
                        {
                            // Unequal stamps means there is a "modified" version of the file in there
                            return true;
                        }
                    }
                }

            }
            return false;
        }


        /// <summary>
        /// Puts each chosen backup back under its plain name. The current file is moved to a fixed
        /// temp name first so nothing is overwritten, and the temp copies and all remaining
        /// numbered backups are deleted at the end. Returns true for NoActionNeeded and for a full
        /// restore, and false for any other readiness or a failed step.
        /// </summary>
        private static bool DoRestoreOriginalFiles(RestoreOriginalParameters parms, IFileActionLogWriter logWriter)
        {
            // NoActionNeeded counts as success, since the folder is already in the expected state.
            if (parms.Readiness == MsFileModificationReadiness.NoActionNeeded)
            {
                // Nothing to do; the data file folder is in the expected state
                return true;
            }

            if (parms.Readiness != MsFileModificationReadiness.ReadyForAction)
            {
                // Shouldn't ever happen, since we test this before calling
                // But definitely don't do anything in this situation!		
                return false;
            }

            //
            // Find out what we have, and what we want to do about things : Move Back or Remove
            //

            bool readyForFinishingMoves = true;

            bool bWroteMSScan = false;
            bool bWroteMSPeaks = false;
            bool bWroteMSProfile = false;
            bool bWroteMSCal = false;

            bool backedUpMSScan = false;
            bool backedUpMSPeaks = false;
            bool backedUpMSProfile = false;
            bool backedUpMSCal = false;

            bool bWroteImsFrame = false;
            bool bWroteImsMethXml = false;

            bool backedUpImsFrame = false;
            bool backedUpImsMethXml = false;

            string sAcqDataPath = parms.AcqDataPath;

            //
            // To restore original data
            // - rename all existing expected files to temporary names (don't overwrite anything!)
            // - rename all existing backup files to the expected file names
            // - delete all temp files
            //

            // Temporary file names
            string tempNameMSScanFile = Path.Combine(sAcqDataPath, "temp_msscan.bin");
            string tempNameMSPeakFile = Path.Combine(sAcqDataPath, "temp_mspeak.bin");
            string tempNameMSProfileFile = Path.Combine(sAcqDataPath, "temp_msprof.bin");
            string tempNameMSMassCalFile = Path.Combine(sAcqDataPath, "temp_mscal.bin");
            string tempNameImsFrameFile = Path.Combine(sAcqDataPath, "temp_imsframe.bin");
            string tempNameImsFrameMethXmlFile = Path.Combine(sAcqDataPath, "temp_imsframemeth.xml");

            // Full path of the backup files

            string msScanCurrentFile = null;
            string msPeakCurrentFile = null;
            string msProfileCurrentFile = null;
            string msMassCalCurrentFile = null;
            string imsFrameCurrentFile = null;
            string imsMethXmlCurrentFile = null;

            string msScanRestoreFile = null;
            string msPeakRestoreFile = null;
            string msProfileRestoreFile = null;
            string msMassCalRestoreFile = null;
            string imsFrameRestoreFile = null;
            string imsMethXmlRestoreFile = null;

            try
            {
                // Messages from preparation are dropped; only messages from this run remain in
                // parms.
                parms.MessageList.Clear();// We start anew.

                msScanCurrentFile = Path.Combine(sAcqDataPath, "MSScan.bin");
                msPeakCurrentFile = Path.Combine(sAcqDataPath, "MSPeak.bin");
                msProfileCurrentFile = Path.Combine(sAcqDataPath, "MSProfile.bin");
                msMassCalCurrentFile = Path.Combine(sAcqDataPath, "MSMassCal.bin");
                if (parms.IsImsFile)
                {
                    imsFrameCurrentFile = Path.Combine(sAcqDataPath, "IMSFrame.bin");
                    imsMethXmlCurrentFile = Path.Combine(sAcqDataPath, "IMSFrameMeth.xml");
                }

                // Restore path of the backup file (full path only if it exists)
                if (!string.IsNullOrEmpty(parms.MsScanBinFileName))
                {
                    msScanRestoreFile = Path.Combine(parms.AcqDataPath, parms.MsScanBinFileName);
                }
                if (!string.IsNullOrEmpty(parms.ImsFrameBinFileName))
                {
                    imsFrameRestoreFile = Path.Combine(parms.AcqDataPath, parms.ImsFrameBinFileName);
                }
                if (!string.IsNullOrEmpty(parms.ImsFrameMethXmlFileName))
                {
                    imsMethXmlRestoreFile = Path.Combine(parms.AcqDataPath, parms.ImsFrameMethXmlFileName);
                }
                if (!string.IsNullOrEmpty(parms.MsPeakBinFileName))
                {
                    msPeakRestoreFile = Path.Combine(parms.AcqDataPath, parms.MsPeakBinFileName);
                }
                if (!string.IsNullOrEmpty(parms.MsProfileBinFileName))
                {
                    msProfileRestoreFile = Path.Combine(parms.AcqDataPath, parms.MsProfileBinFileName);
                }
                if (!string.IsNullOrEmpty(parms.MsMassCalBinFileName))
                {
                    msMassCalRestoreFile = Path.Combine(parms.AcqDataPath, parms.MsMassCalBinFileName);
                }

                //
                // Delete the temporary files if they exist.
                //
                // Given our matching criteria, we should never have to do this.

                if (File.Exists(tempNameMSScanFile)) File.Delete(tempNameMSScanFile);
                if (File.Exists(tempNameMSPeakFile)) File.Delete(tempNameMSPeakFile);
                if (File.Exists(tempNameMSProfileFile)) File.Delete(tempNameMSProfileFile);
                if (File.Exists(tempNameMSMassCalFile)) File.Delete(tempNameMSMassCalFile);
                if (parms.IsImsFile)
                {
                    if (File.Exists(tempNameImsFrameFile)) File.Delete(tempNameImsFrameFile);
                    if (File.Exists(tempNameImsFrameMethXmlFile)) File.Delete(tempNameImsFrameMethXmlFile);
                }
            }
            catch (System.Exception ex)
            {
                string specificMsg = string.Format("Operation terminated with exception : {0}", ex.Message);
                // Without a log writer the exception goes to the caller; with one it is logged and
                // the method returns false without moving anything.
                if (logWriter != null)
                {
                    logWriter.LogMessage(specificMsg);
                }
                else
                {
                    throw;
                }

                readyForFinishingMoves = false;
            }

            //
            // Make temp backups of the files we are trying to restore.
            //
            if (readyForFinishingMoves)
            {
                try
                {
                    //
                    // MSMassCal is always in the top-level folder, never in backup
                    // so moving it is always OK
                    if (msMassCalRestoreFile != null)
                    {
                        if (File.Exists(msMassCalCurrentFile))
                        {
                            File.Move(msMassCalCurrentFile, tempNameMSMassCalFile);
                            backedUpMSCal = true;
                        }
                        File.Move(msMassCalRestoreFile, msMassCalCurrentFile);
                        bWroteMSCal = true;
                    }

                    // MSPeak is always in the top-level folder, never in backup
                    // so moving it is always OK
                    if (msPeakRestoreFile != null)
                    {
                        if (File.Exists(msPeakCurrentFile))
                        {
                            File.Move(msPeakCurrentFile, tempNameMSPeakFile);
                            backedUpMSPeaks = true;
                        }
                        File.Move(msPeakRestoreFile, msPeakCurrentFile);
                        bWroteMSPeaks = true;
                    }

                    // MSProfile is always in the top-level folder, never in backup
                    // so moving it is always OK
                    if (msProfileRestoreFile != null)
                    {
                        if (File.Exists(msProfileCurrentFile))
                        {
                            File.Move(msProfileCurrentFile, tempNameMSProfileFile);
                            backedUpMSProfile = true;
                        }
                        File.Move(msProfileRestoreFile, msProfileCurrentFile);
                        bWroteMSProfile = true;
                    }

                    // IMS Data only
                    if (parms.IsImsFile)
                    {
                        if (imsFrameRestoreFile != null)
                        {
                            if (File.Exists(imsFrameCurrentFile))
                            {
                                File.Move(imsFrameCurrentFile, tempNameImsFrameFile);
                                backedUpImsFrame = true;
                            }
                            File.Move(imsFrameRestoreFile, imsFrameCurrentFile);
                            bWroteImsFrame = true;
                        }
                        if (imsMethXmlRestoreFile != null)
                        {
                            if (File.Exists(imsMethXmlCurrentFile))
                            {
                                File.Move(imsMethXmlCurrentFile, tempNameImsFrameMethXmlFile);
                                backedUpImsMethXml = true;
                            }
                            File.Move(imsMethXmlRestoreFile, imsMethXmlCurrentFile);
                            bWroteImsMethXml = true;
                        }
                    }


                    // Mostly complete that part now ; remaining part is to delete any temp files created
                    if (msScanRestoreFile != null)
                    {
                        if (File.Exists(msScanCurrentFile))
                        {
                            File.Move(msScanCurrentFile, tempNameMSScanFile);
                            backedUpMSScan = true;
                        }
                        File.Move(msScanRestoreFile, msScanCurrentFile);
                        bWroteMSScan = true;
                    }

                    //
                    // Two unusual cases:
                    // 1. We have a backup MSScan.bin, but none MSPeak.bin, none MSPeak.bin.bak[n] file
                    // 2. We have a backup MSCal.bin, but none MSCal.bin in the '*.d' folder
                    //
                    // In these situations, we should not restore the other file because the state of the file system must be properly maintained.
                    //

                    if ((msScanRestoreFile != null) && (msPeakRestoreFile == null) && (parms.CreatedMsPeakFileExists))
                    {
                        // If the file did not exist originally, we can't restore it
                        parms.CurrentMsPeakFileExists = true;
                        if (File.Exists(msPeakCurrentFile))
                        {
                            File.Delete(msPeakCurrentFile);
                        }
                    }

                    if ((msScanRestoreFile != null) && (msMassCalRestoreFile == null) && (parms.CreatedMsMassCalFileExists))
                    {
                        // If the file did not exist originally, we can't restore it
                        parms.CurrentMsMassCalFileExists = true;
                        if (File.Exists(msMassCalCurrentFile))
                        {
                            File.Delete(msMassCalCurrentFile);
                        }
                    }
                    // Temp copies are deleted only after every move succeeded. Once deleted, the
                    // replaced current files cannot be recovered.
                    if (File.Exists(tempNameMSScanFile)) File.Delete(tempNameMSScanFile);
                    if (File.Exists(tempNameMSPeakFile)) File.Delete(tempNameMSPeakFile);
                    if (File.Exists(tempNameMSProfileFile)) File.Delete(tempNameMSProfileFile);
                    if (File.Exists(tempNameMSMassCalFile)) File.Delete(tempNameMSMassCalFile);
                    if (parms.IsImsFile)
                    {
                        if (File.Exists(tempNameImsFrameFile)) File.Delete(tempNameImsFrameFile);
                        if (File.Exists(tempNameImsFrameMethXmlFile)) File.Delete(tempNameImsFrameMethXmlFile);
                    }

                    //
                    // Now remove all Xxxxx[] files
                    //
                    if (bWroteMSScan) RemoveFileBackups(parms.AcqDataPath, "MSScan", "bin");
                    if (bWroteMSPeaks || parms.CurrentMsPeakFileExists) RemoveFileBackups(parms.AcqDataPath, "MSPeak", "bin");
                    if (bWroteMSProfile) RemoveFileBackups(parms.AcqDataPath, "MSProfile", "bin");
                    // Mass-cal backups are also cleared when some fell outside the time window, so
                    // no stale mass-cal backup remains after a restore.
                    if (bWroteMSCal || parms.CurrentMsMassCalFileExists || parms.OtherMsMassCalFilesExist) RemoveFileBackups(parms.AcqDataPath, "MSMassCal", "bin");
                    if (parms.IsImsFile)
                    {
                        if (bWroteImsFrame) RemoveFileBackups(parms.AcqDataPath, "IMSFrame", "bin");
                        if (bWroteImsMethXml) RemoveFileBackups(parms.AcqDataPath, "IMSFrameMeth", "xml");
                    }

                    if (logWriter != null)
                    {
                        logWriter.LogMessage("Operation succeeded");
                    }
                }
                catch (System.Exception ex)
                {
                    // Clean up, to restore things as they were
                    if (msPeakRestoreFile != null)
                    {
                        if (bWroteMSPeaks)
                            File.Move(msPeakCurrentFile, msPeakRestoreFile);
                        if (backedUpMSPeaks)
                            File.Move(tempNameMSPeakFile, msPeakCurrentFile);
                    }

                    if (msProfileRestoreFile != null)
                    {
                        if (bWroteMSProfile)
                            File.Move(msProfileCurrentFile, msProfileRestoreFile);
                        if (backedUpMSProfile)
                            File.Move(tempNameMSProfileFile, msProfileCurrentFile);
                    }

                    if (msScanRestoreFile != null)
                    {
                        if (bWroteMSScan)
                            File.Move(msScanCurrentFile, msScanRestoreFile);
                        if (backedUpMSScan)
                            File.Move(tempNameMSScanFile, msScanCurrentFile);
                    }

                    if (msMassCalRestoreFile != null)
                    {
                        if (bWroteMSCal)
                            File.Move(msMassCalCurrentFile, msMassCalRestoreFile);
                        if (backedUpMSCal)
                            File.Move(tempNameMSMassCalFile, msMassCalCurrentFile);
                    }

                    if (parms.IsImsFile)
                    {
                        if (imsFrameRestoreFile != null)
                        {
                            if (bWroteImsFrame)
                                File.Move(imsFrameCurrentFile, imsFrameRestoreFile);
                            if (backedUpImsFrame)
                                File.Move(tempNameImsFrameFile, imsFrameCurrentFile);
                        }

                        if (imsMethXmlRestoreFile != null)
                        {
                            if (bWroteImsMethXml)
                                File.Move(imsMethXmlCurrentFile, imsMethXmlRestoreFile);
                            if (backedUpImsMethXml)
                                File.Move(tempNameImsFrameMethXmlFile, imsMethXmlCurrentFile);
                        }
                    }

                    if (logWriter != null)
                    {
                        logWriter.LogMessage("Problem moving files (files restored) : " + ex.Message);
                    }

                    readyForFinishingMoves = false;
                }
            }
            return readyForFinishingMoves;
        }

        /// <summary>
        /// Deletes every numbered backup of the six data files listed below in AcqData. Returns
        /// false only when the folder fails validation; finding nothing to delete still returns
        /// true.
        /// </summary>
        private static bool DoRemoveAllBackupFiles(string filePath, IFileActionLogWriter logWriter)
        {
            string specificMessage;

            bool isImsFile;
            string fullPath;

            // Validate the folder and structure
            if (!ValidateMsDataDirectory(filePath, out specificMessage, out isImsFile, out fullPath))
            {
                if (logWriter != null) logWriter.LogMessage(specificMessage);
                return false;
            }

            // This appears to be right
            // Anything in the MassCal folder is always left in place
            string[] files = new string[]{
                "MSScan.bin",
                "MSPeak.bin",
                "MSProfile.bin",
                "MSMassCal.bin",
                "IMSFrame.bin",
                "IMSFrameMeth.xml",
            };

            string acqDataPath = Path.Combine(fullPath, "AcqData");

            bool removedFile = false;

            // See if there are any backup files at all
            foreach (string file in files)
            {
                string ext = Path.GetExtension(file);
                string name = Path.GetFileNameWithoutExtension(file).TrimEnd(new char[] { '.' });
                string pattern = string.Format("{0}[*]{1}", name, ext);
                string[] matches = Directory.GetFiles(acqDataPath, pattern, SearchOption.TopDirectoryOnly);
                foreach (string match in matches)
                {
                    if (File.Exists(match))
                    {
                        File.Delete(match);
                        removedFile = true;
                    }
                }
            }

            // After a deletion, the remaining plain files all get one common write time. Later
            // time-based matching then sees them as one save, and no leftover stamp points to a
            // removed backup.
            if (removedFile)
            {
                // We removed something somewhere
                // Set the times for all the remaining files to be 'now'
                //
                DateTime time = System.DateTime.Now;

                foreach (string file in files)
                {
                    string matchPath = Path.Combine(acqDataPath, file);
                    if (File.Exists(matchPath))
                    {
                        System.IO.File.SetLastWriteTime(matchPath, time);
                    }
                }
            }
            if (!removedFile && logWriter != null)
            {
                specificMessage = string.Format("{0} has no backup files; nothing to remove", filePath);
                logWriter.LogMessage(specificMessage);
            }

            return true;
        }

        /// <summary>
        /// Removes profile spectra by clearing them in the loaded scan model and rewriting the
        /// files, then moves MSProfile.bin aside to a numbered name. Returns false when no action
        /// is possible; an exception is logged and rethrown.
        /// </summary>
        private static bool DoRemoveProfileFiles(string filePath, IFileActionLogWriter logWriter)
        {
            string specificMessage = null;
            // 
            // Read in .d directory
            // Completely discard all MS profile spectral data
            //
            // Originally, this method was to remove the MSProfile.bin file.  However, this completely ruins the object model
            // and so this approach was taken.  Unfortunately, there is no convenient way to actually import a complete
            // MsScanInfoCollection, and so this does know that many of the details of the file format.  But here, just
            // eliminating the profile data inside will keep the whole in-memory model consistent.
            //

            try
            {
                MsFileModificationReadiness readiness = ProfileRemovalPossible(filePath, out specificMessage);
                // NoActionNeeded returns false without logging, unlike NotPrepared.
                if (readiness == MsFileModificationReadiness.NoActionNeeded) return false;
                if (readiness == MsFileModificationReadiness.NotPrepared)
                {
                    if (logWriter != null) logWriter.LogMessage(specificMessage);
                    return false;
                }

                IMsScanInfoAccess msAccess = BdaMsFileAccess.GetMsScanInfoAccessor(filePath);

                // You can't play with unfinished files.
                if (!msAccess.AcquisitionIsComplete)
                {
                    throw new System.Exception("Acquisition is not complete; can't process an unfinished file");
                }

                // The files must be read before the collection and header are used below.
                msAccess.ReadFiles();

                //
                // Tried making MsScanInfoWrapper._scanInfo a public property
                // But the API has no obvious way to bypass whatever the app does to manipulate that object
                //
                IMsScanInfoAccessInternal msAccessI = msAccess as IMsScanInfoAccessInternal;
                if (msAccessI == null)
                {
                    throw new System.Exception ("Can't access MsScanInfo internals");
                }

                //
                // Use the internal view to access the two I want to manipulate directly
                //
                IMsScanInfoCollection msScanInfoCollection = msAccess.ScanInfoCollection;
                IMsScanBinHeader msScanBinHeader = msAccessI.MsScanBinHeader;

                foreach (KeyValuePair<int, IMsScanInfo> kvp in msScanInfoCollection)
                {
                    kvp.Value.ProfileSpectrumAccess = null;
                }


                //
                // Alter header values
                //
                msScanBinHeader.NumSpectraPerScan = 1;


                //
                // Overwrite all the .bin and .xml files in place
                //
                msAccess.WriteFiles(true);

                //
                // Finally, remove the MSProfile.bin file itself
                //
                string tempFilePath = GetNewAcqDataTempFilePath(filePath, "MSProfile.bin");
                string existingFilePath = Path.Combine(filePath, "AcqData", "MSProfile.bin");
                File.Move(existingFilePath, tempFilePath);

                return true;
            }
            catch (System.Exception ex)
            {
                if (logWriter != null)
                {
                    specificMessage = string.Format("Operation terminated with exception: {0}", ex.Message);
                    logWriter.IncreaseIndent();
                    logWriter.LogMessage(specificMessage);
                    logWriter.DecreaseIndent();
                }
                throw;
            }
        }

        /// <summary>
        /// Deletes every prefix[n].ext in the folder; subfolders are not searched.
        /// </summary>
        private static void RemoveFileBackups(string acqDataPath, string prefix, string extNoDot)
        {
            DirectoryInfo info = new DirectoryInfo(acqDataPath);
            string pattern = string.Format("{0}[*].{1}", prefix, extNoDot);

            FileInfo[] files = info.GetFiles(pattern);
            foreach (FileInfo file in files)
            {
                if (File.Exists(file.FullName)) File.Delete(file.FullName);
            }
        }


        //
        // Internal classes
        //
        class RestoreOriginalParameters
        {
            public MsFileModificationReadiness Readiness;
            public List<string> MessageList;

            public bool IsImsFile;

            public bool CurrentMsPeakFileExists;
            public bool CreatedMsPeakFileExists;

            public bool CurrentMsMassCalFileExists;
            public bool OtherMsMassCalFilesExist;
            public bool CreatedMsMassCalFileExists;

            public string AcqDataPath;

            public string MsScanBinFileName;
            public string MsPeakBinFileName;
            public string MsProfileBinFileName;
            public string MsMassCalBinFileName;

            public string ImsFrameBinFileName;
            public string ImsFrameMethXmlFileName;

            public RestoreOriginalParameters()
            {
                Readiness = MsFileModificationReadiness.Unknown;
                MessageList = new List<string>();

                IsImsFile = false;
                CurrentMsMassCalFileExists = false;
                OtherMsMassCalFilesExist = false;
                CurrentMsPeakFileExists = false;
                CreatedMsMassCalFileExists = false;
                CreatedMsPeakFileExists = false;

                AcqDataPath = null;

                MsScanBinFileName = null;
                MsPeakBinFileName = null;
                MsProfileBinFileName = null;
                MsMassCalBinFileName = null;

                ImsFrameBinFileName = null;
                ImsFrameMethXmlFileName = null;
            }
        }
    }
}
