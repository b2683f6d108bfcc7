/*
 * Holds the values of one ion mobility scan record behind the IMsScanBinRecord interface. It
 * stores only the bin positions, base peak, TIC, detector gain, drift bin, frame and scan ids, and
 * the peak and profile access parameters. The rest of the interface answers with fixed sentinel
 * values and ignores writes. A new record starts with every stored value at a not-set sentinel.
 * The copy constructor, which Clone uses, copies the stored values and replaces the access
 * parameter objects with their clones.
 */
using System;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.IMS;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
	/// <summary>
	/// Every interface member except FrameRef is implemented explicitly, so callers reach those
	/// members only through an IMsScanBinRecord reference, not through the class type.
	/// </summary>
	internal class MsScanBinRecord_Ims : IMsScanBinRecord
	{
		public MsScanBinRecord_Ims () 
		{
			// Integer values start at -1 and doubles at NaN to mean not set. The detector gain
			// starts at the enum value 0, and the access parameters start at null, so the record
			// has no peak or profile spectrum until they are assigned.
			m_baseAbund = -1;
			m_baseMsBin = -1;
			m_detectorGain = 0;
			m_driftBin = -1;
			m_firstNzMsBin = -1;
			m_frameId = -1;
			m_lastNzMsBin = -1;
			m_peakParams = null;
			m_profParams = null;
			m_scanId = -1;
			m_tic = Double.NaN;
			m_tfsBaseAbund = Double.NaN;
			m_tfsBaseMz = Double.NaN;
		}
		/// <summary>
		/// Copies every stored value from src, which must not be null. For the peak and profile
		/// access parameters the copy takes the result of Clone instead of the same reference,
		/// while a null in src stays null.
		/// </summary>
		public MsScanBinRecord_Ims(MsScanBinRecord_Ims src)
		{
			m_baseAbund = src.m_baseAbund;
			m_baseMsBin = src.m_baseMsBin;
			m_detectorGain = src.m_detectorGain;
			m_driftBin = src.m_driftBin;
			m_frameId = src.m_frameId;
			m_firstNzMsBin = src.m_firstNzMsBin;
			m_lastNzMsBin = src.m_lastNzMsBin;
			m_peakParams = null;
			if (src.m_peakParams != null)
				m_peakParams = src.m_peakParams.Clone();
			m_profParams = null;
			if (src.m_profParams != null)
				m_profParams = src.m_profParams.Clone();
			m_scanId = src.m_scanId;
			m_tic = src.m_tic;
			m_tfsBaseAbund = src.m_tfsBaseAbund;
			m_tfsBaseMz = src.m_tfsBaseMz;
		}
		
		/// <summary>
		/// The only public property; it links the scan to a frame record, and no other member here
		/// reads it.
		/// </summary>
		public IImsFrameBinRecord FrameRef { get { return m_frameRef; } set { m_frameRef = value; } }
		/// <summary>
		/// Always true, so callers that hold only the interface can tell this record kind apart.
		/// </summary>
		bool IMsScanBinRecord.IsImsRecord { get { return true; } }
		/// <summary>
		/// Goes through the copy constructor, so the clone gets cloned access parameters and not
		/// the source's objects.
		/// </summary>
		IMsScanBinRecord IMsScanBinRecord.Clone() { return new MsScanBinRecord_Ims(this); }

        int IMsScanBinRecord.BaseAbund { get { return m_baseAbund;   } set { m_baseAbund = value; } }
        int IMsScanBinRecord.BaseMsBin { get { return m_baseMsBin;   } set { m_baseMsBin = value; } }
        /// <summary>
        /// BasePeakMz and BasePeakAbundance are doubles kept in the m_tfs fields, separate from the
        /// integer BaseAbund and BaseMsBin. Both pairs start unset (NaN and -1), and neither is
        /// derived from the other.
        /// </summary>
        double IMsScanBinRecord.BasePeakMz { get { return m_tfsBaseMz;   } set { m_tfsBaseMz = value; } }
        double IMsScanBinRecord.BasePeakAbundance { get { return m_tfsBaseAbund;   } set { m_tfsBaseAbund = value; } }
		IonDetectorGain IMsScanBinRecord.DetectorGain { get { return m_detectorGain;   } set { m_detectorGain = value; } }
        short IMsScanBinRecord.DriftBin { get { return m_driftBin;   } set { m_driftBin = value; } }
        int IMsScanBinRecord.FirstNzMsBin { get { return m_firstNzMsBin;   } set { m_firstNzMsBin = value; } }
        short IMsScanBinRecord.FrameId { get { return m_frameId;   } set { m_frameId = value; } }
        /// <summary>
        /// True only for a positive drift bin. The initial -1 and a drift bin of 0 both give false,
        /// while 1 or more gives true. It has no setter and changes only through DriftBin.
        /// </summary>
        bool IMsScanBinRecord.IsFrameSpectrum { get { return m_driftBin > 0;   } }
        int IMsScanBinRecord.LastNzMsBin { get { return m_lastNzMsBin;   } set { m_lastNzMsBin = value; } }
        IMsSpecAccessParams IMsScanBinRecord.PeakParams { get { return m_peakParams;   } set { m_peakParams = value; } }
        IMsSpecAccessParams IMsScanBinRecord.ProfileParams { get { return m_profParams;   } set { m_profParams = value; } }
        int IMsScanBinRecord.ScanId { get { return m_scanId;   } set { m_scanId = value; } }
        double IMsScanBinRecord.Tic { get { return m_tic;   } set { m_tic = value; } }
        /// <summary>
        /// From here to the end of the property list, getters return a fixed not-set value (NaN,
        /// -1, 0, false or the enum cast of int.MinValue) and setters discard the value. Writing
        /// one of these and reading it back returns the sentinel, not what was written.
        /// </summary>
        double IMsScanBinRecord.AbundanceLimit { get { return double.NaN;   } set {  } } 
        long IMsScanBinRecord.ActualsOffset { get { return -1;   } set {  } } 
        double IMsScanBinRecord.AcqTime { get { return double.NaN;   } set {  } } 
        int IMsScanBinRecord.ChargeState { get { return -1;   } set {  } } 
        float IMsScanBinRecord.ChromScaleFactor { get { return 0.0f;   } set {  } } 
        double IMsScanBinRecord.CollisionEnergy { get { return double.NaN;   } set {  } } 
        bool IMsScanBinRecord.CollisionEnergyIsDynamic { get { return false;   } set {  } } 
        float IMsScanBinRecord.CompensationField { get { return 0.0f;   } set {  } } 
        int IMsScanBinRecord.CycleNumber { get { return -1;   } set {  } } 
        int IMsScanBinRecord.DefaultCalibrationId { get { return -1;   } set {  } } 
        double IMsScanBinRecord.DdParentMzOfInterest { get { return double.NaN;   } set {  } } 
        int IMsScanBinRecord.DdScanId1 { get { return -1;   } set {  } } 
        int IMsScanBinRecord.DdScanId2 { get { return -1;   } set {  } } 
        int IMsScanBinRecord.DdScanId3 { get { return -1;   } set {  } } 
        double IMsScanBinRecord.DdScanParamMz { get { return double.NaN;   } set {  } } 
        float IMsScanBinRecord.DispersionField { get { return 0.0f;   } set {  } } 
        int IMsScanBinRecord.DwellTime { get { return -1;   } set {  } } 
        FragmentationMode IMsScanBinRecord.FragmentationMode { get { return (FragmentationMode)int.MinValue;   } set {  } } 
        double IMsScanBinRecord.Fragmentor { get { return double.NaN;   } set {  } } 
        bool IMsScanBinRecord.FragmentorIsDynamic { get { return false;   } set {  } } 
        IonizationMode IMsScanBinRecord.IonizationMode { get { return (IonizationMode)int.MinValue;   } set {  } } 
        IonPolarity IMsScanBinRecord.IonPolarity { get { return (IonPolarity)int.MinValue;   } set {  } } 
        long IMsScanBinRecord.MassCalOffset { get { return -1;   } set {  } } 
        double IMsScanBinRecord.MeasuredMassRangeMax { get { return double.NaN;   } set {  } } 
        double IMsScanBinRecord.MeasuredMassRangeMin { get { return double.NaN;   } set {  } } 
        MSLevel IMsScanBinRecord.MsLevel { get { return (MSLevel)int.MinValue;   } set {  } } 
        MSScanType IMsScanBinRecord.MsScanType { get { return (MSScanType)int.MinValue;   } set {  } } 
        float IMsScanBinRecord.MzIsolationWidth { get { return float.NaN;   } set {  } } 
        double IMsScanBinRecord.MzOfInterest { get { return double.NaN;   } set {  } } 
        int IMsScanBinRecord.NumActualsPerScan { get { return -1;   } set {  } } 
        double IMsScanBinRecord.QuadDetectorGain { get { return double.NaN;   } set {  } } 
        double IMsScanBinRecord.QuadEMV { get { return double.NaN;   } set {  } } 
        int IMsScanBinRecord.ScanMethId { get { return -1;   } set {  } } 
        int IMsScanBinRecord.Status { get { return -1;   } set {  } } 
        double IMsScanBinRecord.Threshold { get { return double.NaN;   } set {  } } 
        int IMsScanBinRecord.TimeSegmentId { get { return -1;   } set {  } } 
        double IMsScanBinRecord.XSamplingPeriod { get { return double.NaN;   } set {  } } 
        long IMsScanBinRecord.XSpecificOffset { get { return -1;   } set {  } } 
        int IMsScanBinRecord.XSpecificByteCount { get { return 0;   } set {  } } 

		#region Private Data
		int m_baseAbund;
		int m_baseMsBin;
		IonDetectorGain m_detectorGain;
		short m_driftBin;
        int m_firstNzMsBin;
        short m_frameId;
        int m_lastNzMsBin;
		IMsSpecAccessParams m_peakParams;
		IMsSpecAccessParams m_profParams;
		int m_scanId;
		/// <summary>
		/// NaN until a caller sets Tic; no total is computed from the bins here.
		/// </summary>
		double m_tic;
		double m_tfsBaseAbund;
		double m_tfsBaseMz;
		/// <summary>
		/// Null until FrameRef is assigned.
		/// </summary>
		IImsFrameBinRecord m_frameRef;
		#endregion
	}
}
