using System;
using System.Collections;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
  /// <summary>
  /// Holds a complete set of OldFrameRecord objects.
  /// </summary>
  /// <remarks>
  /// Clients who want to process the collection's data efficiently may want to have
  /// the FrameRecordCollection guarantee that any methods and scan records referenced 
  /// by the frame records actually exist. They ensure this by calling LinkToMethods()
  /// and LinkToScanRecords() to establish these links.
  /// Any attempt to add or remove items from the collection automatically invalidates
  /// these links, so clients that wish to take advantage of the links should make all
  /// of the edits before resolving the links.
  /// Client methods that access frame records do not have to resolve the links before
  /// accessing these pieces of data. However, having the records' links resolved makes
  /// those operations significantly faster.
  /// In many cases, all of the data for the frame records is needed, and the bulk
  /// of that data comes from the method and scan files.  Therefore, in this situation
  /// the programmer may find that it is more efficient to construct the frame record
  /// collection but then immediately resolve the method and scan links before proceeding
  /// to access any of the frame records.
  /// </remarks> 
  class OldFrameRecordCollection : IDictionary<Int16, IImsFrameRecord>
  {
    /// <summary>
    /// Used only to name the file in the out-of-range message from FrameIdFromFrameIndex.
    /// </summary>
    private string m_filePath;
    private ImsFrameBinHeader m_frameBinFileHeader;

    /// <summary>
    /// Starts empty and unlinked, so LinkToMethods and LinkToScanRecords must be called after
    /// records are added before the links can be relied on.
    /// </summary>
    public OldFrameRecordCollection(string filePath)
    {
      m_dict = new Dictionary<Int16, IImsFrameRecord>();
      m_frameBinFileHeader = null;
      m_filePath = filePath;

      // Resets the cached id list and both link flags so a new collection never reports itself as
      // linked.
      this.MarkDirty();
    }

    #region Properties

    /// <summary>
    /// Gets the value associated with the specified key.
    /// </summary>
    public IImsFrameRecord this[short key]
    {
      // Routes through the explicit interface members so that edits made here also mark the
      // collection dirty.
      get { return ((IDictionary<Int16, IImsFrameRecord>)this)[key]; }
      set{ ((IDictionary<Int16, IImsFrameRecord>)this)[key] = value; }
    }

    /// <summary>
    /// Gets the number of elements contained in the collection.
    /// </summary>
    public int Count
    {
      get { return ((ICollection<KeyValuePair<Int16, IImsFrameRecord>>)this).Count; }
    }

    /// <summary>
    /// Gets an ICollection containing the keys of the dictionary
    /// </summary>
    public ICollection<Int16> Keys
    {
      get { return ((IDictionary<Int16, IImsFrameRecord>)this).Keys; }
    }

    /// <summary>
    /// Gets an ICollection containing the values in the dictionary
    /// </summary>
    public ICollection<IImsFrameRecord> Values
    {
      get { return ((IDictionary<Int16,IImsFrameRecord>)this).Values; }
    }


    #endregion



    public bool ContainsKey(short key)
    {
      return ((IDictionary<Int16, IImsFrameRecord>)this).ContainsKey(key);
    }



    public void Add(short key, IImsFrameRecord value)
    {
      ((IDictionary<Int16, IImsFrameRecord>)this).Add(key, value);
    }


    /// <summary>
    /// Index order follows the dictionary's enumeration order, cached in FrameIdList; any add or
    /// remove rebuilds it, so an index is only stable between edits.
    /// </summary>
    public short FrameIdFromFrameIndex(int frameIdx)
    {
      Int16[] idList = FrameIdList();

      // Reports frameIdx + 1 because the message speaks in frame numbers: index 0 is frame 1.
      if ((frameIdx < 0) || (frameIdx >= idList.Length))
      {
        string sMsg = BaseUtilities.GetResourceString(FAResourceKeys.FRAME_NUM_OUT_OF_RANGE, true);
        throw new ArgumentOutOfRangeException(string.Format(sMsg, frameIdx + 1, m_filePath));
      }

      return idList[frameIdx];
    }

    // Frame numbers start counting at 1 (while collection indexes start at 0)
    public short FrameIdFromFrameNumber(int frameNumber)
    {
      // Frame number 1 maps to index 0; frame number 0 or below is rejected as out of range.
      return FrameIdFromFrameIndex(frameNumber - 1);
    }



    /// <summary>
    /// Establish links from FrameRecords to their Frame Methods, and from
    /// FrameMethods to their FrameRecords.
    /// </summary>
    public void LinkToMethods(ImsFrameMethodCollection frameMethods)
    {
      // Does nothing when already linked or when given null, so the flag stays false after a null
      // argument and a later call can still link.
      if (m_methodsLinked || (frameMethods == null))
      {
        return;
      }

      IImsFrameRecord frame;
      Int16 id;
      foreach (KeyValuePair<Int16, IImsFrameRecord> keyVal in m_dict)
      {
        frame = keyVal.Value;
        id = frame.FrameMethodId;

        // Every frame must name an existing method; the first missing one throws and leaves the
        // flag unset, but frames visited earlier keep their new method.
        if (frameMethods.ContainsKey(id))
        {
          frame.FrameMethod = frameMethods[id];
        }
        else
        {
          // Throwing here leaves m_methodsLinked false, so a retry with a complete method
          // collection relinks every frame.
          throw new Exception("No IMS frame method for ID " + frame.FrameMethodId);
        }
      }

      m_methodsLinked = true;
    }



    /// <summary>
    /// Establish links from FrameRecords to their ScanRecords, and from
    /// ScanRecords to their FrameRecords.
    /// </summary>
    public void LinkToScanRecords(ImsScanRecordCollection scanRecords)
    {
      // A second call is skipped while linked, which keeps scan references from being added twice
      // to the same frame.
      if (m_scanRecordsLinked || (scanRecords == null))
      {
        return;
      }

      IImsScanRecord scan;
      Int16 scanFrameId;
      IImsFrameRecord frame;
      foreach (KeyValuePair<int, IImsScanRecord> keyVal in scanRecords)
      {
        scan = keyVal.Value;
        scanFrameId = scan.FrameID;

        // A scan naming an absent frame aborts linking; scans already processed stay attached and
        // the flag stays false, so a retry would add their references again.
        if (!m_dict.ContainsKey(scanFrameId))
        {
          throw new Exception("An MSScan.bin record specifies a FrameID that does not exist");
        }

        frame = m_dict[scanFrameId];
        frame.AddScanRecordReference(scan);
        
        ((ImsScanRecord)scan).FrameValue = frame;

      }

      m_scanRecordsLinked = true;
    }


    public ImsFrameBinHeader FrameBinFileHeader
    {
      get { return m_frameBinFileHeader; }
      set { m_frameBinFileHeader = value; }
    }



    #region Dictionary Implementation

    /// <summary>
    /// Every mutating member calls MarkDirty, so the id list and both link flags are invalidated on
    /// any change.
    /// </summary>
    void IDictionary<short, IImsFrameRecord>.Add(short key, IImsFrameRecord value)
    {
      m_dict.Add(key, value);
      MarkDirty();
    }


    bool IDictionary<short, IImsFrameRecord>.ContainsKey(short key)
    {
      return m_dict.ContainsKey(key);
    }


    ICollection<short> IDictionary<short, IImsFrameRecord>.Keys
    {
      get { return m_dict.Keys; }
    }

    bool IDictionary<short, IImsFrameRecord>.Remove(short key)
    {
      // Marks dirty even when the key is absent and nothing is removed.
      MarkDirty();
      return m_dict.Remove(key);
    }

    bool IDictionary<short, IImsFrameRecord>.TryGetValue(short key, out IImsFrameRecord value)
    {
      return m_dict.TryGetValue(key, out value);
    }


    ICollection<IImsFrameRecord> IDictionary<short, IImsFrameRecord>.Values
    {
      get { return m_dict.Values; }
    }


    IImsFrameRecord IDictionary<short, IImsFrameRecord>.this[short key]
    {
      get
      {
        return m_dict[key];
      }
      set
      {
        // Setting a value calls MarkDirty, so link flags are cleared until the new record is linked.
        m_dict[key] = value;
        MarkDirty();
      }
    }

    void ICollection<KeyValuePair<Int16, IImsFrameRecord>>.Add(KeyValuePair<Int16, IImsFrameRecord> item)
    {
      ((ICollection<KeyValuePair<Int16, IImsFrameRecord>>)m_dict).Add(item);
      MarkDirty();
    }

    void ICollection<KeyValuePair<Int16, IImsFrameRecord>>.Clear()
    {
      m_dict.Clear();
      MarkDirty();
    }

    bool ICollection<KeyValuePair<Int16, IImsFrameRecord>>.Contains(KeyValuePair<Int16, IImsFrameRecord> item)
    {
      return ((ICollection<KeyValuePair<Int16, IImsFrameRecord>>)m_dict).Contains(item);
    }

    void ICollection<KeyValuePair<Int16, IImsFrameRecord>>.CopyTo(KeyValuePair<Int16, IImsFrameRecord>[] array, int arrayIndex)
    {
      ((ICollection<KeyValuePair<Int16, IImsFrameRecord>>)m_dict).CopyTo(array, arrayIndex);
    }

    int ICollection<KeyValuePair<Int16, IImsFrameRecord>>.Count
    {
      get { return m_dict.Count; }
    }


    bool ICollection<KeyValuePair<Int16, IImsFrameRecord>>.IsReadOnly
    {
      get { return ((ICollection<KeyValuePair<Int16, IImsFrameRecord>>)m_dict).IsReadOnly; }
    }

    bool ICollection<KeyValuePair<Int16, IImsFrameRecord>>.Remove(KeyValuePair<Int16, IImsFrameRecord> item)
    {
      // Marks dirty whether or not the pair was found.
      MarkDirty();
      return ((ICollection<KeyValuePair<Int16, IImsFrameRecord>>)m_dict).Remove(item);
    }

    System.Collections.Generic.IEnumerator<KeyValuePair<Int16, IImsFrameRecord>> IEnumerable<KeyValuePair<Int16, IImsFrameRecord>>.GetEnumerator()
    {
      return ((IEnumerable<KeyValuePair<Int16, IImsFrameRecord>>)m_dict).GetEnumerator();
    }

    IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return ((IEnumerable)m_dict).GetEnumerator();
    }

    #endregion



    #region Private stuff

    private void MarkDirty()
    {
      // Null signals FrameIdList to rebuild its cache on next use.
      m_frameIdList = null;

      m_methodsLinked = false;
      m_scanRecordsLinked = false;
    }

    private Int16[] FrameIdList()
    {
      // If the cached list of frame ids is no longer valid, reconstruct it.
      if (m_frameIdList == null)
      {
        // Keys are copied once in enumeration order; the array is reused until the next MarkDirty.
        m_frameIdList = new Int16[m_dict.Count];
        
        int idx = 0;
        foreach (KeyValuePair<Int16, IImsFrameRecord> keyVal in m_dict)
        {
          m_frameIdList[idx++] = keyVal.Key;
        }
      }

      return m_frameIdList;
    }

    private Dictionary<Int16, IImsFrameRecord> m_dict;
    private Int16[] m_frameIdList;  // A cached list of the frame ids, for easy lookup by index

    bool m_methodsLinked;
    bool m_scanRecordsLinked;
    #endregion

  }
}
