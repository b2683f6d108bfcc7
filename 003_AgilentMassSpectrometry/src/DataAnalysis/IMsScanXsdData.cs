/*
 * Declares the scan header schema. It is like the frame schema but keyed by scan header fields,
 * with a read-only version, special fields that can be added, and an ordered list of complex
 * fields.
 */
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal interface IMsScanXsdData
    {
        int SchemaVersion { get; }
        void AddSpecialField(MsScanHdrField field);
        int Count { get; }
        List<MsScanHdrField> ComplexFieldsInOrder { get; }
        bool ContainsKey(MsScanHdrField field);
        MsScanHdrField Field(int fieldNum);
        int FieldNumber(MsScanHdrField field);
        DataFileValueDataType FieldValueType(MsScanHdrField field);
        string Name(MsScanHdrField field);
        bool HasValues(MsScanHdrField field);
        void SetHasValues(MsScanHdrField field, bool flag);
    }
}
