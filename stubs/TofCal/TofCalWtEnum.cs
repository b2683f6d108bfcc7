// Stand-in for the vendor's TOF calibration library: the weighting of a calibration step's fit.
namespace Agilent.MassSpectrometry
{
    /// <summary>
    /// Stored as its number in DefaultMassCal.xml. Unknown is -1, which the reader never takes
    /// from a file (it marks a missing Weighting element there too).
    /// </summary>
    public enum TofCalWtEnum
    {
        Unknown = -1,
        None = 0
    }
}
