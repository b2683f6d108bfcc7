/*
 * Declares the binary frame file header, with its own Validate check.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal interface IImsFrameBinHeader
    {
        FileType FileType { get; set; }

        byte[] CheckSum { get; set; }
        int FileVersion { get; set; }

        int FrameRecordOffset { get; set; }

        void Validate();
    }
}
