using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    ///     Provides BDA Peak Find Utilities.
    /// </summary>
    public static class BdaPeakFindUtilities
    {
        /// <summary>
        /// Adjust <paramref name="specParms" /> and <paramref name="advParms" /> according
        /// to the nominal mass resolution and sample period from the input <paramref name="specData" />
        /// file.
        /// </summary>
        /// <param name="specParms">Input and output Spectrum Parameters block.</param>
        /// <param name="advParms">Input and output Advanced Parameters block.</param>
        /// <param name="specData">Input file used to set the Spectrum Parameter
        /// and Advanced Parameter blocks.</param>
        /// <returns>True, if either the input specParms or advParms block changed.</returns>
        public static bool AdjustPeakFindParameters(ref SpectrumParamWrapper specParms, ref AdvancedParamWrapper advParms, IBDASpecData specData)
        {
            // A null data file leaves both blocks unchanged.
            if (null == specData)
            {
                return false;
            }

            int nominalMassResolution = -1;
            IBDASpecData2 specData2 = specData as IBDASpecData2;
            if (null != specData2)
            {
                // Zero or negative resolution is treated as unknown (-1), which makes the advanced
                // check rely on sample rate alone.
                if (specData2.NominalMassResolution > 0)
                {
                    nominalMassResolution = specData2.NominalMassResolution;
                }
            }

            double samplingPeriod = specData.SamplingPeriod;
            // A zero period would divide by zero in the rate calculation; 1.0 gives a nominal rate
            // of 1.
            if (0.0 == samplingPeriod)
            {
                samplingPeriod = 1.0;
            }
            ITofCal tofCalibration = specData.TofCalibration;

            return AdjustPeakFindParameters(ref specParms, ref advParms, nominalMassResolution, samplingPeriod, tofCalibration);
        }

        /// <summary>
        /// Adjust <paramref name="specParms" /> and <paramref name="advParms" /> according
        /// to the specified <paramref name="nominalMassResolution" />, <paramref name="deltaT" />
        /// and <paramref name="tofCalibration" />.
        /// </summary>
        /// <param name="specParms">Input and output Spectrum Parameters block.</param>
        /// <param name="advParms">Input and output Advanced Parameters block.</param>
        /// <param name="nominalMassResolution">The nominal mass resolution.</param>
        /// <param name="deltaT">The cycle sampling period.</param>
        /// <param name="tofCalibration">The tof claibration.  If not null, the
        /// specParms will be adjusted using tofCalibration's A and To.</param>
        /// <returns></returns>
        public static bool AdjustPeakFindParameters(ref SpectrumParamWrapper specParms, ref AdvancedParamWrapper advParms,
            int nominalMassResolution, double deltaT, ITofCal tofCalibration)
        {
            bool changedBlock = false;
            // Both adjustments always run; the non-short-circuit |= keeps the second from being
            // skipped once the first reports a change.
            changedBlock |= AdjustAdvancedParameters(ref advParms, nominalMassResolution, deltaT);
            changedBlock |= AdjustSpectrumParameters(ref specParms, deltaT, tofCalibration);

            return changedBlock;
        }

        /// <summary>
        /// Adjust <paramref name="advParms" /> according to the specifed <paramref name="nominalMassResolution" />
        /// and <paramref name="deltaT" />. 
        /// </summary>
        /// <param name="advParms">The advanced parameters.</param>
        /// <param name="nominalMassResolution">The nominal mass resolution.</param>
        /// <param name="deltaT">The cycle sampling period.</param>
        /// <returns>True, if the advParms block changed.</returns>
        public static bool AdjustAdvancedParameters(ref AdvancedParamWrapper advParms,
            int nominalMassResolution, double deltaT)
        {
            if (null == advParms)
            {
                return false;
            }
            bool changedAdvBlock = false;

            // determine if the delta mass check is valid
            int nominalRate = (int)Math.Round(1.0 / deltaT, 0);
            bool isValidDeltaMass = false;
            if (nominalMassResolution < 0)
            {
                // determine resolution based only on sample rate
                if (nominalRate >= 10)
                {
                    isValidDeltaMass = true;
                }
            }
            else
            {
                // With a known resolution, rates of 5 or less never enable the check; faster rates
                // need resolution of at least 40000.
                if (nominalRate <= 5)
                {
                    isValidDeltaMass = false;
                }
                else
                {
                    if (nominalMassResolution >= 40000)
                    {
                        isValidDeltaMass = true;
                    }
                }
            }

            if (isValidDeltaMass)
            {
                // EP2 and EP4 are only ever set to 4 and 15 here; when the check is not valid the
                // existing values are left untouched.
                if ((advParms.EP2 != (double)4) || (advParms.EP4 != (double)15))
                {
                    advParms.EP2 = 4;
                    advParms.EP4 = 15;
                    changedAdvBlock = true;
                }
            }

            return changedAdvBlock;
        }

        /// <summary>
        /// Adjust <paramref name="specParms" /> according to the specifed <paramref name="deltaT" />
        /// and <paramref name="tofCalibration" />. 
        /// </summary>
        /// <param name="specParms">Input and output Spectrum Parameters block.</param>
        /// <param name="deltaT">The cycle sampling period.</param>
        /// <param name="tofCalibration">The tof claibration.  If not null, the
        /// specParms will be adjusted using tofCalibration's A and To.</param>
        /// <returns></returns>
        public static bool AdjustSpectrumParameters(ref SpectrumParamWrapper specParms, double deltaT, ITofCal tofCalibration)
        {
            if (null == specParms)
            {
                return false;
            }
            bool changedSpecBlock = false;

            // Adjust EP1(max counts per transient) according to the sample rate in deltaT
            int nominalRate = (int)Math.Round(1.0 / deltaT, 0);
            int newMaxCountsPerTransient = 255;
            // Result: rate 2 or above 4 gives 3060, any other rate of 4 or less gives 255. For
            // example 0.5 gives rate 2 and 3060, 0.3 gives rate 3 and 255.
            if (nominalRate <= 4)
            {
                if (nominalRate == 2)
                {
                    newMaxCountsPerTransient = 3060;
                }
                else
                {
                    newMaxCountsPerTransient = 255;
                }
            }
            else
            {
                newMaxCountsPerTransient = 3060;
            }
            if (specParms.MaxCountsPerTrans != newMaxCountsPerTransient)
            {
                specParms.MaxCountsPerTrans = newMaxCountsPerTransient;
                changedSpecBlock = true;
            }

            // Adjust Cal parameters if a calibartion is specified with TofCalStepTrav
            if (null != tofCalibration)
            {
                if (tofCalibration.StepCount() >= 1)
                {
                    // Only the first step is used, and only when it is a traditional step;
                    // otherwise the calibration values are left as they are.
                    ITofCalStepTrad step = tofCalibration.GetStep(0) as ITofCalStepTrad;
                    if (null != step)
                    {
                        if ((specParms.CalA != step.A) || (specParms.CalTo != step.To))
                        {
                            specParms.CalA = step.A;
                            specParms.CalTo = step.To;
                            changedSpecBlock = true;
                        }
                    }
                }
            }

            return changedSpecBlock;
        }
    }
}
