/*
 * A COM dual interface for one peak. It holds height, baseline Y at start and end, centre X and Y,
 * base peak mass and charge state. Every member can be both read and set, and only ChargeState is
 * an integer.
 */
using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    [GuidAttribute("3FF555D8-92A1-4287-B365-02897899C178")]
    [ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IBDAPeak
    {
         double Height { get; set; }

         double StartBaselineY { get; set; }

         double EndBaselineY { get; set; }

         double CenterX { get; set; }

         double CenterY { get; set; }

         double BasePeakMass { get; set; }

         int ChargeState { get; set; }

    }
}
