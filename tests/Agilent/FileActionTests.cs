/*
 * Tests MsFileActions, which rewrites a data folder's AcqData files and keeps the originals as
 * backups named name[n].ext. TestReadinessForAction reports whether an action has work to do, can
 * run, or is refused. The tests check three actions: restoring the originals, removing profile
 * spectra, and deleting backups. Each test works on a copy of the test data. Success is judged by
 * the files left behind and by reading them back with the data accessors.
 */
using System;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;
using Xunit;

namespace Tests.Agilent
{
    public class FileActionTests
    {
        [Fact]
        public void RestoresTheOriginalFilesFromTheirBackups()
        {
            string dataFile = TestData.Copy("Sample.d");
            string acqData = Path.Combine(dataFile, "AcqData");
            string message;
            // A fresh copy has no backups, so restoring has nothing to do.
            Assert.Equal(MsFileModificationReadiness.NoActionNeeded,
                MsFileActions.TestReadinessForAction(dataFile, MsFileModificationActions.RestoreOriginal, out message));

            // The originals move to X[n].ext, and changed files take their place, as a rewrite leaves them.
            DateTime saved = DateTime.Now.AddMinutes(-10);
            File.SetLastWriteTime(Path.Combine(acqData, "DefaultMassCal.xml"), saved.AddMinutes(-1));
            foreach (string name in new[] { "MSScan.bin", "MSProfile.bin", "IMSFrame.bin", "IMSFrameMeth.xml" })
            {
                // With no backup yet, the next backup name takes index 1, e.g. MSScan.bin gives
                // MSScan[1].bin.
                string backup = MsFileActions.GetNewAcqDataTempFilePath(dataFile, name);
                Assert.Equal(Path.GetFileNameWithoutExtension(name) + "[1]" + Path.GetExtension(name), Path.GetFileName(backup));
                File.Move(Path.Combine(acqData, name), backup);
                File.SetLastWriteTime(backup, saved);
                File.WriteAllText(Path.Combine(acqData, name), "changed");
            }
            // Once MSScan[1].bin exists, the next name counts on to [2].
            Assert.Equal("MSScan[2].bin", Path.GetFileName(MsFileActions.GetNewAcqDataTempFilePath(dataFile, "MSScan.bin")));
            Assert.Equal(MsFileModificationReadiness.ReadyForAction,
                MsFileActions.TestReadinessForAction(dataFile, MsFileModificationActions.RestoreOriginal, out message));

            // The log file is created inside AcqData; BeginAppending comes before the action and
            // CloseLogFile after it, then the log holds the success line.
            IFileActionLogWriter log = MsFileActions.GetLogWriter(dataFile, "actions.log");
            log.BeginAppending();
            Assert.True(MsFileActions.RestoreOriginalFiles(dataFile, log));
            log.CloseLogFile();
            Assert.Contains("Operation succeeded", File.ReadAllText(Path.Combine(acqData, "actions.log")));
            // The pattern "*[*" matches any bracketed backup name, so none is left after the
            // restore.
            Assert.Empty(Directory.GetFiles(acqData, "*[*"));
            // The restored file is byte for byte the unchanged test data.
            Assert.Equal(File.ReadAllBytes(Path.Combine(TestData.Get("Sample.d"), "AcqData", "MSScan.bin")),
                File.ReadAllBytes(Path.Combine(acqData, "MSScan.bin")));
            // The IMS accessor reads all four frames again, so IMSFrame.bin and IMSFrameMeth.xml
            // came back intact.
            Assert.Equal(4, BdaMsFileAccess.GetImsFileAccessor(dataFile).FileInfo.NumFrames);
        }

