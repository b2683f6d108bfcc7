// Stand-in for the vendor's TOF peak finder: one found peak.
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface ILwMsPeak
    {
        double CenterX { get; }
        double Height { get; }
    }

    public class LwMsPeak : ILwMsPeak
    {
        public LwMsPeak(double centerX, double height)
        {
            CenterX = centerX;
            Height = height;
        }

        public double CenterX { get; private set; }
        public double Height { get; private set; }
    }
}
