/*
 * Reads and writes IMS calibration XML files that hold a drift pressure correction factor (the
 * multi-field calibration) and single-field CCS coefficients TFix and Beta, with an optional drift
 * gas. Values come from three files whose paths and existence flags are inherited from the base
 * reader: an override, a file default and an instrument default. PressureFactor resolves them in
 * that order and caches the result in PressureCorrectionFactor. Every write first reads the target
 * file so that the other calibration kind survives, then rewrites the file through WriteCalFile,
 * and finally sets or clears the cached resolved values. Instrument-default writes first move the
 * old file into numbered backups. Instance state is read and changed under m_lockObj.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Agilent.MassSpectrometry.DataAnalysis;


namespace Agilent.MassSpectrometry.MIDAC
{
public class ImsCcsCalIo : ImsCcsInfoReader, IImsCcsCalIo
{
    public ImsCcsCalIo()
    {
    }

    //---------------------------------------------------------
    #region internal values, properties povided elsewheres
    private object m_lockObj = new object();
    /// <summary>
    /// Shared by all instances as the cache for EffectiveImsDriftLengthCm; NaN means the
    /// configuration file has not been consulted yet.
    /// </summary>
    private static double s_effectiveImsDriftLength = double.NaN;
    #endregion
    #region Internal methods

    //-----------------------------------------------------------------------------
    /// <summary>
    /// Write an Imslib IM Calibration file, to match the old Imslib format,
    /// or to add the new Single-Field CCS Calibration entries.
    /// </summary>
    protected void WriteCalFile(string filePath, bool asOverride, double pressureFactor,
                                double tfix, double beta, string driftGasFormula, double driftGasMass)
    {
        // Declared outside the try block so that the finally block can close whichever of the two
        // was opened.
        FileStream fs = null;
        XmlWriter xw = null;

        try
        {
            // An existing file has its read-only flag cleared and is opened with Truncate. This
            // lets it be opened for writing, and the new XML fully replaces the old content.
            FileMode outFileMode = FileMode.Create;

            if (File.Exists(filePath))
            {
                if ((File.GetAttributes(filePath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    File.SetAttributes(filePath, FileAttributes.Normal);
                }
                outFileMode = FileMode.Truncate;
            }

            fs = new FileStream(filePath, outFileMode, FileAccess.Write,
                                FileShare.None);
            if (fs == null)
            {
                throw new Exception(string.Format("Can't open file {0}", filePath));
            }

            XmlWriterSettings xmlSettings = new XmlWriterSettings();
            xmlSettings.IndentChars = "    ";
            xmlSettings.Indent = true;

            xw = XmlWriter.Create(fs, xmlSettings);
            string calPressureCorrFactorString = null;

            // The root element name marks the file as an override or a default calibration; both
            // kinds use the same child elements.
            if (asOverride)
                xw.WriteStartElement("OverrideImsCalibration");
            else
                xw.WriteStartElement("DefaultImsCalibration");

            xw.WriteElementString("FileVersion", "1");
            // A NaN argument means the element is left out. The factor is written in the
            // round-trip R format with the invariant culture, so reading it back gives the same
            // double whatever the locale.
            if (!double.IsNaN(pressureFactor))
            {
                calPressureCorrFactorString = string.Format(CultureInfo.InvariantCulture,
                    "{0:R}", pressureFactor);
                xw.WriteElementString("DriftPressureCalibration",
                    calPressureCorrFactorString);
            }

            // The single-field block is written only when both TFix and Beta are numbers. Inside
            // it the DriftGas element is optional, and its mass attribute is optional again,
            // written with six decimals. For example, TFix 0.5 with Beta NaN writes no
            // SingleFieldCcsCalibration element at all.
            if (!double.IsNaN(tfix) && !double.IsNaN(beta))
            {
                xw.WriteStartElement("SingleFieldCcsCalibration");
                if (!string.IsNullOrWhiteSpace(driftGasFormula))
                {
                    xw.WriteStartElement("DriftGas");
                    if (!double.IsNaN(driftGasMass))
                    {
                        calPressureCorrFactorString = string.Format(CultureInfo.InvariantCulture,
                            "{0:F6}", driftGasMass);
                        xw.WriteAttributeString("mass", calPressureCorrFactorString);
                    }
                    xw.WriteValue(driftGasFormula);
                    xw.WriteEndElement();
                }
                calPressureCorrFactorString = string.Format(CultureInfo.InvariantCulture,
                    "{0:R}", tfix);
                xw.WriteElementString("TFix", calPressureCorrFactorString);
                calPressureCorrFactorString = string.Format(CultureInfo.InvariantCulture,
                    "{0:R}", beta);
                xw.WriteElementString("Beta", calPressureCorrFactorString);
                xw.WriteEndElement();
            }

            // Closes the root element. The finally block then flushes and closes the writer before
            // the stream, and both are closed even if a write throws part way through.
            xw.WriteEndElement();
        }
        finally
        {
            if (xw != null)
            {
                xw.Flush();
                xw.Close();
            }
            if (fs != null)
            {
                fs.Close();
            }
        }    // end try .. finally
    }      // end routine WriteCalFile
    #endregion

    #region internal methods, required or optional in IImsCcsCalIo
    //----------------------------------------------------------
    void IImsCcsCalIo.Initialize(string filePath)
    {
        ((IImsCcsInfoReader)this).Read(filePath);  // throws if problems.
    }

    //----------------------------------------------------------
    bool IImsCcsCalIo.FileOverrideExists(ImsCcsCalType calType)
    {
        bool fileOverrideExists;
        lock (m_lockObj)
        {
            fileOverrideExists = false;
            // An override file can exist yet hold only one calibration kind, so existence alone is
            // not enough. MultiFieldCal needs a non-NaN override pressure factor; any other type
            // needs both the override TFix and Beta.
            if (ImsCalFileOverrideFileExists)
            {
                if (calType == ImsCcsCalType.MultiFieldCal)
                {
                    fileOverrideExists = !double.IsNaN(FileOverridePressureFactor);
                }
                else
                {
                    double tFix, beta, dgMass;
                    string dgFormula;
                    FileOverrideSingleFieldCcsCoefficients(out tFix, out beta, out dgFormula, out dgMass);
                    fileOverrideExists = (!double.IsNaN(tFix) && !double.IsNaN(beta));
                }
            }
            return fileOverrideExists;
        }
    }

    //----------------------------------------------------------
    bool IImsCcsCalIo.InstrumentDefaultCanBeWritten
    {
        get
        {
            bool bCanWrite;
            lock (m_lockObj)
            {
                // Writable when the instrument default file already exists or, failing that, when
                // its directory exists, so that a new file can be created there.
                if (ImsCalInstDefaultFileExists)
                {
                    bCanWrite = true;
                }
                else
                {
                    string calDir = Path.GetDirectoryName(m_instDefaultImsCalPath);
                    bCanWrite = Directory.Exists(calDir);
                }
                return bCanWrite;
            }
        }
    }

    //----------------------------------------------------------
    void IImsCcsCalIo.RemoveOverrideCalibration(ImsCcsCalType calType)
    {
        double pressureFactor, tfix, beta, dgMass;
        string dgFormula;

        lock (m_lockObj)
        {
            // leaves default cal intact.
            if (!ImsCalFileOverrideFileExists)
            {
                return;
            }
            // Reads the current override file so that the calibration kind not being removed can
            // be written back unchanged.
            ReadCalFile(m_fileOverrideImsCalPath, out pressureFactor, out tfix, out beta, out dgFormula, out dgMass);
            // Clears the stored override value and the resolved cache together. The next
            // PressureFactor read then falls back to the file default, the instrument default or
            // 1.0.
            if (calType == ImsCcsCalType.MultiFieldCal)
            {
                pressureFactor = double.NaN;
                m_fileOverridePressureFactor = double.NaN;
                PressureCorrectionFactor = double.NaN;
            }
            else
            {
                // Clears the local values, the override fields and the resolved properties in one
                // step, so that nothing still reports the removed coefficients.
                tfix = double.NaN;
                beta = double.NaN;
                dgMass = double.NaN;
                dgFormula = null;
                m_fileOverrideTFix = double.NaN;
                m_fileOverrideBeta = double.NaN;
                m_fileOverrideDGMass = double.NaN;
                m_fileOverrideDGFormula = null;
                TFix = tfix;
                Beta = beta;
                DriftGasMass = dgMass;
                DriftGasFormula = dgFormula;
            }
            // When neither kind remains, the override file is deleted and its path and flag are
            // reset; otherwise the file is rewritten with only the surviving values. For example,
            // removing MultiFieldCal from a file that also has TFix and Beta keeps the file with
            // just its SingleFieldCcsCalibration block.
            if (double.IsNaN(pressureFactor) && double.IsNaN(tfix) && double.IsNaN(beta))
            {
                File.Delete(m_fileOverrideImsCalPath);
                m_fileOverrideImsCalFileExists = false;
                m_fileOverrideImsCalPath = null;
            }
            else
            {
                WriteCalFile(m_fileOverrideImsCalPath, true, pressureFactor, tfix, beta, dgFormula, dgMass);
            }
        }
    }

    //----------------------------------------------------------
    double IImsCcsCalIo.PressureFactor
    {
        get
        {
            double retFactor;
            lock (m_lockObj)
            {
                // PressureCorrectionFactor acts as a cache in which NaN means not yet resolved.
                // Resolution takes the first non-NaN value of override, file default, instrument
                // default, and finally 1.0. For example, an override of NaN with a file default of
                // 1.02 gives 1.02 even if the instrument default is 0.98. Writers set the cache to
                // NaN to force this resolution again.
                if (double.IsNaN(PressureCorrectionFactor))
                {
                    retFactor = FileOverridePressureFactor;
                    if (double.IsNaN(retFactor))
                    {
                        retFactor = FileDefaultPressureFactor;
                    }
                    if (double.IsNaN(retFactor))
                    {
                        retFactor = InstrumentDefaultPressureFactor;
                    }
                    if (double.IsNaN(retFactor))
                    {
                        retFactor = 1.0;
                    }
                    PressureCorrectionFactor = retFactor;
                }
                retFactor = PressureCorrectionFactor;
                return retFactor;
            }

        }
    }

    //----------------------------------------------------------
    void IImsCcsCalIo.WriteFileOverridePressureFactor(double newFactor)
    {
        double pressureFactor;
        double tfix, beta, dgMass;
        string dgFormula;

        lock (m_lockObj)
        {
            // NaN is refused because WriteCalFile would leave the pressure element out; removal
            // has its own method.
            if (double.IsNaN(newFactor))
            {
                throw new InvalidOperationException("Can't write NaN to file; call RemoveOverrideCalibration instead");
            }

            // If the data file has no default calibration file, one is created with factor 1.0 and
            // no single-field block before the override is written.
            if (!ImsCalFileDefaultFileExists)
            {
                WriteCalFile(m_fileDefaultImsCalPath, false, 1.0, double.NaN, double.NaN, null, double.NaN);
            }
            // Everything starts as NaN or null and, when an override file exists, is read from it
            // so that its single-field coefficients carry into the rewritten file.
            pressureFactor = double.NaN;
            tfix = double.NaN;
            beta = double.NaN;
            dgMass = double.NaN;
            dgFormula = null;
            if (ImsCalFileOverrideFileExists)
            {
                ReadCalFile(m_fileOverrideImsCalPath, out pressureFactor, out tfix, out beta, out dgFormula, out dgMass);
            }
            WriteCalFile(m_fileOverrideImsCalPath, true, newFactor, tfix, beta, dgFormula, dgMass);
            // Updates both the stored override value and the resolved cache, so PressureFactor
            // returns newFactor at once without resolving again.
            m_fileOverridePressureFactor = newFactor;
            PressureCorrectionFactor = newFactor;
        }
    }

    //----------------------------------------------------------
    void IImsCcsCalIo.WriteInstrumentDefaultPressureFactor(double newFactor)
    {
        double pressureFactor;
        double tfix, beta, dgMass;
        string dgFormula;

        lock (m_lockObj)
        {
            // Returns without writing and without an error when neither the instrument default
            // file nor its directory exists.
            if (!((IImsCcsCalIo)this).InstrumentDefaultCanBeWritten)
            {
                return;   // nothing else we can do
            }
            pressureFactor = double.NaN;
            tfix = double.NaN;
            beta = double.NaN;
            dgMass = double.NaN;
            dgFormula = null;
            // Before an existing instrument default is replaced, its values are read for
            // carry-over, and the file itself is then moved to a numbered backup named
            // DefaultImsCal[n].xml in the same directory.
            if (ImsCalInstDefaultFileExists && File.Exists(m_instDefaultImsCalPath))
            {
                ReadCalFile(m_instDefaultImsCalPath, out pressureFactor, out tfix, out beta, out dgFormula, out dgMass);
                string baseFilename = Path.GetFileNameWithoutExtension("DefaultImsCal.xml");  // strip off the file extension before we do the wildcard match.
                string bkupWildCardFilename = string.Format("{0}[*].xml", baseFilename);
                string fullDir = Path.GetDirectoryName(m_instDefaultImsCalPath);
                DirectoryInfo dircInfo = new DirectoryInfo(fullDir);
                FileInfo[] fileArray = dircInfo.GetFiles(bkupWildCardFilename);
                List<int> archiveNumbers = new List<int>();
                Dictionary<int, string> numToFilenameTable = new Dictionary<int, string>();

                #region parse name format
                foreach (var item in fileArray)
                {
                    // Takes the text between the last '[' and the following ']' as the backup
                    // number; names whose bracket text is not an integer are ignored.
                    int subscriptIdx = item.Name.LastIndexOf('[');
                    int closeBracketIdx = item.Name.IndexOf(']', subscriptIdx);
                    string subString = item.Name.Substring(subscriptIdx + 1, closeBracketIdx - subscriptIdx - 1);
                    int intNum;
                    if (int.TryParse(subString, out intNum))
                    {
                        archiveNumbers.Add(intNum);
                        numToFilenameTable.Add(intNum, item.FullName);
                    }
                } //  end foreach (var item in fileArray)
                #endregion
                #region renumber
                // With more than four backups, the oldest are deleted until four remain, and those
                // four are renamed 1 to 4 in ascending order, so the new backup becomes number 5.
                // For example, backups 1 to 6 lose 1 and 2, backups 3 to 6 become 1 to 4, and the
                // old default moves to [5].
                archiveNumbers.Sort();
                int maxIdx = 0;
                if (archiveNumbers.Count > 4)
                {
                    // Deletes from the highest index down, so each RemoveAt leaves the entries not
                    // yet visited at their indexes.
                    for (int i = (archiveNumbers.Count - 4) - 1; i >= 0; i--)
                    {
                        int numKey2Remove = archiveNumbers[i];
                        string remFilepath = numToFilenameTable[numKey2Remove];
                        if (File.Exists(remFilepath))
                        {
                            if ((File.GetAttributes(remFilepath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                            {
                                File.SetAttributes(remFilepath, FileAttributes.Normal);
                            }
                            File.Delete(remFilepath);
                        }
                        archiveNumbers.RemoveAt(i);
                    }
                    for (int i = 0; i < archiveNumbers.Count; i++)
                    {
                        int key = archiveNumbers[i];
                        string fileToChange = numToFilenameTable[key];
                        maxIdx = i + 1;
                        string newFileName = Path.Combine(fullDir, string.Format("{0}[{1}].xml", baseFilename, maxIdx));
                        // A file that already has its target name is left where it is.
                        if (newFileName != fileToChange)
                        {
                            if ((File.GetAttributes(fileToChange) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                            {
                                File.SetAttributes(fileToChange, FileAttributes.Normal);
                            }
                            File.Move(fileToChange, newFileName);
                        }
                    }
                } // end renumber to fit the limit - allow 1 spare slot for the current one.
                else if (archiveNumbers.Count > 0)
                {
                    // With one to four backups nothing is renumbered, and the new backup takes the
                    // highest existing number plus one; for example, backups 2 and 7 give [8].
                    maxIdx = archiveNumbers[archiveNumbers.Count - 1];
                }
                // With no earlier backups maxIdx is still 0, so the first backup is named [1].
                string bkupFilename = Path.Combine(fullDir, string.Format("{0}[{1}].xml", baseFilename, maxIdx + 1));
                File.Move(m_instDefaultImsCalPath, bkupFilename);
                #endregion
            } // end if previous inst default cal file exists

            // Writes the new factor while keeping any single-field coefficients read from the old
            // default.
            WriteCalFile(m_instDefaultImsCalPath, false, newFactor, tfix, beta, dgFormula, dgMass);
            // we should save this value, because file will be overridden - pass it back.
            m_instDefaultPressureFactor = newFactor;
            PressureCorrectionFactor = double.NaN;  // ensure that PressureFactor property will re-read, looking for overrides first.
        }      // end lock obj
    }

    //----------------------------------------------------------
    void IImsCcsCalIo.WriteMultiFileOverridePressureFactor(double newFactor, string[] fullPathList)
    {

        List<string> badList = new List<string>();

        lock (m_lockObj)
        {
            // Each path is handled on its own. Non-IMS entries are skipped during the loop and
            // reported together only after every valid path has been written, in one exception
            // whose text lists each of them on its own line.
            foreach (string fileOrDirPath in fullPathList)
            {
                if (!BdaMsFileAccess.FileIsAMassHunterImsFile(fileOrDirPath))
                {
                    badList.Add(fileOrDirPath);
                    continue;    // skip over non-MH files.
                }

                // Running the single-file method inside this lock works because C# lock statements
                // are reentrant on the same thread. This route also creates the data file's
                // default calibration file if it is absent.
                if (fileOrDirPath == DataFilePath)
                {
                    // leverage the single-file implementation
                    ((IImsCcsCalIo)this).WriteFileOverridePressureFactor(newFactor);
                }
                else
                {
                    var pressureFactor = double.NaN;
                    double tfix, beta, dgMass;
                    var dgFormula = (string)null;
                    tfix = double.NaN;
                    beta = double.NaN;
                    dgMass = double.NaN;
                    dgFormula = null;
                    // For other data files, only the override file under AcqData is touched. It is
                    // read first so that its single-field values survive, and no default file is
                    // created for these files.
                    string overridePath = Path.Combine(fileOrDirPath, "AcqData", "OverrideImsCal.xml");
                    if (File.Exists(overridePath))
                    {
                        ReadCalFile(overridePath, out pressureFactor, out tfix, out beta, out dgFormula, out dgMass);
                    }
                    WriteCalFile(overridePath, true, newFactor, tfix, beta, dgFormula, dgMass);
                }
            }
            // Clears the cache so that the next PressureFactor read resolves the value again for
            // the open data file.
            PressureCorrectionFactor = double.NaN;
        }
        if (badList.Count > 0)
        {
            var badFiles = new StringBuilder();
            foreach (string str in badList)
            {
                 badFiles.AppendFormat("{0}{1}", Environment.NewLine, str);
            }
            throw new MSDAApplicationException(new UserMessage(ProgramModule.BaseDataAccess, BaseDataAccessMessages.PressureNotStoredInNonImsFiles_0, badFiles.ToString()));       
        }
    }

    //----------------------------------------------------------
    /// <summary>
    ///  Single-Field Ccs Methods / Properties
    /// </summary>
    #region SingleFieldCcs methods & properties
    string IImsCcsCalIo.DriftGasFormula
    {
        get
        {
            string retValue;
            lock (m_lockObj)
            {
                GetSingleFieldCcsCoefficients();  // leaves results in internal fields if values exist; otherwise sets DriftGasFormula to null
                retValue = DriftGasFormula;
            }
            return retValue;
        }
    }

    //----------------------------------------------------------
    void IImsCcsCalIo.GetSingleFieldCcsCoefficients(out double tfix, out double beta)
    {
        lock (m_lockObj)
        {
            // Resolution and both reads happen under one lock, so tfix and beta always come from
            // the same resolution.
            GetSingleFieldCcsCoefficients();
            tfix = TFix;
            beta = Beta;
        }    // end lock
    }


    //----------------------------------------------------------
    void IImsCcsCalIo.WriteFileOverrideSingleFieldCcsCoefficients(
        double newTfix, double newBeta, string newGasFormula, double newGasMass)
    {
        double pressureFactor;
        double tfix, beta, dgMass;
        string dgFormula;

        lock (m_lockObj)
        {
            // Both TFix and Beta must be numbers, because WriteCalFile writes the single-field
            // block only when both are set. The gas formula may be null and the gas mass may be
            // NaN; either is then left out of the file.
            if (double.IsNaN(newTfix) || double.IsNaN(newBeta))
            {
                throw new InvalidOperationException("Can't write NaN to file; call RemoveOverrideCalibration instead");
            }

            if (!ImsCalFileDefaultFileExists)
            {
                WriteCalFile(m_fileDefaultImsCalPath, false, 1.0, double.NaN, double.NaN, null, double.NaN);
            }
            pressureFactor = double.NaN;
            tfix = double.NaN;
            beta = double.NaN;
            dgMass = double.NaN;
            dgFormula = null;
            if (ImsCalFileOverrideFileExists)
            {
                ReadCalFile(m_fileOverrideImsCalPath, out pressureFactor, out tfix, out beta, out dgFormula, out dgMass);
            }
            // Keeps the pressure factor read from the existing override, while the single-field
            // values read from it are replaced by the new ones.
            WriteCalFile(m_fileOverrideImsCalPath, true, pressureFactor, newTfix, newBeta, newGasFormula, newGasMass);
            // Sets the override fields and the resolved properties directly, so later reads return
            // the new coefficients without resolving again.
            m_fileOverrideBeta = newBeta;
            m_fileOverrideTFix = newTfix;
            m_fileOverrideDGMass = newGasMass;
            m_fileOverrideDGFormula = newGasFormula;
            Beta = newBeta;
            TFix = newTfix;
            DriftGasMass = newGasMass;
            DriftGasFormula = newGasFormula;
        }  // end lock
    }

    //----------------------------------------------------------
    void IImsCcsCalIo.WriteInstrumentDefaultSingleFieldCcsCoefficients(
        double newTfix, double newBeta, string newGasFormula, double newGasMass)
    {
        double pressureFactor;
        double tfix, beta, dgMass;
        string dgFormula;

        lock (m_lockObj)
        {
            if (!((IImsCcsCalIo)this).InstrumentDefaultCanBeWritten)
            {
                return;   // nothing else we can do
            }
            pressureFactor = double.NaN;
            tfix = double.NaN;
            beta = double.NaN;
            dgMass = double.NaN;
            dgFormula = null;
            // Uses the same backup rotation as the pressure-factor write: the old default becomes
            // DefaultImsCal[n].xml, after older backups beyond four have been deleted and
            // renumbered.
            if (ImsCalInstDefaultFileExists && File.Exists(m_instDefaultImsCalPath))
            {
                ReadCalFile(m_instDefaultImsCalPath, out pressureFactor, out tfix, out beta, out dgFormula, out dgMass);
                string baseFilename = Path.GetFileNameWithoutExtension("DefaultImsCal.xml");  // strip off the file extension before we do the wildcard match.
                string bkupWildCardFilename = string.Format("{0}[*].xml", baseFilename);
                string fullDir = Path.GetDirectoryName(m_instDefaultImsCalPath);
                DirectoryInfo dircInfo = new DirectoryInfo(fullDir);
                FileInfo[] fileArray = dircInfo.GetFiles(bkupWildCardFilename);
                List<int> archiveNumbers = new List<int>();
                Dictionary<int, string> numToFilenameTable = new Dictionary<int, string>();

                #region parse name format
                foreach (var item in fileArray)
                {
                    int subscriptIdx = item.Name.LastIndexOf('[');
                    int closeBracketIdx = item.Name.IndexOf(']', subscriptIdx);
                    string subString = item.Name.Substring(subscriptIdx + 1, closeBracketIdx - subscriptIdx - 1);
                    int intNum;
                    if (int.TryParse(subString, out intNum))
                    {
                        archiveNumbers.Add(intNum);
                        numToFilenameTable.Add(intNum, item.FullName);
                    }
                } //  end foreach (var item in fileArray)
                #endregion
                #region renumber
                archiveNumbers.Sort();
                int maxIdx = 0;
                if (archiveNumbers.Count > 4)
                {
                    for (int i = (archiveNumbers.Count - 4) - 1; i >= 0; i--)
                    {
                        int numKey2Remove = archiveNumbers[i];
                        string remFilepath = numToFilenameTable[numKey2Remove];
                        if (File.Exists(remFilepath))
                        {
                            if ((File.GetAttributes(remFilepath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                            {
                                File.SetAttributes(remFilepath, FileAttributes.Normal);
                            }
                            File.Delete(remFilepath);
                        }
                        archiveNumbers.RemoveAt(i);
                    }
                    for (int i = 0; i < archiveNumbers.Count; i++)
                    {
                        int key = archiveNumbers[i];
                        string fileToChange = numToFilenameTable[key];
                        maxIdx = i + 1;
                        string newFileName = Path.Combine(fullDir, string.Format("{0}[{1}].xml", baseFilename, maxIdx));
                        if (newFileName != fileToChange)
                        {
                            if ((File.GetAttributes(fileToChange) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                            {
                                File.SetAttributes(fileToChange, FileAttributes.Normal);
                            }
                            File.Move(fileToChange, newFileName);
                        }
                    }
                } // end renumber to fit the limit - allow 1 spare slot for the current one.
                else if (archiveNumbers.Count > 0)
                {
                    maxIdx = archiveNumbers[archiveNumbers.Count - 1];
                }
                string bkupFilename = Path.Combine(fullDir, string.Format("{0}[{1}].xml", baseFilename, maxIdx + 1));
                File.Move(m_instDefaultImsCalPath, bkupFilename);
                #endregion
            } // end if previous inst default cal file exists

            // Keeps the pressure factor of the old default. When there was no old default,
            // pressureFactor stays NaN and the new file has no pressure element.
            WriteCalFile(m_instDefaultImsCalPath, false, pressureFactor, newTfix, newBeta, newGasFormula, newGasMass);
            m_instDefaultBeta = newBeta;
            m_instDefaultTFix = newTfix;
            m_instDefaultDGMass = newGasMass;
            m_instDefaultDGFormula = newGasFormula;
            // The resolved single-field properties are cleared rather than set to the new values,
            // which leaves their resolution to the next GetSingleFieldCcsCoefficients call.
            Beta = double.NaN;
            TFix = double.NaN;
            DriftGasMass = double.NaN;
            DriftGasFormula = null;
        }    // end lock
    }

    //----------------------------------------------------------
    void IImsCcsCalIo.WriteMultiFileOverrideSingleFieldCcsCoefficients(
        double newTfix, double newBeta, string newGasFormula, double newGasMass, string[] fullPathList)
    {
        List<string> badList = new List<string>();

        lock (m_lockObj)
        {
            // Uses the same per-path handling as the multi-file pressure write: non-IMS paths are
            // gathered, and the exception for them is raised only after all valid paths have been
            // written.
            foreach (string fileOrDirPath in fullPathList)
            {
                if (!BdaMsFileAccess.FileIsAMassHunterImsFile(fileOrDirPath))
                {
                    badList.Add(fileOrDirPath);
                    continue;    // skip over non-MH files.
                }

                if (fileOrDirPath == DataFilePath)
                {
                    // leverage the single-file implementation
                    ((IImsCcsCalIo)this).WriteFileOverrideSingleFieldCcsCoefficients(newTfix, newBeta, newGasFormula, newGasMass);
                }
                else
                {
                    var pressureFactor = double.NaN;
                    double tfix, beta, dgMass;
                    string dgFormula;
                    tfix = double.NaN;
                    beta = double.NaN;
                    dgMass = double.NaN;
                    dgFormula = null;
                    string overridePath = Path.Combine(fileOrDirPath, "AcqData", "OverrideImsCal.xml");
                    if (File.Exists(overridePath))
                    {
                        ReadCalFile(overridePath, out pressureFactor, out tfix, out beta, out dgFormula, out dgMass);
                    }
                    // Keeps each file's own pressure factor and replaces its single-field block
                    // with the new coefficients.
                    WriteCalFile(overridePath, true, pressureFactor, newTfix, newBeta, newGasFormula, newGasMass);
                }
            }
            // Clears the resolved properties so that the open data file's single-field values are
            // resolved again on next access.
            Beta = double.NaN;
            TFix = double.NaN;
            DriftGasMass = double.NaN;
            DriftGasFormula = null;
        }
        if (badList.Count > 0)
        {
            var badFiles = new StringBuilder();
            foreach (string str in badList)
            {
                badFiles.AppendFormat("{0}{1}", Environment.NewLine, str);
            }
            throw new MSDAApplicationException(new UserMessage(ProgramModule.BaseDataAccess, BaseDataAccessMessages.PressureNotStoredInNonImsFiles_0, badFiles.ToString()));
        }
    }
    #endregion

    /// <summary>
    /// A fixed nominal drift length in centimetres, used as the fallback value for
    /// EffectiveImsDriftLengthCm.
    /// </summary>
    public static double AgilentImsDriftLengthCm
    {
        get
        {
            // This function is declared while considering possible future need for
            // multi-tube existence in a system, but today there is just the 1 tube.
            return 78.12;
        }
    }


    public static double EffectiveImsDriftLengthCm
    {
        get
        {
            // Resolved once per process and cached in the static field. The default is stored
            // first, so it remains in place whenever the configuration has no usable setting.
            if (double.IsNaN(s_effectiveImsDriftLength))
            {
                s_effectiveImsDriftLength = AgilentImsDriftLengthCm;
                // get drift-tube length from config file, if it's there.
                var assemblyLocation = typeof(ImsCcsCalIo).Assembly.Location;
                // Opens the configuration file that belongs to this assembly's file, not the one
                // for the host executable, then looks up ImsEffectiveDriftLength_cm in its
                // appSettings section.
                Configuration configurationFile = ConfigurationManager.OpenExeConfiguration(assemblyLocation);
                AppSettingsSection appConfigureKVPs = null;
                if (configurationFile != null)
                {
                    appConfigureKVPs = (AppSettingsSection)configurationFile.GetSection("appSettings");
                }
                if ((appConfigureKVPs != null) && (appConfigureKVPs.Settings.Count > 0))
                {
                    var lengthSetting = appConfigureKVPs.Settings["ImsEffectiveDriftLength_cm"];
                    var textValue = (lengthSetting != null) ? lengthSetting.Value : null;
                    // An empty value, or "standard" in any letter case with surrounding spaces,
                    // keeps 78.12.
                    if (!string.IsNullOrWhiteSpace(textValue) && (textValue.Trim().ToLower() != "standard"))
                    {
                        double drifttubeCm = double.NaN;
                        double LengthMinFactor = 70.0;
                        double LengthMaxFactor = 90.00;
                        try
                        {
                            // Parsed with the invariant culture. Text that fails to parse is
                            // mapped to 69.0, just below the minimum, so it is reported as out of
                            // range instead of being silently ignored.
                            drifttubeCm = System.Convert.ToDouble(textValue, CultureInfo.InvariantCulture);
                        }
                        catch
                        {
                            drifttubeCm = LengthMinFactor - 1.0;
                        }
                        // A literal "NaN" parses without an error and leaves the default in place.
                        if (!double.IsNaN(drifttubeCm))
                        {
                            // Accepts 70 to 90 cm inclusive, so 85.5 is stored and 95 throws.
                            // Because the cache already holds 78.12 by this point, a call made
                            // after such a throw returns 78.12 without checking the setting again.
                            if ((drifttubeCm < LengthMinFactor) || (drifttubeCm > LengthMaxFactor))
                            {
                                throw new MSDAApplicationException(
                                 new UserMessage(ProgramModule.BaseDataAccess, BaseDataAccessMessages.EffectiveDriftLengthOutOfRange_0_1,
                                 LengthMinFactor, LengthMaxFactor));
                            }
                            else
                            {
                                s_effectiveImsDriftLength = drifttubeCm;
                            }
                        }
                    }
                }
            }
            return s_effectiveImsDriftLength;
        }
    }
    #endregion     // internal methods

}     // end class ImsCcsCalIo
}     // end namespace
