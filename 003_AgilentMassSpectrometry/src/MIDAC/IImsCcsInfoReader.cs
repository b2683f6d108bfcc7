/*
 * Reads CCS calibration from a data file path, then converts a drift time (dtMs) to CCS and back
 * for an ion's m/z and charge.
 */
namespace Agilent.MassSpectrometry.MIDAC
{
    public interface IImsCcsInfoReader
    {
        void Read(string dataFilePath);
        bool HasSingleFieldCcsInformation { get; }
        double DriftGasMass { get; }
        double Beta { get; }
        double TFix { get; }
        double CcsFromDriftTime(double dtMs, double ionMz, int ionZ);
        double DriftTimeFromCcs(double ccs, double ionMz, int ionZ);
    }
}
