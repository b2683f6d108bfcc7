using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Globalization;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry;
using System.Xml.XPath;
using System.IO.Compression;



namespace Agilent.MassSpectrometry.DataAnalysis
{
    // Internal class that is used to write MassHunter 6.0
    // formatted acqdata files.  MS data spectra are stored as
    // bytes in file objects help in the MassHunter acqdata folder
    // format.  This class also uses TOF specific methods
    // to write the default mass calibration files.
    internal class BdaMsWriteUtils : IBdaMsWriteUtils
    {
        #region Private Fields

        private byte[] m_ProfileCombinedPointArray;
        private byte[] m_LzfCompressedArray;
        private LzfCompression m_lzfCompression;
        private byte[] m_ProfileByteArray;
        private byte[] m_PeakByteArray;
        private XmlDocument m_defaultCalibDoc;
        private XmlNode m_defaultCalibNode;
        private RlzByteCompression m_compressorRlzByte;


        #endregion

        #region Constructors

        public BdaMsWriteUtils()
        {
            m_LzfCompressedArray = null;
            m_lzfCompression = null;
            m_PeakByteArray = null;
            m_ProfileByteArray = null;
            m_ProfileCombinedPointArray = null;
            m_defaultCalibDoc = null;
            m_defaultCalibNode = null;
            m_compressorRlzByte = null;
        }

        #endregion

        #region IMsWriteBdaUtils Members

