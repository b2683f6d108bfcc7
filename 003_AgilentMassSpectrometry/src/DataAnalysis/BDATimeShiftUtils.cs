/*
 * Reports whether a data folder holds the time shift file in its AcqData subfolder and, on
 * request, whether that file can be read. The file name is exposed as a property so other code
 * builds the same path.
 */
using System.IO;
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public static class BDATimeShiftUtils
    {
        public static string TimeShiftFileName
        {
            get { return C_TimeShiftFileName; }
        }

        public static bool FileHasTimeShiftData(string filePath, bool testTheFile)
        {
            string shiftFileName = Path.Combine(filePath, "AcqData", TimeShiftFileName);
            if (!File.Exists(shiftFileName))
            {
                return false;
            }

            // With testTheFile set, the file is parsed by TimeShiftIO's constructor. An exception
            // or a model without parameters both count as no data, so the caller gets false rather
            // than an error.
            if (testTheFile)
            {
                try
                {
                    IBDATimeShiftIO shiftIO = new TimeShiftIO(filePath);
                    if (null == shiftIO || null == shiftIO.TimeShiftModelParameters)
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
            }

            return true;
        }

        private const string C_TimeShiftFileName = "SepTimeAlign.xml";
    }
}
