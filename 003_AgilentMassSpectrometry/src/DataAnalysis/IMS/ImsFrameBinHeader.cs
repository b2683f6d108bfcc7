/*
 * Holds the header fields of an IMS frame binary file: a file type tag, a 64-byte checksum, a
 * version number and the byte offset where frame records begin. Callers reach these fields only
 * through the explicit IImsFrameBinHeader members. A new instance already passes Validate: it has
 * the frame file type, a zero-filled 64-byte checksum, version 1, and records that start right
 * after the 76-byte header. Validate checks only the type tag and the checksum length.
 */
using System;
using Agilent.MassSpectrometry.DataAnalysis.IMS;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    /// <summary>
    /// Class to hold IMS Frame Binary file header.
    /// </summary>
    internal class ImsFrameBinHeader : IImsFrameBinHeader
    {
        /// <summary>
        /// FileType, checksum, FileVersion and FrameRecordOffset: 4 + 64 + 4 + 4 bytes.
        /// </summary>
        internal const int HEADER_SIZE = 76;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ImsFrameBinHeader()
        {
            Init();
        }

        private void Init()
        {
            m_fileType = FileType.AGILENT_IMS_FRAME_FILE;
            m_checkSum = new byte[64];
            m_fileVersion = 1;
            // With the default offset equal to HEADER_SIZE (76), the first frame record follows
            // the header with no gap.
            m_frameRecordOffset = HEADER_SIZE;
        }

        #region IImsFrameBinHeader Members

        FileType IImsFrameBinHeader.FileType
        {
            get
            {
                return m_fileType;
            }
            set
            {
                m_fileType = value;
            }
        }

        byte[] IImsFrameBinHeader.CheckSum
        {
            get
            {
                return m_checkSum;
            }

            set
            {
                m_checkSum = value;
            }
        }


        int IImsFrameBinHeader.FileVersion
        {
            get
            {
                return m_fileVersion;
            }
            set
            {
                m_fileVersion = value;
            }
        }

        int IImsFrameBinHeader.FrameRecordOffset
        {
            get
            {
                return m_frameRecordOffset;
            }
            set
            {
                m_frameRecordOffset = value;
            }
        }

        /// <summary>
        /// FileVersion and FrameRecordOffset are not checked, so any int passes; both failures
        /// below throw a plain Exception.
        /// </summary>
        void IImsFrameBinHeader.Validate()
        {
            if (m_fileType != FileType.AGILENT_IMS_FRAME_FILE)
            {
                throw new Exception("Invalid FileType in ImsFrameBinHeader");
            }
            // If CheckSum was set to null, reading Length throws NullReferenceException before the
            // size message can be raised.
            if (m_checkSum.Length != 64)
            {
                throw new Exception("Invalid size for ImsFrameBinHeader.Checksum");
            }
            return;
        }

        #endregion

        #region ========  members  ========
        private FileType m_fileType;
        private byte[] m_checkSum;
        private int m_fileVersion;
        private int m_frameRecordOffset;
        #endregion
    }
}
