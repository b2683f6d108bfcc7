/*
 * Holds a set of spectrum-extraction settings, such as scan IDs, flight-time bin limits, abundance
 * limit, isotope width, TOF bin width and a TOF mass calibration, and exposes them through two
 * explicitly implemented interfaces, IExtractDetailsMsSpec and the MIDAC IMidacMsDetailsSpec.
 * Values owned by this class live in its private fields. The filter-style values (polarity,
 * ionization, MS level, scan type, storage mode, ranges, fragmentation settings) are handed on to
 * the IMidacMsFilters implementation of the same object through m_iBase. Several
 * IExtractDetailsMsSpec properties route through their IMidacMsDetailsSpec counterparts, so both
 * interfaces read and write one shared state. Every constructor and VClear runs Init, which sets
 * m_iBase and restores the defaults; clearing, equality and cloning are supplied as overrides of
 * the base class's VClear, VEquals and VClone.
 */
using System;
using Agilent.MassSpectrometry;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// This class holds all the data used to perform calls to all the IExtractDetailsSpec() methods. It is publicly available in some interfaces and internally in others.
    /// </summary>
    internal class ExtractDetailsMsSpec
	    : MsDetailAndFilterBase, IExtractDetailsMsSpec, IExtractDetails, Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec
    {
	    /// <summary>
	    /// Points at this same object, typed as IMidacMsFilters, so explicitly implemented
	    /// interface members can be reached without a cast at every use; Init assigns it, so every
	    /// constructor and VClear must keep calling Init before any delegating property below is
	    /// used.
	    /// </summary>
	    private IMidacMsFilters m_iBase; // shorthand for the base interface we implement

	    // new definitions of IExtractDetails members
        private double m_abundanceLimit;
        private bool m_fragmentationEnergyFromAcqMethod;
        private bool m_fragmentorVoltageFromAcqMethod;
        private double m_isotopeWidth;
        private bool m_isPrimary;
        /// <summary>
        /// Flight-time bin limits; Init sets both to -1, which is what a fresh or cleared instance
        /// reports until a caller sets them.
        /// </summary>
        private int m_maxFlightTimeBin;
        private int m_minFlightTimeBin;
        private int m_mzOfInterestZ;
        private int m_numCombinedSpectra;
        private int m_parentScanID;
        private int m_scanId;
        private double m_tofBinWidth;
        /// <summary>
        /// Shared rather than duplicated by the copy constructor, and so by VClone; VEquals
        /// compares it with object.Equals, so two specs holding distinct calibration objects match
        /// only if that type's Equals says so.
        /// </summary>
        private ITofCal m_tofMassCal;

	    /// <summary>
        /// Initializes a new instance of the ExtractDetailsMsSpec class.
        /// </summary>
	    public ExtractDetailsMsSpec()
        {
            // The base part is built by the base parameterless constructor, and Init then sets
            // m_iBase and every field here to its default.
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the ExtractDetailsMsSpec class.
        /// </summary>
        /// <param name="src">The src extract details spec.</param>
        /// <remarks>
        /// @note   Still want to create deep copies of all the data, just not the ITofCal cal
        /// dependency.
        /// </remarks>
        public ExtractDetailsMsSpec(ExtractDetailsMsSpec src)
            : base(src)
        {
            // Init runs first so m_iBase points at the new object, and the field copies that
            // follow then overwrite its defaults.
            Init();
            this.m_abundanceLimit = src.m_abundanceLimit;
            this.m_fragmentationEnergyFromAcqMethod = src.m_fragmentationEnergyFromAcqMethod;
            this.m_fragmentorVoltageFromAcqMethod = src.m_fragmentorVoltageFromAcqMethod;
            this.m_isotopeWidth = src.m_isotopeWidth;
            this.m_isPrimary = src.m_isPrimary;
            this.m_maxFlightTimeBin = src.m_maxFlightTimeBin;
            this.m_minFlightTimeBin = src.m_minFlightTimeBin;
            this.m_mzOfInterestZ = src.m_mzOfInterestZ;
            this.m_numCombinedSpectra = src.m_numCombinedSpectra;
            this.m_parentScanID = src.m_parentScanID;
            this.m_scanId = src.m_scanId;
            this.m_tofBinWidth = src.m_tofBinWidth;

            // same time mass calibration
            this.m_tofMassCal = null;
            // The new spec ends up holding the same calibration reference as src, or null when src
            // has none, so later changes to that calibration object are seen by both specs.
            if (src.m_tofMassCal != null)
            {
                this.m_tofMassCal = src.m_tofMassCal;
            }
        }

        /// <summary>
        /// Copies only the base part from src, and every field of this class starts at its Init
        /// default; because constructors are chosen by the static type, an ExtractDetailsMsSpec
        /// passed as MsDetailAndFilterBase also lands here and loses its own settings.
        /// </summary>
        internal ExtractDetailsMsSpec(MsDetailAndFilterBase src)
            : base(src)
        {
            Init();
        }

        /// <summary>
        /// Resets ExtractDetailsMsSpec object to the default state.
        /// </summary>
        protected override void VClear()
        {
            // The base state is cleared before Init restores this class's defaults, including
            // m_iBase.
            base.VClear();
            Init();
        }

        /// <summary>
        /// Indicates whether the specified ExtractDetailsMsSpec object matches the current object.
        /// </summary>
        /// <param name="other">The other object.</param>
        /// <returns>
        /// true if equal, else false.
        /// </returns>
        protected override bool VEquals(object other)
        {
            // When the base comparison fails, none of this class's fields are checked.
            if (!base.VEquals(other))
            {
                return false;
            }

            var oth = other as ExtractDetailsMsSpec;
            // Doubles go through EqualDoubles so two unset NaN values count as equal; for example
            // two freshly built specs match on abundance limit, isotope width and TOF bin width
            // even though NaN == NaN is false in C#. Other fields use plain equality, and the
            // calibration uses object.Equals, which is true for two nulls or the same reference.
            if (  (!this.EqualDoubles(this.m_abundanceLimit, oth.m_abundanceLimit))
                  || (this.m_fragmentationEnergyFromAcqMethod != oth.m_fragmentationEnergyFromAcqMethod)
                  || (this.m_fragmentorVoltageFromAcqMethod != oth.m_fragmentorVoltageFromAcqMethod)
                  || (!this.EqualDoubles(this.m_isotopeWidth, oth.m_isotopeWidth))
                  || (this.m_isPrimary != oth.m_isPrimary)
                  || (this.m_maxFlightTimeBin != oth.m_maxFlightTimeBin)
                  || (this.m_minFlightTimeBin != oth.m_minFlightTimeBin)
                  || (this.m_mzOfInterestZ != oth.m_mzOfInterestZ)
                  || (this.m_numCombinedSpectra != oth.m_numCombinedSpectra)
                  || (this.m_parentScanID != oth.m_parentScanID)
                  || (this.m_scanId != oth.m_scanId)
                  || (!this.EqualDoubles(this.m_tofBinWidth, oth.m_tofBinWidth))
                  || (!object.Equals(this.m_tofMassCal, oth.m_tofMassCal)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Implementation of the clone method.
        /// </summary>
        /// <returns>
        /// <see cref="MsDetailAndFilterBase"/> reference to heap object.
        /// </returns>
        /// <remarks>
        /// NOTE: MsDetailAndFilterBase.Clone() is the only comparable version of Clone(), but we won't be able to contrast answers since interfaces are different!
        /// </remarks>
        protected override MsDetailAndFilterBase VClone()
        {
            // Cloning goes through the copy constructor, so the clone shares the TOF mass
            // calibration with this object.
            return new ExtractDetailsMsSpec(this);
        }

        #region IExtractDetailsMsSpec Members

        IExtractDetailsMsSpec IExtractDetailsMsSpec.Clone()
        {
            // Calls Clone through the IMidacMsFilters view of this object and casts the result;
            // the as cast gives null if what comes back does not implement IExtractDetailsMsSpec.
            return m_iBase.Clone() as IExtractDetailsMsSpec;
        }

        /// <summary>
        /// Kept only in this class's own field and not handed on to the filter interface; Init sets
        /// it to false.
        /// </summary>
        bool IExtractDetailsMsSpec.FragmentationEnergyIsFromAcqMethod
        {
            get
            {
                return m_fragmentationEnergyFromAcqMethod;
            }

            set
            {
                m_fragmentationEnergyFromAcqMethod = value;
            }
        }

        bool IExtractDetailsMsSpec.FragmentorVoltageIsFromAcqMethod
        {
            get
            {
                return m_fragmentorVoltageFromAcqMethod;
            }

            set
            {
                m_fragmentorVoltageFromAcqMethod = value;
            }
        }

        /// <summary>
        /// IonizationMode and the MIDAC Ionization are converted by casting, which keeps the
        /// underlying numeric value, so the mapping holds only while both enums give matching
        /// members the same numbers; the same holds for polarity, MS level, scan type and storage
        /// mode below.
        /// </summary>
        IonizationMode IExtractDetailsMsSpec.IonizationMode
        {
            get
            {
                return (IonizationMode)m_iBase.IonizationMode;
            }

            set
            {
                m_iBase.IonizationMode = (Ionization)value;
            }
        }

        IonPolarity IExtractDetailsMsSpec.IonPolarity
        {
            get
            {
                return (IonPolarity)m_iBase.IonPolarity;
            }

            set
            {
                m_iBase.IonPolarity = (Polarity)value;
            }
        }

        double IExtractDetailsMsSpec.IsotopeWidth
        {
            get
            {
                return m_isotopeWidth;
            }

            set
            {
                m_isotopeWidth = value;
            }
        }

        bool IExtractDetailsMsSpec.IsPrimary
        {
            get
            {
                return m_isPrimary;
            }

            set
            {
                m_isPrimary = value;
            }
        }

        int IExtractDetailsMsSpec.MaxFlightTimeBin
        {
            get
            {
                return m_maxFlightTimeBin;
            }

            set
            {
                m_maxFlightTimeBin = value;
            }
        }

        int IExtractDetailsMsSpec.MinFlightTimeBin
        {
            get
            {
                return m_minFlightTimeBin;
            }

            set
            {
                m_minFlightTimeBin = value;
            }
        }

        /// <summary>
        /// Stored by the filter side; this property only converts between MSLevel and the MIDAC
        /// MsLevel by numeric value.
        /// </summary>
        MSLevel IExtractDetailsMsSpec.MsLevel
        {
            get
            {
                return (MSLevel)m_iBase.MsLevel;
            }

            set
            {
                m_iBase.MsLevel = (MsLevel)value;
            }
        }

        MSScanType IExtractDetailsMsSpec.MsScanType
        {
            get
            {
                return ((MSScanType)m_iBase.MsScanType);
            }

            set
            {
                m_iBase.MsScanType = ((Agilent.MassSpectrometry.MIDAC.MsScanType)(value));
            }
        }

        MSStorageMode IExtractDetailsMsSpec.MsStorageMode
        {
            get
            {
                return (MSStorageMode)m_iBase.MsStorageMode;
            }

            set
            {
                m_iBase.MsStorageMode = (MsStorageMode)value;
            }
        }

        /// <summary>
        /// Charge state paired with the m/z of interest; Init sets it to 0.
        /// </summary>
        int IExtractDetailsMsSpec.MzOfInterestChargeState
        {
            get
            {
                return m_mzOfInterestZ;
            }

            set
            {
                m_mzOfInterestZ = value;
            }
        }

        /// <summary>
        /// Stored here only; Init sets it to 0.
        /// </summary>
        int IExtractDetailsMsSpec.NumCombinedSpectra
        {
            get
            {
                return m_numCombinedSpectra;
            }

            set
            {
                m_numCombinedSpectra = value;
            }
        }

        int IExtractDetailsMsSpec.ParentScanID
        {
            get
            {
                return m_parentScanID;
            }

            set
            {
                m_parentScanID = value;
            }
        }

        int IExtractDetailsMsSpec.ScanID
        {
            get
            {
                return m_scanId;
            }

            set
            {
                m_scanId = value;
            }
        }

        /// <summary>
        /// Stores the caller's object as given, with no copy; the setter accepts null, which is
        /// also the Init default.
        /// </summary>
        ITofCal IExtractDetailsMsSpec.TofMassCalibration
        {
            get
            {
                return m_tofMassCal;
            }

            set
            {
                m_tofMassCal = value;
            }
        }

        /// <summary>
        /// Routes through the IMidacMsDetailsSpec implementation, which in turn hands the array to
        /// the IMidacMsFilters view, so both interfaces see one stored value.
        /// </summary>
        Agilent.MassSpectrometry.MIDAC.IDoubleRange[] IExtractDetailsMsSpec.AcqTimeRanges
        {
            get
            {
                return ((Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec)this).AcqTimeRanges;
            }

            set
            {
                ((Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec)this).AcqTimeRanges = value;
            }
        }

        /// <summary>
        /// Goes through IMidacMsDetailsSpec.AbundanceLimit, which reads and writes
        /// m_abundanceLimit, so a value set here is visible through the MIDAC interface as well.
        /// </summary>
        double IExtractDetailsMsSpec.AbundanceLimit
        {
            get
            {
                return ((Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec)this).AbundanceLimit;
            }

            set
            {
                ((Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec)this).AbundanceLimit = value;
            }
        }

        /// <summary>
        /// This spec keeps no compensation field range: the getter always returns null and any
        /// value set is discarded.
        /// </summary>
        Agilent.MassSpectrometry.MIDAC.IDoubleRange IExtractDetailsMsSpec.CompensationFieldRange
        {
            get
            {
                return null;
            }

            set
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Same as the compensation field range: reading always gives null, and writes are ignored.
        /// </summary>
        Agilent.MassSpectrometry.MIDAC.IDoubleRange IExtractDetailsMsSpec.DispersionFieldRange
        {
            get
            {
                return null;
            }

            set
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Two hops: through IMidacMsDetailsSpec, then on to the IMidacMsFilters view of this
        /// object.
        /// </summary>
        Agilent.MassSpectrometry.MIDAC.IDoubleRange[] IExtractDetailsMsSpec.DriftTimeRanges
        {
            get
            {
                return ((Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec)this).DriftTimeRanges;
            }

            set
            {
                ((Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec)this).DriftTimeRanges = value;
            }
        }

        Agilent.MassSpectrometry.MIDAC.FragmentationClass IExtractDetailsMsSpec.FragmentationClass
        {
            get
            {
                return ((Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec)this).FragmentationClass;
            }

            set
            {
                ((Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec)this).FragmentationClass = value;
            }
        }

        Agilent.MassSpectrometry.MIDAC.IDoubleRange IExtractDetailsMsSpec.FragmentationEnergyRange
        {
            get
            {
                return ((Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec)this).FragmentationEnergyRange;
            }

            set
            {
                ((Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec)this).FragmentationEnergyRange = value;
            }
        }

        Agilent.MassSpectrometry.MIDAC.FragmentationOpMode IExtractDetailsMsSpec.FragmentationOpMode
        {
            get
            {
                return ((Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec)this).FragmentationOpMode;
            }

            set
            {
                ((Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec)this).FragmentationOpMode = value;
            }
        }

        /// <summary>
        /// Unlike its neighbours, this goes straight to m_iBase instead of through
        /// IMidacMsDetailsSpec; that interface's FragmentorVoltageRange does the same, so both
        /// reach the same storage.
        /// </summary>
        Agilent.MassSpectrometry.MIDAC.IDoubleRange IExtractDetailsMsSpec.FragmentorVoltageRange
        {
            get
            {
                return m_iBase.FragmentorVoltageRange;
            }

            set
            {
                m_iBase.FragmentorVoltageRange = value;
            }
        }

        Agilent.MassSpectrometry.MIDAC.IDoubleRange[] IExtractDetailsMsSpec.MzOfInterestRanges
        {
            get
            {
                return ((Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec)this).MzOfInterestRanges;
            }

            set
            {
                ((Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec)this).MzOfInterestRanges = value;
            }
        }

        /// <summary>
        /// Ends in m_tofBinWidth through the IMidacMsDetailsSpec implementation, so both interfaces
        /// share one value.
        /// </summary>
        double IExtractDetailsMsSpec.TofBinWidth
        {
            get
            {
                return ((Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec)this).TofBinWidth;
            }

            set
            {
                ((Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec)this).TofBinWidth = value;
            }
        }

        #endregion

        #region IExtractDetails Members

        /// <summary>
        /// Owns the storage behind both interfaces' AbundanceLimit; it reads NaN after Init.
        /// </summary>
        double Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec.AbundanceLimit
        {
            get
            {
                return m_abundanceLimit;
            }

            set
            {
                m_abundanceLimit = value;
            }
        }

        /// <summary>
        /// Passes the array reference through to the filter side as given; no copy is made here.
        /// </summary>
        Agilent.MassSpectrometry.MIDAC.IDoubleRange[] Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec.AcqTimeRanges
        {
            get
            {
                return m_iBase.AcqTimeRanges;
            }

            set
            {
                m_iBase.AcqTimeRanges = value;
            }
        }

        /// <summary>
        /// Same path as the IExtractDetailsMsSpec Clone above, cast instead to IMidacMsDetailsSpec,
        /// with null if the result does not implement it.
        /// </summary>
        Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec.Clone()
        {
            return m_iBase.Clone() as Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec;
        }

        /// <summary>
        /// Always null; the setter drops the value, matching the IExtractDetailsMsSpec version.
        /// </summary>
        Agilent.MassSpectrometry.MIDAC.IDoubleRange Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec.CompensationFieldRange
        {
            get
            {
                return null;
            }

            set
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Always null; writes are ignored.
        /// </summary>
        Agilent.MassSpectrometry.MIDAC.IDoubleRange Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec.DispersionFieldRange
        {
            get
            {
                return null;
            }

            set
            {
                // Do nothing
            }
        }

        Agilent.MassSpectrometry.MIDAC.IDoubleRange[] Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec.DriftTimeRanges
        {
            get
            {
                return m_iBase.DriftTimeRanges;
            }

            set
            {
                m_iBase.DriftTimeRanges = value;
            }
        }

        Agilent.MassSpectrometry.MIDAC.FragmentationClass Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec.FragmentationClass
        {
            get
            {
                return m_iBase.FragmentationClass;
            }

            set
            {
                m_iBase.FragmentationClass = value;
            }
        }

        Agilent.MassSpectrometry.MIDAC.IDoubleRange Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec.FragmentationEnergyRange
        {
            get
            {
                return m_iBase.FragmentationEnergyRange;
            }

            set
            {
                m_iBase.FragmentationEnergyRange = value;
            }
        }

        Agilent.MassSpectrometry.MIDAC.IDoubleRange Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec.FragmentorVoltageRange
        {
            get
            {
                return m_iBase.FragmentorVoltageRange;
            }

            set
            {
                m_iBase.FragmentorVoltageRange = value;
            }
        }

        Agilent.MassSpectrometry.MIDAC.FragmentationOpMode Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec.FragmentationOpMode
        {
            get
            {
                return m_iBase.FragmentationOpMode;
            }

            set
            {
                m_iBase.FragmentationOpMode = value;
            }
        }

        /// <summary>
        /// Passes the MIDAC value through unchanged; the IExtractDetailsMsSpec IonizationMode above
        /// casts to and from this one.
        /// </summary>
        Agilent.MassSpectrometry.MIDAC.Ionization Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec.IonizationMode
        {
            get
            {
                return m_iBase.IonizationMode;
            }

            set
            {
                m_iBase.IonizationMode = value;
            }
        }

        Agilent.MassSpectrometry.MIDAC.Polarity Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec.IonPolarity
        {
            get
            {
                return m_iBase.IonPolarity;
            }

            set
            {
                m_iBase.IonPolarity = value;
            }
        }

        Agilent.MassSpectrometry.MIDAC.MsLevel Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec.MsLevel
        {
            get
            {
                return m_iBase.MsLevel;
            }

            set
            {
                m_iBase.MsLevel = value;
            }
        }

        Agilent.MassSpectrometry.MIDAC.MsScanType Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec.MsScanType
        {
            get
            {
                return m_iBase.MsScanType;
            }

            set
            {
                m_iBase.MsScanType = value;
            }
        }

        Agilent.MassSpectrometry.MIDAC.MsStorageMode Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec.MsStorageMode
        {
            get
            {
                return m_iBase.MsStorageMode;
            }

            set
            {
                m_iBase.MsStorageMode = value;
            }
        }

        Agilent.MassSpectrometry.MIDAC.IDoubleRange[] Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec.MzOfInterestRanges
        {
            get
            {
                return m_iBase.MzOfInterestRanges;
            }

            set
            {
                m_iBase.MzOfInterestRanges = value;
            }
        }

        /// <summary>
        /// Owns the storage for both interfaces' TofBinWidth; it reads NaN after Init.
        /// </summary>
        double Agilent.MassSpectrometry.MIDAC.IMidacMsDetailsSpec.TofBinWidth
        {
            get
            {
                return m_tofBinWidth;
            }

            set
            {
                m_tofBinWidth = value;
            }
        }

	    #endregion

        /// <summary>
        /// Member initializer.
        /// </summary>
        private void Init()
        {
		    // Assigned on every Init so m_iBase is valid after any constructor and after VClear.
		    m_iBase = this;		// this is a sanity check to be sure I don't invalidate this in the future.

            // NaN marks these doubles as not set; EqualDoubles lets two such values compare equal.
            m_abundanceLimit = Double.NaN;
            m_fragmentationEnergyFromAcqMethod = false;
            m_fragmentorVoltageFromAcqMethod = false;
            m_isotopeWidth = Double.NaN;
            // New and cleared specs count as primary until a caller sets IsPrimary to false.
            m_isPrimary = true;
            m_maxFlightTimeBin = -1;
            m_minFlightTimeBin = -1;
            m_mzOfInterestZ = 0;
            m_numCombinedSpectra = 0;
			m_parentScanID = 0;
            m_scanId = 0;
            m_tofBinWidth = Double.NaN;
            // Only the reference is dropped here; a calibration shared with a copy stays in use
            // there.
            m_tofMassCal = null;
        }


        /// <summary>
        /// This method tests doubles to see if they are both NaN, else does a standard equals test.
        /// </summary>
        /// <param name="dv1">one double</param>
        /// <param name="dv2">another double</param>
        /// <returns>True if they're equal</returns>
        private bool EqualDoubles(double dv1, double dv2)
        {
            // Either side being NaN decides the answer before the ordinary comparison runs.
            // Traced: (NaN, NaN) falls through to true; (NaN, 1.0) and (1.0, NaN) return false;
            // (2.5, 2.5) reaches Equals and returns true; (2.5, 2.6) returns false.
            if (Double.IsNaN(dv1))
            {
                if (!Double.IsNaN(dv2))
                {
                    return false; // NaN not equal to non-NaN
                }
            }
            else  // dv1 is not NaN
            {
                if (Double.IsNaN(dv2))
                {
                    return false; // NaN not equal to non-NaN
                }
                else
                {
                    // they are both not NaN
                    if (!dv1.Equals(dv2))
                    {
                        return false;   // not equal
                    }
                }
            }

            // Reached only when both values are NaN or both are equal numbers.
            return true;
        }

    }
}
