/*
 * Spectrum filter contracts. IBDASpecFilter holds the criteria for choosing spectra: scan, mass
 * and m/z-of-interest ranges, MS level and scan type, polarity, fragmentor and collision energy
 * ranges, ionization mode and storage type. It also holds output settings for background ranges, x
 * clipping and y scaling. It is a COM dual interface, but its members marked ComVisible(false)
 * stay hidden from COM clients. IBDASpecFilterIcp adds a y data value type, and IBDASpecFilter2
 * adds quadrupole gain and EMV ranges that are both hidden from COM.
 */
using System;
using System.Runtime.InteropServices;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    [Guid("2BC66A59-6C80-44f5-B9B7-A5265B5F8238")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IBDASpecFilter
    {
        /// <summary>
        /// Compare two specfilters
        /// </summary>
        bool Equals(IBDASpecFilter other);

        SpecType SpectrumType { get; set; }
        SpecSubType SpectrumSubType { get; set; }
        /// <summary>
        /// ScanRange and MzOfInterestFilter take arrays, so several separate ranges can be given;
        /// MassRange is a single range.
        /// </summary>
        IRange[] ScanRange { get; set; }
        IRange MassRange { get; set; }
        MSLevel MSLevelFilter { get; set; }
        MSScanType MSScanTypeFilter { get; set; }
        /// <summary>
        /// CompensationField and DispersionField are hidden from COM, so COM clients cannot read or
        /// set them through this interface.
        /// </summary>
        [ComVisible(false)]
        IRange CompensationField { get; set; }
        [ComVisible(false)]
        IRange DispersionField { get; set; }
        IRange[] MzOfInterestFilter { get; set; }
        IonPolarity IonPolarityFilter { get; set; }
        IRange FragmentorVoltage { get; set; }
        IRange CollisionEnergy { get; set; }
        IonizationMode IonizationMode { get; set; }
        DesiredMSStorageType DesiredMSStorageType { get; set; }
        bool MassUnits { get; set; } //whether results in mass units or time (or frequency) units
        bool ExtractByCycle { get; set; }
        int[] ScanIds { get; set; }
        // defining scanIds means Negative values mean all scans 
        bool AverageSpectrum { get; set; } //flag to sum multiple spectra and stagger triggers

        /// <summary>
        /// <para>Make a deep copy</para>
        /// </summary>
        IBDASpecFilter Clone();
        string DeviceName { get; set; }
        long OrdinalNumber { get; set; }
        int ChromPeakIndex { get; set; }

        IRange[] BackgroundScanRanges { get; set; }
        IRange[] XClipRanges { get; set; }
        bool ZeroBoundWhenClipping { get; set; }
        double ScaleFactorY { get; set; }
        double ScaledAbundanceLimit { get; set; }
    }
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [Guid("947FD0B6-E740-4da0-9FAD-F185DA2D8293")]
    public interface IBDASpecFilterIcp : IBDASpecFilter
    {
        DataValueType YDataValueType { get; set; }
        /// <summary>
        /// This overload is chosen only when the argument's static type is IBDASpecFilterIcp; a
        /// call through IBDASpecFilter binds to the base Equals instead.
        /// </summary>
        bool Equals(IBDASpecFilterIcp other);
    }

    public interface IBDASpecFilter2 : IBDASpecFilter
    {
        /// <summary>
        /// QuadDetectorGain and QuadEMV are ranges, matching the single values that
        /// IBdaMsScanRecInfo2 reports for each scan.
        /// </summary>
        [ComVisible(false)]
        IRange QuadDetectorGain { get; set; }
        [ComVisible(false)]
        IRange QuadEMV { get; set; }
    }
}
