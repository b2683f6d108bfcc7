/*
 * Readiness states valued 0 to 3; Unknown is 0, which is the default.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public enum MsFileModificationReadiness
    {
        Unknown = 0,
        NoActionNeeded,
        ReadyForAction,
        NotPrepared
    }
}
