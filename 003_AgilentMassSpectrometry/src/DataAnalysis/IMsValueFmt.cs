namespace Agilent.MassSpectrometry.DataAnalysis
{
	/// <summary>
	/// Format of one value of a spectrum's points.
	/// </summary>
	public interface IMsValueFmt
	{
		IMsValueFmt Clone();

		DataValueType DataValueType { get; }

		DataFileValueDataType FileValueDataType { get; }

		short ID { get; }

		string Label { get; }

		double ScaleFactor { get; }

		PointValueStorageScheme StorageScheme { get; }
	}
}
