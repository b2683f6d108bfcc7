/*
 * Holds the inputs to the ReadSpectrum and ReadSpectrumPair overloads that take these parameters.
 * The chromatogram X and Y arrays are set together through SetChromXYData and read back through
 * ChromXArray and ChromYArray.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface IBDAPeakSpectrumParameters
    {
        IBDAPeakSpecFilter PeakSpecFilter { get; set; }

        IBDASpecFilter SpecFilter { get; set; }

        void SetChromXYData(double[] xArray, float[] yArray);

        double[] ChromXArray { get; }

        float[] ChromYArray { get; }

        ILwChromPeak ChromPeak { get; set; }

        ILwChromPeak PrevChromPeak { get; set; }

        ILwChromPeak NextChromPeak { get; set; }

        int PeakIndex { get; set; }

    }
}
