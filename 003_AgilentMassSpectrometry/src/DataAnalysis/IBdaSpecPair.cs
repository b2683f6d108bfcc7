using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Managed-only pair that holds the foreground spectrum together with the final superimposed
    /// result.
    /// </summary>
    [ComVisible(false)]
    public interface IBDASpecPair
    {
        /// <summary>
        /// Foreground spectrum
        /// </summary>
        IBDASpecData Foreground { get; set; }
        /// <summary>
        /// Superimposed spectrum
        /// </summary>
        IBDASpecData Final { get; set; }
    }
}
