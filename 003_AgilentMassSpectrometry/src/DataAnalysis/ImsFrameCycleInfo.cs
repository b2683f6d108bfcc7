/*
 * Holds, for one IMS frame cycle, a cycle number plus the frame number and spectrum index of a
 * Lownly fragmentation frame and of a High fragmentation frame, with -1 marking a value that is
 * not set. Callers fill these values through the interface setters. FirstFrameNumber,
 * LastFrameNumber and ContainsFrameNumber then derive their results from the two frame numbers
 * alone and skip any that are negative.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class ImsFrameCycleInfo : IImsFrameCycleInfo
    {
        private int m_cycleNumber;
        private int m_lownlyFrameNumber;
        private int m_lownlySpecIdx;
        private int m_highFrameNumber;
        private int m_highSpecIdx;

        /// <summary>
        /// Starts with cycle 0 and every frame number and spectrum index at -1, the sentinel that
        /// the derived members below treat as not set.
        /// </summary>
        public ImsFrameCycleInfo()
        {
            m_cycleNumber = 0;
            m_lownlyFrameNumber = -1;
            m_lownlySpecIdx = -1;
            m_highFrameNumber = -1;
            m_highSpecIdx = -1;
        }

        #region IImsFrameCycleInfo Members
        //------------------------------------------------------------------------
        int IImsFrameCycleInfo.CycleNumber
        {
            get
            {
                return m_cycleNumber;
            }
            set
            {
                m_cycleNumber = value;
            }
        }

        //------------------------------------------------------------------------
        int IImsFrameCycleInfo.LownlyFragFrameNumber
        {
            get
            {
                return m_lownlyFrameNumber;
            }
            set
            {
                m_lownlyFrameNumber = value;
            }
        }
        //------------------------------------------------------------------------
        int IImsFrameCycleInfo.LownlyFragSpecIdx
        {
            get
            {
                return m_lownlySpecIdx;
            }
            set
            {
                m_lownlySpecIdx = value;
            }
        }
        //------------------------------------------------------------------------
        int IImsFrameCycleInfo.HighFragFrameNumber
        {
            get
            {
                return m_highFrameNumber;
            }
            set
            {
                m_highFrameNumber = value;
            }
        }
        //------------------------------------------------------------------------
        int IImsFrameCycleInfo.HighFragSpecIdx
        {
            get
            {
                return m_highSpecIdx;
            }
            set
            {
                m_highSpecIdx = value;
            }
        }

        //------------------------------------------------------------------------
        int IImsFrameCycleInfo.FirstFrameNumber
        {
            get
            {
                // Returns the smaller of the frame numbers that are set: Lownly 5 and High 4 gives
                // 4, Lownly -1 and High 7 gives 7, and with both at -1 the result is -1.
                if (m_lownlyFrameNumber >= 0)
                {
                    if (m_highFrameNumber >= 0 && m_highFrameNumber < m_lownlyFrameNumber)
                    {
                        return m_highFrameNumber;
                    }
                    return m_lownlyFrameNumber;
                }
                return m_highFrameNumber;
            }
        }

        //------------------------------------------------------------------------
        int IImsFrameCycleInfo.LastFrameNumber
        {
            get
            {
                // Returns the larger of the set frame numbers: Lownly 5 and High 6 gives 6, and
                // Lownly 5 and High -1 gives 5 because -1 is never greater. With Lownly unset,
                // High is returned as it is, even when it is -1.
                if (m_lownlyFrameNumber >= 0)
                {
                    if (m_highFrameNumber > m_lownlyFrameNumber)
                    {
                        return m_highFrameNumber;
                    }
                    return m_lownlyFrameNumber;
                }
                return m_highFrameNumber;
            }

        }

        //------------------------------------------------------------------------
        bool IImsFrameCycleInfo.ContainsFrameNumber(int frameNum)
        {
            // The >= 0 tests keep unset slots from matching, so asking for -1 returns false even
            // when both frame numbers are -1.
            if (m_lownlyFrameNumber >= 0 && m_lownlyFrameNumber == frameNum)
            {
                return true;
            }
            if (m_highFrameNumber >= 0 && m_highFrameNumber == frameNum)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
