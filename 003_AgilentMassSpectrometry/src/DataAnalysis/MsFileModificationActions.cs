/*
 * Not flags: RestoreOriginal | RemoveBackups gives 3, which is RemoveProfile.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public enum MsFileModificationActions
    {
        None = 0,
        RestoreOriginal,
        RemoveBackups,
        RemoveProfile
    };
}