        // Create an instrument data file on disk in a location
        // where instrument data device files will eventually be written
        void IBdaMsWriteUtils.CreateDataFile(string dataFilePath)
        {
            // The path must end in .d, but it does not have to exist yet.
            ValidateFilePath(dataFilePath, false);

            // If the file somehow exist as a file, delete it.
            if (File.Exists(dataFilePath))
            {
                // Remove read only attribute if there is one
                if ((File.GetAttributes(dataFilePath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    File.SetAttributes(dataFilePath, FileAttributes.Normal);
                }
                File.Delete(dataFilePath);
            }

            // If the file exist as a folder, recursively delete whatever stuff is in
            // the folder as well as the folder itself.
            if (Directory.Exists(dataFilePath))
            {
                // Anything already at the path, whether a file or a folder, is removed with
                // read-only flags cleared, so a new data file always starts empty.
                RemoveDirectory(dataFilePath);
            }

            // Create the directory folder
            Directory.CreateDirectory(dataFilePath);

            // Create the Acqdata folder within the data folder
            string acqDataFolder = Path.Combine(dataFilePath, "AcqData");
            Directory.CreateDirectory(acqDataFolder);
        }

        // Clears out the AcqData folder, and possibly the
        // Results folder, in the existing instrument data file
        void IBdaMsWriteUtils.ClearDataFile(string dataFilePath, AcqDataClearOptions acqDataOption)
        {
            // A missing data folder is created through CreateDataFile instead of being cleared.
            ValidateFilePath(dataFilePath, false);

            // If the data folder doesn't exist, just create the
            // data file and return.
            if (!System.IO.Directory.Exists(dataFilePath))
            {
                ((IBdaMsWriteUtils)this).CreateDataFile(dataFilePath);
                return;
            }

            // Delete the results folder if there is one
            string resultsFolder = Path.Combine(dataFilePath, "Results");
            // Results is removed whatever acqDataOption is, including ClearNothing.
            if (Directory.Exists(resultsFolder))
            {
                RemoveDirectory(resultsFolder);
            }

            // Delete data in the Acqdata folder, within the
            // data folder, or create the AcqData folder if
            // it doesn't exist.
            string acqDataFolder = Path.Combine(dataFilePath, "AcqData");
            if (Directory.Exists(acqDataFolder))
            {
                switch (acqDataOption)
                {
                    case AcqDataClearOptions.ClearNothing:
                        break;
                    case AcqDataClearOptions.ClearAll:
                        RemoveDirectory(acqDataFolder);
                        break;
                    case AcqDataClearOptions.ClearMsOnly:
                        RemoveMsSpecificAcqDataFiles(acqDataFolder);
                        break;
                    default:
                        // An unknown option throws only when AcqData exists.
                        throw new Exception("Unrecognized AcqDataOptions value: " + acqDataOption.ToString());
                }
            }

            // Create the AcqData folder if it doesn't exist
            if (!Directory.Exists(acqDataFolder))
            {
                Directory.CreateDirectory(acqDataFolder);
            }
        }

        // Creates the devices.xml file, adds
        // the first device's information
        // into the file and updates
        // Devicecount value in the file
        void IBdaMsWriteUtils.CreateDeviceFile(string dataFilePath, Agilent.MassSpectrometry.DataAnalysis.IBdaDevice firstDevice)
        {
            // To create the device file, you need to
            // already have a data file path with the
            // folder structure defined
            string acqDataPath = ValidateAcqDataPath(dataFilePath, true);

            // Use the current pecific device file path
            // to actually write the device file.

            // Form the full path to the devices file
            string deviceFilePath = Path.Combine(acqDataPath, "Devices.xml");

            // Open the device file
            XmlWriter devicesWriter = null;
            // The finally block closes the writer only when an exception left it open; on success
            // it is already closed and set to null.
            try
            {
                // If the file somehow exist, delete it.
                if (File.Exists(deviceFilePath))
                {
                    // Remove read only attribute if there is one
                    if ((File.GetAttributes(deviceFilePath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        File.SetAttributes(deviceFilePath, FileAttributes.Normal);
                    }
                    File.Delete(deviceFilePath);
                }

                // Create and initialize the device file
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.IndentChars = "    ";
                settings.Indent = true;
                devicesWriter = XmlWriter.Create(deviceFilePath, settings);

                // Device root node
                devicesWriter.WriteStartElement("Devices");

                // Default Device version
                devicesWriter.WriteElementString("Version", "1");

                // First device element
                if (firstDevice != null)
                {
                    // Device node and device ID will normally be 1
                    devicesWriter.WriteStartElement("Device");
                    // The ID is always 1, since this file only ever gets the first device.
                    devicesWriter.WriteAttributeString("DeviceID", "1");

                    devicesWriter.WriteElementString("Name", firstDevice.DeviceName);
                    devicesWriter.WriteElementString("DriverVersion", firstDevice.DriverVersion);
                    devicesWriter.WriteElementString("FirmwareVersion", firstDevice.FirmwareVersion);
                    devicesWriter.WriteElementString("ModelNumber", firstDevice.ModelName);
                    devicesWriter.WriteElementString("OrdinalNumber", firstDevice.OrdinalNumber.ToString(CultureInfo.InvariantCulture));
                    devicesWriter.WriteElementString("SerialNumber", firstDevice.SerialNumber);
                    // Enum values are written as their integer numbers with the invariant culture,
                    // so the file reads the same whatever the locale.
                    devicesWriter.WriteElementString("Type", Convert.ToInt32(firstDevice.DeviceType, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                    devicesWriter.WriteElementString("StoredDataType", Convert.ToInt32(firstDevice.StoredDataType, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                    devicesWriter.WriteElementString("Delay", firstDevice.Delay.ToString(CultureInfo.InvariantCulture));
                    devicesWriter.WriteElementString("Vendor", Convert.ToInt32(firstDevice.DeviceVendor, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));

                    // End Device node
                    devicesWriter.WriteEndElement();
                }

                // End Devices node
                devicesWriter.WriteEndElement();

                // Flush the device writer
                devicesWriter.Flush();
                devicesWriter.Close();
                devicesWriter = null;
            }
            finally
            {
                if (devicesWriter != null)
                {
                    devicesWriter.Flush();
                    devicesWriter.Close();
                }
            }
        }

        // Returns the seek position in the binary profile file (usually called MSProfile.bin)
        // where this spectra is being written into. A value greater than or equal to 0
        // when successful..
        // Peak results returned in byteCountWritten and pointCountWritted, respectively.


        long IBdaMsWriteUtils.WriteProfileScanData(
            System.IO.BinaryWriter profileScanWriter,
            Array[] pointArrays,
            IMsSpectrumFmt spectrumFormat,
            out int byteCountWritten,
            out int pointCountWritten,
            out int uncompressedByteCount)
        {
            byteCountWritten = 0;
            pointCountWritten = 0;
            uncompressedByteCount = 0;

            long seekPosition = 0;

            try {

          

            // An empty or missing first array returns 0 with every out value 0, and nothing is
            // written.
            if (pointArrays == null || pointArrays.Length == 0
                                    || pointArrays[0] == null || pointArrays[0].Length == 0)

            {
                return seekPosition;
            }

            // Get the current seek position as a return result
            seekPosition = profileScanWriter.BaseStream.Length;

            // None writes each array on its own, Rle handles a two-array mass/abundance spectrum,
            // and every other scheme joins all arrays into one block before compressing.
            CompressionScheme cs = spectrumFormat.CompressionScheme;
            if (cs == CompressionScheme.None)
            {
                {
                    for (int i = 0; i < pointArrays.Length; i++)
                    {
                        IMsValueFmt valueFormat = spectrumFormat.PointValueFmt(i);
                        object pointDataArray = pointArrays[i];
                        if (pointDataArray != null)
                        {
                            // Get the array to write out
                            Array dataArrayToWrite = GetDataArrayForStartAndDelta(pointDataArray,
                                                                                  valueFormat.FileValueDataType,
                                                                                  valueFormat.StorageScheme);

                            if (dataArrayToWrite == null)
                            {
                                throw new ArgumentException(BaseUtilities.GetResourceString("ValueNotAnArray", true));
                            }

                            // Get count of bytes in the processed array
                            int processedArrayBytes = GetByteCount(dataArrayToWrite.Length, valueFormat.FileValueDataType);

                            // Write the data into the profile file
                            int writtenPoints = 0;
                            WriteProfileDataIntoBinaryFile(profileScanWriter,
                                                                 dataArrayToWrite,
                                                                 processedArrayBytes,
                                                                 valueFormat.StorageScheme,
                                                                 out writtenPoints);

                            // Arrays in one spectrum may yield different point counts; the largest
                            // is reported.
                            if (writtenPoints > pointCountWritten)
                                pointCountWritten = writtenPoints;
                        }
                        else
                            throw new Exception(BaseUtilities.GetResourceString("MissingScanData", true));
                    } // end of loops on all data arrays in one spectrum
                }
            }
            else if (cs == CompressionScheme.Rle)
            {
                // indexV stays -1 and masses stays null when neither of the two formats matches
                // its expected value type; the code after the loop needs both to be set.
                int indexV = -1;
                double[] masses = null;

                // The Rle path takes exactly one X array and one Y array.
                if (pointArrays.Length != 2)
                    throw new NotSupportedException("RlzByte compression with values/point != 2");

                {
                    for (int i = 0; i < 2; i++)
                    {
                        IMsValueFmt valueFormat = spectrumFormat.PointValueFmt(i);
                        if (valueFormat.DataValueType == DataValueType.PointXValues)
                        {
                            if ((valueFormat.StorageScheme != PointValueStorageScheme.StartAndDelta)
                                || (valueFormat.FileValueDataType != DataFileValueDataType.Double))
                                throw new NotSupportedException("RlzByte compression with X not start+delta as doubles");

                            masses = (double[])GetDataArrayForStartAndDelta(pointArrays[i],
                                                                            valueFormat.FileValueDataType,
                                                                            valueFormat.StorageScheme);

                        }
                        else if (valueFormat.DataValueType == DataValueType.YAbundanceForXIndex)
                        {
                            if ((valueFormat.StorageScheme != PointValueStorageScheme.Series) ||
                                (valueFormat.FileValueDataType != DataFileValueDataType.Int32))
                                throw new NotSupportedException("RlzByte compression with X not Int32 Series");
                            indexV = i;
                        }
                        else
                            throw new NotSupportedException("RlzByte compression with point values not FlightTime or IonAbundance");
                    } // end of looop over 2 point values

                    int measId = 0;
                    // Each mass is written as an 8-byte double, so a start+delta pair takes 16
                    // bytes; 2 masses give 16.
                    int massSize = masses.Length * 8;
                    int[] ions = (int[])pointArrays[indexV];
                    {
                        byte[] bytes;
                        // Only the Int32 abundance array is run-length compressed; the X values go
                        // ahead of it uncompressed, so a reader must skip massSize bytes before
                        // decompressing.
                        RlzByteCompressor.Compress(measId, ions,  out bytes);

                        int byteCountWriting = bytes.Length + massSize;
                        // m_ProfileByteArray is shared with WriteProfileDataIntoBinaryFile and
                        // only grows; only the first byteCountWriting bytes belong to this
                        // spectrum.
                        if (m_ProfileByteArray == null || m_ProfileByteArray.Length < byteCountWriting)
                            m_ProfileByteArray = new byte[byteCountWriting];
                        // The layout is the raw mass doubles followed by the compressed ion bytes.
                        Buffer.BlockCopy(masses, 0, m_ProfileByteArray, 0, massSize);

                        Buffer.BlockCopy(bytes, 0, m_ProfileByteArray, massSize, bytes.Length);
                        profileScanWriter.Write(m_ProfileByteArray, 0, byteCountWriting);

                        // The point count is the number of abundance values, not the number of
                        // mass values.
                        pointCountWritten = ions.Length;
                    }
                }
                // done
            }
            else
            // start of processing for spectra with compression != None  

            {

                int totalBytesToProcess = 0;

                List<Array> dataArraysToProcess = new List<Array>();
                List<int> processedArrayByteCounts = new List<int>();

                {
                for (int i = 0; i < pointArrays.Length; i++)
                {
                    // Format is for a specific point of the spectrum (all data arrays of that point, AKA the Format)
                    // Data array is contiguous list of values for that point
                    IMsValueFmt valueFormat = spectrumFormat.PointValueFmt(i);

                    // Grab the array of data values for that point values format
                    object dataArray  = pointArrays[i];
                    if (dataArray != null)
                    {
                        // Get the array to write out
                        Array arrayToWrite = GetDataArrayForStartAndDelta(dataArray,
                                                                         valueFormat.FileValueDataType,
                                                                         valueFormat.StorageScheme);
                        if (arrayToWrite == null)
                        {
                            throw new ArgumentException(BaseUtilities.GetResourceString("ValueNotAnArray", true));
                        }

                        // Get count of bytes in the processed array
                        int processedArrayBytes = GetByteCount(arrayToWrite.Length, valueFormat.FileValueDataType);


                        // Add the processed data array, the processed data array byte count, and the bytes to the cumulative totals
                        dataArraysToProcess.Add(arrayToWrite);
                        processedArrayByteCounts.Add(processedArrayBytes);
                        totalBytesToProcess += processedArrayBytes;

                        // Return the uncompressed byte count
                        int localPointCt = GetPointCount(arrayToWrite, valueFormat.StorageScheme);
                        if (localPointCt > pointCountWritten)
                            pointCountWritten = localPointCt;
                    } // end of if non-null data array
                    else
                        throw new Exception(BaseUtilities.GetResourceString("MissingScanData", true));
                } // end of loops on all data arrays in one spectrum

                // if (processed) arrays with length > 0 are present
                if (totalBytesToProcess > 0)
                {
                    int currentBytesWritten = 0;
                    // The shared buffer can be longer than this spectrum's bytes, so only
                    // currentBytesWritten bytes are read from it below.
                    byte[] combinedPointArray = ProfileByteBuffer(totalBytesToProcess);

                    // combine point arrays into one large array
                    // Create a really large data array to write out...
                    for (int i = 0; i < dataArraysToProcess.Count; i++)
                    {
                        int processArrayByteCount = processedArrayByteCounts[i];
                        // Arrays are joined end to end in point-value order, with no separators or
                        // lengths, so the reader must know each array's size from the format.
                        Buffer.BlockCopy(dataArraysToProcess[i], 0, combinedPointArray, currentBytesWritten, processArrayByteCount);
                        currentBytesWritten += processArrayByteCount;
                    }

                    int byteCountZipped = 0;

                    MemoryStream comprStream = new MemoryStream();
                    byte[] zippedBytes = null;

                    if (cs == CompressionScheme.Deflate)
                    {
                        // The leaveOpen argument true keeps comprStream open after the compressor
                        // closes, so ToArray still works.
                        DeflateStream compressionStream = new DeflateStream(comprStream, CompressionMode.Compress, true);
                        compressionStream.Write(combinedPointArray, 0, currentBytesWritten);  // wrte the input as far as the uncompressed array goes
                        // Closing the compressor flushes its last block; reading comprStream
                        // before this would give a truncated stream.
                        compressionStream.Close();

                        zippedBytes = comprStream.ToArray();
                        byteCountZipped = zippedBytes.Length;  // note.. if you change the compresion from Zip to deflate or something
                                                               // we need to change the length here
                    }
                    else if (cs == CompressionScheme.Gzip)
                    {
                        GZipStream compressionStream = new GZipStream(comprStream, CompressionMode.Compress, true);
                        compressionStream.Write(combinedPointArray, 0, currentBytesWritten);  // wrte the input as far as the uncompressed array goes
                        compressionStream.Close();                                            // no need to flush

                        zippedBytes = comprStream.ToArray();
                        byteCountZipped = zippedBytes.Length;  // note.. if you change the compresion from Zip to deflate or something
                                                               // we need to change the length here
                    }
                    else if (cs == CompressionScheme.CustomLzf)
                    {
                        // The output buffer is 100 bytes larger than the input, leaving room for
                        // data that does not shrink; it is shared and only grows.
                        byte[] bytesForCompression = LzfCompressedDataArray(combinedPointArray.Length + 100);
                        LzfCompression lzfC = LzfCompression;
                        // CompressToBuffer returns the number of bytes used, and only that prefix
                        // of the shared buffer is written.
                        byteCountZipped = lzfC.CompressToBuffer(combinedPointArray, currentBytesWritten, bytesForCompression);
                        zippedBytes = bytesForCompression;
                    }
                    else throw new NotSupportedException(cs.ToString());

                    // write it into the blob file

                    profileScanWriter.Write(zippedBytes, 0, byteCountZipped);

                    // uncompressedByteCount is set only on the Deflate, Gzip and Lzf paths; the
                    // None and Rle paths leave it 0.
                    uncompressedByteCount = currentBytesWritten;


                } // end of if (processed) arrays with length > 0 are present
            }
            } // end of processing for spectra with compression != None
            // Return the byte count that was written and the point count that was written
            long seekPos = profileScanWriter.BaseStream.Length;
            // The byte count is taken from the stream growth, so it covers whatever the chosen
            // scheme wrote; for example, a length of 1000 before and 1240 after gives 240.
            byteCountWritten = (int)(seekPos - seekPosition);

            // Flushing makes BaseStream hold every byte of this spectrum before the caller stores
            // the position.
            profileScanWriter.Flush();

            // We ARE done for writing the Profile data file

            } // end of try
            catch (Exception) { throw; }

            // If no data was written, return a seek position
            // of 0 by convention
            if ((byteCountWritten == 0) && (pointCountWritten == 0))
            {
                seekPosition = 0;
            }

            return seekPosition;
        }

        // Returns the seek position in the binary profile file (usually called MSPeak.bin)
        // where this spectra is being written into. A value greater than or equal to 0
        // when successful.
        // Peak results returned in byteCountWritten and pointCountWritted, respectively.
         long IBdaMsWriteUtils.WritePeakDetectedScanData(
            System.IO.BinaryWriter peakScanWriter,
            Array[] pointArrays,
            IMsSpectrumFmt spectrumFormat,
            out int byteCountWritten,
            out int pointCountWritten)
         {
             long seekPosition = 0;
             byteCountWritten = 0;
             pointCountWritten = 0;

             try
             {
                 // Get the current seek position as the return seek value
                 seekPosition = peakScanWriter.BaseStream.Length;

                 // Unlike the profile path, a null array here is skipped without an exception, and
                 // pointArrays must not be null.
                 for (int i = 0; i < pointArrays.Length; i++)
                 {
                     IMsValueFmt valueFormat = spectrumFormat.PointValueFmt(i);
                     object pointDataArray = pointArrays[i];
                     if (pointDataArray != null)
                     {
                         // Get the array to write out
                         Array dataArrayToWrite = null;
                         dataArrayToWrite = GetDataArrayForStartAndDelta(pointDataArray,
                                                                         valueFormat.FileValueDataType,
                                                                         valueFormat.StorageScheme);

                         // Write the data into the peak file
                         int pointCt = 0;
                         WritePeakDataIntoBinaryFile(peakScanWriter,
                                                            dataArrayToWrite,
                                                            valueFormat.FileValueDataType,
                                                            valueFormat.StorageScheme,
                                                            out pointCt);

                         if (pointCt > pointCountWritten)
                             pointCountWritten = pointCt;
                     }
                 } // end of loops on all data arrays in one spectrum

                 // Return the byte count that was written and the point count that was written
                 byteCountWritten = (int)(peakScanWriter.BaseStream.Length - seekPosition);

                 peakScanWriter.Flush();

              

             }
             catch (Exception) { throw; }

             // If no data was written, return a seek position
             // of 0 by convention
             if ((byteCountWritten == 0) && (pointCountWritten == 0))
             {
                 seekPosition = 0;
             }

             return seekPosition;
         }
        // Writes a TimeSegments file based off information passed in about time segments
        // Use IBdaTimeSegment implementation to pass in the time segments
        void IBdaMsWriteUtils.WriteTimeSegmentFile(string dataFilePath, IBdaTimeSegmentCollection timeSegInfo)
        {
            // To create the time segment file, you need to
            // already have a data file path with the
            // folder structure defined
            string acqDataPath = ValidateAcqDataPath(dataFilePath, true);

            // Get the file path
            string timeSegFilePath = Path.Combine(acqDataPath, "MSTS.xml");

            // Validate the time segment
            if (timeSegInfo == null || timeSegInfo.TimeSegments == null || timeSegInfo.TimeSegments.Length == 0)
            {
                throw new InvalidOperationException("There must be at least one time segment");
            }

            FileStream fileStream = null;
            XmlWriter xmlWriter = null;
            try
            {
                // Check the file exists
                FileMode fileMode = FileMode.Create;
                // Truncate on an existing file and Create otherwise both leave an empty file, so
                // old segments are never kept.
                if (File.Exists(timeSegFilePath))
                {
                    fileMode = FileMode.Truncate;
                }

                // Open the file
                fileStream = new FileStream(timeSegFilePath, fileMode, FileAccess.Write, FileShare.None);
                if (fileStream == null)
                {
                    throw new Exception(string.Format("Can't open file {0}", timeSegFilePath));
                }

                // Create a xml writing object to write the file
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                xmlWriterSettings.IndentChars = "    ";
                xmlWriterSettings.Indent = true;
                xmlWriter = XmlWriter.Create(fileStream, xmlWriterSettings);

                // Time segment root node
                xmlWriter.WriteStartElement("TimeSegments");

                // MSTS version node
                xmlWriter.WriteElementString("Version", "3");
                //caution .. version changes need to be reflected in reading code

                // Write each segment; the explanatory comments go with the first one only
                IBdaTimeSegment[] timeSegments = timeSegInfo.TimeSegments;
                for (int segIndex = 0; segIndex < timeSegments.Length; segIndex++)
                {
                    IBdaTimeSegment segIter = timeSegments[segIndex];

                    // Time segment node & its segment ID
                    xmlWriter.WriteStartElement("TimeSegment");
                    xmlWriter.WriteAttributeString("TimeSegmentID", segIter.ID.ToString(CultureInfo.InvariantCulture));

                    // The explanatory XML comments are written only into the first segment.
                    if (segIndex == 0)
                    {
                        xmlWriter.WriteComment("start time in minutes");
                    }
                    xmlWriter.WriteElementString("StartTime", segIter.StartTime.ToString(CultureInfo.InvariantCulture));

                    if (segIndex == 0)
                    {
                        xmlWriter.WriteComment("end time in minutes");
                    }
                    xmlWriter.WriteElementString("EndTime", segIter.EndTime.ToString(CultureInfo.InvariantCulture));

                    xmlWriter.WriteElementString("NumOfScans", segIter.NumberOfScans.ToString(CultureInfo.InvariantCulture));

                    if (segIndex == 0)
                    {
                        xmlWriter.WriteComment("0=no, 1=yes");
                    }
                    int fixedCycleLength = Convert.ToInt32(segIter.FixedCycleLength);
                    xmlWriter.WriteElementString("FixedCycleLength", fixedCycleLength.ToString(CultureInfo.InvariantCulture));

                    // NaN means a threshold is not set; the element is left out when both
                    // thresholds are NaN.
                    if ((!double.IsNaN(segIter.MsAbsPfThreshold)) ||
                        (!double.IsNaN(segIter.MsRelPfThreshold)))
                    {
                        xmlWriter.WriteStartElement("MsCentroid");
                        if (!double.IsNaN(segIter.MsAbsPfThreshold))
                        {
                            xmlWriter.WriteAttributeString("AbsThresh", segIter.MsAbsPfThreshold.ToString(CultureInfo.InvariantCulture));
                        }

                        if (!double.IsNaN(segIter.MsRelPfThreshold))
                        {
                            xmlWriter.WriteAttributeString("RelThresh", segIter.MsRelPfThreshold.ToString(CultureInfo.InvariantCulture));
                        }

                        xmlWriter.WriteEndElement();
                    }

                    if ((!double.IsNaN(segIter.MsMsAbsPfThreshold)) ||
                        (!double.IsNaN(segIter.MsMsRelPfThreshold)))
                    {
                        xmlWriter.WriteStartElement("MsMsCentroid");
                        if (!double.IsNaN(segIter.MsMsAbsPfThreshold))
                        {
                            xmlWriter.WriteAttributeString("AbsThresh", segIter.MsMsAbsPfThreshold.ToString(CultureInfo.InvariantCulture));
                        }

                        if (!double.IsNaN(segIter.MsMsRelPfThreshold))
                        {
                            xmlWriter.WriteAttributeString("RelThresh", segIter.MsMsRelPfThreshold.ToString(CultureInfo.InvariantCulture));
                        }

                        xmlWriter.WriteEndElement();
                    }

                    // End of TimeSegment
                    xmlWriter.WriteEndElement();
                }

                // IRM Status, but not if status not exists
                if ((int)timeSegInfo.IrmStatus != 0xFF)
                {
                    var irmStatus = (int)timeSegInfo.IrmStatus;
                    xmlWriter.WriteElementString("IRMStatus", irmStatus.ToString(CultureInfo.InvariantCulture));
                }

                // End of TimeSegments
                xmlWriter.WriteEndElement();
            }
            finally
            {
                // The writer is flushed and closed before the FileStream it writes to.
                if (xmlWriter != null)
                {
                    xmlWriter.Flush();
                    xmlWriter.Close();
                }

                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }

        // Writes a default TOF calibration file (DefaultMassCal.xml)
        short IBdaMsWriteUtils.WriteTofDefaultCalibration(string assemblyPath, string dataFilePath,  ITofCal tofCal)
        {
            // Name of default calib file
            const string defaultCalibTemplateName = "DefaultMassCal_Example.xml";

            // Strings used for nodes/attributes in the default cal file
            const string defaultMassCalStr = "DefaultMassCalibration";
            const string defaultCalibrationsStr = "DefaultCalibrations";
            const string defaultCalibrationStr = "DefaultCalibration";
            const string defaultMassCalibrationsStr = "DefaultMassCalibration";
            const string defaultCalibrationIdStr = "DefaultCalibrationID";
            const string stepNodeStr = "STEP";
            const string NUMBERStr = "Number";

            // The values below used to be string constants, but code analysis wanted them to be numbers
            // They'll be cast to strings with Int32.ToString() when they're used.
            const int st1Number = 1;
            const int st2Number = 2;

            // Path delimiter used in accessing nodes in the default cal file
            string pathDelimiter = @"//";

            // To create the default calibration file, you need to
            // already have a data file path with the
            // folder structure defined
            string acqDataPath = ValidateAcqDataPath(dataFilePath, true);

            // Get the file path
            string defaultCalFilePath = Path.Combine(acqDataPath, "DefaultMassCal.xml");

            // Validate the tof calibration
            if (tofCal == null || tofCal.StepCount() <= 0)
            {
                throw new InvalidOperationException("There must be at least one calibration step");
            }

            XmlNode createdDefaultCal = null;
            string xmlPath = string.Empty;
            int defaultMassCalFileNumber = 0;
            try
            {
                // Initialize the default calib file, if necessary
                if (m_defaultCalibNode == null)
                {
                    // Get file path of the template file.
                    string templateFilePath = Path.Combine(assemblyPath, defaultCalibTemplateName);
                    if (!File.Exists(templateFilePath))
                    {
                        throw new Exception(string.Format("Can't find template file {0}", templateFilePath));
                    }

                    // The template file within the same directory as the assembly the file we operate on will go
                    File.Copy(templateFilePath, defaultCalFilePath, true);
                    File.SetAttributes(defaultCalFilePath, FileAttributes.Normal);

                    // Get the calib document
                    m_defaultCalibDoc = new XmlDocument();
                    m_defaultCalibDoc.Load(defaultCalFilePath);

                    // Get "DefaultCalibration"
                    xmlPath = pathDelimiter + defaultMassCalStr +
                              pathDelimiter + defaultCalibrationsStr + pathDelimiter + defaultCalibrationStr;
                    // The template's DefaultCalibration is kept as a deep clone and taken out of
                    // the document, so each call appends a fresh copy.
                    createdDefaultCal = m_defaultCalibDoc.SelectSingleNode(xmlPath);

                    // Save it as a clone template
                    m_defaultCalibNode = createdDefaultCal.CloneNode(true);

                    // Remove the DefaultCalibration that we cloned.
                    createdDefaultCal.ParentNode.RemoveChild(createdDefaultCal);
                    createdDefaultCal = null;
                }

                // Clone the default calibration
                XmlNode defaultMassCalibrationsNode = null;
                xmlPath = pathDelimiter + defaultMassCalibrationsStr + pathDelimiter + defaultCalibrationsStr;
                defaultMassCalibrationsNode = m_defaultCalibDoc.SelectSingleNode(xmlPath);
                createdDefaultCal = m_defaultCalibNode.Clone();
                defaultMassCalibrationsNode.AppendChild(createdDefaultCal);

                // Determine the new default mass cal sequence number
                defaultMassCalFileNumber = defaultMassCalibrationsNode.ChildNodes.Count;
                XmlElement createdDefaultCalEl = createdDefaultCal as XmlElement;
                createdDefaultCalEl.SetAttribute(defaultCalibrationIdStr,
                                                 defaultMassCalFileNumber.ToString(CultureInfo.InvariantCulture));

                // Update the two STEP elements
                for (XmlNode currentNode = createdDefaultCal.FirstChild;
                     currentNode != null;
                     currentNode = currentNode.NextSibling)
                {
                    // STEP elements are matched by the Number attribute, trimmed, with 1 for the
                    // traditional step and 2 for the polynomial one; others are left unchanged.
                    if ((currentNode.NodeType == XmlNodeType.Element) &&
                        (currentNode.Name.ToUpperInvariant() == stepNodeStr))
                    {
                        XmlElement stepNodeElement = currentNode as XmlElement;
                        if (stepNodeElement.GetAttribute(NUMBERStr).Trim() == (st1Number.ToString()))
                        {
                            UpdateDefaultCalStep1(currentNode, tofCal);
                        }
                        else if (stepNodeElement.GetAttribute(NUMBERStr).Trim() == (st2Number.ToString()))
                        {
                            UpdateDefaultCalStep2(currentNode, tofCal);
                        }
                    }
                }

                m_defaultCalibDoc.Save(defaultCalFilePath);

                // Return mass cal file number
            }
            catch (Exception) {
                throw;
            }

            // The ID is narrowed to short for the caller.
            return (short)defaultMassCalFileNumber;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// For StartAndDelta storage, a series longer than 2 is reduced to a first value and a step
        /// taken from the first two elements; for example, 100.0, 100.5, 101.0 becomes 100.0, 0.5.
        /// Arrays of length 2 or less are returned unchanged, as they are taken to already be start
        /// and delta.
        /// </summary>
        protected Array GetDataArrayForStartAndDelta(Object dataArray, DataFileValueDataType dataType,
                                                   PointValueStorageScheme storageScheme)
        {
            // Check if this is actually an array
            var dataArrayObj = dataArray as Array;
            // Other storage schemes pass through the overridable conversion.
            if (storageScheme != PointValueStorageScheme.StartAndDelta)
            {
                return GetDataArrayForFileDataValueType(dataArray, dataType);
            }
            
            // Start and delta values must be passed in an array
            if (dataArrayObj == null)
            {
                throw new ArgumentException(BaseUtilities.GetResourceString("ValueNotAnArray", true));
            }

            // A length-2 array is taken as an existing start and delta pair and is not differenced
            // again.
            if (dataArrayObj.Length <= 2)
                return dataArrayObj;

            // Since we're writing out a trivial array, just convert it
            switch (dataType)
            {
                case DataFileValueDataType.Float:
                    float[] floatArray = new float[2];
                    var floatLocalArray = (float[]) dataArray;
                    if (floatLocalArray != null)
                    {
                        floatArray[0] = floatLocalArray[0];
                        floatArray[1] = floatLocalArray[1] - floatLocalArray[0];
                        dataArrayObj = floatArray;
                    }
                    else
                    {
                        throw new ArgumentException(BaseUtilities.GetResourceString("InvalidArrayType", true));
                    }
                    break;
                case DataFileValueDataType.Double:
                    var doubleArray = new double[2];
                    var dataDoubleArray = (double[]) dataArray;
                    if (dataDoubleArray != null)
                    {
                        doubleArray[0] = dataDoubleArray[0];
                        doubleArray[1] = dataDoubleArray[1] - dataDoubleArray[0];
                        dataArrayObj = doubleArray;
                    }
                    else
                    {
                        throw new ArgumentException(BaseUtilities.GetResourceString("InvalidArrayType", true));
                    }
                    break;
                case DataFileValueDataType.Int16:
                    var shortDataArray = (short[]) dataArray;
                    var shortArray = new short[2];
                    if (shortDataArray != null)
                    {
                        shortArray[0] = shortDataArray[0];
                        // The difference is narrowed back to short, so a step outside the Int16
                        // range wraps around.
                        shortArray[1] = (short) (shortDataArray[1] - shortDataArray[0]);
                        dataArrayObj = shortArray;
                    }
                    else
                    {
                        throw new ArgumentException(BaseUtilities.GetResourceString("InvalidArrayType", true));
                    }
                    break;
                case DataFileValueDataType.Int32:
                    var intDataArray = (int[]) dataArray;
                    var intArray = new int[2];
                    if (intDataArray != null)
                    {
                        intArray[0] = intDataArray[0];
                        intArray[1] = intDataArray[1] - intDataArray[0];
                        dataArrayObj = intArray;
                    }
                    else
                    {
                        throw new ArgumentException(BaseUtilities.GetResourceString("InvalidArrayType", true));
                    }
                    break;
                case DataFileValueDataType.Int64:
                    var int64DataArray = (long[]) dataArray;
                    var int64Array = new long[2];
                    if (int64DataArray != null)
                    {
                        int64Array[0] = int64DataArray[0];
                        int64Array[1] = int64DataArray[1] - int64DataArray[0];
                        dataArrayObj = int64Array;
                    }
                    else
                    {
                        throw new ArgumentException(BaseUtilities.GetResourceString("InvalidArrayType", true));
                    }
                    break;
                // Int8 has no start+delta conversion, and GetByteCount rejects it too.
                case DataFileValueDataType.Int8:
                default:
                    throw new ArgumentException(BaseUtilities.GetResourceString("InvalidArrayType", true));
            }

            return dataArrayObj;
        }

        /// <summary>
        /// Bytes per value are 2 for Int16, 4 for Int32 and Float, and 8 for Int64 and Double; for
        /// example, 250 doubles take 2000 bytes. The multiplication is unchecked, so a very large
        /// count overflows.
        /// </summary>
        protected int GetByteCount(int totalPoints, DataFileValueDataType dataType)
        {
            int byteCount = 0;
            switch (dataType)
            {
                case DataFileValueDataType.Int16:
                    byteCount = (totalPoints * 2);
                    break;
                case DataFileValueDataType.Int32:
                    byteCount = (totalPoints * 4);
                    break;
                case DataFileValueDataType.Int64:
                    byteCount = (totalPoints * 8);
                    break;
                case DataFileValueDataType.Float:
                    byteCount = (totalPoints * 4);
                    break;
                case DataFileValueDataType.Double:
                    byteCount = (totalPoints * 8);
                    break;
                case DataFileValueDataType.Int8:
                default:
                    throw new InvalidDataException("Invalid DataFileValueDataType");
            }

            return byteCount;
        }

        /// <summary>
        /// A start+delta array counts as its length minus 2, clamped at 0, so a 2-element pair
        /// reports 0 points.
        /// </summary>
        protected int GetPointCount(Array array, PointValueStorageScheme storageScheme)
        {
            int pointCt = array.Length;
            if (storageScheme == PointValueStorageScheme.StartAndDelta)
                pointCt -= 2;
            else
                pointCt = array.Length;
            if (pointCt < 0)
                pointCt = 0;
            return pointCt;
        }

        // buffer to accumulate profile spectra bytes to be compressed
        protected byte[] ProfileByteBuffer(int requiredSize)
        {
            if (m_ProfileCombinedPointArray == null || m_ProfileCombinedPointArray.Length < requiredSize)
                m_ProfileCombinedPointArray = new byte[requiredSize];
            return m_ProfileCombinedPointArray;
        }

        // temporary buffer when compressing
        protected byte[] LzfCompressedDataArray(int requiredSize)
        {
            if (m_LzfCompressedArray == null || m_LzfCompressedArray.Length < requiredSize)
                m_LzfCompressedArray = new byte[requiredSize];
            return m_LzfCompressedArray;
        }

        protected LzfCompression LzfCompression
        {
            get
            {
                if (m_lzfCompression == null)
                    m_lzfCompression = new LzfCompression();
                return m_lzfCompression;
            }
        }


        /// <summary>
        /// The array's raw memory is copied byte for byte, so totalBytesToWrite must not be more
        /// than the array's size in bytes, or BlockCopy throws.
        /// </summary>
        protected void WriteProfileDataIntoBinaryFile(System.IO.BinaryWriter profileWriter,
                                                             Array array, int totalBytesToWrite,
                                                             PointValueStorageScheme storageScheme,
                                                             out int pointCountWritten)
        {
            pointCountWritten = 0;
            if (array == null)
            {
                throw new ArgumentException(BaseUtilities.GetResourceString("ValueNotAnArray", true));
            }
            // A zero byte count writes nothing and reports 0 points.
            if (totalBytesToWrite <= 0)
            {
                return;
            }

            if (m_ProfileByteArray == null || m_ProfileByteArray.Length < totalBytesToWrite)
                m_ProfileByteArray = new byte[totalBytesToWrite];

            Buffer.BlockCopy(array, 0, m_ProfileByteArray, 0, totalBytesToWrite);
            profileWriter.Write(m_ProfileByteArray, 0, totalBytesToWrite);

            pointCountWritten = GetPointCount(array, storageScheme);
        }

        // Returns the data as an array to be written for the given file value type
        protected virtual Array GetDataArrayForFileDataValueType(Object dataArray, DataFileValueDataType dataType)
        {
            return dataArray as Array;
        }


        // Verify the instrument data file has a valid path and file name,
        // and it already exists (a file with the right extension), if the
        // 'mustExist' parameter is set to 'true'
        private void ValidateFilePath(string dataFilePath, bool mustExist)
        {
            // Check the caller put in an actual string
            if (String.IsNullOrEmpty(dataFilePath))
            {
                throw new ArgumentNullException();
            }

            // Check there actually is a file extension
            if (Path.GetExtension(dataFilePath).ToLower() != ".d")
            {
                throw new Exception("Data file path must have a .d extension");
            }

            // If the instrument data folder must already exist and it doesn't,
            // throw an exception
            if (mustExist)
            {
                if (!Directory.Exists(dataFilePath))
                {
                    throw new Exception(string.Format("File {0} does not exist", dataFilePath));
                }
            }
        }

        /// <summary>
        /// Both the .d folder and its AcqData subfolder must exist when mustExist is true.
        /// </summary>
        private string ValidateAcqDataPath(string dataFilePath, bool mustExist)
        {
            // Make sure the data file path is valid
            ValidateFilePath(dataFilePath, mustExist);

            // A valid instrument data file has an "AcqData" folder within
            // in it.  Add this path to the file path, and make sure there
            // is a real folder by that path.
            string acqDataPath = Path.Combine(dataFilePath, "AcqData");

            // If the instrument data folder must already exist and it doesn't,
            // throw an exception
            if (mustExist)
            {
                if (!Directory.Exists(acqDataPath))
                {
                    throw new Exception(string.Format("File {0} does not exist", acqDataPath));
                }
            }

            return acqDataPath;
        }

        // Helper method that, recursively removes a directory and all files in it
        private void RemoveDirectory(string dirPath)
        {
            // Only remove the selected folder if it exists
            if (Directory.Exists(dirPath))
            {
                // Remove read only attribute from the files
                // within the folder if there is one
                foreach (string fileToDelete in Directory.GetFiles(dirPath, "*", SearchOption.AllDirectories))
                {
                    File.SetAttributes(fileToDelete, FileAttributes.Normal);
                }

                Directory.Delete(dirPath, true);
            }
        }

        // Helper method to remove MS specific files in the AcqData folder of the data file
        private void RemoveMsSpecificAcqDataFiles(string acqDirPath)
        {
            // Get list of ms file extensions targeted for deletion.
            // Note: this includes partial list.  e.g. no hypothetical chromatogram files start with MS
            List<string> msSpecificFilesToDelete = new List<string>();
            msSpecificFilesToDelete.Add(Path.GetFileNameWithoutExtension("IMSFrame.bin"));
            msSpecificFilesToDelete.Add(Path.GetFileNameWithoutExtension("IMSFrame.xsd"));
            msSpecificFilesToDelete.Add(Path.GetFileNameWithoutExtension("IMSFrameMeth.xml"));
            msSpecificFilesToDelete.Add(Path.GetFileNameWithoutExtension("MSPeak.bin"));
            msSpecificFilesToDelete.Add(Path.GetFileNameWithoutExtension("MSProfile.bin"));
            msSpecificFilesToDelete.Add(Path.GetFileNameWithoutExtension("MSScan.bin"));
            msSpecificFilesToDelete.Add(Path.GetFileNameWithoutExtension("MSScan.xsd"));
            msSpecificFilesToDelete.Add(Path.GetFileNameWithoutExtension("MSTS.xml"));
            msSpecificFilesToDelete.Add(Path.GetFileNameWithoutExtension("MSActualDefs.xml"));
            msSpecificFilesToDelete.Add(Path.GetFileNameWithoutExtension("MSPeriodicActuals.bin"));
            msSpecificFilesToDelete.Add(Path.GetFileNameWithoutExtension("MSScanActuals.bin"));
            msSpecificFilesToDelete.Add(Path.GetFileNameWithoutExtension("DefaultMassCal.xml"));

            // Go through the files on disk, matching file names against those to be deleted.  If there
            // is a match, then set the file's attributes back to normal and delete that puppy!
            string[] allFiles = Directory.GetFiles(acqDirPath, "*.*", SearchOption.TopDirectoryOnly);
            foreach (string fileIter in allFiles)
            {
                string fileName = Path.GetFileNameWithoutExtension(fileIter);
                if (msSpecificFilesToDelete.Contains(fileName))
                {
                    File.SetAttributes(fileIter, FileAttributes.Normal);
                    File.Delete(fileIter);
                }
            }
        }

        // Writes larger set of data (peak list) into the byte files
        private void WritePeakDataIntoBinaryFile(System.IO.BinaryWriter writer, Array array,
                                                           DataFileValueDataType dataType,
                                                           PointValueStorageScheme storageScheme,
                                                           out int pointCountWritten)
        {
            pointCountWritten = 0;
            if (array == null)
            {
                throw new ArgumentException(BaseUtilities.GetResourceString("ValueNotAnArray", true));
            }

            if (array.Length == 0)
                return;


            int bytesToWrite = GetByteCount(array.Length, dataType);

            // Copy the peak array into the byte array...
            // This might require replacing the existing byte array with a new (larger) one
            if (m_PeakByteArray == null || m_PeakByteArray.Length < bytesToWrite)
                m_PeakByteArray = new byte[bytesToWrite];

            Buffer.BlockCopy(array, 0, m_PeakByteArray, 0, bytesToWrite);

            // Write the byte array to disk
            writer.Write(m_PeakByteArray, 0, bytesToWrite);

            // Return the point count
            pointCountWritten = GetPointCount(array, storageScheme);
        }

        /// <summary>
        /// Fills step 1 from the first traditional step found: VALUE Number 1 gets A and Number 2
        /// gets To. A Weighting element is added unless the weighting is Unknown.
        /// </summary>
        private void UpdateDefaultCalStep1(XmlNode stepNode, ITofCal tofCal)
        {
            const string valueUseFlagsStr = "VALUEUSEFLAGS";
            const string valuesStr = "VALUES";
            const string valueStr = "VALUE";
            const string numberStr = "Number";
            const string weightingStr = "Weighting";

            try
            {
                // Get the tof step
                ITofCalStepTrad tofStep = null;
                for (int stepIndex = 0; stepIndex < tofCal.StepCount(); stepIndex++)
                {
                    ITofCalStep tofStepIter = tofCal.GetStep(stepIndex);
                    if (tofStepIter is ITofCalStepTrad)
                    {
                        tofStep = tofStepIter as ITofCalStepTrad;
                        break;
                    }
                }

                if (tofStep == null)
                {
                    throw new Exception("Can't get a traditional step");
                }

                // Update values in the XML document
                for (XmlNode currentNode = stepNode.FirstChild;
                     currentNode != null;
                     currentNode = currentNode.NextSibling)
                {
                    // VALUEUSEFLAGS children are skipped; only the VALUES element is updated.
                    if ((currentNode.NodeType != XmlNodeType.Element) ||
                        (currentNode.Name.ToUpperInvariant() != valueUseFlagsStr))
                    {
                        if ((currentNode.NodeType == XmlNodeType.Element) &&
                            (currentNode.Name.ToUpperInvariant() == valuesStr))
                        {
                            for (XmlNode valueIter = currentNode.FirstChild;
                                 valueIter != null;
                                 valueIter = valueIter.NextSibling)
                            {
                                if ((valueIter.NodeType == XmlNodeType.Element) &&
                                    (valueIter.Name.ToUpperInvariant() == valueStr))
                                {
                                    XmlElement valueIterEl = valueIter as XmlElement;
                                    if ("1" == (valueIterEl.GetAttribute(numberStr).Trim()))
                                    {
                                        valueIter.InnerText = tofStep.A.ToString(CultureInfo.InvariantCulture);
                                    }

                                    if ("2" == (valueIterEl.GetAttribute(numberStr).Trim()))
                                    {
                                        valueIter.InnerText = tofStep.To.ToString(CultureInfo.InvariantCulture);
                                    }
                                }
                            }
                        }
                    }
                }

                // Update weighting
                TofCalWtEnum tofStepWeight = tofStep.Weighting;
                if (tofStepWeight != TofCalWtEnum.Unknown)
                {
                    XmlElement weightingEl = stepNode.OwnerDocument.CreateElement(weightingStr);
                    XmlText txtNode = stepNode.OwnerDocument.CreateTextNode(((int) tofStepWeight).ToString());
                    stepNode.AppendChild(weightingEl);
                    stepNode.LastChild.AppendChild(txtNode);
                }
            }
            catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// Fills step 2 from the first polynomial step found. VALUES is resized to hold
        /// coefficients + 2 entries, TMin and TMax first, then each coefficient. For example, 3
        /// coefficients give 5 values numbered 1 to 5.
        /// </summary>
        private void UpdateDefaultCalStep2(XmlNode stepNode, ITofCal tofCal)
        {
            const string numCoefficientsStr = "NUMBEROFCOEFFICIENTS";
            const string valueUseFlagsStr = "VALUEUSEFLAGS";
            const string valuesStr = "VALUES";
            const string numberStr = "Number";
            const string weightingStr = "Weighting";

            try
            {
                // Get the tof step
                ITofCalStepPoly tofStep = null;
                for (int stepIndex = 0; stepIndex < tofCal.StepCount(); stepIndex++)
                {
                    ITofCalStep tofStepIter = tofCal.GetStep(stepIndex);
                    if (tofStepIter is ITofCalStepPoly)
                    {
                        tofStep = tofStepIter as ITofCalStepPoly;
                        break;
                    }
                }

                if (tofStep == null)
                {
                    throw new Exception("Can't get a polynomial step");
                }

                // Update values in the XML document
                XmlNode currentNode = stepNode.FirstChild;
                var coefficients = tofStep.Coefficients;
                for (;
                     currentNode != null;
                     currentNode = currentNode.NextSibling)
                {
                    if ((currentNode.NodeType == XmlNodeType.Element) &&
                        (currentNode.Name.ToUpperInvariant() == numCoefficientsStr))
                    {
                        // The two extra entries are TMin and TMax, which come before the
                        // coefficients.
                        int newCoeffCt = coefficients.Length + 2;
                        currentNode.InnerText = newCoeffCt.ToString(CultureInfo.InvariantCulture);
                    }
                    else if ((currentNode.NodeType == XmlNodeType.Element) &&
                             (currentNode.Name.ToUpperInvariant() == valueUseFlagsStr))
                    {
                        currentNode.InnerText = tofStep.PowerFlags.ToString(CultureInfo.InvariantCulture);
                    }
                    else if ((currentNode.NodeType == XmlNodeType.Element) &&
                             (currentNode.Name.ToUpperInvariant() == valuesStr))
                    {
                        // The first existing VALUE is the template for added entries, so VALUES
                        // must have at least one child.
                        XmlNode oneValue = currentNode.FirstChild;
                        XmlElement oneValueEl = oneValue as XmlElement;

                        // Get the current number of values in the 'VALUES' node
                        int xmlValueCt = currentNode.ChildNodes.Count;

                        // Expand or contract the values to the right size
                        xmlValueCt = currentNode.ChildNodes.Count;
                        for (; xmlValueCt < coefficients.Length + 2; xmlValueCt++)
                        {
                            XmlNode newNode = oneValue.Clone();
                            oneValue.ParentNode.AppendChild(newNode);
                        }

                        xmlValueCt = currentNode.ChildNodes.Count;
                        // Trailing entries are removed until the count matches; the first node
                        // stays, since it is reused for TMin.
                        for (; xmlValueCt > coefficients.Length + 2; xmlValueCt--)
                        {
                            XmlNode lastNode = oneValue.ParentNode.LastChild;
                            oneValue.ParentNode.RemoveChild(lastNode);
                        }

                        // Set the new values
                        int attrNum = 0;
                        int coeffIdx = 0;

                        // Set the Tmin and Tmax first...
                        oneValueEl = oneValue as XmlElement;
                        oneValueEl.SetAttribute(numberStr, (++attrNum).ToString(CultureInfo.InvariantCulture));
                        oneValue.InnerText = tofStep.TMin.ToString(CultureInfo.InvariantCulture);
                        oneValue = oneValue.NextSibling;

                        oneValueEl = oneValue as XmlElement;
                        oneValueEl.SetAttribute(numberStr, (++attrNum).ToString(CultureInfo.InvariantCulture));
                        oneValue.InnerText = tofStep.TMax.ToString(CultureInfo.InvariantCulture);
                        oneValue = oneValue.NextSibling;

                        // Then set the polynomial coefficients ...
                        coeffIdx = 0;
                        for (++attrNum; attrNum <= coefficients.Length + 2; attrNum++)
                        {
                            oneValueEl = oneValue as XmlElement;
                            oneValueEl.SetAttribute(numberStr, attrNum.ToString(CultureInfo.InvariantCulture));
                            oneValue.InnerText = coefficients[coeffIdx].ToString(CultureInfo.InvariantCulture);
                            coeffIdx++;

                            oneValue = oneValue.NextSibling;
                        }
                    }
                }

                // Update weighting
                TofCalWtEnum tofStepWeight = tofStep.Weighting;
                // Step 2 leaves out Weighting when it is None, while step 1 checks for Unknown.
                if (tofStepWeight != TofCalWtEnum.None)
                {
                    XmlElement weightingEl = stepNode.OwnerDocument.CreateElement(weightingStr);
                    XmlText txtNode = stepNode.OwnerDocument.CreateTextNode(((int) tofStepWeight).ToString());
                    stepNode.AppendChild(weightingEl);
                    stepNode.LastChild.AppendChild(txtNode);
                }
            }
            catch (Exception) {
                throw;
            }
        }



        private RlzByteCompression RlzByteCompressor
        {
            get
            {
                if (m_compressorRlzByte == null) 
                    m_compressorRlzByte = new RlzByteCompression();
                return m_compressorRlzByte;
            }
        }


        #endregion
    }




}
