using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Agilent.MassSpectrometry.MIDAC;


namespace Agilent.MassSpectrometry.DataAnalysis
{
	/// <summary>
	/// The ImsFrameMethod class holds the frame method parameters together in
	///	one object.
	/// </summary>
	[ComVisible (true)]
	[ClassInterface (ClassInterfaceType.None)]
	[Guid ("A2EE3688-0BD9-4358-A775-C62E415B6775")]
	public class ImsFrameMethod : IImsFrameMethod
	{
		/// <summary>
		/// Init sets 0 here as the "not set" value; Validate rejects anything below 1.
		/// </summary>
		private Int16		m_frameMethId;			// non-zero positive number
		private Int16		m_defMassCalId;			// non-zero positive number
		private double		m_detectorGainDeltaTo;
		private TofMsProcessingMode m_detectorGainMode;
		private double		m_detectorGainRatio;
		private float		m_fragEnergy;
		private FragEnergyMode	m_fragEnergyMode;
		private List<IFragEnergySegmentEndPoint> m_fragEnergyEndpoints;
		private FragmentationOpMode	m_fragOpMode;
		/// <summary>
		/// Validate accepts only values above 0 and up to 10; NaN means unset.
		/// </summary>
		private double		m_frameDtPeriod;		// units of ms
		/// <summary>
		/// Validate accepts only values from 0.09 to 1.01 inclusive; NaN means unset.
		/// </summary>
		private double		m_frameMsXPeriod;		// units of ns
		private double		m_frameSpecAbundLimit;
		private Int16		m_frameSpecFmtId;		// non-zero positive number
		private ImsFrameType	m_frameType;			// enumerated value
		private double		m_imsField;		
		private string		m_imsGas;
		private ImsGateMode	m_imsGateMode;			// enumerated value
		private double		m_imsGateTime;
		private ImsMuxProcessing m_imsMuxProcessing;		// enumerated value
		private string		m_imsMuxSequence;
		private ImsTrapMode	m_imsTrapMode;			// enumerated value
		private double		m_imsTrapTime;
		private IonizationMode	m_ionizationMode;		// enumerated value
		private IonPolarity	m_ionPolarity;			// enum:  Pos or Neg
		/// <summary>
		/// The MS bin fields start at -1 as "not set"; Validate needs both to be 0 or more with max
		/// above min.
		/// </summary>
		private int		m_maxMsBin;
		private Int16		m_maxMsPerFrame;
		private int		m_minMsBin;
		private Int16		m_numActuals;
		private Int16		m_numTransients;
		private double		m_threshold;
		private Int16		m_tfsPeakFmtId;
		private Int16		m_tfsProfileFmtId;
		/// <summary>
		/// NoStore is the unset value and is rejected by Validate.
		/// </summary>
		private MSStorageMode	m_tfsStorageMode;		// enumerated value

	    /// <summary>
	    ///     Default constructor for class IMSFrameMethod
	    /// </summary>
	    public ImsFrameMethod ()
	    {
			// Init fills every field with its "unset" sentinel (0, -1, NaN, None, Unknown or
			// Unspecified), which Validate then treats as missing.
			Init ();
	    }

	
		/// <summary>
		///  Constructor to create IMSFrameMethod 
		/// </summary>
		/// <param name="src">IImsFrameMethod</param>
	    public ImsFrameMethod (ImsFrameMethod src)
	    {
			// Init is not called here because CopyFrom assigns every field itself. A null src
			// throws on its first field read.
			CopyFrom (src);
	    }

		#region Public properties

		/// <summary>
		/// Number corresponding to the frames defintion
		/// </summary>
		Int16 IImsFrameMethod.FrameMethId
		{
			get { return m_frameMethId; }
			set { m_frameMethId = value; }
		}

		
		/// <summary>
		/// Initialization of Mass Calibration
		/// </summary>
		Int16 IImsFrameMethod.DefMassCalId
		{
			get { return m_defMassCalId; }
			set { m_defMassCalId = value; }
		}


