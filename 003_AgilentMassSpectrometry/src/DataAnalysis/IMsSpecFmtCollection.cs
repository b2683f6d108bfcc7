using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
	/// <summary>
	/// The spectrum formats of a scans file, keyed by their ID.
	/// </summary>
	public interface IMsSpecFmtCollection : IDictionary<short, IMsSpectrumFmt>
	{
	}
}
