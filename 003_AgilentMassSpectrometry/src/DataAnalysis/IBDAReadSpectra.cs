using System.Runtime.InteropServices;
using Agilent.TofMSTools.SampleInformation;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Interface to read spectra from an acquisition file.
    /// by an acquisition file we mean the file that resides inside our .d directory
    /// typically called AcqData or DATAAnalysis.
    /// 
    /// this type of file will contain a RetentionTime "array" and a QTofSpecificSegment array
    /// which would be the m/z array and abundance information and would be tagged by the retention time.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("3A365594-A7B2-47bd-891B-A3EDB23C0097")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IBDAReadSpectra
    {
        /// <summary>
        /// Get a group of spectrum that match the filter criteria specified by the user.
        /// </summary>
        /// <param name="specFilter">The specFilter contains the requested filter criteria.</param>
        /// <returns>The requested spectrums.</returns>
        IBDASpecData[] ReadSpectrum(IBDASpecFilter specFilter, IBDAPeakSpecFilter peakSpecFilter);       

        /// <summary>
        /// Get a group of spectrum that match the filter criteria specified by the user.
        /// </summary>
        /// <param name="specFilter">The specFilter contains the requested filter criteria.</param>
        /// <returns>The requested spectrums.</returns>
        IBDASpecData[] ReadSpectrum(IBDASpecFilter specFilter);

        /// <summary>
        /// Get a group of spectrum that match the filter start and end range criteria 
        /// specified by the user.
        /// </summary>
        /// <param name="specFilter">The spectrum filter.</param>
        /// <param name="startRange">The start range.</param>
        /// <param name="endRange">The end range.</param>
        /// <returns>An array of Spectrums matching the specification.</returns>
        IBDASpecData[] ReadSpectrum(IBDASpecFilter specFilter, IRange startRange, 
            IRange endRange);

        /// <summary>
        /// Get a specified scan from within a file by index
        /// </summary>
        /// <param name="scanIndex">index of the scan within the file</param>
        /// <param name="bMassUnits">whether to produce profile data (om/z and abundance as opposed to
        /// retention time and count).  For most instrument types, mass units should be true; It's suggested to use
        /// IBDAFileInformation.GetMSScanInformation to figure out if the mass units flag (and desired storage type below)
        /// should be changed.</param>
        /// <returns>the requested spectrum</returns>
        IBDASpecData ReadSpectrum(int scanIndex, bool bMassUnits);

        /// <summary>
        /// Overloaded API that takes the desired storage type for the spectrum like desired centroid and true profile.
        /// </summary>
        /// <param name="scanIndex">index of the scan within the file</param>
        /// <param name="bMassUnits">whether to produce profile data (om/z and abundance as opposed to
        /// retention time and count).  For all instrument types, mass units should be true; 
        /// However, the use of this parameter is deprecated in favor of the more general
        /// desiredStorageParameter see IBDAFileInformation.GetMSScanInformation for more information.</param>
        /// <param name="desiredStorageMode">Desired Storage mode, Centroid/profile- PEAK/TRUE_PROFILE etc, 
        /// Again see IBDAFileInformation.GetMSScanInformation for more information.</param>
        /// <returns></returns>
        IBDASpecData ReadSpectrum(int scanIndex, bool bMassUnits, DesiredMSStorageType desiredStorageMode);
        /// <summary>
        /// Get a group of spectrum that match the peak spectrum filter criteria 
        /// specified by the user.
        /// </summary>
        /// <param name="apseParameters">APSE Parameter containing SpecFilter and PeakSpecFilter</param>
        /// <returns>The requested spectrums.</returns>
        [ComVisible(false)]
        IBDASpecData[] ReadSpectrum(IBDAPeakSpectrumParameters apseParameters);   

        /// <summary>
        /// Hidden from COM; returns spectra in pairs, using the same parameters as the peak
        /// spectrum overload.
        /// </summary>
        [ComVisible(false)]
        IBDASpecPair[] ReadSpectrumPair(IBDAPeakSpectrumParameters apseParameters);
    }
}
