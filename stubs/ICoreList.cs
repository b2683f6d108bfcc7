// Stand-in for the list interface of the vendor's general collections assembly: the scan file
// information hands out its fragmentor voltages and collision energies in it, and the library reads
// only their number.
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface ICoreList<T>
    {
        int Length { get; }
    }
}
