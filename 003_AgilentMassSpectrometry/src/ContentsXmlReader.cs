/*
 * Reads and writes the Contents.xml metadata of an acquisition, found under AcqData in a data
 * folder or read from a stream the caller supplies. AcquireLock parses the file through ReadFile,
 * trying up to 30 times, and keeps a shared-read FileStream open as the lock until ReleaseLock.
 * ReadFile copies the parsed values into the fields only for the Init, Start and End statuses, and
 * the public properties return those cached fields. On the write side, explicit interface setters
 * fill the same fields, then WriteContentsXmlFile opens the file exclusively with the same retry
 * loop, writes the XML and closes the stream. m_fileStream and m_lockIsReadlock are shared by both
 * paths, so a read lock must be released before writing.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Threading;
using System.Globalization;

using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry
{
  /// <summary>
  /// The IContentsXmlWriter members are implemented explicitly, so the setters and the write method
  /// can only be reached through an interface reference, while ordinary users see read-only
  /// properties.
  /// </summary>
  public class ContentsXmlReader : IContentsXmlWriter
  {
    #region Constructors

    /// <summary>
    /// With a path of C:\Data\Run1.d on Windows, the folder becomes C:\Data\Run1.d\ and the
    /// contents file becomes C:\Data\Run1.d\AcqData\Contents.xml. No file is touched here, so a
    /// missing file only shows up in AcquireLock.
    /// </summary>
    public ContentsXmlReader(string dataFilePath)
    {
      // Exceptions
      if (string.IsNullOrEmpty(dataFilePath))
      {
        throw new ArgumentNullException("DataFilePath must not be null or empty");
      }

      // The ordinal suffix test adds a separator only when one is missing, so a path that already
      // ends with one is not doubled.
      if (!dataFilePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
      {
        dataFilePath = dataFilePath + Path.DirectorySeparatorChar;
      }

      m_dataFilePath = dataFilePath;

      string acqFolderPath = dataFilePath + "AcqData" + Path.DirectorySeparatorChar;

      m_contentsFilePath = acqFolderPath + "Contents.xml";

      Initialize();
    }

    /// <summary>
    /// In stream mode both paths stay null and m_fileStream is never set, so ReleaseLock never
    /// closes this stream; the caller keeps ownership of it.
    /// </summary>
    public ContentsXmlReader(System.IO.Stream dataFileStream)
    {
      m_contentsFilePath = null;

      m_UseExternalFileStream = true;

      m_ContentsFileStreamExtPassed = dataFileStream;

      Initialize();
    }

    #endregion

    #region Public methods

    #region Lock and Unlock

    // acquire read lock
    public bool AcquireLock()
    {
      // Once an End status has been loaded, the file is not reopened or reread; the cached
      // values are returned as they are and no stream is held, so ReleaseLock has nothing to
      // close.
      if (m_acquisitionStatus == AcqStatus.End)
      {
        return true;
      }

      if (!m_UseExternalFileStream)
      {
        // ensure that the contents.xml file is present
        BUF.Validate(m_contentsFilePath);
      }

      // Thirty attempts spaced 500 ms apart means about 15 seconds of waiting before the method
      // gives up and returns false.
      bool xmlFileLocked = false;
      int trialCounter = 0;
      int noOfTrials = 30;
      int attemptIntervalInMillis = 500;
      while (!xmlFileLocked && (trialCounter < noOfTrials))
      {
        try
        {
          // Any handle left from an earlier attempt or call is closed first, so each attempt opens
          // exactly one new stream.
          this.ReleaseLock();
          AcqStatus readAcqStatus = AcqStatus.NoData;
          if (m_UseExternalFileStream)
          {
            readAcqStatus = ReadFile( m_ContentsFileStreamExtPassed );
          }
          else
          {
            // FileShare.Read lets other readers share the file while a writer in another process
            // cannot truncate the file while it is being parsed; the stream stays open after the
            // read and holds the lock until ReleaseLock.
            m_fileStream = new FileStream(m_contentsFilePath, FileMode.Open,
            FileAccess.Read, FileShare.Read);
            readAcqStatus = ReadFile(m_fileStream);
          }

          // Only these three statuses count as success; the NoData and unknown cases are handled
          // inside ReadFile and do not reach this switch normally.
          switch (readAcqStatus)
          {
            case AcqStatus.Init:
            case AcqStatus.Start:
            case AcqStatus.End:
              xmlFileLocked = true;
              this.m_lockIsReadlock = true;
              break;
          }
        }
        catch (IOException)
        {
          this.ReleaseLock();
        }
        catch (Exception)
        {
          xmlFileLocked = false;
          this.ReleaseLock();
          throw;
        }

        if (!xmlFileLocked)
        {
          System.Threading.Thread.Sleep(attemptIntervalInMillis);
          trialCounter++;
        }
      }

      // On true in file mode the shared-read stream is still open, and the caller must call
      // ReleaseLock to let writers in.
      return xmlFileLocked;
    }

    // release the read lock
    public void ReleaseLock()
    {
      // Nulling the field makes a repeated call do nothing, which the retry loops and the finally
      // block rely on.
      if (m_fileStream != null)
      {
        m_fileStream.Close();
        m_fileStream = null;
      }
    }

    #endregion

    #endregion

    #region Public properties

    /// <summary>
    /// These getters return the defaults from Initialize until a read succeeds or the interface
    /// setters change them. AcqDateTimeOffset has no setter and is only filled by ReadFile.
    /// </summary>
    public AcqStatus AcqStatus
    {
      get { return m_acquisitionStatus; }
    }
    public DateTime AcqDateTime
    {
      get { return m_acquiredTime; }
    }
    public TimeSpan AcqDateTimeOffset
    {
      get { return m_acqTimeOffset; }
    }
    public string InstrumentName
    {
      get { return m_instrumentName; }
    }
    public bool LockedMode
    {
      get { return m_lockedMode; }
    }
    public string AcqSoftwareVersion
    {
      get { return m_acqSoftwareVersion; }
    }
    public MeasurementType MeasurementType
    {
      get { return m_measurementType; }
    }
    public SeparationTechnique SeparationTechnique
    {
      get { return m_separationTechnique; }
    }
    #endregion

    #region IContentsXmlWriter Members
    /// <summary>
    /// These setters change only the in-memory fields; nothing reaches disk until
    /// WriteContentsXmlFile runs.
    /// </summary>
    AcqStatus IContentsXmlWriter.AcqStatus
    {
      set { m_acquisitionStatus = value; }
    }

    DateTime IContentsXmlWriter.AcqDateTime
    {
      set { m_acquiredTime = value; }
    }

    string IContentsXmlWriter.InstrumentName
    {
      set { m_instrumentName = value; }
    }

    bool IContentsXmlWriter.LockedMode
    {
      set { m_lockedMode = value; }
    }

    string IContentsXmlWriter.AcqSoftwareVersion
    {
      set { m_acqSoftwareVersion = value; }
    }

    MeasurementType IContentsXmlWriter.MeasurementType
    {
      set { m_measurementType = value; }
    }

    SeparationTechnique IContentsXmlWriter.SeparationTechnique
    {
      set { m_separationTechnique = value; }
    }
    #endregion


    #region IContentsXmlWriter Members

    /// <summary>
    /// Opens the contents file exclusively, writes the current field values through WriteFile and
    /// closes the stream in all cases, throwing if the lock cannot be obtained.
    /// </summary>
    void IContentsXmlWriter.WriteContentsXmlFile()
    {
      // Only acquisition will call this method so m_contentsFilePath will never be null

      if (m_fileStream != null && m_lockIsReadlock)
      {
        throw new System.InvalidOperationException("Existing read lock should be released before calling WriteContentsXmlFile()");
      }
      try
      {
        FileMode fileMode = FileMode.Create;
        // If contents.xml file already exists,
        // change the fileMode to Truncate
        if (File.Exists(m_contentsFilePath))
        {
          fileMode = FileMode.Truncate;
        }
        bool xmlFileLocked = false;
        int trialCounter = 0;
        int noOfTrials = 30;
        int attemptIntervalInMillis = 500;
        while (!xmlFileLocked && (trialCounter < noOfTrials))
        {
          try
          {
            this.ReleaseLock();
            // FileShare.None blocks readers for the whole write, so a concurrent AcquireLock gets
            // an IOException and retries until this handle is closed.
            m_fileStream = new FileStream(m_contentsFilePath, fileMode,
            FileAccess.Write, FileShare.None);
            xmlFileLocked = true;
            this.m_lockIsReadlock = false;
          }
          catch (IOException)
          {
            this.ReleaseLock();
          }
          catch (Exception)
          {
            xmlFileLocked = false;
            this.ReleaseLock();
            throw;
          }

          if (!xmlFileLocked)
          {
            System.Threading.Thread.Sleep(attemptIntervalInMillis);
            trialCounter++;
          }
        }

        if (xmlFileLocked)
        {
          // Flushing before the finally block closes the stream makes sure the buffered XML is
          // written to the file.
          WriteFile(m_fileStream);
          m_fileStream.Flush();
        }
        else
        {
          // Reached after all 30 opens fail, about 15 seconds of retries.
          throw new Exception(string.Format("Could not get contents.xml write lock for {0}", m_dataFilePath));
        }
      }
      finally
      {
        // The stream is closed even when WriteFile throws, so the exclusive lock never outlives
        // this call.
        this.ReleaseLock();
      }
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Sets the defaults that the properties report before any read; the constructors both end
    /// here.
    /// </summary>
    private void Initialize()
    {
      m_lockedMode = false;
      m_fileStream = null;
      m_lockIsReadlock = true;
      m_acquisitionStatus = AcqStatus.NoData;
      m_acquiredTime = DateTime.MinValue;
      m_acqTimeOffset = BaseUtilities.NULL_TIME_SPAN;
      m_instrumentName = string.Empty;
      m_measurementType = MeasurementType.Unknown;
      m_separationTechnique = SeparationTechnique.Unspecified;
    }

    /// <summary>
    /// The whole stream is loaded into an XPathDocument, and the first Contents element anywhere in
    /// it is used. InstrumentName is required, while LockedMode, MeasurementType,
    /// SeparationTechnique and AcqSoftwareVersion keep their defaults when absent. Values go into
    /// locals first, so a read that throws leaves the earlier cached fields as they were.
    /// </summary>
    private AcqStatus ReadFile(System.IO.Stream fileStream)
    {
      XmlReader reader = System.Xml.XmlReader.Create(fileStream);
      XPathDocument xPathDocument = new XPathDocument(reader);
      XPathNavigator xPathNavigator = xPathDocument.CreateNavigator();
      XPathNodeIterator iterator = xPathNavigator.Select(@"//Contents");
      bool locked = false;
      AcqStatus acqStatus = AcqStatus.NoData;
      DateTime AcqTimestamp = DateTime.MinValue;
      TimeSpan AcqTimestampOffset = BaseUtilities.NULL_TIME_SPAN;

      double version = 0;
      string instrumentName = string.Empty;
      string acqSoftwareVersion = string.Empty;
      MeasurementType measurementType = MeasurementType.Unknown;
      SeparationTechnique separationTechnique = SeparationTechnique.Unspecified;

      if (iterator.MoveNext())
      {
        XPathNavigator node = iterator.Current;
        XPathNavigator currXPathNode = node.SelectSingleNode(@"Version");
        version = currXPathNode.ValueAsDouble;
        currXPathNode = node.SelectSingleNode(@"AcquiredTime");
        string acqDateTime = currXPathNode.Value;
        // A blank AcquiredTime leaves the timestamp at DateTime.MinValue and the offset at
        // BaseUtilities.NULL_TIME_SPAN.
        if (!string.IsNullOrWhiteSpace(acqDateTime))
        {
          BaseUtilities.ParseFileTimeStamp(acqDateTime, out AcqTimestamp, out AcqTimestampOffset);
        }

        currXPathNode = node.SelectSingleNode(@"AcqStatus");
        // The integer is cast without a range check; values outside the known statuses fall to the
        // default case below and throw NotSupportedException.
        acqStatus = (AcqStatus)currXPathNode.ValueAsInt;
        currXPathNode = node.SelectSingleNode(@"InstrumentName");
        if (currXPathNode == null)
        {
          BUF.ThrowUserMessageError(BaseDataAccessMessages.ContentsFile_Invalid, m_contentsFilePath);
        }
        instrumentName = currXPathNode.Value;
        currXPathNode = node.SelectSingleNode(@"LockedMode");
        if (currXPathNode != null)
        {
          int lockedModeInt = currXPathNode.ValueAsInt;
          // Any non-zero value counts as locked, which covers the -1 that WriteFile writes for
          // true.
          if (lockedModeInt == 0)
          {
            locked = false;
          }
          else
          {
            locked = true;
          }
        }
        currXPathNode = node.SelectSingleNode(@"MeasurementType");
        if (currXPathNode != null)
        {
          measurementType = (MeasurementType)currXPathNode.ValueAsInt;
        }
        currXPathNode = node.SelectSingleNode(@"SeparationTechnique");
        if (currXPathNode != null)
        {
          separationTechnique = (SeparationTechnique)currXPathNode.ValueAsInt;
        }

        currXPathNode = node.SelectSingleNode(@"AcqSoftwareVersion");
        if (currXPathNode != null)
        {
          acqSoftwareVersion = currXPathNode.Value;
        }
      }
      else
      {
        // Reached when the document has no Contents element at all.
        string invalidContentsFile = Agilent.MassSpectrometry.DataAnalysis.Resources.InvalidContentsFile;
        throw new Exception(string.Format(CultureInfo.CurrentUICulture, invalidContentsFile, Convert.ToString(m_contentsFilePath, CultureInfo.InvariantCulture)));
      }

      switch (acqStatus)
      {
        case AcqStatus.Init:
        case AcqStatus.Start:
        case AcqStatus.End:
          this.m_lockedMode = locked;
          this.m_acquisitionStatus = acqStatus;
          this.m_acquiredTime = AcqTimestamp;
          this.m_acqTimeOffset = AcqTimestampOffset;
          this.m_instrumentName = instrumentName;
          this.m_acqSoftwareVersion = acqSoftwareVersion;
          this.m_measurementType = measurementType;
          this.m_separationTechnique = separationTechnique;
          break;

        // In stream mode there is no folder path, so the error is reported with an empty string.
        case AcqStatus.NoData:
          if (m_UseExternalFileStream)
          {
            BUF.ThrowUserMessageError(Agilent.MassSpectrometry.DataAnalysis.BaseDataAccessMessages.Datafile_NoData, string.Empty);
          }
          else
          {
            BUF.ThrowUserMessageError(Agilent.MassSpectrometry.DataAnalysis.BaseDataAccessMessages.Datafile_NoData, m_dataFilePath);
          }
          break;

        default:
          throw new NotSupportedException(global::Agilent.MassSpectrometry.DataAnalysis.Resources.InvalidAcqStatus);
      }

      return acqStatus;
    }

    /// <summary>
    /// Writes the Contents element with Version 3 and the cached fields as strings using the
    /// invariant culture. SeparationTechnique is left out when Unspecified and AcqSoftwareVersion
    /// when empty, and ReadFile falls back to those same defaults when the elements are missing.
    /// The offset is not written on its own; it is part of the AcquiredTime text.
    /// </summary>
    private void WriteFile(FileStream fileStream)
    {
      //Contents file
      System.Xml.XmlWriter xmlWriter = null;
      try
      {
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.IndentChars = "    ";
        settings.Indent = true;

        xmlWriter = System.Xml.XmlWriter.Create(fileStream, settings);

        xmlWriter.WriteStartElement("Contents");
        xmlWriter.WriteElementString("Version", "3");

        // The round-trip "O" format of a local time includes the UTC offset and seven fractional
        // digits. ToLocalTime treats a value whose Kind is Unspecified as UTC.
        string tmp = m_acquiredTime.ToLocalTime().ToString("O");

        xmlWriter.WriteComment("Acquisition Time should be in ISO 8601 format, showing the offset from UTC of");
        xmlWriter.WriteComment("the time zone where the data was acquired.  Example \"2005-09-20T21:53:39-08:00\"");

        xmlWriter.WriteElementString("AcquiredTime", tmp);
        tmp = ((int)m_acquisitionStatus).ToString(CultureInfo.InvariantCulture);
        xmlWriter.WriteComment("AcqStatus (0 = Init / 1 = Start / 2 = End)");
        xmlWriter.WriteElementString("AcqStatus", tmp);
        xmlWriter.WriteElementString("InstrumentName", m_instrumentName);
        xmlWriter.WriteComment("LockedMode (0 = False / -1 = True)");
        // True is written as -1, following the convention in the XML comment written just above
        // it.
        xmlWriter.WriteElementString("LockedMode", m_lockedMode ? "-1" : "0");

        int measurementTypeInt = Convert.ToInt32(m_measurementType, CultureInfo.InvariantCulture);
        tmp = measurementTypeInt.ToString(CultureInfo.InvariantCulture);
        xmlWriter.WriteComment("MeasurementType 0 - Unknown / 1- Infusion / 2 - Chromatographic");
        xmlWriter.WriteElementString("MeasurementType", tmp);

        if (m_separationTechnique != SeparationTechnique.Unspecified)
        {
          int separationTechniqueInt = Convert.ToInt32(m_separationTechnique, CultureInfo.InvariantCulture);
          tmp = separationTechniqueInt.ToString(CultureInfo.InvariantCulture);
          xmlWriter.WriteComment("SeparationTechnique (Unspecified = 0, None = 1, GC  = 2, LC = 3, CE = 4)");
          xmlWriter.WriteElementString("SeparationTechnique", tmp);
        }

        if (!string.IsNullOrEmpty(m_acqSoftwareVersion))
        {
          xmlWriter.WriteElementString("AcqSoftwareVersion", m_acqSoftwareVersion);
        }

        xmlWriter.WriteEndElement();
      }
      finally
      {
        // The writer is only flushed, not closed; the FileStream under it is closed by the caller
        // through ReleaseLock.
        if (xmlWriter != null)
        {
          xmlWriter.Flush();
        }
        xmlWriter = null;
      }
    }
    #endregion

    #region private members
    private string m_dataFilePath;
    private string m_contentsFilePath;
    /// <summary>
    /// This handle is either the shared-read lock from AcquireLock or the exclusive write handle,
    /// and only ReleaseLock closes it.
    /// </summary>
    private FileStream m_fileStream;
    /// <summary>
    /// Tells WriteContentsXmlFile whether an open m_fileStream is a read lock that the caller must
    /// release first.
    /// </summary>
    private bool m_lockIsReadlock;
    private bool m_lockedMode;
    private AcqStatus m_acquisitionStatus;
    private DateTime m_acquiredTime;
    private TimeSpan m_acqTimeOffset;
    private string m_instrumentName;
    private string m_acqSoftwareVersion;
    private MeasurementType m_measurementType;
    private SeparationTechnique m_separationTechnique;
    /// <summary>
    /// Null when the object was built from a stream.
    /// </summary>
    internal string DataFilePath
    {
        get { return m_dataFilePath; }
    }
    private System.IO.Stream m_ContentsFileStreamExtPassed;
    private bool m_UseExternalFileStream = false;
    #endregion // Private Members
  };
}
