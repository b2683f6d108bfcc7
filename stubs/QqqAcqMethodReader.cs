// Stand-in for the vendor's triple quadrupole acquisition method reader: IBDADataAccess only names
// it as the type of a property, and the library calls none of its members.
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class QqqAcqMethodReader
    {
    }
}
