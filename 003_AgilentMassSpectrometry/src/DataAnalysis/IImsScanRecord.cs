namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Read-only view of one drift-bin scan inside a frame.
    /// </summary>
    public interface IImsScanRecord
    {
        IImsScanRecord Clone();
        int ScanId { get; }
        short FrameID { get; }
        int BaseAbund { get; }
        int BaseMsBin { get; }
        IonDetectorGain DetectorGain { get; }
        short DriftBin { get; }
        int FirstNzMsBin { get; }
        int LastNzMsBin { get; }
        IMsSpecAccessParams PeakParams { get; }
        IMsSpecAccessParams ProfileParams { get; }
        double Tic { get; }
        // For Till: TfsBaseAbund is the maximum value in the profile spectrum. We don't store the base peak in TIll mode.
        double TfsBaseAbund { get; }
        // For Till: TfsBaseMz is the m/z location of TfsBaseAbund. Same as for BasePeak in non-Ims mode.
        double TfsBaseMz { get; }
        /// <summary>
        /// The frame that owns this scan.
        /// </summary>
        IImsFrameRecord Frame { get; }
    }
}
