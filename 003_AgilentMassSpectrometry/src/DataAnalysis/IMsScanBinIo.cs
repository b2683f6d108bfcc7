/*
 * Declares reading and writing of the binary scan file. It mirrors the frame file I/O, but has no
 * current schema property.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal interface IMsScanBinIo
    {
        void Clear();
		IMsScanBinData ReadFile(int maxRecordsToRead);
        IMsScanBinData Data { get; set; }
        
        void WriteFile();

        IMsScanXsdData ReadAndValidateSchema(string schemaFilePath);
        void CopySchema(string srcSchemaPath);
        void CreateBinFile(IMsScanBinHeader fileHeader);
        void AppendBinFileRecord(IMsScanBinRecord record);
        void Close();
    }
}
