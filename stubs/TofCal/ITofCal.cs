// Stand-in for the vendor's TOF calibration library: a time <-> mass calibration made of steps.
namespace Agilent.MassSpectrometry
{
    public interface ITofCal
    {
        void AppendStep(ITofCalStep step);
        ITofCalStep GetStep(int index);
        int StepCount();
        double TimeToMass(double time);
        double MassToTime(double mass);
        void TimesToMasses(double[] times, double[] masses);
        void MassesToTimes(double[] masses, double[] times);
    }
}
