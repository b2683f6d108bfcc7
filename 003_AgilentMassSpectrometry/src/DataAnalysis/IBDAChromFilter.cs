using System;
using System.Runtime.InteropServices;


namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Interface to filter a particular Chromologram.
    /// </summary>
    [Guid("FEFE93F3-E3C4-49eb-92D7-585629995E12")]
    [ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IBDAChromFilter
    {
        #region Accessors

        /// <summary>
        /// Type of chromatogram (total ion chromatogram or extracted ion chromatogram or simple chrom).
        /// </summary>
        ChromType ChromatogramType { get; set;}

        /// <summary>
        /// Type of chromatogram (reference ion or fragmented chroma).
        /// </summary>
        ChromSubType ChromatogramSubType { get; set; }
        /// <summary>
        /// Ms level to which chromatogram belongs (MS_All, MS1 or MS2).
        /// </summary>
        MSLevel MSLevelFilter { get; set; }

        /// <summary>
        /// Scan type to which chromatogram belongs (Full_Scan or Fragmentation_Scan).
        /// </summary>
        MSScanType MSScanTypeFilter { get; set;}

        /// <summary>
        /// Whether chromatogram is in positive or negative charge state.
        /// </summary>
        IonPolarity IonPolarityFilter { get; set; }

        /// <summary>
        /// Requests to include scans where the Precursor (Q1) matches Mz within Threshold (if applicable).
        /// </summary>
        IRange[] MzOfInterestFilter { get; set; }

        /// <summary>
        /// Contains the range of data retrieved from the data file(e.g. QQQ mrm transitions).
        /// </summary>
        IRange[] IncludeMassRanges { get; set; }

        /// <summary>
        /// Requested scan range, used instead of retention time range to select the scans used to generate 
        /// the chromatogram. If zero, no scan limit is imposed.
        /// </summary>
        IRange ScanRange { get; set; }

        /// <summary>
        /// Retrieved chromatogram will contain the fragmentorvoltage information.
        /// </summary>
        IRange FragmentorVoltage { get; set; }

        /// <summary>
        /// Retrieved chromatogram will contain the collision energy information.
        /// </summary>
        IRange CollisionEnergy { get; set; }

        /// <summary>
        /// Whether retrieved chromatogram will contain only this ionization mode.
        /// </summary>
        IonizationMode IonizationMode { get; set; }


       /// <summary>
        /// Extract a single chromatogram
       /// </summary>
        bool SingleChromatogramForAllMasses { get; set; }

        /// <summary>
        /// add the intensities from all gated peaks to make a cycle sum spectrum?
        /// </summary>
        bool DoCycleSum { get; set;}


        /// <summary>
        /// flag to indicate if one chromatogram should be produced for each ScanSelect.
        ///  By Default this will be off, and we just do one chromatogram for all ScanSelects.
        /// </summary>
        bool ExtractOneChromatogramPerScanSegment { get; set; }

        /// <summary>
        /// Get or set the TOF Scan Number Range for the chromatograms.
        /// </summary>
        IRange ScanSegmentNumber { get; set; }

        /// <summary>
        /// Flag indiciating chromatograms are returned in y-counts as opposed to y-abundance.
        /// </summary>
        bool YValueInCounts { get; set; }

        /// <summary>
        /// Desired MS Storage mode for chromatograms (Profile only, peak only, mixed peak and profile).
        /// </summary>
        DesiredMSStorageType DesiredMSStorageType { get; set; }

        /// <summary>
        /// IRange limiting data to include only compound where
        /// a. single or dounle charge are measured.
        /// b. 3 charges
        /// c. above 3 charge
        /// Mutually exclusive with MzRange (?), ionizationMode and scan type
        /// </summary>
        IRange ChargeStateLimits { get; set; }

        /// <summary>
        /// UV detector signal name for which we are getting the chromatogram.
        /// </summary>
        string DeviceName  {get; set; }

        /// <summary>
        /// ordinal number of the device  
        /// </summary>
        long OrdinalNumber { get; set; }

        /// <summary>
        /// accessor on signal name for this uv signal.
        /// </summary>
        string SignalName { get; set; }

        /// <summary>
        /// UV or DAD device signal wavelength (this parameter is ignored for TOF data signals)
        /// </summary>
        IRange SignalWavelength { get; set; }

        /// <summary>
        /// An optional reference wavelength for the UV Signal
        /// </summary>
        bool UseReference { get; set; }

        /// <summary>
        /// Reference Wavelength
        /// </summary>
        IRange ReferenceWavelength { get; set; }

        /// <summary>
        /// signal description for this uv signal.
        /// </summary>
        string SignalDescription { get; set; }

        /// <summary>
        /// To specify if this uv signal needs to be integrated.
        /// </summary>
        bool Integrate { get; set; }

        /// <summary>
        /// Chromatogram description
        /// </summary>
        string Description { get; set; }
        #endregion

        /// <summary>
        /// Explicit clone operator
        /// </summary>
        IBDAChromFilter Clone();
  
        /// <summary>
        /// Hidden from COM and placed after Clone, so COM clients see the same interface layout as
        /// before.
        /// </summary>
        [ComVisible(false)]
        IRange CompensationField { get; set; }

        [ComVisible(false)]
        IRange DispersionField { get; set; }

        }

    /// <summary>
    /// Adds quad gain and EMV ranges without changing the COM layout of IBDAChromFilter; this
    /// interface carries no Guid or ComVisible attribute of its own.
    /// </summary>
    public interface IBDAChromFilter2 : IBDAChromFilter
    {
        /// <summary>
        /// Both ranges are hidden from COM and can only be reached from .NET.
        /// </summary>
        [ComVisible(false)]
        IRange QuadDetectorGain { get; set; }

        [ComVisible(false)]
        IRange QuadEMV { get; set; }
    }

}
