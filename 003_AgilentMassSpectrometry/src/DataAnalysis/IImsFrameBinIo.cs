/*
 * Declares reading and writing of the binary frame file. Reads fill Data, while writes take a
 * header in CreateBinFile and single records in AppendBinFileRecord.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal interface IImsFrameBinIo
    {
        void Clear();
        IImsFrameBinData ReadFile(int maxRecordsToRead);
        IImsFrameBinData Data { get; set; }

        IImsFrameXsdData CurrentSchema { get; }

        void WriteFile();

        IImsFrameXsdData ReadAndValidateSchema(string schemaFilePath);

        void CopySchema(string srcSchemaPath);
        void CreateBinFile(IImsFrameBinHeader fileHeader);
        void AppendBinFileRecord(IImsFrameBinRecord record);
        void Close();
    }
}
