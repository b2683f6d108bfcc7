/*
 * Sixteen names for mass calibration data, covering version, default calibration id, steps,
 * reference types, technique, formula, coefficients and values. Values equal their member names
 * except DefaultCalibrationId, whose value ends in an uppercase "ID", so an exact, case-sensitive
 * match on "DefaultCalibrationId" would miss it.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public static class MSCalibConstants
    {
        public const string Version = "Version";
        public const string DefaultCalibrationId = "DefaultCalibrationID";
        public const string DefaultCalibration = "DefaultCalibration";
        public const string Step = "Step";
        public const string ExternalReference = "ExternalReference";
        public const string InternalReference = "InternalReference";
        public const string Traditional = "Traditional";
        public const string Polynomial = "Polynomial";
        public const string CalibrationTechnique = "CalibrationTechnique";
        public const string CalibrationFormula = "CalibrationFormula";
        public const string NumberOfCoefficients = "NumberOfCoefficients";
        public const string ValueUseFlags = "ValueUseFlags";
        public const string Weighting = "Weighting";
        /// <summary>
        /// Values and Value differ by one letter, so take care to pick the plural or the singular.
        /// </summary>
        public const string Values = "Values";
        public const string Value = "Value";
        public const string Number = "Number";


    }
}
