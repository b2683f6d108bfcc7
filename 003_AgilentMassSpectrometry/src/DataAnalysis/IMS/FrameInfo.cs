/*
 * Holds the metadata for one ion-mobility frame and exposes it read-only through the IImsFrameInfo
 * and IMidacFrameInfo interfaces, while a loader fills it in through write-only setters. It stores
 * the abundance, acquisition-time, drift-time, m/z and TOF-bin ranges, instrument conditions,
 * calibrations and a unit converter. Two values are computed on first read and then cached: the
 * drift-bin range is derived from the drift-time range, and the m/z range from the TOF-bin range,
 * both through the unit converter. ChangeUnits converts the stored ranges in place. The copy
 * constructor backs both Clone methods and deep-copies most ranges but shares some collaborators.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
  using System;
  using System.IO;
  using System.Text;

  using Agilent.MassSpectrometry.MIDAC;
  using IMs = Agilent.MassSpectrometry;

  internal class FrameInfo : IImsFrameInfo, IMidacFrameInfo, IImsConvertibleUnitContainer
  {
    /// <summary>
    /// Used only by the MzRange getter, so that its check, rebuild and cache of m_mzRange and
    /// m_lastTofBinRange happen as one step.
    /// </summary>
    private object m_lockObject = new object();

    IFrameCECalculator IImsFrameInfo.CECalculator
    {
      get
      {
        return m_ceCalculator;
      }
    }

    /// <summary>
    /// Returns the IRM calibration as set through TofIrmCalibrationValue. It is separate from
    /// m_tofCal, which comes from the unit converter, and a clone shares this reference.
    /// </summary>
    IMs.ITofCal IImsFrameInfo.TofIrmCalibration
    {
      get
      {
        return this.m_irmCal;
      }
    }

    IMs.ITofCal IImsFrameInfo.TofUserCalibration
    {
      get
      {
        return this.m_userCal;
      }
    }

    int IImsFrameInfo.TotalFrameCount
    {
      get
      {
        return (this.m_frameCountLow + this.m_frameCountHigh);
      }
    }

    /// <summary>
    /// HighFragmentation and LowFragmentation return their own count; every other value falls
    /// through to the sum. For example, with low 10 and high 5, Unspecified gives 15.
    /// </summary>
    int IImsFrameInfo.FrameCount(FragmentationClass fragClass)
    {
      if (FragmentationClass.HighFragmentation == fragClass)
      {
        return this.m_frameCountHigh;
      }
      if (FragmentationClass.LowFragmentation == fragClass)
      {
        return this.m_frameCountLow;
      }

      // FragmentationClass.Unspecified is used to indicate
      // 'both classes' rather than 'neither class'
      return m_frameCountLow + m_frameCountHigh;
    }

    string IImsFrameInfo.MuxSequence
    {
      get
      {
        return this.m_muxSequence;
      }
    }

    /// <summary>
    /// This getter and the next four read from m_imsSpecDetails, not from the m_ionPolarity or
    /// m_tofBinWidth fields, so ExtractDetails must be set first or they throw a
    /// NullReferenceException.
    /// </summary>
    double IImsFrameInfo.FrameSpecAbundanceLimit
    {
      get
      {
        return m_imsSpecDetails.AbundanceLimit;
      }
    }

    IonizationMode IImsFrameInfo.IonizationMode
    {
      get
      {
        return m_imsSpecDetails.IonizationMode;
      }
    }

    IonPolarity IImsFrameInfo.IonPolarity
    {
      get
      {
        return m_imsSpecDetails.IonPolarity;
      }
    }

    double IImsFrameInfo.TofBinWidth
    {
      get
      {
        return m_imsSpecDetails.TofBinWidth;
      }
    }

    IMs.ITofCal IImsFrameInfo.TofCalibration
    {
      get
      {
        return m_imsSpecDetails.TofMassCalibration;
      }
    }

    /// <summary>
    /// Delegates to the copy constructor, so the clone follows its deep-copy and shared-reference
    /// rules.
    /// </summary>
    IImsFrameInfo IImsFrameInfo.Clone()
    {
      return new FrameInfo(this);
    }

    IImsFileInfo IImsFrameInfo.FileInfo
    {
      get
      {
        return this.m_fileInfo;
      }
    }

    IImsUnitConverter IImsFrameInfo.FrameUnitConverter
    {
      get
      {
        return this.m_frameUnitConverter;
      }
    }

    IExtractDetailsMsSpec IImsFrameInfo.SpectrumDetails
    {
      get
      {
        return this.m_imsSpecDetails;
      }
    }

    /// <summary>
    /// The public setters below are write-only; values go in here and are read back only through
    /// the explicit interface members.
    /// </summary>
    public IFrameCECalculator CECalculator
    {
      set
      {
        m_ceCalculator = value;
      }
    }

    public IDoubleRange FragmentationEnergyRange
    {
      set
      {
        m_fragEnergyRange = value;
      }
    }

    public FragmentationOpMode FragmentationOpMode
    {
      set
      {
        m_fragOpMode = value;
      }
    }

    public IImsFileInfo FileInfoValue
    {
      set
      {
        m_fileInfo = value;
      }
    }

    public IExtractDetailsMsSpec ExtractDetails
    {
      set
      {
        m_imsSpecDetails = value;
      }
    }

    public IImsFrameBinRecord FrameBinRecordValue
    {
      set
      {
        m_frameBinRecord = value;
      }
    }

    public IImsFrameMethod FrameMethodValue
    {
      set
      {
        m_frameMethod = value;
      }
    }

    /// <summary>
    /// Besides storing the converter, it caches the converter's TOF mass calibration in m_tofCal,
    /// which MzRange requires. Passing null leaves the previously cached m_tofCal in place.
    /// </summary>
    public IImsUnitConverter FrameUnitConverterValue
    {
      set
      {
        this.m_frameUnitConverter = value;
        if (m_frameUnitConverter != null)
        {
          m_tofCal = m_frameUnitConverter.TofMassCalibration;
        }
      }
    }

    public double DriftFieldValue
    {
      set
      {
        this.m_driftField = value;
      }
    }

    public double DriftPressureValue
    {
      set
      {
        this.m_driftPressure = value;
      }
    }

    public double TrapPressureValue
    {
      set
      {
        this.m_trapPressure = value;
      }
    }

    public double DriftTemperatureValue
    {
      set
      {
        this.m_driftTemperature = value;
      }
    }

    public string MuxSequenceValue
    {
      set
      {
        this.m_muxSequence = value;
      }
    }

    public double TicValue
    {
      set
      {
        this.m_tic = value;
      }
    }

    public short TimeSegmentIdValue
    {
      set
      {
        this.m_timeSegmentId = value;
      }
    }

    public IMs.ITofCal TofIrmCalibrationValue
    {
      set
      {
        this.m_irmCal = value;
      }
    }

    public IMs.ITofCal TofUserCalibrationValue
    {
      set
      {
        this.m_userCal = value;
      }
    }

    public int NumTransientsValue
    {
      set
      {
        this.m_numTransients = value;
      }
    }

    /// <summary>
    /// Both counts are set together; they are read back by FrameCount and summed by
    /// TotalFrameCount.
    /// </summary>
    public void FrameCountValues(int lowFragOrGeneral, int highFrag)
    {
      this.m_frameCountLow = lowFragOrGeneral;
      this.m_frameCountHigh = highFrag;
    }

    /// <summary>
    /// Each non-null range is converted in place through the ref parameter into the matching
    /// desired units. Because it uses |= rather than ||, all three conversions run even after one
    /// reports a change, and the result is true if any did.
    /// </summary>
    bool IImsConvertibleUnitContainer.ChangeUnits(IImsUnits desiredUnits, IImsUnitConverter converter)
    {
      bool changed = false;
      if (m_acqTimeRange != null)
      {
        changed |= converter.Convert(desiredUnits.ChromXUnits, ref m_acqTimeRange);
      }

      if (m_driftTimeRange != null)
      {
        changed |= converter.Convert(desiredUnits.DriftSpecXUnits, ref m_driftTimeRange);
      }

      if (m_mzRange != null)
      {
        changed |= converter.Convert(desiredUnits.MassSpecXUnits, ref m_mzRange);
      }

      return changed;
    }

    /// <summary>
    /// Starts from Init's defaults: every range is empty, measurements are NaN and references are
    /// null.
    /// </summary>
    public FrameInfo()
    {
      this.Init();
    }

    /// <summary>
    /// NaN marks a physical measurement that has not been set, and -1 marks an unset time segment.
    /// The units given to each range matter: MzRange converts into whatever units m_mzRange
    /// carries, and the empty m_mzRange forces a rebuild on first read.
    /// </summary>
    private void Init()
    {
      this.m_abundRange = new DoubleRange();
      this.m_abundRange.Units = MidacUnits.Unspecified;
      this.m_acqTimeRange = new DoubleRange();
      this.m_acqTimeRange.Units = MidacUnits.Minutes;
      this.m_driftTimeRange = new DoubleRange();
      this.m_driftTimeRange.Units = MidacUnits.Milliseconds;
      this.m_fragEnergyRange = null;
      this.m_mzRange = new DoubleRange();
      this.m_mzRange.Units = MidacUnits.MassToCharge;
      this.m_tofBinRange = new IntRange();
      this.m_muxSequence = string.Empty;
      this.m_fragOpMode = FragmentationOpMode.Unspecified;
      this.m_numTransients = 0;
      this.m_frameCountLow = 0;
      this.m_frameCountHigh = 0;
      this.m_timeSegmentId = -1;
      this.m_driftField = double.NaN;
      this.m_driftPressure = double.NaN;
      this.m_trapPressure = double.NaN;
      this.m_driftTemperature = double.NaN;
      this.m_tic = double.NaN;
      this.m_ionPolarity = IonPolarity.Unspecified;
      this.m_tofBinWidth = double.NaN;
      this.m_driftBinRange = null;
      this.m_fileInfo = null;
      this.m_imsSpecDetails = null;
      this.m_lastTofBinRange = null;
      this.m_frameBinRecord = null;
      this.m_frameMethod = null;
      this.m_irmCal = null;
      this.m_userCal = null;
      this.m_frameUnitConverter = null;
      this.m_tofCal = null;
      m_ceCalculator = null;
    }

    /// <summary>
    /// Init runs first, so any field that is null in src keeps its default here. The abundance,
    /// acquisition-time, drift-time, m/z and TOF-bin ranges are cloned without null checks, so src
    /// must hold them non-null.
    /// </summary>
    public FrameInfo(FrameInfo src)
    {
      this.Init();

      this.m_abundRange = src.m_abundRange.Clone();
      this.m_acqTimeRange = src.m_acqTimeRange.Clone();
      this.m_driftTimeRange = src.m_driftTimeRange.Clone();
      this.m_fragEnergyRange = null;
      if (null != src.m_fragEnergyRange)
      {
        this.m_fragEnergyRange = src.m_fragEnergyRange.Clone();
      }
      this.m_mzRange = src.m_mzRange.Clone();
      this.m_tofBinRange = src.m_tofBinRange.Clone();
      this.m_muxSequence = src.m_muxSequence;
      this.m_fragOpMode = src.m_fragOpMode;
      this.m_numTransients = src.m_numTransients;
      this.m_frameCountLow = src.m_frameCountLow;
      this.m_frameCountHigh = src.m_frameCountHigh;
      this.m_timeSegmentId = src.m_timeSegmentId;
      this.m_driftField = src.m_driftField;
      this.m_driftPressure = src.m_driftPressure;
      this.m_trapPressure = src.m_trapPressure;
      this.m_driftTemperature = src.m_driftTemperature;
      this.m_tic = src.m_tic;
      this.m_ionPolarity = src.m_ionPolarity;
      this.m_tofBinWidth = src.m_tofBinWidth;
      if (null != src.m_driftBinRange)
      {
        this.m_driftBinRange = src.m_driftBinRange.Clone();
      }

      if (null != src.m_fileInfo)
      {
        m_fileInfo = src.m_fileInfo.Clone();
      }
      if (null != src.m_imsSpecDetails)
      {
        m_imsSpecDetails = src.m_imsSpecDetails.Clone();
      }
      if (null != src.m_lastTofBinRange)
      {
        m_lastTofBinRange = src.m_lastTofBinRange.Clone();
      }
      // The bin record, method, both calibrations and the unit converter are shared by reference,
      // not cloned.
      if (null != src.m_frameBinRecord)
      {
        m_frameBinRecord = src.m_frameBinRecord;
      }
      if (null != src.m_frameMethod)
      {
        m_frameMethod = src.m_frameMethod;
      }

      this.m_irmCal = src.m_irmCal;
      this.m_userCal = src.m_userCal;
      this.m_frameUnitConverter = src.m_frameUnitConverter;
      // m_tofCal is taken again from the shared converter rather than copied from src.
      if (null != this.m_frameUnitConverter)
      {
        this.m_tofCal = this.m_frameUnitConverter.TofMassCalibration;
      }
      // The CE calculator is deep-cloned when present, so the copy never shares it.
      m_ceCalculator = null;
      if (null != src.m_ceCalculator)
      {
        m_ceCalculator = src.m_ceCalculator.Clone();
      }
    }

    #region IMidacFrameInfo Members

    IDoubleRange IMidacFrameInfo.AbundRange
    {
      get
      {
        return this.m_abundRange;
      }
    }

    IDoubleRange IMidacFrameInfo.AcqTimeRange
    {
      get
      {
        return this.m_acqTimeRange;
      }
    }

    /// <summary>
    /// When no value is cached and a converter exists, a clone of the drift-time range is converted
    /// to drift-bin indices, so m_driftTimeRange keeps its own units. Min is floored and clamped to
    /// 0 and max is ceiled: 1.3..4.2 gives 1..5, and -0.7..2.0 gives 0..2. The result is cached.
    /// Without a converter this returns null until a value is cached.
    /// </summary>
    IIntRange IMidacFrameInfo.DriftBinRange
    {
      get
      {
        if ((null == m_driftBinRange) && (null != m_frameUnitConverter))
        {
          IDoubleRange temp = m_driftTimeRange.Clone();
          m_frameUnitConverter.Convert(MidacUnits.DriftBinIndex, ref temp);
          int lo = (int)Math.Floor(temp.Min);
          if (lo < 0)
          {
            lo = 0;
          }

          int hi = (int)Math.Ceiling(temp.Max);
          m_driftBinRange = new IntRange(lo, hi);
        }
        return this.m_driftBinRange;
      }
    }

    IDoubleRange IMidacFrameInfo.FragmentationEnergyRange
    {
      get
      {
        return this.m_fragEnergyRange;
      }
    }

    FragmentationOpMode IMidacFrameInfo.FragmentationOpMode
    {
      get
      {
        return this.m_fragOpMode;
      }
    }

    double IMidacFrameInfo.DriftField
    {
      get
      {
        return this.m_driftField;
      }
    }

    double IMidacFrameInfo.DriftPressure
    {
      get
      {
        return this.m_driftPressure;
      }
    }

    double IMidacFrameInfo.TrapPressure
    {
      get
      {
        return this.m_trapPressure;
      }
    }

    double IMidacFrameInfo.DriftTemperature
    {
      get
      {
        return this.m_driftTemperature;
      }
    }

    IDoubleRange IMidacFrameInfo.DriftTimeRange
    {
      get
      {
        return this.m_driftTimeRange;
      }
    }

    IMidacFileInfo IMidacFrameInfo.FileInfo
    {
      get
      {
        return this.m_fileInfo;
      }
    }

    /// <summary>
    /// This returns null for a missing range and an empty IntRange for an empty one. Frame-number
    /// units are only rounded; any other units are converted on a clone, which needs a converter.
    /// Math.Round with zero digits uses round-half-to-even, so 2.5 becomes 2 and 3.5 becomes 4.
    /// </summary>
    IIntRange IMidacFrameInfo.FrameNumRange
    {
      get
      {
        if (null == m_acqTimeRange)
        {
          return null;
        }
        if (m_acqTimeRange.IsEmpty)
        {
          return new IntRange();
        }
        if (MidacUnits.FrameNumber == m_acqTimeRange.Units)
        {
          return new IntRange((int)Math.Round(m_acqTimeRange.Min, 0), (int)Math.Round(m_acqTimeRange.Max, 0));
        }
        IDoubleRange temp = m_acqTimeRange.Clone();
        m_frameUnitConverter.Convert(MidacUnits.FrameNumber, ref temp);
        return new IntRange((int)Math.Round(temp.Min, 0), (int)Math.Round(temp.Max, 0));
      }
    }

    IMidacUnitConverter IMidacFrameInfo.FrameUnitConverter
    {
      get
      {
        return this.m_frameUnitConverter;
      }
    }

    /// <summary>
    /// The m/z range is rebuilt when it is empty, when no TOF-bin snapshot exists yet, or when
    /// m_tofBinRange no longer equals that snapshot. The rebuild turns the bin indices into a
    /// flight-time-bin range and converts it into the units m_mzRange already had. For example,
    /// bins 100..5000 become an m/z span, and later reads with the same bins return the cached
    /// span.
    /// </summary>
    IDoubleRange IMidacFrameInfo.MzRange
    {
      get
      {
        lock (m_lockObject)
        {
          if (m_mzRange.IsEmpty || IntRange.IsNullOrEmpty(m_lastTofBinRange)
              || !m_lastTofBinRange.Equals(m_tofBinRange)
              )
          {
            // A missing TOF calibration or an empty bin range means the m/z span cannot be
            // derived, so an IOException with a resource message is thrown.
            if (null == m_tofCal)
            {
              String msg = BaseUtilities.GetResourceString(FAResourceKeys.NONEXISTENT_TOFCAL, true);
              throw new IOException(String.Format(msg));
            }
            if (IntRange.IsNullOrEmpty(m_tofBinRange))
            {
              String msg = BaseUtilities.GetResourceString(FAResourceKeys.NONEXISTENT_BINRANGE, true);
              throw new IOException(String.Format(msg));
            }

            MidacUnits units = m_mzRange.Units;
            m_mzRange = new DoubleRange(m_tofBinRange.Min, m_tofBinRange.Max, MidacUnits.FlightTimeBinIndex);
            m_frameUnitConverter.Convert(units, ref m_mzRange);
            // A clone is stored so that a later change to m_tofBinRange fails the Equals check and
            // triggers a rebuild.
            m_lastTofBinRange = m_tofBinRange.Clone();
          }
          return this.m_mzRange;
        }
      }
    }

    int IMidacFrameInfo.NumTransients
    {
      get
      {
        return this.m_numTransients;
      }
    }

    double IMidacFrameInfo.Tic
    {
      get
      {
        return this.m_tic;
      }
    }

    short IMidacFrameInfo.TimeSegmentId
    {
      get
      {
        return this.m_timeSegmentId;
      }
    }

    IIntRange IMidacFrameInfo.TofBinRange
    {
      get
      {
        return this.m_tofBinRange;
      }
    }

    IMidacMsDetailsSpec IMidacFrameInfo.SpectrumDetails
    {
      get
      {
        return this.m_imsSpecDetails;
      }
    }

    /// <summary>
    /// Shares the copy constructor with IImsFrameInfo.Clone.
    /// </summary>
    IMidacFrameInfo IMidacFrameInfo.Clone()
    {
      return new FrameInfo(this);
    }

    #endregion


    private IImsFileInfo m_fileInfo;
    private IExtractDetailsMsSpec m_imsSpecDetails;
    private IImsUnitConverter m_frameUnitConverter;
    private short m_timeSegmentId;
    private int m_numTransients;
    private int m_frameCountLow;
    private int m_frameCountHigh;
    private double m_driftField;
    private double m_driftPressure;
    private double m_trapPressure;
    private double m_driftTemperature;
    private double m_tic;
    private IDoubleRange m_abundRange;
    private IDoubleRange m_acqTimeRange;
    private IDoubleRange m_fragEnergyRange;
    /// <summary>
    /// This is the cache filled lazily by the DriftBinRange getter; it stays null until a converter
    /// is available.
    /// </summary>
    private IIntRange m_driftBinRange;
    private IDoubleRange m_driftTimeRange;
    private IonPolarity m_ionPolarity;
    /// <summary>
    /// Taken from the unit converter, never set directly; MzRange throws while it is null.
    /// </summary>
    private IMs.ITofCal m_tofCal;
    private IMs.ITofCal m_irmCal;
    private IMs.ITofCal m_userCal;
    private double m_tofBinWidth;
    private IImsFrameBinRecord m_frameBinRecord;
    private IImsFrameMethod m_frameMethod;
    private string m_muxSequence;
    private FragmentationOpMode m_fragOpMode;
    private IIntRange m_tofBinRange;
    private IDoubleRange m_mzRange;
    /// <summary>
    /// A snapshot of m_tofBinRange from the last m/z rebuild, compared by value to detect changes.
    /// </summary>
    private IIntRange m_lastTofBinRange;
    private IFrameCECalculator m_ceCalculator;
  }
}
