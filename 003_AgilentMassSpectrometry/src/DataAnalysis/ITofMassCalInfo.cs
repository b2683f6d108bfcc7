/*
 * Gives the TOF mass calibration for one default calibration id and polarity. It returns either
 * the default or one chosen for a single scan, a scan range or a scan list, and it can clear the
 * IRM and user calibrations.
 */
using System.Collections.Generic;
using Agilent.MassSpectrometry;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.IMS;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface ITofMassCalInfo
    {
        short DefaultCalId { get; }
        IonPolarity IonPolarity { get; }
        
        ITofCal DefaultTofCal { get; }
        ITofCal TofCal(int scanNumber);
        ITofCal TofCal(int minScanNumber, int maxScanNumber);
        ITofCal TofCal(List<int> scanNumberList);

        void ClearIrmCalibration();
        void ClearUserCalibration();
    }
}
