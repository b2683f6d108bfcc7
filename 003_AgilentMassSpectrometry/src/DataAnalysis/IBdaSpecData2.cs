using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// separate interface for newer lwxydata properties
    /// </summary>
    [ComVisible(false)]
    public interface IBDASpecData2 : IBDASpecData, ILwXyData
    {
        /// <summary>
        /// Hidden from COM even though the interface is, so only managed callers see the nominal
        /// resolution.
        /// </summary>
        [ComVisible(false)]
        int NominalMassResolution { get; set; }

    }
}
