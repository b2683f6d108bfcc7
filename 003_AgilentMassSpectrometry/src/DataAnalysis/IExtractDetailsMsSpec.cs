using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.MassSpectrometry.MIDAC;
using Agilent.MassSpectrometry;
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// <para>Represents the characteristics of a mass spectrum </para>
    /// <para>Abstract interface for the desired set of mass spectrum scan details</para>
    /// </summary>
    public interface IExtractDetailsMsSpec : IMidacMsDetailsSpec, IExtractDetails
    {
        /// <summary>
        /// the acq time ranges to be extracted
        /// <para>May contain a single range with zero range width.</para>
        /// </summary>
        IDoubleRange[] AcqTimeRanges { get; set; }

        /// <summary>
        /// <para>The low limit threshold for the abundance, which must have the </para>
        /// <para>identical units as its corresponding data dimension.</para>
        /// </summary>
        double AbundanceLimit { get; set; }

        /// <summary>
        /// <para>the range (lo,hi) fcompensation field values in volts</para>
        /// </summary>
        IDoubleRange CompensationFieldRange { get; set; }

        /// <summary>
        /// <para>the range (lo,hi) dispersion field values in volts</para>
        /// </summary>
        IDoubleRange DispersionFieldRange { get; set; }

        /// <summary>
        /// the drift time ranges to be extracted
        /// <para>May contain a single range with zero range width.</para>
        /// </summary>
        IDoubleRange[] DriftTimeRanges { get; set; }

        /// <summary>
        /// The CID or PD Energy class 
        /// </summary>
        FragmentationClass FragmentationClass { get; set; }

        /// <summary>
        /// <para>the range (lo,hi) CID energy values in eV</para>
        /// </summary>
        IDoubleRange FragmentationEnergyRange { get; set; }

        /// <summary>
        /// the CID or PD Energy Operational mode:Normal,Combine or Segment
        /// </summary>
        FragmentationOpMode FragmentationOpMode { get; set; }

        /// <summary>
        /// <para>the range of nozzle-skimmer voltages in V, 0 ok for EnergyOpEnum.EORMode_Off</para>
        /// </summary>
        IDoubleRange FragmentorVoltageRange { get; set; }

        /// <summary>
        /// <para>List of mz-of-interest ranges, which may hold fragment mzs if data are acquired in</para>
        /// <para>MS/MS mode of operation.  For the extraction of the lists of combined spectra, the</para>
        /// <para>Midac extract process requires that the MzOfInterestRanges array must have at least</para>
        /// <para>(NumCombinedSpectra) ranges defined.  For combined spectra, the user is requested to</para>
        /// <para>base the next extraction ranges on the max.intensity positions of the overlapped</para>
        /// <para>spectra, i.e. typically first or last values of the MzOfInterestRanges.Range.First,</para>
        /// <para>as the approximate starting points of the next extraction.</para>
        /// </summary>
        IDoubleRange[] MzOfInterestRanges { get; set; }

        /// <summary>
        /// <para>The bin width of the TOF axes in picoseconds, used by some</para>
        /// <para>calibration routines that fit bin shift corrections.</para>
        /// </summary>
        Double TofBinWidth { get; set; }

        /// <summary>
        /// Flags stating whether the energy and voltage values come from the acquisition method;
        /// they hide the inherited members.
        /// </summary>
        new bool FragmentationEnergyIsFromAcqMethod { get; set; }

        new bool FragmentorVoltageIsFromAcqMethod { get; set; }

        /// <summary>
        /// Deep-copy member function
        /// </summary>
        IExtractDetailsMsSpec Clone();

        /// <summary>
        /// The new keyword hides the inherited properties of the same names.
        /// </summary>
        new IonizationMode IonizationMode { get; set; }

        new IonPolarity IonPolarity { get; set; }

        /// <summary>
        /// Isotope width is a width in m/z around the mass of interest.
        /// </summary>
        double IsotopeWidth { get; set; }

        bool IsPrimary { get; set; }

        /// <summary>
        /// The flight time bin limits bound the TOF bins to be extracted, from MinFlightTimeBin up
        /// to MaxFlightTimeBin.
        /// </summary>
        int MaxFlightTimeBin { get; set; }

        int MinFlightTimeBin { get; set; }

        new MSLevel MsLevel { get; set; }

        new MSScanType MsScanType { get; set; }

        new MSStorageMode MsStorageMode { get; set; }

        /// <summary>
        /// Charge state that goes with the mz of interest and is used to relate m/z to mass.
        /// </summary>
        int MzOfInterestChargeState { get; set; }

        /// <summary>
        /// MzOfInterestRanges must hold at least this many ranges; for example, 3 combined spectra
        /// need 3 ranges.
        /// </summary>
        int NumCombinedSpectra { get; set; }

        /// <summary>
        /// The parent and scan ids tie extracted MS/MS spectra back to their scan records.
        /// </summary>
        int ParentScanID { get; set; }

        int ScanID { get; set; }

        /// <summary>
        /// Calibration used to convert flight time bins to m/z for this extraction.
        /// </summary>
        ITofCal TofMassCalibration { get; set; }
    }
}
