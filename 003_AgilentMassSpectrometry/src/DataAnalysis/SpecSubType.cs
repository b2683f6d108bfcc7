/*
 * Spectrum sub-types exposed to COM with a fixed GUID. Values are implicit, running from
 * Unspecified at 0 to PRISMClean at 5, so reordering the members changes the numbers COM clients
 * see. Each member's display-text key is "SpecSubType_" plus the member name, looked up in the
 * resource set named on the enum, and a new member would follow the same pattern.
 */
using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// The sub-type of a spectrum.
    /// </summary>
    [ComVisible(true), DisplayTextResourceAssemblyAttribute("Agilent.MassSpectrometry.DataAnalysis.Properties.Resources"), GuidAttribute("D8199497-C6DD-4c0b-BCE7-4C971C8A9382")]
    public enum SpecSubType
    {
        [DisplayTextResourceAttribute("SpecSubType_Unspecified")]
        Unspecified = 0,
        [DisplayTextResourceAttribute("SpecSubType_HighE")]
        HighE,
        [DisplayTextResourceAttribute("SpecSubType_LowE")]
        LowE,
        [DisplayTextResourceAttribute("SpecSubType_PRISMDeconv")]
        PRISMDeconv,
        [DisplayTextResourceAttribute("SpecSubType_PRISMTotalDeconv")]
        PRISMTotalDeconv,
        [DisplayTextResourceAttribute("SpecSubType_PRISMClean")]
        PRISMClean
    }
}
