// Stand-in for the enums of the vendor's common data-analysis assembly that the library names in
// Agilent.MassSpectrometry.DataAnalysis (the vendor's assembly is not available).
// The numbers are this project's choice, made once: they are the values written to and read from
// data files. Members that different files spell differently share one value; the enums that have a
// MIDAC twin (DevType, Polarity, Ionization, MsLevel, MsScanType, MsStorageMode) keep its numbers.
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public enum AcqStatus
    {
        NoData = -1,
        Init = 0,
        Start = 1,
        AcqActive = 1,
        End = 2,
        Complete = 2,
        FinishedAcq = 2,
        AcqSummarizing = 3,
        Stopped = 4,
        Archived = 5
    }

    public enum MeasurementType
    {
        Unknown = 0,
        Infusion = 1,
        Chromatographic = 2,
        TOF = 3
    }

    public enum SeparationTechnique
    {
        Unspecified = 0,
        None = 1,
        GC = 2,
        LC = 3,
        CE = 4
    }

    public enum DeviceType
    {
        Unspecified = 0,
        Undefined = 0,
        None = 0,
        UnknownDevice = 0,
        UnknownType = 0,
        TimeOfFlight = 4,
        Tof = 4,
        TandemQuadrupole = 5,
        QuadrupoleTimeOfFlight = 6,
        TandemTof = 6,
        MassSelectiveDetector = 7,
        Dpa = 8
    }

    public enum IonPolarity
    {
        Positive = 0,
        Negative = 1,
        Unassigned = 2,
        Unknown = 2,
        IonPolarity_Unknown = 2,
        Undefined = 2,
        Unspecified = 2,
        NA = 2,
        None = 2,
        Mixed = 3
    }

    [System.Flags]
    public enum IonizationMode
    {
        Unassigned = 0,
        Undefined = 0,
        None = 0,
        Invalid = 0,
        Mixed = 0x0001,
        MIXED = 0x0001,
        EI = 0x0002
    }

    public enum MSLevel
    {
        Undefined = -1,
        All = 0,
        MS = 1,
        MS1 = 1,
        MSMS = 2,
        MSn = 2,
        Grouped = 3
    }

    [System.Flags]
    public enum MSScanType
    {
        Unspecified = 0,
        Undefined = 0,
        Unknown = 0,
        UnknownCompress = 0,
        UnknownTarget = 0,
        Scan = 0x0001,
        ProductIon = 0x0200
    }

    public enum MSStorageMode
    {
        Unspecified = 0,
        UNKNOWN = 0,
        Invalid = 0,
        NoStore = 0,
        NoBinary = 0,
        Mixed = 1,
        ProfileAndPeak = 1,
        DualStore = 1,
        ProfileSpectrum = 2,
        ProfileOnly = 2,
        ProfileStore = 2,
        SpecRecord = 2,
        PeakDetectedSpectrum = 3,
        PeakCentroidSpectrum = 3,
        PeakOnly = 3,
        PeakStore = 3,
        SpmlList = 3,
        FullScanSegmented = 4
    }

    public enum FileType
    {
        Scans = 1,
        MSScan = 1,
        MassCal = 2,
        MassCalOverride = 3,
        MassCalOverrideIndex = 4,
        ImsFrameBin = 5,
        AGILENT_IMS_FRAME_FILE = 5
    }

    public enum CompressionScheme
    {
        None = 0,
        RlzByte = 1,
        Rle = 1,
        CustomLzf = 2,
        Deflate = 3,
        Gzip = 4
    }

    public enum DataValueType
    {
        XAxisDouble = 1,
        PointXValues = 1,
        XAxisFloat = 2,
        XAxisLong = 3,
        XArrayValue = 4,
        YAxisGeneric = 5,
        YAbundanceForXIndex = 5,
        PeakHeight = 6
    }

    public enum DataFileValueDataType
    {
        Unspecified = 0,
        Undef = 0,
        Byte = 1,
        Int8 = 1,
        DfByte = 1,
        Int16 = 2,
        DfShort = 2,
        TwoByteInteger = 2,
        Int32 = 3,
        DfInt = 3,
        FourByteInteger = 3,
        Int64 = 4,
        DfLong = 4,
        EightByteInteger = 4,
        Single = 5,
        Float = 5,
        Real32 = 5,
        DfFloat = 5,
        IEEE4ByteFloat = 5,
        Double = 6,
        DfDouble = 6,
        IEEE8ByteFloat = 6,
        FixedPoint16 = 7
    }

    public enum XSamplingType
    {
        Undefined = 0
    }

    public enum PointValueStorageScheme
    {
        Packed = 0,
        Series = 1,
        StartAndDelta = 2
    }

    public enum FragmentationMode
    {
        NotDefined = 0
    }

    public enum IonDetectorGain
    {
        x1 = 1
    }

    [System.Flags]
    public enum TofMsProcessingMode
    {
        Unknown = 0,
        Invalid = 0,
        raw = 0,
        Standard = 0x0001,
        HiLow = 0x0002,
        DualGain = 0x0004
    }

    public enum ImsFrameType
    {
        None = 0,
        Invalid = 0,
        UNKNOWN = 0
    }

    public enum ImsGateMode
    {
        None = 0,
        Invalid = 0,
        OFF = 0,
        MuxGate = 1,
        MuxPrbs = 2
    }

    public enum ImsTrapMode
    {
        None = 0,
        Invalid = 0,
        OFF = 0
    }

    public enum ImsMuxProcessing
    {
        None = 0,
        NONE = 0,
        Invalid = 0,
        PostRun = 1
    }

    public enum IRMStatus
    {
        NotActive = 0,
        Active = 1,
        MaybeActive = 2,
        Maintenance = 3
    }

    public enum StoredDataType
    {
        NoDataStored = 0
    }

    public enum DeviceVendor
    {
        NoSpecificVendor = 0
    }

    public enum DesiredMSStorageType
    {
    }

    public enum ChromType
    {
    }

    public enum SpecType
    {
    }

    public enum SampleCategory
    {
    }

    public enum MzExpansionMode
    {
    }

    public enum DisplayEffectType
    {
    }

    public enum ApseBackgroundSource
    {
    }

    public enum DataUnit
    {
    }

    public enum DisplayPrecisionType
    {
    }
}
