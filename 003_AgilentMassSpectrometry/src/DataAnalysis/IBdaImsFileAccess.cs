using System.Collections.Generic;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// 490-93199
    /// Proxies facility for IMS data file services
    /// </summary>
    public interface IBdaImsFileAccess
    {
        /// <summary>
        /// Opens and loads the specified IMS data file for subsequent data access.
        /// </summary>
        /// <param name="dataFilePath">The full path and name of the data file to be opened</param>
        void OpenFile(string dataFilePath);
        /// <summary>
        /// Clears extraneous data as well as all fixed provisioning.
        /// </summary>
        void Close();
        /// <summary>
        /// File info is available only after OpenFile has succeeded.
        /// </summary>
        IImsFileInfo FileInfo { get; }

        /// <summary>
        /// returns ordered list of cycle members of the input framelist
        /// </summary>
        List<int> ExpandedFrameNumberList(List<int> frameNumbers, bool completeCycle);
        /// <summary>
        /// With completeCycle true, the frame range grows to take in every member of any cycle it
        /// touches.
        /// </summary>
        IIntRange ExpandedFrameNumberRange(IDoubleRange acqTimeRange, bool completeCycle);
        /// <summary>
        /// <para>Returns the list of frames (ordered by increasing frame number)</para>
        /// <para>within the input frame numbers range</para>
        /// <para>that meet the input specification filters.</para>
        /// </summary>
        List<int> QualifiedFrameNumbers(IIntRange frameNumRange, IMidacMsFilters specFilters);

        /// <summary>
        /// <para>Gets the cycle structure for the frames within the input frame index range, that</para>
        /// <para>meet the input specification filters.</para>
        /// </summary>
        List<IImsFrameCycleInfo> FrameCycleInfo(IIntRange frameNumRange, IMidacMsFilters specFilters, out int frameCount);

        /// <summary>
        /// Entry point for slicing the four-dimensional data down to 3D and 2D views.
        /// </summary>
        IIms4DSlice FourDSlice { get; }

        /// <summary>
        /// Frames may be given by acquisition time range or by number; both forms take an abundance
        /// measure and a cycle-completion flag.
        /// </summary>
        IImsFrameInfo FrameInfo(IDoubleRange acqTimeRange, AbundanceMeasure abundMeasure, bool completeCycle);
        IImsFrameInfo FrameInfo(List<int> frameNumberList, AbundanceMeasure abundMeasure, bool completeCycle);
        /// <summary>
        /// Frame numbers arrive as an array here, whereas the frame info overloads take a list.
        /// </summary>
        IExtractDetailsMsSpec TfsSpecDetails(int[] frameNumberArray, AbundanceMeasure abundMeasure);

        /// <summary>
        /// sibling input DriftTime or Ccs should have been pre-converted into range of bins by caller
        /// </summary>
        void FillExtractDetails(int[] frameNumArray, int minDriftIdx, int maxDriftIdx, IImsUnitConverter converter,
                                AbundanceMeasure driftAbundCombine, AbundanceMeasure frameAbundCombine, ref IMidacMsDetails details);
    }
}
