/*
 * Declares the scan file header: file type, checksum, version, device type, record layout values
 * and the spectrum format collection, with a Validate check.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal interface IMsScanBinHeader
    {
        #region Properties

        FileType FileType { get; set; }

        byte[] CheckSum { get; set; }

        int FileVersion { get; set; }

        DeviceType DeviceType { get; set; }

        /// <summary>
        /// This count is read-only, unlike the other header values.
        /// </summary>
        int NumSpectrumFormats { get; }

        int NumSpectraPerScan { get; set; }

        int ScanRecordPadding { get; set; }

        int ScanRecordOffset { get; set; }

        IMsSpecFmtCollection SpectrumFormats { get; set; }

        #endregion Properties

        #region Methods

        void Validate();

        #endregion Methods
    }
}
