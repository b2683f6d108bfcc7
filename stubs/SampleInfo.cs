// Stand-in for the vendor's sample information reader (not available): reads the fields of a data
// file's AcqData/sample_info.xml, written as
// <SampleInfo><Field><Name/><DisplayName/><Value/><DataType/><Units/></Field>...</SampleInfo>.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Agilent.MSAcquisition.SampleInfoRW
{
    public interface IAgtSampleInfoReader
    {
        void GetSampleInfo(string dataFilePath, string[] fieldNames, out string[] fields, out string[] descriptions,
                           out string[] values, out int[] dataTypes, out string[] units);
    }

    public class AgtSampleInfo : IAgtSampleInfoReader
    {
        /// <summary>
        /// Every field of the file, in its order (the library's one caller passes no fieldNames); a
        /// missing element reads as an empty text (data type 0).
        /// </summary>
        public void GetSampleInfo(string dataFilePath, string[] fieldNames, out string[] fields, out string[] descriptions,
                                  out string[] values, out int[] dataTypes, out string[] units)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(dataFilePath, "AcqData", "sample_info.xml"));
            List<string>[] texts = { new List<string>(), new List<string>(), new List<string>(), new List<string>() };
            List<int> types = new List<int>();
            foreach (XmlNode field in doc.SelectNodes("/SampleInfo/Field"))
            {
                string name = Text(field, "Name");
                texts[0].Add(name);
                texts[1].Add(Text(field, "DisplayName"));
                texts[2].Add(Text(field, "Value"));
                texts[3].Add(Text(field, "Units"));
                string type = Text(field, "DataType");
                types.Add(type.Length == 0 ? 0 : int.Parse(type, CultureInfo.InvariantCulture));
            }
            fields = texts[0].ToArray();
            descriptions = texts[1].ToArray();
            values = texts[2].ToArray();
            units = texts[3].ToArray();
            dataTypes = types.ToArray();
        }

        private static string Text(XmlNode field, string name)
        {
            XmlNode node = field.SelectSingleNode(name);
            return node == null ? string.Empty : node.InnerText;
        }
    }
}
