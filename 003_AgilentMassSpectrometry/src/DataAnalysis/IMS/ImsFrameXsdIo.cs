/*
 * Reads an IMS frame XSD schema, turns each declared element into a numbered ImsFrameField entry
 * with a value type, and checks that the entries fit the rules of the schema's major version.
 * ReadAndValidateSchema clears the state, then ReadSchema parses the file, accepts major versions
 * 0 to 2 only, compiles the schema and hands it to DoReadSchema. DoReadSchema walks the top-level
 * items. Each complex type is added itself, and its child elements arrive through the
 * ReadSchemaSimpleType override, each taking the next number. Every entry goes into a dictionary
 * keyed by number, and the first entry for each ImsFrameField also goes into one keyed by field.
 * ValidateSchemaValues then checks field presence, types and order against both.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;
using System.Diagnostics.CodeAnalysis;
using BaseCommon;
using System.Globalization;
using BaseCommon.Type;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
    {
    /// <summary>
    /// Both interfaces are implemented explicitly, so callers reach their members only through a
    /// cast to ISchemaReader or IImsFrameXsdData. The only public members are the constructor,
    /// ReadAndValidateSchema and CopySchema.
    /// </summary>
    class ImsFrameXsdIo : Agilent.MassSpectrometry.DataAnalysis.SchemaReaderBase, ISchemaReader, IImsFrameXsdData
        {
        // ctor
        public ImsFrameXsdIo(string dataFilePath)
            {    
            // A blank path is rejected here, before it could be combined into a bare relative
            // "AcqData" folder.
            if (string.IsNullOrWhiteSpace(dataFilePath))
                {
                throw new ArgumentException("Invalid (empty) dataFilePath");
                }

            // The version is 2 until a schema is read. ReadSchema overwrites it, and so does the
            // IImsFrameXsdData setter.
            m_schemaVersion = 2;
            m_orderInfoDict = new Dictionary<int, FrameFieldInfo>();
            m_fieldInfoDict = new Dictionary<ImsFrameField, FrameFieldInfo>();
            // This AcqData folder under the data file folder is used only by CopySchema.
            m_acqDataPath = System.IO.Path.Combine(dataFilePath, "AcqData");
            }

        /// <summary>
        /// Maps a schema element name to its ImsFrameField. "FrameRecordType", the name of the
        /// record's complex type, maps to FrameRecordStart. A name not in the list gets the
        /// Unknown* field for its XML type, and isUnknownField is set to true. For example, an
        /// element "Foo" of xs:double gives UnknownDouble. An unlisted name with any other type
        /// throws, and that includes XmlTypeCode.None, which is the type passed for complex types.
        /// So a complex type with any name other than FrameRecordType stops the read.
        /// </summary>
        internal static ImsFrameField FieldFromName(string name, XmlTypeCode xmlType, out bool isUnknownField)
            {
            isUnknownField = false;
            switch (name)
                {
                case "FrameRecordType":
                    return ImsFrameField.FrameRecordStart;
                case "FrameId":
                    return ImsFrameField.FrameId;
                case "FrameMethodId":
                    return ImsFrameField.FrameMethodId;
                case "TimeSegmentId":
                    return ImsFrameField.TimeSegmentId;
                case "ActualsOffset":
                    return ImsFrameField.ActualsOffset;
                case "CycleNumber":
                    return ImsFrameField.CycleNumber;
                case "FirstNonzeroDriftBin":
                    return ImsFrameField.FirstNonzeroDriftBin;
                case "FragClass":
                    return ImsFrameField.FragClass;
                case "FragEnergy":
                    return ImsFrameField.FragEnergy;
                case "FrameBaseAbund":
                    return ImsFrameField.FrameBaseAbund;
                case "FrameBaseDriftBin":
                    return ImsFrameField.FrameBaseDriftBin;
                case "FrameBaseMsBin":
                    return ImsFrameField.FrameBaseMsBin;
                case "FrameScanTime":
                    return ImsFrameField.FrameScanTime;
                case "FrameSpecAbundLimit":
                    return ImsFrameField.FrameSpecAbundLimit;
                case "FrameTic":
                    return ImsFrameField.FrameTic;
                case "ImsField":
                    return ImsFrameField.ImsField;
                case "ImsPressure":
                    return ImsFrameField.ImsPressure;
                case "ImsTrapPressure":
                    return ImsFrameField.ImsTrapPressure;
                case "ImsTemperature":
                    return ImsFrameField.ImsTemperature;
                case "ImsTrapTime":
                    return ImsFrameField.ImsTrapTime;
                case "IsolationEndMz":
                    return ImsFrameField.IsolationEndMz;
                case "IsolationMz":
                    return ImsFrameField.IsolationMz;
                case "IsolationStartMz":
                    return ImsFrameField.IsolationStartMz;
                case "IsolationZ":
                    return ImsFrameField.IsolationZ;
                case "LastNonzeroDriftBin":
                    return ImsFrameField.LastNonzeroDriftBin;
                case "MassCalOffset":
                    return ImsFrameField.MassCalOffset;
                case "NumTransients":
                    return ImsFrameField.NumTransients;
                default:
                    isUnknownField = true;
                    switch (xmlType)
                        {
                        case XmlTypeCode.Byte:
                            return ImsFrameField.UnknownByte;
                        case XmlTypeCode.Double:
                            return ImsFrameField.UnknownDouble;
                        case XmlTypeCode.Float:
                            return ImsFrameField.UnknownFloat;
                        case XmlTypeCode.Int:
                            return ImsFrameField.UnknownInt;
                        case XmlTypeCode.Long:
                            return ImsFrameField.UnknownLong;
                        case XmlTypeCode.Short:
                            return ImsFrameField.UnknownShort;
                        default:
                            throw new System.Exception(string.Format("Unexpected field name string ({0}) with unsupported type ({1}) ", 
                                                        name, xmlType.ToString()));
                        }
                }
            }

        /// <summary>
        /// Reverse of FieldFromName for the known fields, used to build validation error messages.
        /// Unknown* fields return the enum's own name, not the element name given in the schema.
        /// </summary>
        internal static string NameFromField(ImsFrameField field)
            {
            switch (field)
                {
                case ImsFrameField.FrameRecordStart:
                    return "FrameRecordType";
                case ImsFrameField.FrameId:
                    return "FrameId";
                case ImsFrameField.FrameMethodId:
                    return "FrameMethodId";
                case ImsFrameField.TimeSegmentId:
                    return "TimeSegmentId";
                case ImsFrameField.ActualsOffset:
                    return "ActualsOffset";
                case ImsFrameField.CycleNumber:
                    return "CycleNumber";
                case ImsFrameField.FirstNonzeroDriftBin:
                    return "FirstNonzeroDriftBin";
                case ImsFrameField.FragClass:
                    return "FragClass";
                case ImsFrameField.FragEnergy:
                    return "FragEnergy";
                case ImsFrameField.FrameBaseAbund:
                    return "FrameBaseAbund";
                case ImsFrameField.FrameBaseDriftBin:
                    return "FrameBaseDriftBin";
                case ImsFrameField.FrameBaseMsBin:
                    return "FrameBaseMsBin";
                case ImsFrameField.FrameScanTime:
                    return "FrameScanTime";
                case ImsFrameField.FrameSpecAbundLimit:
                    return "FrameSpecAbundLimit";
                case ImsFrameField.FrameTic:
                    return "FrameTic";
                case ImsFrameField.ImsField:
                    return "ImsField";
                case ImsFrameField.ImsPressure:
                    return "ImsPressure";
                case ImsFrameField.ImsTrapPressure:
                    return "ImsTrapPressure";
                case ImsFrameField.ImsTemperature:
                    return "ImsTemperature";
                case ImsFrameField.ImsTrapTime:
                    return "ImsTrapTime";
                case ImsFrameField.IsolationEndMz:
                    return "IsolationEndMz";
                case ImsFrameField.IsolationMz:
                    return "IsolationMz";
                case ImsFrameField.IsolationStartMz:
                    return "IsolationStartMz";
                case ImsFrameField.IsolationZ:
                    return "IsolationZ";
                case ImsFrameField.LastNonzeroDriftBin:
                    return "LastNonzeroDriftBin";
                case ImsFrameField.MassCalOffset:
                    return "MassCalOffset";
                case ImsFrameField.NumTransients:
                    return "NumTransients";
                case ImsFrameField.UnknownByte:
                    return "UnknownByte";
                case ImsFrameField.UnknownDouble:
                    return "UnknownDouble";
                case ImsFrameField.UnknownFloat:
                    return "UnknownFloat";
                case ImsFrameField.UnknownInt:
                    return "UnknownInt";
                case ImsFrameField.UnknownLong:
                    return "UnknownLong";
                case ImsFrameField.UnknownShort:
                    return "UnknownShort";
                default:
                    throw new System.Exception("Unexpected field: " + field.ToString());
                }
            }

        /// <summary>
        /// Turns the compiled XML type of an element into the value type stored for the field.
        /// None, which is passed for complex types, becomes Undef. Any other XML type, such as
        /// xs:string, throws.
        /// </summary>
        internal static DataFileValueDataType TypeFromXmlType(XmlTypeCode code)
            {
            switch(code)
                {
                case XmlTypeCode.Byte:
                    return DataFileValueDataType.Byte;
                case XmlTypeCode.Int:
                    return DataFileValueDataType.Int32;
                case XmlTypeCode.Short:
                    return DataFileValueDataType.Int16;
                case XmlTypeCode.Long:
                    return DataFileValueDataType.Int64;
                case XmlTypeCode.Float:
                    return DataFileValueDataType.Single;
                case XmlTypeCode.Double:
                    return DataFileValueDataType.Double;
                case XmlTypeCode.None:
                    return DataFileValueDataType.Undef;
                default:
                    throw new System.Exception("Unsupported element type in schema file");
                }
            }

        /// <summary>
        /// Gives the xs: spelling of a value type, used only in validation messages.
        /// </summary>
        internal static string XmlTypeStr(DataFileValueDataType valType)
            {
            switch (valType)
                {
                case DataFileValueDataType.Byte:
                    return "xs:byte";
                case DataFileValueDataType.Single:
                    return "xs:float";
                case DataFileValueDataType.Double:
                    return "xs:double";
                case DataFileValueDataType.Int16:
                    return "xs:short";
                case DataFileValueDataType.Int32:
                    return "xs:int";
                case DataFileValueDataType.Int64:
                    return "xs:long";
                case DataFileValueDataType.Undef:
                    return "<none>";
                default:
                    throw new System.Exception("unexpected DataFileValueDataType: " + valType.ToString());
                }
            }
        // fields
        private string m_acqDataPath;
        /// <summary>
        /// Major version parsed from the schema's version attribute. Validation reads it to decide
        /// which fields are allowed.
        /// </summary>
        private int m_schemaVersion;
        /// <summary>
        /// Minor version. Validation uses it only in messages.
        /// </summary>
        private int m_schemaSubVersion;
        /// <summary>
        /// Holds every added entry, keyed by its field number. Numbers start at 1 and follow
        /// reading order. Unknown fields that share a type each keep their own entry here.
        /// </summary>
        private Dictionary<int, FrameFieldInfo> m_orderInfoDict;
        /// <summary>
        /// Keyed by ImsFrameField. It holds only the first entry per field, so for unknown types it
        /// holds only the first element of each XML type.
        /// </summary>
        private Dictionary<ImsFrameField, FrameFieldInfo> m_fieldInfoDict;
        /// <summary>
        /// The last field number given out. DoReadSchema resets it, and it is pre-incremented
        /// before each add.
        /// </summary>
        private int m_FieldCount;


        /// <summary>
        /// Empties both dictionaries before base cleanup runs. The version numbers and the field
        /// counter are left as they are.
        /// </summary>
        protected override void Cleanup()
            {
            ((ISchemaReader)this).Clear();
            base.Cleanup();
            }

        /// <summary>
        /// Called for each simple element found while reading the schema. The parent name is not
        /// used, so fields are identified by element name alone.
        /// </summary>
        protected override void ReadSchemaSimpleType(string parentString, XmlSchemaElement element)
            {
            // Pre-incrementing means the complex type that was added just before takes the lower
            // number. For example, FrameRecordType gets 1 and its first child gets 2.
            AddField(++m_FieldCount, element.Name, element.ElementSchemaType.TypeCode);
           }
        #region ISchemaReader methods
        /// <summary>
        /// Does not clear the dictionaries itself. Reading twice without Clear fails, because the
        /// counter restarts at 1 and number 1 already exists. ReadAndValidateSchema avoids this by
        /// calling Clear first.
        /// </summary>
        void ISchemaReader.ReadSchema(string schemaFilePath)
            {
            XmlReader xReader = null;

            try
                {
                XmlTextReader xTextReader = new XmlTextReader(schemaFilePath);
                // With no resolver, the reader does not fetch external DTDs or entities while
                // reading the file.
                xTextReader.XmlResolver = null;
                xReader = xTextReader;
                XmlSchema schema = XmlSchema.Read(xReader, null);
                m_schemaVersion = 0;
                m_schemaSubVersion = 0;
                // A missing or unparsable version attribute leaves 0.0, which passes the range
                // check that follows.
                ParseSchemaVersion(schema.Version, out m_schemaVersion, out m_schemaSubVersion);
                // Only major versions 0, 1 and 2 are accepted. For example, "3.0" raises
                // NotSupportedException.
                if (m_schemaVersion < 0 || m_schemaVersion > 2)
                    {
                    string msg = BaseUtilities.GetResourceString(FAResourceKeys.INVALID_SCHEMA_FILE_VERSION, true);
                    throw new NotSupportedException(String.Format(CultureInfo.CurrentUICulture, msg, Convert.ToString(schema.Version, CultureInfo.CurrentUICulture)));
                    }
                XmlSchemaSet schemaSet = new XmlSchemaSet();
                schemaSet.Add(schema);
                // Compiling fills in ElementSchemaType on each element, which ReadSchemaSimpleType
                // reads for its type code. An invalid schema throws here and is handled by the
                // catch below.
                schemaSet.Compile();

                DoReadSchema(schema);
                }
            catch (Exception e)
                {
                ((ISchemaReader)this).Clear();
                string msg = e.Message;
                throw;
                }
            finally
                {
                // xReader stays null if opening the file threw, so there is nothing to close.
                if (xReader != null)
                    {
                    xReader.Close();
                    }
                }
            }

        int ISchemaReader.SchemaVersion
            {
            // Returns the last parsed major version, or 2 if nothing has been read yet.
            get { return m_schemaVersion; }
            }

        /// <summary>
        /// Turns any exception from ValidateSchemaValues into false plus the exception's message,
        /// so this call itself does not throw.
        /// </summary>
        bool ISchemaReader.ValidateSchema(out string validationErrorMsg)
            {
            bool bIsValid = true;
            validationErrorMsg = string.Empty;
            try
                {
                ValidateSchemaValues();
                }
            catch (Exception e)
                {
                bIsValid = false;
                validationErrorMsg = e.Message;
                }

            return bIsValid;
            }

        void ISchemaReader.Close()
            {
            // right now this is just here to be consistent with ISchemaReader interface everything happens on
            // ReadSchema
            }

        void ISchemaReader.Clear()
            {
            // Only the two dictionaries are emptied. The version and m_FieldCount keep their
            // values until the next read resets them.
            m_fieldInfoDict.Clear();
            m_orderInfoDict.Clear();
            }
        #endregion

        #region IImsFrameXsdData methods

        int IImsFrameXsdData.SchemaVersion
            {
            get { return m_schemaVersion; }
            // A value set here changes which fields ValidateSchemaValues will allow, because
            // validation reads m_schemaVersion.
            set { m_schemaVersion = value; }
            }

        int IImsFrameXsdData.Count
            {
            // Counts every numbered entry, including the complex-type entry and repeated unknown
            // fields. It can therefore be larger than the number of distinct fields.
            get { return m_orderInfoDict.Count; }
            }

        bool IImsFrameXsdData.ContainsKey(ImsFrameField field)
            {
            return m_fieldInfoDict.ContainsKey(field);
            }

        ImsFrameField IImsFrameXsdData.Field(int fieldNum)
            {
            // Throws KeyNotFoundException for a number outside 1..Count.
            return m_orderInfoDict[fieldNum].Field;
            }

        int IImsFrameXsdData.FieldNumber(ImsFrameField field)
            {
            // Throws KeyNotFoundException if the field is absent. For an Unknown* field it returns
            // the number of the first element of that type.
            return m_fieldInfoDict[field].FieldNumber;
            }

        DataFileValueDataType IImsFrameXsdData.FieldValueType(ImsFrameField field)
            {
            return m_fieldInfoDict[field].FieldValueType;
            }

        string IImsFrameXsdData.Name(ImsFrameField field)
            {
            // Returns the element name as written in the schema, which for unknown fields differs
            // from the NameFromField result.
            return m_fieldInfoDict[field].Name;
            }

        bool IImsFrameXsdData.HasValues(ImsFrameField field)
            {
            // Unlike the lookups above, this returns false for an absent field instead of
            // throwing.
            return m_fieldInfoDict.ContainsKey(field) && m_fieldInfoDict[field].HasValues;
            }

        /// <summary>
        /// The flag is set on the shared FrameFieldInfo object, so it is also seen through the
        /// number-keyed dictionary. An absent field throws.
        /// </summary>
        void IImsFrameXsdData.SetHasValues(ImsFrameField field, bool flag)
            {
            if (m_fieldInfoDict.ContainsKey(field))
                {
                m_fieldInfoDict[field].HasValues = flag;
                }
            else
                {
                throw new Exception("Attempt to set flag in nonexistent ImsFrameField");
                }
            }
        #endregion
        /// <summary>
        /// Public entry point, which runs Clear, then ReadSchema, then validation. Close runs even
        /// on failure. A read error leaves the dictionaries empty, but a validation failure leaves
        /// them filled and throws with the validation message added.
        /// </summary>
        public void ReadAndValidateSchema(string schemaFilePath)
            {
            ISchemaReader isr = (ISchemaReader) this;
            try
                {
                isr.Clear();
                isr.ReadSchema(schemaFilePath);
                string validationErrorMsg;
                if (!isr.ValidateSchema(out validationErrorMsg))
                    {
                    throw new Exception("Error validating the schema file: " + validationErrorMsg);
                    }
                }
            finally
                {
                isr.Close();
                }
            }

        /// <summary>
        /// Copies the schema into the AcqData folder as IMSFrame.xsd, overwriting any file already
        /// there.
        /// </summary>
        public void CopySchema(string srcSchemaPath)
            {
            // copy the schema to the specified .d folder
            string destSchemaPath = Path.Combine(m_acqDataPath, "IMSFrame.xsd");
            // This is an exact string comparison, so the copy is skipped only when the source path
            // is spelled exactly like the combined target path.
            if (destSchemaPath == srcSchemaPath)
                {
                return;
                }
            File.Copy(srcSchemaPath, destSchemaPath, true);
            }

        /// <summary>
        /// Splits the version on dots and parses the first two parts separately, leaving 0 for any
        /// part that does not parse. For example, "2.1" gives 2 and 1, " 1 " gives 1 and 0, "x.3"
        /// gives 0 and 3, and "2.1.5" gives 2 and 1.
        /// </summary>
        private void ParseSchemaVersion(string versionStr, out int version, out int subVersion)
            {
            version = 0;
            subVersion = 0;
            if (string.IsNullOrWhiteSpace(versionStr))
                {
                return;
                }
            versionStr = versionStr.Trim();
            string[] parts = versionStr.Split(new Char[] { '.' });
            if (parts.Length < 1)
                {
                return;
                }
            int parsedVersion;
            int parsedSubVersion;
            if (System.Int32.TryParse(parts[0], out parsedVersion))
                {
                version = parsedVersion;
                }
            if (parts.Length >= 2 && Int32.TryParse(parts[1], out parsedSubVersion))
                {
                subVersion = parsedSubVersion;
                }
            }

        /// <summary>
        /// Walks the schema's top-level items in document order. Numbering therefore follows the
        /// order in which the schema declares things.
        /// </summary>
        private void DoReadSchema(XmlSchema schema)
            {
            try
                {
                IImsFrameXsdData ioHelper = this;
                // The counter restarts so each read numbers fields from 1.
                m_FieldCount = 0;
                foreach (object item in schema.Items)
                    {
                    if (item is XmlSchemaComplexType)
                        {
                        // add the complex element because its easier to find that particular field once it has been added
                        // to m_orderInfoDict
                        XmlSchemaComplexType complexType = (item as XmlSchemaComplexType);
                        // The complex type takes its number before its children and is stored with
                        // type Undef. Validation requires FrameRecordStart to be number 1, so
                        // FrameRecordType must be the first top-level item.
                        AddField(++m_FieldCount, complexType.Name, XmlTypeCode.None);

                        // add the elements enclosed in the complex element
                        base.ReadXmlSchemaComplexType(complexType.Name, complexType);

                        // if we are reading the 'FrameRecordType' set the HasValues flag for 'FrameRecordStart' because
                        // all the elements in the 'FrameRecordType' are required so if we're reading the 'FrameRecordType' 
                        // element we can just set this manually.  We need to be careful on the validation step though 
                        // because that does look for the 'FrameRecordStart' to validate data files
                        if (complexType.Name == "FrameRecordType")
                            {
                            // Only the record start is flagged here. Other fields keep HasValues
                            // false until a caller sets them.
                            ioHelper.SetHasValues(ImsFrameField.FrameRecordStart, true);
                            }
                        }
                    else if (item is XmlSchemaElement)
                        {
                        // A top-level element is passed on with a null parent name.
                        ReadXmlSchemaElement(null, (item as XmlSchemaElement));
                        }
                    else
                        {
                        // Other top-level items, such as a simple type or attribute declaration,
                        // are written to the console and then raise NotImplementedException, which
                        // ends the read.
                        string msg = BaseUtilities.GetResourceString(FAResourceKeys.NOT_IMPLEMENTED, true);
                        System.Console.WriteLine(String.Format(CultureInfo.CurrentUICulture, msg, Convert.ToString(item, CultureInfo.CurrentUICulture)));
                        throw new NotImplementedException(Convert.ToString(item, CultureInfo.CurrentUICulture));
                        }
                    }
                }
            catch
                {
                throw;
                }
            }

        /// <summary>
        /// Resolves the field and value type from the name and XML type, then records the entry.
        /// Unknown names are accepted for the supported numeric types only.
        /// </summary>
        private void AddField(int fieldNum, string fieldName, XmlTypeCode xmlType)
            {
            bool isUnknownField;
            ImsFrameField field = FieldFromName(fieldName, xmlType, out isUnknownField);
            DataFileValueDataType fieldValType = TypeFromXmlType(xmlType);
            // A repeated field number is rejected, and so is a repeated known field. Unknown
            // fields may appear more than once.
            if (m_orderInfoDict.ContainsKey(fieldNum) || (!isUnknownField && m_fieldInfoDict.ContainsKey(field)))
                {
                throw new System.Exception("ImsFrameSchemaReader already has an entry with this field number or field");
                }
            if (!isUnknownField && m_fieldInfoDict.ContainsKey(field))
                {
                throw new System.Exception("ImsFrameSchemaReader already has entry with this field");
                }
            FrameFieldInfo info = new FrameFieldInfo(fieldNum, fieldName, field, fieldValType);
            // Every entry goes into the order dictionary, so Field(n) can still resolve repeated
            // unknown fields.
            m_orderInfoDict.Add(fieldNum, info);        // order information

            // add unknown fields to the field dictionary at their field ordinal so they don't overwrite
            // known fields of the same type.  Not allowing this would result in a corrupt schema file 
            // with loss of all but one field of each type we don't know about.
            if (!m_fieldInfoDict.ContainsKey(field))
                {
                // For example, two unknown xs:int elements numbered 5 and 7 both get order
                // entries, but only the one numbered 5 is stored under UnknownInt.
                // FieldNumber(UnknownInt) then returns 5.
                m_fieldInfoDict.Add(field, info);           // metadata information
                }
            }

        /// <summary>
        /// Throws on the first rule that is broken, and ValidateSchema turns that exception into
        /// its message.
        /// </summary>
        private void ValidateSchemaValues()
            {
            // Shown in messages, for example "(1.0)".
            string verStr = string.Format("({0}.{1})", m_schemaVersion, m_schemaSubVersion);
            // Unknown typed fields are allowed from major version 2 on.
            bool valTypeFields = m_schemaVersion >= 2;
            IImsFrameXsdData isio = this;
            // The record start must exist and hold number 1, meaning FrameRecordType must come
            // first.
            if (!isio.ContainsKey(ImsFrameField.FrameRecordStart) ||
                isio.FieldNumber(ImsFrameField.FrameRecordStart) != 1)
                {
                throw new System.Exception("Did not find frameRecordStart");
                }

            // these fields must exist and have a certain value type
            ValidateField(m_schemaVersion, ImsFrameField.FrameId, true, DataFileValueDataType.Int16);
            ValidateField(m_schemaVersion, ImsFrameField.FrameMethodId, true, DataFileValueDataType.Int16);
            ValidateField(m_schemaVersion, ImsFrameField.TimeSegmentId, true, DataFileValueDataType.Int16);
            ValidateField(m_schemaVersion, ImsFrameField.FirstNonzeroDriftBin, true, DataFileValueDataType.Int16);
            ValidateField(m_schemaVersion, ImsFrameField.FrameBaseAbund, true, DataFileValueDataType.Double);
            ValidateField(m_schemaVersion, ImsFrameField.FrameBaseDriftBin, true, DataFileValueDataType.Int16);
            ValidateField(m_schemaVersion, ImsFrameField.FrameBaseMsBin, true, DataFileValueDataType.Int32);
            ValidateField(m_schemaVersion, ImsFrameField.FrameScanTime, true, DataFileValueDataType.Double);
            ValidateField(m_schemaVersion, ImsFrameField.FrameTic, true, DataFileValueDataType.Double);
            ValidateField(m_schemaVersion, ImsFrameField.ImsPressure, true, DataFileValueDataType.Double);
            ValidateField(m_schemaVersion, ImsFrameField.ImsTemperature, true, DataFileValueDataType.Double);
            ValidateField(m_schemaVersion, ImsFrameField.LastNonzeroDriftBin, true, DataFileValueDataType.Int16);

            // these remaining fields are optional and only validated if present
            ValidateField(m_schemaVersion, ImsFrameField.ActualsOffset, false, DataFileValueDataType.Int64);
            ValidateField(m_schemaVersion, ImsFrameField.CycleNumber, false, DataFileValueDataType.Int16);
            ValidateField(m_schemaVersion, ImsFrameField.FragClass, false, DataFileValueDataType.Int16);
            ValidateField(m_schemaVersion, ImsFrameField.FragEnergy, false, DataFileValueDataType.Single);
            ValidateField(m_schemaVersion, ImsFrameField.FrameSpecAbundLimit, false, DataFileValueDataType.Double);
            ValidateField(m_schemaVersion, ImsFrameField.ImsField, false, DataFileValueDataType.Double);
            ValidateField(m_schemaVersion, ImsFrameField.ImsTrapTime, false, DataFileValueDataType.Double);
            ValidateField(m_schemaVersion, ImsFrameField.IsolationEndMz, false, DataFileValueDataType.Double);
            ValidateField(m_schemaVersion, ImsFrameField.IsolationMz, false, DataFileValueDataType.Double);
            ValidateField(m_schemaVersion, ImsFrameField.IsolationStartMz, false, DataFileValueDataType.Double);
            ValidateField(m_schemaVersion, ImsFrameField.MassCalOffset, false, DataFileValueDataType.Int64);
            ValidateField(m_schemaVersion, ImsFrameField.NumTransients, false, DataFileValueDataType.Int16);

            // ImsTrapPressure and IsolationZ are optional from version 2. Below that, having
            // either one fails validation.
            if (m_schemaVersion >= 2)
                {
                ValidateField(m_schemaVersion, ImsFrameField.ImsTrapPressure, false, DataFileValueDataType.Double);
                ValidateField(m_schemaVersion, ImsFrameField.IsolationZ, false, DataFileValueDataType.Int16);
                }
            else
                {
                // these fields are not allowed for previous schema versions
                ImsFrameField[] provisionalFields = new ImsFrameField[]
                    {
                    ImsFrameField.ImsTrapPressure, 
                    ImsFrameField.IsolationZ
                    };
                foreach(ImsFrameField fld in provisionalFields)
                    {
                    if(isio.ContainsKey(fld))
                        {
                        throw new System.Exception(
                            string.Format("ImsFrame.xsd {0} should not have the field element '{1}'", verStr, NameFromField(fld)));
                        }
                    }
                }

            // From version 2, each unknown field's stored type is checked against its Unknown*
            // kind. Below version 2, any unknown element fails validation. For example, a 1.0
            // schema with an extra xs:int element fails naming 'UnknownInt'.
            if (valTypeFields)
                {
                ValidateField(m_schemaVersion, ImsFrameField.UnknownByte, false, DataFileValueDataType.Byte);
                ValidateField(m_schemaVersion, ImsFrameField.UnknownDouble, false, DataFileValueDataType.Double);
                ValidateField(m_schemaVersion, ImsFrameField.UnknownFloat, false, DataFileValueDataType.Single);
                ValidateField(m_schemaVersion, ImsFrameField.UnknownInt, false, DataFileValueDataType.Int32);
                ValidateField(m_schemaVersion, ImsFrameField.UnknownLong, false, DataFileValueDataType.Int64);
                ValidateField(m_schemaVersion, ImsFrameField.UnknownShort, false, DataFileValueDataType.Int16);
                }
            else
                {
                ImsFrameField[] optionalFields = new ImsFrameField[]
                    {
                    ImsFrameField.UnknownByte,
                    ImsFrameField.UnknownDouble,
                    ImsFrameField.UnknownFloat,
                    ImsFrameField.UnknownInt,
                    ImsFrameField.UnknownLong,
                    ImsFrameField.UnknownShort
                    };
                foreach (ImsFrameField fld in optionalFields)
                    {
                    if (isio.ContainsKey(fld))
                        {
                        throw new System.Exception(
                            string.Format("ImsFrame.xsd {0} should not have the field element '{1}'", verStr, NameFromField(fld)));
                        }
                    }
                }
            }

        /// <summary>
        /// A present field must have exactly the given value type. An absent field throws only if
        /// it is required. For example, FrameId declared as xs:int gives Int32 rather than Int16
        /// and fails with "requires FrameId to be of type xs:short".
        /// </summary>
        private void ValidateField(int version, ImsFrameField field, bool required, DataFileValueDataType dvType)
            {
            IImsFrameXsdData isio = this;
            if (isio.ContainsKey(field))
                {
                if (isio.FieldValueType(field) != dvType)
                    {
                    throw new System.Exception(String.Format("ImsFrame.xsd (v{0}) requires {1} to be of type {2}",
                        version, NameFromField(field), XmlTypeStr(dvType)));
                    }
                }
            else if (required)
                {
                throw new System.Exception(String.Format("ImsFrame.xsd (v{0}) does not include the required field element '{1}'",
                    version, NameFromField(field)));
                }
            }

        /// <summary>
        /// A mutable record that both dictionaries share by reference, so changes made through one
        /// are seen through the other.
        /// </summary>
        private class FrameFieldInfo
            {
            public int FieldNumber;
            public string Name;
            public ImsFrameField Field;
            public DataFileValueDataType FieldValueType;
            public bool HasValues;

            public FrameFieldInfo(int fieldNum, string name, ImsFrameField field, DataFileValueDataType valtype)
                {
                Field = field;
                FieldValueType = valtype;
                // Starts false. Only SetHasValues changes it, including the call DoReadSchema
                // makes for the record start.
                HasValues = false;
                Name = name;
                FieldNumber = fieldNum;
                }
            }
        }
    }
