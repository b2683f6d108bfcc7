// Stand-in for the vendor's TOF calibration library: the calibration steps (meaning in WtcCalibration).
namespace Agilent.MassSpectrometry
{
    public interface ITofCalStep
    {
    }

    public interface ITofCalStepTrad : ITofCalStep
    {
        double A { get; set; }
        double To { get; set; }
        TofCalWtEnum Weighting { get; set; }
        ITofCalStepTrad Clone();
    }

    public interface ITofCalStepPoly : ITofCalStep
    {
        /// <summary>Packed coefficients: the i-th one goes with the i-th set bit of PowerFlags.</summary>
        double[] Coefficients { get; set; }
        /// <summary>Bit k set: the polynomial has a term in t^k (k = 0 to 15).</summary>
        long PowerFlags { get; set; }
        double TMin { get; set; }
        double TMax { get; set; }
        TofCalWtEnum Weighting { get; set; }
    }
}
