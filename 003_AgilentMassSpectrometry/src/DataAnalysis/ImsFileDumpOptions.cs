/*
 * Bit flags that choose what to dump and can be combined; for example, GeneralFileInfo |
 * FrameMethods is 5.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    [Flags]
    public enum ImsFileDumpOptions
    {
        None = 0,
        GeneralFileInfo = 1,
        MassCalInfo = 2,
        FrameMethods = 4,
        FrameBinHeader = 8,
        FrameBinRecords = 16,
        MsScanHeader = 32,
        MsScanRecords = 64
    }
}
