// Stand-in for the vendor's device configuration reader (not available): reads a data file's
// AcqData/DeviceConfigInfo.xml, a data set written as XML whose Parameter rows hold DeviceID,
// ResourceID (e.g. "TOF_1.NDR[TUNEFILE]"), Value and DisplayName.
using System.Data;
using System.IO;

namespace Agilent.MSAcquisition.SampleInfoRW
{
    public interface IDeviceConfigDataMgr
    {
        void ReadDeviceConfig(string dataFilePath);
    }

    public class DeviceConfigInformation : IDeviceConfigDataMgr
    {
        /// <summary>
        /// The Parameter table of the file last read; its DataSet holds the file's other tables.
        /// </summary>
        public DataTable DeviceConfigInfo { get; private set; }

        public void ReadDeviceConfig(string dataFilePath)
        {
            DataSet dataSet = new DataSet();
            dataSet.ReadXml(Path.Combine(dataFilePath, "AcqData", "DeviceConfigInfo.xml"));
            DeviceConfigInfo = dataSet.Tables["Parameter"];
        }
    }
}
