namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    using System;

    /// <summary>
    /// Header information for 'scan.bin' TOF FileVersion 4, 5, and 6 files.
    /// </summary>
    internal class MsScanBinHeader : IMsScanBinHeader
    {
        /// <summary>
        /// Type of file (TofRaw)
        /// </summary>
        private FileType m_fileType;

        /// <summary>
        /// Checksum for remainder of file.
        /// </summary>
        private byte[] m_checkSum;

        /// <summary>
        /// Version of this file.
        /// </summary>
        private int m_fileVersion;

        /// <summary>
        /// Device type of original acquistion (Tof)
        /// </summary>
        private DeviceType m_deviceType;

        /// <summary>
        /// Number of spectra per scan record.
        /// </summary>
        private int m_numSpectraPerScan;

        /// <summary>
        /// Number of empty bytes following each scan record.
        /// </summary>
        private int m_scanRecordPadding;

        /// <summary>
        /// Start Byte Offeset in the File for Scan Record Data
        /// </summary>
        private int m_scanRecordOffset;

        /// <summary>
        /// Spectrum formats stored in the file.
        /// </summary>
        private IMsSpecFmtCollection m_msSpecFmts;

        /// <summary>
        /// Initializes a new instance of the MsScanBinHeader class.
        /// </summary>
        public MsScanBinHeader()
        {
            m_fileType = default(FileType);
            // The checksum is a 64-byte buffer that starts out filled with zeros.
            m_checkSum = new byte[64];
            Array.Clear(m_checkSum, 0, m_checkSum.Length);
            // A new header starts with file version 1, one spectrum per scan, no padding and an
            // offset of zero; callers set the real values.
            m_fileVersion = 1;
            m_deviceType = default(DeviceType);
            m_numSpectraPerScan = 1;
            m_scanRecordPadding = 0;
            m_scanRecordOffset = 0;
            m_msSpecFmts = new MsSpecFmtCollection();
        }

        /// <summary>
        /// Initializes a new instance of the MsScanBinHeader class as a deep copy
        /// of src.
        /// </summary>
        /// <param name="src">Source ScanBinHeader from which to copy all data.</param>
        public MsScanBinHeader(IMsScanBinHeader src)
        {
            this.m_fileType = src.FileType;
            // A null source checksum stays null in the copy and is not replaced with the 64-byte
            // buffer.
            this.m_checkSum = null;
            if (null != src.CheckSum)
            {
                // The checksum array is cloned, so changing the copy's bytes does not change the
                // source.
                this.m_checkSum = (byte[])src.CheckSum.Clone();
            }

            this.m_fileVersion = src.FileVersion;
            this.m_deviceType = src.DeviceType;
            this.m_numSpectraPerScan = src.NumSpectraPerScan;
            this.m_scanRecordOffset = src.ScanRecordOffset;
            this.m_scanRecordPadding = src.ScanRecordPadding;
            // A null source format collection stays null, and NumSpectrumFormats will then throw
            // NullReferenceException.
            this.m_msSpecFmts = null;
            if (null != src.SpectrumFormats)
            {
                this.m_msSpecFmts = new MsSpecFmtCollection(src.SpectrumFormats);
            }
        }

        /// <summary>
        /// Gets or sets the type of file.
        /// </summary>
        FileType IMsScanBinHeader.FileType
        {
            get
            {
                return this.m_fileType;
            }

            set
            {
                this.m_fileType = value;
            }
        }

        /// <summary>
        /// Gets or sets CheckSum property.
        /// </summary>
        byte[] IMsScanBinHeader.CheckSum
        {
            get
            {
                return this.m_checkSum;
            }

            set
            {
                // The array is stored as given, without a copy, so the caller and the header share
                // it.
                this.m_checkSum = value;
            }
        }

        /// <summary>
        /// Gets or sets FileVersion property.
        /// </summary>
        int IMsScanBinHeader.FileVersion
        {
            get
            {
                return this.m_fileVersion;
            }

            set
            {
                this.m_fileVersion = value;
            }
        }

        /// <summary>
        /// Gets or sets DeviceType property.
        /// </summary>
        DeviceType IMsScanBinHeader.DeviceType
        {
            get
            {
                return this.m_deviceType;
            }

            set
            {
                this.m_deviceType = value;
            }
        }

        /// <summary>
        /// Gets NumSpectrumFormats property.
        /// </summary>
        int IMsScanBinHeader.NumSpectrumFormats
        {
            // The count is read from the current format collection, so it changes whenever
            // SpectrumFormats is replaced.
            get { return m_msSpecFmts.Count; }
        }

        /// <summary>
        /// Gets or sets NumSpectraPerScan property.
        /// </summary>
        int IMsScanBinHeader.NumSpectraPerScan
        {
            get
            {
                return this.m_numSpectraPerScan;
            }

            set
            {
                this.m_numSpectraPerScan = value;
            }
        }

        /// <summary>
        /// Gets or sets ScanRecordPadding property.
        /// </summary>
        int IMsScanBinHeader.ScanRecordPadding
        {
            get
            {
                return this.m_scanRecordPadding;
            }

            set
            {
                this.m_scanRecordPadding = value;
            }
        }

        /// <summary>
        /// Gets or sets ScanRecordOffset property.
        /// </summary>
        int IMsScanBinHeader.ScanRecordOffset
        {
            get
            {
                return this.m_scanRecordOffset;
            }

            set
            {
                this.m_scanRecordOffset = value;
            }
        }

        /// <summary>
        /// Gets or sets SpectrumFormats property.
        /// </summary>
        IMsSpecFmtCollection IMsScanBinHeader.SpectrumFormats
        {
            get
            {
                return this.m_msSpecFmts;
            }

            set
            {
                this.m_msSpecFmts = value;
            }
        }

        /// <summary>
        /// Validates FileHeader; all header values are accepted.
        /// </summary>
        void IMsScanBinHeader.Validate()
        {
        }
    }
}
