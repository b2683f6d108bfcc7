/*
 * Holds the chosen X-axis units for chromatograms, mass spectra and drift spectra, with copy and
 * comparison.
 */
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface IImsUnits
    {
        MidacUnits ChromXUnits { get; set; }
        MidacUnits MassSpecXUnits { get; set; }
        MidacUnits DriftSpecXUnits { get; set; }

        IImsUnits Clone();
        bool Equals(IImsUnits other);
    }
}
