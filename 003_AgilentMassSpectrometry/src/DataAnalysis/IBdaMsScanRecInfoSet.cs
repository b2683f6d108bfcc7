/*
 * Write-only setters, each named after a getter of IBdaMsScanRecInfo or IBdaMsScanRecInfo2 plus a
 * Value suffix, so writing is kept apart from the public getters. The interface is internal, so
 * only this assembly can use it. Not every getter has a setter here: CompensationField,
 * DispersionField and DdParentScanId have none.
 */
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// provides setter facility for properties of IBdaMsScanRecInfo and IBdaMsScanRecInfo2
    /// </summary>
    interface IBdaMsScanRecInfoSet
    {
        double AbundanceLimitValue { set; }
        long ActualsOffsetValue { set; }
        double BasePeakMzValue { set; }
        double BasePeakAbundanceValue { set; }
        int ChargeStateValue { set; }
        float ChromScaleFactorValue { set; }
        double CollisionEnergyValue { set; }
        bool CollisionEnergyIsDynamicValue { set; }
        int CycleNumberValue { set; }
        int DefaultCalibrationIdValue { set; }
        double DdParentMzOfInterestValue { set; }
        int DdScanId1Value { set; }
        int DdScanId2Value { set; }
        int DdScanId3Value { set; }
        int DwellTimeValue { set; }
        FragmentationMode FragmentationModeValue { set; }
        double FragmentorValue { set; }
        bool FragmentorIsDynamicValue { set; }
        IonizationMode IonizationModeValue { set; }
        IonPolarity IonPolarityValue { set; }
        long MassCalOffsetValue { set; }
        /// <summary>
        /// MeasuredMassRange is set as two separate doubles, so both Min and Max must be set before
        /// the range is complete.
        /// </summary>
        double MeasuredMassRangeMaxValue { set; }
        double MeasuredMassRangeMinValue { set; }
        MSLevel MsLevelValue { set; }
        MSScanType MsScanTypeValue { set; }
        /// <summary>
        /// Isolation width in m/z
        /// </summary>
        float MzIsolationWidthValue { set; }
        double MzOfInterestValue { set; }
        int NumActualsPerScanValue { set; }
        double QuadDetectorGainValue { set; }
        double QuadEMVValue { set; }
        int ScanMethNumberValue { set; }
        int ScanIdValue { set; }
        double ScanTimeValue { set; }
        int StatusValue { set; }
        /// <summary>
        /// TicValue pairs by name with the TIC getter despite the different casing.
        /// </summary>
        double TicValue { set; }
        double ThresholdValue { set; }
        int TimeSegmentIdValue { set; }
        double XSamplingPeriodValue { set; }
        long XSpecificOffsetValue { set; }
        int XSpecificByteCountValue { set; }
        /// <summary>
        /// This setter has no matching getter in either scan record interface; it takes a
        /// dictionary keyed by int.
        /// </summary>
        System.Collections.Generic.Dictionary<int, MSSpectrumParams> SpectrumParamsListValue { set; }
    }
}
