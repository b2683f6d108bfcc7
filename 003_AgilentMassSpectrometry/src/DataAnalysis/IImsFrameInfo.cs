using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Frame-level information for a set of frames, tied back to its file info.
    /// </summary>
    public interface IImsFrameInfo : IMidacFrameInfo
    {
        IImsFrameInfo Clone();
        IImsFileInfo FileInfo { get; }

        int TotalFrameCount { get; }
        /// <summary>
        /// Number of frames of the given fragmentation class, while TotalFrameCount covers every
        /// class.
        /// </summary>
        int FrameCount(FragmentationClass fragClass);
        double FrameSpecAbundanceLimit { get; }
        // FileUnitConverter is typically the same as FileInfo.FileUnitConverter, except where RFD is TOF...
        // The OR-dimension spectra units reflect the detectinon mode rather than the data correction...
        IImsUnitConverter FrameUnitConverter { get; }
        IonizationMode IonizationMode { get; }
        IonPolarity IonPolarity { get; }
        string MuxSequence { get; }
        IExtractDetailsMsSpec SpectrumDetails { get; }
        double TofBinWidth { get; }
        ITofCal TofCalibration { get; }
        ITofCal TofIrmCalibration { get; }
        ITofCal TofUserCalibration { get; }
        /// <summary>
        /// Works out collision energy for the frames described here.
        /// </summary>
        IFrameCECalculator CECalculator { get; }

    }
}
