/*
 * Reads a schema from a file path, reports its version, and validates it with an error message
 * out.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    interface ISchemaReader
    {
        void ReadSchema(string schemaFilePath);
        int SchemaVersion { get; }
        bool ValidateSchema(out string validationErrorMsg);
        void Close();
        void Clear();
    }
}
