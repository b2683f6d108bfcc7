/*
 * Exposes the file-average calibration per polarity, the calibration per scan, the calibrated
 * polarities, and the reader behind them.
 */
using Agilent.MassSpectrometry;
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal interface ITofMassCalibrations
    {
        IonPolarity CalibratedPolarities { get; }
        ITofCal FileAverageTofCal(IonPolarity ionPolarity);
        ITofCal ScanTofCal(int scanNumber);
        ITofMassCalReader TofCalReader { get; }
        
    }
}
