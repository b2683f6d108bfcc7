using System.Data;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// The data access of a data file with its devices (an IBDADataAccess that the library's caller
    /// hands in); MsDeviceInfoReader reads its device table: one row per device with Type, Name,
    /// FirmwareVersion and DriverVersion.
    /// </summary>
    internal abstract class BDADataAccess
    {
        public abstract DataTable GetDeviceTable();
    }
}
