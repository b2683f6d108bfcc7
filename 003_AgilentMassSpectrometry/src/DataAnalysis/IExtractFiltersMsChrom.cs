/*
 * Combines the MIDAC chromatogram filter contract with IExtractFilters. It redeclares the
 * ionization, polarity, MS level, scan type and storage mode properties with new, which hides the
 * inherited ones.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface IExtractFiltersMsChrom : Agilent.MassSpectrometry.MIDAC.IMidacMsFiltersChrom, IExtractFilters
    {
        IExtractFiltersMsChrom Clone();

        new IonizationMode IonizationMode { get; set; }

        new IonPolarity IonPolarity { get; set; }

        new MSLevel MsLevel { get; set; }

        new MSScanType MsScanType { get; set; }

        new MSStorageMode MsStorageMode { get; set; }
    }
}
