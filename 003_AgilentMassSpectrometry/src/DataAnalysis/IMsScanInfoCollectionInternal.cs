/*
 * Maps scan IDs to scan numbers and back, and frame IDs to scan numbers.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
	internal interface IMsScanInfoCollectionInternal
	{
		#region Methods

		int ScanId(int scanNumber);

		int ScanNumber(int scanId);

		int FrameTfsScanNumber(short frameId);

		#endregion Methods
	}
}