		/// <summary>
		/// positive number assign to the detector in setting
		/// </summary>
		double IImsFrameMethod.DetectorGainDeltaTo
		{
			get { return m_detectorGainDeltaTo; }
			set { m_detectorGainDeltaTo = value; }
		}
		
		
		/// <summary>
		///  Configured gain for each profile scan mode.
		/// </summary>
		TofMsProcessingMode IImsFrameMethod.DetectorGainMode
		{
			get { return m_detectorGainMode; }
			set { m_detectorGainMode = value; }
		}
		

		/// <summary>
		///  Assigns the proportionality to which the scans in DualGain-TDC experiments will be divided.
		/// </summary>
		double IImsFrameMethod.DetectorGainRatio
		{
			get { return m_detectorGainRatio; }
			set { m_detectorGainRatio = value; }
		}

		/// <summary>
		/// fragmentation energy in volts
		/// </summary>
		float IImsFrameMethod.FragEnergy
		{
			get { return m_fragEnergy; }
			set { m_fragEnergy = value; }
		}
		

		/// <summary>
		///  Mode which defines whether or not fragmentation energy 
		///  is placed into cell and features the user wish to use.
		/// </summary>
		FragEnergyMode IImsFrameMethod.FragEnergyMode
		{
			get { return m_fragEnergyMode; }
			set { m_fragEnergyMode = value; }
		}

		/// <summary>
		///   Clears fragmentation Ramp setpoints
		/// </summary>
		void IImsFrameMethod.ClearFragEnergySegments ()
		{
			// The list is dropped rather than emptied, so a list handed out earlier by
			// FragEnergySegments keeps its items. The next AddFragEnergySegment starts a new list.
			m_fragEnergyEndpoints = null;
		}


		/// <summary>
		///  Adds a fragmentation energy ramp segment.
		/// </summary>
		/// <param name="driftBin">
		///  Final drift bin inclusive in the next setpoint. 
		///  The last one will be the last bin detection time. 
		///  Time quantization is 550 ms.
		/// </param>
		/// <param name="fragEnergy">
		///  Fragmentation energy in volts to be applied at this drift bin.
		/// </param>
		void IImsFrameMethod.AddFragEnergySegment (int driftBin, float fragEnergy)
		{
			// The list is created on first use, because Init and ClearFragEnergySegments leave it
			// null.
			if (m_fragEnergyEndpoints == null) {
				m_fragEnergyEndpoints = new List<IFragEnergySegmentEndPoint> ();
			}
			IFragEnergySegmentEndPoint ep = new FragEnergySegmentEndPoint ();
			ep.DriftBin = driftBin;
			ep.FragmentationEnergy = fragEnergy;
			// Endpoints are kept in the order added, with no sorting or duplicate check on
			// driftBin.
			m_fragEnergyEndpoints.Add (ep);
		}


		/// <summary>
		///  Gets the Fragmentation ramp segment definition list.
		/// </summary>
		List<IFragEnergySegmentEndPoint> IImsFrameMethod.FragEnergySegments
		{
		    // The live list is returned and the setter stores the caller's list as is, so changes
		    // made through either reference show up in this object. This can be null.
		    get { return m_fragEnergyEndpoints; }
		    set { m_fragEnergyEndpoints = value; }
		}

		/// <summary>
		///  IMS fragmentation mode.  If set to None, no fragmentation 
		///  will occur during IMS experiments.
		/// </summary>
		FragmentationOpMode IImsFrameMethod.FragOpMode
		{
			get { return m_fragOpMode; }
			set { m_fragOpMode = value; }
		}

		/// <summary>
		///  The time from one frame's start to the next frame's start.  
		///  The real value is truncated to a power of 2 in nanoseconds.
		/// </summary>
		double IImsFrameMethod.FrameDtPeriod
		{
			get { return m_frameDtPeriod; }
			set { m_frameDtPeriod = value; }
		}


		/// <summary>
		/// 
		///  The time each mass spectrum (for a given drift bin) is collected 
		///  for. Ion arrival times are rounded down to the nearest increment 
		///  of this value. The real value is truncated to a power of two in
		///  nanoseconds.
		///  
		///  (Note that network packet payload size truncates this time quanta!)
		/// </summary>
		double IImsFrameMethod.FrameMsXPeriod
		{
			get { return m_frameMsXPeriod; }
			set { m_frameMsXPeriod = value; }
		}

