using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// This class wraps one row of IrmTimeSegment Table.
    /// In DA code, there is no real need for a CLONE method, but it makes it
    /// easier to use/wrap this class.
    /// </summary>

    class BdaTimeSegment : IBdaTimeSegment {
        /// <summary>
        /// Fields are kept in plain form and are only checked through the interface setters, so the
        /// copy constructor can duplicate them without checks.
        /// </summary>
        private int m_TimeSegmentID;
        private double m_Starttime;
        private double m_Endtime;
        private int m_NumberOfScans;
		private bool m_FixedCycleLength;
		private double m_MsAbsPfThresh;
		private double m_MsRelPfThresh;
		private double m_MsMsAbsPfThresh;
		private double m_MsMsRelPfThresh;
        
		/// <summary>
		/// A new segment has ID 0, which the ID setter would reject, so 0 marks a row not yet given
		/// an ID. Thresholds start as NaN rather than 0 so that an unset threshold stays apart from
		/// a real zero.
		/// </summary>
		public BdaTimeSegment() { 
			m_TimeSegmentID = 0;
			m_Starttime = 0.0;
			m_Endtime = 0.0;
			m_NumberOfScans = 0;
			m_FixedCycleLength = false;
			m_MsAbsPfThresh = Double.NaN;
			m_MsRelPfThresh = Double.NaN;
			m_MsMsAbsPfThresh = Double.NaN;
			m_MsMsRelPfThresh = Double.NaN;
			
		}

        /// <summary>
        /// Every field is a value type, so copying each one gives a fully independent segment. A
        /// null src throws on its first read.
        /// </summary>
        public BdaTimeSegment(BdaTimeSegment src) {
            this.m_Endtime = src.m_Endtime;
            this.m_FixedCycleLength = src.m_FixedCycleLength;
            this.m_MsAbsPfThresh = src.m_MsAbsPfThresh;
            this.m_MsMsAbsPfThresh = src.m_MsMsAbsPfThresh;
            this.m_MsMsRelPfThresh = src.m_MsMsRelPfThresh;
            this.m_MsRelPfThresh = src.m_MsRelPfThresh;
            this.m_NumberOfScans = src.m_NumberOfScans;
            this.m_Starttime = src.m_Starttime;
            this.m_TimeSegmentID = src.m_TimeSegmentID;
        }
	

		/// <summary>
		/// The TimeSegment ID within IrmTimeSegment table
		/// </summary>
		int IBdaTimeSegment.ID { 
			get {
				return m_TimeSegmentID;
			}
			set {
                // IDs must be positive; 0 is left only to the default constructor.
                if (value <= 0) {
                    throw new ArgumentOutOfRangeException("Invalid TimeSegment ID");
                }
				m_TimeSegmentID = value;
			}
		}
		
		/// <summary>
		/// The first timestamp in the Timesegment
		/// </summary>
		double IBdaTimeSegment.StartTime {
			get {
				return m_Starttime;
			}
			set {
                // Negative times are rejected, but the start time is never compared with the end
                // time, so a segment with a start after its end is accepted.
                if (value < 0) {
                    throw new ArgumentOutOfRangeException("Invalid TimeSegment StartTime");
                }
                m_Starttime = value;			
			}
		}
		
		/// <summary>
		/// The last timestamp in the Timesegment
		/// </summary>
		double IBdaTimeSegment.EndTime { 
			get {
				return m_Endtime;
			}
			set {
                if (value < 0) {
                    throw new ArgumentOutOfRangeException("Invalid TimeSegment EndTime");
                }
                m_Endtime = value;			
			}
		}
		
		/// <summary>
		/// The number of scans in the Timesegment
		/// </summary>
		int IBdaTimeSegment.NumberOfScans{ 
			get {
				return m_NumberOfScans;
			}
			set {
                // Zero scans is allowed; only negative counts are rejected.
                if (value < 0) {
                    throw new ArgumentOutOfRangeException("Invalid TimeSegment NumberOfScans");
                }
                m_NumberOfScans = value;			
			}
		}
		
		/// <summary>
		/// True when all of the cycles in this timesegment have the same length
		/// </summary>
		bool IBdaTimeSegment.FixedCycleLength {
			get {
				return m_FixedCycleLength;
			}
			set {
				m_FixedCycleLength = value;			
			}
		}

		/// <summary>
		/// The absolute Pf threshold for MS-Only frame types, for this timesebment
		/// </summary>
		double IBdaTimeSegment.MsAbsPfThreshold{ 
			get {
				return m_MsAbsPfThresh;
			}
			// The threshold setters do no range checks, so NaN, infinities and negative values are
			// stored as given.
			set {
				m_MsAbsPfThresh = value;			
			}
		}

		/// <summary>
		/// The Rel-error Pf threshold for MS-Only frame types, for this timesebment
		/// </summary>
		double IBdaTimeSegment.MsRelPfThreshold{ 
			get {
				return m_MsRelPfThresh;
			}
			set {
				m_MsRelPfThresh = value;			
			}
		}

		/// <summary>
		/// The absolute Pf threshold for MsMs frame types, for this timesebment
		/// </summary>
		double IBdaTimeSegment.MsMsAbsPfThreshold { 
			get {
				return m_MsMsAbsPfThresh;
			}
			set {
				m_MsMsAbsPfThresh = value;			
			}
		}
		
		/// <summary>
		/// The Rel-Error Pf threshold for MsMs frame types, for this timesebment
		/// </summary>
		double IBdaTimeSegment.MsMsRelPfThreshold { 
			get {
				return m_MsMsRelPfThresh;
			}
			set {
				m_MsMsRelPfThresh = value;			
			}
		}

		/// <summary>
		/// Exposed only through the interface, so callers that hold the concrete type must cast to
		/// reach it.
		/// </summary>
		IBdaTimeSegment IBdaTimeSegment.Clone() { 
			return new BdaTimeSegment(this);
		}
        
    }
}
