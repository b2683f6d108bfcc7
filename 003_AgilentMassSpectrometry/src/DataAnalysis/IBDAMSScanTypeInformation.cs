using System;
using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Interface representsscan type information
    /// </summary>
    [Guid("09C0515B-9465-4340-A2E9-B74B769A98E3")]
    [ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IBDAMSScanTypeInformation:ICloneable
    {
        /// <summary>
        /// MSSCanType - MS1 SCAN, PARENT, NEUTRAL LOSS, MRM
        /// This indicates the MS scan type of the scan segment (MS, MS/MS, MRM, NL )
        /// </summary>
        MSScanType MSScanType { get; }

        /// <summary>
        /// Ion Polarity present in this scan type information  
        /// This indicates the ionization polarity of the scanned ions
        /// (Positive, Negative, Unassigned for both MS and CE devices)
        /// </summary>
        IonPolarity IonPolarities { get; }

        /// <summary>
        /// Mz Range of interest  - possible feature addition
        /// Base peak Mass of an MS Segment, 
        /// for MRM/SIM this contains an array of Q1 and Q3 masses 
        /// </summary>
        double[] MzOfInterest { get; }

        /// <summary>
        /// Explicit check for a mass within the IBDAMSScanTypeInformation object
        /// </summary>
        /// <param name="MzOfInterest"></param>
        /// <returns></returns>
        bool Contains(double MzOfInterest);

        /// <summary>
        /// Explicit clone
        /// </summary>
        /// <returns>IBDAMSScanTypeInformation</returns>
        IBDAMSScanTypeInformation Clone();
    }
}
