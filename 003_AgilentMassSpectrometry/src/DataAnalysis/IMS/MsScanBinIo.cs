/*
 * Reads and writes the binary MSScan.bin scan file in a data folder's AcqData directory and checks
 * it against the MSScan.xsd schema stored beside it. Reading loads the whole file into memory and
 * parses a fixed header, then the spectrum and point-value formats. It then passes each scan
 * record to the derived class's VReadMsScanRecord until the stream ends or a scan limit is
 * reached, and collects the records by scan ID. Writing needs the schema first; CreateBinFile then
 * writes the header and formats and leaves a writer open that VAppendRecord and
 * AppendBinFileRecord extend until Close. The GetAs and WriteScanRecValue helpers convert field
 * values to and from the integer or floating width the schema assigns to each field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Globalization;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
  #region Class MsScanBinIo

  /// <summary>
  /// Class that implements IMsScanBinIo
  /// It is not required that files read and/or written be valid Agilent MSScan XML files,
  ///    but that they are consistent with such files.
  /// </summary>
  internal abstract class MsScanBinIo : DisposableBase, IMsScanBinIo, IInterruptAlgorithm
  {
    /// <summary>
    /// Not the actual schema version supported by this assembly, but the minimum supported
    /// </summary>
    protected int MIN_SUPPORTED_FILE_VERSION = 1;
    /// <summary>
    /// Upper bound of the accepted version range; both the schema version and the bin header's
    /// FileVersion are checked against MIN_SUPPORTED_FILE_VERSION..MAX_SUPPORTED_FILE_VERSION, so
    /// with both at 1 only version 1 passes.
    /// </summary>
    protected int MAX_SUPPORTED_FILE_VERSION = 1;
    /// <summary>
    /// Only used to name the file kind in the schema-version error message.
    /// </summary>
    protected string m_dataFileTypeString = "MassHunter";

    /// <summary>
    /// Root data folder; every file path here is built as this folder plus AcqData plus the file
    /// name.
    /// </summary>
    protected string m_dataFilePath;
    /// <summary>
    /// Parsed schema; must be set before CreateBinFile will run, and the GetAs helpers look up each
    /// field's stored width in it, so they fail while it is null.
    /// </summary>
    protected IMsScanXsdData m_schema;
    /// <summary>
    /// Scan records keyed by scan ID together with the file header; replaced by a fresh empty
    /// instance on Clear and at the start of each read.
    /// </summary>
    protected IMsScanBinDataPrivate m_data;
    /// <summary>
    /// Non-null only between a successful CreateBinFile and Close; its presence blocks schema reads
    /// and a second CreateBinFile.
    /// </summary>
    protected System.IO.BinaryWriter m_binWriter;
    /// <summary>
    /// Header of the file being written, kept so each appended record knows how many spectra a scan
    /// holds; cleared by Close.
    /// </summary>
    protected IMsScanBinHeader m_binHeader;

    #region Constructor(s)...
    /// <summary>
    /// Constructor, which takes the path name of the data folder
    /// </summary>
    /// <param name="dataFilePath"> the path name (string) of the data folder </param>
    public MsScanBinIo(string dataFilePath)
    {
      // An empty path is rejected the same way as null, with ArgumentNullException.
      if (String.IsNullOrEmpty(dataFilePath))
      {
        throw new ArgumentNullException("dataFilePath");
      }

      m_dataFilePath = dataFilePath;
      // Starts with an empty data set so Data and WriteFile have an object to work on before any
      // read.
      m_data = new MsScanBinData();
      m_schema = null;
      m_binWriter = null;
      m_binHeader = null;
      // Keeps a delegate to the handler that rescales a lower-level algorithm's progress into this
      // instance's percent range.
      m_lowerLevelAlgorithm_ProgressEventHandler = OnLowerLevelAlgorithm_ProgressEvent;
    }
    #endregion Constructor(s)...

    /// <summary>
    /// Read one scan record from the input stream
    /// </summary>
    protected abstract IMsScanBinRecord VReadMsScanRecord(ref BinaryReader binReader, IMsSpecFmtCollection specFormats, int spectraCount);

    /// <summary>
    /// Append one scan record to the output stream
    /// </summary>
    protected abstract void VAppendRecord(IMsScanBinRecord record, int spectraPerScan);

    /// <inheritdoc/>
    protected override void Cleanup()
    {
      ((IMsScanBinIo)this).Close();
      ((IMsScanBinIo)this).Clear();
      // Close runs before Clear so a pending writer is flushed and released before the data is
      // dropped.
      base.Cleanup();
    }

    #region IMsScanBinIo Members...
    /// <summary>
    /// Clear the contents of this instance
    /// </summary>
    void IMsScanBinIo.Clear()
    {
      // A new empty container rather than clearing the old one, so a caller still holding the
      // previous Data object keeps its records.
      m_data = new MsScanBinData();
      // Dropping the schema means the next read or write loads MSScan.xsd again.
      m_schema = null;
    }

    /// <summary>
    /// Read the MSScan.bin file
    /// </summary>
    /// <param name="maxScansToRead">Maximum number of scans to read.  Default is all</param>
    IMsScanBinData IMsScanBinIo.ReadFile(int maxScansToRead)
    {
      // Resets the progress high-water mark so this read's early percentages are reported even if
      // a previous read reached a higher value.
      ClearProgress();
      ((IMsScanBinIo)this).Clear();
      // Clear has just reset m_data, which lets ReadAndValidateSchema below pass its check that no
      // records are loaded.
      string msScanBinFilePath = System.IO.Path.Combine(m_dataFilePath, "AcqData", "MSScan.bin");

      // A missing file fails here before the schema is touched.
      if ( ! File.Exists(msScanBinFilePath))
      {
        throw new Exception(String.Format("File {0} does not exist.", msScanBinFilePath));
      }

      // Clear has just set m_schema to null, so the schema is read and validated on each ReadFile
      // call.
      if (m_schema == null)
      {
        string schemaPath = System.IO.Path.Combine(m_dataFilePath, "AcqData", "MSScan.xsd");
        m_schema = ((IMsScanBinIo)this).ReadAndValidateSchema(schemaPath);
      }

      // Declared outside try so the finally block can release whichever of them was opened.
      FileStream fileStream = null;
      MemoryStream memStream = null;
      BinaryReader binReader = null;

      try
      {
        // Forced message so "Reading" is shown even though its percent is low.
        NotifyAlgorithmProgress(ProgressStage.Waiting, "Reading", 1, false);
        // FileShare.ReadWrite lets the file be opened while another process still has it open for
        // writing.
        fileStream = new FileStream(msScanBinFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        // The whole file is read into one buffer and parsed from a MemoryStream, so the file
        // handle is closed before any parsing starts.
        int bytes =  (int) fileStream.Length;
        byte[] buffer = new byte[bytes];
        fileStream.Read(buffer, 0, bytes);
        fileStream.Close();
        fileStream = null;
        memStream = new MemoryStream(buffer);
        binReader = new BinaryReader(memStream);
        // Percent 3 is above the 1 reported for "Reading", so this message passes the
        // rising-percent filter without being forced.
        NotifyAlgorithmProgress(ProgressStage.Waiting, "Parsing", 3, false);
        // Parsing fills a local container; m_data is only replaced once parsing finishes.
        IMsScanBinDataPrivate data = new MsScanBinData();
        // The header must be read first because it holds ScanRecordOffset, the spectrum formats
        // and the spectra-per-scan count that the record reader needs.
        data.ScanBinHeader = VReadFileHeader(ref binReader);
        ReadScanRecords(ref binReader, ref data, maxScansToRead);

        // On cancellation m_data stays the empty container set by Clear, so callers get no partial
        // result.
        if (m_cancelIndicator == null || !m_cancelIndicator.Cancel)
        {
          m_data = data;
        }
        NotifyAlgorithmProgress(ProgressStage.Waiting, "Done", 100, true);
      }
      catch (Exception except)
      {
        string msg = except.Message;
        // Rethrows without wrapping, so the caller sees the original exception and stack.
        throw;
      }
      finally
      {
        // Only non-null if an exception came before the explicit close after the buffer read.
        if (fileStream != null)
        {
          fileStream.Close();
        }
        fileStream = null;

        if (binReader != null)
        {
          // Closing the reader also closes the MemoryStream under it.
          binReader.Close();
        }
        binReader = null;
        memStream = null;
      }
      // Returns the parsed data, or the empty container when the read was cancelled.
      return m_data;
    }


    /// <summary>
    /// Provide access to the data in this instance
    /// </summary>
    IMsScanBinData IMsScanBinIo.Data
    {
      get
      {
        return m_data;
      }
      set
      {
        // The setter takes a value only if it also implements IMsScanBinDataPrivate; any other
        // object leaves m_data null, since as yields null.
        m_data = value as IMsScanBinDataPrivate;
      }
    }

    /// <summary>
    /// Write the structure to MSScan.bin
    /// </summary>
    void IMsScanBinIo.WriteFile()
    {
      // Calls go through the interface because the interface members are implemented explicitly.
      IMsScanBinIo iThisBinIO = this;

      // CreateBinFile throws without a schema, so it is loaded here first when missing.
      if (m_schema == null)
      {
        string schemaPath = System.IO.Path.Combine(m_dataFilePath, "AcqData", "MSScan.xsd");
        m_schema = iThisBinIO.ReadAndValidateSchema(schemaPath);
      }
      try
      {
        // Writes the header and formats and leaves m_binWriter positioned at the first scan
        // record.
        iThisBinIO.CreateBinFile(m_data.ScanBinHeader);

        // Records are written in the order given by OrderedScanIds, not in dictionary order.
        foreach (int scanId in m_data.OrderedScanIds)
        {
          // Each record is written using the spectra-per-scan count from the header just stored by
          // CreateBinFile.
          VAppendRecord(m_data[scanId], m_binHeader.NumSpectraPerScan);
        }

        if (m_binWriter != null)
        {
          m_binWriter.Flush();
        }
      }
      finally
      {
        // Close runs even when a record fails, so the file handle is released and m_binWriter
        // reset.
        iThisBinIO.Close();
      }
    }

    /// <summary>
    /// Close any open resources
    /// </summary>
    void IMsScanBinIo.Close()
    {
      if (m_binWriter != null)
      {
        // Flushing before Close pushes any buffered bytes to the file.
        m_binWriter.Flush();
        m_binWriter.Close();
      }
      m_binWriter = null;
      // Clearing the header as well makes AppendBinFileRecord refuse to run until CreateBinFile is
      // called again.
      m_binHeader = null;
    }

    /// <summary>
    /// Read and validate the MSScan.xsd schema file - MassHunter data files
    /// This is a small file.  We don't need to do block-wise reads here.
    /// The caller doesn't generally need to call this - it is called internally when
    /// the .bin file is written.  It may be needed when we read a .bin file.
    /// It is ok to call this even if the instance has already called it, or if the needed
    /// file is already in place
    /// </summary>
    /// <exception cref="System.Exception">Thrown when:
    /// - the contents of this instance are inconsistent</exception>
    IMsScanXsdData IMsScanBinIo.ReadAndValidateSchema(string schemaFilePath)
    {
      // Refuses while a write is in progress, because the schema in use must not change under an
      // open bin file.
      if (m_binWriter != null)
      {
        throw new System.InvalidOperationException("Cannot read a schema while MSScan.bin is open for writing.  Call Close() first.");
      }

      // Refuses once records are loaded, since those records were parsed using the current schema.
      if (m_data != null && m_data.Count > 0)
      {
        throw new System.InvalidOperationException("Cannot read a schema after having read MSScan.bin.  Call Clear() first.");
      }

      if (!File.Exists(schemaFilePath))
      {
        string errorMsg = String.Format("File {0} does not exist.", schemaFilePath);
        throw new Exception(errorMsg);
      }

      IMsScanXsdData MsScanSchema = null;
      // The actual XSD parsing and validation is done by MsScanXsdIo, which then serves as the
      // schema object.
      MsScanXsdIo xsdIo = new MsScanXsdIo(m_dataFilePath);
      xsdIo.ReadAndValidateSchema(schemaFilePath);
      MsScanSchema = xsdIo;
      // A schema version outside MIN..MAX is rejected; with both at 1, a version 2 schema fails
      // with the single-version message.
      if (MsScanSchema.SchemaVersion < MIN_SUPPORTED_FILE_VERSION || MsScanSchema.SchemaVersion > MAX_SUPPORTED_FILE_VERSION) {
        string msg;
        // Chooses the "between" wording only when the range holds more than one version.
        if (MIN_SUPPORTED_FILE_VERSION < MAX_SUPPORTED_FILE_VERSION) {
          msg = String.Format("{0} files must use MSScan.xsd schema version between {1} and {2}",
            m_dataFileTypeString,
            MIN_SUPPORTED_FILE_VERSION, MAX_SUPPORTED_FILE_VERSION);
        } else {
          msg = String.Format("{0} files must use MSScan.xsd schema version {1}",
            m_dataFileTypeString,
            MIN_SUPPORTED_FILE_VERSION);
        }
        throw new Exception(msg);
      }
      // The path test below is an ordinal string comparison, so an equivalent path spelled
      // differently is not treated as this folder's schema.
      string currentMSScanXsdFilePath = System.IO.Path.Combine(m_dataFilePath, "AcqData", "MSScan.xsd");
      // Only the data folder's own MSScan.xsd becomes the active schema; validating a schema
      // elsewhere just returns it.
      if (currentMSScanXsdFilePath == schemaFilePath)
      {
        m_schema = MsScanSchema;
      }
      return MsScanSchema;
    }

    /// <summary>
    /// Set the data object schema information from an MSScan.schema file
    /// </summary>
    /// <param name="srcSchemaPath">the path/file name of the source MSScan.schema file</param>
    void IMsScanBinIo.CopySchema(string srcSchemaPath)
    {
      string currentMSScanXsdFilePath = System.IO.Path.Combine(m_dataFilePath, "AcqData", "MSScan.xsd");
      // Copying a file onto itself is skipped by returning early.
      if (currentMSScanXsdFilePath == srcSchemaPath)
      {
        return;
      }

      // Overwrite is true, so an existing MSScan.xsd in the data folder is replaced.
      System.IO.File.Copy(srcSchemaPath, currentMSScanXsdFilePath, true);
    }

    /// <summary>
    /// Create the MSScan.bin file
    /// </summary>
    /// <param name="fileHeader">header of the file, including the spectrum formats</param>
    void IMsScanBinIo.CreateBinFile(IMsScanBinHeader fileHeader)
     {
      // The schema must already be loaded, as WriteFile does before calling this.
      if (m_schema == null)
      {
        throw new Exception("MSScan.xsd schema not yet read and validated");
      }

      // A second CreateBinFile without Close is refused, so an open file is not replaced.
      if (m_binWriter != null)
      {
        throw new Exception("An MSScan.bin file is already open");
      }

      // The header checks itself before anything is written.
      fileHeader.Validate();

      string msScanBinFilePath= Path.Combine(m_dataFilePath, "AcqData", "MSScan.bin");
      // FileMode.Create truncates any existing MSScan.bin.
      FileStream fs = new FileStream(msScanBinFilePath, FileMode.Create);
      m_binWriter = new BinaryWriter(fs);

      // Stream offset of the ScanRecordOffset field, which is patched once the formats are written
      // and their total length is known.
      int headerLenPosition = 0;
      try
      {
        // Field order here must match VReadFileHeader exactly: file type, checksum, version,
        // device type, spectra per scan, format count, padding, then record offset.
        m_binWriter.Write((int)fileHeader.FileType);
        m_binWriter.Write(fileHeader.CheckSum);
        m_binWriter.Write(fileHeader.FileVersion);
        m_binWriter.Write((int)fileHeader.DeviceType);
        m_binWriter.Write(fileHeader.NumSpectraPerScan);
        m_binWriter.Write(fileHeader.NumSpectrumFormats);
        m_binWriter.Write(fileHeader.ScanRecordPadding);

        // Save the position where we can rewrite the header length
        headerLenPosition = (int)m_binWriter.BaseStream.Length;
        // The caller's ScanRecordOffset is only a placeholder; the real value is written over it
        // below.
        m_binWriter.Write(fileHeader.ScanRecordOffset);

        // Write the Spectrum Formats
        foreach (KeyValuePair<Int16, IMsSpectrumFmt> kvp in fileHeader.SpectrumFormats)
        {
          // Write the Spectrum Format:
          IMsSpectrumFmt specFmt = kvp.Value;
          // Each format is five Int32s, then five fields per point value: four Int32s plus one
          // 8-byte scale factor, the order read back by VReadSpectrumFormats and
          // VReadPointValueFormats.
          m_binWriter.Write((int)specFmt.ID);
          m_binWriter.Write((int)specFmt.MsStorageMode);
          m_binWriter.Write((int)specFmt.CompressionScheme);
          m_binWriter.Write((int)specFmt.XSamplingType);
          m_binWriter.Write(specFmt.NumValuesPerPoint);
          for (int i = 0; i < specFmt.NumValuesPerPoint; ++i)
          {
            IMsValueFmt valueFmt = specFmt.PointValueFmt(i);
            m_binWriter.Write((int)valueFmt.ID);
            m_binWriter.Write((int)valueFmt.DataValueType);
            m_binWriter.Write(valueFmt.ScaleFactor);
            m_binWriter.Write((int)valueFmt.FileValueDataType);
            m_binWriter.Write((int)valueFmt.StorageScheme);
          }
        }
        // The end of the format block is where records start. With a 64-byte checksum, the fixed
        // header is 92 bytes; one format with two values adds 20 + 2 × 24 = 68, giving an offset
        // of 160.
        int scanRecordOffset = (int)m_binWriter.BaseStream.Length;
        // Seek back to the placeholder, write the real offset, then return to the end so records
        // are appended after the formats.
        m_binWriter.Seek(headerLenPosition, SeekOrigin.Begin);
        m_binWriter.Write(scanRecordOffset);
        m_binWriter.Seek(scanRecordOffset, SeekOrigin.Begin);
        m_binWriter.Flush();

        // The caller's header object is updated to the offset actually written and kept for later
        // appends.
        fileHeader.ScanRecordOffset = scanRecordOffset;
        m_binHeader = fileHeader;
      }
      catch (Exception)
      {
        // Any failure during the header write is reported as a resource-string message formatted
        // with the file path; the original exception is not carried along.
        String message = BaseUtilities.GetResourceString(FAResourceKeys.CANT_OPEN_FRAMEBIN, true);
        throw new Exception(String.Format(CultureInfo.CurrentUICulture, message, msScanBinFilePath));
      }
    }

    /// <summary>
    /// Save an MSScan.bin record to a bin file.
    /// CreateBinFile should have been called before a series of calls to this method
    /// </summary>
    void IMsScanBinIo.AppendBinFileRecord(IMsScanBinRecord record)
    {
      // Both the writer and the header must come from CreateBinFile; Close clears both.
      if (m_binWriter == null || m_binHeader == null)
      {
        throw new System.InvalidOperationException("Must call CreateBinFile() prior to AppendBinFileRecord()");
      }
      if (record == null)
      {
        throw new ArgumentNullException();
      }
      // Flushing after every record keeps the file on disk current with each append.
      VAppendRecord(record, m_binHeader.NumSpectraPerScan);
      m_binWriter.Flush();
    }
    #endregion IMsScanBinIo Members...

    #region Protected helper methods
    /// <summary>
    /// Read the MSScan.bin file header record - version 1 only
    /// </summary>
    /// <param name="binReader">input stream</param>
    protected virtual IMsScanBinHeader VReadFileHeader(ref BinaryReader binReader)
    {
      try
      {
        IMsScanBinHeader fileHeader = new MsScanBinHeader();
        // Rewinds to the start because the header always begins at byte 0, whatever the stream
        // position was.
        binReader.BaseStream.Seek(0, SeekOrigin.Begin);
        fileHeader.FileType = (FileType)binReader.ReadInt32();
        // The checksum is a fixed 64-byte block.
        fileHeader.CheckSum = binReader.ReadBytes(64);
        fileHeader.FileVersion = binReader.ReadInt32();
        int deviceType = binReader.ReadInt32();
        fileHeader.DeviceType = (DeviceType)deviceType;
        fileHeader.NumSpectraPerScan = binReader.ReadInt32();
        // The format count is not stored in the header object; it only drives how many formats are
        // read next.
        int numSpecFormats = binReader.ReadInt32();
        fileHeader.ScanRecordPadding = binReader.ReadInt32();
        // Offset of the first scan record; ReadScans seeks here, so any bytes between the formats
        // and this offset are skipped.
        fileHeader.ScanRecordOffset = binReader.ReadInt32();
        // Formats directly follow the fixed header fields.
        VReadSpectrumFormats(binReader, fileHeader, numSpecFormats);
        // Validation comes after the formats are read because it checks the format count against
        // NumSpectraPerScan.
        VValidateHeaderInfo(fileHeader);
        return fileHeader;
      }
      catch
      {
        throw;
      }
    }

    protected virtual void VReadSpectrumFormats(BinaryReader binReader, IMsScanBinHeader header, int numFormats)
    {
      IMsSpecFmtCollection specFmts = new MsSpecFmtCollection();
      // The collection is attached before the loop so VValidateSpectrumFmt can check each new ID
      // against formats already read.
      header.SpectrumFormats = specFmts;
      for (int i = 0; i < numFormats; ++i)
      {
        MsSpecFmt oneSpecFormat = new MsSpecFmt();

        IMsSpectrumFmtInternal iSpecFmt = oneSpecFormat;
        // IDs are stored as Int32 in the file and cast to Int16 for the format's key.
        iSpecFmt.ID = (Int16)binReader.ReadInt32();
        iSpecFmt.MsStorageMode = (MSStorageMode)binReader.ReadInt32();
        iSpecFmt.CompressionScheme = (CompressionScheme)binReader.ReadInt32();
        iSpecFmt.XSamplingType = (XSamplingType)binReader.ReadInt32();
        int formatsPerPoint = binReader.ReadInt32();
        // The values-per-point count decides how many value formats are read for this spectrum
        // format.
        VReadPointValueFormats(binReader, oneSpecFormat, formatsPerPoint);
        // Validated before Add, so a repeated ID raises the IOException from validation rather
        // than an error from the collection.
        VValidateSpectrumFmt(header, oneSpecFormat);
        IMsSpectrumFmt inter = oneSpecFormat;
        specFmts.Add(inter.ID, inter);
      }
    }

    protected virtual void VReadPointValueFormats(BinaryReader binReader, IMsSpectrumFmtInternal specFmt, int valuesPerPoint)
    {
      for (int i = 0; i < valuesPerPoint; ++i)
      {
        IMsValueFmtInternal valueFmt = new MsValueFmt();
        valueFmt.ID = (Int16)binReader.ReadInt32();
        valueFmt.DataValueType = (DataValueType)binReader.ReadInt32();
        valueFmt.ScaleFactor = binReader.ReadDouble();
        valueFmt.FileValueDataType = (DataFileValueDataType)binReader.ReadInt32();
        valueFmt.StorageScheme = (PointValueStorageScheme)binReader.ReadInt32();
        // Value formats are appended in file order, which is the index order PointValueFmt(i)
        // uses.
        specFmt.AddValueFmt(valueFmt as IMsValueFmt);
      }
    }


    protected virtual void VValidateSpectrumFmt(IMsScanBinHeader header, IMsSpectrumFmt specFmt)
    {
      string msg;
      // Format IDs must be positive; 0 or a negative ID fails.
      if (specFmt.ID <= 0)
      {
        msg = BaseUtilities.GetResourceString(FAResourceKeys.ILLEGAL_ID_VALUE, true);
        throw new IOException(String.Format(msg, "IMsSpectrumFmt"));
      }
      // An ID already in the header's collection is a duplicate; the first format with that ID is
      // kept and reading stops.
      if (header.SpectrumFormats.ContainsKey(specFmt.ID))
      {
        msg = BaseUtilities.GetResourceString(FAResourceKeys.NONUNIQUE_ID, true);
        throw new IOException(String.Format(msg, "IMsSpectrumFmt", specFmt.ID));
      }
      // Only SpecRecord and SpmlList storage modes are accepted.
      if (specFmt.MsStorageMode != MSStorageMode.SpecRecord && specFmt.MsStorageMode != MSStorageMode.SpmlList)
      {
        msg = BaseUtilities.GetResourceString(FAResourceKeys.UNSUPPORTED_VALUE, true);
        throw new IOException(String.Format(msg, "IMsSpectrumFmt.MsStorageMode"));
      }
      if (specFmt.XSamplingType == XSamplingType.Undefined)
      {
        msg = BaseUtilities.GetResourceString(FAResourceKeys.UNSUPPORTED_VALUE, true);
        throw new IOException(String.Format(msg, "IMsSpectrumFmt.XSamplingMode"));
      }
      if (specFmt.NumValuesPerPoint < 2 && specFmt.XSamplingType == XSamplingType.Undefined)
      {
        msg = BaseUtilities.GetResourceString(FAResourceKeys.UNSUPPORTED_VALUE, true);
        throw new IOException(String.Format(msg, "IMsSpectrumFmt.NumValuesPerPoint"));
      }
      for (int i = 0; i < specFmt.NumValuesPerPoint; ++i)
      {
        IMsValueFmt oneValueFmt = specFmt.PointValueFmt(i);
        // Every point-value format must also have a positive ID.
        if (oneValueFmt.ID <= 0)
        {
          msg = BaseUtilities.GetResourceString(FAResourceKeys.ILLEGAL_ID_VALUE, true);
          throw new IOException(String.Format(msg, "ImsValueFmt"));
        }
      }
    }

    protected virtual void VValidateHeaderInfo(IMsScanBinHeader header)
    {
      string msg;
      // Only files marked as scan files are accepted.
      if (header.FileType != FileType.Scans)
      {
        msg = BaseUtilities.GetResourceString(FAResourceKeys.BAD_FILE_TYPE, true);
        throw new IOException(String.Format(msg, header.FileType, FileType.Scans));
      }
      // The file version must fall within MIN..MAX, currently exactly 1.
      if (header.FileVersion > MAX_SUPPORTED_FILE_VERSION || header.FileVersion < MIN_SUPPORTED_FILE_VERSION)
      {
        msg = BaseUtilities.GetResourceString(FAResourceKeys.BAD_FILE_TYPE, true);
        throw new IOException(String.Format(msg, header.FileVersion, MIN_SUPPORTED_FILE_VERSION));
      }
      if (header.DeviceType == DeviceType.Undefined)
      {
        msg = BaseUtilities.GetResourceString(FAResourceKeys.UNSUPPORTED_VALUE, true);
        throw new IOException(String.Format(msg, "MSScan.bin DeviceType"));
      }
      // At least one spectrum format is required.
      if (header.SpectrumFormats == null || header.SpectrumFormats.Count <= 0)
      {
        msg = BaseUtilities.GetResourceString(FAResourceKeys.UNSUPPORTED_VALUE, true);
        throw new IOException(String.Format(msg, "MSScan.bin number of spectrum formats"));
      }
      if (header.NumSpectraPerScan <= 0)
      {
        msg = BaseUtilities.GetResourceString(FAResourceKeys.UNSUPPORTED_VALUE, true);
        throw new IOException(String.Format(msg, "MSScan.bin number of spectra per scan"));
      }
      // Each spectrum in a scan needs its own format: NumSpectraPerScan 2 with a single format
      // fails with NOT_ENOUGH_FORMATS.
      if (header.NumSpectraPerScan > header.SpectrumFormats.Count)
      {
        msg = BaseUtilities.GetResourceString(FAResourceKeys.NOT_ENOUGH_FORMATS, true);
        throw new IOException(String.Format(msg));
      }
    }

    /// <summary>
    /// Reads a flag stored in whichever integer width the schema gives the field; nonzero is true,
    /// so a stored 2 reads as true.
    /// </summary>
    protected bool GetAsBoolean(BinaryReader reader, MsScanHdrField field)
    {
      bool retVal = false;

      switch (m_schema.FieldValueType(field))
      {
        case DataFileValueDataType.Int16:
          retVal = Convert.ToBoolean(reader.ReadInt16());
          break;
        case DataFileValueDataType.Int32:
          retVal = Convert.ToBoolean(reader.ReadInt32());
          break;
        case DataFileValueDataType.Int64:
          retVal = Convert.ToBoolean(reader.ReadInt64());
          break;
        default:
          throw new Exception("Attempt to read boolean that is not stored as an integer type");
      }

      // Marks the field as present in the file, which the schema records per field.
      m_schema.SetHasValues(field, true);
      return retVal;
    }

    /// <summary>
    /// Reads a field as a byte value 0..255, returned in an Int16; a stored Int32 of 300 or -1
    /// throws rather than wrapping.
    /// </summary>
    protected Int16 GetAsByte(BinaryReader reader, MsScanHdrField field, params bool[] flags)
    {
      Int16 retVal = 0;

      switch (m_schema.FieldValueType(field))
      {
        case DataFileValueDataType.Byte:
          retVal = reader.ReadByte();
          break;
        case DataFileValueDataType.Int16:
          Int16 in16 = reader.ReadInt16();
          if (in16 < 0 || in16 > 255)
          {
            throw new Exception("Int16 is out of range of Byte");
          }
          retVal = (byte)in16;
          break;
        case DataFileValueDataType.Int32:
          int in32 = reader.ReadInt32();
          if (in32 < 0 || in32 > 255)
          {
            throw new Exception("Int32 is out of range of Byte");
          }
          retVal = (byte)in32;
          break;
        case DataFileValueDataType.Int64:
          Int64 in64 = reader.ReadInt64();
          if (in64 < 0 || in64 > 255)
          {
            throw new Exception("Int64 is out of range of Byte");
          }
          retVal = (byte)in64;
          break;
        default:
          throw new Exception("Attempt to read integer that is stored otherwise");
      }

      // Passing false as the first flag reads the value without marking the field as present; no
      // flag or true marks it.
      if (flags.Length == 0 || flags[0])
      {
        m_schema.SetHasValues(field, true);
      }
      return retVal;
    }

    /// <summary>
    /// Narrower stored types widen directly; wider ones must fit Int16, so a stored Int32 of 40000
    /// throws.
    /// </summary>
    protected Int16 GetAsInt16(BinaryReader reader, MsScanHdrField field, params bool[] flags)
    {
      Int16 retVal = 0;

      switch (m_schema.FieldValueType(field))
      {
        case DataFileValueDataType.Byte:
          retVal = reader.ReadByte();
          break;
        case DataFileValueDataType.Int16:
          retVal = reader.ReadInt16();
          break;
        case DataFileValueDataType.Int32:
          int in32 = reader.ReadInt32();
          if (in32 < Int16.MinValue || in32 > Int16.MaxValue)
          {
            throw new Exception("Int32 is out of range of Int16");
          }
          retVal = (Int16)in32;
          break;
        case DataFileValueDataType.Int64:
          Int64 in64 = reader.ReadInt64();
          if (in64 < Int16.MinValue || in64 > Int16.MaxValue)
          {
            throw new Exception("Int64 is out of range of Int16");
          }
          retVal = (Int16)in64;
          break;
        default:
          throw new Exception("Attempt to read integer that is stored otherwise");
      }

      if (flags.Length == 0 || flags[0])
      {
        m_schema.SetHasValues(field, true);
      }
      return retVal;
    }

    /// <summary>
    /// Byte, Int16 and Int32 widen directly; an Int64 must fit in Int32 or the read throws.
    /// </summary>
    protected Int32 GetAsInt32(BinaryReader reader, MsScanHdrField field, params bool[] flags)
    {
      Int32 retVal = 0;

      switch (m_schema.FieldValueType(field))
      {
        case DataFileValueDataType.Byte:
          retVal = reader.ReadByte();
          break;
        case DataFileValueDataType.Int16:
          retVal = reader.ReadInt16();
          break;
        case DataFileValueDataType.Int32:
          retVal = reader.ReadInt32();
          break;
        case DataFileValueDataType.Int64:
          Int64 in64 = reader.ReadInt64();
          if (in64 < Int32.MinValue || in64 > Int32.MaxValue)
          {
            throw new Exception("Int64 is out of range of Int32");
          }
          retVal = (Int32)in64;
          break;
        default:
          throw new Exception("Attempt to read integer that is stored otherwise");
      }

      if (flags.Length == 0 || flags[0])
      {
        m_schema.SetHasValues(field, true);
      }
      return retVal;
    }

    /// <summary>
    /// Every integer width fits in Int64, so nothing is range-checked; floating types still throw.
    /// </summary>
    protected Int64 GetAsInt64(BinaryReader reader, MsScanHdrField field)
    {
      Int64 retVal = 0;

      switch (m_schema.FieldValueType(field))
      {
        case DataFileValueDataType.Byte:
          retVal = reader.ReadByte();
          break;
        case DataFileValueDataType.Int16:
          retVal = reader.ReadInt16();
          break;
        case DataFileValueDataType.Int32:
          retVal = reader.ReadInt32();
          break;
        case DataFileValueDataType.Int64:
          retVal = reader.ReadInt64();
          break;
        default:
          throw new Exception("Attempt to read integer that is stored otherwise");
      }

      m_schema.SetHasValues(field, true);
      return retVal;
    }

    /// <summary>
    /// Reads a floating field stored as Single or Double and widens to double; integer storage
    /// throws.
    /// </summary>
    protected double GetAsDouble(BinaryReader reader, MsScanHdrField field, params bool[] flags)
    {
      double retVal = 0;

      switch (m_schema.FieldValueType(field))
      {
        case DataFileValueDataType.Single:
          retVal = reader.ReadSingle();
          break;
        case DataFileValueDataType.Double:
          retVal = reader.ReadDouble();
          break;
        default:
          throw new Exception("Attempt to read floating point number that is stored otherwise");
      }

      if (flags.Length == 0 || flags[0])
      {
        m_schema.SetHasValues(field, true);
      }
      return retVal;
    }

    /// <summary>
    /// A stored double beyond Single's range throws; NaN fails both comparisons and is converted
    /// unchanged.
    /// </summary>
    protected Single GetAsSingle(BinaryReader reader, MsScanHdrField field)
    {
      Single retVal = 0f;

      switch (m_schema.FieldValueType(field))
      {
        case DataFileValueDataType.Single:
          retVal = reader.ReadSingle();
          break;
        case DataFileValueDataType.Double:
          double indouble = reader.ReadDouble();
          if (indouble < Single.MinValue || indouble > Single.MaxValue)
          {
            throw new Exception("Double is out of range of Single");
          }
          retVal = (Single)indouble;
          break;
        default:
          throw new Exception("Attempt to read floating point number that is stored otherwise");
      }

      m_schema.SetHasValues(field, true);
      return retVal;
    }
    #endregion Protected helper methods

    #region metadata helpers...
    /// <summary>
    /// Write the value of a non-floating point field in an MSScan record to the output stream, converting
    /// the value as necessary to the actual file value type specified in the schema (DataFileValueDataType)
    ///
    /// </summary>
    /// <param name="value"></param>
    /// <param name="valType"></param>
    protected void WriteScanRecValue(Int32 value, DataFileValueDataType valType)
    {
      // Writes an Int32 in the width the schema assigns the field; an Int16 field rejects values
      // outside -32768..32767, for example 40000.
      DataFileValueDataType fileValue = valType;

      switch (fileValue)
      {
        case DataFileValueDataType.Int16:
          if (value < Int16.MinValue || value > Int16.MaxValue)
          {
            throw new Exception("Value is out of range for an Int16");
          }
          m_binWriter.Write((Int16)value);
          break;
        case DataFileValueDataType.Int32:
          m_binWriter.Write(value);
          break;
        case DataFileValueDataType.Int64:
          m_binWriter.Write((Int64)value);
          break;
        // Any other file type, Byte included, throws.
        default:
          throw new Exception("Attempt to write integer as floating point value");
      }
    }

    /// <summary>
    /// Same as the Int32 overload, but Int32 fields also get a range check, so 3000000000 throws
    /// for an Int32 field.
    /// </summary>
    protected void WriteScanRecValue(Int64 value, DataFileValueDataType valType)
    {
      DataFileValueDataType fileValue = valType;

      switch (fileValue)
      {
        case DataFileValueDataType.Int16:
          if (value < Int16.MinValue || value > Int16.MaxValue)
          {
            throw new Exception("Value is out of range for an Int16");
          }
          m_binWriter.Write((Int16)value);
          break;
        case DataFileValueDataType.Int32:
          if (value < Int32.MinValue || value > Int32.MaxValue)
          {
            throw new Exception("Value is out of range for an Int32");
          }
          m_binWriter.Write((Int32)value);
          break;
        case DataFileValueDataType.Int64:
          m_binWriter.Write(value);
          break;
        default:
          throw new Exception("Attempt to write integer as floating point value");
      }
    }

    /// <summary>
    /// Write the value of a floating point field in an MSScan record to the output stream, converting
    /// the value as necessary to the actual file value type specified in the schema (DataFileValueDataType)
    ///
    /// </summary>
    /// <param name="value"></param>
    /// <param name="valType"></param>
    protected void WriteScanRecValue(double value, DataFileValueDataType valType)
    {
      // A Single field rejects doubles beyond Single's range; NaN passes the check and is written
      // as a Single NaN.
      DataFileValueDataType fileValue = valType;

      switch (fileValue)
      {
        case DataFileValueDataType.Double:
          m_binWriter.Write(value);
          break;
        case DataFileValueDataType.Single:
          if (value < Single.MinValue || value > Single.MaxValue)
          {
            throw new Exception("Value is out of range for a Single");
          }
          m_binWriter.Write((Single)value);
          break;
        default:
          throw new Exception("Attempt to write floating point value as integer");
      }
    }

    /// <summary>
    /// Single to Double widens exactly, so no range check is needed.
    /// </summary>
    protected void WriteScanRecValue(Single value, DataFileValueDataType valType)
    {
      DataFileValueDataType fileValue = valType;

      switch (fileValue)
      {
        case DataFileValueDataType.Double:
          m_binWriter.Write((double)value);
          break;
        case DataFileValueDataType.Single:
          m_binWriter.Write(value);
          break;
        default:
          throw new Exception("Attempt to write floating point value as integer");
      }
    }

    #endregion metadata helpers...

    #region IInterruptAlgorithm Members

    /// <summary>
    /// Indicate that there is a cancellation request for this task
    /// </summary>
    public CancelIndicator CancelIndicator
    {
      get
      {
        // Checked by ReadFile and ReadScans; when set, parsing stops and no records are kept.
        return m_cancelIndicator;
      }
      set
      {
        m_cancelIndicator = value;
      }
    }

    private CancelIndicator m_cancelIndicator;

    /// <summary>
    /// Highest percent already reported; only a higher rounded percent or a forced message fires
    /// again.
    /// </summary>
    private int m_lastReportedPct;

    /// <summary>
    /// An event that is raised whenever the algorithm makes progress
    /// </summary>
    public event ProgressEventHandler ProgressEvent;

    private void ClearProgress()
    {
      // Called at the start of each read so progress can start again from zero.
      m_lastReportedPct = 0;
    }

    private void NotifyAlgorithmProgress(ProgressStage stage, string message, double pctComplete, bool forceMessage)
    {
      // We save percent complete = 100 for the very end of the function
      if (pctComplete >= 100)
      {
        pctComplete = 99.99;
      }
      // Rounded to whole percent; with 40 last reported, 40.4 rounds to 40 and is dropped, while
      // 40.6 rounds to 41 and is sent.
      int pctToReport = (int)Math.Round(pctComplete, 0);

      if (forceMessage || (pctToReport > m_lastReportedPct))
      {
        // A forced message also resets the mark, even to a lower value.
        m_lastReportedPct = pctToReport;
        ProgressEventArgs args = new ProgressEventArgs(stage, message, pctToReport);
        // The event is raised synchronously, so handlers run on the parsing thread before parsing
        // continues.
        EventHelper.FireEventSynchronously(ProgressEvent, new object[] { this, args });
      }
    }

    private ProgressEventHandler m_lowerLevelAlgorithm_ProgressEventHandler;
    /// <summary>
    /// The slice of this instance's 0..100 range that a lower-level algorithm's progress is mapped
    /// into; the defaults map it one to one.
    /// </summary>
    private int m_lowerLevelAlgorithm_PercentStart = 0;
    private int m_lowerLevelAlgorithm_PercentEnd = 100;
    private void OnLowerLevelAlgorithm_ProgressEvent(object sender, ProgressEventArgs progressEventArgs)
    {
      // A child's 100 is held at 95 so the child finishing does not report this instance as done;
      // with the defaults a child's 50 maps to 50 and its 100 to 95.
      double percentCompleteToReport = (progressEventArgs.PercentComplete >= 100 ? 95 : progressEventArgs.PercentComplete);
      double scaledPct = (m_lowerLevelAlgorithm_PercentEnd - m_lowerLevelAlgorithm_PercentStart) * (percentCompleteToReport / 100);
      NotifyAlgorithmProgress(progressEventArgs.ProgressStage, progressEventArgs.StageMessage,
          m_lowerLevelAlgorithm_PercentStart + scaledPct, false);
    }

    #endregion IInterruptAlgorithm Members

    #region helper methods...
    private void ReadScanRecords(ref BinaryReader binReader, ref IMsScanBinDataPrivate data, int maxRecords)
    {
      try
      {
        // Starts from an empty set so records from an earlier use of this container are not mixed
        // in.
        data.Clear();
        long recordsRead = 0;
        // A negative limit means no limit; a limit of 0 also reads every record, because ReadScans
        // only stops early for a positive limit.
        if (maxRecords < 0)
        {
          recordsRead = ReadScans(ref binReader, ref data, Int64.MaxValue);
        }
        else
        {
          recordsRead = ReadScans(ref binReader, ref data, maxRecords);
          // A positive limit is a required count: asking for 10 scans from a file holding 7
          // throws.
          if (recordsRead < maxRecords)
          {
            throw new Exception(String.Format("Asked for {0} records, but only read {1}",
                maxRecords, recordsRead));
          }
        }

        // After cancellation the partly filled set is emptied, so ReadFile keeps no partial data.
        if (m_cancelIndicator != null && m_cancelIndicator.Cancel)
        {
          data.Clear();
        }
      }
      catch (Exception exc)
      {
        string msg = exc.Message;
        // On any failure the container is emptied before the exception is rethrown.
        data.Clear();
        throw;
      }
    }

    // In a common use case, there may not be many scans of interest, but the acquisition might have a lot of scans.
    //    To optimize this, maxScansToRead allows bypassing a lot of un-needed processing.
    private long ReadScans(ref BinaryReader binReader, ref IMsScanBinDataPrivate data, long maxScansToRead)
    {
      IMsScanBinHeader fileHeader = data.ScanBinHeader;
      IMsSpecFmtCollection spectraFormats = fileHeader.SpectrumFormats;
      long fileSize = binReader.BaseStream.Length;
      IMsScanBinRecord record = null;
      // Records start at the offset stored in the header, not right after the formats as read.
      binReader.BaseStream.Seek(fileHeader.ScanRecordOffset, SeekOrigin.Begin);
      // Denominator for progress; it stays at the caller's limit, or is estimated from the first
      // record when there is none.
      long maxRecords = maxScansToRead;
      long recordsProcessed = 0;
      int lastPctReported = -1;

      int recordsRead = 0;
      Stream baseStream = binReader.BaseStream;
      long posInBaseStream = baseStream.Position;
      // Length of one record including padding, measured from the first record; -1 until then.
      long MsScanRecLength = -1; //size of one record

      try
      {
        while (posInBaseStream < fileSize)
        {
          // Cancellation is checked before each record; returning 0 leaves the records read so far
          // for the caller to discard.
          if ((m_cancelIndicator != null) && m_cancelIndicator.Cancel)
          {
            return 0;
          }

          // Stops once a positive limit is reached, before reading one record more.
          if (maxScansToRead > 0 && recordsRead >= maxScansToRead) { break; }

          record = VReadMsScanRecord(ref binReader, spectraFormats, fileHeader.NumSpectraPerScan);
          recordsProcessed++;

          // With no limit the total is estimated once from the first record's size. Offset 160 and
          // first record ending at 260 give 100 bytes per record, so a 10160-byte file gives an
          // estimate of 101 records.
          if (maxRecords == Int64.MaxValue)
          {
            double posInDataArray = ((double)baseStream.Position - (double)fileHeader.ScanRecordOffset) / (double)recordsProcessed;
            maxRecords = (Int64)((double)fileSize / posInDataArray);
          }

          // Percent of estimated or requested records done; only reported when it rises, to limit
          // event traffic.
          int curPct = (int)Math.Round(100.0 * recordsProcessed / maxRecords);
          if (curPct > lastPctReported)
          {
            string message = String.Format("Parsing {0} / {1}", recordsProcessed, maxRecords);
            NotifyAlgorithmProgress(ProgressStage.Waiting, message, curPct, false);
            lastPctReported = curPct;
          }

          // Scan IDs must be unique across the file; a repeat raises IOException and
          // ReadScanRecords discards everything read.
          if (data.ContainsKey(record.ScanId))
          {
            string msg = BaseUtilities.GetResourceString(FAResourceKeys.NONUNIQUE_ID, true);
            throw new IOException(String.Format(msg, "MSScan record", record.ScanId));
          }
          data.Add(record.ScanId, record);

          //Seek to next padded record
          if (fileHeader.ScanRecordPadding != 0)
          {
            // Skips the fixed padding that follows each record.
            baseStream.Seek(fileHeader.ScanRecordPadding, SeekOrigin.Current);
          }

          recordsRead++;

          // The position after the first record, padding included, sets the record length; later
          // records are taken to be the same length.
          if (MsScanRecLength < 0) { MsScanRecLength = baseStream.Position - posInBaseStream; }
          // The loop position moves by that fixed length rather than reading the stream position,
          // so with 100-byte records it steps 160, 260, 360 until it reaches the file size.
          posInBaseStream = posInBaseStream + MsScanRecLength;
        }
      }
      catch (Exception exc)
      {
        string msg = exc.Message;
        // Rethrown unchanged; ReadScanRecords catches it to empty the data container.
        throw;
      }

      return recordsRead;
    }

    #endregion helper methods...
  }
  #endregion Class MsScanBinIo
}
