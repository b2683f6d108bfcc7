/*
 * Saves and loads an IMS parameter set as an XML document whose root holds a version string and
 * the nested parameter tree inherited from the base set. A path ending in ".m" is treated as a
 * method folder whose data lives in a fixed file under a subfolder, while a ".xml" path is used
 * directly. Saving first reads any file already at the target, refuses to overwrite one marked as
 * factory, removes the old subfolder, and then writes the Method root, the Version element and the
 * base class's parameter XML. Reading parses the whole file, records the factory attribute, and
 * fills this object's parameters only when a stored version equals this object's version and the
 * first parameter set's key equals its usage key.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    /// <summary>
    /// Adds a version string and a factory flag to the base parameter collection. Cloning goes
    /// through the copy constructor, so both fields travel with every copy.
    /// </summary>
    public class ImsMethodParameterSet : MethParameterSet, IImsMethod
    {
        #region member variables

        /// <summary>
        /// The writer and the reader share these element and attribute names, so renaming one stops
        /// existing files on disk from loading.
        /// </summary>
        private const string m_xmlVersionString         = "Version";
        private const string m_xmlFactoryAttribString   = "factory";
        private const string m_xmlMethodString          = "Method";

        private string m_version;
        /// <summary>
        /// DoMethodRead sets this from the root element's factory attribute. SaveValues never
        /// writes that attribute, so the flag only becomes true from a file that already carries it
        /// or through the property setter.
        /// </summary>
        private bool m_factoryMethod;

        #endregion

        #region constructors

        public ImsMethodParameterSet()
            : base()
        {
            // The reader only accepts a file whose Version element equals this string exactly, so
            // saved and loading objects must agree on it.
            m_version = "1.0";
        }

        public ImsMethodParameterSet(ImsMethodParameterSet src)
            : base(src)
        {
            // base(src) has already rebuilt the child parameters from src through VCopyFrom. Only
            // the two fields added by this class are copied here.
            m_version = src.m_version;
            m_factoryMethod = src.m_factoryMethod;
        }
        #endregion

        #region MethodParameterCollection overrides
        protected override IMethParameter VClone()
        {
            // The base class's Clone members and MethodFileIsFactoryInstalled all use this, so a
            // clone carries the version, the factory flag and cloned children.
            return new ImsMethodParameterSet(this);
        }
        #endregion

        #region MethodParameterSet public properties

        /// <summary>
        /// The version string identifies the version of this parameter set.  Various
        /// versions allow multiple sets of options for the same set of parameter names.
        /// </summary>
        public string MethodVersion
        {
            get 
            {
                return m_version;
            }
            set
            {
                m_version = value;
            }
        }

        #endregion

        #region IImsMethod implementation

        IImsMethod IImsMethod.Clone()
        {
            return VClone() as IImsMethod;
        }

        bool IImsMethod.IsFactoryMethod
        {
            get
            {
                return m_factoryMethod;
            }
            set
            {
                m_factoryMethod = value;
            }
        }

        void IImsMethod.SaveValues(string destinationPath)
        {
            if (string.IsNullOrEmpty(destinationPath))
            {
                throw new ArgumentNullException("file path must be specified");
            }

            // The extension test ignores case: "Run.M" counts as a method folder and "a.XML" as a
            // plain file. Any other extension is rejected below.
            bool isMethodFolder = (Path.GetExtension(destinationPath).ToLower() == ".m");
            bool isXmlFilePath = (Path.GetExtension(destinationPath).ToLower() == ".xml");

            if (!isMethodFolder && !isXmlFilePath)
            {
                throw new ArgumentException("Method must end with a '.m' extension");
            }

            string destinationFilePath = null;
            if (isMethodFolder)
            {
                // For example, "D:\Methods\Run.m" resolves to
                // "D:\Methods\Run.m\DaMethod\ImsBrowser\browser.xml".
                string methodStorageFolderPath = Path.Combine(destinationPath, "DaMethod", "ImsBrowser");
                destinationFilePath = Path.Combine(methodStorageFolderPath, "browser.xml");

                // The factory check has to run before anything is deleted, because it reads the
                // file that the deletion would remove.
                if (Directory.Exists(destinationPath))
                {
                    // The file is read into a clone, so this object's values and flag are not
                    // touched by the check.
                    if (MethodFileIsFactoryInstalled(destinationFilePath))
                    {
                        UserMessage userMessage = new UserMessage(ProgramModule.DataAccess, BaseDataAccessMessages.CantOverwriteFactoryMethod);
                        throw new MSDAApplicationException(userMessage);
                    }

                    if (Directory.Exists(methodStorageFolderPath))
                    {
                        // Only the ImsBrowser subfolder is removed recursively. The rest of the .m
                        // folder stays as it is.
                        Directory.Delete(methodStorageFolderPath, true);
                    }
                }
                else if (File.Exists(destinationPath))
                {
                    // A plain file with the .m name is removed so that a folder can be created at
                    // that path.
                    File.Delete(destinationPath);
                }

                if (!Directory.Exists(methodStorageFolderPath))
                {
                    Directory.CreateDirectory(methodStorageFolderPath);
                }
            }
            else
            {
                destinationFilePath = destinationPath;
                if (File.Exists(destinationFilePath))
                {
                    File.Delete(destinationFilePath);
                }
            }

            FileStream fs = null;
            XmlWriter writer = null;
            try
            {
                // FileMode.Create truncates an existing file or creates a new one.
                fs = new FileStream(destinationFilePath, FileMode.Create);
                if (fs == null)
                {
                    throw new Exception("Couldn't create method file stream");
                }

                XmlWriterSettings settings = new XmlWriterSettings();
                // With CloseOutput set, closing the writer also closes fs. The finally block
                // relies on this.
                settings.CloseOutput = true;
                settings.Indent = true;
                settings.IndentChars = "  ";

                writer = XmlWriter.Create(fs, settings);
                if (writer == null)
                {
                    throw new Exception("Couldn't create method XmlWriter");
                }

                // The output has the form <Method><Version>1.0</Version><Parameter
                // key="...">children</Parameter></Method>.
                writer.WriteStartElement(m_xmlMethodString);
                writer.WriteElementString(m_xmlVersionString, m_version);

                IMethParameterXmlIo thisXmlIO = (this as IMethParameterXmlIo);
                // The base WriteParameter writes this set's Parameter element with its children in
                // sorted key order.
                thisXmlIO.WriteParameter(writer);

                writer.WriteEndElement();
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                throw;
            }
            finally
            {
                // Closing the writer has already closed fs, so fs is cleared here to keep it from
                // being closed a second time.
                if (writer != null)
                {
                    writer.Flush();
                    writer.Close();
                    writer = null;
                    fs = null;
                }
                // fs is closed directly only when the writer was never created.
                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }
            }
        }

        bool IImsMethod.ReadValues(string sourcePath)
        {
            if (string.IsNullOrEmpty(sourcePath))
            {
                throw new ArgumentNullException("file path must be specified");
            }

            // The extension rules are the same as in SaveValues.
            bool isMethodFolder = (Path.GetExtension(sourcePath).ToLower() == ".m");
            bool isXmlFilePath = (Path.GetExtension(sourcePath).ToLower() == ".xml");

            if (!isMethodFolder && !isXmlFilePath)
            {
                throw new ArgumentException("Method must end with a '.m' extension");
            }

            string sourceFilePath = null;
            if (isMethodFolder)
            {
                string methodFolderPath = Path.Combine(sourcePath, "DaMethod", "ImsBrowser");
                sourceFilePath = Path.Combine(methodFolderPath, "browser.xml");

                // If a ".m" path is not a folder but a file exists at that path, that file is read
                // directly as XML. If the folder exists but browser.xml does not, opening the file
                // in DoMethodRead throws FileNotFoundException.
                if (!Directory.Exists(sourcePath))
                {
                    if (File.Exists(sourcePath))
                    {
                        sourceFilePath = sourcePath;
                    }
                    else
                    {
                        throw new InvalidOperationException(
                            string.Format("method folder {0} does not exist", sourcePath));
                    }
                }
            }
            else
            {
                sourceFilePath = sourcePath;
                if (!File.Exists(sourceFilePath))
                {
                    throw new InvalidOperationException(
                        string.Format("settings file {0} does not exist", sourceFilePath));
                }
            }

            // Returns false for an empty or malformed file, or when no matching version and key
            // are found. In those cases this object's parameters stay unchanged.
            return DoMethodRead(sourceFilePath);
        }

        /// <summary>
        /// Returns false when the file does not exist. The factory flag is set from the root
        /// attribute before any version check, so the flag is reported even when the stored version
        /// differs. Read errors other than malformed XML propagate to SaveValues.
        /// </summary>
        private bool MethodFileIsFactoryInstalled(string methodFilePath)
        {
            try
            {
                bool factoryInstalled = false;
                if (File.Exists(methodFilePath))
                {
                    ImsMethodParameterSet methodInFile = VClone() as ImsMethodParameterSet;
                    methodInFile.DoMethodRead(methodFilePath);
                    factoryInstalled = (methodInFile as IImsMethod).IsFactoryMethod;
                }
                return factoryInstalled;
            }
            catch
            {
                throw;
            }
        }

        private bool DoMethodRead(string sourceFilePath)
        {
            FileStream fs = null;
            XmlReader reader = null;
            XPathDocument document = null;

            try
            {
                // The file is opened read-only, so reading never changes the file.
                fs = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read);
                if (fs == null)
                {
                    throw new Exception("Couldn't open method file stream");
                }
                // An empty file returns before the factory flag is reset, so the flag keeps its
                // previous value.
                if (fs.Length == 0)
                {
                    return false;
                }

                XmlReaderSettings settings = new XmlReaderSettings();
                settings.CloseInput = true;
                settings.IgnoreComments = true;
                settings.IgnoreWhitespace = true;

                reader = XmlReader.Create(fs, settings);
                if (reader == null)
                {
                    throw new Exception("Couldn't create method XmlReader");
                }

                bool foundMethod = false;

                try
                {
                    // Malformed XML is reported as false rather than as an exception. Other
                    // exceptions still propagate.
                    document = new XPathDocument(reader);
                }
                catch (System.Xml.XmlException)
                {
                    return false;
                }

                XPathNavigator navigator = document.CreateNavigator();

                // The flag is reset after a successful parse, so a file without the attribute
                // clears a flag left over from an earlier read.
                m_factoryMethod = false;
                // "//Method" searches the whole document. Only the first match is examined below.
                XPathExpression exprMethod = navigator.Compile("//" + m_xmlMethodString);
                XPathNodeIterator nodeIterMethod = navigator.Select(exprMethod);
                nodeIterMethod.MoveNext();
                if (nodeIterMethod.Current.HasAttributes)
                {
                    // GetAttribute returns an empty string when the attribute is absent.
                    // XmlConvert.ToBoolean accepts the XML Schema forms "true", "false", "1" and
                    // "0".
                    string factoryValue = nodeIterMethod.Current.GetAttribute(m_xmlFactoryAttribString, "");
                    if (XmlConvert.ToBoolean(factoryValue))
                    {
                        m_factoryMethod = true;
                    }
                }

                // This selects every Version element in document order, and each one is compared
                // with this object's version.
                XPathExpression exprVersion = navigator.Compile("//" + m_xmlVersionString);
                XPathNodeIterator nodeVersion = navigator.Select(exprVersion);
                string version = null;
                string tempUsageKey = (this as IMethParameter).UsageKey;
                while (nodeVersion.MoveNext())
                {             
                    version = nodeVersion.Current.Value;
                    if (version == m_version)
                    {
                        //move to the method parameters
                        navigator.MoveToRoot();
                        navigator.MoveToChild(m_xmlMethodString, "");
                        navigator.MoveToFollowing(m_xmlParameterSetString, "");
                        // The expression is absolute, so it selects the Parameter children of
                        // Method no matter where the navigator was moved just before.
                        XPathExpression exprParams = navigator.Compile("//" + m_xmlMethodString + "/" + m_xmlParameterSetString);                        
                        // Reusing nodeVersion means the outer loop continues over these Parameter
                        // nodes rather than over the remaining Version elements.
                        nodeVersion = navigator.Select(exprParams);

                        //if the first child is this method set then read the parameters into this object
                        if (nodeVersion.MoveNext())
                        {
                            // Only the first Method/Parameter element is checked. If its key
                            // differs from this set's usage key, foundMethod stays false and
                            // nothing is read.
                            string parmPsetUsageKey = nodeVersion.Current.GetAttribute(m_xmlKeyString, "");
                            if (parmPsetUsageKey == tempUsageKey)
                            {
                                foundMethod = true;
                                IMethParameterXmlIo thisXml = this as IMethParameterXmlIo;
                                // ReadParameter checks the key again and then fills each child
                                // whose key appears in the XML.
                                thisXml.ReadParameter(nodeVersion);
                            }
                        }
                    }
                }

                if (!foundMethod)
                {
                    //this file doesn't have a method for the requested version
                    return false;
                }

                return true;
            }
            catch (System.Exception ex)
            {
                String msg = ex.Message;
                throw;
            }
            finally
            {
                // The reader was created with CloseInput, so closing it also closes fs. fs is
                // closed on its own only when no reader was made.
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                    fs = null;
                }
                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }
            }
        }

        #endregion
    }
}
