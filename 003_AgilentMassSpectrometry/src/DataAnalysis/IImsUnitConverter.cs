/*
 * Extends the base unit converter to convert the X values of 2D or 3D point collections, or the Y
 * values of 3D points, between two unit kinds, each reporting a bool. It also exposes its TOF mass
 * calibration.
 */
using System.Collections.Generic;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface IImsUnitConverter : IMidacUnitConverter
    {
        bool ConvertX(MidacUnits oldUnits, MidacUnits newUnits, IEnumerable<I2DPoint> pointCollection);
        bool ConvertX(MidacUnits oldUnits, MidacUnits newUnits, IEnumerable<I3DPoint> pointCollection);
        bool ConvertY(MidacUnits oldUnits, MidacUnits newUnits, IEnumerable<I3DPoint> pointCollection);
        ITofCal TofMassCalibration { get; }
        IImsUnitConverter Clone();
    }
}