		/// <summary>
		///  Ions arriving after this abundance in a given frame's drift bin are 
		///  ignored.				
		/// </summary>
		double IImsFrameMethod.FrameSpecAbundLimit
		{
			get { return m_frameSpecAbundLimit; }
			set { m_frameSpecAbundLimit = value; }
		}

		/// <summary>
		///  Number which corresponds to the sum spectrum peak/profile format
		///  in method xml.
		/// </summary>
		Int16 IImsFrameMethod.FrameSpecFmtId
		{
			get { return m_frameSpecFmtId; }
			set { m_frameSpecFmtId = value; }
		}

		/// <summary>
		///  Multiplexed? demux? or normal frames?
		/// </summary>
		ImsFrameType IImsFrameMethod.FrameType
		{
			get { return m_frameType; }
			set { m_frameType = value; }
		}

		/// <summary>
		///  IMS drift field in column in volts per centimeter.
		/// </summary>
		double IImsFrameMethod.ImsField
		{
			get { return m_imsField; }
			set { m_imsField = value; }
		}

		/// <summary>
		///  Target gas to use in IMS cell.
		/// </summary>
		string IImsFrameMethod.ImsGas
		{
			get { return m_imsGas; }
			set { m_imsGas = value; }
		}

		/// <summary>
		///  Mode to operate IMS gates for this experiment.  
		/// </summary>
		ImsGateMode IImsFrameMethod.ImsGateMode
		{
			get { return m_imsGateMode; }
			set { m_imsGateMode = value; }
		}

		/// <summary>
		///  IMS gate open time in microseconds. This value is truncated to a 
		///  power of two multiple of (1/10MSPS).
		/// </summary>
		double IImsFrameMethod.ImsGateOpenTime
		{
			get { return m_imsGateTime; }
			set { m_imsGateTime = value; }
		}

		/// <summary>
		/// IMS MUX data processing mode.
		///  Specifies the de-multiplexing data processing mode. See the 
		///  ImsMuxProcessingMode enumeration for additional information.
		/// </summary>
		ImsMuxProcessing IImsFrameMethod.ImsMuxProcessing
		{
			get { return m_imsMuxProcessing; }
			set { m_imsMuxProcessing = value; }
		}

		/// <summary>
		///  The IMS MUX gate pulse sequence.
		///  
		///  The multiplex sequence is limited to 2047 identical characters to
		///  meet 32k in trapping and gate summation modes and the literature 
		///  specifications of using Hadamard Transforms on 2K spaced numbers.
		///  In multitrapping and summation mode, Up to 32 2047 bit long 
		///  sequences are supported by the TOF electronic hardware. 
		///  
		///  Multiplex sequence is based on the thesis 
		///  "Super-Accumulation Ion Mobility". 
		///  
		///  6 row  Hamadard 63 : 1110111100011010011111001011011101000110101100100001000000111110
		///  7 row  Hamadard 127: 11101111110001111010100100001101110011010111001010110111101101001000101100111100100110000000111100000101000000111110001111100
		///  8 row  Hamadard 253: 1110111111100011111010101000011101111100110101100101110111101000100011010110111100100111010110110100001000100000000111110001001110000001110010111100011000000
		///  9 row  Hamadard 511: 11101111111110001111010101101000011111100110111110110100001110111011010111001010000101111101010111101101110011011101000101110110010001011011000011111100011111000110110000100010010100100100101010010000011110001001101111000001001000101101010111000000101110010100000010111010011110010010101100101101011001101110101110000001110100110011101100110101001001100001010000101011100000100101000110110010110100100000111010000011100110011011011101001001009010001011
		///  11 row Hamadard 2047: 111111111111111000000000000000011101101000111001110010101010011101011010000010101001111101001111011101110110110011100011011000111100100110101110011110001100110100011000101011110110010101011000100010010100011010110011011111111111110000000001111100100100100110111011111001000100001110100011100000010110110000000011001011110011110101101101100011101001100001111110001100011010111000010000011110111111011101000011001100011011001000010101000100100100010111110010011100101011001110000000110101010010111110001100101111001101001100101010000001010000100010101010000011111101101100100010001011001001100100001000011000010010000111111000010011001010111110100100101000011110100101000000000101110111111010100011110101100111001110111010011100011000110110101101000101101110010001100000010010111001101010010111010110111010100000011110111001000001011000000001
		/// </summary>
		string IImsFrameMethod.ImsMuxSequence
		{
			get { return m_imsMuxSequence; }
			set { m_imsMuxSequence = value; }
		}

