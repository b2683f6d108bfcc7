/*
 * Describes the layout of one mass spectrum: its compression scheme, ID, storage mode, X sampling
 * type, and a set of per-point value formats keyed by a short ID. Callers holding IMsSpectrumFmt
 * can only read these settings. Code holding IMsSpectrumFmtInternal fills them in by setting the
 * scalar properties and calling AddValueFmt for each value format. The X and Y formats are not
 * stored separately; they are found by scanning the value formats for matching DataValueType
 * kinds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    internal class MsSpecFmt : IMsSpectrumFmt, IMsSpectrumFmtInternal
    {
        #region construction
        public MsSpecFmt()
        {
            m_compressionScheme = CompressionScheme.None;
            // The ID starts at -1 until it is set through IMsSpectrumFmtInternal.ID.
            m_id = -1;
            m_storageMode = default(MSStorageMode);
            m_xSamplingType = default(XSamplingType);

            m_valueFmtDict = new Dictionary<short, IMsValueFmt>();
        }

        public MsSpecFmt(MsSpecFmt src)
        {
            m_compressionScheme = src.m_compressionScheme;
            m_id = src.m_id;
            m_storageMode = src.m_storageMode;
            m_xSamplingType = src.m_xSamplingType;

            // Building a new dictionary means that adding or clearing formats on the copy leaves
            // the source unchanged. Both dictionaries still refer to the same value-format
            // objects.
            m_valueFmtDict = new Dictionary<short, IMsValueFmt> (src.m_valueFmtDict);
        }

        IMsSpectrumFmt IMsSpectrumFmt.Clone()
        {
            return new MsSpecFmt(this);
        }

        #endregion

        #region public members
        CompressionScheme IMsSpectrumFmt.CompressionScheme
        {
            get { return m_compressionScheme; }
        }

        short IMsSpectrumFmt.ID
        {
            get { return m_id; }
        }

        MSStorageMode IMsSpectrumFmt.MsStorageMode
        {
            get { return m_storageMode; }
        }

        int IMsSpectrumFmt.NumValuesPerPoint
        {
            get { return m_valueFmtDict.Count; }
        }

        IMsValueFmt IMsSpectrumFmt.PointValueFmt(short pointFmtId)
        {
            // Lookup here is by a format's own ID, not by its position; compare the int overload
            // below.
            if( m_valueFmtDict.ContainsKey(pointFmtId))
                return m_valueFmtDict[pointFmtId];

            throw new ArgumentOutOfRangeException("Specified ID not present in the collection");
        }

        IMsValueFmt IMsSpectrumFmt.PointValueFmt(int fmtIdx)
        {
            // Lookup by position walks the dictionary in its enumeration order. For example, with
            // three formats, fmtIdx 2 returns the third entry enumerated and fmtIdx 3 throws. Each
            // call costs time linear in the count.
            if( fmtIdx < 0 || fmtIdx >= m_valueFmtDict.Count)
                throw new IndexOutOfRangeException();

            int i = 0;
            foreach( KeyValuePair<short, IMsValueFmt> pair in m_valueFmtDict)
            {
                if( fmtIdx == i++)
                    return pair.Value;
            }
            return null;
        }

        IMsValueFmt IMsSpectrumFmt.XValueFmt
        {
            get
            {
                DataValueType dvt;
                // Returns the first value format of any of the three X-axis kinds, or null if none
                // has been added yet.
                foreach( KeyValuePair<short, IMsValueFmt> pair in m_valueFmtDict)
                {
                    dvt = pair.Value.DataValueType;
                    if (dvt == DataValueType.XAxisDouble || dvt == DataValueType.XAxisFloat
                        || dvt == DataValueType.XAxisLong)
                    {
                        return pair.Value;
                    }
                }
                return null;
            }
        }

        IMsValueFmt IMsSpectrumFmt.YValueFmt
        {
            get
            {
                DataValueType dvt;
                foreach( KeyValuePair<short, IMsValueFmt> pair in m_valueFmtDict)
                {
                    dvt = pair.Value.DataValueType;
                    // Only YAxisGeneric counts as the Y format, and the first match found wins.
                    if (dvt == DataValueType.YAxisGeneric)
                    {
                        return pair.Value;
                    }
                }
                return null;
            }
        }

        XSamplingType IMsSpectrumFmt.XSamplingType
        {
            get { return m_xSamplingType; }
        }

        #endregion

        #region private data members

        private CompressionScheme m_compressionScheme;
        private short m_id;
        private MSStorageMode m_storageMode;
        private XSamplingType m_xSamplingType;

        private Dictionary<short, IMsValueFmt> m_valueFmtDict;
        #endregion

        #region IMsSpectrumFmtInternal Members

        /// <summary>
        /// These setters are only reachable through the internal interface, so readers of
        /// IMsSpectrumFmt see fixed values.
        /// </summary>
        CompressionScheme IMsSpectrumFmtInternal.CompressionScheme
        {
            get
            {
                return m_compressionScheme;
            }

            set
            {
                m_compressionScheme = value;
            }
        }

        short IMsSpectrumFmtInternal.ID
        {
            get
            {
                return m_id;
            }

            set
            {
                m_id = value;
            }
        }

        MSStorageMode IMsSpectrumFmtInternal.MsStorageMode
        {
            get
            {
                return m_storageMode;
            }

            set
            {
                m_storageMode = value;
            }
        }

        XSamplingType IMsSpectrumFmtInternal.XSamplingType
        {
            get
            {
                return m_xSamplingType;
            }

            set
            {
                m_xSamplingType = value;
            }
        }

        void IMsSpectrumFmtInternal.AddValueFmt(IMsValueFmt fmt)
        {
            short id = fmt.ID;

            // IDs must be non-negative and unique. For example, adding a second format with ID 0
            // throws and leaves the first one in place.
            if (id < 0 || m_valueFmtDict.ContainsKey(id))
                throw new ArgumentException("Format does not have a valid, unique ID");

            m_valueFmtDict.Add(id, fmt);
        }

        void IMsSpectrumFmtInternal.ClearPointFormats()
        {
            // Afterwards NumValuesPerPoint is 0 and XValueFmt and YValueFmt return null, while
            // compression, ID, storage mode and sampling type are kept.
            m_valueFmtDict.Clear();
        }

        #endregion
    }
}
