/*
 * Holds the inputs for GetMultipleEicChromatograms: one shared chromatogram filter, a list of RT
 * and m/z ranges, and the m/z expansion widths picked by MzExpansionMode.
 */
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface IBDAMultiEicParameters
    {
        IBDAChromFilter ChromFilter { get; set; }

        List<IEicRtMzRanges> EicRtMzList { get; set; }

        MzExpansionMode MzExpansionMode { get; set; }

        double SingleMzExpansionWidth { get; set; }

        double SinglePpmExpansionWidth { get; set; }

        double AsymmetricMzWidthLow { get; set; }

        double AsymmetricMzWidthHigh { get; set; }

    }
}
