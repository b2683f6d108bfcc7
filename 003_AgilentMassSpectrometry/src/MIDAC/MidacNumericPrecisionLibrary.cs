using System;
using System.Text;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.MIDAC
{
    /// <summary>
    /// Shared per-unit display precision, plus fixed, scientific and unit-label formatting helpers.
    /// State is static and process-wide, so a change by any caller affects all later formatting.
    /// </summary>
    public static class MidacNumericPrecisionLibrary
    {
        private static Dictionary<MidacUnits, int> m_unitPrecisionDict;

        private static Dictionary<MidacUnits, int> UnitPrecisionDict
        {
            get
            {
                // Built lazily on first use. Every unit is first entered with 0 and SetToDefaults
                // then overwrites the precisions, so the inline notes on this list describe the
                // values set there.
                if (m_unitPrecisionDict == null)
                {
                    m_unitPrecisionDict = new Dictionary<MidacUnits, int>();
                    m_unitPrecisionDict.Add(MidacUnits.AcqTimeResolution, 0);       //  Seconds; should be small, but often = 1.0
                    m_unitPrecisionDict.Add(MidacUnits.Centigrade, 0);
                    m_unitPrecisionDict.Add(MidacUnits.CorrectionFactor, 0);
                    m_unitPrecisionDict.Add(MidacUnits.Counts, 0);
                    m_unitPrecisionDict.Add(MidacUnits.SingleFieldCcsBeta, 6);
                    m_unitPrecisionDict.Add(MidacUnits.SingleFieldCcsTFix, 6);
                    m_unitPrecisionDict.Add(MidacUnits.DriftBinIndex, 0);
                    m_unitPrecisionDict.Add(MidacUnits.DriftResolution, 0);
                    m_unitPrecisionDict.Add(MidacUnits.FlightTimeBinIndex, 0);
                    m_unitPrecisionDict.Add(MidacUnits.FrameNumber, 0);
                    m_unitPrecisionDict.Add(MidacUnits.MassToCharge, 0);       //  m/z can have few sig digits, as in 3.__ or 1804.__
                    m_unitPrecisionDict.Add(MidacUnits.Mass, 0);               //  Mass can have few sig digits, as in 51099._ 
                    m_unitPrecisionDict.Add(MidacUnits.MassResolution, 0);
                    m_unitPrecisionDict.Add(MidacUnits.Milliseconds, 0);       //  6.4 TOF would be 3 digits.   (5.8315 ms)
                    m_unitPrecisionDict.Add(MidacUnits.Minutes, 0);
                    m_unitPrecisionDict.Add(MidacUnits.Mobility, 0);            //  1/K0:  like 1/.58.  Again, can have few sig digits.
                    m_unitPrecisionDict.Add(MidacUnits.Nanoseconds, 0);         //  usually ns < 1.0
                    m_unitPrecisionDict.Add(MidacUnits.Noise, 0);
                    m_unitPrecisionDict.Add(MidacUnits.Percent, 0);
                    m_unitPrecisionDict.Add(MidacUnits.Score, 0);
                    m_unitPrecisionDict.Add(MidacUnits.Seconds, 0);
                    m_unitPrecisionDict.Add(MidacUnits.SignalToNoise, 0);
                    m_unitPrecisionDict.Add(MidacUnits.SquareAngstrom, 0);      //  Usually ~100A2
                    m_unitPrecisionDict.Add(MidacUnits.Torr, 0);                //   2-3 decimal places
                    m_unitPrecisionDict.Add(MidacUnits.Volts, 0);               //   V<100
                    m_unitPrecisionDict.Add(MidacUnits.VoltsPerCm, 0);          //   i.e. 3.-20.
                    m_unitPrecisionDict.Add(MidacUnits.Unspecified, 0);
                    // Must come after the adds above; SetToDefaults reads this property, which now
                    // sees a non-null dictionary and does not recurse.
                    SetToDefaults();
                }
                return m_unitPrecisionDict;
            }
        }

        /// <summary>
        /// Units never registered format with 0 decimal places.
        /// </summary>
        public static int DigitsAfterDecimal(MidacUnits units)
        {
            if (UnitPrecisionDict.ContainsKey(units))
                return UnitPrecisionDict[units];
            return 0;
        }


        /// <summary>
        /// Will add or update the dictionary, specifying how many digits to display after the decimal for the given unit.
        /// </summary>
        /// <param name="units"></param>
        /// <param name="value"></param>
        public static void SetDigitsAfterDecimal(MidacUnits units, int value)
        {
            // Values are stored as given; negative values are only clamped to 0 later by the
            // formatters.
            if (UnitPrecisionDict.ContainsKey(units))
                UnitPrecisionDict[units] = value;
            else
                UnitPrecisionDict.Add(units, value);
        }

        /// <summary>
        /// Utility method that should be used by all methods that need to format real numbers.  
        /// Takes Double and the number of digits you want after the decimal, and formats it in fixed mode without
        /// specifying a field length.  Since the number of digits before the decimal will vary, there is no point
        /// in forcing the result into a fixed field.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="digitsAfterDecimal"></param>
        /// <returns></returns>
        public static string FormatDouble(double value, int digitsAfterDecimal)
        {
            if (digitsAfterDecimal < 0)
                digitsAfterDecimal = 0;
            // Builds a composite format such as "{0:F3}" for 3 digits; 12.34567 then gives
            // "12.346".
            string formatString = String.Format("{0}{1}{2}", "{0:F", digitsAfterDecimal, "}");
            StringBuilder sb = new StringBuilder();

            // AppendFormat uses the current culture, so the decimal separator varies by locale.
            sb.AppendFormat(formatString, value);

            return sb.ToString();
        }

        /// <summary>
        /// Utility method that should be used by all methods that need to format real numbers.  
        /// Takes Float and the number of digits you want after the decimal, and formats it in fixed mode without
        /// specifying a field length.  Since the number of digits before the decimal will vary, there is no point
        /// in forcing the result into a fixed field.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="digitsAfterDecimal"></param>
        /// <returns></returns>
        public static string FormatFloat(float value, int digitsAfterDecimal)
        {
            if (digitsAfterDecimal < 0)
                digitsAfterDecimal = 0;
            string formatString = String.Format("{0}{1}{2}", "{0:F", digitsAfterDecimal, "}");
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat(formatString, value);

            return sb.ToString();
        }


        /// <summary>
        /// Utility method that should be used by all methods that need to format real extremely small doubles.  
        /// Takes Double and the number of digits you want after the decimal, and formats it in Scientific Mode without
        /// specifying a field length.  
        /// </summary>
        /// <param name="value"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        public static string FormatDoubleScientific(double value, int digits)
        {
            // At least 2 mantissa decimals; e.g. 0.000123 with digits 3 gives "1.230E-004".
            if (digits < 2)
                digits = 2;
            string formatString = String.Format("{0}{1}{2}", "{0:E", digits, "}");
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat(formatString, value);

            return sb.ToString();
        }

        /// <summary>
        /// Gets the abbreviation for the given units and tells whether it is written after the value (true)
        /// or before it (false).
        /// </summary>
        /// <param name="units"></param>
        /// <param name="unitStr"></param>
        /// <returns></returns>
        public static bool UnitAbbrevIsSuffix(MidacUnits units, out string unitStr)
        {
            // Only FrameNumber is written before its value, as in "frame 12"; every other unit
            // follows it.
            bool isSuffix = true;

            switch (units)
            {
                case MidacUnits.Counts:
                    unitStr = "counts";
                    break;

                case MidacUnits.DriftBinIndex:
                case MidacUnits.FlightTimeBinIndex:
                    unitStr = "bin";
                    break;
                case MidacUnits.FrameNumber:
                    unitStr = "frame";
                    isSuffix = false;
                    break;
                case MidacUnits.MassToCharge:
                    unitStr = "m/z";
                    break;

                case MidacUnits.Milliseconds:
                    unitStr = "ms";
                    break;

                case MidacUnits.Minutes:
                    unitStr = "min";
                    break;

                case MidacUnits.Nanoseconds:
                    unitStr = "ns";
                    break;

                case MidacUnits.Seconds:
                    unitStr = "sec";
                    break;

                // Unspecified and any unit not listed get an empty label, still reported as a
                // suffix.
                case MidacUnits.Unspecified:
                default:
                    unitStr = "";
                    break;
            }

            return isSuffix;
        }




        #region Defaults

        /// <summary>
        /// Public so callers can restore the built-in precisions after changing them with
        /// SetDigitsAfterDecimal.
        /// </summary>
        public static void SetToDefaults()
        {
            SetDigitsAfterDecimal(MidacUnits.AcqTimeResolution, 1);
            SetDigitsAfterDecimal(MidacUnits.Centigrade, 2);
            SetDigitsAfterDecimal(MidacUnits.CorrectionFactor, 5);
            SetDigitsAfterDecimal(MidacUnits.Counts, 0);
            SetDigitsAfterDecimal(MidacUnits.DriftBinIndex, 0);
            SetDigitsAfterDecimal(MidacUnits.DriftResolution, 1);
            SetDigitsAfterDecimal(MidacUnits.FlightTimeBinIndex, 0);
            SetDigitsAfterDecimal(MidacUnits.FrameNumber, 0);
            // Mass and m/z both show 4 decimals, e.g. 1804.12345 displays as "1804.1235".
            SetDigitsAfterDecimal(MidacUnits.Mass, 4);
            SetDigitsAfterDecimal(MidacUnits.MassResolution, 0);
            SetDigitsAfterDecimal(MidacUnits.MassToCharge, 4);
            SetDigitsAfterDecimal(MidacUnits.Milliseconds, 2);                      //  6.4 TOF would be 3 digits.   (5.8315 ms)
            SetDigitsAfterDecimal(MidacUnits.Minutes, 3);
            SetDigitsAfterDecimal(MidacUnits.Mobility, 3);             //  1/K0:  like 1/.58.  Again, can have few sig digits.
            SetDigitsAfterDecimal(MidacUnits.Nanoseconds, 2);         //  usually ns < 1.0_
            SetDigitsAfterDecimal(MidacUnits.Noise, 3);
            SetDigitsAfterDecimal(MidacUnits.Percent, 3);
            SetDigitsAfterDecimal(MidacUnits.Score, 2);
            SetDigitsAfterDecimal(MidacUnits.Seconds, 1);
            SetDigitsAfterDecimal(MidacUnits.SquareAngstrom, 1);      //  Usually ~100A2
            SetDigitsAfterDecimal(MidacUnits.Torr, 3);                //   2-3 decimal places
            SetDigitsAfterDecimal(MidacUnits.Volts, 1);               //   V<100
            SetDigitsAfterDecimal(MidacUnits.VoltsPerCm, 3);          //   i.e. 3.-20.
            SetDigitsAfterDecimal(MidacUnits.Unspecified, 0);

        }


        #endregion
    }
}
