/*
 * Describes how to reach one stored spectrum: a format ID and a resolved format reference, a byte
 * count and offset, a full byte count, an m/z range and two point counts. IMsSpecAccessParams
 * gives a read-only view and IMsSpecAccessParamsInternal a writable one. Both are implemented
 * explicitly, so callers reach the values only through an interface cast. MinY, MaxY,
 * MeasuredNoise and OneDataRangeDeltaYOffset are routed through protected virtual properties. In
 * the base class these return NaN or 0 and discard writes, so only a subclass that overrides them
 * keeps those values.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    internal class MsSpecAccessParams : IMsSpecAccessParams, IMsSpecAccessParamsInternal
    {
        protected short             m_specFmtId;
        protected int               m_byteCount;
        protected long              m_byteOffset;
        protected int               m_fullByteCount;
        protected double            m_MaxMz;
        protected double            m_MinMz;
        protected int               m_pointCount;
        protected int               m_nzPointCount;
        protected IMsSpectrumFmt    m_specFmtReference;

        /// <summary>
        /// The values -1 and NaN mark fields that have not been set. Because the format ID is -1,
        /// linking in ImsScanRecordCollection skips a freshly built object until a positive ID is
        /// written.
        /// </summary>
        public MsSpecAccessParams()
        {
            m_specFmtId = -1;
            m_byteCount = -1;
            m_byteOffset = -1;
            m_fullByteCount = -1;
            m_MaxMz = double.NaN;
            m_MinMz = double.NaN;
            m_pointCount = -1;
            m_nzPointCount = -1;
            m_specFmtReference = null;
        }

        /// <summary>
        /// Copies the base fields only. The format reference is shared with the source rather than
        /// cloned, and overridden values held by a subclass are not copied.
        /// </summary>
        public MsSpecAccessParams(MsSpecAccessParams src)
        {
            m_specFmtId = src.m_specFmtId;
            m_byteCount = src.m_byteCount;
            m_byteOffset = src.m_byteOffset;
            m_fullByteCount = src.m_fullByteCount;
            m_MaxMz = src.m_MaxMz;
            m_MinMz = src.m_MinMz;
            m_pointCount = src.m_pointCount;
            m_nzPointCount = src.m_nzPointCount;
            m_specFmtReference = src.m_specFmtReference;
        }

        // methods...

        IMsSpecAccessParams IMsSpecAccessParams.Clone()
        {
            // Always builds a base MsSpecAccessParams. A clone of a subclass instance therefore
            // reports the base defaults for the four virtual-backed values: NaN for MinY, MaxY and
            // MeasuredNoise, and 0 for the offset.
            return new MsSpecAccessParams(this);
        }

        // properties used by clients...

        short                   IMsSpecAccessParams.SpecFmtId
        {
            get { return m_specFmtId; }
        }

        IMsSpectrumFmt          IMsSpecAccessParams.SpecFmtReference
        {
            get { return m_specFmtReference; }
        }

        int                     IMsSpecAccessParams.ByteCount
        {
            get { return m_byteCount; }
        }

        long                    IMsSpecAccessParams.ByteOffset
        {
            get { return m_byteOffset; }
        }

        int                     IMsSpecAccessParams.FullByteCount
        {
            get { return m_fullByteCount; }
        }

        double                  IMsSpecAccessParams.MaxMz
        {
            get { return m_MaxMz; }
        }

        double                  IMsSpecAccessParams.MinMz
        {
            get { return m_MinMz; }
        }

        int                     IMsSpecAccessParams.PointCount
        {
            get { return m_pointCount; }
        }

        int                     IMsSpecAccessParams.NzPointCount
        {
            get { return m_nzPointCount; }
        }

        /// <summary>
        /// Reads through the virtual property, so a subclass override supplies the value.
        /// </summary>
        double IMsSpecAccessParams.MaxY
        {
            get { return VMaxY; }
        }

        double IMsSpecAccessParams.MinY
        {
            get { return VMinY; }
        }

        double IMsSpecAccessParams.MeasuredNoise
        {
            get { return VMeasuredNoise; }
        }

        int IMsSpecAccessParams.OneDataRangeDeltaYOffset
        {
            get { return VOneDataRangeDeltaYOffset; }
        }

        /// <summary>
        /// The base getter returns NaN and the setter does nothing. Writes through the internal
        /// interface are lost unless a subclass overrides this property.
        /// </summary>
        protected virtual double VMaxY
        {
            get { return double.NaN; }
            set { }
        }

        protected virtual double VMinY
        {
            get { return double.NaN; }
            set { }
        }

        protected virtual double VMeasuredNoise
        {
            get { return double.NaN; }
            set { }
        }

        /// <summary>
        /// Defaults to 0 rather than NaN because the value is an int.
        /// </summary>
        protected virtual int VOneDataRangeDeltaYOffset
        {
            get { return 0; }
            set { }
        }

        // internal properties...

        short                   IMsSpecAccessParamsInternal.SpecFmtId
        {
            get { return m_specFmtId; }
            set { m_specFmtId = value; }
        }

        /// <summary>
        /// Set by ImsScanRecordCollection.LinkToSpectrumFormats to the format found under
        /// SpecFmtId. It stays null until a link happens.
        /// </summary>
        IMsSpectrumFmt IMsSpecAccessParamsInternal.SpecFmtReference
        {
            get { return m_specFmtReference; }
            set { m_specFmtReference = value; }
        }

        int IMsSpecAccessParamsInternal.ByteCount
        {
            get { return m_byteCount; }
            set { m_byteCount = value; }
        }

        long IMsSpecAccessParamsInternal.ByteOffset
        {
            get { return m_byteOffset; }
            set { m_byteOffset = value; }
        }

        int IMsSpecAccessParamsInternal.FullByteCount
        {
            get { return m_fullByteCount; }
            set { m_fullByteCount = value; }
        }

        double IMsSpecAccessParamsInternal.MaxMz
        {
            get { return m_MaxMz; }
            set { m_MaxMz = value; }
        }

        double IMsSpecAccessParamsInternal.MinMz
        {
            get { return m_MinMz; }
            set { m_MinMz = value; }
        }

        int IMsSpecAccessParamsInternal.PointCount
        {
            get { return m_pointCount; }
            set { m_pointCount = value; }
        }

        int IMsSpecAccessParamsInternal.NzPointCount
        {
            get { return m_nzPointCount; }
            set { m_nzPointCount = value; }
        }

        /// <summary>
        /// Each of these four setters writes through the virtual property, so the value is stored
        /// only when a subclass provides storage.
        /// </summary>
        double IMsSpecAccessParamsInternal.MinY
        {
            get { return VMinY;  }
            set { VMinY = value; }
        }

        double IMsSpecAccessParamsInternal.MaxY
        {
            get { return VMaxY; }
            set { VMaxY = value; }
        }

        double IMsSpecAccessParamsInternal.MeasuredNoise
        {
            get { return VMeasuredNoise;  }
            set { VMeasuredNoise = value;  }
        }

        int IMsSpecAccessParamsInternal.OneDataRangeDeltaYOffset
        {
            get { return VOneDataRangeDeltaYOffset;  }
            set { VOneDataRangeDeltaYOffset = value;  }
        }
    }
}
