/*
 * Describes how one kind of value is stored: its data value type, its data type in the file, an
 * ID, a label, a scale factor and a storage scheme. IMsValueFmt exposes these read-only, and
 * IMsValueFmtInternal exposes them with setters. Both are implemented explicitly, so the values
 * are reached only through an interface cast. Clone goes through the copy constructor and returns
 * an independent object with the same six values.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    ///<summary>
    /// Concrete implementation of IMsValueFmt.
    ///</summary>    
    internal class MsValueFmt : IMsValueFmt, IMsValueFmtInternal
    {
        // defines these properties...
        protected DataValueType m_dataValueType;
        protected DataFileValueDataType m_fileValueDataType;
        protected short m_id;
        protected string m_label;
        protected double m_scaleFactor;
        protected PointValueStorageScheme m_storageScheme;

        // methods...
        public MsValueFmt()
        {
            // The defaults are XArrayValue, FixedPoint16, ID -1, an empty label, scale factor 1
            // and the Packed scheme. Code that needs other settings writes them through
            // IMsValueFmtInternal after construction.
            m_dataValueType = DataValueType.XArrayValue;
            m_fileValueDataType = DataFileValueDataType.FixedPoint16;
            m_id = -1;
            m_label = string.Empty;
            m_scaleFactor = 1;
            m_storageScheme = PointValueStorageScheme.Packed;
        }

        /// <summary>
        /// Copies all six fields. The label string is shared, but strings are immutable, so
        /// changing one object's label never affects the other.
        /// </summary>
        public MsValueFmt(MsValueFmt src)
        {
            m_dataValueType = src.m_dataValueType;
            m_fileValueDataType = src.m_fileValueDataType;
            m_id = src.m_id;
            m_label = src.m_label;
            m_scaleFactor = src.m_scaleFactor;
            m_storageScheme = src.m_storageScheme;
        }

#region IMsValueFmt

        IMsValueFmt IMsValueFmt.Clone()
        {
            // Returns a new MsValueFmt. Later writes through the internal interface on either
            // object do not reach the other.
            return new MsValueFmt(this);
        }

#endregion

#region IMsValueFmt properties...

        DataValueType
        IMsValueFmt.DataValueType
        {
            get { return m_dataValueType; }
        }

        DataFileValueDataType
        IMsValueFmt.FileValueDataType
        {
            get { return m_fileValueDataType; }
        }

        short
        IMsValueFmt.ID
        {
            get { return m_id; }
        }

        string
        IMsValueFmt.Label
        {
            get { return m_label; }
        }

        double
        IMsValueFmt.ScaleFactor
        {
            get { return m_scaleFactor; }
        }

        PointValueStorageScheme
        IMsValueFmt.StorageScheme
        {
            get { return m_storageScheme; }
        }

#endregion

#region IMsValueFmtInternal properties...

        DataValueType
        IMsValueFmtInternal.DataValueType
        {
            get { return m_dataValueType; }
            set { m_dataValueType = value; }
        }

        DataFileValueDataType
        IMsValueFmtInternal.FileValueDataType
        {
            get { return m_fileValueDataType; }
            set { m_fileValueDataType = value; }
        }

        short
        IMsValueFmtInternal.ID
        {
            get { return m_id; }
            set { m_id = value; }
        }

        string
        IMsValueFmtInternal.Label
        {
            get { return m_label; }
            set { m_label = value; }
        }

        double
        IMsValueFmtInternal.ScaleFactor
        {
            get { return m_scaleFactor; }
            set { m_scaleFactor = value; }
        }

        PointValueStorageScheme
        IMsValueFmtInternal.StorageScheme
        {
            get { return m_storageScheme; }
            set { m_storageScheme = value; }
        }

#endregion

    }
}
