using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
	/// <summary>
	/// The scans of a data file, keyed by scan ID.
	/// </summary>
	public interface IMsScanInfoCollection : IDictionary<int, IMsScanInfo>
	{
	}
}
