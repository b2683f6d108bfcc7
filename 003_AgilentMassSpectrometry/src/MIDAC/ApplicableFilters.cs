/*
 * Bit flags naming which filters apply, one power of two each, so they combine; for example,
 * AcqTimeRange | IonPolarity is 513. NoFilter equals Unspecified at 0, and FragmentationMode and
 * FragmentationEnergyRange are aliases that share the FragmentationOpMode and FragmentationEnergy
 * bits.
 */
using Agilent.MassSpectrometry.DataAnalysis;
using System;
using System.Windows.Forms;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.MIDAC
{
    [Flags]
    public enum ApplicableFilters
    {
        Unspecified = 0,
        AcqTimeRange = 1,
        CompensationField = 2,
        DispersionField = 4,
        DriftTimeRange = 8,
        FragmentationClass = 16,
        FragmentationEnergy = 32,
        FragmentationOpMode = 64,
        FragmentorVoltage = 128,
        IonizationMode = 256,
        IonPolarity = 512,
        MsLevel = 1024,
        MsScanType = 2048,
        MzExclusionRange = 4096,
        MzInclusionRange = 8192,
        MzOfInterest = 16384,
        ScanSegmentRange = 32768,
        NoFilter = Unspecified,
        FragmentationMode = FragmentationOpMode,
        FragmentationEnergyRange = FragmentationEnergy
    }
}
