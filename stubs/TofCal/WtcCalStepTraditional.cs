// Stand-in for the vendor's TOF calibration library: the traditional step sqrt(m) = A * (t - To).
namespace Agilent.MassSpectrometry
{
    public class WtcCalStepTraditional : ITofCalStepTrad
    {
        public double A { get; set; }
        public double To { get; set; }
        // Unknown by default: the calibration writer leaves the Weighting element out for it.
        public TofCalWtEnum Weighting { get; set; } = TofCalWtEnum.Unknown;

        public ITofCalStepTrad Clone()
        {
            return (ITofCalStepTrad)MemberwiseClone();
        }
    }
}
