/*
 * Declares the public, COM-visible frame record. It has the same per-frame fields as the internal
 * binary record, with scan records typed as the public scan record interface. Generic List members
 * are hidden from COM, and integer ComDummy properties are visible to script callers in their
 * place.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Declared as a dual interface, so COM clients can bind through both IDispatch and the vtable.
    /// The fixed GUID identifies the interface to COM and must stay stable for existing clients.
    /// </summary>
    [ComVisible(true)]
	[Guid("93870E7A-5E1E-4178-8088-C2B3DC4FAA59")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IImsFrameRecord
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

        IImsFrameMethod FrameMethod { get; set; }

        #endregion Properties

        #region Methods

        void AddScanRecordReference(IImsScanRecord scanRecord);

        /// <summary>
        /// Generic List types cannot be exposed to COM, so this is hidden there.
        /// ComDummy_ScanRecordDriftBinList is the int member COM clients can see.
        /// </summary>
        [ComVisible(false)] // just to make VBScript work...
        List<short> ScanRecordDriftBinList { get; }
        // the following are suitable for VBSCript call...
        int ComDummy_ScanRecordDriftBinList { get; }
        [ComVisible(false)] // just to make VBScript work...
        List<IImsScanRecord> ScanRecordsByBin(List<short> driftBinList);
        int ComDummy_ScanRecordsByBin { get; }
        IImsScanRecord ScanRecordByBin(short driftBin);

        IImsFrameRecord Clone();

        #endregion Methods
    }
}
