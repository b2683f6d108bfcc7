using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using Agilent.MassSpectrometry.DataAnalysis.IMS;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    /// <summary>
    /// reads and writes the MSScan.bin file
    /// </summary>
    internal sealed class MsScanBinIo_Archer : MsScanBinIo, IMsScanBinIo
    {
        /// <summary>
        /// bool flags that identifies if this is the first scan being read from the file.
        /// The schema is the same for all scans in the same file so we just set it once
        /// </summary>
        private bool m_firstScanRecord;

        /// <summary>
        /// to help the reading of the file, we need to determine if there are data-source-specific parameters
        /// (e.g. from the MSD family of instruments as opposed to IMS family of instruments)
        /// </summary>
        private bool m_fileHasXSpecificData;

        /// <summary>
        /// DataDependentParam type fields need to be handled a little specially - so save the
        /// index of where they should be in the schema, to speed things up.
        /// </summary>
        private int m_dDParamTypeIndex;

        /// <summary>
        /// to speed up read access for ScanRecords, we keep track of the schema index of the first 
        /// MSSpecAccessParams field. Subsequent MSSpecAccessParams records will include this fixed set
        /// </summary>
        private int m_spectrumParamsTypeIndex;

        /// <summary>
        /// Re-used byte array containing all zeros for padding the ScanRecords
        /// </summary>
        private byte[] m_padding;

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="dataFilePath">absolute path to the containing folder of the data file</param>
        public MsScanBinIo_Archer(string dataFilePath)
            : base(dataFilePath)
        {
            // default to all Archer-versions
            MIN_SUPPORTED_FILE_VERSION = 1;
            // The base class checks the file version in the header against this inclusive range,
            // so this reader handles versions 1 and 2.
            MAX_SUPPORTED_FILE_VERSION = 2;

            // The schema is the same for every record in a file, so one-time lookups happen while
            // this is true. It is cleared only at the end of a read that succeeds, so a record
            // that throws leaves the first-time setup to run again on the next read.
            m_firstScanRecord = true;   // indicates that the first ScanRecord has not been read yet
            m_fileHasXSpecificData = false; // not determined until the first ScanRecord is read
            // Zero means the schema position of DDOtherParams has not been looked up yet. It is
            // set on the first record and reused for every later record.
            m_dDParamTypeIndex = 0;     // this is not initialized yet
            // Zero means the MSSpecAccessParams position has not been looked up yet.
            // ReadSpectrumParamType fills it in lazily.
            m_spectrumParamsTypeIndex = 0;
            // Created on the first padded write and reused afterwards. It is replaced only when
            // the header's padding length differs from its current length.
            m_padding = null;      
        }

        //Protected member functions

        #region IMsScanBinIo_Archer stuff

        /// <summary>
        /// reads one scan record from the MsScan.bin file
        /// </summary>
        /// <param name="binReader">the reader used to access the bin file</param>
        /// <param name="specFormats">the required formats for the each spectrum parameter in this scan record</param>
        /// <param name="spectraPerScan">the number of spectra per scan expected</param>
        /// <returns>a data structure containing all the data for one scan record</returns>
        protected override IMsScanBinRecord VReadMsScanRecord(
                                                ref BinaryReader binReader,
                                                IMsSpecFmtCollection specFormats,
                                                int spectraPerScan)
        {
            // The concrete Archer record type matters: the older-format dwell handling below casts
            // to it.
            IMsScanBinRecord scanRecord = new MsScanBinRecord_Archer();
            MSLevel msLevel = MSLevel.Undefined;
            MSScanType msScanType = MSScanType.Undefined;

            // These locals hold the values needed for validation after all sections are read. If
            // the schema has no field for a value, its default here is what gets validated, so a
            // missing MSLevel field always fails as Undefined.
            double basePeakMass = 0.0;
            int cycleNumber = 0;
            double measMassRangeMin = 0.0f;
            double measMassRangeMax = 0.0f;
            double mzOfInterest = 0.0;
            IonPolarity ionPolarity = IonPolarity.None;
            IonizationMode ionizationMode = IonizationMode.Undefined;
            double fragmentor = 0.0f;
            double collisionEnergy = 0.0;
            bool fragmentorIsDynamic = false;
            bool collisionEnergyIsDynamic = false;
            double abundanceLimit = 0.0f;

             
            // Schema field numbers are 1-based, and the per-record fields start right after the
            // ScanRecord marker. Entries before the marker are not part of a record.
            int fieldIdx = 1 + m_schema.FieldNumber(MsScanHdrField.ScanRecord);

            // Read fixed data fields in order from file.
            for (int ii = fieldIdx; ii <= m_schema.Count; ii++)
            {
                MsScanHdrField field = m_schema.Field(ii);

                if (field == MsScanHdrField.DDOtherParams)
                {
                    break;
                }
                else if (field == MsScanHdrField.MSSpecAccessParams)
                {
                    break;
                }
                else if (field == MsScanHdrField.XSpecificData)
                {
                    break;
                }
                else if (field == MsScanHdrField.ScanRecordPadding)
                {
                    break;
                }
                else if (ReadUnknownField(binReader, field))
                {
                    continue;
                }

                // Each case reads exactly the bytes that the schema type of its field dictates.
                // Reading a field of the wrong width would shift every following field in the
                // record.
                switch (field)
                {
                    case MsScanHdrField.ScanID:
                        scanRecord.ScanId = GetAsInt32(binReader, field);
                        break;
                    case MsScanHdrField.ScanMethID:
                        scanRecord.ScanMethId = GetAsInt32(binReader, MsScanHdrField.ScanMethID);
                        break;
                    case MsScanHdrField.TimeSegmentId:
                        scanRecord.TimeSegmentId = GetAsInt32(binReader, MsScanHdrField.TimeSegmentId);
                        break;
                    case MsScanHdrField.AcqTime:
                        scanRecord.AcqTime = GetAsDouble(binReader, MsScanHdrField.AcqTime);
                        break;
                    case MsScanHdrField.MSLevel:
                        msLevel = (MSLevel)GetAsInt32(binReader, MsScanHdrField.MSLevel);
                        scanRecord.MsLevel = msLevel;
                        break;
                    case MsScanHdrField.MSScanType:
                        msScanType = (MSScanType)GetAsInt32(binReader, MsScanHdrField.MSScanType);
                        scanRecord.MsScanType = msScanType;
                        break;
                    case MsScanHdrField.TIC:
                        scanRecord.Tic = GetAsDouble(binReader, MsScanHdrField.TIC);
                        break;
                    case MsScanHdrField.BPM:
                        basePeakMass = GetAsDouble(binReader, MsScanHdrField.BPM);
                        scanRecord.BasePeakMz = basePeakMass;
                        break;
                    case MsScanHdrField.BPI:
                        scanRecord.BasePeakAbundance = GetAsDouble(binReader, MsScanHdrField.BPI);
                        break;
                    case MsScanHdrField.DefaultCalibrationId:
                        scanRecord.DefaultCalibrationId = GetAsInt32(binReader, field);
                        break;
                    case MsScanHdrField.CycleNum:
                        cycleNumber = GetAsInt32(binReader, field);
                        scanRecord.CycleNumber = cycleNumber;
                        break;
                    case MsScanHdrField.ScanStatus:
                        scanRecord.Status = GetAsInt32(binReader, field);
                        break;
                    case MsScanHdrField.ScanIonizationMode:
                        ionizationMode = (IonizationMode)GetAsInt32(binReader, field);
                        scanRecord.IonizationMode = ionizationMode;
                        break;
                    case MsScanHdrField.ScanIonPolarity:
                        ionPolarity = (IonPolarity)GetAsInt32(binReader, field);
                        scanRecord.IonPolarity = ionPolarity;
                        break;
                    case MsScanHdrField.ScanAlternatingCEVoltage:
                        // The value is read only to advance the stream past it. The record keeps
                        // nothing, and the writer always emits 0.0f for this field.
                        GetAsSingle(binReader, field);
                        break;
                    case MsScanHdrField.ScanAlternatingFragmentorVoltage:
                        GetAsSingle(binReader, field);
                        break;
                    case MsScanHdrField.ScanFragmentor:
                        // Only the magnitude is kept, so a negative stored value comes back
                        // positive and is later written positive. For example, -20.0 is read and
                        // written as 20.0. Collision energy below is treated the same way.
                        fragmentor = Math.Abs(GetAsDouble(binReader, field));
                        scanRecord.Fragmentor = fragmentor;
                        break;
                    case MsScanHdrField.ScanCollisionEnergy:
                        collisionEnergy = Math.Abs(GetAsDouble(binReader, field));
                        scanRecord.CollisionEnergy = collisionEnergy;
                        break;                    
                    case MsScanHdrField.MzOfInterest:
                        mzOfInterest = GetAsDouble(binReader, field);
                        scanRecord.MzOfInterest = mzOfInterest;
                        break;
                    case MsScanHdrField.MzOfInterestWidth:
                        scanRecord.MzIsolationWidth = GetAsSingle(binReader, field);
                        break;
                    case MsScanHdrField.ScanRejectedPeakFilter:
                        abundanceLimit = GetAsDouble(binReader, field);
                        scanRecord.AbundanceLimit = abundanceLimit;
                        break;
                    case MsScanHdrField.XSamplingPeriod:
                        scanRecord.XSamplingPeriod = GetAsDouble(binReader, field);
                        break;
                    case MsScanHdrField.DwellTime:
                        scanRecord.DwellTime = GetAsInt32(binReader, field);
                        break;
                    case MsScanHdrField.MeasuredMassRangeMin:
                        measMassRangeMin = GetAsDouble(binReader, field);
                        scanRecord.MeasuredMassRangeMin = measMassRangeMin;
                        break;
                    case MsScanHdrField.MeasuredMassRangeMax:
                        measMassRangeMax = GetAsDouble(binReader, field);
                        scanRecord.MeasuredMassRangeMax = measMassRangeMax;
                        break;
                    case MsScanHdrField.Threshold:
                        scanRecord.Threshold = GetAsDouble(binReader, field);
                        break;
                    case MsScanHdrField.ChargeState:
                        scanRecord.ChargeState = GetAsInt32(binReader, field);
                        break;
                    case MsScanHdrField.FragmentationMode:
                        scanRecord.FragmentationMode = (FragmentationMode)GetAsInt32(binReader, field);
                        break;
                    case MsScanHdrField.ScanFragmentorIsDynamic:
                        fragmentorIsDynamic = GetAsBoolean(binReader, field);
                        scanRecord.FragmentorIsDynamic = fragmentorIsDynamic;
                        break;
                    case MsScanHdrField.ScanCollisionEnergyIsDynamic:
                        collisionEnergyIsDynamic = GetAsBoolean(binReader, field);
                        scanRecord.CollisionEnergyIsDynamic = collisionEnergyIsDynamic;
                        break;
                    case MsScanHdrField.ChromScaleFactor:
                        scanRecord.ChromScaleFactor = GetAsSingle(binReader, field);
                        break;
                    case MsScanHdrField.ScanMassCalOffset:
                        scanRecord.MassCalOffset = GetAsInt64(binReader, field);
                        break;
                    case MsScanHdrField.SummedActualsOffset:
                        scanRecord.ActualsOffset = GetAsInt64(binReader, field);
                        break;
                    case MsScanHdrField.NumActualsPerScan:
                        scanRecord.NumActualsPerScan = GetAsInt32(binReader, MsScanHdrField.NumActualsPerScan);
                        break;
                    case MsScanHdrField.QuadDetectorGain:
                        scanRecord.QuadDetectorGain = GetAsDouble(binReader, field);
                        break;
                    case MsScanHdrField.QuadEMV:
                        scanRecord.QuadEMV = GetAsDouble(binReader, field);
                        break;
                    // A field this reader does not recognise cannot be skipped, because its byte
                    // width is unknown here. Continuing would misread the rest of the record.
                    default:     // we don't recognize the field
                        // we cannot simply skip an unrecognized field because we do not know the byte-size of it
                        // the schema should have indicated this byte-size, but the implementation
                        // of the datatype may have changed after this schema was written
                        throw new UnrecognizedFieldException(field.ToString());
                }
            }

            // The schema does not change between records, so whether it has X-specific data is
            // decided once, on the first record.
            if (m_firstScanRecord)
            {
                // To help us read the next fields
                m_fileHasXSpecificData = m_schema.ContainsKey(MsScanHdrField.XSpecificByteCount);
            }

            // Only old-style version 1 files without X-specific data need this. In those files, an
            // IMS Scan record with a positive XSamplingPeriod is flagged so that callers treat the
            // dwell value accordingly.
            if (!m_fileHasXSpecificData && m_schema.SchemaVersion == 1)
            {
                if (scanRecord.MsScanType == MSScanType.Scan)
                {
                    // here we are handling one feature of IMS Scan data in the older style Archer format.
                    // In some versions of the IMS DA instrument software prior to Sept 2013, the X-Sample period
                    // was written to the old-style Dwell time field, so we need to detect this and read accordingly
                    if (scanRecord.XSamplingPeriod > 0.0)
                    {
                        ((MsScanBinRecord_Archer) scanRecord).DwellStoredAsXSamplePeriod = true;
                    }
                }
            }

            // The complex sections are read in the order the schema lists them, because the stream
            // is sequential. Reading them in a fixed order would misalign any file that orders
            // them differently.
            List<MsScanHdrField> complexFields = m_schema.ComplexFieldsInOrder;
            foreach( MsScanHdrField cField in complexFields )
            {
                switch (cField)
                {
                    case MsScanHdrField.DDOtherParams:
                        // This relies on ScanID having been read in the fixed-field loop above.
                        // Otherwise the id passed here is the record's default.
                        this.ReadDDScanParamType(binReader, scanRecord.ScanId, ref scanRecord);
                        break;
                    case MsScanHdrField.MSSpecAccessParams:
                        this.ReadSpectrumParamType(binReader, specFormats, spectraPerScan, ref scanRecord);
                        break;
                    case MsScanHdrField.XSpecificData:
                        this.ReadXSpecificType(binReader, ref scanRecord);
                        break;
                }
            }

            // now validate the data read
            if (scanRecord.ScanId < 1)
            {
                throw new InvalidDataException(Resources.InvalidScanID);
            }

            // A record whose MSLevel field is absent, or zero-valued if that maps to Undefined, is
            // rejected here.
            if (msLevel == MSLevel.Undefined)
            {
                throw new InvalidDataException(Resources.InvalidMSLevel);
            }

            // Scan types that carry no usable acquisition meaning are rejected. Other types go on
            // to the level check.
            if (msScanType == MSScanType.Unspecified ||
                msScanType == MSScanType.Unknown ||
                msScanType == MSScanType.UnknownCompress ||
                msScanType == MSScanType.UnknownTarget)
            {
                throw new InvalidDataException(Resources.Unspecified_MSScanType);
            }

            // The MS level implied by the scan type takes precedence. A stored level that
            // disagrees is replaced silently, and the record is not rejected.
            MSLevel msLevelFromScanType = BaseUtilities.MapScanTypeToMSLevel(msScanType);
            if (msLevelFromScanType != scanRecord.MsLevel)
            {
                // override the existing MSLevel with the one mapped from the type
                string message = string.Format(CultureInfo.CurrentUICulture, Resources.Err_MSLevelScanDoNotMatch,
                    BaseUtilities.GetEnumString(msLevel, true), BaseUtilities.GetEnumString(msScanType, true));
                scanRecord.MsLevel = msLevelFromScanType;
            }

            // Zero is accepted as a base peak mass, including when the BPM field is absent. Only
            // negative values are rejected.
            if (basePeakMass < 0.0)
            {
                throw new InvalidDataException(Resources.InvalidBasePeakMassValue);
            }

            // This is reached only when the record passed every check, so a failed first record
            // leaves the one-time lookups to be redone.
            m_firstScanRecord = false;       // indicates that the first ScanRecord has been read

            return scanRecord;
        }


        /// <summary>
        /// Writes one ScanRecord to the MSScan.bin file
        /// </summary>
        /// <param name="record">the record to be written</param>
        /// <param name="spectraPerScan">the number of 1d-spectra in each record</param>
        protected override void VAppendRecord(IMsScanBinRecord record, int spectraPerScan)
        {
            IMsSpecAccessParams profileParams = record.ProfileParams;
            IMsSpecAccessParams peakParams = record.PeakParams;

            // The writer walks the schema exactly as the reader does, so a record written here
            // reads back field for field.
            int fieldIdx = 1 + m_schema.FieldNumber(MsScanHdrField.ScanRecord);

            for (int ii = fieldIdx; ii <= m_schema.Count; ii++)
            {
                MsScanHdrField field = m_schema.Field(ii);

                if (field == MsScanHdrField.DDOtherParams)
                {
                    break;
                }
                else if (field == MsScanHdrField.MSSpecAccessParams)
                {
                    break;
                }
                else if (field == MsScanHdrField.XSpecificData)
                {
                    break;
                }
                else if (field == MsScanHdrField.ScanRecordPadding)
                {
                    break;
                }
                else if (WriteUnknownField(field))
                {
                    continue;
                }

                // Each value is converted to the width and type the schema declares for the field,
                // not to the width of the record property.
                DataFileValueDataType fieldType = m_schema.FieldValueType(field);

                switch (field)
                {
                    case MsScanHdrField.ScanID:
                        WriteScanRecValue(record.ScanId, fieldType);
                        break;
                    case MsScanHdrField.ScanMethID:
                        WriteScanRecValue(record.ScanMethId, fieldType);
                        break;
                    case MsScanHdrField.TimeSegmentId:
                        WriteScanRecValue(record.TimeSegmentId, fieldType);
                        break;
                    case MsScanHdrField.AcqTime:
                        WriteScanRecValue(record.AcqTime, fieldType);
                        break;
                    case MsScanHdrField.MSLevel:
                        // Enumerations are stored as their integer values, matching the casts from
                        // Int32 in the reader.
                        WriteScanRecValue((int)(record.MsLevel), fieldType);
                        break;
                    case MsScanHdrField.MSScanType:
                        WriteScanRecValue((int)(record.MsScanType), fieldType);
                        break;
                    case MsScanHdrField.TIC:
                        WriteScanRecValue(record.Tic, fieldType);
                        break;
                    case MsScanHdrField.BPM:
                        WriteScanRecValue(record.BasePeakMz, fieldType);
                        break;
                    case MsScanHdrField.BPI:
                        WriteScanRecValue(record.BasePeakAbundance, fieldType);
                        break;
                    case MsScanHdrField.DefaultCalibrationId:
                        WriteScanRecValue(record.DefaultCalibrationId, fieldType);
                        break;
                    case MsScanHdrField.CycleNum:
                        WriteScanRecValue(record.CycleNumber, fieldType);
                        break;
                    case MsScanHdrField.ScanStatus:
                        WriteScanRecValue(record.Status, fieldType);
                        break;
                    case MsScanHdrField.ScanIonizationMode:
                        WriteScanRecValue((int)(record.IonizationMode), fieldType);
                        break;
                    case MsScanHdrField.ScanIonPolarity:
                        WriteScanRecValue((int)(record.IonPolarity), fieldType);
                        break;
                    case MsScanHdrField.ScanAlternatingCEVoltage:
                        // The reader discards these values, so a fixed zero keeps the byte layout
                        // without carrying data.
                        WriteScanRecValue(0.0f, fieldType);
                        break;
                    case MsScanHdrField.ScanAlternatingFragmentorVoltage:
                        WriteScanRecValue(0.0f, fieldType);
                        break;
                    case MsScanHdrField.ScanFragmentor:
                        WriteScanRecValue(record.Fragmentor, fieldType);
                        break;
                    case MsScanHdrField.ScanCollisionEnergy:
                        WriteScanRecValue(record.CollisionEnergy, fieldType);
                        break;                  
                    case MsScanHdrField.MzOfInterest:
                        WriteScanRecValue(record.MzOfInterest, fieldType);
                        break;
                    case MsScanHdrField.MzOfInterestWidth:
                        WriteScanRecValue(record.MzIsolationWidth, fieldType);
                        break;
                    case MsScanHdrField.ScanRejectedPeakFilter:
                        WriteScanRecValue(record.AbundanceLimit, fieldType);
                        break;
                    case MsScanHdrField.XSamplingPeriod:
                        WriteScanRecValue(record.XSamplingPeriod, fieldType);
                        break;
                    case MsScanHdrField.DwellTime:
                        WriteScanRecValue(record.DwellTime, fieldType);
                        break;
                    case MsScanHdrField.MeasuredMassRangeMin:
                        WriteScanRecValue(record.MeasuredMassRangeMin, fieldType);
                        break;
                    case MsScanHdrField.MeasuredMassRangeMax:
                        WriteScanRecValue(record.MeasuredMassRangeMax, fieldType);
                        break;
                    case MsScanHdrField.Threshold:
                        WriteScanRecValue(record.Threshold, fieldType);
                        break;
                    case MsScanHdrField.ChargeState:
                        WriteScanRecValue(record.ChargeState, fieldType);
                        break;
                    case MsScanHdrField.FragmentationMode:
                        // writes enumeration value as integer
                        WriteScanRecValue((int)(record.FragmentationMode), fieldType);
                        break;
                    case MsScanHdrField.ScanFragmentorIsDynamic:
                        // Booleans are stored as integers, 1 for true and 0 for false, in whatever
                        // width the schema declares.
                        WriteScanRecValue(Convert.ToInt32(record.FragmentorIsDynamic), fieldType);
                        break;
                    case MsScanHdrField.ScanCollisionEnergyIsDynamic:
                        WriteScanRecValue(Convert.ToInt32(record.CollisionEnergyIsDynamic), fieldType);
                        break;
                    case MsScanHdrField.ChromScaleFactor:
                        WriteScanRecValue(record.ChromScaleFactor, fieldType);
                        break;
                    case MsScanHdrField.ScanMassCalOffset:
                        WriteScanRecValue(record.MassCalOffset, fieldType);
                        break;
                    case MsScanHdrField.SummedActualsOffset:
                        WriteScanRecValue(record.ActualsOffset, fieldType);
                        break;
                    case MsScanHdrField.NumActualsPerScan:
                        WriteScanRecValue(record.NumActualsPerScan, fieldType);
                        break;
                    case MsScanHdrField.QuadDetectorGain:
                        WriteScanRecValue(record.QuadDetectorGain, fieldType);
                        break;
                    case MsScanHdrField.QuadEMV:
                        WriteScanRecValue(record.QuadEMV, fieldType);
                        break;
                    default:     // we don't recognize the field
                        // Writing cannot skip a field either, because each field occupies bytes
                        // the reader will expect.
                        throw new Exception("Unexpected field for IMS MSScan.bin record: " + field.ToString());
                }
            }
           
            // Sections are written in schema order so that the reader, which also follows
            // ComplexFieldsInOrder, finds them in the same sequence.
            List<MsScanHdrField> complexFields = m_schema.ComplexFieldsInOrder;
            foreach (MsScanHdrField cField in complexFields)
            {
                switch (cField)
                {
                    case MsScanHdrField.DDOtherParams:
                        this.WriteScanRecDdParams(record);
                        break;
                    case MsScanHdrField.MSSpecAccessParams:
                        this.WriteScanRecSpectrumParams(record, spectraPerScan);
                        break;
                    case MsScanHdrField.XSpecificData:
                        this.WriteScanRecXSpecificValues(record);
                        break;
                }
            }

            // write pad-bytes to end of any ScanRecord if the file supports them

            if (m_schema.ContainsKey(MsScanHdrField.ScanRecordPadding))
            {
                int paddingLen = m_binHeader.ScanRecordPadding;
                if (paddingLen > 0)
                {
                    // The zero buffer is allocated once and reused. It is reallocated only if the
                    // header's padding length differs from its current length.
                    if (m_padding == null || m_padding.Length != paddingLen)
                    {
                        m_padding = new byte[paddingLen];
                    }
                    m_binWriter.Write(m_padding);
                }
            }
        }

        protected override IMsScanBinHeader VReadFileHeader(ref BinaryReader binReader)
        {
            return base.VReadFileHeader(ref binReader);
        }

        protected override void VReadSpectrumFormats(BinaryReader binReader, IMsScanBinHeader header, int numFormats)
        {
            base.VReadSpectrumFormats(binReader, header, numFormats);
        }

        protected override void VReadPointValueFormats(BinaryReader binReader, IMsSpectrumFmtInternal specFmt, int valuesPerPoint)
        {
            base.VReadPointValueFormats(binReader, specFmt, valuesPerPoint);
        }

        protected override void VValidateSpectrumFmt(IMsScanBinHeader header, IMsSpectrumFmt specFmt)
        {
            base.VValidateSpectrumFmt(header, specFmt);
        }

        protected override void VValidateHeaderInfo(IMsScanBinHeader header)
        {
            base.VValidateHeaderInfo(header);
        }



        #endregion


        //Private implementation


        #region ReadingAndWriting of ScanRecords

        /// <summary>
        /// reads the data-dependent parameter into the scanRecord
        /// </summary>
        /// <param name="binReader">the binary reader for this file</param>
        /// <param name="scanID">this scan's id</param>
        /// <param name="scanRecord">the scanRecord into which to store any data-dependent parameters </param>
        private void ReadDDScanParamType(BinaryReader binReader, int scanID, ref IMsScanBinRecord scanRecord)
        {
            // Files whose schema has no data-dependent section consume no bytes here.
            if (!m_schema.ContainsKey(MsScanHdrField.DDOtherParams))
            {
                // nothing to do for this schema
                return;
            }

            // check for the first time
            if (m_firstScanRecord)
            {
                // if this is the first ScanRecord, look for the DD-fields in the schema, and remember their order
                m_dDParamTypeIndex = m_schema.FieldNumber(MsScanHdrField.DDOtherParams);
            }

            // -1 marks an id that was not present in the file, and NaN marks an absent m/z. This
            // keeps "not read" separate from a stored 0.
            int ddScanId1 = -1;
            int ddScanId2 = -1;
            int ddScanId3 = -1;
            double ddMzOfInt = Double.NaN;

            // read the dd params, which immediately follow this field
            for (int ii = m_dDParamTypeIndex + 1; ii <= m_schema.Count; ii++)
            {
                MsScanHdrField field = m_schema.Field(ii);

                // The section ends at the next section marker or at padding. The fields in between
                // belong to the data-dependent section.
                if (field == MsScanHdrField.MSSpecAccessParams)
                {
                    break;
                }
                else if (field == MsScanHdrField.XSpecificData)
                {
                    break;
                }
                else if (field == MsScanHdrField.ScanRecordPadding)
                {
                    break;
                }
                else if (ReadUnknownField(binReader, field))
                {
                    continue;
                }

                // Values here are read without marking the field as having values.
                bool setHasValues = false;

                switch (field)
                {
                    case MsScanHdrField.DDScanID1:
                        ddScanId1 = GetAsInt32(binReader, field, setHasValues);
                        // Zero is accepted as "no parent". Only negative ids are rejected.
                        if (ddScanId1 < 0)
                        {
                            throw new InvalidDataException(Resources.InvalidDDScanID);
                        }
                        break;
                    case MsScanHdrField.DDScanID2:
                        ddScanId2 = GetAsInt32(binReader, field, setHasValues);
                        if (ddScanId2 < 0)
                        {
                            throw new InvalidDataException(Resources.InvalidDDScanID);
                        }
                        break;
                    case MsScanHdrField.DDScanID3:
                        ddScanId3 = GetAsInt32(binReader, field, setHasValues);
                        if (ddScanId3 < 0)
                        {
                            throw new System.IO.InvalidDataException(Resources.InvalidDDScanID);
                        }
                        break;
                    case MsScanHdrField.DDMzOfInterest:
                        ddMzOfInt = GetAsDouble(binReader, field, setHasValues);
                        break;
                    default:    // we don't recognize the field
                        // we cannot simply skip an unrecognized field because we do not know the byte-size of it
                        // the schema should have indicated this byte-size, but the implementation
                        // of the datatype may have changed after this schema was written
                        throw new Exception("Unexpected data dependent field");

                }
            }

            // check for incompatible setting for the ddScanIds
            if ((ddScanId2 > 0 && ddScanId1 <= 0) || // can t have scanid2 if scaid1 not defined
                (ddScanId3 > 0 && ddScanId1 <= 0) || // can t have scanid3 if scaid1 not defined
                ((ddScanId3 > 0) && (ddScanId2 <= 0)))   // can't have scanid3 if scanid2 not defined
            {
                throw new Exception("Higher-number DDScanID set without lower-number ID");
            }

            // now set the data found into the data structure passed-in
            // only set them as 'real' if they affect a different scan: a DDParam with an ID==this scanID should be treated as NOT set
            if (ddScanId1 > 0 && ddScanId1 != scanID)
            {
                scanRecord.DdScanId1 = ddScanId1;
                // This marks in the schema that at least one record in the file carries this
                // value.
                m_schema.SetHasValues(MsScanHdrField.DDScanID1, true);

                // The test is >= 0, so an id2 stored as 0 is still copied, while an absent one
                // (-1) is not.
                if (ddScanId2 >= 0)
                {
                    scanRecord.DdScanId2 = ddScanId2;
                    m_schema.SetHasValues(MsScanHdrField.DDScanID2, true);

                }

                if(ddScanId3 >= 0)
                {
                    scanRecord.DdScanId3 = ddScanId3;
                    m_schema.SetHasValues(MsScanHdrField.DDScanID3, true);
                }

                if (!Double.IsNaN(ddMzOfInt))
                {
                    scanRecord.DdParentMzOfInterest = ddMzOfInt;
                    m_schema.SetHasValues(MsScanHdrField.DDMzOfInterest, true);
                }
            }
        }


        /// <summary>
        /// Reads the several MSSpectrumAccessParm fields that occur after the scan-record time from the MSScan.bin
        /// and stores them in the scanRecord
        /// </summary>
        /// <param name="binReader">the binary reader for this file</param>
        /// <param name="specFormats">the spec formats for the spectrum parameters in this scan record</param>
        /// <param name="spectraPerScan">the number of spectra (= Msspectrum structs) per scan record</param>
        /// <param name="scanRecord">the data structure into which we will be storing the fields</param>
        private void ReadSpectrumParamType(BinaryReader binReader, IMsSpecFmtCollection specFormats, int spectraPerScan, ref IMsScanBinRecord scanRecord)
        {
            try
            {
                /* Attention: this method must leave the file-position in the end of the section in the MSScan.bin
                * for this ScanRecord where the following fields (if any) in the record are formatted */

                // read the spectrum params, which immediately follow this field

                if (m_spectrumParamsTypeIndex <= 0)
                {
                    m_spectrumParamsTypeIndex = m_schema.FieldNumber(MsScanHdrField.MSSpecAccessParams);
                }

                int ii = m_spectrumParamsTypeIndex + 1;

                // now read each MSSpecAccessParm structure from the file
                for (int jj = 0; jj < spectraPerScan; jj++)
                {
                    int i = ii; // set to first field
                    IMsSpecAccessParamsInternal specParams = new MsSpecAccessParams_Archer();
                    int specFmtId = 0;
                    // Each structure's fields run until the next section marker or padding. The
                    // stream is then positioned at the start of the next structure or section.
                    for (; i <= m_schema.Count; i++)
                    {
                        MsScanHdrField field = m_schema.Field(i);

                        if (field == MsScanHdrField.DDOtherParams)
                        {
                            break;
                        }
                        else if (field == MsScanHdrField.XSpecificData)
                        {
                            break;
                        }
                        else if (field == MsScanHdrField.ScanRecordPadding)
                        {
                            break;
                        }
                        else if (ReadUnknownField(binReader, field))
                        {
                            continue;
                        }

                        switch (field)
                        {
                            case MsScanHdrField.MSSpecByteCount:
                                specParams.ByteCount = this.GetAsInt32(binReader, field);
                                break;
                            case MsScanHdrField.MSSpecMaxMz:
                                specParams.MaxMz = this.GetAsDouble(binReader, field);
                                break;
                            case MsScanHdrField.MSSpecMinMz:
                                specParams.MinMz = this.GetAsDouble(binReader, field);
                                break;
                            case MsScanHdrField.MSSpecMinY:
                                specParams.MinY = this.GetAsDouble(binReader, field);
                                break;
                            case MsScanHdrField.MSSpecMaxY:
                                specParams.MaxY = this.GetAsDouble(binReader, field);
                                break;
                            case MsScanHdrField.MSSpecMeasuredNoise:
                                specParams.MeasuredNoise = this.GetAsDouble(binReader, field);
                                break;
                            case MsScanHdrField.MSSpecFmt:
                                specFmtId = this.GetAsInt32(binReader, field);
                                // Format ids start at 1. The id is stored as a short and is used
                                // directly as a key into specFormats.
                                if (specFmtId < 1)
                                {
                                    throw new InvalidDataException(Resources.InvalidSpectrumID);
                                }
                                specParams.SpecFmtId = (short)specFmtId;
                                break;
                            case MsScanHdrField.MSSpecOffset:
                                specParams.ByteOffset = GetAsInt64(binReader, field);
                                break;
                            case MsScanHdrField.MSSpecNumPoints:
                                specParams.PointCount = this.GetAsInt32(binReader, field);
                                break;
                           case MsScanHdrField.MSSpecFullByteCount:
                                specParams.FullByteCount = this.GetAsInt32(binReader, field);
                                break;
                            case MsScanHdrField.MSSpecOneDataRangeDeltaYOffset:
                                specParams.OneDataRangeDeltaYOffset = this.GetAsInt32(binReader, field);
                                break;
                            case MsScanHdrField.MSSpecUnused1:  // not implemented in the IMS binary format
                            case MsScanHdrField.MSSpecUnused2:  // not implemented in the IMS binary format
                            case MsScanHdrField.MSSpecUnused3:  // not implemented in the IMS binary format
                            default:
                                string excepText = Resources.NotImplementedColumnName;
                                throw new NotSupportedException(String.Format(CultureInfo.CurrentUICulture, excepText, Convert.ToString(field, CultureInfo.CurrentUICulture)));
                        }
                    }

                    // NOTE - we are expecting the specFmtId to be mapped as-is to the SpecFormatIndex
                    short specFormatIndex = specParams.SpecFmtId;
                    // Only a positive id is checked against the loaded formats. An id with no
                    // matching format means the record cannot be interpreted, so it is rejected.
                    if (specFormatIndex > 0)
                    {
                        if (!specFormats.ContainsKey(specFormatIndex))
                        {
                            throw new System.IO.IOException("Invalid spectrum format ID");
                        }
                        specParams.SpecFmtReference = specFormats[specFormatIndex];
                    }
                    // set the peakParams or profileParams based on MSStorageMode in specFormat
                    if (specFormats[specFormatIndex].MsStorageMode == MSStorageMode.PeakCentroidSpectrum)
                    {
                        scanRecord.PeakParams = specParams as IMsSpecAccessParams;
                    }
                    else
                    {
                        scanRecord.ProfileParams = specParams as IMsSpecAccessParams;
                    }
                }
            }
            catch
            {
                // this catch is a placeholder to mark how Exceptions should be converted if desired

                throw;
            }
        }

        /// <summary>
        /// reads the X-specific data from the bin file into the given scan record
        /// </summary>
        /// <param name="binReader">binary file reader object</param>
        /// <param name="scanRecord">data structure into which to store the data</param>
        private void ReadXSpecificType(BinaryReader binReader, ref IMsScanBinRecord scanRecord)
        {
            // Files whose schema has no X-specific section consume no bytes here.
            if (!m_schema.ContainsKey(MsScanHdrField.XSpecificData))
            {
                // nothing to do for this schema
                return;
            }

            // read the x-specific fields, which immediately follow this field

            int idx = 1 + m_schema.FieldNumber(MsScanHdrField.XSpecificData);

            for (int ii = idx; ii <= m_schema.Count; ii++)
            {
                MsScanHdrField field = m_schema.Field(ii);

                if (field == MsScanHdrField.DDOtherParams)
                {
                    // loop out when we hit the next field, it will be handled by the next read call
                    break;
                }
                else if (field == MsScanHdrField.MSSpecAccessParams)
                {
                    // loop out when we hit the next field, it will be handled by the next read call
                    break;
                }
                else if (field == MsScanHdrField.ScanRecordPadding)
                {
                    // loop out when we hit the next field, it will be handled by the next read call
                    break;
                }
                else if (ReadUnknownField(binReader, field))
                {
                    continue;
                }

                // Only the offset and byte count are kept. They locate the instrument-specific
                // block elsewhere and are not that data itself.
                switch (field)
                {
                    case MsScanHdrField.XSpecificOffset:
                        scanRecord.XSpecificOffset = GetAsInt64(binReader, field);
                        break;
                    case MsScanHdrField.XSpecificByteCount:
                        scanRecord.XSpecificByteCount = GetAsInt32(binReader, field);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// writes the data-dependent parameters into the file
        /// </summary>
        /// <param name="record">the IMsScan record passed in to write a data structure</param>
        private void WriteScanRecDdParams(IMsScanBinRecord record)
        {
            if (m_schema.ContainsKey(MsScanHdrField.DDOtherParams))
            {
                int idx = 1 + m_schema.FieldNumber(MsScanHdrField.DDOtherParams);
                for (int ii = idx; ii <= m_schema.Count; ii++)
                {
                    MsScanHdrField field = m_schema.Field(ii);

                    // Writing stops at any section marker, padding, or the ScanRecord marker, so
                    // only this section's fields are emitted.
                    if (field == MsScanHdrField.ScanRecord)
                    {
                        break;
                    }
                    else if (field == MsScanHdrField.MSSpecAccessParams)
                    {
                        break;
                    }
                    else if (field == MsScanHdrField.XSpecificData)
                    {
                        break;
                    }
                    else if (field == MsScanHdrField.ScanRecordPadding)
                    {
                        break;
                    }
                    else if (WriteUnknownField(field))
                    {
                        continue;
                    }

                    DataFileValueDataType fieldType = m_schema.FieldValueType(field);

                    switch (field)
                    {
                        case MsScanHdrField.DDScanID1:
                            // The record values are written as they are. An id equal to the scan's
                            // own id is written unchanged, and the reader later treats it as no
                            // link.
                            WriteScanRecValue(record.DdScanId1, fieldType);
                            break;
                        case MsScanHdrField.DDScanID2:
                            WriteScanRecValue(record.DdScanId2, fieldType);
                            break;
                        case MsScanHdrField.DDScanID3:
                            WriteScanRecValue(record.DdScanId3, fieldType);
                            break;
                        case MsScanHdrField.DDMzOfInterest:
                            WriteScanRecValue(record.DdParentMzOfInterest, fieldType);
                            break;
                        default:
                            throw new Exception("Unexpected use of DDOtherParams: " + field.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// writes the spectrum access parameter structures into the file
        /// </summary>
        /// <param name="record">the IMsScan record passed in to write a data structure</param>
        /// <param name="spectraPerScan">the number of spectrum sub-fields per scan/IMsScan record</param>
        private void WriteScanRecSpectrumParams(IMsScanBinRecord record, int spectraPerScan)
        {
            if (!m_schema.ContainsKey(MsScanHdrField.MSSpecAccessParams))
            {
                return;
            }

            // store the peak and profile params in a list for 
            // internal processing - they will be null if not set
            List<IMsSpecAccessParams> specParamsList = new List<IMsSpecAccessParams>();
            IMsSpecAccessParams peakParams = record.PeakParams;
            if (peakParams != null)
            {
                specParamsList.Add(peakParams);
            }
            IMsSpecAccessParams profileParams = record.ProfileParams;
            if (profileParams != null)
            {
                specParamsList.Add(profileParams);
            }

            // The number of non-null parameter sets must equal spectraPerScan. For example, a scan
            // with spectraPerScan=2 but only peak parameters is rejected before anything of this
            // section is written.
            if (specParamsList.Count != spectraPerScan)
            {
                throw new Exception(String.Format("Spectra per scan is {0} but there are {1} non-null sets of spectrum access parameters", spectraPerScan, specParamsList.Count));
            }

            int idx = 1 + m_schema.FieldNumber(MsScanHdrField.MSSpecAccessParams);

            // The same field run is written once per parameter set, mirroring the repeated reads
            // in ReadSpectrumParamType.
            foreach (IMsSpecAccessParams specParams in specParamsList)
            {
                for (int ii = idx; ii <= m_schema.Count; ii++)
                {
                    MsScanHdrField field = m_schema.Field(ii);

                    if (field == MsScanHdrField.ScanRecord)
                    {
                        break;
                    }
                    else if (field == MsScanHdrField.DDOtherParams)
                    {
                        break;
                    }
                    else if (field == MsScanHdrField.XSpecificData)
                    {
                        break;
                    }
                    else if (field == MsScanHdrField.ScanRecordPadding)
                    {
                        break;
                    }
                    else if (WriteUnknownField(field))
                    {
                        continue;
                    }

                    DataFileValueDataType fieldType = m_schema.FieldValueType(field);

                    switch (field)
                    {
                        case MsScanHdrField.MSSpecByteCount:
                            WriteScanRecValue(specParams.ByteCount, fieldType);
                            break;
                        case MsScanHdrField.MSSpecOffset:
                            WriteScanRecValue(specParams.ByteOffset, fieldType);
                            break;
                        case MsScanHdrField.MSSpecNumPoints:
                            WriteScanRecValue(specParams.PointCount, fieldType);
                            break;
                        case MsScanHdrField.MSSpecMaxMz:
                            WriteScanRecValue(specParams.MaxMz, fieldType);
                            break;
                        case MsScanHdrField.MSSpecMinMz:
                            WriteScanRecValue(specParams.MinMz, fieldType);
                            break;
                        case MsScanHdrField.MSSpecMinY:
                            WriteScanRecValue(specParams.MinY, fieldType);
                            break;
                        case MsScanHdrField.MSSpecMaxY:
                            WriteScanRecValue(specParams.MaxY, fieldType);
                            break;
                        case MsScanHdrField.MSSpecFullByteCount:
                            WriteScanRecValue(specParams.FullByteCount, fieldType);
                            break;
                        case MsScanHdrField.MSSpecMeasuredNoise:
                            WriteScanRecValue(specParams.MeasuredNoise, fieldType);
                            break;
                        case MsScanHdrField.MSSpecFmt:
                           // The short format id is widened to int and then converted to the
                           // schema's declared type.
                           WriteScanRecValue((int)specParams.SpecFmtId, fieldType);
                           break;
                        case MsScanHdrField.MSSpecOneDataRangeDeltaYOffset:
                            WriteScanRecValue(specParams.OneDataRangeDeltaYOffset, fieldType);
                            break;
                        case MsScanHdrField.MSSpecUnused1:   // not used in IMS yet
                        case MsScanHdrField.MSSpecUnused2:   // not used in IMS yet
                        case MsScanHdrField.MSSpecUnused3:   // not used in IMS yet
                        default:     // we don't recognize the field
                            throw new Exception("unexpected field for spectrum parameter section" + field.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// writes the X-specific data of the given scan record into the bin file
        /// </summary>
        /// <param name="record">the scan record holding the data to write</param>
        private void WriteScanRecXSpecificValues(IMsScanBinRecord record)
        {
            if (m_schema.ContainsKey(MsScanHdrField.XSpecificData))
            {
                // write the X-specific fields, which immediately follow this field

                int idx = 1 + m_schema.FieldNumber(MsScanHdrField.XSpecificData);

                for (int ii = idx; ii <= m_schema.Count; ii++)
                {
                    MsScanHdrField field = m_schema.Field(ii);

                    if (field == MsScanHdrField.ScanRecord)
                    {
                        break;
                    }
                    else if (field == MsScanHdrField.DDOtherParams)
                    {
                        break;
                    }
                    else if (field == MsScanHdrField.MSSpecAccessParams)
                    {
                        break;
                    }
                    else if (field == MsScanHdrField.ScanRecordPadding)
                    {
                        break;
                    }
                    else if (WriteUnknownField(field))
                    {
                        continue;
                    }

                    DataFileValueDataType fieldType = m_schema.FieldValueType(field);

                    switch (field)
                    {
                        case MsScanHdrField.XSpecificOffset:
                            WriteScanRecValue(record.XSpecificOffset, fieldType);
                            break;
                        case MsScanHdrField.XSpecificByteCount:
                            WriteScanRecValue(record.XSpecificByteCount, fieldType);
                            break;
                        default:     // we don't recognize the field
                            throw new Exception("unexpected field for x-specific section" + field.ToString());
                    }
                }
            }
        }

        #endregion

        #region Unknown Fields

        /// <summary>
        /// reads a field that the derived class does not understand
        /// </summary>
        /// <param name="binReader">the bin file reader</param>
        /// <param name="field">the schema field</param>
        /// <returns>true if the field was handled (skipped)</returns>
        private bool ReadUnknownField(BinaryReader binReader, MsScanHdrField field)
        {
            // Placeholder fields have a fixed width set by their type: byte 1, short 2, int 4,
            // long 8, float 4, double 8. Reading them keeps later fields aligned. Any other field
            // returns false and is handled by the caller.
            switch (field)
            {
                case MsScanHdrField.UnknownF1Byte:
                    binReader.ReadByte();
                    return true;
                case MsScanHdrField.UnknownF2Short:
                    binReader.ReadInt16();
                    return true;
                case MsScanHdrField.UnknownF3Int:
                    binReader.ReadInt32();
                    return true;
                case MsScanHdrField.UnknownF4Long:
                    binReader.ReadInt64();
                    return true;
                case MsScanHdrField.UnknownF5Float:
                    binReader.ReadSingle();
                    return true;
                case MsScanHdrField.UnknownF6Double:
                    binReader.ReadDouble();
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// writes a field that the derived class does not understand
        /// </summary>
        /// <param name="field">the schema field that the derived class does not understand</param>
        /// <returns>true if the field was handled.</returns>
        private bool WriteUnknownField(MsScanHdrField field)
        {
            // Zeros of the same width are written, so the record layout matches what the reader
            // expects. Values read from these fields are discarded and cannot be written back.
            switch (field)
            {
                // we can't know the original values in these fields so just write dummy values
                case MsScanHdrField.UnknownF1Byte:
                    m_binWriter.Write((byte)0);
                    return true;
                case MsScanHdrField.UnknownF2Short:
                    m_binWriter.Write((short)0);
                    return true;
                case MsScanHdrField.UnknownF3Int:
                    m_binWriter.Write((Int32)0);
                    return true;
                case MsScanHdrField.UnknownF4Long:
                    m_binWriter.Write((Int64)0);
                    return true;
                case MsScanHdrField.UnknownF5Float:
                    m_binWriter.Write((float)0.0);
                    return true;
                case MsScanHdrField.UnknownF6Double:
                    m_binWriter.Write((double)0.0);
                    return true;
                default:
                    return false;
            }
        }

        #endregion
    }
}
