using Agilent.MassSpectrometry.MIDAC;
using Agilent.MassSpectrometry;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// <para>Represents the specification by which to qualify spectrum scans on</para>
    /// <para>the basis of the attributes of the ion beam.</para>
    /// <para>Abstract interface for the specified set of mass spectrum filters</para>
    /// </summary>
    public interface IExtractFiltersMsSpec : IMidacMsFiltersSpec, IExtractFilters
    {
        /// <summary>
        /// make a deep copy (of entire class: new object is created which may hold one or more new objects)
        /// </summary>
        IExtractFiltersMsSpec Clone();

        /// <summary>
        /// The new keyword hides the inherited members of the same names.
        /// </summary>
        new IonizationMode IonizationMode { get; set; }

        new IonPolarity IonPolarity { get; set; }

        new MSLevel MsLevel { get; set; }

        new MSScanType MsScanType { get; set; }

        new MSStorageMode MsStorageMode { get; set; }
    }
}
