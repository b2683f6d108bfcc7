/*
 * Adds internal access to the IRM and user calibrations separately, each with the same three scan
 * selectors as TofCal: one scan, a min-max pair or a list.
 */
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal interface ITofMassCalInfoInternal : ITofMassCalInfo
    {
        ITofCal IrmTofCal(int scanNumber);
        ITofCal IrmTofCal(int minScanNumber, int maxScanNumber);
        ITofCal IrmTofCal(List<int> scanNumberList);

        ITofCal UserTofCal(int scanNumber);
        ITofCal UserTofCal(int minScanNumber, int maxScanNumber);
        ITofCal UserTofCal(List<int> scanNumberList);
    }
}
