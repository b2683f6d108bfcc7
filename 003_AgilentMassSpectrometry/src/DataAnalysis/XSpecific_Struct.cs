namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// The instrument-specific data of a scan record.
    /// </summary>
    internal struct XSpecific_Struct
    {
    }
}
