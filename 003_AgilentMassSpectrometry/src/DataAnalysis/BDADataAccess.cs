using System.Data;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// The data access of a data file with its devices, declared so that MsDeviceInfoReader
    /// compiles: it reads its device table (one row per device with Type, Name, FirmwareVersion and
    /// DriverVersion). Nothing derives from it yet.
    /// </summary>
    internal abstract class BDADataAccess
    {
        public abstract DataTable GetDeviceTable();
    }
}
