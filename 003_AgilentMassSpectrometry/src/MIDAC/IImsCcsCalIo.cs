/*
 * Internal read-write access to IMS CCS calibration for a data file set up by Initialize. It
 * writes a pressure factor or single-field coefficients, with gas formula and mass, to one of
 * three places: an override for this file, the instrument default, or overrides for each path in a
 * list. The instrument-default writers sit beside the InstrumentDefaultCanBeWritten flag, and
 * override removal is chosen by ImsCcsCalType.
 */
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.MIDAC
{
    internal interface IImsCcsCalIo : IImsCcsInfoReader
    {
        void Initialize(string filepath);
        bool FileOverrideExists(ImsCcsCalType calType);
        void RemoveOverrideCalibration(ImsCcsCalType calType);
        bool InstrumentDefaultCanBeWritten { get; }
        
        double PressureFactor { get; }
        void WriteFileOverridePressureFactor(double factor);
        void WriteInstrumentDefaultPressureFactor(double factor);
        void WriteMultiFileOverridePressureFactor(double factor, string[] fullPathList);

        string DriftGasFormula { get; }
        void GetSingleFieldCcsCoefficients(out double tfix, out double beta);
        void WriteFileOverrideSingleFieldCcsCoefficients(double tfix, double beta, string gasFormula, double gasMass);
        void WriteInstrumentDefaultSingleFieldCcsCoefficients(double tfix, double beta, string gasFormula, double gasMass);
        void WriteMultiFileOverrideSingleFieldCcsCoefficients(double tfix, double beta, string gasFormula, double gasMass, string[] fullPathList);
    }
}
