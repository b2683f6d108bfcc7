// Stand-in for the vendor's RLZ compression library: the iterator over the int-array RLZ form.
namespace Agilent.MassSpectrometry
{
    /// <summary>
    /// The int-array RLZ form, as RlzAccumulator writes it: word 0 is 0xA0000000 | bin count,
    /// word 1 is minus the number of zero bins between firstBin and the first stored value, then
    /// each word is either a value (0 or more, one bin) or minus a run of zero bins. The values
    /// start at index valueStart (2 for this layout); the array's end is the data's end.
    /// </summary>
    public class RlzIntIterator : IRlzArrayIterator
    {
        internal const int HeaderMark = unchecked((int)0xA0000000);
        private readonly int m_valueStart;
        private readonly int m_firstBin;
        private readonly int[] m_data;
        private int m_pos;
        private int m_bin;
        private int m_lastBin;

        public RlzIntIterator(int valueStart, int firstBin, int[] data)
        {
            m_valueStart = valueStart;
            m_firstBin = firstBin;
            m_data = data;
            Reset();
        }

        public bool Next(out int bin, out int abundance)
        {
            while (m_pos < m_data.Length)
            {
                int word = m_data[m_pos++];
                if (word < 0)
                {
                    m_bin -= word;
                    continue;
                }
                bin = m_lastBin = m_bin++;
                abundance = word;
                return true;
            }
            bin = m_lastBin;
            abundance = 0;
            return false;
        }

        public void Reset()
        {
            m_pos = m_valueStart;
            m_bin = m_firstBin;
            if (m_valueStart >= 1 && m_valueStart <= m_data.Length)
            {
                m_bin -= m_data[m_valueStart - 1];
            }
            m_lastBin = m_firstBin - 1;
        }

        public int FirstBin()
        {
            return m_firstBin;
        }

        public int FullLength()
        {
            return m_data.Length == 0 ? 0 : m_data[0] & 0x0fffffff;
        }
    }
}
