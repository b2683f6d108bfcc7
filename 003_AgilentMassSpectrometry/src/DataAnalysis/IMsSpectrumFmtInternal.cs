/*
 * Writable spectrum format: ID, compression, storage mode, X sampling type, and value formats that
 * can be cleared and added.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
	internal interface IMsSpectrumFmtInternal
	{
		#region Properties

		CompressionScheme CompressionScheme { get; set; }
		short ID { get; set; }
		MSStorageMode MsStorageMode { get; set; }
		XSamplingType XSamplingType { get; set; }

		#endregion Properties

		#region Methods

		void AddValueFmt(IMsValueFmt fmt);
		void ClearPointFormats();

		#endregion Methods
	}
}
