// Stand-in for the vendor's lightweight x/y data interface: the library only names it as a base
// of its spectrum and chromatogram interfaces, and calls none of its members.
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface ILwXyData
    {
    }
}
