/*
 * Presents a scan record as an IMsScanInfo by forwarding most properties straight to the
 * IMsScanBinRecord passed to the constructor, so every read and write goes to that one shared
 * record object. A few values are computed. Dwell time is read from or written to either the dwell
 * field or the sampling period, depending on a flag on the record. The peak and profile format ids
 * come from the access parameters, and the storage mode is derived from those two ids.
 * Compensation and dispersion fields are fixed at zero and the frame-scan flag is always false,
 * while the members listed as IMS-only throw NotImplementedException with a shared message.
 */
using System;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.IMS;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    /// <summary>
    /// Provides access to single scan data
    /// </summary>
    internal class MsScanInfoArcher : IMsScanInfo
    {
        /// <summary>
        /// The wrapped record, held by reference. Changes made through this wrapper are seen by
        /// other holders of the same record, and the reverse.
        /// </summary>
        private IMsScanBinRecord m_scan;
		/// <summary>
		/// Message passed by every IMS-only member below, all of which throw instead of returning a
		/// value.
		/// </summary>
		static String s_notAnArcherProperty = "This IMsScanInfo field is only supported in IMS data files";

        /// <summary>
        /// There is no null check: a null scan is accepted here, and each forwarded property then
        /// throws NullReferenceException on first access.
        /// </summary>
        public MsScanInfoArcher(IMsScanBinRecord scan)
        {
            m_scan = scan;
        }

		// Base class properties

        double IMsScanInfo.AbundLimit { get { return m_scan.AbundanceLimit;   } set { m_scan.AbundanceLimit = value;} } 
        /// <summary>
        /// Forwarded properties pass the value straight through in both directions, with no
        /// conversion or check. Whatever the record does with a write, including discarding it, is
        /// what the caller sees on the next read.
        /// </summary>
        double IMsScanInfo.AcqTime { get { return m_scan.AcqTime;   } set { m_scan.AcqTime = value;} } 
        long IMsScanInfo.ActualsOffset { get { return m_scan.ActualsOffset;   } set { m_scan.ActualsOffset = value;} } 
        double IMsScanInfo.BasePeakAbund { get { return m_scan.BasePeakAbundance;   } set { m_scan.BasePeakAbundance = value;} } 
        double IMsScanInfo.BasePeakMz { get { return m_scan.BasePeakMz;   } set { m_scan.BasePeakMz = value;} } 
        int IMsScanInfo.ChargeState { get { return m_scan.ChargeState;   } set { m_scan.ChargeState = value;} } 
        float IMsScanInfo.ChromScaleFactor { get { return m_scan.ChromScaleFactor;   } set { m_scan.ChromScaleFactor = value;} } 
        double IMsScanInfo.CollisionEnergy { get { return m_scan.CollisionEnergy;   } set { m_scan.CollisionEnergy = value;} } 
        bool IMsScanInfo.CollisionEnergyIsDynamic { get { return m_scan.CollisionEnergyIsDynamic;   } set { m_scan.CollisionEnergyIsDynamic = value;} } 
        /// <summary>
        /// Fixed at zero and not taken from the record; writes are ignored, and DispersionField
        /// below behaves the same way.
        /// </summary>
        float IMsScanInfo.CompensationField { get { return 0.0f;   } set {  } } 
        int IMsScanInfo.CycleNumber { get { return m_scan.CycleNumber;   } set { m_scan.CycleNumber = value;} } 
        double IMsScanInfo.DdParentMzOfInterest { get { return m_scan.DdParentMzOfInterest;   } set { m_scan.DdParentMzOfInterest = value;} } 
        /// <summary>
        /// The data-dependent scan ids, like ScanId and TimeSegId further down, are read-only
        /// through this interface.
        /// </summary>
        int IMsScanInfo.DdScanID1 { get { return m_scan.DdScanId1;   } } 
        int IMsScanInfo.DdScanID2 { get { return m_scan.DdScanId2;   } } 
        int IMsScanInfo.DdScanID3 { get { return m_scan.DdScanId3;   } } 
        int IMsScanInfo.DefaultMassCalId { get { return m_scan.DefaultCalibrationId;   } set { m_scan.DefaultCalibrationId = value;} } 
        float IMsScanInfo.DispersionField { get { return 0.0f;   } set {  } } 
		int IMsScanInfo.DwellTime 
		{
			get 
			{
				// The cast requires the record to be a MsScanBinRecord_Archer; any other
				// IMsScanBinRecord throws InvalidCastException here. When the flag is set, the
				// dwell value lives in the double sampling period and is rounded to an int with
				// Math.Round, which rounds midpoints to even: 12.4 gives 12, 12.5 gives 12 and
				// 13.5 gives 14.
				if (((MsScanBinRecord_Archer)m_scan).DwellStoredAsXSamplePeriod)
					return (int) Math.Round(m_scan.XSamplingPeriod);
				else
					return m_scan.DwellTime;
			}
			set 
			{ 
				// Writes to the same field the getter reads, chosen by the same flag, so a set
				// followed by a get returns the value written. When the flag is set, this write
				// also changes MsXPeriod, which reads that same sampling period.
				if (((MsScanBinRecord_Archer)m_scan).DwellStoredAsXSamplePeriod)
					m_scan.XSamplingPeriod = value;
				else
					m_scan.DwellTime = value;
			} 
		} 
        double IMsScanInfo.Fragmentor { get { return m_scan.Fragmentor;   } set { m_scan.Fragmentor = value;} } 
        bool IMsScanInfo.FragmentorIsDynamic { get { return m_scan.FragmentorIsDynamic;   } set { m_scan.FragmentorIsDynamic = value;} } 
        FragmentationMode IMsScanInfo.FragMode { get { return m_scan.FragmentationMode;   } set { m_scan.FragmentationMode = value;} } 
        IonizationMode IMsScanInfo.IonizationMode { get { return m_scan.IonizationMode;   } set { m_scan.IonizationMode = value;} } 
        IonPolarity IMsScanInfo.IonPolarity { get { return m_scan.IonPolarity;   } set { m_scan.IonPolarity = value;} } 
        /// <summary>
        /// Always false for this wrapper, whatever the record holds.
        /// </summary>
        bool IMsScanInfo.IsFrameScan { get { return false;   } } 
        long IMsScanInfo.MassCalOffset { get { return m_scan.MassCalOffset;   } set { m_scan.MassCalOffset = value;} } 
        double IMsScanInfo.MeasuredMzMax { get { return m_scan.MeasuredMassRangeMax;   } set { m_scan.MeasuredMassRangeMax = value;} } 
        double IMsScanInfo.MeasuredMzMin { get { return m_scan.MeasuredMassRangeMin;   } set { m_scan.MeasuredMassRangeMin = value;} } 
        MSLevel IMsScanInfo.MsLevel { get { return m_scan.MsLevel;   } set { m_scan.MsLevel = value;} } 
        /// <summary>
        /// Read-only; returns the format id of the peak access parameters, or 0 when the record has
        /// none.
        /// </summary>
        short IMsScanInfo.MsPeakFmtId 
		{ 
			get 
			{
				IMsSpecAccessParams peakParams = m_scan.PeakParams;
				if (peakParams != null)
					return peakParams.SpecFmtId;
				else
					return 0;
			}
		} 
        
		MSScanType IMsScanInfo.MsScanType { get { return m_scan.MsScanType;   } set { m_scan.MsScanType = value;} } 

		/// <summary>
		/// Derived, not stored: only an id above 0 counts as present, so 0 or a negative id counts
		/// as absent. For example, a peak id of 2 with a profile id of 0 gives PeakOnly, both ids
		/// positive gives ProfileAndPeak, and no access parameters at all gives NoBinary.
		/// </summary>
		MSStorageMode IMsScanInfo.MSStorageMode 
		{
			get 
			{
				short peakFmtId = ((IMsScanInfo)this).MsPeakFmtId;
				short profFmtId = ((IMsScanInfo)this).MsProfFmtId;

				if (peakFmtId > 0)
				{
					if (profFmtId > 0) return MSStorageMode.ProfileAndPeak;
					else return MSStorageMode.PeakOnly;
				}
				else
				{
					if (profFmtId > 0) return MSStorageMode.ProfileOnly;
					else return MSStorageMode.NoBinary;
				}
			}
			// The mode can change only by assigning PeakSpectrumAccess or ProfileSpectrumAccess,
			// which change the ids it is computed from.
			set { throw new InvalidOperationException("Can't directly set MSStorageMode for a mass spectrum; set profile and peak spectrum access values instead"); }
		}

        /// <summary>
        /// Read-only; returns the format id of the profile access parameters, or 0 when the record
        /// has none.
        /// </summary>
        short IMsScanInfo.MsProfFmtId 
		{ 
			get 
			{
				IMsSpecAccessParams profileParams = m_scan.ProfileParams;
				if (profileParams != null)
					return profileParams.SpecFmtId;
				else
					return 0;
			}
		} 
        /// <summary>
        /// Shares the record's sampling period with DwellTime whenever the record stores dwell
        /// there.
        /// </summary>
        double IMsScanInfo.MsXPeriod { get { return m_scan.XSamplingPeriod;   } set { m_scan.XSamplingPeriod = value;} } 
        float IMsScanInfo.MzIsolationWidth { get { return m_scan.MzIsolationWidth;   } set { m_scan.MzIsolationWidth = value;} } 
        double IMsScanInfo.MzOfInterest { get { return m_scan.MzOfInterest;   } set { m_scan.MzOfInterest = value;} } 
        int IMsScanInfo.NumActuals { get { return m_scan.NumActualsPerScan;   } set { m_scan.NumActualsPerScan = value;} } 
        int IMsScanInfo.ScanId { get { return m_scan.ScanId;   } } 
        int IMsScanInfo.Status { get { return m_scan.Status;   } set { m_scan.Status = value;} } 
        double IMsScanInfo.Threshold { get { return m_scan.Threshold;   } set { m_scan.Threshold = value;} } 
        double IMsScanInfo.Tic { get { return m_scan.Tic;   } set { m_scan.Tic = value;} } 
        int IMsScanInfo.TimeSegId { get { return m_scan.TimeSegmentId;   }} 
        int IMsScanInfo.XSpecificByteCount { get { return m_scan.XSpecificByteCount;   } set { m_scan.XSpecificByteCount = value;} } 
        long IMsScanInfo.XSpecificOffset { get { return m_scan.XSpecificOffset;   } set { m_scan.XSpecificOffset = value;} } 
        /// <summary>
        /// Assigning null here makes MsPeakFmtId return 0, which drops the peak part of
        /// MSStorageMode. ProfileSpectrumAccess on the next line does the same for the profile
        /// part.
        /// </summary>
        IMsSpecAccessParams IMsScanInfo.PeakSpectrumAccess { get { return m_scan.PeakParams;   } set { m_scan.PeakParams = value;} }
		IMsSpecAccessParams IMsScanInfo.ProfileSpectrumAccess { get { return m_scan.ProfileParams;   } set { m_scan.ProfileParams = value;} } 

		// IMS-only properties
        int IMsScanInfo.BaseMsAbund { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        /// <summary>
        /// These IMS-only members, including BaseMsAbund just above, throw NotImplementedException
        /// with the shared message on both get and set. They do so even where the record itself
        /// stores a matching value, such as BaseMsBin, DriftBin, FirstNzMsBin or DetectorGain.
        /// </summary>
        int IMsScanInfo.BaseMsBin { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        IonDetectorGain IMsScanInfo.DetectorGain { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);  } } 
        double IMsScanInfo.DetectorGainDeltaTo { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        TofMsProcessingMode IMsScanInfo.DetectorGainMode { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        double IMsScanInfo.DetectorGainRatio { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        short IMsScanInfo.DriftBin { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        double IMsScanInfo.DriftField { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        String IMsScanInfo.DriftGas { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        double IMsScanInfo.DriftPressure { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);  } } 
        double IMsScanInfo.TrapPressure { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);  } } 
        double IMsScanInfo.DriftTemperature { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        short IMsScanInfo.FirstNzDriftBin { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);  } } 
        int IMsScanInfo.FirstNzMsBin { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        Agilent.MassSpectrometry.MIDAC.FragmentationClass IMsScanInfo.FragClass { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        float IMsScanInfo.FragEnergy { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        Agilent.MassSpectrometry.MIDAC.FragmentationOpMode IMsScanInfo.FragOpMode { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        double IMsScanInfo.FrameBaseAbund { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        short IMsScanInfo.FrameBaseDriftBin { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        int IMsScanInfo.FrameBaseMsBin { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        double IMsScanInfo.FrameDtPeriod { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        double IMsScanInfo.FrameTic { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        ImsGateMode IMsScanInfo.ImsGateMode { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        ImsMuxProcessing IMsScanInfo.ImsMuxProcessing { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        ImsTrapMode IMsScanInfo.ImsTrapMode { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        double IMsScanInfo.ImsTrapTime { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        short IMsScanInfo.LastNzDriftBin { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);  } } 
        int IMsScanInfo.LastNzMsBin { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        int IMsScanInfo.MaxMsBin { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        short IMsScanInfo.MaxNonTfsMsPerFrame { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        int IMsScanInfo.MinMsBin { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
        int IMsScanInfo.NumTransients { get { throw new NotImplementedException(s_notAnArcherProperty);   } set { throw new NotImplementedException(s_notAnArcherProperty);   } } 
    }
}
