/*
 * Describes a point with two X values, a Y and two A values, all doubles.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface I3DPoint
    {
         double X1 { get; set; }

         double X2 { get; set; }

         double Y { get; set; }

         double A1 { get; set; }

         double A2 { get; set; }

    }
}
