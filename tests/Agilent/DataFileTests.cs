/*
 * Tests how BdaMsFileAccess tells MassHunter data folders and IMS data folders apart, and which
 * paths it rejects. Removing single files from a copy shows which files each check needs.
 */
using System;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;
using Xunit;

namespace Tests.Agilent
{
    public class DataFileTests
    {
        [Fact]
        public void TellsMassHunterAndImsDataFolders()
        {
            string ims = TestData.Get("Sample.d");
            string nonIms = TestData.Get("NonIms.d");
            Assert.True(BdaMsFileAccess.FileIsAMassHunterFile(ims));
            Assert.True(BdaMsFileAccess.FileIsAMassHunterImsFile(ims));
            Assert.True(BdaMsFileAccess.FileIsAMassHunterFile(nonIms));
            Assert.False(BdaMsFileAccess.FileIsAMassHunterImsFile(nonIms));
            Assert.Throws<InvalidOperationException>(() => BdaMsFileAccess.GetImsFileAccessor(nonIms));
        }

        [Fact]
        public void RejectsPathsThatAreNoDataFolders()
        {
            // An empty path gives exactly ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => BdaMsFileAccess.FileIsAMassHunterFile(""));
            string missing = Path.Combine(TestData.NewFolder(), "Missing.d");
            Assert.Contains("does not exist", Assert.Throws<Exception>(() => BdaMsFileAccess.FileIsAMassHunterImsFile(missing)).Message);
            // A file inside a data folder is not itself a data folder.
            Assert.False(BdaMsFileAccess.FileIsAMassHunterFile(Path.Combine(TestData.Get("Sample.d"), "AcqData", "MSTS.xml")));

            string copy = TestData.Copy("Sample.d");
            // Without IMSFrame.xsd the folder is still MassHunter data but no longer IMS data.
            File.Delete(Path.Combine(copy, "AcqData", "IMSFrame.xsd"));
            Assert.True(BdaMsFileAccess.FileIsAMassHunterFile(copy));
            Assert.False(BdaMsFileAccess.FileIsAMassHunterImsFile(copy));
            File.Delete(Path.Combine(copy, "AcqData", "MSScan.bin"));
            Assert.False(BdaMsFileAccess.FileIsAMassHunterFile(copy));
            // Once MSScan.bin is gone, the scan accessor refuses the folder as well.
            Assert.Throws<InvalidOperationException>(() => BdaMsFileAccess.GetMsScanInfoAccessor(copy));
        }
    }
}
