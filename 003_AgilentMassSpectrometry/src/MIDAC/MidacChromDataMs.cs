/*
 * Carries one extracted MS chromatogram: its x and y arrays, x units, chromatogram type,
 * cycle-summed flag, and the extraction details, filters and device info it came from. It is
 * filled through the public settable properties and read through the explicit IMidacChromDataMs
 * members, which give a get-only view over the same fields. Most of those interface members
 * forward to the stored extraction details, so ExtractDetails must be set before they are read.
 */
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.MIDAC
{
  internal class MidacChromDataMs : IMidacChromDataMs
  {
    #region Public methods
    public MidacChromDataMs()
    {
      Init();
    }

    /// <summary>
    /// Makes an independent copy. Non-null details, filters and device info are copied through
    /// their own Clone methods. The arrays are copied with Array.Clone, which copies every element
    /// of these double and float arrays. Members that are null in the source keep the defaults set
    /// by Init.
    /// </summary>
    public MidacChromDataMs(MidacChromDataMs src)
    {
      Init();
      if (src.m_chromDetails != null)
      {
        m_chromDetails = src.m_chromDetails.Clone();
      }
      if (src.m_chromFilters != null)
      {
        m_chromFilters = src.m_chromFilters.Clone();
      }
      m_chromType = src.m_chromType;
      m_isCycleSummed = src.m_isCycleSummed;
      m_xUnit = src.m_xUnit;
      if (src.m_xArray != null)
      {
        m_xArray = (double[])(src.m_xArray.Clone());
      }
      if (src.m_yArray != null)
      {
        m_yArray = (float[])(src.m_yArray.Clone());
      }
      if (src.m_deviceInfo != null)
      {
        m_deviceInfo = src.m_deviceInfo.Clone();
      }
    }
    #endregion

    #region Data members

    public ChromatogramType ChromatogramType
    {
      get { return m_chromType; }
      set { m_chromType = value; }
    }
    public IMidacDeviceInfo DeviceInfo
    {
      get { return m_deviceInfo; }
      set { m_deviceInfo = value; }
    }
    public IMidacMsDetailsChrom ExtractDetails
    {
      get { return m_chromDetails; }
      set { m_chromDetails = value; }
    }
    public IMidacMsFiltersChrom Filters
    {
      get { return m_chromFilters; }
      set { m_chromFilters = value; }
    }
    public bool IsCycleSummed
    {
      get { return m_isCycleSummed; }
      set { m_isCycleSummed = value; }
    }
    /// <summary>
    /// Setters keep the given array reference, so a later change to that array by the caller also
    /// changes this object's data.
    /// </summary>
    public double[] XArray
    {
      get { return m_xArray; }
      set { m_xArray = value; }
    }
    public MidacUnits XUnit
    {
      get { return m_xUnit; }
      set { m_xUnit = value; }
    }
    public float[] YArray
    {
      get { return m_yArray; }
      set { m_yArray = value; }
    }

    #endregion

    #region IMidacChromDataMs Members

    ChromatogramType IMidacChromDataMs.ChromatogramType
    {
      get { return m_chromType; }
    }
    
    /// <summary>
    /// Compensation and dispersion field ranges are not stored, so both members return null.
    /// </summary>
    IDoubleRange IMidacChromDataMs.CompensationFieldRange
    {
      get { return null; }
    }
    
    IDoubleRange IMidacChromDataMs.DispersionFieldRange
    {
      get { return null; }
    }
    
    /// <summary>
    /// Reading this or any other member that goes through m_chromDetails throws
    /// NullReferenceException if no extraction details were set.
    /// </summary>
    IDoubleRange[] IMidacChromDataMs.DriftTimeRanges
    {
      get { return m_chromDetails.DriftTimeRanges; }
    }
    
    FragmentationClass IMidacChromDataMs.FragmentationClass
    {
      get { return m_chromDetails.FragmentationClass; }
    }
    
    IDoubleRange IMidacChromDataMs.FragmentationEnergyRange
    {
      get { return m_chromDetails.FragmentationEnergyRange; }
    }
    
    FragmentationOpMode IMidacChromDataMs.FragmentationOpMode
    {
      get { return m_chromDetails.FragmentationOpMode; }
    }
    
    IDoubleRange IMidacChromDataMs.FragmentorVoltageRange
    {
      get { return m_chromDetails.FragmentorVoltageRange; }
    }
    
    Ionization IMidacChromDataMs.IonizationMode
    {
      get { return m_chromDetails.IonizationMode; }
    }
    
    Polarity IMidacChromDataMs.IonPolarity
    {
      get { return m_chromDetails.IonPolarity; }
    }
    
    bool IMidacChromDataMs.IsCycleSummed
    {
      get { return m_isCycleSummed; }
    }
    
    MsLevel IMidacChromDataMs.MsLevel
    {
      get { return m_chromDetails.MsLevel; }
    }
    
    IDoubleRange[] IMidacChromDataMs.MzExclusionRanges
    {
      get { return m_chromDetails.MzExclusionRanges; }
    }
    
    IDoubleRange[] IMidacChromDataMs.MzInclusionRanges
    {
      get { return m_chromDetails.MzInclusionRanges; }
    }
    
    IDoubleRange[] IMidacChromDataMs.MzOfInterestRanges
    {
      get { return m_chromDetails.MzOfInterestRanges; }
    }
    
    IIntRange IMidacChromDataMs.ScanSegmentRange
    {
      get { return m_chromDetails.ScanSegmentRange; }
    }
    
    double[] IMidacChromDataMs.XArray
    {
      get { return m_xArray; }
    }
    
    MidacUnits IMidacChromDataMs.XUnit
    {
      get { return m_xUnit; }
    }
    
    float[] IMidacChromDataMs.YArray
    {
      get { return m_yArray; }
    }

    #endregion

    #region Private methods
    /// <summary>
    /// Resets every field to its empty default: null references, false and Unspecified. Both
    /// constructors run it first.
    /// </summary>
    private void Init()
    {
      m_chromDetails = null;
      m_chromFilters = null;
      m_deviceInfo = null;
      m_isCycleSummed = false;
      m_chromType = ChromatogramType.Unspecified;
      m_xArray = null;
      m_xUnit = MidacUnits.Unspecified;
      m_yArray = null;
    }
    #endregion

    #region Instance fields
    /// <summary>
    /// Source of the extraction parameters that most interface members forward; stays null until
    /// ExtractDetails is set.
    /// </summary>
    private IMidacMsDetailsChrom m_chromDetails;
    private IMidacMsFiltersChrom m_chromFilters;
    private IMidacDeviceInfo m_deviceInfo;
    private bool m_isCycleSummed;
    private ChromatogramType m_chromType;
    private double[] m_xArray;
    private MidacUnits m_xUnit;
    private float[] m_yArray;
    #endregion
  }
}
