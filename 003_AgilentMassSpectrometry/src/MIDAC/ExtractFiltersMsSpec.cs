/*
 * Exposes one set of MS extraction filter settings through both the MIDAC filter interface and the
 * DataAnalysis extraction-filter interface. The field m_iBase holds this same object typed as
 * IMidacMsFilters, and nearly every interface member forwards to it, so both interfaces read and
 * write one shared state. The DataAnalysis members convert enum values between the two namespaces'
 * types. Cloning and equality go through the base class's virtual VClone and VEquals hooks.
 */
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.MIDAC {
        // For filtering MIDAC MS data.
		internal class ExtractFiltersMsSpec : MsDetailAndFilterBase, DataAnalysis.IExtractFiltersMsSpec, DataAnalysis.IExtractFilters, IMidacMsFiltersSpec
		{
            /// <summary>
            /// Self-reference typed as IMidacMsFilters, so the explicit members below reach that
            /// interface's implementation on this instance; every constructor must set it or the
            /// forwarding members throw NullReferenceException.
            /// </summary>
            IMidacMsFilters m_iBase;
            public ExtractFiltersMsSpec() { m_iBase = this; }
            /// <summary>
            /// Copy constructor used by VClone; src goes to the base constructor, and m_iBase
            /// points at the new instance itself so the copy forwards to its own state.
            /// </summary>
            public ExtractFiltersMsSpec(ExtractFiltersMsSpec src)
                : base(src) { m_iBase = this; }
            /// <summary>
            /// Adds no comparison of its own, since m_iBase is the only field declared here and it
            /// always refers to the instance itself.
            /// </summary>
            protected override bool VEquals( object other ) {
                if (!base.VEquals(other))
                    return false;
                return true;
            }
            protected override MsDetailAndFilterBase VClone() { return new ExtractFiltersMsSpec( this ); }

            /// <summary>
            /// The as cast yields null instead of throwing if the clone returned through
            /// IMidacMsFilters does not implement IMidacMsFiltersSpec.
            /// </summary>
            IMidacMsFiltersSpec IMidacMsFiltersSpec.Clone() { return m_iBase.Clone() as IMidacMsFiltersSpec; }

            /// <summary>
            /// Plain pass-through: a value written here is the same one read back through
            /// IMidacMsFilters, and the reverse.
            /// </summary>
            IDoubleRange[] IMidacMsFiltersSpec.AcqTimeRanges { get { return m_iBase.AcqTimeRanges; } set { m_iBase.AcqTimeRanges = value; } }
            ApplicableFilters IMidacMsFiltersSpec.ApplicableFilters { get { return m_iBase.ApplicableFilters; } set { m_iBase.ApplicableFilters = value; } }
            /// <summary>
            /// Compensation and dispersion field ranges are not kept: both getters always return
            /// null and assigned values are discarded.
            /// </summary>
            IDoubleRange IMidacMsFiltersSpec.CompensationFieldRange { get { return null; } set { } }
            IDoubleRange IMidacMsFiltersSpec.DispersionFieldRange { get { return null; } set { } }
            IDoubleRange[] IMidacMsFiltersSpec.DriftTimeRanges { get { return m_iBase.DriftTimeRanges; } set { m_iBase.DriftTimeRanges = value; } }
            FragmentationClass IMidacMsFiltersSpec.FragmentationClass { get { return m_iBase.FragmentationClass; } set { m_iBase.FragmentationClass = value; } }
            IDoubleRange IMidacMsFiltersSpec.FragmentationEnergyRange { get { return m_iBase.FragmentationEnergyRange; } set { m_iBase.FragmentationEnergyRange = value; } }
            FragmentationOpMode IMidacMsFiltersSpec.FragmentationOpMode { get { return m_iBase.FragmentationOpMode; } set { m_iBase.FragmentationOpMode = value; } }
            IDoubleRange IMidacMsFiltersSpec.FragmentorVoltageRange { get { return m_iBase.FragmentorVoltageRange; } set { m_iBase.FragmentorVoltageRange = value; } }
            Ionization IMidacMsFiltersSpec.IonizationMode { get { return m_iBase.IonizationMode; } set{ m_iBase.IonizationMode = value; } }
            Polarity IMidacMsFiltersSpec.IonPolarity { get { return m_iBase.IonPolarity; } set { m_iBase.IonPolarity = value; } }
            MsLevel IMidacMsFiltersSpec.MsLevel { get { return m_iBase.MsLevel; } set { m_iBase.MsLevel = value; } }
            MsScanType IMidacMsFiltersSpec.MsScanType { get { return m_iBase.MsScanType; } set { m_iBase.MsScanType = value; } }
            MsStorageMode IMidacMsFiltersSpec.MsStorageMode { get { return m_iBase.MsStorageMode; } set { m_iBase.MsStorageMode = value; } }
            IDoubleRange[] IMidacMsFiltersSpec.MzOfInterestRanges { get { return m_iBase.MzOfInterestRanges; } set { m_iBase.MzOfInterestRanges = value; } }

            /// <summary>
            /// Same cloning path as the MIDAC Clone; the as cast gives null if the clone lacks this
            /// interface.
            /// </summary>
            DataAnalysis.IExtractFiltersMsSpec DataAnalysis.IExtractFiltersMsSpec.Clone() { return m_iBase.Clone() as DataAnalysis.IExtractFiltersMsSpec; }
            /// <summary>
            /// Enum casts convert by underlying numeric value, so a member maps to whichever member
            /// of the other enum has the same number; the four properties below work the same way.
            /// </summary>
            Agilent.MassSpectrometry.DataAnalysis.IonizationMode DataAnalysis.IExtractFiltersMsSpec.IonizationMode { get { return (Agilent.MassSpectrometry.DataAnalysis.IonizationMode)m_iBase.IonizationMode; } set { m_iBase.IonizationMode = (Ionization)value; } }
            Agilent.MassSpectrometry.DataAnalysis.IonPolarity DataAnalysis.IExtractFiltersMsSpec.IonPolarity { get { return (Agilent.MassSpectrometry.DataAnalysis.IonPolarity)m_iBase.IonPolarity; } set { m_iBase.IonPolarity = (Polarity)value; } }
            Agilent.MassSpectrometry.DataAnalysis.MSLevel DataAnalysis.IExtractFiltersMsSpec.MsLevel { get { return (Agilent.MassSpectrometry.DataAnalysis.MSLevel)m_iBase.MsLevel; } set { m_iBase.MsLevel = (MsLevel)value; } }
            Agilent.MassSpectrometry.DataAnalysis.MSScanType DataAnalysis.IExtractFiltersMsSpec.MsScanType { get { return (Agilent.MassSpectrometry.DataAnalysis.MSScanType)m_iBase.MsScanType; } set { m_iBase.MsScanType = (MsScanType)value;} }
            Agilent.MassSpectrometry.DataAnalysis.MSStorageMode DataAnalysis.IExtractFiltersMsSpec.MsStorageMode { get { return (Agilent.MassSpectrometry.DataAnalysis.MSStorageMode)m_iBase.MsStorageMode; } set { m_iBase.MsStorageMode = (MsStorageMode)value; } }
        }
}
