// Stand-in for the vendor's RLZ compression library: the iterator over a run-length-zero array.
namespace Agilent.MassSpectrometry
{
    /// <summary>
    /// Walks the stored bins of an RLZ array in ascending bin order. After Next returns false, its
    /// out bin is the last bin returned (the callers take it as the array's end).
    /// </summary>
    public interface IRlzArrayIterator
    {
        bool Next(out int bin, out int abundance);
        void Reset();
        int FirstBin();
        int FullLength();
    }
}