        [Fact]
        public void RemovesProfileSpectraAndRestoresThem()
        {
            string dataFile = TestData.Copy("NonIms.d");
            string acqData = Path.Combine(dataFile, "AcqData");
            byte[] scans = File.ReadAllBytes(Path.Combine(acqData, "MSScan.bin"));
            string message;
            Assert.Equal(MsFileModificationReadiness.ReadyForAction,
                MsFileActions.TestReadinessForAction(dataFile, MsFileModificationActions.RemoveProfile, out message));
            // A null log is accepted.
            Assert.True(MsFileActions.RemoveProfileSpectra(dataFile, null));

            // MSScan.bin keeps the peak spectra only; it and MSProfile.bin are kept as backups.
            Assert.False(File.Exists(Path.Combine(acqData, "MSProfile.bin")));
            Assert.Equal(scans, File.ReadAllBytes(Path.Combine(acqData, "MSScan[1].bin")));
            Assert.True(File.Exists(Path.Combine(acqData, "MSProfile[1].bin")));
            IMsScanInfoAccess access = BdaMsFileAccess.GetMsScanInfoAccessor(dataFile);
            access.ReadFiles();
            // The rewritten MSScan.bin still lists all three scans.
            Assert.Equal(3, access.ScanInfoCollection.Count);
            foreach (IMsScanInfo scan in access.ScanInfoCollection.Values)
            {
                Assert.Null(scan.ProfileSpectrumAccess);
                // Peak spectra are now packed 12 bytes apart: scan 1 at offset 0, scan 2 at 12,
                // scan 3 at 24.
                Assert.Equal(12 * (scan.ScanId - 1), scan.PeakSpectrumAccess.ByteOffset);
            }

            // Restoring brings back both the original MSScan.bin and MSProfile.bin and removes
            // their backups.
            Assert.True(MsFileActions.RestoreOriginalFiles(dataFile, null));
            Assert.Equal(scans, File.ReadAllBytes(Path.Combine(acqData, "MSScan.bin")));
            Assert.True(File.Exists(Path.Combine(acqData, "MSProfile.bin")));
            Assert.Empty(Directory.GetFiles(acqData, "*[*"));
        }

        [Fact]
        public void RemovesBackupsAndRefusesWhatItCannotDo()
        {
            string dataFile = TestData.Copy("NonIms.d");
            string acqData = Path.Combine(dataFile, "AcqData");
            string message;
            Assert.Equal(MsFileModificationReadiness.NoActionNeeded,
                MsFileActions.TestReadinessForAction(dataFile, MsFileModificationActions.RemoveBackups, out message));
            File.Copy(Path.Combine(acqData, "MSScan.bin"), Path.Combine(acqData, "MSScan[1].bin"));
            // Any bracketed name counts as a backup, even index 3 with no [1] or [2].
            File.Copy(Path.Combine(acqData, "MSScan.bin"), Path.Combine(acqData, "MSPeak[3].bin"));
            Assert.Equal(MsFileModificationReadiness.ReadyForAction,
                MsFileActions.TestReadinessForAction(dataFile, MsFileModificationActions.RemoveBackups, out message));
            // Only the bracketed copies are deleted; the live MSScan.bin stays.
            Assert.True(MsFileActions.RemoveBackupFiles(dataFile, null));
            Assert.Empty(Directory.GetFiles(acqData, "*[*"));
            Assert.True(File.Exists(Path.Combine(acqData, "MSScan.bin")));

            // Profile spectra are not removed from IMS data, nor from a folder without peak spectra.
            Assert.Equal(MsFileModificationReadiness.NotPrepared,
                MsFileActions.TestReadinessForAction(TestData.Get("Sample.d"), MsFileModificationActions.RemoveProfile, out message));
            Assert.Contains("IMS", message);
            File.Delete(Path.Combine(acqData, "MSPeak.bin"));
            Assert.Equal(MsFileModificationReadiness.NotPrepared,
                MsFileActions.TestReadinessForAction(dataFile, MsFileModificationActions.RemoveProfile, out message));

            // Only a folder named .d with all its required files is taken.
            File.Delete(Path.Combine(acqData, "MSScan.xsd"));
            Assert.Equal(MsFileModificationReadiness.NotPrepared,
                MsFileActions.TestReadinessForAction(dataFile, MsFileModificationActions.RemoveBackups, out message));
            // The refusal message names the missing file.
            Assert.Contains("MSScan.xsd", message);
            // A folder that is no data folder gives false rather than an exception.
            Assert.False(MsFileActions.RemoveBackupFiles(TestData.NewFolder(), null));
        }
    }
}
