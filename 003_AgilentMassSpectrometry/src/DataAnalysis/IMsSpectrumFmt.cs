namespace Agilent.MassSpectrometry.DataAnalysis
{
	/// <summary>
	/// One spectrum format of the scans file header: how a spectrum is stored and the formats of
	/// the values of each of its points.
	/// </summary>
	public interface IMsSpectrumFmt
	{
		IMsSpectrumFmt Clone();

		CompressionScheme CompressionScheme { get; }

		short ID { get; }

		MSStorageMode MsStorageMode { get; }

		int NumValuesPerPoint { get; }

		/// <summary>
		/// The value format with the given ID, or the one at the given position.
		/// </summary>
		IMsValueFmt PointValueFmt(short pointFmtId);

		IMsValueFmt PointValueFmt(int fmtIdx);

		IMsValueFmt XValueFmt { get; }

		IMsValueFmt YValueFmt { get; }

		XSamplingType XSamplingType { get; }
	}
}
