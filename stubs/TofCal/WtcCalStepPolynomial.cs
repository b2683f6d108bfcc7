// Stand-in for the vendor's TOF calibration library: the polynomial correction step.
namespace Agilent.MassSpectrometry
{
    /// <summary>
    /// Adds sum(c_k * t^k) to sqrt(m), t limited to [TMin, TMax] (see WtcCalibration).
    /// </summary>
    public class WtcCalStepPolynomial : ITofCalStepPoly
    {
        public double[] Coefficients { get; set; } = new double[0];
        public long PowerFlags { get; set; }
        public double TMin { get; set; }
        public double TMax { get; set; }
        // None by default: the calibration writer leaves the Weighting element out for it.
        public TofCalWtEnum Weighting { get; set; } = TofCalWtEnum.None;
    }
}
