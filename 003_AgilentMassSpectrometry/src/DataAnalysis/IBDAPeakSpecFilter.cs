using System;
using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// peak spectrum filter
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("C05A2780-0393-46c9-BF90-D2D679BF1A79")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IBDAPeakSpecFilter
    {
        /// <summary>
        /// flag to indicate that noisy filter will never cause an empty spectrum to be returned
        /// </summary>
        bool AvoidReturningEmtpySpectrum { get; set; }
        
        /// <summary>
        /// request a scan closest to the center of the peak, not an average
        /// </summary>
        bool UseApexScan { get; set; }
        
        /// <summary>
        /// peak height below which do not include a spectrum point - fractional percentage
        /// </summary>
        double PeakHeightThreshold { get; set; }
        
        /// <summary>
        /// Use Saturation Filter?
        /// </summary>
        bool UseTofSaturationFilter { get; set;}

        /// <summary>
        /// mass spec saturation limit (detector saturation) - counts
        /// </summary>
        double TofSaturationThreshold { get; set; }
        
        /// <summary>
        /// Use m/z Range when returning profile data?
        /// Used in applying saturation filter.
        /// </summary>
        bool UseTofSaturationMzRange { get; set; }
        
        /// <summary>
        /// Saturation Filter will be based on data located within the mz ranges retirned from the Chromatogram?
        /// </summary>
        bool GetSaturationMzRangesFromChromatogram { get; set; }

        /// <summary>
        /// set to the retention times where the chromatogram is above the mass spec saturation limit
        /// </summary>
        IRange[] TofSaturationMzRanges { get; set; }

        /// <summary>
        /// How to determine the baseline for this peak
        /// </summary>
        ApseBackgroundSource BackgroundSource { get; set; }

        /// <summary>
        /// Time range containing spectra to subtract from spectra making peak.
        /// </summary>
        IRange BackgroundRtRange { get; set; }

        /// <summary>
        /// Returns a separate copy that can be changed without altering this filter.
        /// </summary>
        IBDAPeakSpecFilter Clone();
    }
}
