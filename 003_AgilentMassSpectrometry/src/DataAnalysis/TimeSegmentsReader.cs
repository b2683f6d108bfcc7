using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Reads the time segment file (MSTS.xml) that BdaMsWriteUtils.WriteTimeSegmentFile writes: the
    /// number of scans of all segments, and whether every segment has a fixed cycle length.
    /// </summary>
    internal class TimeSegmentsReader
    {
        private string m_timeSegFilePath;

        public void Init(string acqDataFolder)
        {
            m_timeSegFilePath = Path.Combine(acqDataFolder, "MSTS.xml");
        }

        /// <summary>
        /// While the acquisition runs, a segment may not have its NumOfScans yet and counts as
        /// none; once the acquisition has ended, every segment must have it.
        /// </summary>
        public long ReadTimeSegmentFile(AcqStatus acqStatus, out bool hasFixedCycleLength)
        {
            XmlDocument doc = new XmlDocument();
            using (FileStream stream = new FileStream(m_timeSegFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                doc.Load(stream);
            }
            XmlNodeList segments = doc.SelectNodes("//" + TimeSegmentConstants.TimeSegments + "/" + TimeSegmentConstants.TimeSegment);
            long numScans = 0;
            hasFixedCycleLength = segments.Count > 0;
            foreach (XmlNode segment in segments)
            {
                XmlNode scans = segment.SelectSingleNode(TimeSegmentConstants.NumOfScans);
                if (scans != null)
                {
                    numScans += long.Parse(scans.InnerText, CultureInfo.InvariantCulture);
                }
                else if (acqStatus == AcqStatus.End)
                {
                    throw new InvalidDataException(string.Format("{0}: a time segment has no {1}", m_timeSegFilePath, TimeSegmentConstants.NumOfScans));
                }
                XmlNode fixedCycle = segment.SelectSingleNode(TimeSegmentConstants.FixedCycleLength);
                hasFixedCycleLength &= fixedCycle != null && int.Parse(fixedCycle.InnerText, CultureInfo.InvariantCulture) != 0;
            }
            return numScans;
        }

        public void Close()
        {
            m_timeSegFilePath = null;
        }
    }
}