		/// <summary>
		///  Trap usage in IMS.
		///  Specifies the trap usage mode. See the TrapMode enumeration for 
		///  additional information.
		/// </summary>
		ImsTrapMode IImsFrameMethod.ImsTrapMode
		{
			get { return m_imsTrapMode; }
			set { m_imsTrapMode = value; }
		}

		/// <summary>
		/// IMS trap accumulation time in microseconds.
		/// </summary>
		double IImsFrameMethod.ImsTrapTime
		{
			get { return m_imsTrapTime; }
			set { m_imsTrapTime = value; }
		}

	   /// <summary>
	   ///  Ionization (data source) mode to operate in during IMS.
	   /// </summary>
		IonizationMode IImsFrameMethod.IonizationMode
		{
			get { return m_ionizationMode; }
			set { m_ionizationMode = value; }
		}

		/// <summary>
		/// Ion polarity.
		/// </summary>
		IonPolarity IImsFrameMethod.FrameIonPolarity
		{
			get { return m_ionPolarity; }
			set { m_ionPolarity = value; }
		}

		/// <summary>
		/// Number of TOF bins in time domain for each mass spectrum
		/// </summary>
		int IImsFrameMethod.MaxMsBin
		{
			get { return m_maxMsBin; }
			set { m_maxMsBin = value; }
		}

		/// <summary>
		///  Max number of mass spectra per frame
		/// </summary>
		Int16 IImsFrameMethod.MaxMsPerFrame
		{
			get { return m_maxMsPerFrame; }
			set { m_maxMsPerFrame = value; }
		}

		/// <summary>
		/// TOF bin number in the time domain, ensure less then MaxMsBin
		/// </summary>
		int IImsFrameMethod.MinMsBin
		{
			get { return m_minMsBin; }
			set { m_minMsBin = value; }
		}

		/// <summary>
		/// Average number of ion events per bin per TOF push
		/// </summary>
		Int16 IImsFrameMethod.NumActuals
		{
			get { return m_numActuals; }
			set { m_numActuals = value; }
		}

		/// <summary>
		///  How many of these frames does one want to acquire before 
		///  combining all the data together.
		/// </summary>
		Int16 IImsFrameMethod.NumTransients
		{
			get { return m_numTransients; }
			set { m_numTransients = value; }
		}
		
		/// <summary>
		///  Mass spectral differencing threshold.
		/// </summary>
		double IImsFrameMethod.Threshold
		{
			get { return m_threshold; }
			set { m_threshold = value; }
		}

		/// <summary>
		///  Number corresponding to the profile spectra, retrieve from
		///  method xml
		/// </summary>
		Int16 IImsFrameMethod.TfsPeakFmtId
		{
			get { return m_tfsPeakFmtId; }
			set { m_tfsPeakFmtId = value; }
		}

		/// <summary>
		///  Number corresponding to the profile spectra format, retrieve 
		///  from method xml.
		/// </summary>
		Int16 IImsFrameMethod.TfsProfileFmtId
		{
			get { return m_tfsProfileFmtId; }
			set { m_tfsProfileFmtId = value; }
		}
		
		/// <summary>
		///  Mass spectral storage mode.
		/// </summary>
		MSStorageMode IImsFrameMethod.TfsStorageMode
		{
			get { return m_tfsStorageMode; }
			set { m_tfsStorageMode = value; }
		}

		#endregion Public properties

		#region Public methods

