using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Mode in which the fragmentation energy is applied
    /// </summary>
    [ComVisible(true)]
    public enum FragEnergyMode
    {
        /// <summary>
        /// COM clients see these numeric values, so they must not be renumbered.
        /// </summary>
        Unspecified = 0,
        Fixed = 1,
        MultiSegment = 2,
        Invalid = Unspecified,
        Uninitialized = Unspecified
    }
}
