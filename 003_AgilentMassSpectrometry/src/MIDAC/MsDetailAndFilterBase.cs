/*
 * Stores one set of mass-spectrum selection settings: enum modes, single ranges and arrays of
 * ranges. It exposes them through two interfaces, IMidacMsFilters and IMidacMsDetails, whose
 * matching properties read and write the same fields. Init sets the defaults. The copy constructor
 * deep-clones every range. Clone through either interface calls the virtual VClone, so a subclass
 * returns its own type, and Equals calls the virtual VEquals, which compares runtime type, enums
 * and ranges.
 */
using System;

namespace Agilent.MassSpectrometry.MIDAC
{
  /// <summary>
  /// Every interface member is implemented explicitly, so these properties are reachable only
  /// through an IMidacMsFilters or IMidacMsDetails reference.
  /// </summary>
  class MsDetailAndFilterBase : IMidacMsFilters, IMidacMsDetails
  {
    //The MIDAC API uses heavy copying of data. In an attempt to make the filter processing somewhat more 
    //efficient, this record is intendent to handle all of the common components of multiple spectrum processing
    //in methods like MIDAC.DataFileC.ExtractMsSpectra, DataFileC.ExtractMsChrom, and in the future
    //ExtractUvSpectra and ExtractUvChrom. These routines have a common concept of what might be viewed in a
    //"filter" only components of their input structures, and these objects are intended to represent just 
    //that portion of the interface. The actual interfaces and supporting definitions are in
    //    BaseCommon\IMidacClientData.cs

    ApplicableFilters m_applicableFilters;

    FragmentationClass m_fragmentationClass;
    FragmentationOpMode m_fragmentationOpMode;
    Ionization m_ionizationMode;
    Polarity m_ionPolarity;
    MsLevel m_msLevel;
    MsScanType m_msScanType;
    MsStorageMode m_msStorageMode;

    /// <summary>
    /// Acquisition time is kept as an array, while the single-range AcqTimeRange properties work
    /// only on element 0.
    /// </summary>
    IDoubleRange[] m_acqTimeRanges;
    IDoubleRange[] m_driftTimeRanges;
    IDoubleRange[] m_mzExcludeRanges;
    IDoubleRange[] m_mzIncludeRanges;
    IDoubleRange[] m_mzOfInterestRanges;
    IIntRange m_scanSegmentRange;

    IDoubleRange m_fragmentationEnergyRange;
    IDoubleRange m_fragmentorVoltageRange;

    //Do NOT update both the IMidacMsFilters stuff AND the IMidacMsDetails stuff in one function, because these
    //are actually the same memory for the child classes!

    #region IMidacMsFilters related functions
    IMidacMsFilters IMidacMsFilters.Clone()
    {
      // Virtual dispatch through VClone lets each subclass return a copy of its own type from this
      // shared entry point.
      return VClone();
    }

    ApplicableFilters IMidacMsFilters.ApplicableFilters
    {
      set { m_applicableFilters = value; }
      get { return m_applicableFilters; }
    }

    IDoubleRange IMidacMsFilters.AcqTimeRange
    {
      set
      {
        // A null or empty array is replaced by a one-element array before writing; an existing
        // longer array keeps its other elements, so setting this on [a, b] gives [value, b].
        if (m_acqTimeRanges == null || m_acqTimeRanges.Length == 0)
          m_acqTimeRanges = new IDoubleRange[1];
        m_acqTimeRanges[0] = value; 
      }
      get
      {
        // Returns null when the array is null or empty, so getting this never throws.
        if (m_acqTimeRanges != null && m_acqTimeRanges.Length > 0)
          return m_acqTimeRanges[0];
        return null;
      }
    }

    IDoubleRange[] IMidacMsFilters.AcqTimeRanges
    {
      set { m_acqTimeRanges = value; }
      get { return m_acqTimeRanges; }
    }

    IDoubleRange IMidacMsFilters.CompensationFieldRange
    {
      // Compensation and dispersion field ranges have no backing field: assignments are dropped
      // and reads give null.
      set { }
      get { return null; }
    }

    IDoubleRange IMidacMsFilters.DispersionFieldRange
    {
      set { }
      get { return null; }
    }

    IDoubleRange[] IMidacMsFilters.DriftTimeRanges
    {
      set { m_driftTimeRanges = value; }
      get { return m_driftTimeRanges; }
    }
    FragmentationClass IMidacMsFilters.FragmentationClass
    {
      set { m_fragmentationClass = value; }
      get { return m_fragmentationClass; }
    }