		/// <summary>
		///    Create a new IS_FrameMethod from this one
		/// </summary>
		IImsFrameMethod IImsFrameMethod.Clone ()
		{
			// The clone goes through CopyFrom and gets its own copies of the ramp endpoints.
			return new ImsFrameMethod (this);
		}

		
		/// <summary>
		/// check for valid ranges and combinations of frame method fields;
		///   general meaning is that if a value is absent, its previous default
		///   value holds
		///		
		/// Returns true if is valid else false.
		/// </summary>
		bool IImsFrameMethod.Validate (out string validationMessage)
		{
			// Checks run in a fixed order and stop at the first failure, so the message names only
			// that one problem. On success the message stays empty.
			validationMessage = string.Empty;

			// Both ids start at 0 in Init, so an object that was never filled in fails here first.
			if (m_frameMethId < 1) {
				validationMessage = "FrameMethId must be > 0";
				return false;
			}
			
			if (m_defMassCalId < 1) {
				validationMessage = "DefMassCalId must be > 0";
				return false;
			}

			// Check for Detector Gain Settings
			if (m_detectorGainMode == TofMsProcessingMode.Unknown) {
				validationMessage = "DetectorGainMode must be specified";
				return false;
			}

			// The gain mode is treated as a set of flags, so any mode carrying either the HiLow or
			// the DualGain bit needs both the delta and the ratio. For example, a combined value
			// with only the DualGain bit set still needs both.
			bool needsGainDeltaAndRatio = (((int)m_detectorGainMode & (int)TofMsProcessingMode.HiLow) > 0) ||
				(((int)m_detectorGainMode & (int)TofMsProcessingMode.DualGain) > 0);
			if (needsGainDeltaAndRatio) {
				// Only NaN counts as missing here; no range is enforced on either value.
				if (double.IsNaN (m_detectorGainDeltaTo) || double.IsNaN (m_detectorGainRatio)) {
					validationMessage = "Detector delta To and gain must be specified for HiLow or DualGain modes";
					return false;
				}
			}
			
			// Check FragOpMode
			if (m_fragOpMode == FragmentationOpMode.Unknown) {
				validationMessage = "FragOpMode must be specified";
				return false;
			}

			// With FragOpMode None the energy mode, energy and ramp are not checked at all.
			if (m_fragOpMode != FragmentationOpMode.None) {
				if (m_fragEnergyMode == FragEnergyMode.Unspecified) {
					validationMessage = "FragEnergyMode must be specified unless FragOpMode is None";
					return false;
				}

				// In Fixed mode the ramp list is ignored, and in MultiSegment mode the single
				// energy may stay NaN.
				if (m_fragEnergyMode == FragEnergyMode.Fixed && float.IsNaN (m_fragEnergy)) {
					validationMessage = "FragEnergy must be specified for Fixed FragEnergyMode";
					return false;
				}

				if (m_fragEnergyMode == FragEnergyMode.MultiSegment) {
					// A ramp needs at least two endpoints; one point alone fails the same way as
					// no list.
					if ((m_fragEnergyEndpoints == null) || (m_fragEnergyEndpoints.Count < 2)) {
						validationMessage = "Fragmentation ramp segments must be specified for MultiSegment FragEnergyMode";
						return false;
					}
				}
			}
			
			// Check frame periods and other settings
			if (double.IsNaN (m_frameDtPeriod) || m_frameDtPeriod <= 0.0000 || m_frameDtPeriod > 10.0) {
				validationMessage = "FrameScanPeriod must be specified and reasonable (between 0.000 and 10 milliseconds)";
				return false;
			}

			// The bounds are inclusive, so 0.09 and 1.01 both pass.
			if (double.IsNaN (m_frameMsXPeriod) || m_frameMsXPeriod < 0.09 || m_frameMsXPeriod > 1.01) {
				validationMessage = "Scan x period must be specified (in nanoseconds)";
				return false;
			}

			if (double.IsNaN (m_frameSpecAbundLimit) || m_frameSpecAbundLimit < 0.0) {
				validationMessage = "Abundance limit must be specified and >= 0.0";
				return false;
			}

			if (m_frameSpecFmtId < 1) {
				validationMessage = "SpecFormatId must be > 0";
				return false;
			}
			
			// Check FrameType
			if (m_frameType == ImsFrameType.None) {
				validationMessage = "FrameType must be specified";
				return false;
			}
			
			// Check IMS Gate settings
			if (m_imsGateMode == ImsGateMode.None) {
				validationMessage = "ImsGateMode must be specified";
				return false;
			}
			
			// The gate time is required for every gate mode that gets past the previous check, not
			// only the two named in the message. Its value is not range checked.
			if (double.IsNaN (m_imsGateTime)) {
				validationMessage = "ImsGateTime is required for ImsGateMode == (SingleGate || MuxGate)";
				return false;
			}

			// This combination check depends on the gate mode check above having passed.
			if ((m_imsGateMode == ImsGateMode.MuxGate) && (m_imsMuxProcessing == ImsMuxProcessing.None)) {
				validationMessage = "ImsMuxProcessing is required for ImsGateMode == MuxGate";
				return false;
			}

			// Both a null sequence and one made only of white space fail. Init's empty string
			// fails too.
			if ((m_imsMuxProcessing == ImsMuxProcessing.PostRun) && string.IsNullOrWhiteSpace (m_imsMuxSequence)) {
				validationMessage = "ImsMuxSequence is required for ImsMuxProcessing == PostRun";
				return false;
			}

			if (m_imsTrapMode == ImsTrapMode.None) {
				validationMessage = "ImsTrapMode is required";
				return false;
			}
			
			// Ionization settings
			if (m_ionizationMode == IonizationMode.None) {
				validationMessage = "Ionization mode must be specified";
				return false;
			}
			
			if (m_ionPolarity == IonPolarity.Unknown) {
				validationMessage = "Ion polarity must be specified";
				return false;
			}
			
			// With the Init defaults of -1 for both bins, this check fails before the sign check
			// below, so unset bins report this message.
			if (m_maxMsBin <= m_minMsBin) {
				validationMessage = "FrameBinMin must be less than FrameBinMax";
				return false;
			}
			
			if (m_maxMsPerFrame < 1) {
				validationMessage = "MaxMsPerFrame must be specified and > 0";
				return false;
			}
			
			// Reached only when max > min, so a negative max here means min is negative as well.
			if (m_minMsBin < 0 || m_maxMsBin < 0) {
				validationMessage = "FrameBinMin and FrameBinMax must both be specified";
				return false;
			}
			
			if (m_numTransients < 1) {
				validationMessage = "Number of frame transients must be specified and > 0";
				return false;
			}

			// Check storage modes
			if (m_tfsStorageMode == MSStorageMode.NoStore) {
				validationMessage = "TfsStorageMode is not specified";
				return false;
			}
			
			// Some setting for format should be specified for peak storage mode, and both mode
			if (((m_tfsStorageMode == MSStorageMode.PeakStore) || (m_tfsStorageMode == MSStorageMode.DualStore))) {
				if (m_tfsPeakFmtId < 1) {
					validationMessage = "TfsPeakFmtId is not specified, but peak spectra are to be stored.";
					return false;
				}
			}
			
			// Some setting for format should be specified for profile storage mode, and both mode
			if (((m_tfsStorageMode == MSStorageMode.ProfileStore) || (m_tfsStorageMode == MSStorageMode.DualStore))) {
				if (m_tfsProfileFmtId < 1) {
					validationMessage = "TfsProfileFmtId is not specified, but profile spectra are to be stored.";
					return false;
				}
			}

			// NumActuals, Threshold, ImsField, ImsGas and ImsTrapTime are not checked, so NaN or
			// null there still passes.
			return true;
		}
		#endregion Public methods

