using System;
using System.Globalization;
using System.IO;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    /// <summary>
    /// Operations are for small enough IMSFrame.bin files that will all fit into memory.
    /// </summary>
    internal class ImsFrameBinIo : DisposableBase, IImsFrameBinIo
    {
        private const int MIN_SUPPORTED_FILE_VERSION = 1;
        private const int MAX_SUPPORTED_FILE_VERSION = 2;
        private const int CHECKSUM_BYTES = 64;
        private static bool s_tsIdAssertionDone;

        private string m_dataFilePath;
        private IImsFrameXsdData m_schema;
        private IImsFrameBinDataPrivate m_data;
        private double m_fieldCorrectionFactor;

        // For .CreateBinFile()
        private BinaryWriter m_binWriter;
        private IImsFrameBinHeader m_binHeader;
        private bool m_incrementTimeSegId;


        #region Constructor

        /// <summary>
        /// Construct.
        /// </summary>
        /// <param name="dataFilePath">Path to .d data file directory</param>
        /// <param name="fieldCorrectionFactor">Field correction factor from diffusion calculations</param>
        public ImsFrameBinIo(string dataFilePath, double fieldCorrectionFactor)
        {
            if (string.IsNullOrEmpty(dataFilePath))
            {
                throw new ArgumentNullException("dataFilePath");
            }
            m_dataFilePath = dataFilePath;
            m_data = new ImsFrameBinData();
            m_schema = null;
            m_binWriter = null;
            m_binHeader = null;
            m_fieldCorrectionFactor = 1;
            if (!double.IsNaN(fieldCorrectionFactor)) m_fieldCorrectionFactor = fieldCorrectionFactor;
        }

        #endregion


        #region IImsFrameBinIo properties and methods

        protected override void Cleanup()
        {
            ((IImsFrameBinIo) this).Close();
            ((IImsFrameBinIo) this).Clear();

            base.Cleanup();
        }


        void IImsFrameBinIo.Clear()
        {
            m_data = new ImsFrameBinData();
            m_schema = null;
        }


        /// <summary>
        /// Reads 'IMSFrame.bin' bin file. Will read and validate .xsd first if necessary.
        /// When requested, will stop at maxRecordsToRead (such as for fast access to the first record).
        /// </summary>
        /// <param name="maxRecordsToRead">-1 for no limit</param>
        /// <returns></returns>
        IImsFrameBinData IImsFrameBinIo.ReadFile(int maxRecordsToRead)
        {
            ((IImsFrameBinIo) this).Clear();

            // Reading always targets AcqData\IMSFrame.bin under the .d directory given to the
            // constructor; a missing file throws before the schema is touched.
            string binFilePath = Path.Combine(m_dataFilePath, "AcqData", "IMSFrame.bin");
            if (!File.Exists(binFilePath)) throw new Exception(string.Format("File {0} does not exist.", binFilePath));

            // Read and Validate this ImsFrame.bin's schema .xsd if not already done
            if (m_schema == null)
            {
                string schemaPath = Path.Combine(m_dataFilePath, "AcqData", "IMSFrame.xsd");
                m_schema = ((IImsFrameBinIo) this).ReadAndValidateSchema(schemaPath); // Performs validation inside method
            }

            // Read the ImsFrame.bin
            FileStream bf = null;
            MemoryStream ms = null;
            BinaryReader b = null;
            try
            {
                // FileShare.ReadWrite lets the file be read while another handle still has it open
                // for writing, for example during acquisition.
                bf = new FileStream(binFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                // The whole file is loaded into one buffer, so its length must fit in an Int32. A
                // larger file would not fit this cast.
                int size = (int) bf.Length; // IMSFrame.bin file size limited by Int32 max size
                byte[] buf = new byte[size];
                // Stream.Read may return fewer bytes than requested. Any unread tail stays zero in
                // buf.
                bf.Read(buf, 0, size);
                // The file handle is released before parsing. All later reads come from the
                // in-memory copy.
                bf.Close();
                bf = null;

                ms = new MemoryStream(buf);
                b = new BinaryReader(ms);

                // The header must be read and validated first. ReadRecords seeks to its
                // FrameRecordOffset and reads the header back from m_data.
                m_data.FrameBinFileHeader = ReadFileHeader(ref b);
                // On any failure ReadFrameRecords empties m_data before rethrowing, so a caller
                // never gets a partly filled collection.
                ReadFrameRecords(ref b, ref m_data, maxRecordsToRead);
            }
            catch
            {
                throw;
            }
            finally
            {
                if (bf != null) bf.Close();
                bf = null;

                if (b != null) b.Close();
                b = null;
                ms = null;
            }

            return m_data;
        }


        /// <summary>
        /// Get/set individual IMS Frame bin data
        /// </summary>
        IImsFrameBinData IImsFrameBinIo.Data
        {
            get { return m_data; }
            // The 'as' cast yields null for an object that does not implement
            // IImsFrameBinDataPrivate, and later calls through m_data would then fail.
            set { m_data = value as IImsFrameBinDataPrivate; }
        }


        /// <summary>
        /// Get the current IMS Frame schema, which is created during read or .WriteFile() operations
        /// </summary>
        IImsFrameXsdData IImsFrameBinIo.CurrentSchema
        {
            get { return m_schema; }
        }


        /// <summary>
        /// Writes a complete new IMSFrame.bin from m_data: first the header, then one record per
        /// frame in ascending FrameId order. The writer is closed even when writing fails.
        /// </summary>
        void IImsFrameBinIo.WriteFile()
        {
            IImsFrameBinIo me = this;

            // Create an .xsd via reading the template
            if (m_schema == null)
            {
                string schemaPath = Path.Combine(m_dataFilePath, "AcqData", "IMSFrame.xsd");
                m_schema = me.ReadAndValidateSchema(schemaPath); // Performs validation inside method
            }

            try
            {
                // Master file header record
                me.CreateBinFile(m_data.FrameBinFileHeader);

                // Write out each of the bin file records sorted by frame id
                short[] keysSortedByFrameIds = m_data.OrderedFrameIds;
                // The short index limits the loop to short.MaxValue records, matching the Int16
                // FrameId keys.
                for (short i = 0; i < keysSortedByFrameIds.Length; i++)
                {
                    short key = keysSortedByFrameIds[i];
                    AppendRecord(m_data[key]);
                }

                if (m_binWriter != null) m_binWriter.Flush();
            }
            finally
            {
                ((IImsFrameBinIo)this).Close();
            }
        }


        /// <summary>
        /// Read and validate a schema .xsd file. Reads the 'IMSFrame.xsd' master file,
        /// and also can read an 'ImsXsdTemplate.xsd' template file.
        /// </summary>
        /// <param name="schemaFilePath">Path to schema .xsd file</param>
        /// <returns>Created schema, or null on error</returns>
        IImsFrameXsdData IImsFrameBinIo.ReadAndValidateSchema(string schemaFilePath)
        {
            // A schema may not be read while a .bin file is open for writing. Records already
            // written follow the current schema's field layout.
            if (m_binWriter != null)
            {
                throw new InvalidOperationException("Cannot read a schema while ImsFrame.bin is open for writing.  Call Close() first.");
            }
            // Once records are loaded they were parsed with the current schema, so a different
            // schema must not replace it until Clear() empties m_data.
            if (m_data != null && m_data.Count > 0)
            {
                throw new InvalidOperationException("Cannot read a schema after having read ImsFrame.bin.  Call Clear() first.");
            }
            if (!File.Exists(schemaFilePath)) throw new Exception(string.Format("File {0} does not exist.", schemaFilePath));

            IImsFrameXsdData schema = null;
            ImsFrameXsdIo xsdIo = new ImsFrameXsdIo(m_dataFilePath);
            // ImsFrameXsdIo throws on a missing or invalid schema. This method does not return
            // null on error.
            xsdIo.ReadAndValidateSchema(schemaFilePath);  // This will through exceptions if errors occurr
            schema = xsdIo;

            // Don't support current schema versions beyond what we've implemented
            if (schema.SchemaVersion < MIN_SUPPORTED_FILE_VERSION ||
                schema.SchemaVersion > MAX_SUPPORTED_FILE_VERSION)
            {
                throw new Exception("IMS data files must use ImsFrame.xsd schema version <= " + MAX_SUPPORTED_FILE_VERSION.ToString());
            }

            string path = Path.Combine(m_dataFilePath, "AcqData", "IMSFrame.xsd");
            // Only the .d folder's own IMSFrame.xsd becomes the current schema. A template read
            // from elsewhere is returned but not kept. The test is an exact string comparison, so
            // an equivalent path spelled differently does not match.
            if (path == schemaFilePath)
            {
                m_schema = schema; // Current used for this .d file
            }
            return schema;
        }


        /// <summary>
        /// Copy a schema .xsd to an IMSFrame.xsd in .d data directory
        /// </summary>
        /// <param name="srcSchemaPath">Schema to copy to be a master schema</param>
        void IImsFrameBinIo.CopySchema(string srcSchemaPath)
        {
            // Destination .xsd master file in .d folder
            string dstSchemaPath = Path.Combine(m_dataFilePath, "AcqData", "IMSFrame.xsd");

            // Copying a file onto itself is skipped. The comparison is an exact string match.
            if (dstSchemaPath == srcSchemaPath)
            {
                return;
            }
            // Copy .xsd template to the destination .d master schema file
            File.Copy(srcSchemaPath, dstSchemaPath, true);
        }


        /// <summary>
        /// Creates a new IMSFrame.bin, writes its header, and leaves the writer positioned for
        /// records. Requires a loaded schema and no file already open. Records are then added with
        /// AppendBinFileRecord, and Close() ends the file.
        /// </summary>
        void IImsFrameBinIo.CreateBinFile(IImsFrameBinHeader fileHeader)
        {
            // .bin file create depends on knowing which fields to write, which is defined by .xsd 
            if (m_schema == null)
            {
                throw new Exception("ImsFrame.xsd schema not yet read and validated");
            }
            if (m_binWriter != null)
            {
                throw new Exception("An ImsFrame.bin file is already open");
            }

            // Validate header, and throw an exception if any checks fail
            fileHeader.Validate();

            // Open new file
            string binFilePath = Path.Combine(m_dataFilePath, "AcqData", "IMSFrame.bin");
            // FileMode.Create truncates an existing IMSFrame.bin.
            var outStream = new FileStream(binFilePath, FileMode.Create);
            m_binWriter = new BinaryWriter(outStream);

            // Save the position of the next unit of writable data
            int currentPos = 0;

            // Write bin file header
            try
            {
                // The header layout is Int32 file type, the checksum bytes, Int32 version and
                // Int32 record offset. ReadFileHeader reads it back in the same order, with a
                // fixed 64-byte checksum, so CheckSum must be exactly 64 bytes or every later
                // field is misread.
                m_binWriter.Write((int) fileHeader.FileType);
                m_binWriter.Write(fileHeader.CheckSum);
                m_binWriter.Write(fileHeader.FileVersion);
                // currentPos marks where the offset field starts, so it can be overwritten once
                // the true offset is known.
                currentPos = (int) m_binWriter.BaseStream.Length;
                // A placeholder value is written first. Records start right after it, which is
                // only known once the header has been written.
                m_binWriter.Write(fileHeader.FrameRecordOffset); // Fixup later with correct offset value
                // With a 64-byte checksum, records start at 4 + 64 + 4 + 4 = 76 bytes.
                int frameRecordOffset = (int) m_binWriter.BaseStream.Length;
                // The writer seeks back to patch the placeholder with the real offset, then
                // returns to the end so records are appended after the header.
                m_binWriter.Seek(currentPos, SeekOrigin.Begin);
                m_binWriter.Write(frameRecordOffset);
                m_binWriter.Seek(frameRecordOffset, SeekOrigin.Begin);
                m_binWriter.Flush();

                // The caller's header object is updated so it matches what was written.
                fileHeader.FrameRecordOffset = frameRecordOffset;

                // To help know when to append records
                m_binHeader = fileHeader;
            }
            catch (Exception)
            {
                // Any failure while writing the header is reported with a single resource message
                // that names the file path.
                string csMsg = BaseUtilities.GetResourceString(FAResourceKeys.CANT_OPEN_FRAMEBIN, true);
                throw new Exception(string.Format(CultureInfo.CurrentUICulture, csMsg, binFilePath));
            }
        }
        
        
        /// <summary>
        /// Adds one record to a file started with CreateBinFile and flushes it at once, so readers
        /// sharing the file see each record as soon as it is appended.
        /// </summary>
        void IImsFrameBinIo.AppendBinFileRecord(IImsFrameBinRecord record)
        {
            if (m_binWriter == null || m_binHeader == null)
            {
                throw new InvalidOperationException("Must call CreateBinFile() prior to AppendBinFileRecord()");
            }
            if (record == null)
            {
                throw new ArgumentNullException();
            }

            // Append normal bin file record to an .xsd defined .bin file
            AppendRecord(record);
            m_binWriter.Flush();
        }


        /// <summary>
        /// Safe to call repeatedly. It also ends the append state, so AppendBinFileRecord needs a
        /// new CreateBinFile afterwards.
        /// </summary>
        void IImsFrameBinIo.Close()
        {
            if (m_binWriter != null)
            {
                m_binWriter.Flush();
                m_binWriter.Close();
            }
            m_binWriter = null;
            m_binHeader = null;
        }

        #endregion IImsFrameBinIo methods



        #region Private Methods

        /// <summary>
        /// Read the .bin file's header
        /// </summary>
        /// <param name="binReader"></param>
        /// <returns></returns>
        private IImsFrameBinHeader ReadFileHeader(ref BinaryReader binReader)
        {
            IImsFrameBinHeader header = new ImsFrameBinHeader();
            header.FileType = (FileType) binReader.ReadInt32();
            // The checksum is a fixed block of CHECKSUM_BYTES. A file whose checksum has a
            // different length is misaligned from here on.
            header.CheckSum = binReader.ReadBytes(CHECKSUM_BYTES);  // always 64
            header.FileVersion = binReader.ReadInt32();
            header.FrameRecordOffset = binReader.ReadInt32();

            // Throws on a wrong file type, an unsupported version, or a record offset inside the
            // header.
            Validate(header);

            return header;
        }


        /// <summary>
        /// Read data stored in ImsFrame.bin file records
        /// </summary>
        /// <param name="binReader"></param>
        /// <param name="maxRecords">the maximum number of records to read or -1 for no max</param>
        private void ReadFrameRecords(ref BinaryReader binReader, ref IImsFrameBinDataPrivate data, int maxRecords)
        {
            try
            {
                // This flag is reset for each read. Once a record with TimeSegmentId <= 0 is seen,
                // it stays set for every later record in the same read.
                m_incrementTimeSegId = false; // Set this in the following ReadRecords method, in case we need to no-longer support TimeSegmentId=0

                m_data.Clear(); // Make sure the collection is cleared out prior to adding records

                long entriesRead = 0;
                // A negative count means read everything. A count of 0 also reads everything,
                // because ReadRecords ignores limits that are not positive.
                if (maxRecords < 0)
                {
                    entriesRead = ReadRecords(ref binReader, ref data, int.MaxValue);
                }
                else
                {
                    entriesRead = ReadRecords(ref binReader, ref data, maxRecords);
                    // A positive limit is a demand, not a cap. A file with fewer records than
                    // requested is treated as an error.
                    if (entriesRead < maxRecords)
                    {
                        throw new Exception(string.Format("Asked for {0} records, but only read {1}",
                                                               maxRecords, entriesRead));
                    }
                }
            }
            catch (Exception ex)
            {
                string csMsg = ex.Message;
                // The collection is emptied before rethrowing, so an error never leaves m_data
                // half filled.
                m_data.Clear(); // Clear on any error, so as to not leave in partial state
                throw;
            }
        }


        /// <summary>
        /// Read data stored in ImsFrame.bin file records
        /// </summary>
        /// <param name="binReader"></param>
        /// <param name="maxRecordsToRead">To fast read first record, stop on this record. Or if negative, read all records.</param>
        /// <returns>The number of file records actually successfully read</returns>
        private long ReadRecords(ref BinaryReader binReader, ref IImsFrameBinDataPrivate data, long maxRecordsToRead)
        {
            IImsFrameBinHeader header = data.FrameBinFileHeader;
            long binFileLength = binReader.BaseStream.Length;
            IImsFrameBinRecord record = null;

            // Skip directly to the start of frame records
            binReader.BaseStream.Seek(header.FrameRecordOffset, SeekOrigin.Begin);

            int recordCount = 0;

            // Get "record size" from bin file length and number of records in the xsd
            Stream reader = binReader.BaseStream;
            long curPos = reader.Position;
            long recordSize = -1;
            
            try
            {
                // Read records until EOF
                while (curPos < binFileLength)
                {
                    // Stops early when a positive limit is reached. This lets a caller fetch only
                    // the first record.
                    if (maxRecordsToRead > 0 && recordCount >= maxRecordsToRead) break; // For fast read of first record only

                    // Read a bin file record
                    record = ReadOneRecord(ref binReader);
                    // FrameId is the collection key. A repeated id throws an IOException instead
                    // of overwriting the earlier record.
                    if (m_data.ContainsKey(record.FrameId))
                    {
                        var csFormat = BaseUtilities.GetResourceString(FAResourceKeys.NONUNIQUE_ID, true);
                        throw new IOException(string.Format(csFormat, "ImsFrame record", record.FrameId));
                    }
                    m_data.Add(record.FrameId, record);
                    ++recordCount;

                    // We could end up in an infinite loop if our record size calculation is wrong, so do this hack
                    if (recordSize < 0) recordSize = reader.Position - curPos;
                    curPos += recordSize;
                }
            }
            catch (Exception ex)
            {
                string err = ex.Message;
                throw;
            }
            return recordCount;
        }


        /// <summary>
        /// Read one record from an ImsFrame.bin file
        /// </summary>
        /// <param name="binReader"></param>
        /// <returns></returns>
        private IImsFrameBinRecord ReadOneRecord(ref BinaryReader binReader)
        {
            // The correction factor comes from the constructor, where NaN was replaced by 1.
            IImsFrameBinRecord record = new ImsFrameBinRecord(m_fieldCorrectionFactor);

            // Fields we expect to find depend on the schema
            int fieldCount = m_schema.Count;

            // First field is always the not-consecutive Frame ID
            for (int field = 1 + m_schema.FieldNumber(ImsFrameField.FrameRecordStart); field <= fieldCount; field++)
            {
                ImsFrameField enumVal = m_schema.Field(field);

                // Every field in the schema must be consumed here, even an unused one, or the
                // stream loses alignment for the rest of the record and every record after it.
                switch (enumVal)
                {
                    case ImsFrameField.FrameId:
                        record.FrameId = GetAsInt16(binReader, ImsFrameField.FrameId);
                        break;
                    case ImsFrameField.FrameMethodId:
                        record.FrameMethodId = GetAsInt16(binReader, ImsFrameField.FrameMethodId);
                        break;
                    case ImsFrameField.TimeSegmentId:
                        record.TimeSegmentId = GetAsInt16(binReader, ImsFrameField.TimeSegmentId);
                        break;
                    case ImsFrameField.ActualsOffset:
                        record.ActualsOffset = GetAsInt64(binReader, ImsFrameField.ActualsOffset);
                        break;
                    case ImsFrameField.CycleNumber:
                        record.CycleNumber = GetAsInt16(binReader, ImsFrameField.CycleNumber);
                        break;
                    case ImsFrameField.FirstNonzeroDriftBin:
                        record.FirstNonzeroDriftBin = GetAsInt16(binReader, ImsFrameField.FirstNonzeroDriftBin);
                        break;
                    case ImsFrameField.FragClass:
                        record.FragClass = (FragmentationClass) GetAsInt16(binReader, ImsFrameField.FragClass);
                        break;
                    case ImsFrameField.FragEnergy:
                        record.FragEnergy = GetAsSingle(binReader, ImsFrameField.FragEnergy);
                        break;
                    case ImsFrameField.FrameBaseAbund:
                        record.FrameBaseAbund = GetAsDouble(binReader, ImsFrameField.FrameBaseAbund);
                        break;
                    case ImsFrameField.FrameBaseDriftBin:
                        record.FrameBaseDriftBin = GetAsInt16(binReader, ImsFrameField.FrameBaseDriftBin);
                        break;
                    case ImsFrameField.FrameBaseMsBin:
                        record.FrameBaseMsBin = GetAsInt32(binReader, ImsFrameField.FrameBaseMsBin);
                        break;
                    case ImsFrameField.FrameScanTime:
                        record.FrameScanTime = GetAsDouble(binReader, ImsFrameField.FrameScanTime);
                        break;
                    case ImsFrameField.FrameSpecAbundLimit:
                        record.FrameSpecAbundLimit = GetAsDouble(binReader, ImsFrameField.FrameSpecAbundLimit);
                        break;
                    case ImsFrameField.FrameTic:
                        record.FrameTic = GetAsDouble(binReader, ImsFrameField.FrameTic);
                        break;
                    case ImsFrameField.ImsField:
                        record.ImsField = GetAsDouble(binReader, ImsFrameField.ImsField);
                        break;
                    case ImsFrameField.ImsPressure:
                        record.ImsPressure = GetAsDouble(binReader, ImsFrameField.ImsPressure);
                        break;
                    case ImsFrameField.ImsTrapPressure:
                        record.ImsTrapPressure = GetAsDouble(binReader, ImsFrameField.ImsTrapPressure);
                        break;
                    case ImsFrameField.ImsTemperature:
                        record.ImsTemperature = GetAsDouble(binReader, ImsFrameField.ImsTemperature);
                        break;
                    case ImsFrameField.ImsTrapTime:
                        record.ImsTrapTime = GetAsDouble(binReader, ImsFrameField.ImsTrapTime);
                        break;
                    case ImsFrameField.IsolationEndMz:
                        record.IsolationEndMz = GetAsDouble(binReader, ImsFrameField.IsolationEndMz);
                        break;
                    case ImsFrameField.IsolationMz:
                        record.IsolationMz = GetAsDouble(binReader, ImsFrameField.IsolationMz);
                        break;
                    case ImsFrameField.IsolationStartMz:
                        record.IsolationStartMz = GetAsDouble(binReader, ImsFrameField.IsolationStartMz);
                        break;
                    case ImsFrameField.IsolationZ:
                        record.IsolationZ = GetAsInt16(binReader, ImsFrameField.IsolationZ);
                        break;
                    case ImsFrameField.LastNonzeroDriftBin:
                        record.LastNonzeroDriftBin = GetAsInt16(binReader, ImsFrameField.LastNonzeroDriftBin);
                        break;
                    case ImsFrameField.MassCalOffset:
                        record.MassCalOffset = GetAsInt64(binReader, ImsFrameField.MassCalOffset);
                        break;
                    case ImsFrameField.NumTransients:
                        record.NumTransients = GetAsInt16(binReader, ImsFrameField.NumTransients);
                        break;
                    // Unknown data
                    case ImsFrameField.UnknownByte:
                        GetAsByte(binReader, ImsFrameField.UnknownByte);
                        break;
                    case ImsFrameField.UnknownDouble:
                        GetAsDouble(binReader, ImsFrameField.UnknownDouble);
                        break;
                    case ImsFrameField.UnknownFloat:
                        GetAsSingle(binReader, ImsFrameField.UnknownFloat);
                        break;
                    case ImsFrameField.UnknownInt:
                        GetAsInt32(binReader, ImsFrameField.UnknownInt);
                        break;
                    case ImsFrameField.UnknownLong:
                        GetAsInt64(binReader, ImsFrameField.UnknownLong);
                        break;
                    case ImsFrameField.UnknownShort:
                        GetAsInt16(binReader, ImsFrameField.UnknownShort);
                        break;
                    default:
                        // A field the reader does not handle cannot be skipped, because its byte
                        // width is unknown, so the read fails.
                        throw new Exception("Unexpected field: " + m_schema.Name(enumVal));
                }
            }

            // .bin file sanity checks

            if (record.FrameId <= 0) throw new InvalidDataException("Frame record's FrameId must be 1 or greater");
            if (record.FrameMethodId <= 0) throw new InvalidDataException("Frame record's FrameMethodId must be 1 or greater");

            // Zero is always wrong
            if (record.TimeSegmentId <= 0)
            {
                // This flag is static, so it is set at most once per process, across all
                // instances.
                if (!s_tsIdAssertionDone)
                {
                    s_tsIdAssertionDone = true;
                }
                // Some files return 0, but work if 1 is actually used, so this exception won't happen anymore.
                // The proper fix would be to properly support TimeSegmentStart, which really is ZERO based!
                // VTUNE/IM/Imaging/TimeSegmentId1Tuning.FiveRegions.d
                m_incrementTimeSegId = true;
            }
            if (m_incrementTimeSegId)
            {
                // The cast back to short means short.MaxValue would wrap to short.MinValue.
                record.TimeSegmentId = (short)(1 + record.TimeSegmentId);
            }

            return record;
        }


        /// <summary>
        /// Check conversion possible per schema, then read one typed value from bin file stream
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private byte GetAsByte(BinaryReader reader, ImsFrameField field)
        {
            // This will not get called from table driven algorithms
            // (because of the varying number of zero fill bytes, the table
            // driven algorithms will not work for the unknown fields).
            // For known byte fields, the value read must be the per schema type
            if (m_schema.FieldValueType(field) != DataFileValueDataType.Byte)
            {
                throw new Exception("Attempt to read byte that is not stored as a byte type");
            }

            return reader.ReadByte();
        }


        /// <summary>
        /// Check conversion possible per schema, then read one typed value from bin file stream
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private bool GetAsBoolean(BinaryReader reader, ImsFrameField field)
        {
            bool val = false;
            switch (m_schema.FieldValueType(field))
            {
                case DataFileValueDataType.Int16:
                    val = Convert.ToBoolean(reader.ReadInt16());
                    break;
                case DataFileValueDataType.Int32:
                    val = Convert.ToBoolean(reader.ReadInt32());
                    break;
                case DataFileValueDataType.Int64:
                    val = Convert.ToBoolean(reader.ReadInt64());
                    break;
                default:
                    throw new Exception("Attempt to read boolean that is not stored as an integer type");
            }

            // The schema records that this field actually occurred in the file.
            m_schema.SetHasValues(field, true);

            return val;
        }


        /// <summary>
        /// Check conversion possible per schema, then read one typed value from bin file stream
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private short GetAsInt16(BinaryReader reader, ImsFrameField field)
        {
            short val = 0;
            // Wider stored integers are accepted only if the value fits in Int16. For example,
            // Int32 40000 throws, while 300 is narrowed to 300.
            switch (m_schema.FieldValueType(field))
            {
                case DataFileValueDataType.Int16:
                    val = reader.ReadInt16();
                    break;
                case DataFileValueDataType.Int32:
                    int i32 = reader.ReadInt32();
                    if (i32 < short.MinValue || i32 > short.MaxValue)
                    {
                        throw new Exception("Int32 is out of range of Int16");
                    }
                    val = (short)i32;
                    break;
                case DataFileValueDataType.Int64:
                    long i64 = reader.ReadInt64();
                    if (i64 < short.MinValue || i64 > short.MaxValue)
                    {
                        throw new Exception("Int64 is out of range of Int16");
                    }
                    val = (short)i64;
                    break;
                default:
                    throw new Exception("Attempt to read integer that is stored otherwise");
            }
            m_schema.SetHasValues(field, true);

            return val;
        }


        /// <summary>
        /// Check conversion possible per schema, then read one typed value from bin file stream
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private int GetAsInt32(BinaryReader reader, ImsFrameField field)
        {
            int val = 0;
            switch (m_schema.FieldValueType(field))
            {
                case DataFileValueDataType.Int16:
                    val = reader.ReadInt16();
                    break;
                case DataFileValueDataType.Int32:
                    val = reader.ReadInt32();
                    break;
                case DataFileValueDataType.Int64:
                    long i64 = reader.ReadInt64();
                    // Int64 values outside the Int32 range throw instead of being truncated.
                    if (i64 < int.MinValue || i64 > int.MaxValue)
                    {
                        throw new Exception("Int64 is out of range of Int32");
                    }
                    val = (int)i64;
                    break;
                default:
                    throw new Exception("Attempt to read integer that is stored otherwise");
            }
            m_schema.SetHasValues(field, true);

            return val;
        }


        /// <summary>
        /// Check conversion possible per schema, then read one typed value from bin file stream
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private long GetAsInt64(BinaryReader reader, ImsFrameField field)
        {
            long val = 0;
            switch (m_schema.FieldValueType(field))
            {
                // Every integer storage width widens losslessly into a long.
                case DataFileValueDataType.Int16:
                    val = reader.ReadInt16();
                    break;
                case DataFileValueDataType.Int32:
                    val = reader.ReadInt32();
                    break;
                case DataFileValueDataType.Int64:
                    val = reader.ReadInt64();
                    break;
                default:
                    throw new Exception("Attempt to read integer that is stored otherwise");
            }
            m_schema.SetHasValues(field, true);

            return val;
        }


        /// <summary>
        /// Check conversion possible per schema, then read one typed value from bin file stream
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private double GetAsDouble(BinaryReader reader, ImsFrameField field)
        {
            double val = 0;
            switch (m_schema.FieldValueType(field))
            {
                // Single widens to double without range loss.
                case DataFileValueDataType.Single:
                    val = reader.ReadSingle();
                    break;
                case DataFileValueDataType.Double:
                    val = reader.ReadDouble();
                    break;
                default:
                    throw new Exception("Attempt to read floating point number that is stored otherwise");
            }
            m_schema.SetHasValues(field, true);

            return val;
        }


        /// <summary>
        /// Check conversion possible per schema, then read one typed value from bin file stream
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private float GetAsSingle(BinaryReader reader, ImsFrameField field)
        {
            float val = 0;
            switch (m_schema.FieldValueType(field))
            {
                case DataFileValueDataType.Single:
                    val = reader.ReadSingle();
                    break;
                case DataFileValueDataType.Double:
                    double dbl = reader.ReadDouble();
                    // Doubles beyond the float range throw. Values within range may still lose
                    // precision when narrowed.
                    if (dbl < float.MinValue || dbl > float.MaxValue)
                    {
                        throw new Exception("Double is out of range of Single");
                    }
                    val = (float)dbl;
                    break;
                default:
                    throw new Exception("Attempt to read floating point number that is stored otherwise");
            }
            m_schema.SetHasValues(field, true);

            return val;
        }


        /// <summary>
        /// Validate the .bin file header
        /// </summary>
        /// <param name="header"></param>
        private void Validate(IImsFrameBinHeader header)
        {
            const FileType IMS_FRAME_BIN_FILE_TYPE = FileType.ImsFrameBin;
            if (header.FileType != IMS_FRAME_BIN_FILE_TYPE)
            {
               throw new InvalidDataException("Given fileType is " + header.FileType +
                                          ". Expected fileType is " + IMS_FRAME_BIN_FILE_TYPE);
            
            }

            // Only the upper version bound is checked here. The schema check applies the lower
            // bound.
            if (header.FileVersion > MAX_SUPPORTED_FILE_VERSION)
            {
               throw new InvalidDataException(string.Format("File version of {0} is not supported (this software supports up to version {1}).",
                                                 header.FileVersion, MAX_SUPPORTED_FILE_VERSION));
            }

            // Sanity check
            if (header.FrameRecordOffset < ImsFrameBinHeader.HEADER_SIZE)
            {
                throw new InvalidDataException(string.Format("Frame record offset {0} is invalid.", header.FrameRecordOffset));
            }
        }


        /// <summary>
        /// Append a single record to an already opened and header-written IMSFrame.bin file
        /// </summary>
        /// <param name="record"></param>
        private void AppendRecord(IImsFrameBinRecord record)
        {
            // Where to start writing per the schema
            int fieldCount = m_schema.Count;
            // Writing follows the same schema order as ReadOneRecord, starting just after
            // FrameRecordStart, so files written here read back field for field.
            int startField = 1 + m_schema.FieldNumber(ImsFrameField.FrameRecordStart);

            // Now append records, in order per schema
            for (int field = startField; field <= fieldCount; field++)
            {
                ImsFrameField enumVal = m_schema.Field(field);

                // Each value is written in the schema's storage type, not the record property's
                // own type. The overloads below range-check any narrowing.
                DataFileValueDataType enumType = m_schema.FieldValueType(enumVal);

                switch (enumVal)
                {
                        // Normal data
                    case ImsFrameField.ActualsOffset:
                        WriteFrameBinValue(record.ActualsOffset, enumType);
                        break;
                    case ImsFrameField.CycleNumber:
                        WriteFrameBinValue(record.CycleNumber, enumType);
                        break;
                    case ImsFrameField.FirstNonzeroDriftBin:
                        WriteFrameBinValue(record.FirstNonzeroDriftBin, enumType);
                        break;
                    case ImsFrameField.FragClass:
                        // The enum is stored through its Int16 value, matching the cast on read.
                        WriteFrameBinValue((short)record.FragClass, enumType);
                        break;
                    case ImsFrameField.FragEnergy:
                        WriteFrameBinValue(record.FragEnergy, enumType);
                        break;
                    case ImsFrameField.FrameBaseAbund:
                        WriteFrameBinValue(record.FrameBaseAbund, enumType);
                        break;
                    case ImsFrameField.FrameBaseDriftBin:
                        WriteFrameBinValue(record.FrameBaseDriftBin, enumType);
                        break;
                    case ImsFrameField.FrameBaseMsBin:
                        WriteFrameBinValue(record.FrameBaseMsBin, enumType);
                        break;
                    case ImsFrameField.FrameId:
                        WriteFrameBinValue(record.FrameId, enumType);
                        break;
                    case ImsFrameField.FrameMethodId:
                        WriteFrameBinValue(record.FrameMethodId, enumType);
                        break;
                    case ImsFrameField.FrameScanTime:
                        WriteFrameBinValue(record.FrameScanTime, enumType);
                        break;
                    case ImsFrameField.FrameSpecAbundLimit:
                        WriteFrameBinValue(record.FrameSpecAbundLimit, enumType);
                        break;
                    case ImsFrameField.FrameTic:
                        WriteFrameBinValue(record.FrameTic, enumType);
                        break;
                    case ImsFrameField.ImsField:
                        WriteFrameBinValue(record.ImsField, enumType);
                        break;
                    case ImsFrameField.ImsPressure:
                        WriteFrameBinValue(record.ImsPressure, enumType);
                        break;
                    case ImsFrameField.ImsTrapPressure:
                        WriteFrameBinValue(record.ImsTrapPressure, enumType);
                        break;
                    case ImsFrameField.ImsTemperature:
                        WriteFrameBinValue(record.ImsTemperature, enumType);
                        break;
                    case ImsFrameField.ImsTrapTime:
                        WriteFrameBinValue(record.ImsTrapTime, enumType);
                        break;
                    case ImsFrameField.IsolationEndMz:
                        WriteFrameBinValue(record.IsolationEndMz, enumType);
                        break;
                    case ImsFrameField.IsolationMz:
                        WriteFrameBinValue(record.IsolationMz, enumType);
                        break;
                    case ImsFrameField.IsolationStartMz:
                        WriteFrameBinValue(record.IsolationStartMz, enumType);
                        break;
                    case ImsFrameField.IsolationZ:
                        WriteFrameBinValue(record.IsolationZ, enumType);
                        break;
                    case ImsFrameField.LastNonzeroDriftBin:
                        WriteFrameBinValue(record.LastNonzeroDriftBin, enumType);
                        break;
                    case ImsFrameField.MassCalOffset:
                        WriteFrameBinValue(record.MassCalOffset, enumType);
                        break;
                    case ImsFrameField.NumTransients:
                        WriteFrameBinValue(record.NumTransients, enumType);
                        break;
                    case ImsFrameField.TimeSegmentId:
                        WriteFrameBinValue(record.TimeSegmentId, enumType);
                        break;

                        // Unknown data
                    case ImsFrameField.UnknownByte:
                        // Unknown fields are written as zeros of the schema's width, keeping the
                        // record size and alignment that readers expect. An int literal selects
                        // the int overload, which writes any integer width.
                        WriteFrameBinValue(0, enumType);
                        break;
                    case ImsFrameField.UnknownDouble:
                        WriteFrameBinValue(0.0, enumType);
                        break;
                    case ImsFrameField.UnknownFloat:
                        WriteFrameBinValue(0F, enumType);
                        break;
                    case ImsFrameField.UnknownInt:
                        WriteFrameBinValue(0, enumType);
                        break;
                    case ImsFrameField.UnknownLong:
                        WriteFrameBinValue(0L, enumType);
                        break;
                    case ImsFrameField.UnknownShort:
                        WriteFrameBinValue(0, enumType);
                        break;

                    default:
                        throw new Exception("Unexpected field for frame record section: " + enumVal);
                }
            }

            // Let them be available continuously in MIDAC client mode as well
            m_binWriter.Flush();
        }
        

        /// <summary>
        /// Assert value will store completely in given type; write value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="valType"></param>
        private void WriteFrameBinValue(int value, DataFileValueDataType valType)
        {
            // Short properties arrive here through implicit widening to int. Narrower storage
            // types are range-checked, and wider ones widen without loss.
            switch (valType)
            {
                case DataFileValueDataType.Byte:
                    // Byte storage accepts only 0 to 255. For example, -1 throws instead of
                    // becoming 255.
                    if (value < byte.MinValue || value > byte.MaxValue)
                    {
                        throw new Exception("Value is out of range for a Byte");
                    }
                    m_binWriter.Write((byte)value);
                    break;
                case DataFileValueDataType.Int16:
                    if (value < short.MinValue || value > short.MaxValue)
                    {
                        throw new Exception("Value is out of range for an Int16");
                    }
                    m_binWriter.Write((short)value);
                    break;
                case DataFileValueDataType.Int32:
                    m_binWriter.Write(value); // The only curent usage
                    break;
                case DataFileValueDataType.Int64:
                    m_binWriter.Write((long)value);
                    break;
                default:
                    // Integer values are never written into floating-point storage.
                    throw new Exception("Attempt to write integer as floating point value");
            }
        }


        /// <summary>
        /// Assert value will store completely in given type; write value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="valType"></param>
        private void WriteFrameBinValue(long value, DataFileValueDataType valType)
        {
            switch (valType)
            {
                case DataFileValueDataType.Byte:
                    if (value < byte.MinValue || value > byte.MaxValue)
                    {
                        throw new Exception("Value is out of range for a Byte");
                    }
                    m_binWriter.Write((byte)value);
                    break;
                case DataFileValueDataType.Int16:
                    if (value < short.MinValue || value > short.MaxValue)
                    {
                        throw new Exception("Value is out of range for an Int16");
                    }
                    m_binWriter.Write((short)value);
                    break;
                // Long values must fit Int32 storage. For example, 3000000000 throws.
                case DataFileValueDataType.Int32:
                    if (value < int.MinValue || value > int.MaxValue)
                    {
                        throw new Exception("Value is out of range for an Int32");
                    }
                    m_binWriter.Write((int)value);
                    break;
                case DataFileValueDataType.Int64:
                    m_binWriter.Write(value);
                    break;
                default:
                    throw new Exception("Attempt to write integer as floating point value");
            }
        }


        /// <summary>
        /// Assert value will store completely in given type; write value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="valType"></param>
        private void WriteFrameBinValue(double value, DataFileValueDataType valType)
        {
            switch (valType)
            {
                case DataFileValueDataType.Double:
                    m_binWriter.Write(value); // Single or double, as expected
                    break;
                case DataFileValueDataType.Single:
                    // Values outside the float range throw. Values within range are narrowed and
                    // may lose precision.
                    if (value < float.MinValue || value > float.MaxValue)
                    {
                        throw new Exception("Value is out of range for a Single");
                    }
                    m_binWriter.Write((float)value);
                    break;
                default:
                    throw new Exception("Attempt to write floating point value as integer");
            }
        }


        /// <summary>
        /// Assert value will store completely in given type; write value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="valType"></param>
        private void WriteFrameBinValue(float value, DataFileValueDataType valType)
        {
            switch (valType)
            {
                // Widening a float to double storage is exact.
                case DataFileValueDataType.Double:
                    m_binWriter.Write((double)value);
                    break;
                case DataFileValueDataType.Single:
                    m_binWriter.Write(value); // Single or double, as expected
                    break;
                default:
                    throw new Exception("Attempt to write floating point value as integer");
            }
        }


        #endregion
    }
}
