/*
 * An internal pair of readable and writable coefficients named A and To.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    interface ICoeffSet
    {
        double A { set; get; }
        double To { set; get; }
    }
}
