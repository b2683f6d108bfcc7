using System;
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    // wrapper struct for the data describing a MSScan file header
    // contains FileType, CheckSum, FileVersion, DeviceType, NumSpectrumFormats
    // SpectrumFormats (collection of IMSSpectrumFormat), RecordsPointerOffset
    // (file offset to the data records)
    internal class MsScanFileHeader
    {

        private FileType m_fileType;                    //Type of data

        private byte[] m_checkSum;                      //include the entire data record, AcqLib and BaseDataAccess should agree on hash algorithm

        private int m_fileVersion;                      //Data file version no.

        private DeviceType m_deviceType;                //device type

        private int m_numSpectraPerScan;                //number of spectra per scan

        private int m_scanRecordPadding;

        private int m_scanRecordOffset;

        private IMsSpecFmtCollection m_msSpecFmts;      //collection of spectrum format records

        //data access ctor
        public MsScanFileHeader()
            {
            // New headers start as single-spectrum MSScan files of version 1 with an unknown
            // device.
            m_fileType = FileType.MSScan; //default filetype is MSScan
            m_checkSum = null ;
            m_fileVersion =1;
            m_deviceType = DeviceType.UnknownDevice; //default devicetype is unknown
            m_numSpectraPerScan =1 ; //default 1 spectrum
            m_scanRecordPadding = 0; //adds at least scanRecordPadding space between the scanID index keept in the footer and the dataSegment section.
            m_scanRecordOffset = 0; //adds padding between the file header and the next section to the right.
            m_msSpecFmts = new MsSpecFmtCollection();
            }

        //copy ctor
        public MsScanFileHeader(MsScanFileHeader src)
        {
                this.m_fileType = src.m_fileType;
                // The checksum is cloned so the copy does not share the byte array with the
                // source; a null checksum stays null.
                this.m_checkSum = null;
                if (null != src.m_checkSum)
                {
                    this.m_checkSum = (byte[])src.m_checkSum.Clone();
                }
                this.m_fileVersion = src.m_fileVersion;
                this.m_deviceType = src.m_deviceType;
                this.m_numSpectraPerScan = src.m_numSpectraPerScan;
                this.m_scanRecordOffset = src.m_scanRecordOffset;
                this.m_scanRecordPadding = src.m_scanRecordPadding;
                // The spectrum format collection is copied into a new instance, and a null source
                // collection stays null.
                this.m_msSpecFmts = null;
                if (null != src.m_msSpecFmts)
                {
                    this.m_msSpecFmts = new MsSpecFmtCollection(src.m_msSpecFmts);
                }
        }

        //user interface methods
        public FileType FileType
        {
            get {return m_fileType;}

            set {m_fileType = value;}
        }

        /// <summary>
        /// The setter keeps the caller's array itself, so later changes to that array show in the
        /// header.
        /// </summary>
        public byte[] CheckSum
        {
            get {return m_checkSum; }

            set {m_checkSum = value;}
        }

        public int FileVersion
        {
            get {return m_fileVersion;}

            set {m_fileVersion = value;}

        }

        public DeviceType DeviceType
        {
            get {return m_deviceType;}

            set {m_deviceType = value;}
        }

        /// <summary>
        /// This reads Count from the collection, so it needs SpectrumFormats to be non-null.
        /// </summary>
        public int NumSpectrumFormats
        {
            // availble but not settable to avoid data integrity issues
            get { return m_msSpecFmts.Count; }
        }

        public int NumSpectraPerScan
        {
            get { return m_numSpectraPerScan; }

            set { m_numSpectraPerScan = value; }
        } 

        public int ScanRecordPadding
        {
            get { return m_scanRecordPadding; }

            set { m_scanRecordPadding = value; }
        }

        public int ScanRecordOffset
        {
            get { return m_scanRecordOffset; }

            set { m_scanRecordOffset = value; }
        }
        
        /// <summary>
        /// Replacing the collection also changes NumSpectrumFormats, which has no setter of its
        /// own.
        /// </summary>
        public IMsSpecFmtCollection SpectrumFormats
        {
            get {return m_msSpecFmts;}

            set {m_msSpecFmts = value;}

        }

        public void Validate()
        {
        }
    }

}
