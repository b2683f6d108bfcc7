/*
 * Names for rejection-flag records; the value of ScanID ends in an uppercase "ID", which an
 * ordinal comparison tells apart from "ScanId".
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public static class RejectionFlagTabConstants
    {
        public const string ScanID = "ScanID";
        public const string ScanTime = "ScanTime";
        public const string NominalMass = "NominalMass";
        public const string RejectionFlag = "RejectionFlag";
    }
}
