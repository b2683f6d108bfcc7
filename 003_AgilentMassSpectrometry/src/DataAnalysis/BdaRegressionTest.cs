/*
 * Writes a diagnostic CSV for one chromatogram extraction, recording the requested filter, any
 * exclude ranges, and the resulting chromatogram's metadata and x,y points. LogChromatogram drives
 * the flow: it flattens the inputs and the result into two pipe-delimited strings and hashes each.
 * It names the CSV from the source file name and the two hashes, so runs with the same inputs and
 * outputs map to one file name. It then makes sure the log folder exists, replaces any file of
 * that name, and writes the parameter section before the results section. Settings live in static
 * fields shared by every caller.
 */
using System;
using System.IO;
using System.Text;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public static partial class BdaRegressionTest
    {
        /// <summary>
        /// Default off; LogChromatogram does not read this flag itself, so the check belongs to the
        /// caller.
        /// </summary>
        private static bool m_doChromLogging = false;
        private static string m_chromLogFolderPath = "C:\\temp\\BDA_ChromLog";

        /// <summary>
        /// Set by each LogChromatogram call to the latest parameter string and its hash before any
        /// file work, so they hold the last attempt even when writing fails.
        /// </summary>
        private static  string m_lastParamString = null;
        private static  int m_lastParamHash = 0;

        public static bool DoChromatogramLogging
        {
            get{ return m_doChromLogging; }
            set{ m_doChromLogging = value; }
        }

        /// <summary>
        /// Read again on each LogChromatogram call; a missing folder is created then.
        /// </summary>
        public static string ChromatogramLogFolder
        {
            get{ return m_chromLogFolderPath; }
            set{ m_chromLogFolderPath = value; }
        }

        /// <summary>
        /// The output name is &lt;source file name&gt;_&lt;paramHash&gt;_&lt;resultHash&gt;.csv;
        /// the hashes are Int32 and may be negative, giving names such as sample.d_-1234_5678.csv.
        /// Exceptions from the directory, file or writer steps propagate to the caller, and the
        /// finally block still flushes and closes any writer that was opened.
        /// </summary>
        public static void LogChromatogram(string srcFilePath, IBDAChromFilter originalFilter,
            IRange[] excludeRanges, IBDAChromData chrom)
        {
            StreamWriter writer = null;
            try
            {
                // format filename using the hash code of the parameter list and result list
                string paramString = BdaRegressionTest.ParameterString(originalFilter, excludeRanges);
                // Equal parameter strings give equal hashes within a process, but distinct strings
                // can collide, so a file name alone does not prove identical inputs.
                int paramHash = paramString.GetHashCode();
                m_lastParamHash = paramHash;
                m_lastParamString = paramString;
                string resultString = BdaRegressionTest.ResultString(chrom);
                int resultHash = resultString.GetHashCode();
                // Path.GetFileName keeps only the last path segment, so "C:\data\sample.d" gives
                // "sample.d", and same-named sources from different folders share log names.
                string csvName = String.Format("{0}_{1}_{2}.csv", Path.GetFileName(srcFilePath), paramHash, resultHash);

                // verify that chromat logging folder exists, make the directory if necessary
                string logDir = ChromatogramLogFolder;
                // CreateDirectory also builds any missing parent folders.
                if (!Directory.Exists(logDir))
                {
                    Directory.CreateDirectory(logDir);
                }
                // Re-checks after the create attempt and throws, naming the folder, if it still
                // does not exist.
                if (!Directory.Exists(logDir))
                {
                    throw new Exception("Chromatogram log directory does not exist and can't be created: " + logDir);
                }
                string csvPath = Path.Combine(logDir, csvName);
                // Removes an earlier log of the same name so the file holds only this call's
                // output.
                if (File.Exists(csvPath))
                {
                    File.Delete(csvPath);
                }

                // open the CSV file for output
                writer = new StreamWriter(csvPath);
                // Order sets the file layout: the parameter block first, then the Results block
                // ending with the point table.
                BdaRegressionTest.LogParameters(writer, srcFilePath, originalFilter, excludeRanges);
                BdaRegressionTest.LogResults(writer, chrom);

                bool seg = chrom.MSStorageMode == MSStorageMode.FullScanSegmented;
                bool pmrm = chrom.IsPrimaryMrm;
            }
            finally
            {
                // The writer stays null if the failure came before the StreamWriter was built, so
                // only an opened writer is flushed and closed.
                if (writer != null)
                {
                    writer.Flush();
                    writer.Close();
                }
            }
        }
        /// <summary>
        /// Builds a single-line key of the filter and exclude ranges as label:value segments joined
        /// by '|', e.g. "ct:...|ip:...|...|mzoi:none|imr[0]:...|imr[1]:...|er:none". Scalars use
        /// ToString and ranges use RangeString. Each range array emits either one ":none" segment
        /// when null or empty, or one indexed segment per element, so two include ranges add imr[0]
        /// and imr[1].
        /// </summary>
        private static string ParameterString(IBDAChromFilter originalFilter,
            IRange[] excludeRanges)
        {
            // ChromatogramType
            Object value = originalFilter.ChromatogramType;
            value = originalFilter.IonPolarityFilter;
            value = originalFilter.MSScanTypeFilter;
            value = originalFilter.MSLevelFilter;
            value = originalFilter.DesiredMSStorageType;
            value = originalFilter.DoCycleSum;
            value = originalFilter.ExtractOneChromatogramPerScanSegment;
            value = originalFilter.CollisionEnergy;
            value = originalFilter.CompensationField;
            value = originalFilter.DispersionField;
            value = originalFilter.FragmentorVoltage;
            value = originalFilter.ScanSegmentNumber;
            value = originalFilter.ScanRange;

            StringBuilder sb = new StringBuilder();
            // ChromatogramType
            sb.AppendFormat("ct:{0}", originalFilter.ChromatogramType.ToString());
            // IonPolarityFilter
            sb.AppendFormat("|ip:{0}", originalFilter.IonPolarityFilter.ToString());
            // MSScanType
            sb.AppendFormat("|st:{0}", originalFilter.MSScanTypeFilter.ToString());
            // MSLevel
            sb.AppendFormat("|ml:{0}", originalFilter.MSLevelFilter.ToString());
            // DesiredMsStorageType
            sb.AppendFormat("|dmst:{0}", originalFilter.DesiredMSStorageType.ToString());
            // DoCycleSum
            sb.AppendFormat("|dcs:{0}", originalFilter.DoCycleSum.ToString());
            // ExtractOneChromPerScanSegment
            sb.AppendFormat("|ocpss:{0}", originalFilter.ExtractOneChromatogramPerScanSegment.ToString());
            // CollisionEnergy
            sb.AppendFormat("|ce:{0}", RangeString(originalFilter.CollisionEnergy));
            // CompensationField
            sb.AppendFormat("|cf:{0}", RangeString(originalFilter.CompensationField));
            // DispersionField
            sb.AppendFormat("|df:{0}", RangeString(originalFilter.DispersionField));
            // FragmentorVoltage
            sb.AppendFormat("|fv:{0}", RangeString(originalFilter.FragmentorVoltage));
            // ScanSegmentNumber
            sb.AppendFormat("|ssn:{0}", RangeString(originalFilter.ScanSegmentNumber));
            // ScanRange
            sb.AppendFormat("|sr:{0}", RangeString(originalFilter.ScanRange));

            // MzOfInterestFilter
            IRange[] ranges = originalFilter.MzOfInterestFilter;
            // An absent filter and an empty one both log as none, so they produce the same key and
            // hash.
            if (ranges == null || ranges.Length == 0)
            {
                sb.AppendFormat("|mzoi:none");
            }
            else
            {
                // The index is part of each label, so array order is part of the key; the same
                // ranges in another order give a different string and hash.
                for (int i = 0; i < ranges.Length; ++i)
                {
                    sb.AppendFormat("|mzoi[{0}]:{1}", i, RangeString(ranges[i]));
                }
            }

            // IncludeMassRanges
            ranges = originalFilter.IncludeMassRanges;
            if (ranges == null || ranges.Length == 0)
            {
                sb.AppendFormat("|imr:none");
            }
            else
            {
                for (int i = 0; i < ranges.Length; ++i)
                {
                    sb.AppendFormat("|imr[{0}]:{1}", i, RangeString(ranges[i]));
                }
            }

            // ExcludeRanges
            if (excludeRanges == null || excludeRanges.Length == 0)
            {
                sb.AppendFormat("|er:none");
            }
            else
            {
                for (int i = 0; i < excludeRanges.Length; ++i)
                {
                    sb.AppendFormat("|er[{0}]:{1}", i, RangeString(excludeRanges[i]));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Result-side counterpart of ParameterString, hashed by LogChromatogram for the second
        /// part of the file name.
        /// </summary>
        private static string ResultString(IBDAChromData chromData)
        {
            StringBuilder sb = new StringBuilder();

            // CollisionEnergy
            sb.AppendFormat("ce:{0:F7}", chromData.CollisionEnergy);
            // FragmentorVoltage
            sb.AppendFormat("|fv:{0:F7}", chromData.FragmentorVoltage);
            // IonPolarity
            sb.AppendFormat("|ip:{0}", chromData.IonPolarity.ToString());
            // IsPrimaryMrm
            sb.AppendFormat("|pmrm:{0}", chromData.IsPrimaryMrm.ToString());
            // MSLevelInfo
            sb.AppendFormat("|msl:{0}", chromData.MSLevelInfo.ToString());

            // MZOfInterest
            IRange[] ranges = chromData.MZOfInterest;
            if (ranges == null || ranges.Length == 0)
            {
                sb.AppendFormat("|mzoi:none");
            }
            else
            {
                for (int i = 0; i < ranges.Length; ++i)
                {
                    sb.AppendFormat("|mzoi[{0}]:{1}", i, RangeString(ranges[i]));
                }
            }

            // MeasuredMassRange
            ranges = chromData.MeasuredMassRange;
            if (ranges == null || ranges.Length == 0)
            {
                sb.AppendFormat("|mmr:none");
            }
            else
            {
                for (int i = 0; i < ranges.Length; ++i)
                {
                    sb.AppendFormat("|mmr[{0}]:{1}", i, RangeString(ranges[i]));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes the input section as two-column CSV rows of label,value, starting with two header
        /// lines and the data file path. Scalar fields use ToString and ranges use RangeCsvString.
        /// Range arrays follow the same none-or-indexed rule as ParameterString, one row per
        /// element, e.g. ExcludeRanges[0],... and ExcludeRanges[1],... for two exclude ranges.
        /// </summary>
        private static void LogParameters(StreamWriter writer, string srcPath, IBDAChromFilter originalFilter,
            IRange[] excludeRanges)
        {
            // write all input parameters to the CSV file
            writer.WriteLine("BaseDataAccess Chromatogram Log");
            writer.WriteLine("Input Parameters");

            // datafile path
            writer.WriteLine("DataFilePath,{0}", srcPath);

            // ChromatogramType
            writer.WriteLine("ChromType,{0}", originalFilter.ChromatogramType.ToString());
            // CollisionEnergy
            writer.WriteLine("CollisionEnergy,{0}", RangeCsvString(originalFilter.CollisionEnergy));
            // CompensationField
            writer.WriteLine("CompensationField,{0}", RangeCsvString(originalFilter.CompensationField));
            // DesiredMSStorageType
            writer.WriteLine("DesiredMSStorageType,{0}", originalFilter.DesiredMSStorageType.ToString());
            // DispersionField
            writer.WriteLine("DispersionField,{0}", RangeCsvString(originalFilter.DispersionField));
            // DoCycleSum
            writer.WriteLine("DoCycleSum,{0}", originalFilter.DoCycleSum.ToString());
            // ExtractOneChromatogramPerScanSegment
            writer.WriteLine("ExtractOneChromPerScanSegment,{0}", originalFilter.ExtractOneChromatogramPerScanSegment.ToString());
            // FragmentorVoltage
            writer.WriteLine("FragmentorVoltage,{0}", RangeCsvString(originalFilter.FragmentorVoltage));
            // IonPolarityFilter
            writer.WriteLine("IonPolarity,{0}", originalFilter.IonPolarityFilter.ToString());
            // MsLevelFilter
            writer.WriteLine("MSLevel,{0}", originalFilter.MSLevelFilter.ToString());
            // MSScanTypeFilter
            writer.WriteLine("MSScanType,{0}", originalFilter.MSScanTypeFilter.ToString());
            // ScanRange
            writer.WriteLine("ScanRange,{0}", RangeCsvString(originalFilter.ScanRange));
            // ScanSegmentNumber
            writer.WriteLine("ScanSegmentNumber,{0}", RangeCsvString(originalFilter.ScanSegmentNumber));

            // MzOfInterestFilter
            IRange[] ranges = originalFilter.MzOfInterestFilter;
            if (ranges == null || ranges.Length == 0)
            {
                writer.WriteLine("MzOfInterest,none");
            }
            else
            {
                for (int i = 0; i < ranges.Length; ++i)
                {
                    writer.WriteLine("MzOFInterest[{0}],{1}", i, RangeCsvString(ranges[i]));
                }
            }

            // IncludeMassRanges
            ranges = originalFilter.IncludeMassRanges;
            if (ranges == null || ranges.Length == 0)
            {
                writer.WriteLine("IncludMassRanges,none");
            }
            else
            {
                for (int i = 0; i < ranges.Length; ++i)
                {
                    writer.WriteLine("IncludeMassRanges[{0}],{1}", i, RangeCsvString(ranges[i]));
                }
            }

            // ExcludeRanges
            if (excludeRanges == null || excludeRanges.Length == 0)
            {
                writer.WriteLine("ExcludeRanges,none");
            }
            else
            {
                for (int i = 0; i < excludeRanges.Length; ++i)
                {
                    writer.WriteLine("ExcludeRanges[{0}],{1}", i, RangeCsvString(excludeRanges[i]));
                }
            }

        }

        /// <summary>
        /// Writes the Results section: the chromatogram's scalar metadata, then its m/z-of-interest
        /// and measured mass ranges under the none-or-indexed rule, then an Index,X,Y table.
        /// </summary>
        private static void LogResults(StreamWriter writer, IBDAChromData chromData)
        {
            // write chrom data parameters
            writer.WriteLine("Results");
            // CollisionEnergy
            writer.WriteLine("CollisionEnergy,{0:F7}", chromData.CollisionEnergy);
            // FragmentorVoltage
            writer.WriteLine("FragmentorVoltage,{0:F7}", chromData.FragmentorVoltage);
            // IonPolarity
            writer.WriteLine("IonPolarity,{0}", chromData.IonPolarity.ToString());
            // IsPrimaryMrm
            writer.WriteLine("IsPrimaryMrm,{0}", chromData.IsPrimaryMrm.ToString());
            // MSLevelInfo
            writer.WriteLine("MsLevel,{0}", chromData.MSLevelInfo.ToString());

            // MZOfInterest
            IRange[] ranges =chromData.MZOfInterest;
            if (ranges == null || ranges.Length == 0)
            {
                writer.WriteLine("MzOfInterest,none");
            }
            else
            {
                for (int i = 0; i < ranges.Length; ++i)
                {
                    writer.WriteLine("MzOfInterest[{0}],{1}", i, RangeCsvString(ranges[i]));
                }
            }

            // MeasuredMassRange
            ranges = chromData.MeasuredMassRange;
            if (ranges == null || ranges.Length == 0)
            {
                writer.WriteLine("MeasuredMassRange,none");
            }
            else
            {
                for (int i = 0; i < ranges.Length; ++i)
                {
                    writer.WriteLine("MeasuredMassRange[{0}],{1}", i, RangeCsvString(ranges[i]) );
                }
            }

            // chrom x,y values
            writer.WriteLine("Index,X,Y");
            // One row is written per x value, so YArray must have at least as many entries as
            // XArray. X is written with seven decimals and Y with three: point 0 with x 0.5 and y
            // 1234.5678 becomes "0,0.5000000,1234.568".
            double[] xArray = chromData.XArray;
            float[] yArray = chromData.YArray;
            for (int i = 0; i < xArray.Length; ++i)
            {
                writer.WriteLine("{0},{1:F7},{2:F3}", i, xArray[i], yArray[i]);
            }

        }
    }
}
