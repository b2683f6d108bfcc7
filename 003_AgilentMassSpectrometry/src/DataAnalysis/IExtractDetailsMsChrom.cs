using Agilent.MassSpectrometry.MIDAC;
using Agilent.MassSpectrometry.DataAnalysis;



namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// <para>Represents the characteristics of a chromatogram.</para>
    /// <para>Abstract interface for chromatogram extract details.</para>
    /// <para>This interface is an expansion of the IMsDetails</para>
    /// </summary>
    public interface IExtractDetailsMsChrom : IMidacMsDetailsChrom, IExtractDetails
    {
       
        /// <summary>
        /// Deep-copy member function
        /// </summary>
        IExtractDetailsMsChrom Clone();

        /// <summary>
        /// The new keyword hides the inherited members of the same name, so callers see this
        /// interface's version.
        /// </summary>
        new IonizationMode IonizationMode { get; set; }

        new IonPolarity IonPolarity { get; set; }

        new MSLevel MsLevel { get; set; }

        new MSScanType MsScanType { get; set; }

        new MSStorageMode MsStorageMode { get; set; }
    }
}
