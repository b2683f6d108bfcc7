using System;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.MIDAC;
using Xunit;

namespace Tests.Agilent
{
    public class ScanTests
    {
        [Fact]
        public void ListsTheScansOfImsAndNonImsData()
        {
            // Copies, since a reader locks Contents.xml, and other tests copy the sample meanwhile.
            IMsScanInfoAccess ims = BdaMsFileAccess.GetMsScanInfoAccessor(TestData.Copy("Sample.d"));
            ims.ReadFiles();
            Assert.True(ims.HasImsFrames);
            Assert.True(ims.AcquisitionIsComplete);
            Assert.True(ims.HasFixedCycleData);
            IMsScanInfoCollection scans = ims.ScanInfoCollection;
            Assert.Equal(12, scans.Count);
            // Scan 4 is frame 2's total spectrum, scan 6 its spectrum of drift bin 3 (4 in the file).
            IMsScanInfo total = scans[4];
            Assert.Equal(4, total.ScanId);
            Assert.False(total.IsFrameScan);
            Assert.Equal(0.2, total.AcqTime, 12);
            Assert.Equal(670, total.Tic);
            Assert.Equal(109.914256, total.BasePeakMz, 9);
            IMsScanInfo drift = scans[6];
            Assert.True(drift.IsFrameScan);
            Assert.Equal(3, drift.DriftBin);
            Assert.Equal(0.2, drift.AcqTime, 12);
            Assert.Equal(340, drift.Tic);
            Assert.Equal(44, drift.BaseMsBin);

            // Flight time bin 44 is 44 * 0.5 = 22 ns; the traditional step gives sqrt(m/z) = 0.5 * (22 - 2)
            // = 10, the polynomial step adds 0.001 * 22^2 = 0.484: m/z = 10.484^2.
            double value = 44;
            Assert.True(ims.FileUnitConverter.Convert(MidacUnits.FlightTimeBinIndex, MidacUnits.MassToCharge, ref value));
            Assert.Equal(109.914256, value, 9);
            Assert.True(ims.FileUnitConverter.Convert(MidacUnits.MassToCharge, MidacUnits.FlightTimeBinIndex, ref value));
            Assert.Equal(44, value, 9);

            // Asking for the cycle kind first reads the time segments before the scans.
            IMsScanInfoAccess nonIms = BdaMsFileAccess.GetMsScanInfoAccessor(TestData.Copy("NonIms.d"));
            Assert.False(nonIms.HasFixedCycleData);
            nonIms.ReadFiles();
            Assert.False(nonIms.HasImsFrames);
            scans = nonIms.ScanInfoCollection;
            Assert.Equal(new[] { 1, 2, 3 }, scans.Keys);
            Assert.Equal(2, scans[2].ScanId);
            Assert.Equal(0.2, scans[2].AcqTime, 12);
            Assert.Equal(2000, scans[2].Tic);
            Assert.Equal(100, scans[2].BasePeakMz, 9);
            Assert.Equal(MSLevel.MS, scans[2].MsLevel);
        }

        [Fact]
        public void RejectsScanFilesThatDoNotFit()
        {
            // The time segments count more scans than MSScan.bin holds: the non-IMS read fails.
            string nonIms = TestData.Copy("NonIms.d");
            Replace(nonIms, "MSTS.xml", "<NumOfScans>3<", "<NumOfScans>4<");
            Assert.Contains("only read 3", Assert.Throws<Exception>(() => Read(nonIms)).Message);

            // Once the acquisition has ended, every time segment gives its number of scans.
            string ims = TestData.Copy("Sample.d");
            Replace(ims, "MSTS.xml", "<NumOfScans>4</NumOfScans>", "");
            Assert.Throws<InvalidDataException>(() => Read(ims));

            ims = TestData.Copy("Sample.d");
            Replace(ims, "MSScan.xsd", "<xs:element name=\"ScanID\" type=\"xs:int\"/>", "");
            Assert.Contains("ScanID", Assert.Throws<InvalidDataException>(() => Read(ims)).Message);

            // IMS scans are schema version 3 only.
            ims = TestData.Copy("Sample.d");
            Replace(ims, "MSScan.xsd", "version=\"3.0\"", "version=\"2.0\"");
            Assert.Contains("version 3", Assert.Throws<Exception>(() => Read(ims)).Message);
        }

        private static IMsScanInfoAccess Read(string dataFile)
        {
            IMsScanInfoAccess access = BdaMsFileAccess.GetMsScanInfoAccessor(dataFile);
            access.ReadFiles();
            return access;
        }

        internal static void Replace(string dataFile, string fileName, string oldText, string newText)
        {
            string path = Path.Combine(dataFile, "AcqData", fileName);
            string text = File.ReadAllText(path);
            Assert.Contains(oldText, text);
            File.WriteAllText(path, text.Replace(oldText, newText));
        }
    }
}
