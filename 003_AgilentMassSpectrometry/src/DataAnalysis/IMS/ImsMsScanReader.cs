/*
 * Loads an IMS MSScan.bin file and its MSScan.xsd schema from the AcqData folder of a data
 * directory. ReadFile loads and checks the schema first. It then copies the whole binary file into
 * memory, reads the fixed header and the spectrum format table, and walks the scan records
 * starting at the header's record offset. The schema drives record parsing: its field order
 * decides which values each record holds, and its declared storage type decides how many bytes
 * each GetAs helper consumes. The header and the record collection are shared fields that keep
 * their results until the next ReadFile or Close.
 */
using System;
using System.IO;
using System.Data;
using Agilent.MassSpectrometry;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    /// <summary>
    /// ImsMsScanReader reads and contains the information contained in an
    /// Agilent IMS MSScan Binary file
    /// </summary>
    internal class ImsMsScanReader
    {
        /// <summary>
        /// Serves as an upper limit for the bin file version in ValidateHeaderInfo and a lower
        /// limit for the schema version in ReadFile. With 3 here, a version 3 file and a version 3
        /// schema both pass. A version 4 file is refused, and so is a version 2 schema.
        /// </summary>
        private const int SUPPORTED_FILE_VERSION = 3;

        /// <summary>
        /// Loaded in ReadFile and then consulted for the type and order of every field of every
        /// scan record, so it must be set before ReadScans runs.
        /// </summary>
        private IMsScanSchemaReader m_scanSchema = null; // The XML schema for the MSScan.bin file
        /// <summary>
        /// Keyed by ScanId. It stays null until the first ReadFile, and Close sets it back to null,
        /// so callers of ScanRecords must handle null.
        /// </summary>
        private ImsScanRecordCollection m_scanRecords;
        /// <summary>
        /// Holds the header values and the spectrum format table read from the start of the file.
        /// Close puts a fresh empty header here instead of null, so the header properties below
        /// stay callable after Close.
        /// </summary>
        private MsScanFileHeader m_msScanFileHeader;


        /// <summary>
        /// Width in bytes of the checksum block that follows the file type in the header.
        /// ReadFileHeader copies these bytes into the header as they are.
        /// </summary>
        private const int MAXCHECKSUMBYTES = 64;

        /// <summary>
        /// Create the reader
        /// </summary>
        public ImsMsScanReader()
        {
            m_scanSchema = null;
            m_msScanFileHeader = new MsScanFileHeader();
            m_scanRecords = null;
        }

        /// <summary>
        /// Close the open data file
        /// </summary>
        public void Close()
        {
            // Only the header and the records are reset. m_scanSchema is kept, so MsScanSchema
            // still returns the schema from the last ReadFile.
            m_msScanFileHeader = new MsScanFileHeader();
            m_scanRecords = null;
        }

        /// <summary>
        /// Return the file header info for the file
        /// </summary>
        public MsScanFileHeader MsScanFileHeader
        {
            get { return m_msScanFileHeader; }
        }

        /// <summary>
        /// Device type that created the file.
        /// </summary>
        public DeviceType DeviceType
        {
            get { return m_msScanFileHeader.DeviceType; }
        }

        /// <summary>
        /// File Version
        /// </summary>
        public int FileVersion
        {
            get { return m_msScanFileHeader.FileVersion; }
        }

        /// <summary>
        /// Number of spectra per scan 
        /// i.e. the number of formats that have actual spectrum data
        /// </summary>
        public int NumOfSpectraPerScan
        {
            // Taken from the header as read. Once ValidateHeaderInfo has passed, it is at least
            // one and no more than NumOfSpectraFormats.
            get { return m_msScanFileHeader.NumSpectraPerScan; }
        }

        /// <summary>
        /// NumOfSpectraFormats = Number of total spectrum data formats. 
        /// Number of XSampling (Bins) formats + MSStorageMode formats
        /// </summary>
        public int NumOfSpectraFormats
        {
            // Counts every format in the table, so it can be larger than NumOfSpectraPerScan.
            get { return (int)(m_msScanFileHeader.SpectrumFormats.Count); }
        }

        /// <summary>
        /// The scan records in the file.
        /// </summary>
        public ImsScanRecordCollection ScanRecords
        {
            get { return m_scanRecords; }
        }

        /// <summary>
        /// The spectrum data storage formats.
        /// </summary>
        public IMsSpecFmtCollection SpectrumFormats
        {
            get { return m_msScanFileHeader.SpectrumFormats; }
        }
        
        #region Public functions

        /// <summary>
        /// Read the MSScan.bin and associated schema file
        /// </summary>
        /// <param name="dataFilePath">path to the ".d" data directory.</param>
        /// <param name="maxRecords">number of records to read. -1 = all.</param>
        /// <exception cref="Exception">Various</exception>
        /// <exception cref="IOException">Various</exception>
        public void ReadFile(string dataFilePath, int maxRecords)
        {
            // Resetting first means a failed read never leaves header values from an earlier file
            // behind.
            Close();
            m_scanRecords = new ImsScanRecordCollection(dataFilePath);

            if (dataFilePath == null)
                throw new ArgumentNullException("dataFilePath");

            // Both files must sit in the AcqData subfolder of the given directory. For a directory
            // Sample.d this gives Sample.d/AcqData/MSScan.bin and Sample.d/AcqData/MSScan.xsd.
            string scanBinFilePath = Path.Combine(dataFilePath, "AcqData", "MSScan.bin");
            string scanSchemaFilePath = Path.Combine(dataFilePath, "AcqData", "MSScan.xsd");

            // A missing file is reported with a plain Exception, while the format errors further
            // on use IOException.
            if (!File.Exists(scanBinFilePath))
                throw new Exception(string.Format("File {0} does not exist.", scanBinFilePath));

            if (!File.Exists(scanSchemaFilePath))
                throw new Exception(string.Format("File {0} does not exist.", scanSchemaFilePath));

            FileStream fileStream = null;
            MemoryStream memStrm = null;
            BinaryReader binReader = null;
            try
            {
                m_scanSchema = null;
                try
                {
                    // Initial reading of schema file must resolve the element structure for bin file
                    m_scanSchema = new MsScanSchemaReader();
                    // The finally block closes the schema reader right after ReadSchema. The
                    // validation, version and field lookups that follow are still made on
                    // m_scanSchema after that Close.
                    m_scanSchema.ReadSchema(scanSchemaFilePath);
                }
                finally
                {
                    if (m_scanSchema != null)
                        m_scanSchema.Close();
                }

                string validationError;
                // A schema that fails validation stops the load before the binary file is opened.
                // The resource message receives the schema path and the validation text.
                if (!m_scanSchema.ValidateSchema(out validationError))
                {
                    string msg = BaseUtilities.GetResourceString(FAResourceKeys.SCHEMA_VALIDATION_ERROR, true);
                    throw new IOException(string.Format(msg, scanSchemaFilePath, validationError));
                }

                // Schemas older than SUPPORTED_FILE_VERSION are refused here. The bin file's own
                // version is checked against the same constant as an upper limit in
                // ValidateHeaderInfo.
                if (m_scanSchema.SchemaVersion < SUPPORTED_FILE_VERSION)
                {
                    string msg = BaseUtilities.GetResourceString(FAResourceKeys.INVALID_SCHEMA_FILE_VERSION, true);
                    throw new IOException(string.Format(msg, m_scanSchema));
                }

                // FileShare.ReadWrite allows the file to be opened even while another process
                // still has it open for writing.
                fileStream = new FileStream(scanBinFilePath, FileMode.Open,
                                            FileAccess.Read, FileShare.ReadWrite);

                // the file appears to be smaller than MSScans.bin is announcing
                // so we're going to try reading the entire contents into memory

                int len = (int)fileStream.Length;
                // The length is cast to int and the whole file is held in one byte array. From
                // here on everything is parsed from memory, and the file handle is released at
                // once.
                Byte[] rawArray = new Byte[len];
                fileStream.Read(rawArray, 0, len);
                fileStream.Close();
                fileStream = null;

                memStrm = new MemoryStream(rawArray);
                binReader = new BinaryReader(memStrm);

                // This populates the m_msScanFileHeader and m_scanRecords
                ReadFileHeader(ref binReader);
                // Must come after ReadFileHeader, which fills ScanRecordOffset, ScanRecordPadding
                // and NumSpectraPerScan; ReadScans depends on all three.
                ReadScanRecords(ref binReader, maxRecords);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Normally fileStream is already null here. It is closed only when an exception
                // came between opening it and the early Close above.
                if (fileStream != null)
                    fileStream.Close();
                fileStream = null;

                // Closing the BinaryReader also closes the MemoryStream it wraps, so memStrm only
                // needs its reference dropped.
                if (binReader != null)
                    binReader.Close();
                binReader = null;

                memStrm = null;
            }
        }
        #endregion // end public

        /// <summary>
        /// Null before the first ReadFile.
        /// </summary>
        public IMsScanSchemaReader MsScanSchema { get { return m_scanSchema; } }

        #region Main load functions

        /// <summary>
        /// Read and save the File Header and Spectrum Format info
        /// Populates m_msScanFileHeader variable
        /// </summary>
        /// <param name="binReader"></param>
        private void ReadFileHeader(ref BinaryReader binReader)
        {
            // The header has a fixed little-endian layout: a file type Int32, 64 checksum bytes,
            // then six Int32 values (version, device type, spectra per scan, format count, record
            // padding, record offset). That makes 92 bytes in all, and the spectrum format table
            // follows directly.
            try
            {
                // Always reading from the beginning - we know the exact format

                binReader.BaseStream.Seek(0, SeekOrigin.Begin);

                // File Type
                m_msScanFileHeader.FileType = (FileType)binReader.ReadInt32();

                // Skipping over CheckSum documented as bytes 
                m_msScanFileHeader.CheckSum = binReader.ReadBytes(MAXCHECKSUMBYTES);

                // File Version 
                m_msScanFileHeader.FileVersion = binReader.ReadInt32();

				// The raw Int32 is cast without a range check, so an unknown number still becomes
				// a DeviceType value. ValidateHeaderInfo refuses only DeviceType.None.
				int dvtEnum = binReader.ReadInt32();
                m_msScanFileHeader.DeviceType = (DeviceType)dvtEnum;

                // Binning/NumofSpectra per scan (actual spectrum data)
                // The actual number of spectrum data formats return in TotalFormats (below)
                m_msScanFileHeader.NumSpectraPerScan = binReader.ReadInt32();

                // Total Number of formats
                int numTotalFormats = binReader.ReadInt32();

                // Padding is the number of bytes skipped after each record. Offset is the absolute
                // stream position of the first record. ReadScans uses both.
                m_msScanFileHeader.ScanRecordPadding = binReader.ReadInt32();
                m_msScanFileHeader.ScanRecordOffset = binReader.ReadInt32();
                

                // This populates m_msScanFileHeader.SpectrumFormats
                ReadSpectrumFormats(binReader, numTotalFormats);

                // Then check the device type
                ValidateHeaderInfo();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Read the Spectrum Formats in MSScan.bin binary file
        /// Saves the formats to m_msScanFileHeader.SpectrumFormats
        /// </summary>
        /// <param name="binReader">binary reader for the file</param>
        /// <param name="numFormats">number of Spectrum Formats in the file</param>
        private void ReadSpectrumFormats(BinaryReader binReader, int numFormats)
        {
            // A fresh collection replaces any earlier one. Each entry holds five Int32 values (ID,
            // storage mode, compression, X sampling type, values per point), followed by that many
            // 24-byte value formats. A format with two values per point therefore takes 20 + 48 =
            // 68 bytes.
            m_msScanFileHeader.SpectrumFormats =
               new MsSpecFmtCollection();

            // For each of the spectrum formats, all the values for the fields are in the file
            for (int iFormat = 0; iFormat < numFormats; iFormat++)
            {
                MsSpecFmt specFmt = new MsSpecFmt();
                // The internal interface exposes the setters. The same object is later added
                // through its public IMsSpectrumFmt view.
                IMsSpectrumFmtInternal specFmtInternal = (IMsSpectrumFmtInternal)specFmt;

                specFmtInternal.ID = (short)(binReader.ReadInt32());

                // MSStorage mode
                specFmtInternal.MsStorageMode = (MSStorageMode)(binReader.ReadInt32());

                // Compression Scheme
                specFmtInternal.CompressionScheme = (CompressionScheme)(binReader.ReadInt32());

                // XType ( bin, times, ...)
                specFmtInternal.XSamplingType = (XSamplingType)(binReader.ReadInt32());

                // ValuesPerPoint (Moleculer Weight, intensity..)
                int iVal = binReader.ReadInt32();
                // The value formats are read straight after their count, which leaves the stream
                // positioned at the start of the next format entry.
                ReadPointValueFormats(binReader, specFmt, iVal);

                // now validate, all the info.
                ValidateSpectrumFmt(specFmt);

                // Add to the list OF SPECTRUM FORMATS
                IMsSpectrumFmt specFmtToBeUsed = specFmt as IMsSpectrumFmt;
                // Validation runs before Add, so the duplicate ID check compares only against
                // formats added in earlier iterations. The collection is keyed by format ID.
                m_msScanFileHeader.SpectrumFormats.Add(specFmtToBeUsed.ID, specFmtToBeUsed);
            }
        }

        // This can force an error to be thrown
        /// <summary>
        /// Ensures spectrum format has acceptable values
        /// </summary>
        /// <param name="specFmt"></param>
        private void ValidateSpectrumFmt(IMsSpectrumFmt specFmt)
        {
            string msg;

            // IDs must be positive and unique within the table. A format with ID 0 throws
            // IOException, and so does a second format that repeats ID 2.
            if (specFmt.ID <= 0)
            {
                msg = BaseUtilities.GetResourceString(FAResourceKeys.ILLEGAL_ID_VALUE, true);
                throw new IOException(string.Format(msg, "IMsSpectrumFmt"));
            }

            if (m_msScanFileHeader.SpectrumFormats.ContainsKey(specFmt.ID))
            {
                msg = BaseUtilities.GetResourceString(FAResourceKeys.NONUNIQUE_ID, true);
                throw new IOException(string.Format(msg, "IMsSpectrumFmt", specFmt.ID));
            }


            // Currently only XSampling and Profile are supported
            if ((specFmt.MsStorageMode != MSStorageMode.MsStorageMode_XSampling) &&
                (specFmt.MsStorageMode != MSStorageMode.MsStorageMode_Profile))
            {
                // Any storage mode other than XSampling or Profile stops the whole header read.
                msg = BaseUtilities.GetResourceString(FAResourceKeys.UNSUPPORTED_VALUE, true);
                throw new IOException(string.Format(msg, "IMsSpectrumFmt.MsStorageMode"));
            }

            // An undefined X sampling type is refused outright.
            if (specFmt.XSamplingType == XSamplingType.XType_Undefined)
            {

                // Currently defining as an error - will rethink when more is known 
                // about the BPC/TIC string.

                msg = BaseUtilities.GetResourceString(FAResourceKeys.UNSUPPORTED_VALUE, true);
                throw new IOException(string.Format(msg, "IMsSpectrumFmt.XSamplingMode"));
            }

            // ListSize 
            // Again not exactly sure what we're expecting here
            if ((specFmt.NumValuesPerPoint < 2) && specFmt.XSamplingType == XSamplingType.XType_Undefined)
            {
                // May be an issue here 
                msg = BaseUtilities.GetResourceString(FAResourceKeys.UNSUPPORTED_VALUE, true);
                throw new IOException(string.Format(msg, "IMsSpectrumFmt.NumValuesPerPoint"));
            }

            // PointValueFmts
            for (int iVal = 0; iVal < specFmt.NumValuesPerPoint; iVal++)
            {
                // The only requirement placed on each value format is a positive ID.
                IMsValueFmt pointVal = specFmt.PointValueFmt(iVal);


                // ID
                if (pointVal.ID <= 0)
                {
                    msg = BaseUtilities.GetResourceString(FAResourceKeys.ILLEGAL_ID_VALUE, true);
                    throw new IOException(string.Format(msg, "ImsValueFmt"));
                }

            }
        }

        // This can force an error to be thrown
        /// <summary>
        /// Checks data read in file header for valid information.
        /// </summary>
        private void ValidateHeaderInfo()
        {
            // Called only after the format table has been read, so the format-count checks below
            // see the complete collection.
            string msg;

            // Checking File Type
            if (m_msScanFileHeader.FileType != FileType.MsScan)
            {
                msg = BaseUtilities.GetResourceString(FAResourceKeys.BAD_FILE_TYPE, true);
                throw new IOException(string.Format(msg, m_msScanFileHeader.FileType, FileType.MsScan));
            }

            // Check version 
            if (m_msScanFileHeader.FileVersion > SUPPORTED_FILE_VERSION)
            {
                // A file version newer than SUPPORTED_FILE_VERSION is refused. Older versions pass
                // this check.
                msg = BaseUtilities.GetResourceString(FAResourceKeys.BAD_FILE_TYPE, true);
                throw new IOException(string.Format(msg, m_msScanFileHeader.FileVersion, SUPPORTED_FILE_VERSION)); ;
            }

            // Device type
            if (m_msScanFileHeader.DeviceType == DeviceType.None)
            {
                // DeviceType.None is the only device type refused here.
                msg = BaseUtilities.GetResourceString(FAResourceKeys.UNSUPPORTED_VALUE, true);
                throw new IOException(string.Format(msg, "MSScan.bin DeviceType"));
            }

            // At least one SpectrumFormat
            if (m_msScanFileHeader.SpectrumFormats == null || m_msScanFileHeader.SpectrumFormats.Count <= 0)
            {
                msg = BaseUtilities.GetResourceString(FAResourceKeys.UNSUPPORTED_VALUE, true);
                throw new IOException(string.Format(msg, "MSScan.bin number of spectrum formats"));
            }

            // At least one spectra per scan
            if (m_msScanFileHeader.NumSpectraPerScan <= 0)
            {
                // A header with zero or negative spectra per scan is refused.
                msg = BaseUtilities.GetResourceString(FAResourceKeys.UNSUPPORTED_VALUE, true);
                throw new IOException(string.Format(msg, "MSScan.bin number of spectra per scan"));
            }

            // Make sure we have enough SpectrumFormats for all the spectrum
            if (m_msScanFileHeader.NumSpectraPerScan > m_msScanFileHeader.SpectrumFormats.Count)
            {
                // The spectra per scan may not exceed the number of formats. With 3 formats, a
                // header announcing 2 or 3 spectra per scan passes, while 4 throws.
                msg = BaseUtilities.GetResourceString(FAResourceKeys.NOT_ENOUGH_FORMATS, true);
                throw new IOException(string.Format(msg));
            }
        }

        /// <summary>
        /// Reads valuesPerPoint entries of 24 bytes each and appends them to specFmt in file order.
        /// Each entry holds an ID (Int32 kept as short), a data value type (Int32), a scale factor
        /// (double), a file value data type (Int32) and a storage scheme (Int32). A count of zero
        /// or less reads nothing.
        /// </summary>
        private void ReadPointValueFormats(BinaryReader binReader, IMsSpectrumFmtInternal specFmt, int valuesPerPoint)
        {
            for (int iVal = 0; iVal < valuesPerPoint; iVal++)
            {
                IMsValueFmtInternal ValueFormat = new MsValueFmt();

                ValueFormat.ID = (short)(binReader.ReadInt32());

                ValueFormat.DataValueType = (DataValueType)(binReader.ReadInt32());

                ValueFormat.ScaleFactor = binReader.ReadDouble();

                ValueFormat.FileValueDataType = (DataFileValueDataType)(binReader.ReadInt32());

                ValueFormat.StorageScheme = (PointValueStorageScheme)(binReader.ReadInt32());

                specFmt.AddValueFmt(ValueFormat as IMsValueFmt);

            }

        }

        /// <summary>
        /// Read the scan records stored in the binary file.
        /// Populates the m_scanRecords class variable.
        /// </summary>
        /// <param name="binReader">binary reader for the file</param>
        /// <param name="maxRecords">number of records to read. -1=all.</param>
        private void ReadScanRecords(ref BinaryReader binReader, int maxRecords)
        {
            try
            {
                // Clearing first keeps out records from any earlier read into the same collection.
                m_scanRecords.Clear();

                long totalRecords = 0;
                // A negative maxRecords means read until the data runs out; int.MaxValue only acts
                // as a bound.
                if (maxRecords < 0)
                {
                    totalRecords = ReadScans(ref binReader, int.MaxValue);
                }
                else
                {
                    // A positive maxRecords must be met exactly: asking for 10 when the file holds
                    // 7 throws after the 7 are read. A maxRecords of 0 reaches ReadScans as a
                    // limit of 0, which means no limit there, so every record is read and this
                    // check passes.
                    totalRecords = ReadScans(ref binReader, maxRecords);
                    if (totalRecords < maxRecords)
                        throw new Exception(string.Format("Asked for {0} records, but only read {1}", maxRecords, totalRecords));
                }
            }
            catch (Exception e)
            {
                string Message = e.Message;

                // On any failure the partly filled collection is emptied before the exception
                // propagates, so a failed load leaves ScanRecords empty.
                m_scanRecords.Clear();

                throw;
            }
        }

        /// <summary>
        /// Returns the number of records added. Records are parsed strictly in sequence, starting
        /// at ScanRecordOffset.
        /// </summary>
        private long ReadScans(ref BinaryReader binReader, long maxScansToRead)
        {
            long streamLength = binReader.BaseStream.Length;

            // Read all the scan records
            // Now we're reading the scan records - these are a
            // a sequential storage of fields in the file - 
            // random access is not an option.

            IImsScanRecord scanRecord              = null;
			IImsScanRecord previousScanRecord      = null;

            binReader.BaseStream.Seek(m_msScanFileHeader.ScanRecordOffset, SeekOrigin.Begin);
            int scanIndex = 0;

            Stream stream = binReader.BaseStream;
            // bytesRead holds an absolute stream position, starting at the record offset, rather
            // than a byte count.
            long bytesRead = stream.Position;

            // need to adjust not only for the known record padding
            // for adjustments in the number of data points saved

            long estimatedRecordSize = -1;

            try
            {
                while (bytesRead < streamLength)
                {
                    // A limit of 0 or less never stops the loop, so only the position estimate
                    // ends it.
                    if ((maxScansToRead > 0) && (scanIndex >= maxScansToRead))
                        break;

                    // Create/read header fields
                    scanRecord = ReadAndValidateData(ref binReader, scanIndex,
                                                     previousScanRecord, m_msScanFileHeader.NumSpectraPerScan);
                    // ScanId must be unique across the file. A repeated ScanId throws IOException,
                    // and ReadScanRecords then empties the collection.
                    if (m_scanRecords.ContainsKey(scanRecord.ScanId))
                    {
                        string msg = BaseUtilities.GetResourceString(FAResourceKeys.NONUNIQUE_ID, true);
                        throw new IOException(string.Format(msg, "MSScan record", scanRecord.ScanId));
                    }

                    m_scanRecords.Add(scanRecord.ScanId, scanRecord);

                    // Padding bytes after each record are skipped by seeking, not read.
                    if (m_msScanFileHeader.ScanRecordPadding != 0)
                        stream.Seek(m_msScanFileHeader.ScanRecordPadding, SeekOrigin.Current);

                    previousScanRecord = scanRecord;
                    scanIndex++;

                    // The size of the first record, padding included, is measured once and then
                    // added for every record. With offset 512 and a first record of 96 bytes plus
                    // 4 bytes of padding, the size is 100. For a 1012-byte file, bytesRead then
                    // runs 512, 612, 712, 812, 912, 1012, so five records are read.
                    if (estimatedRecordSize < 0)
                        estimatedRecordSize = stream.Position - bytesRead;

                    bytesRead += estimatedRecordSize;
                }
            }
            catch (Exception e)
            {
                string Message = e.Message;

                throw;
            }
            return scanIndex;
        }

        /// <summary>
        /// Builds one scan record by walking the schema's fields in schema order, reading each
        /// value at the width the schema declares. Reading starts with the field after HorzNum and
        /// stops at the first spectrum-data or check field.
        /// </summary>
        private IImsScanRecord ReadAndValidateData(ref BinaryReader binReader, int rowCount,
                                                   IImsScanRecord prevScanRecord, int spectraCount)
        {
            // create the new record
             ImsScanRecord newScanRecord = new ImsScanRecord();

            // We will store the parameters for different specFmt in the String Name-Value pairs
            IMsSpecAccessParamsInternal specFmtParams_bin = null;
            IMsSpecAccessParamsInternal specFmtParams_prof = null;

            int i;
            // The loop runs up to Count inclusive.
            for (i = m_scanSchema.FieldNumber(MsScanHdrField.HorzNum) + 1; i <= m_scanSchema.Count; i++) // start after mandatory HorzNum
            {
                // The on-disk record layout follows this schema order exactly.
                MsScanHdrField nextField = m_scanSchema.Field(i);

                // Don't read past the sentinel value -  if we did, the scan records must have
                // variable lengths - prohibiting those meant reading in header was more
                // controlled than it could be. Now the reading of the scan field values must
                // just stop when the sentinel field is reached.
                // Also unneccessary to read past end of fields we're interested in. Both
                // Instrument Method File and Channell Methods File contain records for each
                // field that are variable length (unless every one of their children have
                // default values.) It is just easier in general to stop reading after the last
                // interesting fields.
                
                // Specifically, MsScanHdrField.MzPositions, MsScanHdrField.PkIntensities,
                // MsScanHdrField.ZData, and MsScanHdrField.ScanSchemaCheck 
                // for the IMS
                if ((nextField == MsScanHdrField.MzPositions) ||  
                    (nextField == MsScanHdrField.PkIntensities) ||
                    (nextField == MsScanHdrField.ZData) ||
                    (nextField == MsScanHdrField.ScanSchemaCheck))
                    break;

                // Every field between HorzNum and the first stop field must have a supported case
                // below. Any other field throws UnrecognizedFieldException and aborts the whole
                // load.
                switch (nextField)
                {
                    // NOTE: order here is dependent on order in ScanSchema file for IMS .bin file
                    //  This order must be consistent because the field schema is not here, but
                    //  in the ScanSchema
                    case MsScanHdrField.ScanId:
                        // ScanId becomes the collection key in ReadScans. A schema without it
                        // leaves every record at -1, so the second record fails the uniqueness
                        // check.
                        newScanRecord.ScanIdValue =
                            GetAsInt32(binReader, nextField);
                        break;

                    // FrameID is required: a record that leaves it at the default -1, or reads 0,
                    // fails the check after the loop.
                    case MsScanHdrField.FrameID:
                        newScanRecord.FrameIDValue =
                            GetAsInt16(binReader, nextField);
                        break;

                    case MsScanHdrField.BaseAbund:
                        newScanRecord.BaseAbundValue =
                            GetAsInt32(binReader, nextField);
                        break;

                    case MsScanHdrField.BaseMsBin:
                        newScanRecord.BaseMsBinValue =
                            GetAsInt32(binReader, nextField);
                        break;

                    case MsScanHdrField.DetectorGain:
                        newScanRecord.DetectorGainValue =
                            (IonDetectorGain)GetAsInt16(binReader, nextField);
                        break;

                    case MsScanHdrField.DriftBin:
                        newScanRecord.DriftBinValue =
                            GetAsInt16(binReader, nextField);
                        break;

                    case MsScanHdrField.FirstNzMsBin:
                        newScanRecord.FirstNzMsBinValue =
                            (int)GetAsInt32(binReader, nextField);
                        break;

                    case MsScanHdrField.LastNzMsBin:
                        newScanRecord.LastNzMsBinValue =
                            GetAsInt32(binReader, nextField);
                        break;

                    // Peak and profile fields fill two separate access-parameter objects, each
                    // created when the first field of its group appears. A record with no fields
                    // from a group leaves that group's params null.
                    case MsScanHdrField.PeakParams_SpecFmtID:
                        if (specFmtParams_bin == null)
                            specFmtParams_bin = new MsSpecAccessParams();
                        specFmtParams_bin.SpecFmtId = (short)GetAsInt16(binReader, nextField);
                        break;

                    case MsScanHdrField.PeakParams_ByteCount:
                        if (specFmtParams_bin == null)
                            specFmtParams_bin = new MsSpecAccessParams();
                        specFmtParams_bin.ByteCount =
                            GetAsInt32(binReader, nextField);
                        break;

                    case MsScanHdrField.PeakParams_MaxMz:
                        if (specFmtParams_bin == null)
                            specFmtParams_bin = new MsSpecAccessParams();
                        specFmtParams_bin.MaxMz =
                            GetAsDouble(binReader, nextField);
                        break;

                    case MsScanHdrField.PeakParams_MinMz:
                        if (specFmtParams_bin == null)
                            specFmtParams_bin = new MsSpecAccessParams();
                        specFmtParams_bin.MinMz =
                            GetAsDouble(binReader, nextField);
                        break;

                    case MsScanHdrField.PeakParams_ByteOffset:
                        if (specFmtParams_bin == null)
                            specFmtParams_bin = new MsSpecAccessParams();
                        specFmtParams_bin.ByteOffset =
                            GetAsInt64(binReader, nextField);
                        break;

                    case MsScanHdrField.PeakParams_PointCount:
                        if (specFmtParams_bin == null)
                            specFmtParams_bin = new MsSpecAccessParams();
                        specFmtParams_bin.PointCount = (int)GetAsInt32(binReader, nextField);
                        break;

                    case MsScanHdrField.ProfileParams_SpecFmtID:
                        if (specFmtParams_prof == null)
                            specFmtParams_prof = new MsSpecAccessParams();
                        specFmtParams_prof.SpecFmtId = (short)GetAsInt16(binReader, nextField);
                        break;

                    case MsScanHdrField.ProfileParams_ByteCount:
                        if (specFmtParams_prof == null)
                            specFmtParams_prof = new MsSpecAccessParams();
                        specFmtParams_prof.ByteCount =
                            GetAsInt32(binReader, nextField);
                        break;

                    case MsScanHdrField.ProfileParams_FullByteCount:
                        if (specFmtParams_prof == null)
                            specFmtParams_prof = new MsSpecAccessParams();
                        specFmtParams_prof.FullByteCount =
                            GetAsInt32(binReader, nextField);
                        break;

                    case MsScanHdrField.ProfileParams_ByteOffset:
                        if (specFmtParams_prof == null)
                            specFmtParams_prof = new MsSpecAccessParams();
                        specFmtParams_prof.ByteOffset =
                            GetAsInt64(binReader, nextField);
                        break;

                    case MsScanHdrField.ProfileParams_PointCount:
                        if (specFmtParams_prof == null)
                            specFmtParams_prof = new MsSpecAccessParams();
                        specFmtParams_prof.PointCount = (int)GetAsInt32(binReader, nextField);
                        break;

                    case MsScanHdrField.ProfileParams_NzPointCount:
                        if (specFmtParams_prof == null)
                            specFmtParams_prof = new MsSpecAccessParams();
                        specFmtParams_prof.NzPointCount = (int)GetAsInt32(binReader, nextField);
                        break;
                                     
                    // Every stored value is read through a GetAs helper, which converts it from
                    // the width the schema declares.
                    case MsScanHdrField.TIC:
                       newScanRecord.TicValue = 
                            GetAsDouble(binReader, MsScanHdrField.TIC);
                        break;

                    case MsScanHdrField.TfsBaseAbund:
                        newScanRecord.TfsBaseAbundValue =
                            GetAsDouble(binReader, nextField);
                        break;

                    case MsScanHdrField.TfsBaseMz:
                        newScanRecord.TfsBaseMzValue =
                            GetAsDouble(binReader, nextField);
                        break;

                    // Reserved fields are read only to move the stream forward by the width the
                    // schema gives them, and their values are discarded. This one also requires
                    // byte storage.
                    case MsScanHdrField.ProfileParams_Reserved1:
                       GetAsByte(binReader, nextField);
                            break;

                    case MsScanHdrField.ProfileParams_Reserved2:
                        // The value is discarded, but GetAsDouble still marks the field as having
                        // values.
                        GetAsDouble(binReader, nextField);
                        break;

                    case MsScanHdrField.ProfileParams_Reserved3:
                        GetAsSingle(binReader, nextField);
                        break;

                    case MsScanHdrField.ProfileParams_Reserved4:
                        GetAsInt32(binReader, nextField);
                        break;

                    case MsScanHdrField.ProfileParams_Reserved5:
                        GetAsInt64(binReader, nextField);
                        break;

                    case MsScanHdrField.ProfileParams_Reserved6:
                        GetAsInt16(binReader, nextField);
                        break;

                    // Fields not supported for the IMS scan records
                    case MsScanHdrField.FullResPoints:
                    case MsScanHdrField.IntensityByteCount:
                    case MsScanHdrField.MzByteCount:
                    case MsScanHdrField.NumResPoints:
                    case MsScanHdrField.PeakParams_Reserved1:
                    case MsScanHdrField.PeakParams_Reserved2:
                    case MsScanHdrField.PeakParams_Reserved3:
                    case MsScanHdrField.PeakParams_Reserved4:
                    case MsScanHdrField.PeakParams_Reserved5:
                    case MsScanHdrField.PeakParams_Reserved6:
                    case MsScanHdrField.TfsCentroidMz:
                    case MsScanHdrField.TfsCentroidY:
                    case MsScanHdrField.TfsFindMethod:
                    case MsScanHdrField.TfsRdcPeakIndex:
                    default:
                        throw new UnrecognizedFieldException(nextField.ToString());
                }
            }

            // The params are attached only after the loop, so each object already holds every
            // field of its group.
            if( specFmtParams_prof != null ) {
                newScanRecord.ProfileParamsValue = specFmtParams_prof as IMsSpecAccessParams;
            }

            if( specFmtParams_bin != null ) {
                newScanRecord.PeakParamsValue = specFmtParams_bin as IMsSpecAccessParams;
            }

            // validate results
            IImsScanRecord newRecord = newScanRecord;
            // The read goes through the IImsScanRecord variable because ImsScanRecord exposes
            // FrameID only as an explicit interface member.
            if (newRecord.FrameID <= 0)
            {
                throw new InvalidDataException("Scan record's FrameID must be 1 or greater");
            }

            return newScanRecord;
        }

        /// <summary>
        /// Accepts only a field stored as a single byte. Unlike the other readers, it does not mark
        /// the field as having values.
        /// </summary>
        private byte GetAsByte(BinaryReader reader, MsScanHdrField field)
        {
            byte retVal = 0;
            if (m_scanSchema.FieldValueType(field) == DataFileValueDataType.DfvdtByte)
            {
                retVal = reader.ReadByte();
            }
            else
            {
                throw new Exception("Attempt to read byte that is not stored as a byte type");
            }
            return retVal;
        }

        /// <summary>
        /// Any nonzero integer of the stored width gives true, so a stored Int16 value of 2 reads
        /// as true. Floating-point storage throws.
        /// </summary>
        private bool GetAsBoolean(BinaryReader reader, MsScanHdrField field)
        {
            bool retVal = false;

            switch (m_scanSchema.FieldValueType(field))
            {
                case DataFileValueDataType.DfvdtByte:
                    retVal = Convert.ToBoolean(reader.ReadByte());
                    break;
                case DataFileValueDataType.DfvdtInt16:
                    retVal = Convert.ToBoolean(reader.ReadInt16());
                    break;
                case DataFileValueDataType.DfvdtInt32:
                    retVal = Convert.ToBoolean(reader.ReadInt32());
                    break;
                case DataFileValueDataType.DfvdtInt64:
                    retVal = Convert.ToBoolean(reader.ReadInt64());
                    break;
                default:
                    throw new Exception("Attempt to read boolean that is not stored as an integer type");
            }
            m_scanSchema.SetHasValues(field, true);
            return retVal;
        }

        /// <summary>
        /// Reads the stored width and narrows it to short with a range check: an Int32 of 120
        /// becomes 120, while 40000 throws. Passing false as the first flag suppresses
        /// SetHasValues; no flag, or true, marks the field.
        /// </summary>
        private short GetAsInt16(BinaryReader reader, MsScanHdrField field, params bool[] flags)
        {
            short retVal = 0;

            switch (m_scanSchema.FieldValueType(field))
            {
                case DataFileValueDataType.DfvdtInt16:
                    retVal = reader.ReadInt16();
                    break;
                case DataFileValueDataType.DfvdtInt32: {
                    int retVal32 = reader.ReadInt32();
                    if (retVal32 < Int16.MinValue || retVal32 > Int16.MaxValue)
                        throw new Exception(
                            "Int32 is out of range of Int16");
                    retVal = (short)retVal32;
                    }
                    break;

            case DataFileValueDataType.DfvdtInt64: {
                long retVal64 = reader.ReadInt64();
                if (retVal64 < Int16.MinValue || retVal64 > Int16.MaxValue)
                    throw new Exception(
                        "Int64 is out of range of Int16");
                retVal = (short)retVal64;
                }
                break;

                default:
                    throw new Exception("Attempt to read integer that is stored otherwise");
            }

            if (flags.Length == 0 || flags[0])
                m_scanSchema.SetHasValues(field, true);
            return retVal;
        }

        /// <summary>
        /// Int16 storage is widened as is, and Int64 storage is range-checked, so 3000000000
        /// throws. The flags work as in GetAsInt16.
        /// </summary>
        private int GetAsInt32(BinaryReader reader, MsScanHdrField field, params bool[] flags)
        {
            int retVal = 0;

            switch (m_scanSchema.FieldValueType(field))
            {
                case DataFileValueDataType.DfvdtInt16:
                    retVal = reader.ReadInt16();
                    break;
                case DataFileValueDataType.DfvdtInt32:
                    retVal = reader.ReadInt32();
                    break;
                case DataFileValueDataType.DfvdtInt64: {
                    long retVal64 = reader.ReadInt64();
                    if (retVal64 < Int32.MinValue || retVal64 > Int32.MaxValue)
                        throw new Exception(
                            "Int64 is out of range of Int32");
                    retVal = (int)retVal64;
                    }
                    break;
                default:
                    throw new Exception("Attempt to read integer that is stored otherwise");
            }

            if (flags.Length == 0 || flags[0])
                m_scanSchema.SetHasValues(field, true);
            return retVal;
        }

        /// <summary>
        /// Widens any integer storage to long, so no range check is needed, and it always marks the
        /// field through SetHasValues.
        /// </summary>
        private long GetAsInt64(BinaryReader reader, MsScanHdrField field)
        {
            long retVal = 0;

            switch (m_scanSchema.FieldValueType(field))
            {
                case DataFileValueDataType.DfvdtInt16:
                    retVal = reader.ReadInt16();
                    break;
                case DataFileValueDataType.DfvdtInt32:
                    retVal = reader.ReadInt32();
                    break;
                case DataFileValueDataType.DfvdtInt64:
                    retVal = reader.ReadInt64();
                    break;

                default:
                    throw new Exception("Attempt to read integer that is stored otherwise");
            }
            m_scanSchema.SetHasValues(field, true);
            return retVal;
        }

        /// <summary>
        /// Single storage widens to double exactly, so a stored 1.5f reads as 1.5. Integer storage
        /// throws.
        /// </summary>
        private double GetAsDouble(BinaryReader reader, MsScanHdrField field, params bool[] flags)
        {
            double retVal = 0;

            switch (m_scanSchema.FieldValueType(field))
            {
                case DataFileValueDataType.DfvdtSingle:
                    retVal = reader.ReadSingle();
                    break;
                case DataFileValueDataType.DfvdtDouble:
                    retVal = reader.ReadDouble();
                    break;
                default:
                    throw new Exception("Attempt to read floating point number that is stored otherwise");
            }
            if (flags.Length == 0 || flags[0])
                m_scanSchema.SetHasValues(field, true);
            return retVal;
        }

        /// <summary>
        /// Double storage is narrowed to float after a range check. A finite value beyond about
        /// 3.4e38 in magnitude throws, while values in range may lose precision.
        /// </summary>
        private float GetAsSingle(BinaryReader reader, MsScanHdrField field)
        {
            float retVal = 0;

            switch (m_scanSchema.FieldValueType(field))
            {
                case DataFileValueDataType.DfvdtSingle:
                    retVal = reader.ReadSingle();
                    break;
                case DataFileValueDataType.DfvdtDouble:
                    double val = reader.ReadDouble();
                    if (val < Single.MinValue || val > Single.MaxValue)
                        throw new Exception(
                            "Double is out of range of Single");
                    retVal = (float)val;
                    break;
                default:
                    throw new Exception("Attempt to read floating point number that is stored otherwise");
            }
            m_scanSchema.SetHasValues(field, true);
            return retVal;
        }

        #endregion // end main load methods

    }   // end class ImsMsScanReader
}
