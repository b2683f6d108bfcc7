/*
 * Declares the value sets shared by the MIDAC interfaces: spectrum kind and format, units, CCS
 * calibration, instrument curve, ionization, MS level, scan type, storage mode and polarity. Three
 * of them carry [Flags], and their members combine by bitwise OR. The rest are plain enums
 * numbered from zero in declaration order, so inserting a member in the middle renumbers every
 * member after it.
 */
using System;

namespace Agilent.MassSpectrometry.MIDAC
{
    public enum MidacSpecType
    {
        /// <summary>
        /// Unspecified is 0, so a default-initialised field of this type reads as Unspecified.
        /// </summary>
        Unspecified = 0,
        DriftSpectrum,
        MassSpectrum,
        MzSpectrum,
        UvVisSpecrum
    }

    public enum MidacSpecFormat
    {
        Unspecified = 0,
        Metadata,
        Peak,
        Profile,
        ZeroTrimmed,
        ZeroBounded
    }

    public enum MidacUnits
    {
        Unspecified = 0,
        FrameNumber,
        Minutes,
        Seconds,
        AcqTimeResolution,
        DriftBinIndex,
        Milliseconds,
        DriftResolution,
        FlightTimeBinIndex,
        Mass,
        MassToCharge,
        Nanoseconds,
        MassResolution,
        Counts,
        Centigrade,
        CorrectionFactor,
        Mobility,
        SingleFieldCcsBeta,
        SingleFieldCcsTFix,
        SquareAngstrom,
        Torr,
        Volts,
        VoltsPerCm,
        Percent,
        Score,
        Noise,
        SignalToNoise
    }

    /// <summary>
    /// Each calibration kind has its own bit, so MultiFieldCal | SingleFieldCal gives 3, with both
    /// bits set.
    /// </summary>
    [Flags]
    public enum ImsCcsCalType
    {
        Unspecified = 0,
        MultiFieldCal = 1,
        SingleFieldCal = 2
    }

    public enum InstrumentCurveType
    {
        Unspecified = 0,
        NoInstrumentCurve,
        DriftPressure,
        DriftField,
        DriftTemperature,
        TrapPressure,
        /// <summary>
        /// None is only an alias of Unspecified, and both are 0, so a comparison cannot tell them
        /// apart.
        /// </summary>
        None = Unspecified
    }

    [Flags]
    public enum Ionization
    {
        Unspecified = 0,
        /// <summary>
        /// Mixed is a bit of its own, not the OR of the other modes. Modes can still be combined,
        /// as in Esi | JetStream = 0x0840.
        /// </summary>
        Mixed = 0x0001,
        EI = 0x0002,
        CI = 0x0004,
        Maldi = 0x0008,
        Appi = 0x0010,
        Apci = 0x0020,
        Esi = 0x0040,
        NanoEsi = 0x0080,
        MsChip = 0x0200,
        ICP = 0x0400,
        JetStream = 0x0800
    }

    public enum MsLevel
    {
        /// <summary>
        /// Unlike most enums here, 0 is All rather than Unspecified, so a default MsLevel reads as
        /// All.
        /// </summary>
        All = 0,
        MS,
        MSMS
    }

    [Flags]
    public enum MsScanType
    {
        Unspecified = 0,
        /// <summary>
        /// The composite masks expand to AllMS = 0x000F, AllMSN = 0x1F00 and All = 0x1F0F. A test
        /// such as (type &amp; AllMSN) != 0 finds any of the MS/MS kinds.
        /// </summary>
        All = AllMS | AllMSN,
        AllMS = Scan | HighResolutionScan | TotalIon | SelectedIon,
        AllMSN = MultipleReaction | ProductIon | PrecursorIon | NeutralLoss | NeutralGain,
        Scan = 0x0001,
        SelectedIon = 0x0002,
        HighResolutionScan = 0x0004,
        TotalIon = 0x0008,
        MultipleReaction= 0x0100,
        ProductIon = 0x0200,
        PrecursorIon = 0x0400,
        NeutralLoss = 0x0800,
        NeutralGain = 0x1000
    }

    public enum MsStorageMode
    {
        Unspecified = 0,
        Mixed,
        ProfileSpectrum,
        PeakDetectedSpectrum
    }

    public enum Polarity
    {
        /// <summary>
        /// Zero is Positive here, so an unset Polarity reads as Positive, not Unassigned.
        /// </summary>
        Positive = 0,
        Negative,
        Unassigned,
        Mixed
    }
}
