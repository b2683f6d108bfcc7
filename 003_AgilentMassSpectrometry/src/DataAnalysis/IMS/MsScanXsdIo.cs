/*
 * Builds an in-memory map of the MSScan.xsd record layout for the IMsScanXsdData queries.
 * ReadAndValidateSchema clears the earlier state, reads and compiles the schema, then walks its
 * top-level items; each one goes through AddField, which turns a name into an MsScanHdrField and
 * gives it the next field number. Two dictionaries hold the result, one keyed by number and one by
 * field, and the complex section markers are also kept in their own list. The queries read these
 * dictionaries, so the schema has to be read before they are used, and AddSpecialField then
 * appends fields numbered after the schema's own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    /// <summary>
    /// Reads the scan record layout from MSScan.xsd. The schema's top-level items are numbered
    /// from 1 in their order: a complex type takes a number as the marker of its section
    /// (ScanRecordType, SpectrumParamsType, DataDependentScanParamType, XSpecificParamType), then
    /// each element of its sequence takes the next one; a top-level element (Padding) takes one
    /// too. An element's name is its MSScanConstants entry or else its MsScanHdrField member name;
    /// any other name is an unknown field of its type. The version attribute gives SchemaVersion
    /// ("3.0" gives 3).
    /// </summary>
    internal class MsScanXsdIo : SchemaReaderBase, IMsScanXsdData
    {
        /// <summary>
        /// Schema names that differ from the MsScanHdrField member names map here; this lookup runs
        /// before the enum name is tried.
        /// </summary>
        private static readonly Dictionary<string, MsScanHdrField> s_constantNames = new Dictionary<string, MsScanHdrField>
        {
            { MSScanConstants.ScanRecordType, MsScanHdrField.ScanRecordStart },
            { MSScanConstants.SpectrumParamsType, MsScanHdrField.SpectrumParamsStart },
            { MSScanConstants.DDScanParamType, MsScanHdrField.DdParamsStart },
            { MSScanConstants.XSpecific_ParamType, MsScanHdrField.XSpecificStart },
            { MSScanConstants.Padbytes, MsScanHdrField.Padding },
            { MSScanConstants.ScanMethodNumber, MsScanHdrField.ScanMethodNumber },
            { MSScanConstants.TimeSegmentMethodId, MsScanHdrField.TimeSegmentId },
            { MSScanConstants.CalibrationID, MsScanHdrField.DefaultCalId },
            { MSScanConstants.NumOfActualsPerScan, MsScanHdrField.NumActualsPerScan },
            { MSScanConstants.SamplingPeriod, MsScanHdrField.XSamplingPeriod },
            { MSScanConstants.BasePeakMz, MsScanHdrField.BasePeakMz },
            { MSScanConstants.DDScanId, MsScanHdrField.DdScanId1 },
            { MSScanConstants.DDMzOfInterest, MsScanHdrField.DDMzOfInterest },
        };

        /// <summary>
        /// Every added item, by its field number counted from 1, including repeated unknown fields.
        /// </summary>
        private readonly Dictionary<int, FieldInfo> m_orderInfoDict = new Dictionary<int, FieldInfo>();
        /// <summary>
        /// The first item added for each field; unknown fields share one enum value per type, so
        /// only the first of each type is kept here.
        /// </summary>
        private readonly Dictionary<MsScanHdrField, FieldInfo> m_fieldInfoDict = new Dictionary<MsScanHdrField, FieldInfo>();
        /// <summary>
        /// The section markers other than ScanRecordStart, in the order the schema gives them.
        /// </summary>
        private readonly List<MsScanHdrField> m_complexFields = new List<MsScanHdrField>();
        private int m_schemaVersion;

        public MsScanXsdIo(string dataFilePath)
        {
        }

        /// <summary>
        /// The record must start with the ScanRecordType section, and hold a ScanID.
        /// </summary>
        public void ReadAndValidateSchema(string schemaFilePath)
        {
            // Clearing all three collections lets the same instance read a schema again and number
            // it from 1.
            m_orderInfoDict.Clear();
            m_fieldInfoDict.Clear();
            m_complexFields.Clear();
            XmlSchema schema;
            using (XmlTextReader reader = new XmlTextReader(schemaFilePath))
            {
                // With no resolver set, external resources the schema refers to are not loaded.
                reader.XmlResolver = null;
                schema = XmlSchema.Read(reader, null);
            }
            // Only the part before the first dot is parsed: "3.0" gives 3; a missing or
            // non-numeric version leaves m_schemaVersion at 0, as int.TryParse sets on failure.
            string version = (schema.Version ?? string.Empty).Split('.')[0];
            int.TryParse(version, out m_schemaVersion);
            XmlSchemaSet schemaSet = new XmlSchemaSet();
            schemaSet.Add(schema);
            // Compiling fills ElementSchemaType, which ReadSchemaSimpleType reads for each
            // element's type code.
            schemaSet.Compile();

            foreach (XmlSchemaObject item in schema.Items)
            {
                XmlSchemaComplexType complexType = item as XmlSchemaComplexType;
                if (complexType != null)
                {
                    // The marker is added before the type's elements are read, so it takes a lower
                    // number than each of them.
                    MsScanHdrField marker = AddField(null, complexType.Name, XmlTypeCode.None);
                    if (marker != MsScanHdrField.ScanRecordStart)
                    {
                        m_complexFields.Add(marker);
                    }
                    ReadXmlSchemaComplexType(complexType.Name, complexType);
                }
                else if (item is XmlSchemaElement)
                {
                    ReadXmlSchemaElement(null, (XmlSchemaElement)item);
                }
            }

            // Field number 1 can only be the first item added, so this check means the schema's
            // first item is the ScanRecordType complex type.
            if (!m_fieldInfoDict.ContainsKey(MsScanHdrField.ScanRecordStart) || m_fieldInfoDict[MsScanHdrField.ScanRecordStart].FieldNumber != 1)
            {
                throw new InvalidDataException(string.Format("{0} does not start with {1}", schemaFilePath, MSScanConstants.ScanRecordType));
            }
            if (!m_fieldInfoDict.ContainsKey(MsScanHdrField.ScanId))
            {
                throw new InvalidDataException(string.Format("{0} has no {1} element", schemaFilePath, MSScanConstants.ScanId));
            }
        }

        protected override void ReadSchemaSimpleType(string parentString, XmlSchemaElement element)
        {
            AddField(parentString, element.Name, element.ElementSchemaType.TypeCode);
        }

        /// <summary>
        /// ByteCount and Offset name the X-specific fields inside XSpecificParamType.
        /// </summary>
        private static MsScanHdrField FieldFromName(string parent, string name, XmlTypeCode xmlType, out bool isUnknownField)
        {
            isUnknownField = false;
            MsScanHdrField field;
            // ByteCount and Offset become X-specific fields only under XSpecificParamType; under
            // any other parent they go through the general name lookup.
            if (parent == MSScanConstants.XSpecific_ParamType && name == MSScanConstants.XSpecific_ByteCount)
            {
                return MsScanHdrField.XSpecificByteCount;
            }
            if (parent == MSScanConstants.XSpecific_ParamType && name == MSScanConstants.XSpecific_Offset)
            {
                return MsScanHdrField.XSpecificOffset;
            }
            // The enum name must match exactly, since case is not ignored.
            if (s_constantNames.TryGetValue(name, out field) || Enum.TryParse(name, false, out field))
            {
                return field;
            }
            isUnknownField = true;
            // An unknown name takes the unknown field of its XML type, so an xs:int element
            // becomes UnknownF3Int; types outside the six listed here throw.
            switch (xmlType)
            {
                case XmlTypeCode.Byte:
                    return MsScanHdrField.UnknownF1Byte;
                case XmlTypeCode.Short:
                    return MsScanHdrField.UnknownF2Short;
                case XmlTypeCode.Int:
                    return MsScanHdrField.UnknownF3Int;
                case XmlTypeCode.Long:
                    return MsScanHdrField.UnknownF4Long;
                case XmlTypeCode.Float:
                    return MsScanHdrField.UnknownF5Float;
                case XmlTypeCode.Double:
                    return MsScanHdrField.UnknownF6Double;
                default:
                    throw new InvalidDataException(string.Format("Unexpected field name string ({0}) with unsupported type ({1})", name, xmlType));
            }
        }

        private MsScanHdrField AddField(string parent, string name, XmlTypeCode xmlType)
        {
            bool isUnknownField;
            MsScanHdrField field = FieldFromName(parent, name, xmlType, out isUnknownField);
            // A known field may appear only once; unknown fields of the same type may repeat.
            if (!isUnknownField && m_fieldInfoDict.ContainsKey(field))
            {
                throw new InvalidDataException("MSScan.xsd has the field " + name + " twice");
            }
            // Numbers are the count so far plus one, so they run 1, 2, 3 without gaps in the order
            // the items are added.
            FieldInfo info = new FieldInfo(m_orderInfoDict.Count + 1, name, field, ImsFrameXsdIo.TypeFromXmlType(xmlType));
            m_orderInfoDict.Add(info.FieldNumber, info);
            // A repeated unknown field gets a number in m_orderInfoDict but leaves the field's
            // first entry in m_fieldInfoDict as it was.
            if (!m_fieldInfoDict.ContainsKey(field))
            {
                m_fieldInfoDict.Add(field, info);
            }
            return field;
        }

        #region IMsScanXsdData

        int IMsScanXsdData.SchemaVersion
        {
            get { return m_schemaVersion; }
        }

        void IMsScanXsdData.AddSpecialField(MsScanHdrField field)
        {
            // The special field is numbered after everything already added, with no value type,
            // and the indexer replaces any earlier entry, so the field then maps to this new
            // number.
            FieldInfo info = new FieldInfo(m_orderInfoDict.Count + 1, field.ToString(), field, DataFileValueDataType.Undef);
            m_orderInfoDict.Add(info.FieldNumber, info);
            m_fieldInfoDict[field] = info;
        }

        int IMsScanXsdData.Count
        {
            get { return m_orderInfoDict.Count; }
        }

        List<MsScanHdrField> IMsScanXsdData.ComplexFieldsInOrder
        {
            get { return m_complexFields; }
        }

        bool IMsScanXsdData.ContainsKey(MsScanHdrField field)
        {
            return m_fieldInfoDict.ContainsKey(field);
        }

        MsScanHdrField IMsScanXsdData.Field(int fieldNum)
        {
            // A number outside 1 to Count has no entry, and the dictionary indexer throws for it;
            // the field-keyed queries below do the same for a field not in the map.
            return m_orderInfoDict[fieldNum].Field;
        }

        int IMsScanXsdData.FieldNumber(MsScanHdrField field)
        {
            return m_fieldInfoDict[field].FieldNumber;
        }

        DataFileValueDataType IMsScanXsdData.FieldValueType(MsScanHdrField field)
        {
            return m_fieldInfoDict[field].FieldValueType;
        }

        string IMsScanXsdData.Name(MsScanHdrField field)
        {
            return m_fieldInfoDict[field].Name;
        }

        bool IMsScanXsdData.HasValues(MsScanHdrField field)
        {
            // A field that is not in the map reports no values instead of throwing; SetHasValues
            // likewise ignores such a field.
            return m_fieldInfoDict.ContainsKey(field) && m_fieldInfoDict[field].HasValues;
        }

        void IMsScanXsdData.SetHasValues(MsScanHdrField field, bool flag)
        {
            if (m_fieldInfoDict.ContainsKey(field))
            {
                m_fieldInfoDict[field].HasValues = flag;
            }
        }

        #endregion

        /// <summary>
        /// HasValues starts as false and changes only through SetHasValues.
        /// </summary>
        private class FieldInfo
        {
            public int FieldNumber;
            public string Name;
            public MsScanHdrField Field;
            public DataFileValueDataType FieldValueType;
            public bool HasValues;

            public FieldInfo(int fieldNum, string name, MsScanHdrField field, DataFileValueDataType valType)
            {
                FieldNumber = fieldNum;
                Name = name;
                Field = field;
                FieldValueType = valType;
            }
        }
    }
}
