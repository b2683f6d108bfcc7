/*
 * Kinds of chromatogram with implicit values from Unspecified at 0 to TotalCompound at 12;
 * inserting a member shifts every later value.
 */
using Agilent.MassSpectrometry.DataAnalysis;
using System.Windows.Forms;

namespace Agilent.MassSpectrometry.MIDAC
{
    public enum ChromatogramType
    {
        Unspecified,
        Signal,
        InstrumentParameter,
        TotalWavelength,
        ExtractedWavelength,
        TotalIon,
        BasePeak,
        ExtractedIon,
        ExtractedCompound,
        NeutralLoss,
        MultipleReactionMode,
        SelectedIonMonitoring,
        TotalCompound
    }
}
