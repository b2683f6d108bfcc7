/*
 * Writes an IMSFrame.bin file in the AcqData folder under a data path, laying out each record by
 * the field list of a schema read from IMSFrame.xsd in that same folder. WriteNewFrameBinFile runs
 * the whole sequence: read and validate the schema, create the file and write its header, append
 * each record, then close. The steps can also be called one at a time. CreateFrameBinFile needs a
 * schema reader and no open writer, and AppendFrameBinRecord needs the writer that
 * CreateFrameBinFile opens. Each field value is converted to the schema's stored type by one of
 * the WriteFrameBinValue overloads. Close drops both the writer and the schema reader, so the
 * schema must be read again before another file is created.
 */
using System;
using System.Globalization;
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
  /// <summary>
  /// A class to write the IMSFrame.bin file, using the corresponding IMSFrame.xsd schema file.
  /// </summary>
  internal class ImsFrameBinWriter : DisposableBase
  {
    #region Overrides

    /// <summary>
    /// Closes any open writer and schema reader before the base class does its own cleanup.
    /// </summary>
    protected override void Cleanup()
    {
      this.Close();

      base.Cleanup();
    }

    #endregion


    /// <summary>
    /// Rejects null, empty or all-whitespace paths. Every file this class touches sits in the
    /// AcqData folder under this path.
    /// </summary>
    public ImsFrameBinWriter(string dataFilePath)
    {
      if (string.IsNullOrWhiteSpace(dataFilePath))
      {
        throw new ArgumentException("Invalid (empty) dataFilePath");
      }

      m_schemaReader = null;
      m_imsFrameWriter = null;

      m_dataFilePath = dataFilePath;
      // The trailing separator lets file names be appended directly; "Run.d" becomes
      // "Run.d/AcqData/" where the separator is '/'.
      m_acqDataPath = m_dataFilePath + Path.DirectorySeparatorChar + "AcqData" + Path.DirectorySeparatorChar;

    }


    /// <summary>
    /// Write the entire IMS frame information
    /// </summary>
    /// <param name="recordCollection"></param>
    public void WriteNewFrameBinFile(OldFrameRecordCollection recordCollection)
    {
      // Read and validate the schema file
      string toPath = m_acqDataPath + "IMSFrame.xsd";
      // A validation failure throws here before any .bin file is created or overwritten.
      ReadAndValidateSchema(toPath);

      // Create the .bin file and write the header
      CreateFrameBinFile(recordCollection.FrameBinFileHeader);

      // Now write all the records
      foreach (IImsFrameRecord recordValue in recordCollection.Values)
      {
        // Records are written in the order the collection's Values yields them; nothing here sorts
        // them by frame ID.
        AppendFrameBinRecord(recordValue);
      }

      // Close the file(s)
      Close();
    }


    /// <summary>
    /// Read the schema from the .xsd file and validate it.
    /// </summary>
    /// <param name="schemaFilePath"></param>
    public void ReadAndValidateSchema(string schemaFilePath)
    {
      // An existing reader is cleared and reused instead of being replaced.
      if (m_schemaReader == null)
      {
        m_schemaReader = new ImsFrameXsdIo(m_dataFilePath);
      }
      else
      {
        m_schemaReader.Clear();
      }

      m_schemaReader.ReadSchema(schemaFilePath);
    
      string errMsg;
      // On failure the reader is set to null, so CreateFrameBinFile refuses to run until a schema
      // validates.
      if (!m_schemaReader.ValidateSchema(out errMsg))
      {
        m_schemaReader = null;
        throw new Exception("Error validating IMS frame schema: " + errMsg);
      }
    }

    /// <summary>
    /// Copies a schema into AcqData as IMSFrame.xsd, overwriting any file already there. The copy
    /// is skipped when the source path string equals the target, because copying a file onto itself
    /// would fail.
    /// </summary>
    public void CopySchema(string srcSchemaPath)
    {
      string toPath = m_acqDataPath + "IMSFrame.xsd";
      if (toPath != srcSchemaPath)
      {
        File.Copy(srcSchemaPath, toPath, true);
      }
    }


    /// <summary>
    /// Validates the header and requires version 1, then opens the file and writes the file type,
    /// checksum, version and record offset in that order. The offset field points to where the
    /// records begin, so the recorded position of that field lets it be patched once the header's
    /// end is known.
    /// </summary>
    public void CreateFrameBinFile(IImsFrameBinHeader frameHeader)
    {
      // Make sure the schema has been set and that it's for IMS frame data.
      if (m_schemaReader == null)
      {
        throw new Exception("ImsFrame.xsd schema not yet read and validated");
      }
      if (m_imsFrameWriter != null)
      {
        throw new Exception("An ImsFrame.bin file is already open");
      }

      // Check the frame file header
      frameHeader.Validate();

      if (frameHeader.FileVersion != 1)
      {
        throw new Exception(String.Format("ImsFrame.bin file version ({0}) must be 1.", frameHeader.FileVersion, frameHeader.FileVersion));
      }


      // Open the file to write the data.
      string toPath = m_acqDataPath + "IMSFrame.bin";
      // FileMode.Create replaces any existing IMSFrame.bin.
      FileStream stream = new FileStream(toPath, FileMode.Create);
      m_imsFrameWriter = new BinaryWriter(stream);


      // Byte position of the offset field, taken from the stream length before that field is
      // written.
      int dataOffsetPosn = 0;
      try
      {
        // Save the file type and checksum
        m_imsFrameWriter.Write((int)frameHeader.FileType);
        m_imsFrameWriter.Write(frameHeader.CheckSum);

        // Write the file version
        m_imsFrameWriter.Write(frameHeader.FileVersion);

        // Keep track of where the data offset starts
        dataOffsetPosn = (int)m_imsFrameWriter.BaseStream.Length;

        // Save the header's data offset until we really know what it should be
        m_imsFrameWriter.Write(frameHeader.FrameRecordOffset);

        // Now we know the data offset position
        int dataOffset = (int)m_imsFrameWriter.BaseStream.Length;

        // If the start of the data has passed 
        if (dataOffset > frameHeader.FrameRecordOffset)
        {
          // Rewrite the offset
          m_imsFrameWriter.Seek(dataOffsetPosn, SeekOrigin.Begin);
          // The stored offset is replaced only when the header ends beyond it. For example, if the
          // header ends at byte 16 and FrameRecordOffset is 0, the value 16 is written back over
          // the offset field and the stream returns to byte 16. A stored offset at or past the
          // header's end is kept.
          m_imsFrameWriter.Write(dataOffset);

          // Set back to the end of the stream.
          m_imsFrameWriter.Seek(dataOffset, SeekOrigin.Begin);
        }

        // Make sure everything is written to disk
        m_imsFrameWriter.Flush();
      }
      catch (Exception)
      {
        // Any failure while writing the header becomes a localized message formatted with the file
        // path, and the original exception is not attached.
        const string RESOURCE_KEY = FAResourceKeys.CANT_OPEN_FRAMEBIN;

        string exmsg = BaseUtilities.GetResourceString(RESOURCE_KEY, true);

        throw new Exception(String.Format(CultureInfo.CurrentUICulture, exmsg, toPath));
      }
    }

    /// <summary>
    /// Writes one record at the current stream end. Its fields follow the schema's order, so the
    /// bytes match the layout the schema describes.
    /// </summary>
    public void AppendFrameBinRecord(IImsFrameRecord frameRecord)
    {
      // Make sure the .bin file is open
      if (m_imsFrameWriter == null)
      {
        // Uses the same localized message as a header failure, naming the expected IMSFrame.bin
        // path.
        const string RESOURCE_KEY = FAResourceKeys.CANT_OPEN_FRAMEBIN;
        string exmsg = BaseUtilities.GetResourceString(RESOURCE_KEY, true);
        throw new Exception(String.Format(CultureInfo.CurrentUICulture, exmsg, m_acqDataPath + "IMSFrame.bin"));
      }

      // Make sure the (initial) required data values are available
      if (frameRecord == null)
      {
        throw new ArgumentNullException();
      }


      // Assumes the reader also implements IImsFrameXsdData; only record fields are read from it.
      IImsFrameXsdData schema = m_schemaReader as IImsFrameXsdData;

      // The number of frame records at the end of the record is known from the schema (header + data).
      int lastField = 1 + schema.FieldNumber(ImsFrameField.FrameRecordStart);

      // Field numbers are 1-based and the bound is inclusive. If FrameRecordStart is field 5 of
      // 12, fields 6 through 12 are written.
      for (int field = lastField; field <= schema.Count; ++field)
      {
        ImsFrameField fieldName = schema.Field(field);
        DataFileValueDataType valueType = schema.FieldValueType(fieldName);
        // Each field picks a record property. The C# type of the argument selects the overload,
        // and the schema's type decides the bytes. FragClass, cast to Int16, goes through the
        // Int32 overload by implicit widening.
        switch (fieldName)
        {
          case ImsFrameField.ActualsOffset:
          {
            WriteFrameBinValue(frameRecord.ActualsOffset, valueType);
            break;
          }
          case ImsFrameField.CycleNumber:
          {
            WriteFrameBinValue((Int32)frameRecord.CycleNumber, valueType);
            break;
          }
          case ImsFrameField.FirstNonzeroDriftBin:
          {
            WriteFrameBinValue((Int32)frameRecord.FirstNonzeroDriftBin, valueType);
            break;
          }
          case ImsFrameField.FragClass:
          {
            WriteFrameBinValue((Int16)frameRecord.FragClass, valueType);
            break;
          }
          case ImsFrameField.FragEnergy:
          {
            WriteFrameBinValue(frameRecord.FragEnergy, valueType);
            break;
          }
          case ImsFrameField.FrameBaseAbund:
          {
            WriteFrameBinValue(frameRecord.FrameBaseAbund, valueType);
            break;
          }
          case ImsFrameField.FrameBaseDriftBin:
          {
            WriteFrameBinValue((Int32)frameRecord.FrameBaseDriftBin, valueType);
            break;
          }
          case ImsFrameField.FrameBaseMsBin:
          {
            WriteFrameBinValue(frameRecord.FrameBaseMsBin, valueType);
            break;
          }
          case ImsFrameField.FrameId:
          {
            WriteFrameBinValue((Int32)frameRecord.FrameId, valueType);
            break;
          }
          case ImsFrameField.FrameMethodId:
          {
            WriteFrameBinValue((Int32)frameRecord.FrameMethodId, valueType);
            break;
          }
          case ImsFrameField.FrameScanTime:
          {
            WriteFrameBinValue(frameRecord.FrameScanTime, valueType);
            break;
          }
          case ImsFrameField.FrameSpecAbundLimit:
          {
            WriteFrameBinValue(frameRecord.FrameSpecAbundLimit, valueType);
            break;
          }
          case ImsFrameField.FrameTic:
          {
            WriteFrameBinValue(frameRecord.FrameTic, valueType);
            break;
          }
          case ImsFrameField.ImsField:
          {
            WriteFrameBinValue(frameRecord.ImsField, valueType);
            break;
          }
          case ImsFrameField.ImsPressure:
          {
            WriteFrameBinValue(frameRecord.ImsPressure, valueType);
            break;
          }
          case ImsFrameField.ImsTrapPressure:
          {
            WriteFrameBinValue(frameRecord.ImsTrapPressure, valueType);
            break;
          }
          case ImsFrameField.ImsTemperature:
          {
            WriteFrameBinValue(frameRecord.ImsTemperature, valueType);
            break;
          }
          case ImsFrameField.ImsTrapTime:
          {
            WriteFrameBinValue(frameRecord.ImsTrapTime, valueType);
            break;
          }
          case ImsFrameField.IsolationEndMz:
          {
            WriteFrameBinValue(frameRecord.IsolationEndMz, valueType);
            break;
          }
          case ImsFrameField.IsolationMz:
          {
            WriteFrameBinValue(frameRecord.IsolationMz, valueType);
            break;
          }
          case ImsFrameField.IsolationStartMz:
          {
            WriteFrameBinValue(frameRecord.IsolationStartMz, valueType);
            break;
          }
          case ImsFrameField.IsolationZ:
          {
            WriteFrameBinValue((Int32)frameRecord.IsolationZ, valueType);
            break;
          }
          case ImsFrameField.LastNonzeroDriftBin:
          {
            WriteFrameBinValue((Int32)frameRecord.LastNonzeroDriftBin, valueType);
            break;
          }
          case ImsFrameField.MassCalOffset:
          {
            WriteFrameBinValue(frameRecord.MassCalOffset, valueType);
            break;
          }
          case ImsFrameField.NumTransients:
          {
            WriteFrameBinValue((Int32)frameRecord.NumTransients, valueType);
            break;
          }
          case ImsFrameField.TimeSegmentId:
          {
            WriteFrameBinValue((Int32)frameRecord.TimeSegmentId, valueType);
            break;
          }
          // Fields named Unknown* are written as zero. UnknownByte and UnknownShort pass an Int32
          // zero, so the schema's Byte or Int16 type sets their width.
          case ImsFrameField.UnknownByte:
          {
            WriteFrameBinValue((Int32)0, valueType);
            break;
          }
          case ImsFrameField.UnknownDouble:
          {
            WriteFrameBinValue(0.0, valueType);
            break;
          }
          case ImsFrameField.UnknownFloat:
          {
            WriteFrameBinValue((float)0.0, valueType);
            break;
          }
          case ImsFrameField.UnknownInt:
          {
            WriteFrameBinValue((Int32)0, valueType);
            break;
          }
          case ImsFrameField.UnknownLong:
          {
            WriteFrameBinValue((Int64)0, valueType);
            break;
          }
          case ImsFrameField.UnknownShort:
          {
            WriteFrameBinValue((Int32)0, valueType);
            break;
          }

          // Any field after FrameRecordStart that is not listed above throws, so the schema's
          // record section may name only these fields.
          default:
          {
            throw new Exception("Unexpected field for frame record section: " + fieldName);
          }
        }
      }
    }


    ///<summary>
    /// Close the ImsFrame .bin file, and the .xsd file reader.
    ///</summary>
    public void Close()
    {
      // Flushes before closing so buffered bytes reach the file. Both fields are left null, so a
      // second call does nothing.
      if (m_imsFrameWriter != null)
      {
        m_imsFrameWriter.Flush();
        m_imsFrameWriter.Close();
        m_imsFrameWriter = null;
      }

      if (m_schemaReader != null)
      {
        m_schemaReader.Clear();
        m_schemaReader = null;
      }
    }


    /// <summary>
    /// Narrows or widens an int to the schema type. Byte accepts 0 through 255 and Int16 accepts
    /// its full signed range, so 300 for a Byte throws while -1 for an Int16 is written as two
    /// bytes. Int32 is written as is and Int64 is widened. Double or Float types throw.
    /// </summary>
    private void WriteFrameBinValue(Int32 value, DataFileValueDataType valType)
    {
      switch (valType)
      {
        case DataFileValueDataType.Byte:
        {
          if ((value < 0) || (value > Byte.MaxValue))
          {
            throw new Exception("Value is out of range for a Byte");
          }
          m_imsFrameWriter.Write((Byte)value);
          break;
        }
        case DataFileValueDataType.Int16:
        {
          if ((value < Int16.MinValue) || (value > Int16.MaxValue))
          {
            throw new Exception("Value is out of range for an Int16");
          }
          m_imsFrameWriter.Write((Int16)value);
          break;
        }
        case DataFileValueDataType.Int32:
        {
          m_imsFrameWriter.Write(value);

          break;
        }
        case DataFileValueDataType.Int64:
        {
          m_imsFrameWriter.Write((Int64)value);
          break;
        }
        default:
        {
          throw new Exception("Attempt to write integer as floating point value");
        }
      }
    }


    /// <summary>
    /// Same as the Int32 overload, with an added range check before narrowing to Int32. For
    /// example, 3,000,000,000 throws for an Int32 field.
    /// </summary>
    private void WriteFrameBinValue(Int64 value, DataFileValueDataType valType)
    {
      switch (valType)
      {
        case DataFileValueDataType.Byte:
        {
          if ((value < 0) || (value > Byte.MaxValue))
          {
            throw new Exception("Value is out of range for a Byte");
          }
          m_imsFrameWriter.Write((Byte)value);
          break;
        }
        case DataFileValueDataType.Int16:
        {
          if ((value < Int16.MinValue) || (value > Int16.MaxValue))
          {
            throw new Exception("Value is out of range for an Int16");
          }
          m_imsFrameWriter.Write((Int16)value);
          break;
        }
        case DataFileValueDataType.Int32:
        {
          if ((value < Int32.MinValue) || (value > Int32.MaxValue))
          {
            throw new Exception("Value is out of range for an Int32");
          }
          m_imsFrameWriter.Write((Int32)value);
          break;
        }
        case DataFileValueDataType.Int64:
        {
          m_imsFrameWriter.Write(value);
          break;
        }
        default:
        {
          throw new Exception("Attempt to write integer as floating point value");
        }
      }
    }

    /// <summary>
    /// Double is written unchanged. Float narrows after a range check, so 1e40 throws, while values
    /// in range may lose precision. NaN fails both comparisons and is written as a NaN single.
    /// Integer types throw.
    /// </summary>
    private void WriteFrameBinValue(double value, DataFileValueDataType valType)
    {
      switch (valType)
      {
        case DataFileValueDataType.Double:
        {
          m_imsFrameWriter.Write(value);
          break;
        }
        case DataFileValueDataType.Float:
        {
          if ((value < Single.MinValue) || (value > Single.MaxValue))
          {
            throw new Exception("Value is out of range for a Single");
          }
          m_imsFrameWriter.Write((Single)value);
          break;
        }
        default:
        {
          throw new Exception("Attempt to write floating point value as integer");
        }
      }
    }

    /// <summary>
    /// Widening a float to double is exact, so a Double field keeps the value precisely.
    /// </summary>
    private void WriteFrameBinValue(Single value, DataFileValueDataType valType)
    {
      switch (valType)
      {
        case DataFileValueDataType.Double:
        {
          m_imsFrameWriter.Write((double)value);
          break;
        }
        case DataFileValueDataType.Float:
        {
          m_imsFrameWriter.Write(value);
          break;
        }
        default:
        {
          throw new Exception("Attempt to write floating point value as integer");
        }
      }
    }


    #region Private Members

    /// <summary>
    /// Passed to the schema reader's constructor.
    /// </summary>
    private string m_dataFilePath;
    /// <summary>
    /// The AcqData folder with a trailing separator, which every .xsd and .bin path is built from.
    /// </summary>
    private string m_acqDataPath;

    /// <summary>
    /// Non-null only between CreateFrameBinFile and Close, and that state is what the create and
    /// append checks test.
    /// </summary>
    private BinaryWriter m_imsFrameWriter;
    /// <summary>
    /// Set to null when validation fails and by Close. CreateFrameBinFile tests this to tell
    /// whether a schema has been read.
    /// </summary>
    private ISchemaReader m_schemaReader;

    #endregion
  }


}