		#region Private methods

		/// <summary>
		///  Call this method to initialize most the members.
		/// </summary>
		private void Init ()
		{
			m_frameMethId			= 0;
			m_defMassCalId			= 0;
			m_detectorGainDeltaTo	= double.NaN;
			m_detectorGainMode		= TofMsProcessingMode.Unknown;
			m_detectorGainRatio		= double.NaN;
			m_fragEnergy			= float.NaN;
			m_fragOpMode			= FragmentationOpMode.Unknown;
			m_fragEnergyMode		= FragEnergyMode.Unspecified;
			m_fragEnergyEndpoints	= null;
			m_frameDtPeriod			= double.NaN;
			m_frameMsXPeriod		= double.NaN;
			m_frameSpecAbundLimit	= double.NaN;
			m_frameSpecFmtId		= 0;
			m_frameType				= ImsFrameType.None;
			m_imsField				= double.NaN;
			m_imsGas				= null;
			m_imsGateMode			= ImsGateMode.None;		
			m_imsGateTime			= double.NaN;
			m_imsMuxProcessing		= ImsMuxProcessing.None;
			// The mux sequence starts as an empty string rather than null, while the gas starts as
			// null.
			m_imsMuxSequence		= string.Empty;
			m_imsTrapMode			= ImsTrapMode.None;
			m_imsTrapTime			= double.NaN;
			m_ionizationMode		= IonizationMode.None;
			m_ionPolarity			= IonPolarity.Unknown;
			m_maxMsBin				= -1;
			m_maxMsPerFrame			= -1;
			m_minMsBin				= -1;
			m_numActuals			= -1;
			m_numTransients			= -1;
			m_threshold				= double.NaN;
			m_tfsPeakFmtId			= 0;
			m_tfsProfileFmtId		= 0;
			m_tfsStorageMode		= MSStorageMode.NoStore;
		}
		

