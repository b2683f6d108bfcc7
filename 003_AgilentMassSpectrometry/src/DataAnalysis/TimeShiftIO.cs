using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.XPath;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Reads and writes the time shift model file of a data file.
    /// </summary>
	public class TimeShiftIO : IBDATimeShiftIO
	{
        /// <summary>Initializes a new instance of the <see cref="TimeShiftIO" /> class.</summary>
        /// <param name="dataFilePath">The data file path.</param>
        /// <exception cref="System.ArgumentNullException">dataFilePath must be specified</exception>
        public TimeShiftIO(string dataFilePath)
		{
            // A blank or whitespace-only path is rejected here, before any file system access.
            if (string.IsNullOrWhiteSpace(dataFilePath))
            {
                throw new ArgumentNullException("dataFilePath must be specified");
            }

            m_model = null;
            m_acqDataPath = Path.Combine(dataFilePath, "AcqData");
            // A missing data folder or missing shift file leaves the model null instead of
            // throwing; only an unreadable existing file makes construction fail.
            if (Directory.Exists(dataFilePath))
            {
                string shiftFilePath = Path.Combine(m_acqDataPath,BDATimeShiftUtils.TimeShiftFileName);
                if (File.Exists(shiftFilePath))
                {
                    // Any read failure other than a transient IOException propagates out of the
                    // constructor.
                    m_model = ReadModelFile(shiftFilePath);
                }
            }
		}

        /// <summary>
        /// Gets the TimeShift model.
        /// </summary>
        /// <returns>ITimeShiftModel.</returns>
        ITimeShiftModel IBDATimeShiftIO.TimeShiftModel
        {
            get 
            { 
                return m_model; 
            }
            set
            {
                m_model = value;
            }
        }

        /// <summary>
        /// Gets the TimeShift model parameters.
        /// </summary>
        /// <returns>ITimeShiftModelParameters.</returns>
        ITimeShiftModelParameters IBDATimeShiftIO.TimeShiftModelParameters
        {
            get 
            { 
                // Callers use a null result to tell that no model was loaded or assigned.
                if (null == m_model) 
                {
                    return null;
                }
                return m_model.ModelParameters; 
            }
        }

        /// <summary>
        /// Writes the time shift model.
        /// </summary>
        void IBDATimeShiftIO.WriteTimeShiftXmlFile()
        {
            if (!Directory.Exists(m_acqDataPath))
            {
                throw new Exception("Can't write; AcqData folder doesn't exist");
            }
            string shiftFilePath = Path.Combine(m_acqDataPath, BDATimeShiftUtils.TimeShiftFileName);

            // If there is an existing TimeShift.xml file, backup it up
            bool backedup = false;
            try
            {
                if (File.Exists(shiftFilePath)) 
                {
                    try
                    {
                        BackupExistingFiles();
                        backedup = true;
                    }
                    catch (System.Exception)
                    {
                        backedup = false;
                    }

                    // Rechecked because a successful backup moves the file away, leaving nothing
                    // to delete.
                    if (File.Exists(shiftFilePath))
                    {
                        File.Delete(shiftFilePath);
                    }
               }
            }
            catch (System.Exception)
            {
            }

            bool success = false;
            FileStream fs = null;
            try 
			{ 
				// FileMode.Create truncates any file still present, so the write proceeds even if
				// the earlier delete failed.
				fs = new FileStream(shiftFilePath, FileMode.Create, FileAccess.Write, FileShare.None);
                if (null != fs)
                {
                    // Throws when no model is set; the catch below then removes the partly created
                    // file, so a failed write leaves no shift file at all.
                    WriteModelStream(fs); 
                    fs.Flush();
                    fs.Close();
                    success = true;
                }
			} 
			catch (System.Exception) 
			{
                if (null != fs)
                {
                    fs.Close();
                }
                // A failed write deletes the output so readers never see a truncated XML file;
                // the error is then passed on to the caller.
                if (File.Exists(shiftFilePath))
                {
                    File.Delete(shiftFilePath);
                }
                throw;
			}

            return;
        }

        /// <summary>
        /// Remove all TimeShift XML files, both the most recent set and any backed up files.
        /// </summary>
        void IBDATimeShiftIO.RemoveAll() 
        {
            // The bracket pattern matches only numbered backups such as SepTimeAlign[2].xml, not
            // the current file, which is removed separately below.
            string shiftBackupPattern = Path.GetFileNameWithoutExtension(BDATimeShiftUtils.TimeShiftFileName) + "[*].xml"; 
            string[] shiftBackupFiles = Directory.GetFiles(m_acqDataPath, shiftBackupPattern, SearchOption.TopDirectoryOnly);
            foreach (string filePath in shiftBackupFiles) 
            {
                // Clearing attributes first lets File.Delete succeed on read-only files.
                File.SetAttributes(filePath,FileAttributes.Normal);    // remove ReadOnly attrib if present
                File.Delete(filePath);
            }

            string tsPath = Path.Combine(m_acqDataPath, BDATimeShiftUtils.TimeShiftFileName);
            if (File.Exists(tsPath)) 
            {
                File.SetAttributes(tsPath,FileAttributes.Normal);    // remove ReadOnly attrib if present
                File.Delete(tsPath);
            }
        }

        /// <summary>
        /// Remove current TimeShift XML file. 
        /// </summary>
        void IBDATimeShiftIO.RemoveCurrent()
        {
            string tsPath = Path.Combine(m_acqDataPath, BDATimeShiftUtils.TimeShiftFileName);
            if (File.Exists(tsPath))
            {
                File.SetAttributes(tsPath, FileAttributes.Normal);    // remove ReadOnly attrib if present
                File.Delete(tsPath);
            }
        }

        /// <summary>
        /// Comparison of instances is not supported.
        /// </summary>
        /// <param name="other">the other instance to compare with this instance</param>
        /// <returns>Never returns.</returns>
        bool IBDATimeShiftIO.Equals(IBDATimeShiftIO other)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads an ITimeShiftModel from a specified file.
        /// </summary>
        /// <param name="shiftFilePath">File path and name of file to read</param>
        /// <returns></returns>
        /// <exception cref="Exception">Various exceptions are thrown.</exception>
        private ITimeShiftModel ReadModelFile(string shiftFilePath)
        {
            int iRetry = 0;
            int waitTime = 1000;
            int retryLimit = 3;
            ITimeShiftModel readModel = null;
            FileStream fileStream = null;
            // Up to three attempts, one second apart, so an unreadable file delays the caller by
            // about three seconds before the final exception.
            for (; iRetry < retryLimit; iRetry++)
            {
                try
                {
                    fileStream = new FileStream(shiftFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                    readModel = ReadModelStream(fileStream);
                    if (null != readModel)
                    {
                        break;
                    }
                }
                catch (IOException ioEx)
                {
                    string msg = ioEx.Message;
                    // ignore IOException for retry
                }
                catch (System.Exception ex) 
                {
                    string msg = ex.Message;
                    throw;
                }
                finally
                {
                    if (null != fileStream)
                    {
                        fileStream.Close();
                        fileStream = null;
                    }
                }
                // try to wait and then retry, certain IOExceptions due to the file being used I think
                Thread.Sleep(waitTime);
            }

            if (null == readModel)
            {
                throw new Exception(string.Format("Failed to read '{0}' in {1} tries", shiftFilePath, retryLimit));
            }

            Debug.Assert(readModel != null);
 

            return readModel;
        }

        /// <summary>
        /// Reads an ITimeShiftModel from a FileStream.
        /// </summary>
        /// <param name="fileStream">Input file stream</param>
        /// <returns></returns>
        /// <exception cref="Exception">Various exceptions are thrown.</exception>
        private ITimeShiftModel ReadModelStream(FileStream fileStream)
        {
            // Default polynomial model returned when the file's model type is Unknown.
            ITimeShiftModelParameters requestParms = new TimeShiftModelParameters();
            requestParms.ModelType = TimeShiftModelType.Polynomial;
            ITimeShiftModel readModel = TimeShiftModelCreator.CreateModel(requestParms);

            //Read file
            XmlReader reader = XmlReader.Create(fileStream);
            XPathDocument doc = new XPathDocument(reader);

            XPathNavigator nav = doc.CreateNavigator();

            string xpath = "//Contents";
            XPathNodeIterator it = nav.Select(xpath);

            TimeShiftModelType modelType = TimeShiftModelType.Unknown;
            double minimumTimeShift = Double.NaN;
            double maximumTimeShift = Double.NaN;
            IList<double> coefficients = null;
            int coefficientCount = 0;

            double fileVersion = 0.0;
            string resultMessage = string.Empty;

            if (it.MoveNext())
            {

                XPathNavigator contentsNode = it.Current;

                // A missing element gives a null node and a NullReferenceException, which
                // ReadModelFile rethrows without retrying.
                XPathNavigator currentNode = contentsNode.SelectSingleNode("Version");
                fileVersion = currentNode.ValueAsDouble;
                // so far there's only v1.0, so no checks are being done here.

                currentNode = contentsNode.SelectSingleNode("ModelType");
                // The stored integer is narrowed through byte before the enum cast, so values
                // above 255 wrap around.
                modelType = (TimeShiftModelType)((byte)currentNode.ValueAsInt);

                currentNode = contentsNode.SelectSingleNode("ModelRangeMin");
                minimumTimeShift = currentNode.ValueAsDouble;

                currentNode = contentsNode.SelectSingleNode("ModelRangeMax");
                maximumTimeShift = currentNode.ValueAsDouble;

                currentNode = contentsNode.SelectSingleNode("Coefficients");
                string nString = currentNode.GetAttribute("n", String.Empty);
                // The "n" attribute is required; a missing or non-integer value fails the read.
                if (!Int32.TryParse(nString, out coefficientCount))
                {
                    throw new Exception("Bad value for number of coefficients");
                }

                if (coefficientCount > 0)
                {
                    double[] coefArray = new double[coefficientCount];
                    int k;
                    // Slots without a matching C_k element stay NaN rather than zero, so gaps
                    // remain detectable.
                    for (k = 0; k < coefficientCount; k++) coefArray[k] = Double.NaN;
                    XPathNodeIterator coefficientIterator = currentNode.SelectChildren(XPathNodeType.Element);
                    while (coefficientIterator.MoveNext())
                    {
                        string cName = coefficientIterator.Current.Name;

                        // Only children named C_<index> are used; other elements are ignored, and
                        // a non-numeric suffix makes Convert.ToInt32 throw.
                        if (cName.IndexOf(C_CoefficientName) == 0)
                        {
                            cName = cName.Substring(C_CoefficientName.Length);
                            int index = Convert.ToInt32(cName);
                            // An index must fall in [0, n); for n = 3 only C_0, C_1 and C_2 are
                            // accepted.
                            if ((index < 0) || (index >= coefficientCount))
                            {
                                throw new Exception("Coefficient index in name is out of range");
                            }
                            coefArray[index] = coefficientIterator.Current.ValueAsDouble;
                        }
                    }
                    coefficients = new List<double>(coefArray);
                }
            }
            else
            {
                throw new Exception("Invalid AcqTimeShift.xml file contents");
            }

            if (modelType != TimeShiftModelType.Unknown)
            {
                ITimeShiftModelParameters modelParms = new TimeShiftModelParameters();
                modelParms.ModelType = modelType;
                // The range is set only when both bounds were read; otherwise the parameters keep
                // their default range.
                if (!double.IsNaN(minimumTimeShift) && !double.IsNaN(maximumTimeShift))
                {
                    modelParms.SetModeledTimeRange(minimumTimeShift, maximumTimeShift);
                }
                modelParms.Coefficients = coefficients;
                try
                {
                    ITimeShiftModel curModel = TimeShiftModelCreator.CreateModel(modelParms);
                    readModel = curModel;
                }
                catch (Exception ex)
                {
                    throw new Exception("Can't create TimeShiftModel - " + ex.Message, ex);
                }
            }

            Debug.Assert(readModel != null);
            return readModel;
        }

        /// <summary>
        /// Writes the model to the specified FileStream.
        /// </summary>
        /// <param name="fileStream">The file stream.</param>
        /// <exception cref="System.Exception">
        /// Can't write AcqTimeShift - no model or parameters exists
        /// </exception>
        private void WriteModelStream(FileStream fileStream)
        {
            // The write needs both a model and its parameters.
            if (null == m_model || null == m_model.ModelParameters)
            {
                throw new Exception("Can't write AcqTimeShift - no model or parameters exists");
            }

            ITimeShiftModelParameters modelParms = m_model.ModelParameters;

            XmlWriter writer = null;
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.IndentChars = "    ";
                settings.Indent = true;
                writer = XmlWriter.Create(fileStream, settings);

                writer.WriteStartElement("Contents");

                // The reader accepts any version number, so a format change would need checks
                // added to ReadModelStream.
                writer.WriteElementString("Version", "1");

                // The enum is stored as its integer value, matching the byte cast on read.
                int modelTypeInt = Convert.ToInt32(m_model.ModelParameters.ModelType, CultureInfo.InvariantCulture);
                string modelTypeString = modelTypeInt.ToString(CultureInfo.InvariantCulture);
                writer.WriteComment("ModelType 0 - Unknown / 1- Polynomial / 2 - CE_Specific");
                writer.WriteElementString("ModelType", modelTypeString);

                double minTimeShift;
                double maxTimeShift;
                modelParms.GetModeledTimeRange(out minTimeShift, out maxTimeShift);

                // Round-trip "R" format with invariant culture lets doubles read back bit-for-bit
                // regardless of the machine's locale.
                modelTypeString = minTimeShift.ToString("R", CultureInfo.InvariantCulture);
                writer.WriteComment("Minimum of the modeled time range, minutes");
                writer.WriteElementString("ModelRangeMin", modelTypeString);

                modelTypeString = maxTimeShift.ToString("R", CultureInfo.InvariantCulture);
                writer.WriteComment("Maximum of the modeled time range, minutes");
                writer.WriteElementString("ModelRangeMax", modelTypeString);

                IList<double> coefficients = modelParms.Coefficients;
                writer.WriteComment("Model Coefficients");
                writer.WriteStartElement("Coefficients");
                // The count written must equal the number of C_ elements, since the reader sizes
                // its array from it and rejects indexes outside it.
                writer.WriteAttributeString("n", coefficients.Count.ToString());
                int i;
                string elementName;
                for (i = 0; i < coefficients.Count; i++)
                {
                    // The prefix must match C_CoefficientName, which the reader strips to recover
                    // the index.
                    elementName = C_CoefficientName + i.ToString();
                    modelTypeString = coefficients[i].ToString("R", CultureInfo.InvariantCulture);
                    writer.WriteElementString(elementName, modelTypeString);
                }
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
            finally
            {
                if (writer != null)
                {
                    // Flushed but not closed, so the caller's stream stays open; the caller closes
                    // it.
                    writer.Flush();
                }
                writer = null;
            }
        }

        private void BackupExistingFiles()
        {
            if (!Directory.Exists(m_acqDataPath))
            {
                return;
            }

            // Unlike RemoveAll this pattern also matches the unnumbered current file, which is
            // given number 0 below.
            string shiftBackupPattern = Path.GetFileNameWithoutExtension(BDATimeShiftUtils.TimeShiftFileName) + "*.xml";
            string[] shiftBackupFiles = Directory.GetFiles(m_acqDataPath, shiftBackupPattern, SearchOption.TopDirectoryOnly);
            if (shiftBackupFiles.Length == 0)
            {
                return;
            }

            //  Here are the backup file names:
            //  SepTimeAlign.xml
            //  SepTimeAlign[1].xml
            //  SepTimeAlign[2].xml
            //  SepTimeAlign[3].xml
            //  SepTimeAlign[n].xml  where the lowest n value is the most recently saved
            //  We need to move each existing file down to the next higher file number.
            //  Since we just checked a file by that name exists, that file number can never get to be number zero.

            List<int> backupFileNumbers = new List<int>();
            foreach (string fPath in shiftBackupFiles)
            {
                string fileName = Path.GetFileNameWithoutExtension(fPath);
                int iStart = fileName.IndexOf("[");
                if (iStart < 0)
                {
                    backupFileNumbers.Add(0);
                }
                else
                {
                    int iEnd = fileName.IndexOf("]");
                    // Names with "[" but no following "]" are skipped entirely.
                    if (iEnd > iStart)
                    {
                        string nStr = fileName.Substring(iStart + 1, (iEnd - iStart - 1));
                        int n;
                        if (Int32.TryParse(nStr, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
                        {
                            backupFileNumbers.Add(n);
                        }
                    }
                }
            }


            // if there are no numbers, nothing to do. This should never be the case though.
            if (backupFileNumbers.Count <= 0) return;

            // After sorting, index 0 is the current file only if it exists; otherwise the method
            // returns without moving anything.
            backupFileNumbers.Sort();

            // if the zero index is not available, nothing to do.
            if (backupFileNumbers[0] != 0) return;

            // rename each file one index number higher. start at the top, and repeat down to number 1.

            try
            {
                // Each existing backup moves from its own number to the next; working from the
                // highest number down means each target name is already free. With backups [1] and
                // [2], [2] becomes [3] and then [1] becomes [2].
                for (int k = backupFileNumbers.Count - 1; k > 0; k--)
                {
                    int n = backupFileNumbers[k];
                    string moveFileNameOld = string.Format("{0}[{1}].xml", Path.GetFileNameWithoutExtension(BDATimeShiftUtils.TimeShiftFileName), n);
                    string moveFileNameNew = string.Format("{0}[{1}].xml", Path.GetFileNameWithoutExtension(BDATimeShiftUtils.TimeShiftFileName), n + 1);

                    string oldPath = Path.Combine(m_acqDataPath, moveFileNameOld);
                    string newPath = Path.Combine(m_acqDataPath, moveFileNameNew);
                    if (n <= 0 || !File.Exists(oldPath))
                    {
                        continue;
                    }
                    File.Move(oldPath, newPath);
                }
            }
            catch (System.Exception)
            {
                // we can ignore the exception if one of the files can't be moved
            }

            // now, we have to give the last file number a name.

            try 
            {
                string moveFileNameOld = Path.Combine(m_acqDataPath, BDATimeShiftUtils.TimeShiftFileName);
                string moveFileNameNew = string.Format("{0}[1].xml", Path.GetFileNameWithoutExtension(BDATimeShiftUtils.TimeShiftFileName));
                string newPath = Path.Combine(m_acqDataPath, moveFileNameNew);
                // Runs after the shift so that [1] is free; failure here throws, so
                // WriteTimeShiftXmlFile treats the backup as failed.
                File.Move(moveFileNameOld, newPath);
            }
            catch 
            {
                throw new Exception("Failed to move file to backup in " + m_acqDataPath);
            }
        }
 
        private const string C_CoefficientName = "C_";

        private ITimeShiftModel m_model;
	    private string m_acqDataPath;
	}
}
