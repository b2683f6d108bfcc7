/*
 * Describes a point with a double X, a float Y and a copy operation.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface I2DPoint
    {
        double X { get; set; }
        float Y { get; set; }

        I2DPoint Clone();
    }
}
