/*
 * Internal bit flags; because Unspecified is 0, HasFlag(Unspecified) is true for any value.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    [Flags]
    internal enum TypeOfDataPoints
    {
        AsIs = 1,
        YPadded = 2,
        XExpanded = 4,
        Filtered = 256,
        Unspecified = 0
    }
}
