/*
 * Two thin adapters over MsDetailAndFilterBase for chromatogram extraction, one for details and
 * one for filters. Each keeps a reference to itself typed as one of the base class's interfaces.
 * Every chromatogram-interface or DataAnalysis-interface member forwards through that reference to
 * the base's explicit implementations, so all these interfaces read and write the same base
 * fields. The DataAnalysis-typed members also cast between the DataAnalysis and MIDAC enum types.
 * Clone on any interface reaches the base Clone, which calls the subclass's VClone override and so
 * returns a deep copy of the subclass type.
 */
using System;
using MIDAC = Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
  /// <summary>
  /// Because the base implements its interfaces explicitly, the members here work on base fields
  /// only through an interface reference, never directly.
  /// </summary>
  class ExtractDetailsMsChrom : 
    MIDAC.MsDetailAndFilterBase,
    IExtractDetailsMsChrom,
    MIDAC.IMidacMsDetailsChrom
  {
    /// <summary>
    /// Points at this object itself, typed as IMidacMsDetails, so the forwarding members below
    /// reach the base class's explicit IMidacMsDetails implementations, which cannot be called as
    /// base.X or this.X.
    /// </summary>
    MIDAC.IMidacMsDetails m_iBase;

    void Init()
    {
      m_iBase = this;
    }

    public ExtractDetailsMsChrom()
    {
      Init();
    }

    /// <summary>
    /// Uses the base copy constructor, which deep-copies every stored range.
    /// </summary>
    public ExtractDetailsMsChrom(ExtractDetailsMsChrom src)
      : base(src)
    {
      // Init must run in every constructor because m_iBase is not taken from src; without it every
      // forwarding member would throw NullReferenceException.
      Init();
    }
    /// <summary>
    /// Builds a details object from any MsDetailAndFilterBase, for example a filters object, by
    /// deep-copying its shared fields through the base copy constructor.
    /// </summary>
    internal ExtractDetailsMsChrom(MIDAC.MsDetailAndFilterBase src)
      : base(src)
    {
      Init();
    }

    /// <summary>
    /// Adds no fields of its own to compare; the base check still demands the exact same runtime
    /// type, so a details object never equals a filters object that has identical settings.
    /// </summary>
    protected override bool VEquals(Object other)
    {
      if (!base.VEquals(other))
        return false;

      return true;
    }

    /// <summary>
    /// Returning the derived type makes Clone through any interface yield an ExtractDetailsMsChrom
    /// rather than a bare base object.
    /// </summary>
    protected override Agilent.MassSpectrometry.MIDAC.MsDetailAndFilterBase VClone()
    {
      return new ExtractDetailsMsChrom(this);
    }

    // IExtractDetailsMsChrom functions

    IExtractDetailsMsChrom IExtractDetailsMsChrom.Clone()
    {
      // m_iBase.Clone runs the base IMidacMsDetails.Clone, which calls the VClone override above
      // and so builds an ExtractDetailsMsChrom; that is why the as-cast finds the interface.
      return m_iBase.Clone() as IExtractDetailsMsChrom;
    }
    IonizationMode IExtractDetailsMsChrom.IonizationMode
    {
      // Casting between the DataAnalysis and MIDAC enums converts by underlying integer, not by
      // name, so each value maps to whichever member of the other enum has the same number, and a
      // number with no member there passes through unchanged.
      get { return (IonizationMode)m_iBase.IonizationMode; }
      set { m_iBase.IonizationMode = (MIDAC.Ionization)value; }
    }
    IonPolarity IExtractDetailsMsChrom.IonPolarity
    {
      get { return (IonPolarity)m_iBase.IonPolarity; }
      set { m_iBase.IonPolarity = (MIDAC.Polarity)value; }

    }
    MSLevel IExtractDetailsMsChrom.MsLevel
    {
      get { return (MSLevel)m_iBase.MsLevel; }
      set { m_iBase.MsLevel = (MIDAC.MsLevel)value; }
    }
    MSScanType IExtractDetailsMsChrom.MsScanType
    {
      get { return (MSScanType)m_iBase.MsScanType; }
      set { m_iBase.MsScanType = (MIDAC.MsScanType) value; }
    }
    MSStorageMode IExtractDetailsMsChrom.MsStorageMode
    {
      get { return (MSStorageMode)m_iBase.MsStorageMode; }
      set { m_iBase.MsStorageMode = (MIDAC.MsStorageMode)value; }
    }

    // MIDAC.IMidacMsDetailsChrom functions

    MIDAC.IMidacMsDetailsChrom MIDAC.IMidacMsDetailsChrom.Clone()
    {
      return m_iBase.Clone() as MIDAC.IMidacMsDetailsChrom;
    }

    MIDAC.IDoubleRange MIDAC.IMidacMsDetailsChrom.AcqTimeRange
    {
      // Uses the single-range form: the getter returns the first stored acquisition-time range or
      // null, and the setter replaces only element 0, creating a one-element array when none
      // exists; with three stored ranges, setting this replaces the first and keeps the other two.
      get { return m_iBase.AcqTimeRange; }
      set { m_iBase.AcqTimeRange = value; }
    }

    MIDAC.IDoubleRange MIDAC.IMidacMsDetailsChrom.CompensationFieldRange
    {
      // Compensation and dispersion field ranges are not stored: the getters return null and the
      // setters discard the value.
      get { return null; }
      set { }
    }

    MIDAC.IDoubleRange MIDAC.IMidacMsDetailsChrom.DispersionFieldRange
    {
      get { return null; }
      set { }
    }

    MIDAC.IDoubleRange[] MIDAC.IMidacMsDetailsChrom.DriftTimeRanges
    {
      // Array-valued members pass the array reference itself in both directions, so later changes
      // to an assigned or returned array's elements show up in this object.
      get { return m_iBase.DriftTimeRanges; }
      set { m_iBase.DriftTimeRanges = value; }
    }

    MIDAC.FragmentationClass MIDAC.IMidacMsDetailsChrom.FragmentationClass
    {
      get { return m_iBase.FragmentationClass; }
      set { m_iBase.FragmentationClass = value; }
    }

    MIDAC.IDoubleRange MIDAC.IMidacMsDetailsChrom.FragmentationEnergyRange
    {
      get { return m_iBase.FragmentationEnergyRange; }
      set { m_iBase.FragmentationEnergyRange = value; }
    }

    MIDAC.FragmentationOpMode MIDAC.IMidacMsDetailsChrom.FragmentationOpMode
    {
      get { return m_iBase.FragmentationOpMode; }
      set { m_iBase.FragmentationOpMode = value; }
    }

    MIDAC.IDoubleRange MIDAC.IMidacMsDetailsChrom.FragmentorVoltageRange
    {
      get { return m_iBase.FragmentorVoltageRange; }
      set { m_iBase.FragmentorVoltageRange = value; }
    }

    MIDAC.Ionization MIDAC.IMidacMsDetailsChrom.IonizationMode
    {
      get { return m_iBase.IonizationMode; }
      set { m_iBase.IonizationMode = value; }
    }

    MIDAC.Polarity MIDAC.IMidacMsDetailsChrom.IonPolarity
    {
      get { return m_iBase.IonPolarity; }
      set { m_iBase.IonPolarity = value; }
    }

    MIDAC.MsLevel MIDAC.IMidacMsDetailsChrom.MsLevel
    {
      get { return m_iBase.MsLevel; }
      set { m_iBase.MsLevel = value; }
    }

    MIDAC.MsScanType MIDAC.IMidacMsDetailsChrom.MsScanType
    {
      get { return m_iBase.MsScanType; }
      set { m_iBase.MsScanType = value; }
    }

    MIDAC.MsStorageMode MIDAC.IMidacMsDetailsChrom.MsStorageMode
    {
      get { return m_iBase.MsStorageMode; }
      set { m_iBase.MsStorageMode = value; }
    }

    MIDAC.IDoubleRange[] MIDAC.IMidacMsDetailsChrom.MzExclusionRanges
    {
      get { return m_iBase.MzExclusionRanges; }
      set { m_iBase.MzExclusionRanges = value; }
    }

    MIDAC.IDoubleRange[] MIDAC.IMidacMsDetailsChrom.MzInclusionRanges
    {
      get { return m_iBase.MzInclusionRanges; }
      set { m_iBase.MzInclusionRanges = value; }
    }

    MIDAC.IDoubleRange[] MIDAC.IMidacMsDetailsChrom.MzOfInterestRanges
    {
      get { return m_iBase.MzOfInterestRanges; }
      set { m_iBase.MzOfInterestRanges = value; }
    }

    MIDAC.IIntRange MIDAC.IMidacMsDetailsChrom.ScanSegmentRange
    {
      get { return m_iBase.ScanSegmentRange; }
      set { m_iBase.ScanSegmentRange = value; }
    }
  }
}

