/*
 * Reads and writes the per-scan header records of an ion-mobility scan file, and the constructor
 * limits the accepted format version to 3. For reading, GetReadInfo builds the ordered list of
 * fields that follow AcqTime in the schema once and caches it. Each record is then read one binary
 * value per listed field, in that order, into a new MsScanBinRecord_Ims. Peak and profile access
 * parameters are built only when the schema holds fields for them. For writing, the code walks the
 * same schema slots and writes each value from an IMsScanBinRecord, with placeholders when a
 * record has no peak or profile parameters; the other overrides pass straight to the base class.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ABCBinIo;
using Agilent.MassSpectrometry.DataAnalysis.Internal;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
	/// <summary>
	/// Both record methods begin at the schema slot after AcqTime, so the fields up to and
	/// including AcqTime are left to the caller, and m_schema must already be populated before
	/// either method runs.
	/// </summary>
	internal sealed class MsScanBinIo_Ims : MsScanBinIo, IMsScanBinIo
	{
		/// <summary>
		/// Field layout built by the first GetReadInfo call and reused for every later record this
		/// instance reads; null until that first call.
		/// </summary>
		private AllFieldInfo m_allFieldInfo;

		public MsScanBinIo_Ims(string dataFilePath) : base(dataFilePath)
        {
			// Setting both bounds to 3 narrows the supported range to exactly one file version.
			MIN_SUPPORTED_FILE_VERSION = 3;
			MAX_SUPPORTED_FILE_VERSION = 3;
			m_dataFileTypeString = "MassHunter IMS";
		}

		/// <summary>
		/// Returns the cached layout, or builds it by walking schema slots from the one after
		/// AcqTime up to m_schema.Count inclusive; for example, with AcqTime in slot 2, Count 9 and
		/// Threshold in slot 7, slots 3 to 6 are kept and reading stops there.
		/// </summary>
		private AllFieldInfo GetReadInfo()
		{
			if ( m_allFieldInfo != null )
				return m_allFieldInfo;

			AllFieldInfo allReadInfo = new AllFieldInfo();
			// The list order becomes the read order in VReadMsScanRecord, so it must match the
			// order in which the values sit in each record on disk.
			for ( int fieldId = 1 + m_schema.FieldNumber(MsScanHdrField.AcqTime); fieldId <= m_schema.Count; ++fieldId)
			{
				MsScanHdrField field = m_schema.Field(fieldId);
                // The first of Threshold, TimeSegmentId, XSamplingPeriod or XSpecificOffset ends
                // the walk, so neither that slot nor any slot after it is read, even if a plain
                // field follows it.
                if (field == MsScanHdrField.Threshold ||
                    field == MsScanHdrField.TimeSegmentId ||
                    field == MsScanHdrField.XSamplingPeriod ||
                    field == MsScanHdrField.XSpecificOffset) // we should be out of "standard" fields, no reading has been done
                {
                    break;
                }

				FieldInfo info = new FieldInfo();
				info.FieldNumber = fieldId;
				info.Field = field;
				info.FileValueType = m_schema.FieldValueType(field);
				allReadInfo.FieldInfoList.Add(info);
				// One profile field or one peak field is enough to mark that spectrum kind
				// present, and this flag is what makes VReadMsScanRecord create the matching
				// params object before any of its fields are assigned.
				switch ( field )
				{
					case MsScanHdrField.ProfileSpecFmtId:
					case MsScanHdrField.ProfileByteCount:
					case MsScanHdrField.ProfileByteOffset:
					case MsScanHdrField.ProfileFullByteCount:
					case MsScanHdrField.ProfilePointCount:
					case MsScanHdrField.ProfileNzPointCount:
						allReadInfo.UseProfileData = true;
						break;

					case MsScanHdrField.PeakSpecFmtId:
					case MsScanHdrField.PeakByteCount:
					case MsScanHdrField.PeakMinMz:
					case MsScanHdrField.PeakMaxMz:
					case MsScanHdrField.PeakByteOffset:
					case MsScanHdrField.PeakPointCount:
						allReadInfo.UsePeakData = true;
						break;
				}
			}
			m_allFieldInfo = allReadInfo;
			return allReadInfo;
		}

		/// <summary>
		/// Reads one record from the reader's current position, consuming exactly one value per
		/// listed field, so on success the reader stops right after the last field before the
		/// Threshold-group stop point.
		/// </summary>
		protected override IMsScanBinRecord VReadMsScanRecord(ref BinaryReader binReader,
			IMsSpecFmtCollection specFormats, int spectraPerScan)
		{
			IMsScanBinRecord scanRec = new MsScanBinRecord_Ims();
			IMsSpecAccessParamsInternal peakParams = null;
			IMsSpecAccessParamsInternal profileParams = null;
			AllFieldInfo allFieldInfo = GetReadInfo();
			
			// A params object exists only when GetReadInfo flagged its fields, and only those
			// fields touch it in the switch below, so those assignments never meet a null object.
			if (allFieldInfo.UsePeakData)
				peakParams = new MsSpecAccessParams();
			if (allFieldInfo.UseProfileData)
				profileParams = new MsSpecAccessParams();

			foreach ( FieldInfo aFieldInfo in allFieldInfo.FieldInfoList)
			{
				object fieldValue;
				// The on-disk type sets the read width: 1, 4, 8, 2, 4 and 8 bytes for byte, float,
				// double, short, int and long; any other type aborts the read with an exception.
				switch (aFieldInfo.FileValueType)
				{
					case DataFileValueDataType.DfByte:
						fieldValue = binReader.ReadByte();
						break;
					case DataFileValueDataType.DfFloat:
						fieldValue = binReader.ReadSingle();
						break;
					case DataFileValueDataType.DfDouble:
						fieldValue = binReader.ReadDouble();
						break;
					case DataFileValueDataType.DfShort:
						fieldValue = binReader.ReadInt16();
						break;
					case DataFileValueDataType.DfInt:
						fieldValue = binReader.ReadInt32();
						break;
					case DataFileValueDataType.DfLong:
						fieldValue = binReader.ReadInt64();
						break;
					default:
						throw new Exception("Unexpected DataFileValeuDataType: " + aFieldInfo.FileValueType);
				}
				// Each cast below unboxes, so it works only when the stored type matches exactly:
				// ScanId must be DfInt, FrameId DfShort, PeakMinMz DfDouble and so on, and a
				// DfShort ScanId, for example, throws InvalidCastException instead of widening;
				// fields this switch does not know raise UnrecognizedFieldException.
				switch (aFieldInfo.Field)
                {
                    case MsScanHdrField.BaseAbund:
                        scanRec.BaseAbund = (int)fieldValue;
                        break;
                    case MsScanHdrField.BaseMsBin:
                        scanRec.BaseMsBin = (int)fieldValue;
                        break;
                    case MsScanHdrField.Frame:
                        scanRec.FrameId = (short)fieldValue;
                        break;
                    case MsScanHdrField.IrmMzDetectorFlags:
                        // The flags are read as a short and converted to IonDetectorGain without a
                        // range check, mirroring the short that VAppendRecord writes.
                        scanRec.DetectorGain = (IonDetectorGain) ((short)fieldValue);
                        break;
                    case MsScanHdrField.ProfileSpecFmtId:
						profileParams.SpecFmtId = (short)fieldValue;
						break;
					case MsScanHdrField.ProfileByteCount:
						profileParams.ByteCount = (int)fieldValue;
						break;
					case MsScanHdrField.ProfileFullByteCount:
						profileParams.FullByteCount = (int)fieldValue;
						break;
					case MsScanHdrField.ProfileByteOffset:
						profileParams.ByteOffset = (long)fieldValue;
						break;
					case MsScanHdrField.ProfilePointCount:
						profileParams.PointCount = (int)fieldValue;
						break;
					case MsScanHdrField.ProfileNzPointCount:
						profileParams.NzPointCount = (int)fieldValue;
						break;
					case MsScanHdrField.PeakSpecFmtId:
						peakParams.SpecFmtId = (short)fieldValue;
						break;
					case MsScanHdrField.PeakByteCount:
						peakParams.ByteCount = (int)fieldValue;
						break;
					case MsScanHdrField.PeakMaxMz:
						peakParams.MaxMz = (double)fieldValue;
						break;
					case MsScanHdrField.PeakMinMz:
						peakParams.MinMz = (double)fieldValue;
						break;
					case MsScanHdrField.PeakByteOffset:
						peakParams.ByteOffset = (long)fieldValue;
						break;
					case MsScanHdrField.PeakPointCount:
						peakParams.PointCount = (int)fieldValue;
						break;
					case MsScanHdrField.ScanId:
						scanRec.ScanId = (int)fieldValue;
						break;
					case MsScanHdrField.TimeIndex:
						// The schema's TimeIndex field fills DriftBin, and Last fills LastNzMsBin.
						scanRec.DriftBin = (short) fieldValue;
                        break;
                    case MsScanHdrField.FirstNonZero:
                        scanRec.FirstNzMsBin = (int)fieldValue;
                        break;
                    case MsScanHdrField.Last:
                        scanRec.LastNzMsBin = (int)fieldValue;
                        break;
                    case MsScanHdrField.TIC:
                        scanRec.Tic = (double)fieldValue;
                        break;
                    case MsScanHdrField.BPA:
                        scanRec.BasePeakAbundance = (double)fieldValue;
                        break;
                    case MsScanHdrField.BPM:
                        scanRec.BasePeakMz = (double)fieldValue;
                        break;
                    default:
						throw new UnrecognizedFieldException(aFieldInfo.Field.ToString());
				}
			}
			// A spec format id of 0 or less leaves SpecFmtReference unset; a positive id must be a
			// key in specFormats or the record is rejected with IOException, and peak params
			// follow the same rule below.
			if (profileParams != null)
			{
				short specFmtId = ((IMsSpecAccessParams)profileParams).SpecFmtId;
				if (specFmtId > 0)
				{
					if (!specFormats.ContainsKey(specFmtId))
						throw new IOException("Invalid spectrum format ID for profile spectrum");
					profileParams.SpecFmtReference = specFormats[specFmtId];
				}
				scanRec.ProfileParams = profileParams as IMsSpecAccessParams;
			}

			if (peakParams != null)
			{
				short specFmtId = ((IMsSpecAccessParams)peakParams).SpecFmtId;
				if (specFmtId > 0)
				{
					if (!specFormats.ContainsKey(specFmtId))
						throw new IOException("Invalid spectrum format ID for peak spectrum");
					peakParams.SpecFmtReference = specFormats[specFmtId];
				}
				scanRec.PeakParams = peakParams as IMsSpecAccessParams;
			}
			
			// These ids are checked only after every field has been read, so a rejected record has
			// already moved the reader past its full length.
			if (scanRec.ScanId <= 0)
				throw new InvalidDataException("Scan record's ScanId must be 1 or greater");
			if (scanRec.FrameId <= 0)
				throw new InvalidDataException("Scan record's FrameID must be 1 or greater");

			return scanRec;
		}

		/// <summary>
		/// Frame spectra with an empty profile produce no output, so a caller cannot count on one
		/// written record per call.
		/// </summary>
		protected override void VAppendRecord(IMsScanBinRecord record, int spectraPerScan)
		{
			IMsSpecAccessParams profileParams = record.ProfileParams;
			IMsSpecAccessParams peakParams = record.PeakParams;

			if ( record.IsFrameSpectrum )
			{
				// ProfileParams is dereferenced here without a null check, so a frame spectrum
				// must carry profile params; the null checks further down matter for non-frame
				// records.
				if ( record.ProfileParams.ByteCount == 0 )
					return; // we never write an empty profile records
			}

			// Skip ScanRecId, which has already been written
			int firstWrittenFieldSlot = 1 + m_schema.FieldNumber(MsScanHdrField.AcqTime);
			// Every slot after AcqTime must be one of the cases below; any other field, Threshold
			// and its group included, ends in the default case's exception.
			for (int f = firstWrittenFieldSlot; f <= m_schema.Count; ++f)
			{
				MsScanHdrField field = m_schema.Field(f);
				DataFileValueDataType valueDataType = m_schema.FieldValueType(field);
				switch ( field )
				{
					case MsScanHdrField.BaseAbund:
						WriteScanRecValue(record.BaseAbund, valueDataType);
						break;
					case MsScanHdrField.BaseMsBin:
						WriteScanRecValue(record.BaseMsBin, valueDataType);
						break;
					case MsScanHdrField.Frame:
						WriteScanRecValue((int)record.FrameId, valueDataType);
						break;
					case MsScanHdrField.IrmMzDetectorFlags:
						// The gain goes through short before int, the same short width that
						// VReadMsScanRecord turns back into the enum.
						WriteScanRecValue( (int)(short) record.DetectorGain, valueDataType);
						break;
					case MsScanHdrField.ScanId:
						WriteScanRecValue(record.ScanId, valueDataType);
						break;
					case MsScanHdrField.ProfileSpecFmtId:
						// When params are missing, every profile field gets a 0 placeholder except
						// the non-zero point count, which gets -1; every missing peak field gets 0
						// or 0.0.
						if (profileParams == null)
							WriteScanRecValue(0, valueDataType);
						else
							WriteScanRecValue((int)profileParams.SpecFmtId, valueDataType);
						break;
					case MsScanHdrField.ProfileByteCount:
						if (profileParams == null)
							WriteScanRecValue(0, valueDataType);
						else
							WriteScanRecValue(profileParams.ByteCount, valueDataType);
						break;
					case MsScanHdrField.ProfileFullByteCount:
						if (profileParams == null)
							WriteScanRecValue(0, valueDataType);
						else
							WriteScanRecValue(profileParams.FullByteCount, valueDataType);
						break;
					case MsScanHdrField.ProfileByteOffset:
						if (profileParams == null)
							WriteScanRecValue(0, valueDataType);
						else
							WriteScanRecValue(profileParams.ByteOffset, valueDataType);
						break;
					case MsScanHdrField.ProfilePointCount:
						if (profileParams == null)
							WriteScanRecValue(0, valueDataType);
						else
							WriteScanRecValue(profileParams.PointCount, valueDataType);
						break;
					case MsScanHdrField.ProfileNzPointCount:
						if (profileParams == null)
							WriteScanRecValue(-1, valueDataType);
						else
							WriteScanRecValue(profileParams.NzPointCount, valueDataType);
						break;
					case MsScanHdrField.PeakSpecFmtId:
						if (peakParams == null)
							WriteScanRecValue(0, valueDataType);
						else
							WriteScanRecValue((int)peakParams.SpecFmtId, valueDataType);
						break;
					case MsScanHdrField.PeakByteCount:
						if (peakParams == null)
							WriteScanRecValue(0, valueDataType);
						else
							WriteScanRecValue(peakParams.ByteCount, valueDataType);
						break;
					case MsScanHdrField.PeakMaxMz:
						if (peakParams == null)
							WriteScanRecValue(0.0, valueDataType);
						else
							WriteScanRecValue(peakParams.MaxMz, valueDataType);
						break;
					case MsScanHdrField.PeakMinMz:
						if (peakParams == null)
							WriteScanRecValue(0.0, valueDataType);
						else
							WriteScanRecValue(peakParams.MinMz, valueDataType);
						break;
					case MsScanHdrField.PeakByteOffset:
						if (peakParams == null)
							WriteScanRecValue(0, valueDataType);
						else
							WriteScanRecValue(peakParams.ByteOffset, valueDataType);
						break;
					case MsScanHdrField.PeakPointCount:
						if (peakParams == null)
							WriteScanRecValue(0, valueDataType);
						else
							WriteScanRecValue(peakParams.PointCount, valueDataType);
						break;
					case MsScanHdrField.TimeIndex:
						WriteScanRecValue((int)record.DriftBin, valueDataType);
						break;
					case MsScanHdrField.FirstNonZero:
						WriteScanRecValue(record.FirstNzMsBin, valueDataType);
						break;
					case MsScanHdrField.Last:
						WriteScanRecValue(record.LastNzMsBin, valueDataType);
						break;
					case MsScanHdrField.TIC:
						WriteScanRecValue(record.Tic, valueDataType);
						break;
					case MsScanHdrField.BPA:
                        WriteScanRecValue(record.BasePeakAbundance, valueDataType);
						break;
					case MsScanHdrField.BPM:
                        WriteScanRecValue(record.BasePeakMz, valueDataType);
						break;
					default:
						throw new Exception("Unexpected field for IMS MSScan.bin record: " + field);
				}
			}
		}
		/// <summary>
		/// These overrides add no behaviour; each passes its arguments unchanged to the base
		/// implementation.
		/// </summary>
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

		/// <summary>
		/// One schema slot in read order: its slot number, the field id, and the on-disk type that
		/// selects the BinaryReader call.
		/// </summary>
		private class FieldInfo
		{
			public int FieldNumber;
			public MsScanHdrField Field;
			public DataFileValueDataType FileValueType;
		}

		/// <summary>
		/// Cached layout from GetReadInfo: the fields to read in order, plus flags that tell
		/// whether any profile or peak field is present.
		/// </summary>
		private class AllFieldInfo
		{
			public bool UsePeakData = false;
			public bool UseProfileData = false;
			public List<FieldInfo> FieldInfoList = new List<FieldInfo>();
		}
	}
}
