/*
 * Declares the file-level contract for ion mobility data, layered on the base file info interface.
 * It covers acquisition time range, mass and drift bin limits, polarity, storage mode, calibration
 * lookup and per-cycle frame information.
 */
using System.Collections.Generic;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface IImsFileInfo : IMidacFileInfo
    {
        IImsFileInfo Clone();
        IImsUnitConverter FileUnitConverter { get; }
		IDoubleRange AcqTimeRange { get; }
		ITofCal DefaultTofCalibration(IonPolarity polarity);
		IonPolarity IonPolarity { get; }
		IExtractDetailsMsSpec TfsMsDetails { get; }
		int MaxNonTfsDriftBins { get; }
		int MaxMassBin { get; }
		MeasurementType MeasurementType { get; }
		int MinMassBin { get; }
		int NumCycles { get; }
		SeparationTechnique SeparationTechnique { get; }
		MSStorageMode TfsStorageMode { get; }
		double TofBinWidth { get; }
		/// <summary>
		/// Returns sample information as three parallel out lists of display names, values and
		/// units.
		/// </summary>
		void SampleInfoData(out List<string> dispNames, out List<string> values, out List<string> units);
        List<IImsFrameCycleInfo> FrameCycleInfo { get; }
    }
}
