using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// This interface defines the contents of the "frame methods" file.
    /// This file contains an array of frame methods (specified via this interface) which set
    /// certain frame acquisition characteristics.
    /// </summary>
    [ComVisible(true)]
	[Guid("98FB5F76-330C-4425-B871-0F01DDFE160E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IImsFrameMethod
    {
        short FrameMethId { get; set; }

        short DefMassCalId { get; set; }

        /// <summary>
        /// Zero turns this off, so the gain ratio is not applied then.
        /// </summary>
        double DetectorGainDeltaTo { get; set; } // 0.0 means "off".
        TofMsProcessingMode DetectorGainMode { get; set; }
        double DetectorGainRatio { get; set; }
        float FragEnergy { get; set; }
        FragEnergyMode FragEnergyMode { get; set; }
        /// <summary>
        /// Empties the segment list, which brings back a single FragEnergy for every drift bin.
        /// </summary>
        void ClearFragEnergySegments();
        /// <summary>
        /// When in segmented energy mode...
        /// If list is empty, use a single energy...
        /// If the list is non-empty, use this to pick the fragmentation energy, based on the drift bin.
        /// Specify 0.0 as the first drift bin to get an initial Fragmentation Energy...
        /// Specify 1023.0 as the second drift bin if you want to define a polynomial change over the entire range...
        /// The segmented mode uses polynomial energy changes...
        /// This can be specified by specifiying any positive number 0.0 ||| 1023.0 to get different starting and ending Fragmentation energies...
        /// </summary>
        /// <param name="driftBin"></param>
        /// <param name="fragmentationEnergy"></param>
        void AddFragEnergySegment(int driftBin, float fragmentationEnergy);

        /// <summary>
        /// Fragmentation operating mode used together with FragEnergyMode.
        /// </summary>
        FragmentationOpMode FragOpMode { get; set; }

        double FrameDtPeriod { get; set; }

        double FrameMsXPeriod { get; set; }

        double FrameSpecAbundLimit { get; set; }

        short FrameSpecFmtId { get; set; }

        ImsFrameType FrameType { get; set; }

        double ImsField { get; set; }

        string ImsGas { get; set; }

        ImsGateMode ImsGateMode { get; set; }

        double ImsGateOpenTime { get; set; }

        ImsMuxProcessing ImsMuxProcessing { get; set; }

        /// <summary>
        /// Multiplexing sequence used when ImsMuxProcessing is enabled.
        /// </summary>
        string ImsMuxSequence { get; set; }

        ImsTrapMode ImsTrapMode { get; set; }

        double ImsTrapTime { get; set; }

        IonizationMode IonizationMode { get; set; }

        IonPolarity FrameIonPolarity { get; set; }

        /// <summary>
        /// MinMsBin and MaxMsBin bound the mass bins stored for frames using this method.
        /// </summary>
        int MaxMsBin { get; set; }

        short MaxMsPerFrame { get; set; }

        int MinMsBin { get; set; }

        short NumActuals { get; set; }

        short NumTransients { get; set; }

        double Threshold { get; set; }

        short TfsPeakFmtId { get; set; }

        short TfsProfileFmtId { get; set; }

        MSStorageMode TfsStorageMode { get; set; }

        /// <summary>
        /// Copy of this method, so edits to the copy do not reach the stored method.
        /// </summary>
        IImsFrameMethod Clone();

        /// <summary>
        /// Returns false with a reason in validationMessage, rather than throwing, when fields are
        /// inconsistent.
        /// </summary>
        bool Validate(out string validationMessage);

        /// <summary>
        /// Hidden from COM because generic lists cannot be marshalled; COM clients use
        /// AddFragEnergySegment and ClearFragEnergySegments instead.
        /// </summary>
        [ComVisible(false)] // just to make VBScript work...
        List<IFragEnergySegmentEndPoint> FragEnergySegments { get; set; }
    }
}
