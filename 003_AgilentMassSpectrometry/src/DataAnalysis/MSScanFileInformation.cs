/*
 * Gives each field of a mass spectrometry scan record two kinds of key. MSScanConstants holds a
 * text name for each field as a string constant. MsScanHdrField gives each field a number. In the
 * enum, each member with a literal number is a distinct field. Each member set equal to another
 * member is another name for that field and shares its number. The two types have no code linking
 * them, so changing a name in one does not change the other.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
  /// <summary>
  /// Being const, these strings are copied into any code that is compiled against them. Lookups go
  /// by each string's value, which is not always the same as its constant's name.
  /// </summary>
  public static class MSScanConstants
  {
    public const string ScanId = "ScanID";
    /// <summary>
    /// The key is "ScanMethodID", not the constant's name. TimeSegmentMethodId on the next line
    /// likewise holds "TimeSegmentID".
    /// </summary>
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
    /// The string is "SpectrumFormatID", which matches the enum member SpectrumFormatID (47) rather
    /// than this constant's own name.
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

    public const string DDScanId = "DDScanID";
    public const string DdScanId2 = "DDScanID2";
    public const string DdScanId3 = "DDScanID3";
    /// <summary>
    /// The key is "DDScanParamMz". In the enum, this field is DDMzOfInterest, also named
    /// DdParentMzOfInterest (18).
    /// </summary>
    public const string DDMzOfInterest = "DDScanParamMz";

    public const string XSpecific_ParamType = "XSpecificParamType";
    /// <summary>
    /// This is just "Offset", not the spectrum's "SpectrumOffset".
    /// </summary>
    public const string XSpecific_Offset = "Offset";
    /// <summary>
    /// This holds the same string as ByteCount above, so a lookup by the string alone gets one key
    /// for both.
    /// </summary>
    public const string XSpecific_ByteCount = "ByteCount";

    public const string ScanRecordType = "ScanRecordType";
    public const string SpectrumParamsType = "SpectrumParamsType";
    /// <summary>
    /// The key is the long form "DataDependentScanParamType".
    /// </summary>
    public const string DDScanParamType = "DataDependentScanParamType";
    public const string Padbytes = "PadBytes";

    public const string MzOfInterest_Org = "MzOfInterest_Org";
    public const string TotalYValue = "TotalYValue";
  }

  /// <summary>
  /// Many members share a value. Enum.ToString and Enum.GetName may return any one of the names for
  /// that value. A switch cannot hold two case labels with the same value, such as BPI and
  /// BasePeakAbund, since both are 8. Enum.Parse accepts every name.
  /// </summary>
  public enum MsScanHdrField
  {
    /// <summary>
    /// Zero is the default value of this type, so an unset field of type MsScanHdrField reads as
    /// Unknown. Its alias Unspecified reads the same.
    /// </summary>
    Unknown = 0,
    /// <summary>
    /// Numbers 1 to 4 mark where groups begin. Their aliases show the groups: scan record, spectrum
    /// access parameters, data-dependent parameters and X-specific data.
    /// </summary>
    ScanRecordStart = 1,
    SpectrumParamsStart = 2,
    DdParamsStart = 3,
    XSpecificStart = 4,    
    /// <summary>
    /// Every member has an explicit number, so reordering lines changes no value. A new distinct
    /// field needs an unused number, which here means 91 or above.
    /// </summary>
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
    XSamplingPeriod = 54,
    XSpecificOffset = 55,
    XSpecificByteCount = 56,

    /// <summary>
    /// The names the scan record readers and writers use: most stand for a field above (same
    /// number), the others are fields of their own. In MSScan.xsd an element takes the name of
    /// its MSScanConstants entry, or else the name of its member here.
    /// </summary>
    ScanRecord = ScanRecordStart,
    MSSpecAccessParams = SpectrumParamsStart,
    DDOtherParams = DdParamsStart,
    XSpecificData = XSpecificStart,
    ScanRecordPadding = Padding,
    ScanID = ScanId,
    ScanMethID = ScanMethodNumber,
    AcqTime = ScanTime,
    MSLevel = MsLevel,
    MSScanType = ScanType,
    TIC = Tic,
    BPM = BasePeakMz,
    BPI = BasePeakValue,
    /// <summary>
    /// BPI, BPA and BasePeakAbund all resolve to BasePeakValue (8), so the field has four names.
    /// </summary>
    BPA = BasePeakValue,
    BasePeakAbund = BasePeakValue,
    DefaultCalibrationId = DefaultCalId,
    DefaultMassCalId = DefaultCalId,
    CycleNum = CycleNumber,
    ScanStatus = Status,
    ScanIonizationMode = IonMode,
    IonizationMode = IonMode,
    ScanIonPolarity = IonPolarity,
    ScanFragmentor = Fragmentor,
    ScanCollisionEnergy = CollisionEnergy,
    MzOfInterestWidth = MzIsolationWidth,
    ScanRejectedPeakFilter = AbundanceLimit,
    AbundLimit = AbundanceLimit,
    /// <summary>
    /// XPeriod and XSamplingPeriod are both 54. The string for this field in MSScanConstants is
    /// "SamplingPeriod".
    /// </summary>
    XPeriod = XSamplingPeriod,
    MeasuredMzMin = MeasuredMassRangeMin,
    MeasuredMzMax = MeasuredMassRangeMax,
    FragMode = FragmentationMode,
    ScanFragmentorIsDynamic = IsFragmentorDynamic,
    ScanCollisionEnergyIsDynamic = IsCollisionEnergyDynamic,
    ScanMassCalOffset = MassCalOffset,
    SummedActualsOffset = ActualsOffset,
    NumActuals = NumActualsPerScan,
    DDScanID1 = DdScanId1,
    DDScanID2 = DdScanId2,
    DDScanID3 = DdScanId3,
    DdParentMzOfInterest = DDMzOfInterest,
    MSSpecByteCount = ByteCount,
    MSSpecFmt = SpectrumFormatID,
    MSSpecOffset = SpectrumOffset,
    MSSpecNumPoints = PointCount,
    MSSpecMinMz = MinX,
    MSSpecMaxMz = MaxX,
    MSSpecMinY = MinY,
    MSSpecMaxY = MaxY,
    MSSpecMeasuredNoise = MeasuredNoise,
    MSSpecFullByteCount = UncompressedByteCount,
    MSSpecOneDataRangeDeltaYOffset = OneDataRangeDeltaYOffset,
    Unspecified = Unknown,
    MSSpecUnused1 = 57,
    MSSpecUnused2 = 58,
    MSSpecUnused3 = 59,
    /// <summary>
    /// Numbers 60 to 65 are fields with no earlier counterpart. For example, TofBasePeakMz (64) is
    /// its own field, separate from BasePeakMz (7).
    /// </summary>
    ScanAlternatingCEVoltage = 60,
    ScanAlternatingFragmentorVoltage = 61,
    QuadDetectorGain = 62,
    QuadEMV = 63,
    TofBasePeakMz = 64,
    TofBasePeakAbund = 65,

    /// <summary>
    /// Fields of the IMS scan records (one per frame's total spectrum or drift bin spectrum).
    /// </summary>
    Frame = 66,
    TimeIndex = 67,
    /// <summary>
    /// Most IMS fields have two names. One member holds the literal number and the alias after it
    /// shares that number, so TimeIndex and DriftBin are both 67.
    /// </summary>
    DriftBin = TimeIndex,
    FirstNonZero = 68,
    FirstNzMsBin = FirstNonZero,
    Last = 69,
    LastNzMsBin = Last,
    BaseAbund = 70,
    BaseMsAbund = BaseAbund,
    BaseMsBin = 71,
    /// <summary>
    /// DetectorGain shares 72 with IrmMzDetectorFlags, so both names stand for one field.
    /// </summary>
    IrmMzDetectorFlags = 72,
    DetectorGain = IrmMzDetectorFlags,
    ProfileSpecFmtId = 73,
    MsProfFmtId = ProfileSpecFmtId,
    ProfileByteOffset = 74,
    MsProfByteOffset = ProfileByteOffset,
    ProfileByteCount = 75,
    MsProfByteCount = ProfileByteCount,
    ProfileFullByteCount = 76,
    MsProfFullByteCount = ProfileFullByteCount,
    ProfilePointCount = 77,
    MsProfPointCount = ProfilePointCount,
    ProfileNzPointCount = 78,
    MsProfNzPointCount = ProfileNzPointCount,
    PeakSpecFmtId = 79,
    MsPeakFmtId = PeakSpecFmtId,
    PeakByteOffset = 80,
    MsPeakByteOffset = PeakByteOffset,
    PeakByteCount = 81,
    MsPeakByteCount = PeakByteCount,
    PeakPointCount = 82,
    MsPeakPointCount = PeakPointCount,
    PeakMinMz = 83,
    MsPeakMinMz = PeakMinMz,
    PeakMaxMz = 84,
    MsPeakMaxMz = PeakMaxMz,

    /// <summary>
    /// Schema elements with a name not known here, by their type: the readers skip their values.
    /// </summary>
    UnknownF1Byte = 85,
    /// <summary>
    /// The suffix names the element's value type. In .NET, byte, short, int, long, float and double
    /// take 1, 2, 4, 8, 4 and 8 bytes.
    /// </summary>
    UnknownF2Short = 86,
    UnknownF3Int = 87,
    UnknownF4Long = 88,
    UnknownF5Float = 89,
    UnknownF6Double = 90
  }
}
