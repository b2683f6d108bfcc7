/*
 * Declares one internal record of the binary frame file: identifiers, cycle and drift-bin bounds,
 * fragmentation, base-peak and TIC values, IMS conditions, isolation settings and offsets into
 * other data. It also links the record to its frame method and to scan records by drift bin.
 */
using System.Collections.Generic;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal interface IImsFrameBinRecord
    {
        #region Properties

        short FrameId { get; set; }

        short FrameMethodId { get; set; }

        short TimeSegmentId { get; set; }

        long ActualsOffset { get; set; }

        short CycleNumber { get; set; }

        short FirstNonzeroDriftBin { get; set; }

        FragmentationClass FragClass { get; set; }

        float FragEnergy { get; set; }

        double FrameBaseAbund { get; set; }

        short FrameBaseDriftBin { get; set; }

        int FrameBaseMsBin { get; set; }

        double FrameScanTime { get; set; }

        double FrameSpecAbundLimit { get; set; }

        double FrameTic { get; set; }

        double ImsField { get; set; }

        double ImsPressure { get; set; }

        double ImsTrapPressure { get; set; }

        double ImsTemperature { get; set; }

        double ImsTrapTime { get; set; }

        double IsolationMz { get; set; }

        double IsolationStartMz { get; set; }

        double IsolationEndMz { get; set; }

        short IsolationZ { get; set; }

        short LastNonzeroDriftBin { get; set; }

        long MassCalOffset { get; set; }

        short NumTransients { get; set; }

        /// <summary>
        /// Object reference to the frame method, kept alongside the numeric FrameMethodId.
        /// </summary>
        IImsFrameMethod FrameMethod { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Attaches one scan record to this frame. The by-bin members below key scan records by
        /// short drift bin.
        /// </summary>
        void AddScanRecordReference(IMsScanBinRecord scanRecord);

        List<short> ScanRecordDriftBinList { get; }

        List<IMsScanBinRecord> ScanRecordsByBin(List<short> driftBinList);

        IMsScanBinRecord ScanRecordByBin(short driftBin);

        IImsFrameBinRecord Clone();
        #endregion Methods
    }
}
