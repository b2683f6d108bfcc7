// Stand-in for the vendor's TOF calibration library: converts flight time (ns) to mass and back.
using System;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry
{
    /// <summary>
    /// sqrt(m) is the sum of the steps' terms: A * (t - To) for a traditional step, and for a
    /// polynomial step sum(c_k * t^k) over the powers k whose bit is set in PowerFlags (0 to 15,
    /// the packed coefficients in order of rising power, as ImsUnitConverter unpacks them), with t
    /// held inside [TMin, TMax] when TMax > TMin, and no term when PowerFlags is 2 or less (a
    /// lone t^0 or t^1 term would only move To or A). m = sqrt(m)^2. MassToTime solves this for
    /// the t where sqrt(m) >= 0, by Newton's method from the traditional steps' answer.
    /// </summary>
    public class WtcCalibration : ITofCal
    {
        private const int MaxPowers = 16;
        private readonly List<ITofCalStep> m_steps = new List<ITofCalStep>();

        public void AppendStep(ITofCalStep step)
        {
            m_steps.Add(step);
        }

        public ITofCalStep GetStep(int index)
        {
            return m_steps[index];
        }

        public int StepCount()
        {
            return m_steps.Count;
        }

        public double TimeToMass(double time)
        {
            if (m_steps.Count == 0)
            {
                return double.NaN;
            }
            double slope;
            double root = RootMass(time, out slope);
            return root * root;
        }

        public double MassToTime(double mass)
        {
            if (m_steps.Count == 0 || mass < 0)
            {
                return double.NaN;
            }
            double target = Math.Sqrt(mass);
            double a = 0;
            double aTo = 0;
            foreach (ITofCalStep step in m_steps)
            {
                ITofCalStepTrad trad = step as ITofCalStepTrad;
                if (trad != null)
                {
                    a += trad.A;
                    aTo += trad.A * trad.To;
                }
            }
            double t = (a != 0) ? (target + aTo) / a : 0;
            for (int i = 0; i < 100; i++)
            {
                double slope;
                double delta = (RootMass(t, out slope) - target) / slope;
                t -= delta;
                if (Math.Abs(delta) <= 1e-12 * Math.Max(1.0, Math.Abs(t)))
                {
                    break;
                }
            }
            return t;
        }

        public void TimesToMasses(double[] times, double[] masses)
        {
            for (int i = 0; i < times.Length; i++)
            {
                masses[i] = TimeToMass(times[i]);
            }
        }

        public void MassesToTimes(double[] masses, double[] times)
        {
            for (int i = 0; i < masses.Length; i++)
            {
                times[i] = MassToTime(masses[i]);
            }
        }

        // sqrt(m) at time t, and its derivative by t.
        private double RootMass(double t, out double slope)
        {
            double root = 0;
            slope = 0;
            foreach (ITofCalStep step in m_steps)
            {
                ITofCalStepTrad trad = step as ITofCalStepTrad;
                if (trad != null)
                {
                    root += trad.A * (t - trad.To);
                    slope += trad.A;
                    continue;
                }
                ITofCalStepPoly poly = step as ITofCalStepPoly;
                if (poly == null || poly.PowerFlags <= 2)
                {
                    continue;
                }
                double x = t;
                if (poly.TMax > poly.TMin)
                {
                    x = Math.Min(Math.Max(t, poly.TMin), poly.TMax);
                }
                int used = 0;
                for (int k = 0; k < MaxPowers && used < poly.Coefficients.Length; k++)
                {
                    if ((poly.PowerFlags & (1L << k)) != 0)
                    {
                        double c = poly.Coefficients[used++];
                        root += c * Math.Pow(x, k);
                        if (k > 0 && x == t)
                        {
                            slope += k * c * Math.Pow(x, k - 1);
                        }
                    }
                }
            }
            return root;
        }
    }
}