    IDoubleRange IMidacMsFilters.FragmentationEnergyRange
    {
      set { m_fragmentationEnergyRange = value; }
      get { return m_fragmentationEnergyRange; }
    }

    FragmentationOpMode IMidacMsFilters.FragmentationOpMode
    {
      set { m_fragmentationOpMode = value; }
      get { return m_fragmentationOpMode; }
    }

    IDoubleRange IMidacMsFilters.FragmentorVoltageRange
    {
      set { m_fragmentorVoltageRange = value; }
      get { return m_fragmentorVoltageRange; }
    }

    Ionization IMidacMsFilters.IonizationMode
    {
      set { m_ionizationMode = value; }
      get { return m_ionizationMode; }
    }

    Polarity IMidacMsFilters.IonPolarity
    {
      set { m_ionPolarity = value; }
      get { return m_ionPolarity; }
    }

    MsLevel IMidacMsFilters.MsLevel
    {
      set { m_msLevel = value; }
      get { return m_msLevel; }
    }

    MsScanType IMidacMsFilters.MsScanType
    {
      set { m_msScanType = value; }
      get { return m_msScanType; }
    }


    MsStorageMode IMidacMsFilters.MsStorageMode
    {
      set { m_msStorageMode = value; }
      get { return m_msStorageMode; }
    }

    IDoubleRange[] IMidacMsFilters.MzExclusionRanges
    {
      set { m_mzExcludeRanges = value; }
      get { return m_mzExcludeRanges; }
    }

    IDoubleRange[] IMidacMsFilters.MzInclusionRanges
    {
      set { m_mzIncludeRanges = value; }
      get { return m_mzIncludeRanges; }
    }

    IDoubleRange[] IMidacMsFilters.MzOfInterestRanges
    {
      set
      {
        // Each element is checked before anything is stored, so a throw leaves the previous array
        // in place; a null array skips the loop and is stored as null, clearing the setting.
        if (value != null)
        {
          for (int ii=0; ii<value.Length; ii++)
          {
            if (value[ii] == null)
              throw new System.ArgumentNullException( "MzOfInterestRanges may not contain null entries");
            if (value[ii].Units != MidacUnits.MassToCharge)
              throw new System.InvalidOperationException( "MzOfInterestRanges must be in m/z units");
          }
        }
        m_mzOfInterestRanges = value;
      }
      get { return m_mzOfInterestRanges; }
    }

    IIntRange IMidacMsFilters.ScanSegmentRange
    {
      set { m_scanSegmentRange = value; }
      get { return m_scanSegmentRange; }
    }

    #endregion 
    #region IMidacMsDetails related functions
    /// <summary>
    /// Clear dispatches to VClear, which by default restores the Init defaults, and a subclass can
    /// override it to reset more.
    /// </summary>
    void IMidacMsDetails.Clear()
    {
      VClear();
    }

    IMidacMsDetails IMidacMsDetails.Clone()
    {
      return VClone();
    }


    /// <summary>
    /// Same element-0 behaviour as the filters-side AcqTimeRange, on the same array.
    /// </summary>
    IDoubleRange IMidacMsDetails.AcqTimeRange
    {
      set
      {
        if (m_acqTimeRanges == null || m_acqTimeRanges.Length == 0)
          m_acqTimeRanges = new IDoubleRange[1];
        m_acqTimeRanges[0] = value;
      }
      get
      {
        if (m_acqTimeRanges != null && m_acqTimeRanges.Length > 0)
          return m_acqTimeRanges[0];
        return null;
      }
    }

    IDoubleRange[] IMidacMsDetails.AcqTimeRanges
    {
      set { m_acqTimeRanges = value; }
      get { return m_acqTimeRanges; }
    }

    IDoubleRange IMidacMsDetails.CompensationFieldRange
    {
      set { }
      get { return null; }
    }

    IDoubleRange IMidacMsDetails.DispersionFieldRange
    {
      set { }
      get { return null; }
    }

    IDoubleRange[] IMidacMsDetails.DriftTimeRanges
    {
      set { m_driftTimeRanges = value; }
      get { return m_driftTimeRanges; }
    }
    FragmentationClass IMidacMsDetails.FragmentationClass
    {
      set { m_fragmentationClass = value; }
      get { return m_fragmentationClass; }
    }

    IDoubleRange IMidacMsDetails.FragmentationEnergyRange
    {
      set { m_fragmentationEnergyRange = value; }
      get { return m_fragmentationEnergyRange; }
    }