namespace Agilent.MassSpectrometry.MIDAC
{
  /// <summary>
  /// Filters counterpart of ExtractDetailsMsChrom, in the MIDAC namespace; it also exposes
  /// ApplicableFilters and has no constructor that takes a bare MsDetailAndFilterBase.
  /// </summary>
  class ExtractFiltersMsChrom : 
    MsDetailAndFilterBase, 
    DataAnalysis.IExtractFiltersMsChrom,
    IMidacMsFiltersChrom
  {
    /// <summary>
    /// Self-reference typed as IMidacMsFilters, so forwarding reaches the base's filter-side
    /// implementations, including the m/z-of-interest checks in that setter.
    /// </summary>
    IMidacMsFilters m_iBase;

    void Init()
    {
      m_iBase = this;
    }

    public ExtractFiltersMsChrom()
    {
      Init();
    }

    /// <summary>
    /// Uses the base copy constructor for a deep copy.
    /// </summary>
    public ExtractFiltersMsChrom(ExtractFiltersMsChrom src)
      : base(src)
    {
      // Sets m_iBase again, since the base copy constructor does not copy it from src.
      Init();
    }

    /// <summary>
    /// The base comparison already requires the same runtime type and equal shared fields; nothing
    /// is added here.
    /// </summary>
    protected override bool VEquals(Object other)
    {
      if (!base.VEquals(other))
        return false;

      return true;
    }

    protected override Agilent.MassSpectrometry.MIDAC.MsDetailAndFilterBase VClone()
    {
      return new ExtractFiltersMsChrom(this);
    }

    // IMidacMsFiltersChrom functions

    IMidacMsFiltersChrom IMidacMsFiltersChrom.Clone()
    {
      // The base Clone calls the VClone override above, so the result is an ExtractFiltersMsChrom
      // and the as-cast finds the interface.
      return m_iBase.Clone() as IMidacMsFiltersChrom;
    }

    IDoubleRange IMidacMsFiltersChrom.AcqTimeRange
    {
      get { return m_iBase.AcqTimeRange; }
      set { m_iBase.AcqTimeRange = value; }
    }

    ApplicableFilters IMidacMsFiltersChrom.ApplicableFilters
    {
      // ApplicableFilters is reachable only through the filters interfaces, yet the base copy
      // constructor copies it and VEquals compares it.
      get { return m_iBase.ApplicableFilters; }
      set { m_iBase.ApplicableFilters = value; }
    }

    IDoubleRange IMidacMsFiltersChrom.CompensationFieldRange
    {
      // Returns null and ignores assignments, as the base does for these field ranges.
      get { return null; }
      set { }
    }

    IDoubleRange IMidacMsFiltersChrom.DispersionFieldRange
    {
      get { return null; }
      set { }
    }

    IDoubleRange[] IMidacMsFiltersChrom.DriftTimeRanges
    {
      get { return m_iBase.DriftTimeRanges; }
      set { m_iBase.DriftTimeRanges = value; }
    }

    FragmentationClass IMidacMsFiltersChrom.FragmentationClass
    {
      get { return m_iBase.FragmentationClass; }
      set { m_iBase.FragmentationClass = value; }
    }

    IDoubleRange IMidacMsFiltersChrom.FragmentationEnergyRange
    {
      get { return m_iBase.FragmentationEnergyRange; }
      set { m_iBase.FragmentationEnergyRange = value; }
    }

    FragmentationOpMode IMidacMsFiltersChrom.FragmentationOpMode
    {
      get { return m_iBase.FragmentationOpMode; }
      set { m_iBase.FragmentationOpMode = value; }
    }

    IDoubleRange IMidacMsFiltersChrom.FragmentorVoltageRange
    {
      get { return m_iBase.FragmentorVoltageRange; }
      set { m_iBase.FragmentorVoltageRange = value; }
    }

    Ionization IMidacMsFiltersChrom.IonizationMode
    {
      get { return m_iBase.IonizationMode; }
      set { m_iBase.IonizationMode = value; }
    }

    Polarity IMidacMsFiltersChrom.IonPolarity
    {
      get { return m_iBase.IonPolarity; }
      set { m_iBase.IonPolarity = value; }
    }

    MsLevel IMidacMsFiltersChrom.MsLevel
    {
      get { return m_iBase.MsLevel; }
      set { m_iBase.MsLevel = value; }
    }

    MsScanType IMidacMsFiltersChrom.MsScanType
    {
      get { return m_iBase.MsScanType; }
      set { m_iBase.MsScanType = value; }
    }

    MsStorageMode IMidacMsFiltersChrom.MsStorageMode
    {
      get { return m_iBase.MsStorageMode; }
      set { m_iBase.MsStorageMode = value; }
    }

    IDoubleRange[] IMidacMsFiltersChrom.MzOfInterestRanges
    {
      get { return m_iBase.MzOfInterestRanges; }
      // Routes through the filter-side setter, which accepts a null array but throws
      // ArgumentNullException for a null element or InvalidOperationException for an element not
      // in m/z units, storing nothing when it throws.
      set { m_iBase.MzOfInterestRanges = value; }
    }

    IDoubleRange[] IMidacMsFiltersChrom.MzExclusionRanges
    {
      get { return m_iBase.MzExclusionRanges; }
      set { m_iBase.MzExclusionRanges = value; }
    }

    IDoubleRange[] IMidacMsFiltersChrom.MzInclusionRanges
    {
      get { return m_iBase.MzInclusionRanges; }
      set { m_iBase.MzInclusionRanges = value; }
    }

    IIntRange IMidacMsFiltersChrom.ScanSegmentRange
    {
      get { return m_iBase.ScanSegmentRange; }
      set { m_iBase.ScanSegmentRange = value; }
    }

    #region IExtractFiltersMsChrom functions

    DataAnalysis.IonizationMode DataAnalysis.IExtractFiltersMsChrom.IonizationMode
    {
      // Same integer-based enum casts as the details class, so these two enum families must keep
      // matching numeric values.
      get { return (DataAnalysis.IonizationMode) m_iBase.IonizationMode; }
      set { m_iBase.IonizationMode = (Ionization) value; }
    }

    DataAnalysis.IonPolarity DataAnalysis.IExtractFiltersMsChrom.IonPolarity
    {
      get { return (DataAnalysis.IonPolarity) m_iBase.IonPolarity; }
      set { m_iBase.IonPolarity = (Polarity) value; }
    }

    DataAnalysis.MSLevel DataAnalysis.IExtractFiltersMsChrom.MsLevel
    {
      get { return (DataAnalysis.MSLevel) m_iBase.MsLevel; }
      set { m_iBase.MsLevel = (MsLevel) value; }
    }

    DataAnalysis.MSScanType DataAnalysis.IExtractFiltersMsChrom.MsScanType
    {
      get { return (DataAnalysis.MSScanType) m_iBase.MsScanType; }
      set { m_iBase.MsScanType = (MsScanType) value; }
    }

    DataAnalysis.MSStorageMode DataAnalysis.IExtractFiltersMsChrom.MsStorageMode
    {
      get { return (DataAnalysis.MSStorageMode) m_iBase.MsStorageMode; }
      set { m_iBase.MsStorageMode = (MsStorageMode) value; }
    }

    DataAnalysis.IExtractFiltersMsChrom DataAnalysis.IExtractFiltersMsChrom.Clone()
    {
      // Clone yields an ExtractFiltersMsChrom through VClone, so this as-cast returns the new
      // copy.
      return m_iBase.Clone() as DataAnalysis.IExtractFiltersMsChrom;
    }
    #endregion 
  }
}
