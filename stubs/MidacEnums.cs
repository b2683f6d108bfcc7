// Stand-in for the fragmentation enums of the vendor's MIDAC assembly (not available), in the
// namespace the library names. The numbers are this project's choice, made once: they are the
// values written to and read from data files. Members spelled two ways share one value.
namespace Agilent.MassSpectrometry.MIDAC
{
    public enum FragmentationClass
    {
        None = 0,
        Unknown = 0,
        LowFrag = 1,
        LowFragmentation = 1,
        HighFrag = 2,
        HighFragmentation = 2,
        Mixed = 3
    }

    [System.Flags]
    public enum FragmentationOpMode
    {
        Unknown = 0,
        Invalid = 0,
        Undefined = 0,
        Unspecified = 0,
        None = 0x0001,
        OFF = 0x0001,
        SingleStageMs = 0x0001,
        HiLoFrag = 0x0002,
        BIAS_CID = 0x0002,
        Precursor = 0x0004
    }
}