    FragmentationOpMode IMidacMsDetails.FragmentationOpMode
    {
      set { m_fragmentationOpMode = value; }
      get { return m_fragmentationOpMode; }
    }

    IDoubleRange IMidacMsDetails.FragmentorVoltageRange
    {
      set { m_fragmentorVoltageRange = value; }
      get { return m_fragmentorVoltageRange; }
    }

    Ionization IMidacMsDetails.IonizationMode
    {
      set { m_ionizationMode = value; }
      get { return m_ionizationMode; }
    }

    Polarity IMidacMsDetails.IonPolarity
    {
      set { m_ionPolarity = value; }
      get { return m_ionPolarity; }
    }

    MsLevel IMidacMsDetails.MsLevel
    {
      set { m_msLevel = value; }
      get { return m_msLevel; }
    }

    MsScanType IMidacMsDetails.MsScanType
    {
      set { m_msScanType = value; }
      get { return m_msScanType; }
    }


    MsStorageMode IMidacMsDetails.MsStorageMode
    {
      set { m_msStorageMode = value; }
      get { return m_msStorageMode; }
    }

    IDoubleRange[] IMidacMsDetails.MzExclusionRanges
    {
      set { m_mzExcludeRanges = value; }
      get { return m_mzExcludeRanges; }
    }

    IDoubleRange[] IMidacMsDetails.MzInclusionRanges
    {
      set { m_mzIncludeRanges = value; }
      get { return m_mzIncludeRanges; }
    }

    /// <summary>
    /// The details-side setter stores the array as given, without the null-element and m/z-unit
    /// checks made by the filters-side setter.
    /// </summary>
    IDoubleRange[] IMidacMsDetails.MzOfInterestRanges
    {
      set { m_mzOfInterestRanges = value; }
      get { return m_mzOfInterestRanges; }
    }

    IIntRange IMidacMsDetails.ScanSegmentRange
    {
      set { m_scanSegmentRange = value; }
      get { return m_scanSegmentRange; }
    }

    #endregion

    /// <summary>
    /// Enums start as Unspecified, Unknown or Unassigned, except MsLevel, which starts as MS; every
    /// range and range array starts as null.
    /// </summary>
    private void Init()
    {
      m_applicableFilters = ApplicableFilters.Unspecified;
      m_fragmentationClass = FragmentationClass.Unknown;
      m_fragmentationOpMode = FragmentationOpMode.Unknown;
      m_ionizationMode = Ionization.Unspecified;
      m_ionPolarity = Polarity.Unassigned;
      m_msLevel = MsLevel.MS;
      m_msScanType = MsScanType.Unspecified;
      m_msStorageMode = MsStorageMode.Unspecified;
      m_fragmentationEnergyRange = null;
      m_fragmentorVoltageRange = null;
      m_scanSegmentRange = null;
      m_acqTimeRanges = null;
      m_driftTimeRanges = null;
      m_mzExcludeRanges = null;
      m_mzIncludeRanges = null;
      m_mzOfInterestRanges = null;
    }

    public MsDetailAndFilterBase()
    {
      Init();
    }

