/*
 * Names used for IMS calibration entries. Several values differ from their member names:
 * DriftPressureFactor is "DriftPressureCalibration", OldSingleFieldCcsCalibration is
 * "DirectCcsCalibration", DriftGasFormula is "DriftGas", and MassAttr is a lowercase "mass".
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public static class ImsCalConstants
    {
        public const string DefaultCalElement = "DefaultImsCalibration";
        public const string DriftPressureFactor = "DriftPressureCalibration";
        public const string SingleFieldCcsCalibration = "SingleFieldCcsCalibration";
        public const string OldSingleFieldCcsCalibration = "DirectCcsCalibration";
        public const string TFixCoefficient = "TFix";
        public const string BetaCoefficient = "Beta";
        public const string DriftGasFormula = "DriftGas";
        public const string MassAttr = "mass";
        public const string Version = "FileVersion";
        public const string OverrideCalElement = "OverrideImsCalibration";
    }
}
