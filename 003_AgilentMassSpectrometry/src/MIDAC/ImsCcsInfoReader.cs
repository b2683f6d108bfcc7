/*
 * Supplies single-field collision cross section (CCS) calibration coefficients for an ion mobility
 * data file, and converts between drift time and CCS with them. Read only records the data file
 * path and resets every cache to NaN or null. The first coefficient request then searches three
 * places in turn: an override file and a default file under the data file's AcqData folder, then
 * an instrument default file under a home folder found in the registry. ReadCalFile parses each
 * source and caches its values in per-source fields. The first source that gives both TFix and
 * Beta becomes the cached result, and the interface members reach it through m_lockObj.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Win32;

namespace Agilent.MassSpectrometry.MIDAC
{
    public class ImsCcsInfoReader : IImsCcsInfoReader
    {
        /// <summary>
        /// Calls the explicit Read with a null path so every cached double starts at NaN instead of
        /// the default 0. The lazy loaders treat any non-NaN value as already loaded, so a 0 would
        /// be taken as a real value. Until Read is called with a path, only the instrument default
        /// file can be found.
        /// </summary>
        public ImsCcsInfoReader()
        {
            IImsCcsInfoReader iImsCcsInfoReader = this;
            iImsCcsInfoReader.Read(null);
        }

        #region Backing properties for IImsCcsInfoReader interface

        /// <summary>
        /// These protected accessors read and write the raw fields directly. They take no lock and
        /// trigger no lazy load, so they show NaN until an interface member has loaded the
        /// coefficients.
        /// </summary>
        protected string DataFilePath
        {
            get { return m_dataFilePath; }
            set { m_dataFilePath = value; }
        }

        protected double PressureCorrectionFactor
        {
            get { return m_pressureCorrectionFactor; }
            set { m_pressureCorrectionFactor = value; }
        }

        protected double TFix
        {
            get { return m_singleFieldCcsTfix; }
            set { m_singleFieldCcsTfix = value; }
        }

        protected double Beta
        {
            get { return m_singleFieldCcsBeta; }
            set { m_singleFieldCcsBeta = value; }
        }

        protected double DriftGasMass
        {
            get { return m_singleFieldCcsDGMass; }
            set { m_singleFieldCcsDGMass = value; }
        }

        protected string DriftGasFormula
        {
            get { return m_singleFieldCcsDGFormula; }
            set { m_singleFieldCcsDGFormula = value; }
        }

        #endregion

        // method to get customer home from registry, returns the current path if reg key is default or can't read the registry
        // this stores the WowChildPath which defines whether the application is 32 or 64 bit. Not the operating system.
        private static string GetCustomerHomePath()
        {
            var wowKeyPath = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Agilent\\MassHunter";
            var nonWowKeyPath = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Agilent\\MassHunter";
            string retval;

            // if we are 64bit or running on x64 this should return a valid key if MassHunter is installed.
            if (Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Agilent\\MassHunter") != null)
            {
                // Only the CustomerHome value is read; whichever key exists is used, and the
                // Wow6432Node key is tried first.
                retval = (string)Registry.GetValue(wowKeyPath, "CustomerHome", "default");
            }
            else
            {
                // otherwise default to the 32bit key.
                retval = (string)Registry.GetValue(nonWowKeyPath, "CustomerHome", "default");
            }

            // Registry.GetValue returns null when the key is missing, and the supplied "default"
            // when the key exists without the value; both cases fall back to the executable's
            // folder.
            if (retval == null || retval == "default")
            {
                // could not read registry
                // go up a couple of directories to get to the factory dir
                retval = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath).ToLower(CultureInfo.InvariantCulture);
                // An executable at C:\Prog\Bin\app.exe gives "c:\prog\bin" after lowercasing,
                // which ends in "\bin" and becomes "c:\prog". The lowercasing is what lets a "Bin"
                // folder match; registry values are not lowercased.
                if (retval.EndsWith("\\bin", StringComparison.Ordinal))
                {
                    retval = retval.Remove(retval.Length - 4);
                }
            }

            // this needs to read like 'C:\Data\MassHunter\BDAHome' so no trailing '\' is required
            if (retval.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal)) { retval = retval.Remove(retval.Length - 1); }

            return retval;
        }

        /// <summary>
        /// Computes ccs = (driftTime - tfix) / (beta * sqrt(M / (M + gasMass)) / z), where M = m/z
        /// times z is the ion mass. For example, m/z 500, z 2 and gas mass 28 give M 1000, a ratio
        /// of 1000/1028 ≈ 0.9728, a square root of ≈ 0.9863, and a mass term of ≈ 0.4932. With
        /// drift time 20, tfix 1 and beta 0.1, the CCS is 19 / 0.04932 ≈ 385.3. Any NaN input or a
        /// charge of zero or less returns NaN. A beta of 0 divides by zero and yields an infinity
        /// or NaN under IEEE rules.
        /// </summary>
        public static double CalculateSingleFieldCcs(double driftTimeMs, double ionMZ, int ionZ, double driftGasMass, double tfix, double beta)
        {
            if (Double.IsNaN(driftTimeMs) || Double.IsNaN(ionMZ) || Double.IsNaN(driftGasMass) || Double.IsNaN(tfix) || Double.IsNaN(beta) || ionZ <= 0) { return Double.NaN; }
            double reducedMass = (ionMZ * Math.Abs(ionZ)) / (ionMZ * Math.Abs(ionZ) + driftGasMass);
            double massTerm = Math.Sqrt(reducedMass) / ionZ;
            double ccs = (driftTimeMs - tfix) / (beta * massTerm);
            return ccs;
        }

        /// <summary>
        /// Exact inverse of CalculateSingleFieldCcs, with the same NaN and charge checks.
        /// Continuing that example, 1 + 385.3 * 0.1 * 0.4932 ≈ 20 ms.
        /// </summary>
        public static double CalculateDriftTime(double ccs, double ionMZ, int ionZ, double driftGasMass, double tfix, double beta)
        {
            if (Double.IsNaN(ccs) || Double.IsNaN(ionMZ) || Double.IsNaN(driftGasMass) || Double.IsNaN(tfix) || Double.IsNaN(beta) || ionZ <= 0) { return Double.NaN; }
            double reducedMass = (ionMZ * Math.Abs(ionZ)) / (ionMZ * Math.Abs(ionZ) + driftGasMass);
            double massTerm = Math.Sqrt(reducedMass) / ionZ;
            double driftTime = tfix + (ccs * beta * massTerm);
            return driftTime;
        }

        #region From ImsCcsInfoReader

        /// <summary>
        /// Runs only while the cached TFix or Beta is still NaN, so after one successful load later
        /// calls return at once. Sources are tried in priority order: data file override, data file
        /// default, instrument default. A later source is read only when the earlier one left TFix
        /// or Beta as NaN. If every source fails, nothing stays cached, so the next call searches
        /// and reads the files again.
        /// </summary>
        protected void GetSingleFieldCcsCoefficients()
        {
            if (Double.IsNaN(m_singleFieldCcsTfix) || Double.IsNaN(m_singleFieldCcsBeta))
            {
                double tfix = Double.NaN;
                double beta = Double.NaN;
                double dgMass = Double.NaN;
                string dgFormula = null;

                FileOverrideSingleFieldCcsCoefficients(out tfix, out beta, out dgFormula, out dgMass);
                if (Double.IsNaN(tfix) || Double.IsNaN(beta))
                {
                    FileDefaultSingleFieldCcsCoefficients(out tfix, out beta, out dgFormula, out dgMass);
                }
                if (Double.IsNaN(tfix) || Double.IsNaN(beta))
                {
                    InstrumentDefaultSingleFieldCcsCoefficients(out tfix, out beta, out dgFormula, out dgMass);
                }
                // stomp any crappy values before we save them off.
                if (Double.IsNaN(tfix) || Double.IsNaN(beta))
                {
                    tfix = Double.NaN; beta = Double.NaN; dgMass = Double.NaN; dgFormula = null;
                }
                // A source may give TFix and Beta but no parseable gas mass. That result is still
                // kept, and HasSingleFieldCcsInformation then reports false.
                m_singleFieldCcsTfix = tfix;
                m_singleFieldCcsBeta = beta;
                m_singleFieldCcsDGMass = dgMass;
                m_singleFieldCcsDGFormula = dgFormula;
            }
        }

        /// <summary>
        /// Builds the path once per Read, but checks the disk on every call until the file is
        /// found. After that, true is cached until the next Read. With no data file path it always
        /// returns false.
        /// </summary>
        protected bool ImsCalFileOverrideFileExists
        {
            get
            {
                if (!m_fileOverrideImsCalFileExists && !String.IsNullOrEmpty(m_dataFilePath))
                {
                    if (m_fileOverrideImsCalPath == null)
                    {
                        m_fileOverrideImsCalPath = Path.Combine(m_dataFilePath, "AcqData", "OverrideImsCal.xml");
                    }
                    m_fileOverrideImsCalFileExists = File.Exists(m_fileOverrideImsCalPath);
                }
                return m_fileOverrideImsCalFileExists;
            }
        }

        protected bool ImsCalFileDefaultFileExists
        {
            get
            {
                if (!m_fileDefaultImsCalFileExists && !String.IsNullOrEmpty(m_dataFilePath))
                {
                    if (m_fileDefaultImsCalPath == null)
                    {
                        m_fileDefaultImsCalPath = Path.Combine(m_dataFilePath, "AcqData", "DefaultImsCal.xml");
                    }
                    m_fileDefaultImsCalFileExists = File.Exists(m_fileDefaultImsCalPath);
                }
                return m_fileDefaultImsCalFileExists;
            }
        }

        /// <summary>
        /// Unlike the two data file checks, this one needs no data file path. The registry lookup
        /// runs only once per Read because the built path is kept in m_instDefaultImsCalPath.
        /// </summary>
        protected bool ImsCalInstDefaultFileExists
        {
            get
            {
                if (!m_instDefaultImsCalFileExists)
                {
                    if (m_instDefaultImsCalPath == null)
                    {
                        string BDAPath = GetCustomerHomePath();
                        m_instDefaultImsCalPath = Path.Combine(BDAPath, @"Tune\IMS", "DefaultImsCal.xml");
                    }
                    m_instDefaultImsCalFileExists = File.Exists(m_instDefaultImsCalPath);
                }
                return m_instDefaultImsCalFileExists;
            }
        }

        /// <summary>
        /// These three getters cache the DriftPressureCalibration value of their source once it
        /// parses. While it is NaN, each call reads the whole file again. The coefficients
        /// ReadCalFile returns here are discarded, and the coefficient caches are left untouched.
        /// </summary>
        protected double FileOverridePressureFactor
        {
            get
            {
                double pressureFactor, tfix, beta, dgMass;
                string dgFormula;
                if (Double.IsNaN(m_fileOverridePressureFactor) && ImsCalFileOverrideFileExists)
                {
                    if (ReadCalFile(m_fileOverrideImsCalPath, out pressureFactor, out tfix, out beta, out dgFormula, out dgMass))
                    {
                        m_fileOverridePressureFactor = pressureFactor;
                    }
                }
                return m_fileOverridePressureFactor;
            }
        }

        protected double FileDefaultPressureFactor
        {
            get
            {
                double pressureFactor, tfix, beta, dgMass;
                string dgFormula;
                if (Double.IsNaN(m_fileDefaultPressureFactor) && ImsCalFileDefaultFileExists)
                {
                    if (ReadCalFile(m_fileDefaultImsCalPath, out pressureFactor, out tfix, out beta, out dgFormula, out dgMass))
                    {
                        m_fileDefaultPressureFactor = pressureFactor;
                    }
                }
                return m_fileDefaultPressureFactor;
            }
        }

        protected double InstrumentDefaultPressureFactor
        {
            get
            {
                double pressureFactor, tfix, beta, dgMass;
                string dgFormula;
                if (Double.IsNaN(m_instDefaultPressureFactor) && ImsCalInstDefaultFileExists)
                {
                    if (ReadCalFile(m_instDefaultImsCalPath, out pressureFactor, out tfix, out beta, out dgFormula, out dgMass))
                    {
                        m_instDefaultPressureFactor = pressureFactor;
                    }
                }
                return m_instDefaultPressureFactor;
            }
        }

        /// <summary>
        /// Returns the cached override coefficients when both TFix and Beta are present; otherwise
        /// reads the override file. The outputs stay NaN or null when the file is absent or
        /// ReadCalFile returns false. The two methods below follow the same pattern for the data
        /// file default and instrument default sources.
        /// </summary>
        protected void FileOverrideSingleFieldCcsCoefficients(out double tfix, out double beta, out string dgFormula, out double dgMass)
        {
            if (!Double.IsNaN(m_fileOverrideTFix) && !Double.IsNaN(m_fileOverrideBeta))
            {
                tfix = m_fileOverrideTFix; beta = m_fileOverrideBeta; dgFormula = m_fileOverrideDGFormula;
                dgMass = m_fileOverrideDGMass;
            }
            else
            {
                tfix = Double.NaN; beta = Double.NaN; dgFormula = null; dgMass = Double.NaN;
                double pressureFactor;
                if (ImsCalFileOverrideFileExists)
                {
                    // The out arguments are the cache fields themselves, so ReadCalFile writes
                    // straight into the cache, NaN values included. A later call retries the file
                    // if TFix or Beta is still NaN.
                    if (ReadCalFile(m_fileOverrideImsCalPath, out pressureFactor, out m_fileOverrideTFix, out m_fileOverrideBeta, out m_fileOverrideDGFormula, out m_fileOverrideDGMass))
                    {
                        tfix = m_fileOverrideTFix; beta = m_fileOverrideBeta; dgFormula = m_fileOverrideDGFormula;
                        dgMass = m_fileOverrideDGMass;
                    }
                }
            }
        }

        private void FileDefaultSingleFieldCcsCoefficients(out double tfix, out double beta, out string dgFormula, out double dgMass)
        {
            if (!Double.IsNaN(m_fileDefaultTFix) && !Double.IsNaN(m_fileDefaultBeta))
            {
                tfix = m_fileDefaultTFix; beta = m_fileDefaultBeta; dgFormula = m_fileDefaultDGFormula;
                dgMass = m_fileDefaultDGMass;
            }
            else
            {
                tfix = Double.NaN; beta = Double.NaN; dgFormula = null; dgMass = Double.NaN;
                double pressureFactor;
                if (ImsCalFileDefaultFileExists)
                {
                    if (ReadCalFile(m_fileDefaultImsCalPath, out pressureFactor, out m_fileDefaultTFix, out m_fileDefaultBeta, out m_fileDefaultDGFormula, out m_fileDefaultDGMass))
                    {
                        tfix = m_fileDefaultTFix; beta = m_fileDefaultBeta; dgFormula = m_fileDefaultDGFormula;
                        dgMass = m_fileDefaultDGMass;
                    }
                }
            }
        }

        private void InstrumentDefaultSingleFieldCcsCoefficients(out double tfix, out double beta, out string dgFormula, out double dgMass)
        {
            if (!Double.IsNaN(m_instDefaultTFix) && !Double.IsNaN(m_instDefaultBeta))
            {
                tfix = m_instDefaultTFix; beta = m_instDefaultBeta; dgFormula = m_instDefaultDGFormula;
                dgMass = m_instDefaultDGMass;
            }
            else
            {
                tfix = Double.NaN; beta = Double.NaN; dgFormula = null; dgMass = Double.NaN;
                double pressureFactor;
                if (ImsCalInstDefaultFileExists)
                {
                    if (ReadCalFile(m_instDefaultImsCalPath, out pressureFactor, out m_instDefaultTFix, out m_instDefaultBeta, out m_instDefaultDGFormula, out m_instDefaultDGMass))
                    {
                        tfix = m_instDefaultTFix; beta = m_instDefaultBeta; dgFormula = m_instDefaultDGFormula;
                        dgMass = m_instDefaultDGMass;
                    }
                }
            }
        }

        /// <summary>
        /// Parses one calibration XML file. Returns false only when the file does not exist.
        /// Otherwise it returns true once reading finishes, even if no calibration elements were
        /// found, and any exception is passed on to the caller. Every output that was not found or
        /// did not parse is left as NaN or null.
        /// </summary>
        protected bool ReadCalFile(string filePath, out double pressureFactor, out double tfix, out double beta, out string driftGasFormula, out double driftGasMass)
        {
            pressureFactor = Double.NaN;
            tfix = Double.NaN;
            beta = Double.NaN;
            driftGasFormula = null;
            driftGasMass = Double.NaN;

            bool success = false;
            const int maxVersionSupported = 1; // bump this whenever the file format changes.
            int fileVersion = 0;
            FileStream stream = null;
            XmlReader xmlReader = null;
            XPathDocument doc = null;
            try
            {
                // A missing file is a normal outcome, not an error: the caller moves on to the
                // next source.
                if (!File.Exists(filePath))
                {
                    return success;
                }

                CultureInfo culture = CultureInfo.InvariantCulture;
                NumberStyles numberStyle = NumberStyles.Number;

                // create file stream for opening the xml file (open is the default FileMode)
                stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                if (stream == null)
                {
                    throw new Exception("Couldn't open IMS calibration file '" + filePath + "'");
                }

                // create a reader.
                XmlReaderSettings settings = new XmlReaderSettings();
                // Closing the reader closes the FileStream too, which the finally block relies on.
                settings.CloseInput = true;             // close inner stream when we close the reader.
                settings.IgnoreComments = true;         // ignore 'comment' nodes
                settings.IgnoreWhitespace = true;       // ignore 'whitespace' nodes
                xmlReader = XmlReader.Create(stream, settings);
                if (xmlReader == null)
                {
                    throw new Exception("Couldn't create IMS calibration XmlReader for '" + filePath + "'");
                }

                // create an XPath document
                doc = new XPathDocument(xmlReader);
                XPathNavigator nav = doc.CreateNavigator();

                // check file version
                XPathExpression xpFileVersion = nav.Compile("//FileVersion");
                XPathNodeIterator iterator = nav.Select(xpFileVersion);
                // Only the first FileVersion element anywhere in the document counts. Any text
                // other than exactly "1" leaves the version at 0 and throws. When no FileVersion
                // element exists, no exception is raised and the version stays 0, so only the
                // pressure factor is read below.
                if (iterator.MoveNext())
                {
                    string strFileVersion = iterator.Current.Value;
                    if (strFileVersion == "1") { fileVersion = 1; }
                    if (fileVersion < maxVersionSupported)
                    {
                        throw new Exception("Can't read version " + strFileVersion + " IMS cal override file");
                    }
                }

                {
                    string strPressureFactor = null;
                    double dPressureFactor;
                    // Parsing uses the invariant culture, so '.' is the decimal separator whatever
                    // the machine's locale. On a failed parse, pressureFactor stays NaN because it
                    // is assigned only on success.
                    XPathExpression xpathPressureFactor = nav.Compile("//DriftPressureCalibration");
                    iterator = nav.Select(xpathPressureFactor);
                    if (iterator.MoveNext())
                    {
                        strPressureFactor = iterator.Current.Value;
                        if (double.TryParse(strPressureFactor, numberStyle, culture, out dPressureFactor))
                        {
                            pressureFactor = dPressureFactor;
                        }
                    }

                    // now chk version 1 stuff (the only version we have to date).
                    double dTFix = Double.NaN;
                    double dBeta = Double.NaN;
                    string strDGFormula = null;
                    double dDGMass = Double.NaN;

                    if (fileVersion >= 1)
                    {
                        string strCalName = null;
                        // When both elements are present, SingleFieldCcsCalibration wins over
                        // DirectCcsCalibration. When neither is present, all coefficients stay
                        // NaN.
                        xpathPressureFactor = nav.Compile("//SingleFieldCcsCalibration");
                        iterator = nav.Select(xpathPressureFactor);
                        if (iterator.MoveNext())
                        {
                            strCalName = "SingleFieldCcsCalibration";
                        }
                        else
                        {
                            xpathPressureFactor = nav.Compile("//DirectCcsCalibration");
                            iterator = nav.Select(xpathPressureFactor);
                            if (iterator.MoveNext())
                            {
                                strCalName = "DirectCcsCalibration";
                            }
                        }

                        if (strCalName != null)
                        {
                            // Selects TFix, Beta and DriftGas elements anywhere under the chosen
                            // calibration element, taking the first match of each.
                            xpathPressureFactor = nav.Compile("//" + strCalName + "// TFix");
                            iterator = nav.Select(xpathPressureFactor);
                            if (iterator.MoveNext())
                            {
                                string strTFix = iterator.Current.Value;
                                // If parsing fails, TryParse sets dTFix to 0, so it is reset to
                                // NaN here.
                                if (!double.TryParse(strTFix, numberStyle, culture, out dTFix)) { dTFix = Double.NaN; }
                            }

                            xpathPressureFactor = nav.Compile("//" + strCalName + "// Beta");
                            iterator = nav.Select(xpathPressureFactor);
                            if (iterator.MoveNext())
                            {
                                string strBeta = iterator.Current.Value;
                                if (!double.TryParse(strBeta, numberStyle, culture, out dBeta)) { dBeta = Double.NaN; }
                            }

                            xpathPressureFactor = nav.Compile("//" + strCalName + "// DriftGas");
                            iterator = nav.Select(xpathPressureFactor);
                            if (iterator.MoveNext())
                            {
                                strDGFormula = iterator.Current.Value;
                                // The DriftGas element's text is the formula, and its "mass"
                                // attribute holds the gas mass. A missing or blank attribute
                                // leaves the mass as NaN.
                                string strDGMass = iterator.Current.GetAttribute("mass", "");
                                if (!String.IsNullOrWhiteSpace(strDGMass))
                                {
                                    if (!double.TryParse(strDGMass, numberStyle, culture, out dDGMass)) { dDGMass = Double.NaN; }
                                }
                            }
                        }

                        // stomp on any bad values before we save them off.
                        if (!Double.IsNaN(dTFix) && !Double.IsNaN(dBeta))
                        {
                            tfix = dTFix; beta = dBeta;
                            // All spaces are removed, so a formula written as "N 2" is stored as
                            // "N2".
                            if (strDGFormula != null) { strDGFormula = strDGFormula.Replace(" ", ""); }  // cleanup formula
                            driftGasFormula = strDGFormula;
                            driftGasMass = dDGMass;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // just to help in case we're examining this in the debugger.
                String exMsg = ex.Message;
                // The bare throw keeps the original stack trace. The finally block still closes
                // the reader or stream first.
                throw;
            }
            finally
            {
                // success becomes true whenever the XmlReader was created. The FileStream is
                // closed directly only when reader creation never completed.
                if (xmlReader != null)
                {
                    xmlReader.Close();      // automatically closes doc & stream too.
                    xmlReader = null;
                    stream = null;
                    success = true;
                }
                if (stream != null) { stream.Close(); stream = null; }
            }

            return success;
        }

        #endregion

        // class fields

        #region Backing fields for IImsCcsInfoReader interface

        private string m_dataFilePath;
        private double m_pressureCorrectionFactor;
        private double m_singleFieldCcsTfix;
        private double m_singleFieldCcsBeta;
        private double m_singleFieldCcsDGMass;
        private string m_singleFieldCcsDGFormula;

        #endregion

        #region Fields from ImsCcsInfoReader

        /// <summary>
        /// Guards every cache field below; Read and each interface getter hold it while they reset
        /// or fill the caches.
        /// </summary>
        private object m_lockObj = new object();

        /// <summary>
        /// Per-source file paths, built lazily and cleared by Read.
        /// </summary>
        internal string m_instDefaultImsCalPath;
        internal string m_fileDefaultImsCalPath;
        internal string m_fileOverrideImsCalPath;

        /// <summary>
        /// Existence flags are cached only once true; false means "not found yet" and leads to
        /// another check.
        /// </summary>
        internal bool m_instDefaultImsCalFileExists;
        internal bool m_fileDefaultImsCalFileExists;
        internal bool m_fileOverrideImsCalFileExists;

        /// <summary>
        /// NaN means the pressure factor of that source has not been read, or could not be parsed.
        /// </summary>
        internal double m_instDefaultPressureFactor;
        internal double m_fileDefaultPressureFactor;
        internal double m_fileOverridePressureFactor;

        // single field ccs coefficients
        internal double m_instDefaultTFix;
        /// <summary>
        /// Per-source coefficient caches. NaN TFix or Beta means the source must be read again, and
        /// a NaN gas mass may sit alongside valid TFix and Beta.
        /// </summary>
        internal double m_instDefaultBeta;
        internal double m_instDefaultDGMass;
        internal string m_instDefaultDGFormula;

        internal double m_fileDefaultTFix;
        internal double m_fileDefaultBeta;
        internal double m_fileDefaultDGMass;
        internal string m_fileDefaultDGFormula;

        internal double m_fileOverrideTFix;
        internal double m_fileOverrideBeta;
        internal double m_fileOverrideDGMass;
        internal string m_fileOverrideDGFormula;
        #endregion

        #region IImsCcsInfoReader Members

        /// <summary>
        /// Performs no file access: it stores the path and resets every cache so the next
        /// coefficient request searches the files again. Calling it with a different path discards
        /// everything loaded for the previous one.
        /// </summary>
        void IImsCcsInfoReader.Read(string dataFilePath) // throws System.IO.IOException
        {
            lock (m_lockObj)
            {
                m_dataFilePath = dataFilePath;
                m_pressureCorrectionFactor = Double.NaN;
                m_singleFieldCcsBeta = Double.NaN;
                m_singleFieldCcsTfix = Double.NaN;
                m_singleFieldCcsDGMass = Double.NaN;
                m_singleFieldCcsDGFormula = null;

                m_instDefaultImsCalPath = null;
                m_fileDefaultImsCalPath = null;
                m_fileOverrideImsCalPath = null;

                m_instDefaultImsCalFileExists = false;
                m_fileDefaultImsCalFileExists = false;
                m_fileOverrideImsCalFileExists = false;

                m_instDefaultPressureFactor = Double.NaN;
                m_fileDefaultPressureFactor = Double.NaN;
                m_fileOverridePressureFactor = Double.NaN;

                m_instDefaultTFix = double.NaN;
                m_fileDefaultTFix = double.NaN;
                m_fileOverrideTFix = double.NaN;

                m_instDefaultBeta = double.NaN;
                m_fileDefaultBeta = double.NaN;
                m_fileOverrideBeta = double.NaN;

                m_instDefaultDGMass = double.NaN;
                m_fileDefaultDGMass = double.NaN;
                m_fileOverrideDGMass = double.NaN;

                m_instDefaultDGFormula = null;
                m_fileDefaultDGFormula = null;
                m_fileOverrideDGFormula = null;
            }
        }

        /// <summary>
        /// True only when TFix, Beta and the drift gas mass are all present; the gas formula is not
        /// required.
        /// </summary>
        bool IImsCcsInfoReader.HasSingleFieldCcsInformation // throws System.IO.IOException
        {
            get
            {
                bool valid;
                lock (m_lockObj)
                {
                    GetSingleFieldCcsCoefficients();
                    valid = !Double.IsNaN(m_singleFieldCcsBeta) && !Double.IsNaN(m_singleFieldCcsTfix) && !Double.IsNaN(m_singleFieldCcsDGMass);
                }
                return valid;
            }
        }

        /// <summary>
        /// Each coefficient getter triggers the lazy load under the lock. The first call can read
        /// files and pass on their exceptions, and later calls return the cached value.
        /// </summary>
        double IImsCcsInfoReader.DriftGasMass // throws System.IO.IOException
        {
            get
            {
                double dgMass;
                lock (m_lockObj)
                {
                    GetSingleFieldCcsCoefficients();
                    dgMass = m_singleFieldCcsDGMass;
                }
                return dgMass;
            }
        }

        double IImsCcsInfoReader.Beta // throws System.IO.IOException
        {
            get
            {
                double beta;
                lock (m_lockObj)
                {
                    GetSingleFieldCcsCoefficients();
                    beta = m_singleFieldCcsBeta;
                }
                return beta;
            }
        }

        double IImsCcsInfoReader.TFix // throws System.IO.IOException
        {
            get
            {
                double tFix;
                lock (m_lockObj)
                {
                    GetSingleFieldCcsCoefficients();
                    tFix = m_singleFieldCcsTfix;
                }
                return tFix;
            }
        }

        /// <summary>
        /// The first argument is passed to CalculateDriftTime as the CCS. The three property reads
        /// each take the lock and trigger the lazy load if needed.
        /// </summary>
        double IImsCcsInfoReader.DriftTimeFromCcs(double dt, double mz, int z)  // throws System.IO.IOException
        {
            IImsCcsInfoReader reader = this;
            return CalculateDriftTime(dt, mz, z, reader.DriftGasMass, reader.TFix, reader.Beta);
        }

        /// <summary>
        /// The first argument is passed to CalculateSingleFieldCcs as the drift time in
        /// milliseconds. NaN comes back whenever a coefficient, including the gas mass, is
        /// unavailable.
        /// </summary>
        double IImsCcsInfoReader.CcsFromDriftTime(double ccs, double mz, int z) // throws System.IO.IOException
        {
            IImsCcsInfoReader reader = this;
            return CalculateSingleFieldCcs(ccs, mz, z, reader.DriftGasMass, reader.TFix, reader.Beta);
        }

        #endregion
    }
}
