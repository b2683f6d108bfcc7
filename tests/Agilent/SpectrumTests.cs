/*
 * Checks reading and writing of IMS frame data against spectra whose values are known. Slices and
 * chromatograms of the sample must equal sums of the spectra that Peak describes, and extract
 * details must combine the frames' ranges and modes. Spectra and acquisition files written into a
 * new folder must read back, and FrameData must build a frame's total spectrum, peaks and scan
 * records from drift bin spectra. Values turns a spectrum iterator into a plain array and checks
 * its bins, so each expected array also fixes where the spectrum starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Agilent.MassSpectrometry;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.IMS;
using Agilent.MassSpectrometry.MIDAC;
using Xunit;

namespace Tests.Agilent
{
    public class SpectrumTests
    {
        // Sample.d's spectra start at flight time bin 42 (21 ns); frame f's drift bin d spectrum is
        // 10, 40, 30 + 100 f + 10 (d - 2), 40, 10, and its total spectrum the sum of its two.
        private static int Peak(int frame, int driftBin)
        {
            // Peak(1, 2) = 130 and Peak(1, 3) = 140, so frame 1's total peaks at 270; frame 3
            // gives 330 and 340.
            return 30 + 100 * frame + 10 * (driftBin - 2);
        }

        [Fact]
        public void SlicesAndChromatogramsSumTheWrittenSpectra()
        {
            IBdaImsFileAccess access = BdaMsFileAccess.GetImsFileAccessor(TestData.Copy("Sample.d"));
            int[] histogram = null;

            // m/z by drift time over all frames: each drift bin's spectra summed bin by bin.
            IIms3DSlice mzByDrift = access.FourDSlice.Get3DSlice(ImsDimension.DriftTime, ImsDimension.Mass, null, AbundanceMeasure.Sum, null, ref histogram);
            // Drift bin 3 over four frames: the edge bins add four 10s and four 40s, giving 40 and
            // 160, and the middle bin adds 140 + 240 + 340 + 440.
            Assert.Equal(new[] { 40, 160, Peak(1, 3) + Peak(2, 3) + Peak(3, 3) + Peak(4, 3), 160, 40 }, Values(mzByDrift.SpecIterator(3), 42));

            // Drift time by retention time over m/z 104 to 116 (bins 43 to 45): each spectrum's sum there.
            IIms3DSlice driftByTime = access.FourDSlice.Get3DSlice(ImsDimension.AcqTime, ImsDimension.DriftTime,
                new DoubleRange(104, 116, MidacUnits.MassToCharge), AbundanceMeasure.Sum, null, ref histogram);
            // One x bin per frame; SpecIterator(2) is the third, frame 3, and its y bins are drift
            // bins 2 and 3, e.g. 40 + 330 + 40 = 410 for bin 2.
            Assert.Equal(4, driftByTime.XBinCount);
            Assert.Equal(new[] { 80 + Peak(3, 2), 80 + Peak(3, 3) }, Values(driftByTime.SpecIterator(2), 2));

            // The chromatogram of m/z 109 to 111 (bin 44) takes the frames' total spectra, low and
            // high fragmentation frames apart.
            IIms2DSlice chromatogram = access.FourDSlice.Get2DSlice(new DoubleRange(0, 1, MidacUnits.Minutes),
                new DoubleRange(109, 111, MidacUnits.MassToCharge), null, InstrumentCurveType.None, AbundanceMeasure.Sum, null, ref histogram);
            // Frames 1 and 3 fill XArray and YArray, frames 2 and 4 the HighFrag arrays; frame 1
            // gives 130 + 140 = 270.
            Assert.Equal(new double[] { 1, 3 }, chromatogram.XArray);
            Assert.Equal(new float[] { Peak(1, 2) + Peak(1, 3), Peak(3, 2) + Peak(3, 3) }, chromatogram.YArray);
            Assert.Equal(new double[] { 2, 4 }, chromatogram.XArrayHighFrag);
            Assert.Equal(new float[] { Peak(2, 2) + Peak(2, 3), Peak(4, 2) + Peak(4, 3) }, chromatogram.YArrayHighFrag);

            // Drift bin 2 alone takes that spectrum's TIC, 100 + its peak.
            chromatogram = access.FourDSlice.Get2DSlice(new DoubleRange(0, 1, MidacUnits.Minutes),
                new DoubleRange(2, 2, MidacUnits.DriftBinIndex), null, InstrumentCurveType.None, AbundanceMeasure.Sum, null, ref histogram);
            // Frame 1 gives 10 + 40 + 130 + 40 + 10 = 230.
            Assert.Equal(new float[] { 100 + Peak(1, 2), 100 + Peak(3, 2) }, chromatogram.YArray);

            // The details of frames 1 and 2, drift bins 2 and 3 (0.5 ms each).
            IMidacMsDetails details = (IMidacMsDetails)access.TfsSpecDetails(new[] { 1, 2 }, AbundanceMeasure.Sum);
            access.FillExtractDetails(new[] { 1, 2 }, 2, 3, access.FileInfo.FileUnitConverter, AbundanceMeasure.Sum, AbundanceMeasure.Sum, ref details);
            // Two frames times two drift bins make 4 spectra.
            Assert.Equal(4, ((IExtractDetailsMsSpec)details).NumCombinedSpectra);
            Assert.Equal(1.5, details.DriftTimeRanges[0].Max, 9);
            Assert.Equal(0.2, details.AcqTimeRanges[0].Max, 9);
            // Frame 1 is low and frame 2 high fragmentation, so the class is Mixed, while both
            // methods say EI.
            Assert.Equal(20, details.FragmentationEnergyRange.Max);
            Assert.Equal(FragmentationClass.Mixed, details.FragmentationClass);
            Assert.Equal(Ionization.EI, details.IonizationMode);
            access.Close();

            // With frame 2's method set to ESI the two frames' ionization is mixed.
            string dataFile = TestData.Copy("Sample.d");
            string methods = Path.Combine(dataFile, "AcqData", "IMSFrameMeth.xml");
            string text = File.ReadAllText(methods);
            // LastIndexOf takes the last "<IonizationMode>2" as frame 2's; 17 is that text's
            // length, so the rest of the file follows the new value unchanged.
            int frame2Mode = text.LastIndexOf("<IonizationMode>2");
            File.WriteAllText(methods, text.Substring(0, frame2Mode) + "<IonizationMode>64" + text.Substring(frame2Mode + 17));
            access = BdaMsFileAccess.GetImsFileAccessor(dataFile);
            access.FillExtractDetails(new[] { 1, 2 }, 2, 3, access.FileInfo.FileUnitConverter, AbundanceMeasure.Sum, AbundanceMeasure.Sum, ref details);
            Assert.Equal(Ionization.Mixed, details.IonizationMode);
            access.Close();

            // Scaled adds weigh the first spectrum as they weigh the next: half of each, summed.
            RlzAccumulator weighted = new RlzAccumulator(AbundanceMeasure.Sum);
            // Each add carries half weight, so twice 40, 160, 40 gives 20 + 20, 80 + 80, 20 + 20;
            // an unscaled first add would give 60, 240, 60.
            weighted.ScaleAndAdd(new RlzIntIterator(2, 42, new[] { RlzIntIterator.HeaderMark | 3, 0, 40, 160, 40 }), 0.5);
            weighted.ScaleAndAdd(new RlzIntIterator(2, 42, new[] { RlzIntIterator.HeaderMark | 3, 0, 40, 160, 40 }), 0.5);
            Assert.Equal(new[] { 40, 160, 40 }, Values(weighted.Result, 42));
        }

        [Fact]
        public void WritesSpectraAndAcquisitionFilesThatReadBack()
        {
            // A new data folder with the sample's files, less those the writers make.
            string dataFile = Path.Combine(TestData.NewFolder(), "Written.d");
            IBdaMsWriteUtils writer = new BdaMsWriteUtils();
            // The copies below go into the AcqData folder that CreateDataFile makes.
            writer.CreateDataFile(dataFile);
            string sample = Path.Combine(TestData.Get("Sample.d"), "AcqData");
            foreach (string file in Directory.GetFiles(sample))
            {
                File.Copy(file, Path.Combine(dataFile, "AcqData", Path.GetFileName(file)));
            }
            // Deleting these copies means the files read back later are the ones the writers below
            // make.
            File.Delete(Path.Combine(dataFile, "AcqData", "MSTS.xml"));
            File.Delete(Path.Combine(dataFile, "AcqData", "DefaultMassCal.xml"));

            IMsScanInfoAccess scans = BdaMsFileAccess.GetMsScanInfoAccessor(TestData.Copy("Sample.d"));
            scans.ReadFiles();
            ITofCal calibration = scans.FrameTofMassCalInfo(1).DefaultTofCal;
            // The first argument is the folder of the library's assembly; the call returns 1 here.
            Assert.Equal(1, writer.WriteTofDefaultCalibration(Path.GetDirectoryName(typeof(BdaMsWriteUtils).Assembly.Location), dataFile, calibration));
            IBdaTimeSegment segment = new BdaTimeSegment();
            segment.ID = 1;
            segment.EndTime = 0.5;
            segment.NumberOfScans = 4;
            segment.FixedCycleLength = true;
            IBdaTimeSegmentCollection segments = new BdaTimeSegmentCollection();
            segments.TimeSegments = new[] { segment };
            writer.WriteTimeSegmentFile(dataFile, segments);

            // Each scan's spectrum, new abundances in the same layout, where its scan record points.
            IMsSpectrumFmt format = ((IMsScanInfoAccessInternal)scans).MsScanBinHeader.SpectrumFormats[1];
            using (BinaryWriter profile = new BinaryWriter(File.Create(Path.Combine(dataFile, "AcqData", "MSProfile.bin"))))
            {
                // Offset 0 is no spectrum.
                profile.Write(new byte[16]);
                foreach (IMsScanInfo scan in scans.ScanInfoCollection.Values)
                {
                    int byteCount, pointCount, uncompressedByteCount;
                    // The x array is 21 ns (bin 42) and 0.5 ns a bin; Written gives five
                    // abundances 1, 2, 3 × scan ID, 2, 1.
                    long offset = writer.WriteProfileScanData(profile, new Array[] { new[] { 21.0, 0.5 }, Written(scan.ScanId) }, format,
                        out byteCount, out pointCount, out uncompressedByteCount);
                    // Offsets and byte counts must match the sample's scan records, since the scan
                    // file copied from the sample is what points readers at these spectra.
                    Assert.Equal(scan.ProfileSpectrumAccess.ByteOffset, offset);
                    Assert.Equal(scan.ProfileSpectrumAccess.ByteCount, byteCount);
                    Assert.Equal(5, pointCount);
                }
            }

            IBdaImsFileAccess access = BdaMsFileAccess.GetImsFileAccessor(dataFile);
            Assert.True(access.FileInfo.HasHiLoFragData);
            double mz = 44;
            // Flight time bin 44 is m/z 109.914256, the bin the chromatogram range 109 to 111
            // picks above.
            access.FileInfo.FileUnitConverter.Convert(MidacUnits.FlightTimeBinIndex, MidacUnits.MassToCharge, ref mz);
            Assert.Equal(109.914256, mz, 9);
            int[] histogram = null;
            // Frame 2 is scan 4 (total), 5 and 6 (drift bins 2 and 3).
            IIms3DSlice frame2 = access.FourDSlice.Get3DSlice(ImsDimension.DriftTime, ImsDimension.Mass,
                new DoubleRange(0.15, 0.25, MidacUnits.Minutes), AbundanceMeasure.Sum, null, ref histogram);
            Assert.Equal(Written(5), Values(frame2.SpecIterator(2), 42));
            Assert.Equal(Written(6), Values(frame2.SpecIterator(3), 42));
            // Over acquisition time, x bin 1 is frame 2, whose total spectrum is scan 4.
            IIms3DSlice totals = access.FourDSlice.Get3DSlice(ImsDimension.AcqTime, ImsDimension.Mass, null, AbundanceMeasure.Sum, null, ref histogram);
            Assert.Equal(Written(4), Values(totals.SpecIterator(1), 42));
            access.Close();
        }

        private static int[] Written(int scanId)
        {
            return new[] { 1, 2, 3 * scanId, 2, 1 };
        }

        [Fact]
        public void FrameDataFindsThePeaksOfItsSpectra()
        {
            IMsScanInfoAccess scans = BdaMsFileAccess.GetMsScanInfoAccessor(TestData.Copy("Sample.d"));
            scans.ReadFiles();
            FrameData frame = new FrameData(true);
            frame.FrameMethod = ((IMsScanInfoAccessInternal)scans).FrameMethXmlData[1];
            frame.FrameId = 1;
            // Spectra from bin 0 (the method's first): both peak at bin 44, one more each at 60 and 70.
            int[] driftBin2 = new int[61];
            driftBin2[43] = 40; driftBin2[44] = 130; driftBin2[45] = 40; driftBin2[60] = 50;
            int[] driftBin3 = new int[71];
            driftBin3[43] = 40; driftBin3[44] = 140; driftBin3[45] = 40; driftBin3[70] = 30;
            // Drift bin 3 is added before 2, yet the records below come out in drift bin order; a
            // second spectrum for drift bin 2 throws.
            frame.AddSpectrum(3, driftBin3);
            frame.AddSpectrum(2, driftBin2);
            Assert.Throws<Exception>(() => frame.AddSpectrum(2, driftBin2));
            int nextScanId = 7;
            // The total takes scan 7, drift bins 2 and 3 take 8 and 9, and nextScanId comes back
            // as 10.
            frame.FinalizeForStorage(true, ref nextScanId, -1, scans.FrameTofMassCalInfo(1).DefaultTofCal);

            // The total spectrum comes first, then the drift bins in order.
            Assert.Equal(10, nextScanId);
            ImsFrameScanRec total = frame.TfsScanRecord;
            Assert.Equal(7, total.ScanId);
            // TIC 510 = 260 from drift bin 2 (40 + 130 + 40 + 50) plus 250 from drift bin 3 (40 +
            // 140 + 40 + 30); the base peak is 130 + 140 = 270 at bin 44.
            Assert.Equal(510, total.Tic);
            Assert.Equal(270, total.TfsBasePeakAbund);
            Assert.Equal(109.914256, total.TfsBasePeakMz, 9);
            // Its peaks, in ns (0.5 ns a bin), are the maxima of the summed spectrum.
            List<Array> peaks = frame.CentroidTfsSpecArrays;
            // Bins 44, 60 and 70 at 0.5 ns give 22, 30 and 35 ns; bins 43 and 45 make no peaks of
            // their own.
            Assert.Equal(new double[] { 22, 30, 35 }, peaks[0]);
            Assert.Equal(new float[] { 270, 50, 30 }, peaks[1]);
            // Index 0 is drift bin 2, scan 8, with its own base at bin 44.
            ImsFrameScanRec first = frame.FrameSpecScanRec(0);
            Assert.Equal(8, first.ScanId);
            Assert.Equal(2, first.ImsDriftBin);
            Assert.Equal(44, first.BaseMsBin);
            Assert.Equal(130, first.BaseAbund);
            // Drift bin 3's highest point, 140, beats drift bin 2's 130, so it is the frame's
            // base; the frame TIC equals the total's.
            Assert.Equal(3, frame.FrameBinRecord.FrameBaseDriftBin);
            Assert.Equal(140, frame.FrameBinRecord.FrameBaseAbund);
            Assert.Equal(510, frame.FrameBinRecord.FrameTic);
        }

        private static int[] Values(IRlzArrayIterator spectrum, int firstBin)
        {
            List<int> values = new List<int>();
            int bin, abundance;
            // Reset lets an iterator that was read before start over; each bin must follow the
            // last with no gap from firstBin, so another start or a gap fails.
            spectrum.Reset();
            while (spectrum.Next(out bin, out abundance))
            {
                Assert.Equal(firstBin + values.Count, bin);
                values.Add(abundance);
            }
            return values.ToArray();
        }
    }
}
