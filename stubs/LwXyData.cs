// Stand-in for the vendor's lightweight data interfaces: x/y data, named only as a base of the
// library's spectrum and chromatogram interfaces, and a chromatogram peak, named only in
// IBDAPeakSpectrumParameters; the library calls none of their members.
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface ILwXyData
    {
    }

    public interface ILwChromPeak
    {
    }
}
