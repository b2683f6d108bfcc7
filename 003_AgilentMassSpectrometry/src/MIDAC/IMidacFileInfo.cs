/*
 * A read-only summary of a data file: acquisition date, completeness and software version, drift
 * gas, path, unit converter and instrument name. It also holds flags for fragment, targeted MS/MS
 * and trap-pressure data, the maximum acquisition time and flight-time bin, the frame count, the
 * polarity, and TfsMsDetails.
 */
using Agilent.MassSpectrometry.DataAnalysis;
using System;
using Agilent.MassSpectrometry.DataAnalysis.IMS;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.MIDAC
{
    public interface IMidacFileInfo
    {
        DateTime AcquisitionDate { get; }
        bool AcquisitionIsComplete { get; }
        string AcquisitionSofwareVersion { get; }
        string DriftGas { get; }
        string FilePath { get; }
        IMidacUnitConverter FileUnitConverter { get; }
        bool HasHiLoFragData { get; }
        bool HasTgtMsMsData { get; }
        bool FileHasTrapPressure { get; }
        string InstrumentName { get; }
        double MaxAcqTime { get; }
        int MaxFlightTimeBin { get; }
        int MaxNonTfsMsPerFrame { get; }
        int NumFrames { get; }
        Polarity Polarity { get; }
        IMidacMsDetailsSpec TfsMsDetails { get; }
        IMidacFileInfo Clone();
    }
}
