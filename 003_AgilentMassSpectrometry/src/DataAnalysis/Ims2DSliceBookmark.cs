using System;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Implements IIms2DMapBookmark. This is basically a record
    /// containing all the info we need to extract a 2D
    /// IMS map from a dataset.
    /// </summary>
    internal class Ims2DSliceBookmark : IIms2DSliceBookmark
    {
        // Units to use and filters to use
        private AbundanceMeasure m_abundMeasure = AbundanceMeasure.Unspecified;
        private InstrumentCurveType m_instCurveType = InstrumentCurveType.Unspecified;
        /// <summary>
        /// An empty path is a valid value and only equals another empty path in the equality check.
        /// </summary>
        private string m_dataFilePath = string.Empty;
        private IMidacMsFilters m_dataFilters = null;
        private FragmentationClass m_fragClass = default(FragmentationClass);

        // How to project and restrict the dimensions
        /// <summary>
        /// X dimension is the X axis of the contour map when the bookmark is used to
        /// extract a contour map.
        /// </summary>
        private ImsDimension m_xDimension = ImsDimension.Unspecified;
        /// <summary>
        /// If X dimension is Drift Time, the Y dimension is the m/z axis of the
        /// contour map.  If the X dimension is m/z, then the Y dimension is
        /// Drift Time.
        /// </summary>
        private ImsDimension m_yDimension = ImsDimension.Unspecified;
        /// <summary>
        /// FOR FUTURE USE.
        /// </summary>
        private ImsDimension m_zDimension = ImsDimension.Unspecified;
        private IIntRange m_xRange = null;
        private IIntRange m_yRange = null;
        private IIntRange m_zRange = null;

        /// <summary>
        /// Constructor.  
        /// </summary>
        public Ims2DSliceBookmark()
        {
        }

        /// <summary>
        /// Copy constructor.  Copies from one bookmark to another
        /// </summary>
        /// <param name="src"></param>
        public Ims2DSliceBookmark(Ims2DSliceBookmark src)
        {
            // The enums and the string are copied by value; the filters and the ranges are cloned
            // so that changing the copy leaves the source unchanged.
            m_abundMeasure = src.m_abundMeasure;
            m_instCurveType = src.m_instCurveType;
            m_dataFilePath = src.m_dataFilePath;
            m_fragClass = src.m_fragClass;
            m_dataFilters = null;
            if (src.m_dataFilters != null)
            {
                m_dataFilters = src.m_dataFilters.Clone();
            }
            m_xDimension = src.m_xDimension;
            m_yDimension = src.m_yDimension;
            m_zDimension = src.m_zDimension;
            m_xRange = null;
            if (src.m_xRange != null)
            {
                m_xRange = src.m_xRange.Clone();
            }
            m_yRange = null;
            if (src.m_yRange != null)
            {
                m_yRange = src.m_yRange.Clone();
            }
            m_zRange = null;
            if (src.m_zRange != null)
            {
                m_zRange = src.m_zRange.Clone();
            }
        }

        /// <summary>
        /// Clone the object.
        /// </summary>
        /// <returns>An independent object that's an exact copy of this one.</returns>
        IIms2DSliceBookmark IIms2DSliceBookmark.Clone()
        {
            return new Ims2DSliceBookmark(this);
        }

        /// <summary>
        /// Reports whether this bookmark is identical to another one.  This
        /// can be used to decide whether a 'get map' operation must retrieve
        /// new data or whether we already have data that's suitable.
        /// </summary>
        /// <param name="other">Another bookmark, which may or may not be identical to this one.</param>
        /// <returns>True if identical</returns>
        bool IIms2DSliceBookmark.Equals(IIms2DSliceBookmark other)
        {
            // Every field takes part in the comparison. Filters and ranges must be null on both
            // sides or equal by value.
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Bookmarks for different files are not equal
            if (m_dataFilePath != other.DataFilePath)
            {
                return false;
            }
            // If different projections are used (e.g. drift time to retention time)
            // they are not equal
            if (m_xDimension != other.XDimension)
            {
                return false;
            }
            if (m_yDimension != other.YDimension)
            {
                return false;
            }
            if (m_zDimension != other.ZDimension)
            {
                return false;
            }
            if (m_fragClass != other.FragmentationClass)
            {
                return false;
            }
            if (m_abundMeasure != other.AbundanceMeasure)
            {
                return false;
            }
            if (m_instCurveType != other.InstCurveType)
            {
                return false;
            }
            // These null checks run before the value checks so that the Equals calls below never
            // get a null argument for a non-null field.
            if ((m_dataFilters == null) && (other.DataFilters != null))
            {
                return false;
            }
            if ((other.DataFilters == null) && (m_dataFilters != null))
            {
                return false;
            }
            if ((m_xRange == null) && (other.XRange != null))
            {
                return false;
            }
            if ((other.XRange == null) && (m_xRange != null))
            {
                return false;
            }
            if ((m_yRange == null) && (other.YRange != null))
            {
                return false;
            }
            if ((other.YRange == null) && (m_yRange != null))
            {
                return false;
            }
            if ((m_zRange == null) && (other.ZRange != null))
            {
                return false;
            }
            if ((other.ZRange == null) && (m_zRange != null))
            {
                return false;
            }
            if (m_dataFilters != null)
            {
                // The filters are compared through object.Equals, so the comparison depends on how
                // the filter type overrides it.
                if (!m_dataFilters.Equals((object)other.DataFilters))
                {
                    return false;
                }
            }
            if (m_xRange != null)
            {
                // The cast selects the IRange<int> equality for the ranges.
                if (!((IRange<int>)m_xRange).Equals(other.XRange))
                {
                    return false;
                }
            }
            if (m_yRange != null)
            {
                if (!((IRange<int>)m_yRange).Equals(other.YRange))
                {
                    return false;
                }
            }
            if (m_zRange != null)
            {
                if (!((IRange<int>)m_zRange).Equals(other.ZRange))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Which measure of abundance we want the slice to contain.
        /// </summary>
        AbundanceMeasure IIms2DSliceBookmark.AbundanceMeasure
        {
            get
            {
                return m_abundMeasure;
            }
            set
            {
                m_abundMeasure = value;
            }
        }
        /// <summary>
        /// Compared in Equals, so changing it stops a cached slice from matching.
        /// </summary>
        InstrumentCurveType IIms2DSliceBookmark.InstCurveType
        {
            get
            {
                return m_instCurveType;
            }
            set
            {
                m_instCurveType = value;
            }
        }
        /// <summary>
        /// What data file (.d folder) to obtain data from
        /// </summary>
        string IIms2DSliceBookmark.DataFilePath
        {
            get
            {
                return m_dataFilePath;
            }
            set
            {
                m_dataFilePath = value;
            }
        }
        /// <summary>
        /// Data filters to use while extracting the slice.
        /// </summary>
        IMidacMsFilters IIms2DSliceBookmark.DataFilters
        {
            get
            {
                return m_dataFilters;
            }
            set
            {
                m_dataFilters = value;
            }
        }
        /// <summary>
        /// Whether we are using HCD or alternating-technique data
        /// </summary>
        FragmentationClass IIms2DSliceBookmark.FragmentationClass
        {
            get
            {
                return m_fragClass;
            }
            set
            {
                m_fragClass = value;
            }
        }
        /// <summary>
        /// Which dimension is shown on the X axis.
        /// </summary>
        ImsDimension IIms2DSliceBookmark.XDimension
        {
            get
            {
                return m_xDimension;
            }
            set
            {
                m_xDimension = value;
            }
        }
        /// <summary>
        /// Low and high limit of the X dimension to allow.  The slice
        /// will contain only the values inside this range.
        /// </summary>
        IIntRange IIms2DSliceBookmark.XRange
        {
            get
            {
                return m_xRange;
            }
            set
            {
                m_xRange = value;
            }
        }

        /// <summary>
        /// Which dimension is shown on the Y axis.
        /// </summary>
        ImsDimension IIms2DSliceBookmark.YDimension
        {
            get
            {
                return m_yDimension;
            }
            set
            {
                m_yDimension = value;
            }
        }
        /// <summary>
        /// Low and high limit of the Y dimension to allow.  The slice
        /// will contain only the values inside this range.
        /// </summary>
        IIntRange IIms2DSliceBookmark.YRange
        {
            get
            {
                return m_yRange;
            }
            set
            {
                m_yRange = value;
            }
        }
        /// <summary>
        /// Which Z dimension to project.  Not implemented yet.
        /// </summary>
        ImsDimension IIms2DSliceBookmark.ZDimension
        {
            get
            {
                return m_zDimension;
            }
            set
            {
                m_zDimension = value;
            }
        }
        /// <summary>
        /// Low and high limit of the Z dimension to allow.  Not implemented yet.
        /// </summary>
        IIntRange IIms2DSliceBookmark.ZRange
        {
            get
            {
                return m_zRange;
            }
            set
            {
                m_zRange = value;
            }
        }

        /// <summary>
        /// The type check admits only Ims2DSliceBookmark, and the last line passes an
        /// Ims3DSliceBookmark cast of it.
        /// </summary>
        public override bool Equals(object obj)
        {
            if ((obj == null) || (GetType() != obj.GetType()))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return Equals(obj as Ims3DSliceBookmark);
        }

        /// <summary>
        /// Hashing is by reference while equality is by value, so equal bookmarks can have
        /// different hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
