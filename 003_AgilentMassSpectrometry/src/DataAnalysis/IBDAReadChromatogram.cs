using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// 
    /// Interface to read a chromatogram(excluding the EIC mass list information) from a data file.
    /// </summary>
    [GuidAttribute("8B8558DE-BBB0-40b0-A9D6-C3314456F274")]
    [ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IBDAReadChromatogram
    {
        /// <summary>
        /// Reads single chromatogram from a data file specified by the chromatogram filter object.
        /// </summary>
        /// <param name="chromFilter">chromatogram filter object</param>
        /// <returns>the chromatogram object if sucessfully read, else null is returned</returns>
        IBDAChromData[] GetChromatogram(IBDAChromFilter chromFilter);

        /// <summary>
        /// Reads single chromatogram from a data file specified by the chromatogram filter object
        /// excepting certain mass ranges
        /// </summary>
        /// <param name="chromFilter">chromatogram filter object</param>
        /// <param name="excludeMassArray">List of mz ranges which need to be excluded while getting the EIC</param>
        /// <returns>the chromatogram object if sucessfully read, else null is returned</returns>
        IBDAChromData[] GetChromatogram(IBDAChromFilter chromFilter, IRange[] excludeMassArray);

        /// <summary>
        /// a (possibly multi) EIC  (Extracted ion chromatogram) from a data file.
        /// multi meaning you can define a list of eics you would like to get
        /// </summary>
        /// <param name="mutltiEicParams"></param>
        /// <returns></returns>
        IBDAChromData[] GetMultipleEicChromatograms(IBDAMultiEicParameters mutltiEicParams);
    }
}
