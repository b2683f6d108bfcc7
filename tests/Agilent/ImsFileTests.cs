/*
 * Tests IMS data access through BdaMsFileAccess: file-wide facts, one frame's information, the
 * mapping from a time range to frame numbers, and frame cycles. The sample holds four frames in
 * two cycles. The second test damages copies of the sample, patching bytes in IMSFrame.bin,
 * editing IMSFrameMeth.xml or deleting the calibration file. It checks that opening then fails
 * with a message naming the fault.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.MIDAC;
using Xunit;

namespace Tests.Agilent
{
    public class ImsFileTests
    {
        [Fact]
        public void OpensAnImsFileWithItsFramesAndCycles()
        {
            IBdaImsFileAccess access = BdaMsFileAccess.GetImsFileAccessor(TestData.Copy("Sample.d"));
            IImsFileInfo info = access.FileInfo;
            Assert.Equal(4, info.NumFrames);
            Assert.Equal(2, info.NumCycles);
            Assert.Equal("N2", info.DriftGas);
            Assert.True(info.HasHiLoFragData);
            Assert.True(info.AcquisitionIsComplete);

            // Asks for frame 2 alone; its TIC, start time and drift pressure are checked against
            // the sample.
            IImsFrameInfo frame = access.FrameInfo(new List<int> { 2 }, AbundanceMeasure.Sum, false);
            Assert.Equal(670, frame.Tic);
            // Compared to 12 decimal places, since the start time is a double.
            Assert.Equal(0.2, frame.AcqTimeRange.Min, 12);
            Assert.Equal(3.95, frame.DriftPressure);

            // Frame 2 is the only one in 0.15 to 0.25 min; its whole cycle adds frame 1.
            IDoubleRange times = new DoubleRange(0.15, 0.25, MidacUnits.Minutes);
            IIntRange frames = access.ExpandedFrameNumberRange(times, false);
            Assert.Equal(2, frames.Min);
            Assert.Equal(2, frames.Max);
            frames = access.ExpandedFrameNumberRange(times, true);
            Assert.Equal(1, frames.Min);
            Assert.Equal(2, frames.Max);

            int frameCount;
            // With null arguments every cycle is returned, and frameCount counts all frames across
            // them.
            List<IImsFrameCycleInfo> cycles = access.FrameCycleInfo(null, null, out frameCount);
            Assert.Equal(4, frameCount);
            Assert.Equal(2, cycles.Count);
            Assert.Equal(2, cycles[1].CycleNumber);
            // Cycle 2 holds frames 3 and 4.
            Assert.Equal(3, cycles[1].LownlyFragFrameNumber);
            Assert.Equal(4, cycles[1].HighFragFrameNumber);
            access.Close();
        }

        [Fact]
        public void RejectsFramesAndMethodsThatDoNotFit()
        {
            // Frame 1's method id (the record's second field, after the header) set to 9.
            string dataFile = WriteFrameField(2, 9);
            Assert.Contains("No IMS frame method for ID 9", Assert.Throws<Exception>(() => Open(dataFile)).Message);

            // Frame 1's id (the record's first field) set to frame 2's.
            dataFile = WriteFrameField(0, 2);
            // Duplicate frame ids are refused as an IOException while the file is read.
            Assert.Contains("ImsFrame record ID 2 is not unique", Assert.Throws<IOException>(() => Open(dataFile)).Message);

            dataFile = TestData.Copy("Sample.d");
            string methods = Path.Combine(dataFile, "AcqData", "IMSFrameMeth.xml");
            string text = File.ReadAllText(methods);
            // Only the last frame method's gas changes; 10 is the length of "<ImsGas>N2", so the
            // rest of the text resumes right after it.
            File.WriteAllText(methods, text.Substring(0, text.LastIndexOf("<ImsGas>N2")) + "<ImsGas>He" + text.Substring(text.LastIndexOf("<ImsGas>N2") + 10));
            Assert.Contains("Drift gas must be the same", Assert.Throws<Exception>(() => Open(dataFile)).Message);

            dataFile = TestData.Copy("Sample.d");
            File.Delete(Path.Combine(dataFile, "AcqData", "DefaultMassCal.xml"));
            // Without DefaultMassCal.xml the folder is no longer taken as IMS data.
            Assert.Contains("not a MassHunter IMS data file", Assert.Throws<Exception>(() => Open(dataFile)).Message);
        }

        /// <summary>
        /// Writes a two-byte value into the first frame record of a fresh copy, offset bytes past
        /// the file header; File.OpenWrite does not truncate, so all other bytes stay as they were.
        /// </summary>
        private static string WriteFrameField(int offset, short value)
        {
            string dataFile = TestData.Copy("Sample.d");
            using (FileStream frames = File.OpenWrite(Path.Combine(dataFile, "AcqData", "IMSFrame.bin")))
            {
                frames.Position = global::Agilent.MassSpectrometry.DataAnalysis.IMS.ImsFrameBinHeader.HEADER_SIZE + offset;
                frames.Write(BitConverter.GetBytes(value), 0, 2);
            }
            return dataFile;
        }

        /// <summary>
        /// Fails either when getting the accessor or when reading FileInfo; the tests accept both.
        /// </summary>
        private static void Open(string dataFile)
        {
            IBdaImsFileAccess access = BdaMsFileAccess.GetImsFileAccessor(dataFile);
            Assert.NotNull(access.FileInfo);
        }
    }
}
