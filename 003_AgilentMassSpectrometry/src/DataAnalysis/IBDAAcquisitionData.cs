using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// A dual COM interface with a fixed Guid; changing its members or their order breaks COM
    /// clients built against it.
    /// </summary>
    [GuidAttribute("266D6D89-C740-448c-ABAE-5082A63F4A72")]
    [ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IBDAAcquisitionData
    {
        /// <summary>
        /// Expected base peak masses of the experiment
        /// </summary>
        double[] BPMassArray { get; }

        /// <summary>
        /// Expected point count
        /// </summary>
        int PointCount { get; }

        /// <summary>
        /// Expected full retention time range
        /// </summary>
        double[] RetentionTimeArray { get; }
    }
}
