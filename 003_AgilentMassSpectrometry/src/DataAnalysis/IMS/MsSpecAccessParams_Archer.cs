/*
 * Gives storage to the four values that MsSpecAccessParams discards: MinY, MaxY, MeasuredNoise and
 * the one-data-range delta-Y offset. Reads and writes through either interface then keep those
 * values. They start at 0 rather than NaN, so an Archer instance whose Y range was never written
 * reports 0 for both bounds.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    internal class MsSpecAccessParams_Archer : MsSpecAccessParams
    {
        // adds these properties...
        protected double      m_minY;
        protected double      m_maxY;
        protected double      m_measuredNoise;
        protected int         m_oneRangeDeltaYOffset;

        // methods...
        public MsSpecAccessParams_Archer()
            : base()
        {
            m_minY = 0;
            m_maxY = 0;
            m_measuredNoise = 0;
            m_oneRangeDeltaYOffset = 0;
        }

        /// <summary>
        /// Each override reads and writes its own field, replacing the base behaviour of returning
        /// NaN and discarding writes.
        /// </summary>
        protected override double VMaxY
        {
            get { return m_maxY; }
            set { m_maxY = value; }
        }

        protected override double VMinY
        {
            get { return m_minY; }
            set { m_minY = value; }
        }

        protected override double VMeasuredNoise
        {
            get { return m_measuredNoise; }
            set { m_measuredNoise = value; }
        }

        protected override int VOneDataRangeDeltaYOffset
        {
            get { return m_oneRangeDeltaYOffset; }
            set { m_oneRangeDeltaYOffset = value; }
        }
    }
}
