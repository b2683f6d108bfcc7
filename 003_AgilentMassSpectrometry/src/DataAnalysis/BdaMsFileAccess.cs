using System;
using System.IO;
using Agilent.MassSpectrometry;
using Agilent.MassSpectrometry.DataAnalysis.IMS;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// This class contains miscelaneous file-open functions
    /// </summary>
    public static class BdaMsFileAccess
    {
        /// <summary>
        /// This function looks a file object and determines if it is an Mass Hunter data file.
        /// </summary>
        /// <param name="dataFilePath">Data file path.</param>
        /// <returns>true if data file</returns>
        public static bool FileIsAMassHunterFile(string dataFilePath)
        {
            // A null or empty path is a caller error and throws instead of returning false.
            if (string.IsNullOrEmpty(dataFilePath))
            {
                throw new ArgumentNullException();
            }

            // A path that names an existing plain file is answered with false rather than an
            // error, since a MassHunter data set is always a folder; only a path that exists as
            // neither a file nor a folder throws.
            if (Directory.Exists(dataFilePath) == false)
            {
                if (File.Exists(dataFilePath))
                {
                    return false;
                }
                else
                {
                    throw new Exception(string.Format("Data file {0} does not exist", dataFilePath));
                }
            }

            // Verify that all the necesary data files exist
            string acqDataFolder = Path.Combine(dataFilePath, "AcqData");

            // Make sure the AcqData folder exists
            if (Directory.Exists(acqDataFolder) == false)
            {
                // Each required item below is checked in turn, and the first one missing ends the
                // check with false.
                return false;
            }

            // Make sure the contents.xml file exists
            string contentsFile = Path.Combine(acqDataFolder, "Contents.xml");
            if (File.Exists(contentsFile) == false)
            {
                return false;
            }

            // Make sure the MSTS.xml file exists
            string mstsFile = Path.Combine(acqDataFolder, "MSTS.xml");
            if (File.Exists(mstsFile) == false)
            {
                return false;
            }

            // Make sure the MSScan.bin file exists
            string scanrecordBinFilePath = Path.Combine(acqDataFolder, "MSScan.bin");
            if (File.Exists(scanrecordBinFilePath) == false)
            {
                return false;
            }

            // Reaching here means the folder and all three required acquisition files were found.
            return true;
        }

        /// <summary>
        /// This function looks a file object and determines if it is an Mass Hunter IMS data file.
        /// </summary>
        /// <param name="dataFilePath">Data file path.</param>
        /// <returns>true if data file</returns>
        public static bool FileIsAMassHunterImsFile(string dataFilePath)
        {
            // The IMS check builds on the general check, so every IMS data set must also hold
            // Contents.xml, MSTS.xml and MSScan.bin.
            if (FileIsAMassHunterFile(dataFilePath) == false)
            {
                return false;
            }

            string acqDataFolder = Path.Combine(dataFilePath, "AcqData");

            // Make sure the IMSFrameMeth.xml file exists
            string imsFrameMethFilePath = Path.Combine(acqDataFolder, "IMSFrameMeth.xml");
            if (File.Exists(imsFrameMethFilePath) == false)
            {
                return false;
            }

            // Make sure the IMSFrame.xsd file exists
            string imsFrameXsdFilePath = Path.Combine(acqDataFolder, "IMSFrame.xsd");
            if (File.Exists(imsFrameXsdFilePath) == false)
            {
                return false;
            }

            // The frame data file is checked last; all three IMS files must be present, and any
            // one missing makes the answer false.
            string imsFrameBinFilePath = Path.Combine(acqDataFolder, "IMSFrame.bin");
            if (File.Exists(imsFrameBinFilePath) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets an object that is a scan accessor to retrieve the list of scans
        /// </summary>
        /// <param name="dataFilePath">Data File Path.</param>
        /// <returns>object that is a scan accessor</returns>
        [CLSCompliant(false)]
        public static IMsScanInfoAccess GetMsScanInfoAccessor(string dataFilePath)
        {
            // Validating first gives a clear message for a wrong path instead of a failure deep
            // inside the contents reader.
            if (FileIsAMassHunterFile(dataFilePath) == false)
            {
                throw new InvalidOperationException(string.Format("Can't open {0}; it is not a MassHunter data file", dataFilePath));
            }

#pragma warning disable 0618
            // The obsolete-member warning is silenced only around this constructor call and
            // restored at once, so other uses still raise it.
            var contentsReader = new ContentsXmlReader(dataFilePath);
#pragma warning restore 0618
            return new MsScanInfoAccess(contentsReader);
        }

        /// <summary>
        /// Gets an object that gives access to an opened IMS data file
        /// </summary>
        /// <param name="dataFilePath">Data File Path.</param>
        /// <returns>object that is an IMS file accessor</returns>
        public static IBdaImsFileAccess GetImsFileAccessor(string dataFilePath)
        {
            // This requires the full IMS file set, so a plain MassHunter data set without mobility
            // frames is rejected here.
            if (FileIsAMassHunterImsFile(dataFilePath) == false)
            {
                throw new InvalidOperationException(string.Format("Can't open {0}; it is not an IMS data file", dataFilePath));
            }

            // The accessor is returned already opened on the given path; the caller owns it from
            // here.
            IBdaImsFileAccess imsFileAccessor = new BdaImsFileAccess();
            imsFileAccessor.OpenFile(dataFilePath);
            return imsFileAccessor;
        }

        /// <summary>
        /// Create a ITofMassCalReader to read the DefaultMassCal.xml
        /// </summary>
        /// <param name="dataFilePath">Data File Path.</param>
        /// <returns>object that is a Tof mass cal reader</returns>
        internal static ITofMassCalReader GetTofMassCalReader(string dataFilePath)
        {
            if (FileIsAMassHunterFile(dataFilePath) == false)
            {
                throw new InvalidOperationException(string.Format("Can't open {0}; it is not a MassHunter data file", dataFilePath));
            }

            // Determine if the file has a DefaultMassCal.xml
            string tofMassCalFile = Path.Combine(dataFilePath, "AcqData", "DefaultMassCal.xml");
            // A data set without DefaultMassCal.xml is still valid; callers get null instead of an
            // exception and must check for it.
            if (File.Exists(tofMassCalFile) == false)
            {
                return null;
            }

#pragma warning disable 0618
            // A fresh contents reader is made for each call, so two calls never share reader
            // state.
            var contentsReader = new ContentsXmlReader(dataFilePath);
#pragma warning restore 0618
            return new TofMassCalReader(contentsReader);
        }

        /// <summary>
        /// Resolves the resource message, localized
        /// </summary>
        /// <param name="key">identifies the resource key.</param>
        /// <param name="localized">whether to search for localized</param>
        /// <returns>Resource string.</returns>
        internal static string ResourceKeyMsg(string key, bool localized)
        {
            // The assembly holding FAResourceKeys is used as the resource source, so keys must be
            // defined in that assembly.
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetAssembly(typeof(FAResourceKeys));
            return BaseUtilities.GetResourceStringForAssembly(assembly, key, true);
        }
    }
}
