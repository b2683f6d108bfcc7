/*
 * Extension methods that classify an IBDADataAccess data set from its MS scan file information and
 * from files in its data folder. IsAllIonsData requires fixed-cycle-length data with at most one
 * scan type, which must be Scan. It then decides by device type whether more than one collision
 * energy or fragmentor voltage was used. IsGCEIData checks header text in the folder's MS file,
 * then a GC.INI file, then the EI ionization mode flag, and returns true at the first check that
 * succeeds.
 */
using System;
using System.IO;
using System.Text;

namespace Agilent.MassSpectrometry.DataAnalysis.Utilities
{
    /// <summary>
    /// Extension class for IBdaDataAccess instances
    /// </summary>
    public static class BaseDataAccessExtensions
    {
        /// <summary>
        /// Return a value indicating whether the data is all-ions (i.e. not fixed
        /// fragmentor voltages but still grouped in contiguous CAL/DATA blocks).
        /// </summary>
        /// <param name="bda">IBDADataAccess instance</param>
        /// <returns>True if all-ions, false otherwise</returns>
        public static bool IsAllIonsData(this IBDADataAccess bda)
        {
            IBDAMSScanFileInformation msInfo = bda.FileInformation.MSScanFileInformation;
            if (!msInfo.IsFixedCycleLengthDataPresent())
            {
                return false;
            }
            // More than one scan type rules out all-ions, while zero scan types passes both this
            // check and the next one.
            if (msInfo.ScanTypesInformationCount > 1)
            {
                return false;
            }
            if (msInfo.ScanTypesInformationCount == 1 && msInfo.ScanTypes != MSScanType.Scan)
            {
                return false;
            }
            // Tandem quadrupole counts as all-ions when either collision energies or fragmentor
            // voltages vary. Time of flight looks only at fragmentor voltages, and quadrupole time
            // of flight only at collision energies. Any other device type returns false.
            switch (msInfo.DeviceType)
            {
                case DeviceType.TandemQuadrupole:
                    if (msInfo.CollisionEnergies.Length > 1)
                    {
                        return true;
                    }
                    if (msInfo.FragmentorVoltages.Length > 1)
                    {
                        return true;
                    }
                    return false;
                case DeviceType.TimeOfFlight:
                    if (msInfo.FragmentorVoltages.Length > 1)
                    {
                        return true;
                    }
                    return false;
                case DeviceType.QuadrupoleTimeOfFlight:
                    if (msInfo.CollisionEnergies.Length > 1)
                    {
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Determines whether the underlying file is a GCMS file (with chromatographic
        /// features missing] or not.
        /// </summary>
        /// <param name="bda">IBDADataAccess instance</param>
        /// <returns>True if GCMS file, false otherwise</returns>
        public static bool IsGCEIData(this IBDADataAccess bda)
        {
            if (File.Exists(Path.Combine(bda.DataFileName, "DATA.MS")))
            {
                using (FileStream fs = new FileStream(Path.Combine(bda.DataFileName, "Data.MS"), FileMode.Open, FileAccess.Read))
                {
                    // Two byte ranges are read at fixed offsets and decoded as UTF-8. If either
                    // one contains the text "GC", the file is treated as GC data.
                    byte[] headerBytes = new byte[19];
                    fs.Seek(4, SeekOrigin.Begin);
                    fs.Read(headerBytes, 0, headerBytes.Length);

                    byte[] msHeaderBytes = new byte[9];
                    fs.Seek(218, SeekOrigin.Begin);
                    fs.Read(msHeaderBytes, 0, msHeaderBytes.Length);

                    fs.Close();

                    string msHeader = System.Text.Encoding.UTF8.GetString(msHeaderBytes);
                    if (!string.IsNullOrEmpty(msHeader) && msHeader.Contains("GC"))
                    {
                        return true;
                    }

                    string header = System.Text.Encoding.UTF8.GetString(headerBytes);
                    if (!string.IsNullOrEmpty(header) && header.Contains("GC"))
                    {
                        return true;
                    }
                }
            }
            if (File.Exists(Path.Combine(bda.DataFileName, "GC.INI")))
            {
                return true;
            }
            // The mask test is true whenever the EI flag is set in IonModes, even when other
            // ionization mode flags are set too.
            if (IonizationMode.EI == (bda.FileInformation.MSScanFileInformation.IonModes & IonizationMode.EI)) return true;
            return false;
        }
    }
}
