using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Enumerator used to traverse the collection of scan type information.
    /// </summary>
    [Guid("68E1A1E8-5BA9-4a79-961A-FECCCFAE6A1D")]
    [ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IBDAMSScanFileInformation : ICloneable, System.Collections.IEnumerable
    {
        /// <summary>
        /// Is Mass Spectral Data Present?
        /// </summary>
        bool FileHasMassSpectralData { get;}

        /// <summary>
        /// Minimum Mz range for the scan
        /// </summary>
        double MzScanRangeMinimum { get; }
        
        /// <summary>
        /// Maximum Mz range for the scan
        /// </summary>
        double MzScanRangeMaximum { get; }
  
        /// <summary>
        /// MSScanType values
        /// </summary>
        MSScanType ScanTypes { get; }
  

        /// <summary>
        /// Read-only storage format of the spectra, such as profile or peak.
        /// </summary>
        MSStorageMode SpectraFormat { get; }


        /// <summary>
        /// Ionization modes present in the file.
        /// </summary>
        IonizationMode IonModes { get; }

        /// <summary>
        /// Device type that recorded the scans.
        /// </summary>
        DeviceType DeviceType { get; }

        /// <summary>
        /// Overall mass range of the scans.
        /// </summary>
        IRange MassRange { get;}
  

        /// <summary>
        /// MS levels present in the scans.
        /// </summary>
        MSLevel MSLevel { get; }

        /// <summary>
        /// Fragmentor voltage values available within an MS file
        /// </summary>        
        [ComVisible(false)]
        ICoreList<System.Double> FragmentorVoltages { get; }

        /// <summary>
        /// Fragmentor voltages for a TOF MS file
        /// </summary>
        double[] FragmentorVoltage { get; }

        /// <summary>
        /// List of Fragmentor voltage from a file
        /// </summary>             
        [ComVisible(false)]
        ICoreList<System.Double> CollisionEnergies { get; }

        /// <summary>
        /// Collision energy for TOF files
        /// </summary>
        double[] CollisionEnergy { get; }

        /// <summary>
        /// Compensation field values present in the QQQ MS file
        /// </summary>        
        [ComVisible(false)]
        List<float> CompensationFieldValues { get; }

        /// <summary>
        /// Dispersion field values present in the QQQ MS file
        /// </summary>        
        [ComVisible(false)]
        List<float> DispersionFieldValues { get; }

        /// <summary>
        /// values used for all acquired mass spectra
        /// </summary>
        IonPolarity IonPolarity { get; }

        /// <summary>
        /// count of  scan type info sets.
        /// </summary>
        Int32 ScanTypesInformationCount { get; }

        /// <summary>
        /// TOF ranges where data may be acquired during the course of acquisition
        /// </summary>
        IRange[] MRMTransitions { get; }   

        /// <summary>
        /// SIM programmable ions.
        /// </summary>
        double[] SIMIons { get;}

        /// <summary>
        /// Scan method numbers found in the file.
        /// </summary>
        int[] ScanMethodNumbers { get;}

        /// <summary>
        /// Total scans preset overall
        /// </summary>
        Int64 TotalScansPresent { get; }
     
        /// <summary>
        /// Checks whether fixed cycle length data is present or not
        /// </summary>
        /// <returns>returns true when fixed cycle length data is present, false otherwise</returns>
        bool IsFixedCycleLengthDataPresent();

        /// <summary>
        /// Cycles are variable depending on multiple segments per time that qTof can support in QuadTof Thirty seven
        ///  and Forty-five Tof range as well as scan rate
        /// </summary>
        /// <returns></returns>
        bool IsMultipleSpectraPerScanPresent();

        /// <summary>
        /// Get the MSScanType info for the requested scantype.
        /// </summary>
        /// <param name="scanType"></param>
        /// <returns></returns>
        IBDAMSScanTypeInformation GetMSScanTypeInformation(MSScanType scanType);

        /// <summary>
        /// Get all the MSScanType info 
        /// </summary>        
        /// <returns></returns>
        IBDAMSScanTypeInformation[] GetMSScanTypeInformation();

        /// <summary>
        /// Explicit check for a scantype within the IBDAMSScanTypeInformation object
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        bool Contains(MSScanType key);

        /// <summary>
        /// Explicit clone - 
        /// </summary> 
        IBDAMSScanFileInformation Clone();
    }

    /// <summary>
    /// Quad-specific extension with no Guid of its own; its members are hidden from COM.
    /// </summary>
    public interface IBDAMSScanFileInformation2 : IBDAMSScanFileInformation
    {
        /// <summary>
        /// One entry for each detector gain value present in the file.
        /// </summary>
        [ComVisible(false)]
        double[] QuadDetectorGains { get;}

        /// <summary>
        /// One entry for each EMV value present in the file.
        /// </summary>
        [ComVisible(false)]
        double[] QuadEMVs { get; }
    }

}
