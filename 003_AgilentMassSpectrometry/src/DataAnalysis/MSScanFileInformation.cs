namespace Agilent.MassSpectrometry.DataAnalysis
{
  /// <summary>
  /// Field names used to read and write scan records. Several names differ from their constant:
  /// ScanMethodNumber is "ScanMethodID", SpectraFormatId is "SpectrumFormatID" and DDMzOfInterest
  /// is "DDScanParamMz", so lookups must use these constants rather than the constant names.
  /// </summary>
  public static class MSScanConstants
  {
    public const string ScanId = "ScanID";
    public const string ScanMethodNumber = "ScanMethodID";
    public const string TimeSegmentMethodId = "TimeSegmentID";
    public const string ScanTime = "ScanTime";
    public const string MSLevel = "MSLevel";
    public const string ScanType = "ScanType";
    public const string TIC = "TIC";
    public const string BasePeakMz = "BasePeakMZ";
    public const string BasePeakValue = "BasePeakValue";
    public const string ActualsOffset = "ActualsOffset";
    public const string AbundanceLimit = "AbundanceLimit";
    public const string CalibrationID = "CalibrationID";
    public const string ChargeState = "ChargeState";
    public const string CollisionEnergy = "CollisionEnergy";
    public const string CompensationField = "CompensationField";
    public const string ChromScaleFactor = "ChromScaleFactor";
    public const string CycleNumber = "CycleNumber";
    public const string DispersionField = "DispersionField";
    public const string DwellTime = "DwellTime";
    public const string FragmentationMode = "FragmentationMode";
    public const string Fragmentor = "Fragmentor";
    public const string IonMode = "IonMode";
    public const string IonPolarity = "IonPolarity";
    public const string IsCollisionEnergyDynamic = "IsCollisionEnergyDynamic";
    public const string IsFragmentorDynamic = "IsFragmentorDynamic";
    public const string MassCalOffset = "MassCalOffset";
    public const string MeasuredMassRangeMin = "MeasuredMassRangeMin";
    public const string MeasuredMassRangeMax = "MeasuredMassRangeMax";
    public const string MzOfInterest = "MzOfInterest";
    public const string MzIsolationWidth = "MzIsolationWidth";
    public const string NumOfActualsPerScan = "NumOfActualsPerScan";
    public const string Padding = "Padding";
    public const string SamplingPeriod = "SamplingPeriod";
    public const string Status = "Status";
    public const string Threshold = "Threshold";

    /// <summary>
    /// Spectrum parameter fields begin here. Both ByteCount and XSpecific_ByteCount hold
    /// "ByteCount", so a name lookup can only tell them apart by the record section it is
    /// searching.
    /// </summary>
    public const string SpectraFormatId = "SpectrumFormatID";
    public const string SpectrumOffset = "SpectrumOffset";
    public const string ByteCount = "ByteCount";
    public const string PointCount = "PointCount";
    public const string MaxX = "MaxX";
    public const string MaxY = "MaxY";
    public const string MeasuredNoise = "MeasuredNoise";
    public const string MinX = "MinX";
    public const string MinY = "MinY";
    public const string OneDataRangeDeltaYOffset = "OneDataRangeDeltaYOffset";

    public const string UncompressedByteCount = "UncompressedByteCount";

    /// <summary>
    /// Data-dependent scan fields. DDScanID and DDScanID2 differ in letter case from the constant
    /// names DdScanId2 and DdScanId3.
    /// </summary>
    public const string DDScanId = "DDScanID";
    public const string DdScanId2 = "DDScanID2";
    public const string DdScanId3 = "DDScanID3";
    public const string DDMzOfInterest = "DDScanParamMz";

    /// <summary>
    /// XSpecific_Offset is the bare "Offset", so it needs the same section context as
    /// XSpecific_ByteCount.
    /// </summary>
    public const string XSpecific_ParamType = "XSpecificParamType";
    public const string XSpecific_Offset = "Offset";
    public const string XSpecific_ByteCount = "ByteCount";

    /// <summary>
    /// These values name record types rather than fields.
    /// </summary>
    public const string ScanRecordType = "ScanRecordType";
    public const string SpectrumParamsType = "SpectrumParamsType";
    public const string DDScanParamType = "DataDependentScanParamType";
    public const string Padbytes = "PadBytes";

    public const string MzOfInterest_Org = "MzOfInterest_Org";
    public const string TotalYValue = "TotalYValue";
  }

  /// <summary>
  /// Header fields as numbers. Values 1 to 4 mark where each record section starts, and later
  /// fields follow in alphabetical order. MzOfInterest_Org, TotalYValue and the record type names
  /// have no member here.
  /// </summary>
  public enum MsScanHdrField
  {
    /// <summary>
    /// Zero, the default of the enum, means the field is not known.
    /// </summary>
    Unknown = 0,
    ScanRecordStart = 1,
    SpectrumParamsStart = 2,
    DdParamsStart = 3,
    XSpecificStart = 4,    
    ActualsOffset = 5,
    AbundanceLimit = 6,
    BasePeakMz = 7,
    BasePeakValue = 8,
    ByteCount = 9,
    ChargeState = 10,
    CollisionEnergy = 11,
    CompensationField = 12,
    ChromScaleFactor = 13,
    CycleNumber = 14,
    DdScanId1 = 15,
    DdScanId2 = 16,
    DdScanId3 = 17,
    DDMzOfInterest = 18,
    /// <summary>
    /// This member goes with MSScanConstants.CalibrationID.
    /// </summary>
    DefaultCalId = 19,
    DispersionField = 20,
    DwellTime = 21,
    FragmentationMode = 22,
    Fragmentor = 23,
    IonMode = 24,
    IonPolarity = 25,
    IsCollisionEnergyDynamic = 26,
    IsFragmentorDynamic = 27,
    MaxX = 28,
    MaxY = 29,
    MassCalOffset = 30,
    MeasuredMassRangeMin = 31,
    MeasuredMassRangeMax = 32,
    MeasuredNoise = 33,
    MinX = 34,
    MinY = 35,
    MsLevel = 36,
    MzOfInterest = 37,
    MzIsolationWidth = 38,
    NumActualsPerScan = 39,
    OneDataRangeDeltaYOffset = 40,
    Padding = 41,
    PointCount = 42,
    ScanId = 43,
    ScanMethodNumber = 44,
    ScanTime = 45,
    ScanType = 46,
    SpectrumFormatID = 47,
    SpectrumOffset = 48,
    Status = 49,
    Threshold = 50,
    Tic = 51,
    TimeSegmentId = 52,
    UncompressedByteCount = 53,
    /// <summary>
    /// This member goes with MSScanConstants.SamplingPeriod.
    /// </summary>
    XSamplingPeriod = 54,
    XSpecificOffset = 55,
    XSpecificByteCount = 56
  }
}
