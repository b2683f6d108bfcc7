/*
 * Holds the header values of one IMS scan, as filled in by ImsMsScanReader. Values are written
 * through the write-only ...Value properties and read back only through the explicit
 * IImsScanRecord members, so a reader needs an IImsScanRecord reference. Fields a file does not
 * supply keep the markers set by the default constructor.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    /// <summary>
    /// ImsScanRecord class - holds info for each spectrum for an ims scan
    /// </summary>
    internal class ImsScanRecord : IImsScanRecord
    {
        #region Private members
        private int m_scanId;
        private short m_frameId;
        private int m_baseAbund;
        private int m_baseMsBin;
        private IonDetectorGain m_detectorGain;
        private short m_driftBin; 
        private int m_firstNzMsBin;
        private int m_lastNzMsBin;
        private IMsSpecAccessParams m_peakParams;
        private IMsSpecAccessParams m_profParams;
        private double m_tic;
        private double m_tfsBaseAbund;
        private double m_tfsBaseMz;
        /// <summary>
        /// ReadAndValidateData does not assign this, so records built there hold null here until
        /// FrameValue is set.
        /// </summary>
        private IImsFrameRecord m_frame;

        #endregion

        #region Public methods

        /// <summary>
        /// Constructor. Clears values.
        /// </summary>
        public ImsScanRecord()
        {
            // -1 for the integer fields and NaN for the doubles mark values not read from the
            // file. DetectorGain has no such marker and starts at x1, so an unread gain cannot be
            // told apart from a real x1.
            m_scanId = -1;
            m_frameId = -1;
            m_baseAbund = -1;
            m_baseMsBin = -1;
            m_detectorGain = IonDetectorGain.x1;
            m_driftBin = -1;
            m_firstNzMsBin = -1;
            m_lastNzMsBin = -1;
            m_peakParams = null;
            m_profParams = null;
            m_tic = double.NaN;
            m_tfsBaseAbund = double.NaN;
            m_tfsBaseMz = double.NaN;
            m_frame = null;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="src"></param>
        public ImsScanRecord(ImsScanRecord src)
        {
            m_scanId = src.m_scanId;
            m_frameId = src.m_frameId;
            m_baseAbund = src.m_baseAbund;
            m_baseMsBin = src.m_baseMsBin;
            m_detectorGain = src.m_detectorGain;
            m_driftBin = src.m_driftBin;
            m_firstNzMsBin = src.m_firstNzMsBin;
            m_lastNzMsBin = src.m_lastNzMsBin;
            // Each params object is replaced by its own Clone rather than taken over as the same
            // reference. A null source stays null.
            m_peakParams = null;
            if(src.m_peakParams != null) {
                m_peakParams = src.m_peakParams.Clone();
            }
            m_profParams = null;
            if( src.m_profParams != null ) {
                m_profParams = src.m_profParams.Clone();
            }
            m_tic = src.m_tic;
            m_tfsBaseAbund = src.m_tfsBaseAbund;
            m_tfsBaseMz = src.m_tfsBaseMz;
            // The frame reference is copied directly, so the source and the copy point at the same
            // frame object.
            m_frame = src.m_frame;
        }

        #endregion

        #region IImsScanRecord

        /// <summary>
        /// Returns a new record made by the copy constructor above.
        /// </summary>
        IImsScanRecord IImsScanRecord.Clone() {
            return new ImsScanRecord(this);
        }

        int IImsScanRecord.ScanId {
            get { return m_scanId; }
        }

        short IImsScanRecord.FrameID {
            get { return m_frameId; }
        }

        int IImsScanRecord.BaseAbund {
            get { return m_baseAbund; }
        }

        int IImsScanRecord.BaseMsBin {
            get { return m_baseMsBin; }
        }

        IonDetectorGain IImsScanRecord.DetectorGain {
            get { return m_detectorGain; }
        }   

        short IImsScanRecord.DriftBin {
            get { return m_driftBin; }
        }


        int IImsScanRecord.FirstNzMsBin {
            get { return m_firstNzMsBin; }
        }

        int IImsScanRecord.LastNzMsBin {
            get { return m_lastNzMsBin; }
        }   

        IMsSpecAccessParams IImsScanRecord.PeakParams {
            get { return m_peakParams; }
        }

        IMsSpecAccessParams IImsScanRecord.ProfileParams {
            get { return m_profParams; }
        }

        double IImsScanRecord.Tic {
            get { return m_tic; }
        }

        double IImsScanRecord.TfsBaseAbund {
            get { return m_tfsBaseAbund; }
        }

        double IImsScanRecord.TfsBaseMz {
            get { return m_tfsBaseMz; }
        }

        IImsFrameRecord IImsScanRecord.Frame {
            get { return m_frame; }
        }

        #endregion

        #region Internal properties - setting

        /// <summary>
        /// These write-only setters are used while a record is being filled; reading goes through
        /// the interface getters above.
        /// </summary>
        public int ScanIdValue
        {
            set { m_scanId = value; }
        }

        public short FrameIDValue
        {
            set { m_frameId = value; }
        }

        public int BaseAbundValue
        {
            set { m_baseAbund = value; }
        }

        public int BaseMsBinValue
        {
            set { m_baseMsBin = value; }
        }

        public IonDetectorGain DetectorGainValue
        {
            set { m_detectorGain = value; }
        }   

        public short DriftBinValue
        {
            set { m_driftBin = value; }
        }


        public int FirstNzMsBinValue
        {
            set { m_firstNzMsBin = value; }
        }

        public int LastNzMsBinValue
        {
            set { m_lastNzMsBin = value; }
        }
        
        public IMsSpecAccessParams PeakParamsValue
        {
            set {  m_peakParams = value; }
        }

        public IMsSpecAccessParams ProfileParamsValue
        {
            set {  m_profParams = value; }
        }

        public double TicValue
        {
            set { m_tic = value; }
        }

        public double TfsBaseAbundValue
        {
            set { m_tfsBaseAbund = value; }
        }

        public double TfsBaseMzValue
        {
            set { m_tfsBaseMz = value; }
        }

        public IImsFrameRecord FrameValue
        {
            set { m_frame = value; }
        }

        #endregion
    }
}
