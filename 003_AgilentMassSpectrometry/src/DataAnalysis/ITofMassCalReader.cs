/*
 * Reads the default calibration and, from scan information, any overrides, then looks up
 * calibration info by calibration id or by ion polarity.
 */
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal interface ITofMassCalReader
    {
        void ReadDefaultCalibration();
        void ReadCalibrationOverrides(IMsScanInfoAccess msScanInfoAccess);
        bool OverrideCalibrationsExist { get; }
        List<short> CalIds { get; }
        bool ContainsCalId(short defaultCalId);
        IonPolarity CalibrationPolarities { get; }
        ITofMassCalInfo GetMassCalInfo(short defaultCalId);
        ITofMassCalInfo GetMassCalInfo(IonPolarity ionPolarity);
    }
}
