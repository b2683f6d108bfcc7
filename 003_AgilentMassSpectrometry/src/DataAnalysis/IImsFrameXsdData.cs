/*
 * Declares the frame file schema: the schema version, fields by number or name, their value types,
 * and a per-field flag recording whether values exist.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal interface IImsFrameXsdData
    {
        int SchemaVersion { get; set; }
        int Count { get; }
        bool ContainsKey(ImsFrameField field);
        ImsFrameField Field(int fieldNum);
        int FieldNumber(ImsFrameField field);
        DataFileValueDataType FieldValueType(ImsFrameField field);
        string Name(ImsFrameField field);
        bool HasValues(ImsFrameField field);
        void SetHasValues(ImsFrameField field, bool flag);
    }
}
