using System;
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// A class to load up a bunch of streams.
    /// We'll use it to unify loading the data analysis file and the Qqq data analysis file.
    /// </summary>
    public class FileStreamsProvider
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FileStreamsProvider()
        {
        }

        /// <summary>
        /// Constructor given parameters.
        /// </summary>
        public FileStreamsProvider(
            Stream msScanBinStream, Stream msPeakBinStream, 
            Stream msProfileBinStream, Stream contentsXmlStream,
            Stream devicesXmlStream, Stream msScanXsdStream, 
            Stream msTsXmlStream, Stream defaultMassCalXmlStream,
            Stream msMassCalBinStream, Stream msUserCalBinStream, 
            Stream msUserCalIndexBinStream)
        {
            // Each argument is stored as given, with no null check, so any stream may be null.
            // Nothing in this class opens, rewinds or disposes a stream, so the caller keeps
            // ownership and must keep each one open while it is in use.
            this.MsScanBinStream = msScanBinStream;
            this.MsPeakBinStream = msPeakBinStream;
            this.MsProfileBinStream = msProfileBinStream;

            // The four XML description streams are passed in the same order as the constructor
            // parameters. Swapping two arguments of type Stream still compiles, so check the order
            // at each call site.
            this.ContentsXmlStream = contentsXmlStream;
            this.DevicesXmlStream = devicesXmlStream;
            this.MsScanXsdStream = msScanXsdStream;
            this.MsTsXmlStream = msTsXmlStream;

            // The calibration streams are set independently of each other. Any of them may be left
            // null when the folder has no such file.
            this.DefaultMassCalXmlStream = defaultMassCalXmlStream;
            this.MsMassCalBinStream = msMassCalBinStream;
            this.MsUserCalBinStream = msUserCalBinStream;
            this.MsUserCalIndexBinStream = msUserCalIndexBinStream;
        }

        /// <summary>
        /// Obsolete file.
        /// </summary>
        public Stream MsScanBinStream { get; set; }

        /// <summary>
        /// Obsolete file.
        /// </summary>
        public Stream MsPeakBinStream { get; set; }

        /// <summary>
        /// Obsolete file.
        /// </summary>
        public Stream MsProfileBinStream { get; set; }

        /// <summary>
        /// Contents.xml file.
        /// </summary>
        public Stream ContentsXmlStream { get; set; }
        /// <summary>
        /// Devices.xml file
        /// </summary>
        public Stream DevicesXmlStream { get; set; }
        /// <summary>
        /// MSScan.xsd file.
        /// </summary>
        public Stream MsScanXsdStream { get; set; }
        /// <summary>
        /// MSTS.xml file
        /// </summary>
        public Stream MsTsXmlStream { get; set; }

        /// <summary>
        /// Returns the stream of the MSMassCal.bin file.
        /// </summary>
        public Stream MsMassCalBinStream { get; set; }
        /// <summary>
        /// Returns the stream of the default MassCalibration.xml file.
        /// </summary>
        public Stream DefaultMassCalXmlStream { get; set; }
        /// <summary>
        /// Returns the stream of the MSUserCal.bin file.
        /// i.e. used for MSD Quantitiative Analysis 2.2
        /// </summary>
        public Stream MsUserCalBinStream { get; set; }
        /// <summary>
        /// Returns the stream of the MSUserCalIndex.bin file.
        /// Used for MSD Quantitative Analysis 1.0 State file.
        /// </summary>
        public Stream MsUserCalIndexBinStream { get; set; }
    }
}
