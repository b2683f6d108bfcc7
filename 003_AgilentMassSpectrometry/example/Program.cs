/*
 * A console tool that prints what the MassHunter library reads from one data folder and can write
 * a copy of its IMS data. Main checks the arguments and calls each printer in a fixed order. Each
 * printer opens its own reader from the path, so no state passes between them; the printers that
 * need IMS data return early without printing when the folder has none. When a second path is
 * given and the folder holds IMS data, WriteCopy writes a new folder with the library's writers
 * and then reads it back to compare one spectrum with the original's.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Agilent.MassSpectrometry;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.IMS;
using Agilent.MassSpectrometry.MIDAC;

namespace AgilentMassSpectrometryExample
{
    /// <summary>
    /// Prints what the library reads from a MassHunter data folder (.d).
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // One or two arguments are accepted; any other count prints the usage line and exits
            // with code 2.
            if (args.Length < 1 || args.Length > 2)
            {
                Console.Error.WriteLine("usage: AgilentMassSpectrometryExample <data folder .d> [<new data folder .d> to write a copy of IMS data into]");
                return 2;
            }
            string dataFile = args[0];
            Console.WriteLine("Data file: " + dataFile);
            Console.WriteLine("MassHunter data: " + BdaMsFileAccess.FileIsAMassHunterFile(dataFile)
                + ", IMS data: " + BdaMsFileAccess.FileIsAMassHunterImsFile(dataFile));
            PrintContents(dataFile);
            PrintCcsCalibration(dataFile);
            PrintTimeShift(dataFile);
            PrintFileActions(dataFile);
            PrintScans(dataFile);
            PrintFrames(dataFile);
            PrintSpectraAndSlices(dataFile);
            // The copy is written only when a second path was given and the source holds IMS data;
            // otherwise the tool exits with 0 after printing.
            if (args.Length == 2 && BdaMsFileAccess.FileIsAMassHunterImsFile(dataFile))
            {
                WriteCopy(dataFile, args[1]);
            }
            return 0;
        }

        private static void PrintContents(string dataFile)
        {
            ContentsXmlReader contents = new ContentsXmlReader(dataFile);
            // Taking the lock only tests that no other program holds Contents.xml; it is released
            // again before anything is printed.
            if (!contents.AcquireLock())
            {
                Console.WriteLine("Contents.xml: locked by another program");
                return;
            }
            contents.ReleaseLock();
            // The status enum is printed as its number, with the meaning of each number spelled
            // out beside it.
            Console.WriteLine("Acquisition status: " + (int)contents.AcqStatus + " (0 = Init, 1 = Start, 2 = End)");
            // The acquisition time is shown in UTC with the invariant culture, so the output does
            // not change with the machine's time zone or language.
            string acquired = contents.AcqDateTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss 'UTC'", CultureInfo.InvariantCulture);
            // NULL_TIME_SPAN marks a file that stores no local offset, and then no offset is
            // appended.
            if (contents.AcqDateTimeOffset != BaseUtilities.NULL_TIME_SPAN)
            {
                acquired += " (local offset " + contents.AcqDateTimeOffset.ToString() + ")";
            }
            Console.WriteLine("Acquired: " + acquired);
            Console.WriteLine("Instrument: " + contents.InstrumentName + ", locked mode: " + contents.LockedMode);
            Console.WriteLine("Software version: " + contents.AcqSoftwareVersion);
            Console.WriteLine("Measurement: " + contents.MeasurementType + ", separation: " + contents.SeparationTechnique);
        }

        private static void PrintCcsCalibration(string dataFile)
        {
            IImsCcsCalIo ccs = new ImsCcsCalIo();
            ccs.Initialize(dataFile);
            // The note is appended when the data file has its own MultiFieldCal override.
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Drift pressure factor: {0}{1}", ccs.PressureFactor,
                ccs.FileOverrideExists(ImsCcsCalType.MultiFieldCal) ? " (set for this data file)" : string.Empty));
            // Files without single-field CCS information print "none" and skip the TFix, beta and
            // drift gas line.
            if (!ccs.HasSingleFieldCcsInformation)
            {
                Console.WriteLine("CCS calibration: none");
                return;
            }
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "CCS calibration: TFix {0}, beta {1}, drift gas mass {2}",
                ccs.TFix, ccs.Beta, ccs.DriftGasMass));
        }

        private static void PrintTimeShift(string dataFile)
        {
            if (!BDATimeShiftUtils.FileHasTimeShiftData(dataFile, true))
            {
                Console.WriteLine("Time shift model: none");
                return;
            }
            // The model is read through the IBDATimeShiftIO interface of a TimeShiftIO opened on
            // the same folder.
            ITimeShiftModelParameters model = ((IBDATimeShiftIO)new TimeShiftIO(dataFile)).TimeShiftModelParameters;
            double minimum, maximum;
            // The modeled range comes back through the two out parameters, in minutes as the
            // printed line labels it.
            model.GetModeledTimeRange(out minimum, out maximum);
            List<string> coefficients = new List<string>();
            foreach (double coefficient in model.Coefficients)
            {
                coefficients.Add(coefficient.ToString(CultureInfo.InvariantCulture));
            }
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Time shift model: {0} over {1} to {2} min, coefficients {3}",
                model.ModelType, minimum, maximum, string.Join(", ", coefficients)));
        }

        private static void PrintFileActions(string dataFile)
        {
            // Each of the three modification actions is tested in turn; a null message adds
            // nothing after the readiness value.
            foreach (MsFileModificationActions action in new[] { MsFileModificationActions.RemoveBackups,
                MsFileModificationActions.RestoreOriginal, MsFileModificationActions.RemoveProfile })
            {
                string message;
                MsFileModificationReadiness readiness = MsFileActions.TestReadinessForAction(dataFile, action, out message);
                Console.WriteLine("File action " + action + ": " + readiness + (message == null ? string.Empty : " (" + message + ")"));
            }
        }

        private static void PrintScans(string dataFile)
        {
            // A folder that is not MassHunter data prints no scan lines at all.
            if (!BdaMsFileAccess.FileIsAMassHunterFile(dataFile))
            {
                return;
            }
            IMsScanInfoAccess scanAccess = BdaMsFileAccess.GetMsScanInfoAccessor(dataFile);
            // ReadFiles is called before ScanInfoCollection and the other accessor properties are
            // used, here and in each method below that takes a scan accessor.
            scanAccess.ReadFiles();
            IMsScanInfoCollection scans = scanAccess.ScanInfoCollection;
            Console.WriteLine(string.Format("Scans: {0} (IMS frames: {1}, acquisition complete: {2})",
                scans.Count, scanAccess.HasImsFrames, scanAccess.AcquisitionIsComplete));
            foreach (KeyValuePair<int, IMsScanInfo> scan in scans)
            {
                IMsScanInfo info = scan.Value;
                // A drift bin scan (IMS) knows its base peak's flight time bin only.
                string basePeak = info.IsFrameScan ? "flight time bin " + info.BaseMsBin : "m/z " + info.BasePeakMz.ToString(CultureInfo.InvariantCulture);
                // Without IMS frames nothing is added; a frame scan shows its drift bin; any other
                // scan in an IMS file is labelled as the frame total.
                string driftBin = !scanAccess.HasImsFrames ? string.Empty : info.IsFrameScan ? ", drift bin " + info.DriftBin : ", frame total";
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  scan {0}: id {1}, {2} min{3}, TIC {4}, base peak {5}",
                    scan.Key, info.ScanId, info.AcqTime, driftBin, info.Tic, basePeak));
            }
            if (!scanAccess.HasImsFrames)
            {
                return;
            }
            // The file's unit converter is built from its frame methods.
            double mz = 44;
            // Convert changes mz in place through ref, so after the call the 44 it held is
            // replaced by the matching m/z.
            scanAccess.FileUnitConverter.Convert(MidacUnits.FlightTimeBinIndex, MidacUnits.MassToCharge, ref mz);
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Flight time bin 44 is m/z {0}", mz));
        }

        private static void PrintFrames(string dataFile)
        {
            if (!BdaMsFileAccess.FileIsAMassHunterImsFile(dataFile))
            {
                return;
            }
            IBdaImsFileAccess imsAccess = BdaMsFileAccess.GetImsFileAccessor(dataFile);
            IImsFileInfo fileInfo = imsAccess.FileInfo;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Frames: {0}, cycles {1}, drift gas {2}, flight time bins up to {3}",
                fileInfo.NumFrames, fileInfo.NumCycles, fileInfo.DriftGas, fileInfo.MaxFlightTimeBin));
            // The true argument asks for the range to be widened to whole cycles, which is what
            // the printed label says.
            IIntRange frames = imsAccess.ExpandedFrameNumberRange(new DoubleRange(0.15, 0.25, MidacUnits.Minutes), true);
            Console.WriteLine(string.Format("Frames from 0.15 to 0.25 min, whole cycles: {0} to {1}", frames.Min, frames.Max));
            // Frame numbers run from 1 up to and including NumFrames.
            for (int frameNumber = 1; frameNumber <= fileInfo.NumFrames; frameNumber++)
            {
                // FrameInfo takes a list of frame numbers; a list with one number gives the values
                // of that single frame.
                IImsFrameInfo frame = imsAccess.FrameInfo(new List<int> { frameNumber }, AbundanceMeasure.Sum, false);
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  frame {0}: {1} min, TIC {2}, drift pressure {3} Torr, drift time up to {4} ms",
                    frameNumber, frame.AcqTimeRange.Min, frame.Tic, frame.DriftPressure, frame.DriftTimeRange.Max));
            }
            int cycleFrames;
            // Null for both filters asks for the cycles of all frames.
            List<IImsFrameCycleInfo> cycles = imsAccess.FrameCycleInfo(null, null, out cycleFrames);
            // A null result means the file has no low and high fragmentation frame pairs.
            if (cycles == null)
            {
                Console.WriteLine("Frame cycles: none (no low and high fragmentation frame pairs)");
            }
            else
            {
                foreach (IImsFrameCycleInfo cycle in cycles)
                {
                    Console.WriteLine(string.Format("  cycle {0}: low fragmentation frame {1}, high fragmentation frame {2}",
                        cycle.CycleNumber, cycle.LownlyFragFrameNumber, cycle.HighFragFrameNumber));
                }
            }
            imsAccess.Close();
        }

        private static void PrintSpectraAndSlices(string dataFile)
        {
            if (!BdaMsFileAccess.FileIsAMassHunterImsFile(dataFile))
            {
                return;
            }
            IBdaImsFileAccess imsAccess = BdaMsFileAccess.GetImsFileAccessor(dataFile);
            IImsUnitConverter converter = imsAccess.FileInfo.FileUnitConverter;
            IIms4DSlice slices = imsAccess.FourDSlice;
            // The histogram starts as null and is passed by ref to every slice call in this
            // method, so one array serves them all.
            int[] histogram = null;

            // Frame 1's m/z by drift time slice holds one spectrum per drift bin; FrameData builds
            // the frame again from them, as an acquisition stores it, and finds its peaks.
            IMsScanInfoAccessInternal scanAccess = (IMsScanInfoAccessInternal)BdaMsFileAccess.GetMsScanInfoAccessor(dataFile);
            scanAccess.ReadFiles();
            // The frame number 1 is mapped to its frame id before its frame method is looked up.
            IImsFrameMethod method = scanAccess.FrameBinData[scanAccess.FrameBinData.FrameIdFromFrameNumber(1)].FrameMethod;
            FrameData frame = new FrameData(true);
            frame.FrameMethod = method;
            frame.FrameId = 1;
            // Frame 1's acquisition time range is used as the time filter, so the slice below
            // holds frame 1's data only.
            IDoubleRange frameTime = imsAccess.FrameInfo(new List<int> { 1 }, AbundanceMeasure.Sum, false).AcqTimeRange;
            // X is drift time and Y is mass, so each X bin is one drift bin's spectrum over flight
            // time bins.
            IIms3DSlice mzByDrift = slices.Get3DSlice(ImsDimension.DriftTime, ImsDimension.Mass, frameTime, AbundanceMeasure.Sum, null, ref histogram);
            bool printed = false;
            for (int driftBin = 0; driftBin < mzByDrift.XBinCount; driftBin++)
            {
                IRlzArrayIterator spectrum = mzByDrift.SpecIterator(driftBin);
                // Drift bins that give no iterator are skipped, so neither the printout nor the
                // rebuilt frame gets a spectrum for them.
                if (spectrum == null)
                {
                    continue;
                }
                // The array has a slot for each flight time bin from MinMsBin to MaxMsBin
                // inclusive; with 10 and 19 it has 10 slots, and bin 12 goes to index 2.
                int[] abundances = new int[method.MaxMsBin - method.MinMsBin + 1];
                List<string> points = new List<string>();
                int bin, abundance;
                spectrum.Reset();
                while (spectrum.Next(out bin, out abundance))
                {
                    abundances[bin - method.MinMsBin] = abundance;
                    double mz = bin;
                    // The m/z is worked out only for the printout; the abundances stay indexed by
                    // flight time bin.
                    converter.Convert(MidacUnits.FlightTimeBinIndex, MidacUnits.MassToCharge, ref mz);
                    points.Add(string.Format(CultureInfo.InvariantCulture, "{0:0.####} {1}", mz, abundance));
                }
                // Each drift bin's full-length abundance array is added under its drift bin
                // number, cast to short.
                frame.AddSpectrum((short)driftBin, abundances);
                // Only the first drift bin that has a spectrum is printed, to keep the output
                // short.
                if (!printed)
                {
                    Console.WriteLine("Spectrum of frame 1, drift bin " + driftBin + " (m/z abundance): " + string.Join(", ", points));
                    printed = true;
                }
            }
            // nextScanId goes in by ref, so FinalizeForStorage can move it past the scan ids it
            // hands out.
            int nextScanId = 1;
            ITofCal calibration = scanAccess.FrameTofMassCalInfo(1).DefaultTofCal;
            frame.FinalizeForStorage(true, ref nextScanId, -1, calibration);
            // Element 0 holds the centroid peak times as doubles and element 1 their heights as
            // floats, matching by index.
            double[] peakTimes = (double[])frame.CentroidTfsSpecArrays[0];
            float[] peakHeights = (float[])frame.CentroidTfsSpecArrays[1];
            List<string> peaks = new List<string>();
            for (int i = 0; i < peakTimes.Length; i++)
            {
                // Each peak time in ns is turned into m/z with the same default TOF calibration
                // that was given to FinalizeForStorage.
                peaks.Add(string.Format(CultureInfo.InvariantCulture, "{0} ns (m/z {1:0.####}) {2}", peakTimes[i], calibration.TimeToMass(peakTimes[i]), peakHeights[i]));
            }
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Frame 1 built again with FrameData: {0} drift spectra, TIC {1}, peaks {2}",
                frame.FrameSpectrumCount, frame.TfsScanRecord.Tic, string.Join(", ", peaks)));

            // Drift time by retention time, all m/z: one row per frame.
            IIms3DSlice driftByTime = slices.Get3DSlice(ImsDimension.AcqTime, ImsDimension.DriftTime, null, AbundanceMeasure.Sum, null, ref histogram);
            Console.WriteLine("Drift time by retention time slice:");
            for (int frameIndex = 0; frameIndex < driftByTime.XBinCount; frameIndex++)
            {
                List<string> driftBins = new List<string>();
                IRlzArrayIterator row = driftByTime.SpecIterator(frameIndex);
                int driftBin, abundance;
                row.Reset();
                while (row.Next(out driftBin, out abundance))
                {
                    driftBins.Add("drift bin " + driftBin + " " + abundance);
                }
                // X bins count from 0, so frameIndex + 1 is printed as the frame number.
                Console.WriteLine("  frame " + (frameIndex + 1) + ": " + string.Join(", ", driftBins));
            }

            // The chromatogram spans the file's whole acquisition time; high fragmentation points
            // are printed only when XArrayHighFrag is not null.
            IIms2DSlice chromatogram = slices.Get2DSlice(imsAccess.FileInfo.AcqTimeRange, null, null, InstrumentCurveType.None, AbundanceMeasure.Sum, null, ref histogram);
            Console.WriteLine("Chromatogram (total ion current): low fragmentation " + Points(chromatogram.XArray, chromatogram.YArray, converter)
                + (chromatogram.XArrayHighFrag == null ? string.Empty : "; high fragmentation " + Points(chromatogram.XArrayHighFrag, chromatogram.YArrayHighFrag, converter)));

            // The details for frames 1 and 2 are created first, and FillExtractDetails then fills
            // them in through ref for drift bins 2 to 3.
            IMidacMsDetails details = (IMidacMsDetails)imsAccess.TfsSpecDetails(new[] { 1, 2 }, AbundanceMeasure.Sum);
            imsAccess.FillExtractDetails(new[] { 1, 2 }, 2, 3, converter, AbundanceMeasure.Sum, AbundanceMeasure.Sum, ref details);
            // Only the first entry of each range list is printed.
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Details of frames 1 and 2, drift bins 2 to 3: {0} spectra, drift time {1} to {2} ms, {3} to {4} min, fragmentation energy {5} to {6} V",
                ((IExtractDetailsMsSpec)details).NumCombinedSpectra, details.DriftTimeRanges[0].Min, details.DriftTimeRanges[0].Max,
                details.AcqTimeRanges[0].Min, details.AcqTimeRanges[0].Max, details.FragmentationEnergyRange.Min, details.FragmentationEnergyRange.Max));
            imsAccess.Close();
        }

        /// <summary>
        /// Writes a copy of an IMS data folder with the library's writers: a new data folder, the
        /// time segment of its frames, its mass calibration and each scan's profile spectrum (the
        /// scan, frame and method files are copied as they are); then reads the copy back.
        /// </summary>
        private static void WriteCopy(string dataFile, string newFile)
        {
            // CreateDataFile makes the new folder first, because the copy loop below writes into
            // its AcqData folder.
            IBdaMsWriteUtils writer = new BdaMsWriteUtils();
            writer.CreateDataFile(newFile);
            string acqData = Path.Combine(dataFile, "AcqData");
            string newAcqData = Path.Combine(newFile, "AcqData");
            foreach (string file in Directory.GetFiles(acqData))
            {
                // These three files are not copied; the writers below produce the time segment,
                // the mass calibration and the profile spectra in their place.
                if (Array.IndexOf(new[] { "MSTS.xml", "DefaultMassCal.xml", "MSProfile.bin" }, Path.GetFileName(file)) < 0)
                {
                    File.Copy(file, Path.Combine(newAcqData, Path.GetFileName(file)));
                }
            }
            IMsScanInfoAccess scans = BdaMsFileAccess.GetMsScanInfoAccessor(dataFile);
            scans.ReadFiles();
            IBdaImsFileAccess original = BdaMsFileAccess.GetImsFileAccessor(dataFile);
            IBdaTimeSegment segment = new BdaTimeSegment();
            segment.ID = 1;
            // One segment, with ID 1, covers the whole acquisition: it ends at the last
            // acquisition time and counts one scan for each frame.
            segment.EndTime = original.FileInfo.AcqTimeRange.Max;
            segment.NumberOfScans = original.FileInfo.NumFrames;
            segment.FixedCycleLength = scans.HasFixedCycleData;
            IBdaTimeSegmentCollection segments = new BdaTimeSegmentCollection();
            segments.TimeSegments = new[] { segment };
            writer.WriteTimeSegmentFile(newFile, segments);
            // The folder that holds the library's assembly is passed along with the new folder and
            // frame 1's default TOF calibration.
            writer.WriteTofDefaultCalibration(Path.GetDirectoryName(typeof(BdaMsWriteUtils).Assembly.Location), newFile,
                scans.FrameTofMassCalInfo(1).DefaultTofCal);

            // The spectra go where the copied scan records point: in the order of the file, after
            // the bytes that hold none. A stored spectrum is its first point's flight time and the
            // time between points, then its abundances (RLZ).
            List<IMsSpecAccessParams> spectra = new List<IMsSpecAccessParams>();
            foreach (IMsScanInfo scan in scans.ScanInfoCollection.Values)
            {
                // Scans without a profile spectrum have nothing in MSProfile.bin and are left out.
                if (scan.ProfileSpectrumAccess != null)
                {
                    spectra.Add(scan.ProfileSpectrumAccess);
                }
            }
            // Sorting by byte offset lets the loop below write the new file from start to end in a
            // single pass.
            spectra.Sort((a, b) => a.ByteOffset.CompareTo(b.ByteOffset));
            byte[] profileFile = File.ReadAllBytes(Path.Combine(acqData, "MSProfile.bin"));
            using (BinaryWriter profile = new BinaryWriter(File.Create(Path.Combine(newAcqData, "MSProfile.bin"))))
            {
                foreach (IMsSpecAccessParams spectrum in spectra)
                {
                    // Zero bytes fill the space from the new file's current end up to this
                    // spectrum's offset, so each spectrum starts at the offset its copied scan
                    // record holds.
                    profile.Write(new byte[spectrum.ByteOffset - profile.BaseStream.Length]);
                    byte[] block = new byte[spectrum.ByteCount];
                    Array.Copy(profileFile, spectrum.ByteOffset, block, 0, block.Length);
                    // The first two doubles of the block are the first point's flight time and the
                    // time between points.
                    double[] times = { BitConverter.ToDouble(block, 0), BitConverter.ToDouble(block, 8) };
                    // Dividing the first time by the spacing gives the first bin; with 2000 and
                    // 0.5 the iterator starts at bin 4000 and reads the RLZ data after byte 16.
                    IRlzArrayIterator points = RlzUtilities.RlzIterator((int)(times[0] / times[1]), block, 16);
                    int[] abundances = new int[points.FullLength()];
                    int bin, abundance;
                    while (points.Next(out bin, out abundance))
                    {
                        // Abundances are stored relative to the first bin, so the array has one
                        // slot for each point of the full spectrum.
                        abundances[bin - points.FirstBin()] = abundance;
                    }
                    int byteCount, pointCount, uncompressedByteCount;
                    // The times pair and the expanded abundances are written back using the
                    // spectrum's own format reference; the byte and point counts returned are not
                    // printed.
                    writer.WriteProfileScanData(profile, new Array[] { times, abundances }, spectrum.SpecFmtReference,
                        out byteCount, out pointCount, out uncompressedByteCount);
                }
            }
            Console.WriteLine(string.Format("Copy written to {0}: {1} profile spectra, a time segment of {2} frames, the mass calibration",
                newFile, spectra.Count, segment.NumberOfScans));

            IBdaImsFileAccess copy = BdaMsFileAccess.GetImsFileAccessor(newFile);
            double mz = 44;
            copy.FileInfo.FileUnitConverter.Convert(MidacUnits.FlightTimeBinIndex, MidacUnits.MassToCharge, ref mz);
            // The spectra are compared as printed strings, so they count as the same only when
            // every bin and abundance of the copy matches the original's in order.
            string copied = DriftBinSpectrum(copy, 2);
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Copy read back: flight time bin 44 is m/z {0}; drift bin 2 of all frames (bin abundance): {1} ({2} the original's)",
                mz, copied, copied == DriftBinSpectrum(original, 2) ? "the same as" : "not"));
            copy.Close();
            original.Close();
        }

        /// <summary>The spectrum of a drift bin summed over all frames, as flight time bin and abundance pairs.</summary>
        private static string DriftBinSpectrum(IBdaImsFileAccess access, int driftBin)
        {
            int[] histogram = null;
            // A null time range sums the spectrum of each drift bin over all frames.
            IIms3DSlice slice = access.FourDSlice.Get3DSlice(ImsDimension.DriftTime, ImsDimension.Mass, null, AbundanceMeasure.Sum, null, ref histogram);
            // The iterator of the requested drift bin lists flight time bin and abundance pairs,
            // which are joined below without conversion.
            IRlzArrayIterator spectrum = slice.SpecIterator(driftBin);
            List<string> points = new List<string>();
            int bin, abundance;
            spectrum.Reset();
            while (spectrum.Next(out bin, out abundance))
            {
                points.Add(bin + " " + abundance);
            }
            return string.Join(", ", points);
        }

        /// <summary>Chromatogram points, frame numbers shown as minutes.</summary>
        private static string Points(double[] frames, float[] abundances, IImsUnitConverter converter)
        {
            List<string> points = new List<string>();
            for (int i = 0; i < frames.Length; i++)
            {
                double minutes = frames[i];
                // Each frame number is changed into minutes in place; the abundances are used as
                // they are, paired with their frame by index.
                converter.Convert(MidacUnits.FrameNumber, MidacUnits.Minutes, ref minutes);
                points.Add(string.Format(CultureInfo.InvariantCulture, "{0} min {1}", minutes, abundances[i]));
            }
            return string.Join(", ", points);
        }
    }
}
