/*
 * Records the settings a 3D IMS slice was built from so the slice can be re-created later: the
 * data file path, three axis dimensions, an abundance measure, MS data filters and an integer z
 * range. All state sits in private fields that are reached only through explicit
 * IIms3DSliceBookmark properties, so callers must hold the interface type to read or set it. The
 * copy constructor backs the interface Clone. Object.Equals funnels into the interface Equals,
 * which compares every field.
 */
using System;
using System.Linq;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Holds provenance information from which a C.A.G. object can reliably
    /// re-create itself.
    /// </summary>
    // --------------------------------------------------------------------
    internal class Ims3DSliceBookmark : IIms3DSliceBookmark
    {
        private AbundanceMeasure m_abundMeasure;
        private String m_dataFilePath;
        /// <summary>
        /// m_dataFilters and m_zRange may be null, meaning "not set"; the copy constructor and
        /// Equals both test for null before touching them.
        /// </summary>
        private IMidacMsFilters m_dataFilters;
        private ImsDimension m_xDimension;
        private ImsDimension m_yDimension;
        private ImsDimension m_zDimension;
        private IIntRange m_zRange;

        public Ims3DSliceBookmark()
        {
            m_abundMeasure = AbundanceMeasure.Unspecified;
            // The path starts as String.Empty rather than null. The != comparison in Equals
            // therefore treats an unset path and a null path assigned later as different values.
            m_dataFilePath = String.Empty;
            m_dataFilters = null;
            m_xDimension = ImsDimension.Unspecified;
            m_yDimension = ImsDimension.Unspecified;
            m_zDimension = ImsDimension.Unspecified;
            m_zRange = null;
        }

        public Ims3DSliceBookmark(Ims3DSliceBookmark src)
        {
            m_abundMeasure = src.m_abundMeasure;
            m_dataFilePath = src.m_dataFilePath;
            // The filters and z-range are reset to null first and replaced only when the source
            // has them. The copy takes the result of their own Clone methods, while the path and
            // enum values are assigned directly.
            m_dataFilters = null;
            if (src.m_dataFilters != null)
            {
                m_dataFilters = src.m_dataFilters.Clone();
            }
            m_xDimension = src.m_xDimension ;
            m_yDimension = src.m_yDimension ;
            m_zDimension = src.m_zDimension;
            m_zRange = null;
            if (src.m_zRange != null)
            {
                m_zRange = src.m_zRange.Clone();
            }
        }


        IIms3DSliceBookmark IIms3DSliceBookmark.Clone() { return new Ims3DSliceBookmark(this); }

        Boolean IIms3DSliceBookmark.Equals(IIms3DSliceBookmark other)
        {
            if (other == null)
            {
                return false;
            }

            if (Object.ReferenceEquals(this, other)== true)
            {
                return true;
            }

            // Scalar fields are compared first because they are cheap. String != compares by
            // value, so two bookmarks with the same path text match.
            if( (m_dataFilePath != other.DataFilePath) ||
                (m_xDimension != other.XDimension) ||
                (m_yDimension != other.YDimension) ||
                (m_zDimension != other.ZDimension) ||
                (m_abundMeasure != other.AbundanceMeasure))
            {
                return false;
            }
            // Rejects a pair where exactly one side lacks filters or a z-range. After this check,
            // both are null or both are set, and two nulls count as equal.
            if( ((m_dataFilters == null) && (other.DataFilters != null)) ||
                ((other.DataFilters == null) && (m_dataFilters != null)) ||
                ((m_zRange == null) && (other.ZRange != null)) ||
                ((other.ZRange == null) && (m_zRange != null)) )
            {
                return false;
            }

            // Runs only when both sides hold filters; equality is left to the filter object's own
            // Equals.
            if ((m_dataFilters != null && (m_dataFilters.Equals(other.DataFilters) == false)))
            {
                return false;
            }
            if (m_zRange != null && (m_zRange.Equals(other.ZRange) == false))
                {
                return false;
            }
            return true;
        }



        AbundanceMeasure IIms3DSliceBookmark.AbundanceMeasure { get { return m_abundMeasure; } set { m_abundMeasure = value; } }

        String IIms3DSliceBookmark.DataFilePath { get { return m_dataFilePath; } set { m_dataFilePath = value; } }

        IMidacMsFilters IIms3DSliceBookmark.DataFilters { get { return m_dataFilters; } set { m_dataFilters = value; } }

        ImsDimension IIms3DSliceBookmark.XDimension { get { return m_xDimension; } set { m_xDimension = value; } }

        ImsDimension IIms3DSliceBookmark.YDimension { get { return m_yDimension; } set { m_yDimension = value; } }

        ImsDimension IIms3DSliceBookmark.ZDimension { get { return m_zDimension; } set { m_zDimension = value; } }

        IIntRange IIms3DSliceBookmark.ZRange { get { return m_zRange; } set { m_zRange = value; } }


        public override bool Equals(Object obj)
        {
            // Requires the exact same runtime type, so a subclass instance never equals an
            // Ims3DSliceBookmark even if every field matches.
            if (obj == null ||
                GetType() != obj.GetType())
            {
                return false;
            }
            if (Object.ReferenceEquals(this, obj) == true)
            {
                return true;
            }
            // The type check above guarantees the cast succeeds, so the interface Equals receives
            // a non-null bookmark.
            return ((IIms3DSliceBookmark) this).Equals(obj as Ims3DSliceBookmark);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
