using System;
using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// A user-defined type for holding all the profile and peak
    /// metadata in MS spectra for IMS data. The properties mirror
    /// their corresponding fields in the MSScan.bin/MSScanBinRecord
    /// structure. Provides IMS-specific properties.
    /// </summary>
    [Guid("5B36EF51-4FAA-4DD9-97AE-4B7FA0AD8463")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("BaseDataAccess.ImsFrameScanRec")]
    [ComVisible(true)]
    public class ImsFrameScanRec
    {
        /// <summary>
        /// Constructor for an empty record.
        /// </summary>
        public ImsFrameScanRec()
        {
            // Every field starts at -1 or NaN so that "not set" can be told apart from a real
            // zero.
            Init(); 
        }

        public ImsFrameScanRec(ImsFrameScanRec src)
        {
            // A null source throws NullReferenceException; the fields are value types, so the new
            // record shares no state with the source.
            CopyFrom(src);
        }

        internal ImsFrameScanRec(IMsScanBinRecord src)
        {
            // Built from an internal scan record; peak and profile fields stay empty when the
            // source has no parameters for them.
            CopyFrom(src);
        }

        // Scan index of this scan record.
        public int ScanId
        {
            get { return m_scanId; }
            set { m_scanId = value; }
        }

        // Index of frame to which this scan belongs.
        public short FrameId
        {
            get { return m_frameId; }
            set { m_frameId = value; }
        }

        // The m/z bin in the m/z axis array at which the tallest profile datapoint 
        // in this record's spectrum has been observed. (equals peakIndOfMax)
        public int BaseMsBin
        {
            get { return m_baseMsBin; }
            set { m_baseMsBin = value; }
        }

        // Abundance value of highest uncalibrated profile datapoint observed for
        // this spectrum.
        public int BaseAbund
        {
            get { return m_baseAbund; }
            set { m_baseAbund = value; }
        }

        // IMS drift bin index for this scan.
        public short ImsDriftBin
        {
            get { return m_driftBin; }
            set { m_driftBin = value; }
        }

        // Detector HV setting.
        public IonDetectorGain DetectorGain
        {
            get { return m_detectorGain; }
            set { m_detectorGain = value; }
        }

        // The m/z bin at which the first nonzero profile value in the spectrum is found
        public int FirstNonzeroMsBin
        {
            get { return m_firstNonzeroMsBin; }
            set { m_firstNonzeroMsBin = value; }
        }

        // The m/z bin at which the last nonzero profile value in the spectrum is found
        public int LastNonzeroMsBin
        {
            get { return m_lastNonzeroMsBin; }
            set { m_lastNonzeroMsBin = value; }
        }

        // Number of bytes in the profile data block in spectrum data file (MSScan.d)
        public int MsProfByteCount
        {
            get { return m_msProfByteCount; }
            set { m_msProfByteCount = value; }
        }

        // Offset of this spectrum's profile data block in the spectrum (MSScan.d)
        // data file.
        public long MsProfOffset
        {
            get { return m_msProfOffset; }
            set { m_msProfOffset = value; }
        }

        // Number of profile bytes when the profile block is not stored using the
        // abbreviated representation.  (MSScan.d)
        public int MsProfFullByteCount
        {
            get { return m_msProfFullByteCount; }
            set { m_msProfFullByteCount = value; }
        }

        // Total number of points in profile.
        public int MsProfPointCount
        {
            get { return m_msProfPointCount; }
            set { m_msProfPointCount = value; }
        }

        // Number of nonzero points in spectrum profile.
        public int MsProfNzPointCount
        {
            get { return m_msProfNzPointCount; }
            set { m_msProfNzPointCount = value; }
        }

        // Representation of profile numerical data: 16, 24, 32-bit ints; doubles, etc.
        public short MsProfSpecFmtId
        {
            get { return m_msProfSpecFmtId; }
            set { m_msProfSpecFmtId = value; }
        }

        // Number of bytes in the "peak" data block in spectrum data file
        public int MsPeakByteCount
        {
            get { return m_msPeakByteCount; }
            set { m_msPeakByteCount = value; }
        }

        // Offset of this spectrum's peak data block in the spectrum (MSScan.d) data file
        public long MsPeakOffset
        {
            get { return m_msPeakOffset; }
            set { m_msPeakOffset = value; }
        }

        // Total number of centroid points.
        public int MsPeakPointCount
        {
            get { return m_msPeakPointCount; }
            set { m_msPeakPointCount = value; }
        }

        // Representation of peak data: whether 2-array or packed, numerical format, etc.
        public short MsPeakSpecFmtId
        {
            get { return m_msPeakSpecFmtId; }
            set { m_msPeakSpecFmtId = value; }
        }

        // Maximum mass-to-charge ratio in the peak data.
        public double MsPeakMaxX
        {
            get { return m_msPeakMaxX; }
            set { m_msPeakMaxX = value; }
        }

        // Minimum mass-to-charge ratio in the peak data.
        public double MsPeakMinX
        {
            get { return m_msPeakMinX; }
            set { m_msPeakMinX = value; }
        }

        // Total ion chromatogram.
        public double Tic
        {
            get { return m_tic; }
            set { m_tic = value; }
        }

        // Base peak m/z: the m/z value of the most intense peak in the spectrum.
        // If this value is NaN, it should be calculated on the fly.
        public double TfsBasePeakMz
        {
            get { return m_tfsBasePeakMz; }
            set { m_tfsBasePeakMz = value; }
        }

        // Base peak abundance: the signal intensity of the most intense peak
        // in the spectrum. If NaN, it should be calculated on the fly.
        public double TfsBasePeakAbund
        {
            get { return m_tfsBasePeakAbund; }
            set { m_tfsBasePeakAbund = value; }
        }
        #region Private Members

        // Initializes so that all members are "empty"
        private void Init()
        {
            m_scanId = -1;
            m_frameId = -1;
            m_baseMsBin = -1;
            m_baseAbund = -1;
            m_driftBin = -1;
            // The detector gain has no "empty" marker; it takes the enum's default value.
            m_detectorGain = default(IonDetectorGain);
            m_firstNonzeroMsBin = -1;
            m_lastNonzeroMsBin = -1;
            m_msPeakByteCount = -1;
            m_msPeakOffset = -1;
            m_msPeakPointCount = -1;
            m_msPeakSpecFmtId = -1;
            m_msPeakMaxX = Double.NaN;
            m_msPeakMinX = Double.NaN;
            m_msProfOffset = -1;
            m_msProfByteCount = -1;
            m_msProfPointCount = -1;
            m_msProfNzPointCount = -1;
            m_msProfFullByteCount = -1;
            m_msProfSpecFmtId = -1;
            m_tic = Double.NaN;
            m_tfsBasePeakMz = Double.NaN;
            m_tfsBasePeakAbund = Double.NaN;
        }

        // Copies data from the referenced record.
        private void CopyFrom(ImsFrameScanRec src)
        {
            // Copies every field Init sets; a field added to the class must be added here and to
            // both other initializers, or copies will leave it at its type default.
            m_baseAbund = src.m_baseAbund;
            m_baseMsBin = src.m_baseMsBin;
            m_driftBin = src.m_driftBin;
            m_detectorGain = src.m_detectorGain;
            m_firstNonzeroMsBin = src.m_firstNonzeroMsBin;
            m_frameId = src.m_frameId;
            m_lastNonzeroMsBin = src.m_lastNonzeroMsBin;
            m_msPeakByteCount = src.m_msPeakByteCount;
            m_msPeakOffset = src.m_msPeakOffset;
            m_msPeakPointCount = src.m_msPeakPointCount;
            m_msPeakSpecFmtId = src.m_msPeakSpecFmtId;
            m_msPeakMaxX = src.m_msPeakMaxX;
            m_msPeakMinX = src.m_msPeakMinX;
            m_msProfByteCount = src.m_msProfByteCount;
            m_msProfFullByteCount = src.m_msProfFullByteCount;
            m_msProfOffset = src.m_msProfOffset;
            m_msProfPointCount = src.m_msProfPointCount;
            m_msProfNzPointCount = src.m_msProfNzPointCount;
            m_msProfSpecFmtId = src.m_msProfSpecFmtId;
            m_scanId = src.m_scanId;
            m_tic = src.m_tic;
            m_tfsBasePeakAbund = src.m_tfsBasePeakAbund;
            m_tfsBasePeakMz = src.m_tfsBasePeakMz;
        }

        // Copies data from the referenced MSScan.bin record.
        private void CopyFrom(IMsScanBinRecord src)
        {
            // A null source throws before anything is copied.
            m_baseAbund = src.BaseAbund;
            m_baseMsBin = src.BaseMsBin;
            m_driftBin = src.DriftBin;
            m_detectorGain = src.DetectorGain;
            m_firstNonzeroMsBin = src.FirstNzMsBin;
            m_frameId = src.FrameId;
            m_lastNonzeroMsBin = src.LastNzMsBin;

            // Initialize peak parameters
            m_msPeakByteCount = -1;
            m_msPeakOffset = -1;
            m_msPeakPointCount = -1;
            m_msPeakSpecFmtId = -1;
            m_msPeakMaxX = Double.NaN;
            m_msPeakMinX = Double.NaN;
            // A null PeakParams means the scan has no peak block; the -1 and NaN values above
            // remain.
            IMsSpecAccessParams pPeakSpecParams = src.PeakParams;
            if (pPeakSpecParams != null)
            {
                m_msPeakByteCount = pPeakSpecParams.ByteCount;
                m_msPeakOffset = pPeakSpecParams.ByteOffset;
                m_msPeakPointCount = pPeakSpecParams.PointCount;
                m_msPeakSpecFmtId = pPeakSpecParams.SpecFmtId;
                // Only the peak block carries an m/z range; there are no profile counterparts to
                // MaxMz and MinMz.
                m_msPeakMaxX = pPeakSpecParams.MaxMz;
                m_msPeakMinX = pPeakSpecParams.MinMz;
            }

            // Initialize profile parameters
            m_msProfByteCount = -1;
            m_msProfFullByteCount = -1;
            m_msProfOffset = -1;
            m_msProfPointCount = -1;
            m_msProfNzPointCount = -1;
            m_msProfSpecFmtId = -1;
            IMsSpecAccessParams pProfileSpecParams = src.ProfileParams;
            if (pProfileSpecParams != null)
            {
                m_msProfByteCount = pProfileSpecParams.ByteCount;
                // FullByteCount is the size without the abbreviated layout, so it can differ from
                // ByteCount for the same block.
                m_msProfFullByteCount = pProfileSpecParams.FullByteCount;
                m_msProfOffset = pProfileSpecParams.ByteOffset;
                m_msProfPointCount = pProfileSpecParams.PointCount;
                m_msProfNzPointCount = pProfileSpecParams.NzPointCount;
                m_msProfSpecFmtId = pProfileSpecParams.SpecFmtId;
            }

            m_scanId = src.ScanId;
            m_tic = src.Tic;
            // NaN base peak values pass through unchanged; readers are expected to compute them
            // when NaN.
            m_tfsBasePeakAbund = src.BasePeakAbundance; 
            m_tfsBasePeakMz = src.BasePeakMz; 
        }

        /// <summary>
        /// These fields are the public properties' backing store; the public properties are what
        /// COM clients see through the AutoDual class interface.
        /// </summary>
        private int m_scanId;
        private short m_frameId;
        private int m_baseMsBin;
        private int m_baseAbund;
        private IonDetectorGain m_detectorGain;
        private short m_driftBin;
        private int m_firstNonzeroMsBin;
        private int m_lastNonzeroMsBin;
        private int m_msPeakByteCount;
        private long m_msPeakOffset;
        private int m_msPeakPointCount;
        private short m_msPeakSpecFmtId;
        private double m_msPeakMaxX;
        private double m_msPeakMinX;
        private int m_msProfByteCount;
        private long m_msProfOffset;
        private int m_msProfFullByteCount;
        private int m_msProfPointCount;
        private int m_msProfNzPointCount;
        private short m_msProfSpecFmtId;
        private double m_tic;
        private double m_tfsBasePeakMz;
        private double m_tfsBasePeakAbund;
        #endregion
    }
}
