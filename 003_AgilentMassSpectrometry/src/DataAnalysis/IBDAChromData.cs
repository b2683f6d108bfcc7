using System;
using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Interface provides access to the information contained within
    /// the Chromatogram/EIC as well as the Xarray, Y array containts the chromatogram data.
    /// </summary>
    [GuidAttribute("23DEA6D7-ABE5-47c2-8D9C-170EBB5796CC")]
    [ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(
        System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IBDAChromData : ILwXyData
    {
        #region Information contained in chrom headers
        /// <summary>
        /// Type of chromatogram/EIC 
        /// </summary>
        [DispId(1)]
        ChromType ChromatogramType { get; }

        /// <summary>
        /// Total data points in chromatogram/EIC.
        /// </summary>
        [DispId(2)]
        int TotalDataPoints { get; }

        /// <summary>
        /// Contain information about the retention time values.
        /// </summary>
        [DispId(3)]
        double[] XArray { get; }

        /// <summary>
        /// Contain information about the intensity data.
        /// </summary>
        [DispId(4)]
        float[] YArray { get; }

        /// <summary>
        /// Range of time for finalout chromatogram/EIC.
        /// </summary>
        [DispId(5)]
        IRange[] AcquiredTimeRange { get; }

        /// <summary>
        /// Range of measured mass for chromatogram/EIC.
        /// </summary>
        [DispId(6)]
        IRange[] MeasuredMassRange { get; }

        /// <summary>
        /// flag to indicate whether any mz regions were excluded when acquiring this chromatogram/EIC
        /// </summary>
        [DispId(7)]
        bool MzRegionsWereExcluded { get; }

        /// <summary>
        /// gets the abundance limit (used for saturation warning and averaging spectra together)
        /// </summary>
        [DispId(8)]
        double AbundanceLimit { get; }

        /// <summary>
        /// Contains information about the collision energy used for spectual acquisition.
        /// </summary>
        [DispId(9)]
        double CollisionEnergy { get; }

        /// <summary>
        /// Contains information about the fragmentor Volatage used for spectual acquisition.
        /// </summary>
        [DispId(10)]
        double FragmentorVoltage { get; }

        /// <summary>
        /// Contains information about the ionizaion mode for spectual acquisition.
        /// </summary>
        [DispId(11)]
        IonizationMode IonizationMode { get; }
        
        /// <summary>
        /// Contains information about ion polarity for spectual acquisition.
        /// </summary>
        [DispId(12)]
        IonPolarity IonPolarity { get; }

        /// <summary>
        /// Scan type filter for spectual acquisition.
        /// </summary>
        [DispId(13)]
        MSScanType MSScanType { get; }

        /// <summary>
        /// Specify the MSLevel for the chromatogram data.
        /// </summary>
        [DispId(14)]
        MSLevel MSLevelInfo { get; }

        /// <summary>
        /// MS Storage mode(profile,peak).
        /// </summary>
        [DispId(15)]
        MSStorageMode MSStorageMode { get; }

        /// <summary>
        /// mass for the chromatogram.
        /// </summary>
        [DispId(16)]
        IRange[] MZOfInterest{ get; }

        /// <summary>
        /// Information about threshold value.
        /// </summary>
        [DispId(17)]
        double Threshold { get; }

        /// <summary>
        /// DispIds 18 to 21 follow straight on from the documented properties; the numbers must
        /// stay as they are for late-bound COM callers.
        /// </summary>
        [DispId(18)]
        double SamplingPeriod { get; }

        [DispId(19)]
        string DeviceName { get; }

        [DispId(20)]
        DeviceType DeviceType { get; }

        /// <summary>
        /// Int32 here, whereas IBDAChromFilter.OrdinalNumber is a long, so values copied from a
        /// filter must fit in 32 bits.
        /// </summary>
        [DispId(21)]
        Int32 OrdinalNumber { get; }

        /// <summary>
        /// Returns true if Cycle Summed
        /// </summary>
        bool IsCycleSummed { get;}
        #endregion

        #region Information for UV and Inorganic chromatograms

        /// <summary>
        /// DispIds 40 and 41 sit apart from the header block and are set aside for UV and inorganic
        /// signals.
        /// </summary>
        [DispId(40)]
        string SignalName { get; }

        [DispId(41)]
        string SignalDescription { get; }

        #endregion

        #region Explicit clone method

        /// <summary>
        /// Create an exact copy of the BDA Chrom data.
        /// </summary>
        /// <returns>Clone of the BDA Chrom data</returns>
        [DispId(42)]
        IBDAChromData Clone();

        #endregion

        #region Methods

        /// <summary>
        /// Information aboout the X-Axis.
        /// </summary>
        /// <param name="xChromunit"></param>
        /// <param name="xChromvalueType"></param>
        [DispId(22)]
        void GetXAxisInfoChrom(out DataUnit xChromunit, out DataValueType xChromvalueType);

        /// <summary>
        /// Information about the Y-Axis.
        /// </summary>
        /// <param name="yChromunit"></param>
        /// <param name="yChromvalueType"></param>
        [DispId(23)]
        void GetYAxisInfoChrom(out DataUnit yChromunit, out DataValueType yChromvalueType);
        #endregion

        #region Properties

        /// <summary>
        /// Checks whether the Chrom is Primary MRM or not
        /// </summary>
        /// <returns>true is primary MRM</returns>
        [DispId(24)]
        bool IsPrimaryMrm { get; }

        #endregion
        
    }
}
