namespace Agilent.MassSpectrometry.DataAnalysis
{
    // This defines the bdaImsFrames.Frames file data, which contains multiple frame records
    internal interface IImsFrameBinDataPrivate : IImsFrameBinData
    {
        /// <summary>
        /// Header kept separate from the public contract so that only internal readers and writers
        /// can replace it.
        /// </summary>
        IImsFrameBinHeader FrameBinFileHeader { get; set; }
    }
}
