/*
 * Writable value format: ID, label, value type, file data type, scale factor and point storage
 * scheme.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
	internal interface IMsValueFmtInternal
	{
		#region Properties

		DataValueType DataValueType { get; set; }

		DataFileValueDataType FileValueDataType { get; set; }

		short ID { get; set; }

		string Label { get; set; }

		double ScaleFactor { get; set; }

		PointValueStorageScheme StorageScheme { get; set; }

		#endregion Properties
	}
}
