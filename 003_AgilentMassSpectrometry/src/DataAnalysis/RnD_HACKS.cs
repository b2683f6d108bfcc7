/*
 * Holds process-wide static flags and an ITofCal calibration object behind internal accessors.
 * Each accessor first calls Initialize, which sets the defaults once on first use.
 */
using Agilent.MassSpectrometry;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal static class RnD_HACKS
    {
        static bool s_initialized = false;
        static bool s_massChromAllowed;
        static bool s_doMassChrom;
        static ITofCal s_tofCal;

        /// <summary>
        /// Guarded by s_initialized, so later calls return at once and never reset a calibration
        /// already stored through TofCalibration. Both flags start false and the calibration starts
        /// null.
        /// </summary>
        private static void Initialize()
        {
            if (!s_initialized)
            {
                s_massChromAllowed = false;
                s_doMassChrom = false;
                s_initialized = true;
                s_tofCal = null;
            }
        }

        internal static bool MassChromAllowed 
        { 
            get
            {
                Initialize();
                return s_massChromAllowed;
            }
        }

        internal static bool DoMassChrom
        {
            get
            {
                Initialize();
                return s_doMassChrom;
            }
            set
            {
                Initialize();
            }
        }



        internal static ITofCal TofCalibration
        {
            get
            {
                Initialize();
                return s_tofCal;
            }
            set
            {
                Initialize();
                s_tofCal = value;
            }
        }
    }
}