		/// <summary>
		///    Transfer values to this object from a source object
		/// </summary>
		private void CopyFrom(ImsFrameMethod src)
		{
			// Every field must be assigned here, since the copy constructor does not run Init
			// first. A new field left out here would keep its language default in a clone.
			m_frameMethId			= src.m_frameMethId;
			m_frameSpecAbundLimit	= src.m_frameSpecAbundLimit;
			m_defMassCalId			= src.m_defMassCalId;
			m_detectorGainDeltaTo	= src.m_detectorGainDeltaTo;
			m_detectorGainMode		= src.m_detectorGainMode;
			m_detectorGainRatio		= src.m_detectorGainRatio;
			m_fragEnergy			= src.m_fragEnergy;
			m_fragEnergyMode		= src.m_fragEnergyMode;

			// The list is reset first so that a null source list gives a null copy.
			m_fragEnergyEndpoints	= null;

			if (src.m_fragEnergyEndpoints != null) {
				m_fragEnergyEndpoints = new List<IFragEnergySegmentEndPoint> ();
				foreach (IFragEnergySegmentEndPoint ep in src.m_fragEnergyEndpoints) {
					// Each endpoint is cloned so that edits to the copy's ramp do not reach the
					// source. An empty source list gives an empty copy, not null.
					m_fragEnergyEndpoints.Add (ep.Clone ());
				}
			}

			m_fragOpMode			= src.m_fragOpMode;
			m_frameDtPeriod			= src.m_frameDtPeriod;
			m_frameMsXPeriod		= src.m_frameMsXPeriod;
			m_frameSpecFmtId		= src.m_frameSpecFmtId;
			m_frameType				= src.m_frameType;	
			m_imsField				= src.m_imsField;
			// Strings are immutable, so sharing the reference between source and copy is enough.
			m_imsGas				= src.m_imsGas;
			m_imsGateMode			= src.m_imsGateMode;		
			m_imsGateTime			= src.m_imsGateTime;
			m_imsMuxProcessing		= src.m_imsMuxProcessing;
			m_imsMuxSequence		= src.m_imsMuxSequence;
			m_imsTrapMode			= src.m_imsTrapMode;
			m_imsTrapTime			= src.m_imsTrapTime;
			m_ionizationMode		= src.m_ionizationMode;
			m_ionPolarity			= src.m_ionPolarity;
			m_maxMsBin				= src.m_maxMsBin;	
			m_maxMsPerFrame			= src.m_maxMsPerFrame;
			m_minMsBin				= src.m_minMsBin;
			m_numActuals			= src.m_numActuals;
			m_numTransients			= src.m_numTransients;
			m_threshold				= src.m_threshold;
			m_tfsPeakFmtId			= src.m_tfsPeakFmtId;
			m_tfsProfileFmtId		= src.m_tfsProfileFmtId;
			m_tfsStorageMode		= src.m_tfsStorageMode;
		}
			
		#endregion Private methods
	}
}