    public MsDetailAndFilterBase( MsDetailAndFilterBase src)
    {
      // Init runs first so that fields whose source value is null stay null instead of inheriting
      // anything.
      Init();

      m_applicableFilters = src.m_applicableFilters;
      m_fragmentationClass = src.m_fragmentationClass;
      m_fragmentationOpMode = src.m_fragmentationOpMode;
      m_ionizationMode = src.m_ionizationMode;
      m_ionPolarity = src.m_ionPolarity;
      m_msLevel = src.m_msLevel;
      m_msScanType = src.m_msScanType;
      m_msStorageMode = src.m_msStorageMode;
      // Single ranges are cloned only when present, so the copy shares no range object with src.
      if (src.m_fragmentationEnergyRange != null)
        m_fragmentationEnergyRange = src.m_fragmentationEnergyRange.Clone();
      if (src.m_fragmentorVoltageRange != null)
        m_fragmentorVoltageRange = src.m_fragmentorVoltageRange.Clone();
      if (src.m_scanSegmentRange != null)
        m_scanSegmentRange = src.m_scanSegmentRange.Clone();

      // Each array is rebuilt at the same length with every element cloned and null elements kept
      // null; a source of [r1, null] gives [clone of r1, null], and a null array stays null.
      if (src.m_acqTimeRanges != null)
      {
        m_acqTimeRanges = new IDoubleRange[src.m_acqTimeRanges.Length];
        for (int ii=0; ii<src.m_acqTimeRanges.Length; ii++)
          m_acqTimeRanges[ii] = (src.m_acqTimeRanges[ii] == null) ? null : src.m_acqTimeRanges[ii].Clone();
      }
      if (src.m_driftTimeRanges != null)
      {
        m_driftTimeRanges = new IDoubleRange[src.m_driftTimeRanges.Length];
        for (int ii = 0; ii < src.m_driftTimeRanges.Length; ii++)
          m_driftTimeRanges[ii] = (src.m_driftTimeRanges[ii] == null) ? null : src.m_driftTimeRanges[ii].Clone();
      }
      if (src.m_mzExcludeRanges != null)
      {
        m_mzExcludeRanges = new IDoubleRange[src.m_mzExcludeRanges.Length];
        for (int ii = 0; ii < src.m_mzExcludeRanges.Length; ii++)
          m_mzExcludeRanges[ii] = (src.m_mzExcludeRanges[ii] == null) ? null : src.m_mzExcludeRanges[ii].Clone();
      }
      if (src.m_mzIncludeRanges != null)
      {
        m_mzIncludeRanges = new IDoubleRange[src.m_mzIncludeRanges.Length];
        for (int ii = 0; ii < src.m_mzIncludeRanges.Length; ii++)
          m_mzIncludeRanges[ii] = (src.m_mzIncludeRanges[ii] == null) ? null : src.m_mzIncludeRanges[ii].Clone();
      }
      if (src.m_mzOfInterestRanges != null)
      {
        m_mzOfInterestRanges = new IDoubleRange[src.m_mzOfInterestRanges.Length];
        for (int ii = 0; ii < src.m_mzOfInterestRanges.Length; ii++)
          m_mzOfInterestRanges[ii] = (src.m_mzOfInterestRanges[ii] == null) ? null : src.m_mzOfInterestRanges[ii].Clone();
      }
    }

    protected virtual void VClear()
    {
      Init();
    }
    /// <summary>
    /// Checks run from cheapest to costliest: null, same reference, exact runtime type, enum
    /// fields, single ranges, then range arrays, returning false at the first difference.
    /// </summary>
    protected virtual bool VEquals (Object other)
    {
      if (other == null)
        return false;

      // Optimization for a common success case.
      if (Object.ReferenceEquals(this, other))
        return true;

      // Requires the exact same runtime type, so a base instance and a subclass instance with
      // equal fields compare unequal.
      if (this.GetType() != other.GetType())
        return false;

      MsDetailAndFilterBase oo = other as MsDetailAndFilterBase;
      if (other == null)
        return false;

      if (m_applicableFilters != oo.m_applicableFilters ||
          m_fragmentationClass != oo.m_fragmentationClass || 
          m_fragmentationOpMode != oo.m_fragmentationOpMode || 
          m_ionizationMode != oo.m_ionizationMode || 
          m_ionPolarity != oo.m_ionPolarity || 
          m_msLevel != oo.m_msLevel || 
          m_msScanType != oo.m_msScanType || 
          m_msStorageMode != oo.m_msStorageMode) 
        return false;
      // Single ranges are compared with the DoubleRange and IntRange helpers rather than by
      // reference, so two cloned copies can compare equal.
      if (!DoubleRange.EqualRanges(m_fragmentationEnergyRange, oo.m_fragmentationEnergyRange) ||
        !DoubleRange.EqualRanges(m_fragmentorVoltageRange, oo.m_fragmentorVoltageRange) ||
        !IntRange.EqualRanges(m_scanSegmentRange, oo.m_scanSegmentRange) )
        return false;
      // All five range arrays are compared with DoubleRange.EqualRangeArrays.
      if (!DoubleRange.EqualRangeArrays(m_acqTimeRanges, oo.m_acqTimeRanges) ||
        !DoubleRange.EqualRangeArrays(m_driftTimeRanges, oo.m_driftTimeRanges) ||
        !DoubleRange.EqualRangeArrays(m_mzExcludeRanges, oo.m_mzExcludeRanges) ||
        !DoubleRange.EqualRangeArrays(m_mzIncludeRanges, oo.m_mzIncludeRanges) ||
        !DoubleRange.EqualRangeArrays(m_mzOfInterestRanges, oo.m_mzOfInterestRanges) )
        return false;
      return true;

    }

    protected virtual MsDetailAndFilterBase VClone()
    {
      return new MsDetailAndFilterBase(this);
    }

    /// <summary>
    /// Routes through the virtual VEquals so that subclass overrides take part in equality.
    /// </summary>
    public override bool Equals(Object other)
    {
      return VEquals(other);
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

  }
}
