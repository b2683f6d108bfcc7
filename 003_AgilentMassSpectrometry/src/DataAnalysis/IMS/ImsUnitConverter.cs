using System;
using System.Collections.Generic;
using System.Text;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    /// <summary>
    /// Concrete implementation of the IImsUnitConverter interface (and hence also IMidacUnitConverter).
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class (and the <see cref="IImsUnitConverter"/> interface that it implements) is the primary means for 
    /// converting units when working with 2-dimensional and 3-dimensional points in IMS files.
    /// </para>
    /// <para>
    /// The conversions are specified by the methods of <see cref="IMidacUnitConverter"/> interface.  
    /// Since not all values are required for all conversions, the ImsUnitConverter object can be used 
    /// without specifying a complete set of information.  However attempting to use the conversion method for
    /// a type of value that has not been specified will result in an Exception being thrown.
    /// <br></br>
    ///  - Drift arrival time conversions (Methods from <see cref="IMidacUnitConverter"/>):
    /// <list type="bullet">
    /// <item><description>Call the <see cref="DriftXUnitValues"/> method to specify the values needed to do drift arrival time conversions.     
    /// </description></item></list>
    ///  - TOF (time-of-flight) mass scale conversions (Methods from <see cref="IMidacUnitConverter"/>):
    /// <list type="bullet">
    /// <item><description>Call the <see cref="MassXUnitValues"/> method to specify the values needed to do TOF (time-of-flight) mass scale conversions. 
    /// </description></item></list>
    ///  - Acquisition time scale conversions (Methods from <see cref="IMidacUnitConverter"/>):
    /// <list type="bullet">
    /// <item><description>Call the <see cref="AcqTimeXUnitValues"/> method to specify the values needed to do acquisition time scale conversions. 
    /// </description></item></list>
    ///</remarks> 
    /// <seealso cref="IImsUnitConverter"/>
    /// <seealso cref="IMidacUnitConverter"/>
    internal class ImsUnitConverter : IImsUnitConverter
    {
        #region Fields and Constructor

        /// <summary>
        /// Retention times in minutes, one per frame; index 0 belongs to frame 1.
        /// </summary>
        private double[] m_rtArray;
        private double[] m_bpMassArray;
        private double m_tofBinWidth;
        private ITofCal m_tofCal;
        /// <summary>
        /// m_driftA and m_driftB are the intercept in ms and the slope in ms per bin of ms = A + B
        /// * bin.
        /// </summary>
        private double m_driftA;
        private double m_driftB;

        /// <summary>
        /// Constructor.  Constructs a ImsUnitConverter object, initially without any conversion values.
        /// </summary>
        public ImsUnitConverter()
        {
            // Null and NaN mean "not set"; SupportsConversion tests these to decide which
            // conversions are allowed.
            m_rtArray = null;
            m_bpMassArray = null;
            m_driftA = double.NaN;
            m_driftB = double.NaN;
            m_tofCal = null;
            m_tofBinWidth = double.NaN;
        }

        #endregion // Fields and Constructor

        #region Public Methods    

        /// <summary>
        /// This method is required for Mass-to-Charge and Flight time conversions.  Specifies the TOF mass calibration object
        /// and the TOF bin width values necessary for mass scale conversions.
        /// </summary>
        public void MassXUnitValues(ITofCal calibration, double tofBinWidth)
        {
            if (calibration == null)
            {
                throw new ArgumentNullException("TOF calibration must be specified");
            }
            // The bin width is used as a divisor in nanosecond-to-bin and mass-to-bin conversions,
            // so it must be positive.
            if (tofBinWidth <= 0)
            {
                throw new ArgumentException("TOF bin width must be positive");
            }
            m_tofCal = calibration;
            m_tofBinWidth = tofBinWidth;
        }

        /// <summary>
        /// This method is required for Cycles to Drift time conversions.  Specifies the values necessary 
        /// for drift scale conversions.
        /// </summary>
        public void DriftXUnitValues(IIntRange driftBinRange, IDoubleRange driftTimeRange)
        {
            // Both ranges are checked for null or empty before their Units, Min and Max are read.
            if (DoubleRange.IsNullOrEmpty(driftTimeRange) || IntRange.IsNullOrEmpty(driftBinRange))
            {
                throw new ArgumentException("Ranges must be non-null and not empty");
            }

            // Only millisecond drift ranges are accepted, because m_driftA and m_driftB are stored
            // as milliseconds per bin.
            if (driftTimeRange.Units != MidacUnits.Milliseconds)
            {
                throw new ArgumentException("Drift times range must be in milliseconds");
            }

            double binMin = driftBinRange.Min;
            double binMax = driftBinRange.Max;
            double timeMin = driftTimeRange.Min;
            double timeMax = driftTimeRange.Max;

            // A 0 to 0 bin range sets an identity mapping (bin value equals milliseconds). It
            // returns before the bin and time ordering checks, so the time range values are not
            // used here.
            if (binMin == 0 && binMax == 0)
            {
                m_driftA = 0.0;
                m_driftB = 1.0;
                return;
            }
            if (binMin >= binMax)
            {
                throw new ArgumentException("Max bin must be > min bin");
            }

            if (timeMin >= timeMax)
            {
                throw new ArgumentException("Max drift time must be > min drift time");
            }

            // The drift scale is linear: ms = A + B * bin. With bins 1 to 201 over 0.5 to 40.5 ms,
            // B = 40 / 200 = 0.2 ms per bin and A = 0.5 - 0.2 * 1 = 0.3, so bin 51 maps to 10.5
            // ms.
            m_driftB = (timeMax - timeMin) / (binMax - binMin);
            m_driftA = timeMin - m_driftB * binMin;
        }

        /// <summary>
        /// This method is required for Minutes to Cycles conversions.  Specifies the values necessary
        /// for acquisition time conversions.
        /// </summary>
        public void AcqTimeXUnitValues(double[] rtArray, double[] bpmArray)
        {
            if (rtArray == null || bpmArray == null)
            {
                throw new ArgumentNullException("Both rtArray and bpmArray must be non-null");
            }
            if (rtArray.Length != bpmArray.Length)
            {
                throw new ArgumentException("RT and base peak mass arrays must be the same length");
            }

            // The arrays are stored by reference, so later changes by the caller affect
            // conversions. An empty rtArray is accepted here, but SupportsConversion then rejects
            // all acquisition-time conversions. bpmArray is used only in Clone and Equals.
            m_rtArray = rtArray;
            m_bpMassArray = bpmArray;
        }

        /// <summary>
        /// Returns a copy of this ImsUnitConverter object.
        /// </summary>
        IImsUnitConverter IImsUnitConverter.Clone()
        {
            // The clone shares the same rtArray, bpMassArray and calibration instances with this
            // converter.
            return new ImsUnitConverter()
            {
                m_rtArray = this.m_rtArray,
                m_bpMassArray = this.m_bpMassArray,
                m_tofCal = this.m_tofCal,
                m_tofBinWidth = this.m_tofBinWidth,
                m_driftA = this.m_driftA,
                m_driftB = this.m_driftB,
            };
        }

        /// <summary>
        /// Converts the X coordinates of an enumeration of 2D points between the specified units values.
        /// </summary>
        /// <param name="oldUnits"><see cref="MidacUnits"/> value that specifies the units that the input values of X are in.</param>
        /// <param name="newUnits"><see cref="MidacUnits"/> value that specifies the units to which to convert to.</param>
        /// <param name="pointCollection">an enumeration of 2D points to be converted.  If the collection or any of the
        /// individual points are null, or if individual values are NaN, they are not converted, and no exception is thrown.</param>
        /// <returns>Returns a value of true if any points were converted.  If oldUnits and newUnits are the same,
        /// or no points were converted, a value of false is returned.</returns>
        /// <exception cref="Exception">Thrown if the conversion is unsupported.  Also thrown
        /// if the specified units are MidacUnits.DriftBinIndex or MidacUnits.Milliseconds and the drift values are not set in
        /// the converter, or if acquisition time units are converted and the retention time values have not been set.</exception>
        bool IImsUnitConverter.ConvertX(MidacUnits oldUnits, MidacUnits newUnits, IEnumerable<I2DPoint> pointCollection)
        {
            const string cExceptionMessage = "Cannot convert units from {0} to {1}";
            // The support check comes before the null check, so an unsupported pair throws even
            // when the collection is null.
            if (!(this as IMidacUnitConverter).SupportsConversion(oldUnits, newUnits))
            {
                throw new Exception(String.Format(cExceptionMessage, oldUnits, newUnits));
            }

            // The same-unit case returns false even though points are present, because nothing
            // needs to change.
            if (oldUnits == newUnits || pointCollection == null)
            {
                return false;
            }

            bool conversionDone = false;
            switch (oldUnits)
            {
                case MidacUnits.FlightTimeBinIndex:
                case MidacUnits.MassToCharge:
                case MidacUnits.Nanoseconds:
                    foreach (I2DPoint pt in pointCollection)
                    {
                        if (pt != null && !Double.IsNaN(pt.X))
                        {
                            pt.X = ConvertMsUnits(oldUnits, newUnits, pt.X);
                            conversionDone = true;
                        }
                    }
                    break;

                case MidacUnits.FrameNumber:
                case MidacUnits.Minutes:
                case MidacUnits.Seconds:
                    foreach (I2DPoint pt in pointCollection)
                    {
                        if (pt != null && !Double.IsNaN(pt.X))
                        {
                            pt.X = ConvertAcqTimeUnits(oldUnits, newUnits, pt.X);
                            conversionDone = true;
                        }
                    }
                    break;

                case MidacUnits.DriftBinIndex:
                case MidacUnits.Milliseconds:
                    foreach (I2DPoint pt in pointCollection)
                    {
                        if (pt != null && !Double.IsNaN(pt.X))
                        {
                            pt.X = ConvertDriftUnits(oldUnits, newUnits, pt.X);
                            conversionDone = true;
                        }
                    }
                    break;

                default:    // Should never get here
                    return false;
            }
            return conversionDone;
        }

        /// <summary>
        /// Converts the X coordinates of an enumeration of 3D points between the specified units values.
        /// </summary>
        /// <param name="oldUnits"><see cref="MidacUnits"/> value that specifies the units that the input values of X are in.</param>
        /// <param name="newUnits"><see cref="MidacUnits"/> value that specifies the units to which to convert to.</param>
        /// <param name="pointCollection">an enumeration of 3D points to be converted.  If the collection or any of the
        /// individual points are null, or if individual values are NaN, they are not converted, and no exception is thrown.</param>
        /// <returns>Returns a value of true if any points were converted.  If oldUnits and newUnits are the same,
        /// or no points were converted, a value of false is returned.</returns>        
        /// <exception cref="Exception">Thrown if the conversion is unsupported.  Also thrown
        /// if the specified units are MidacUnits.DriftBinIndex or MidacUnits.Milliseconds and the drift values are not set in
        /// the converter, or if acquisition time units are converted and the retention time values have not been set.</exception>
        bool IImsUnitConverter.ConvertX(MidacUnits oldUnits, MidacUnits newUnits, IEnumerable<I3DPoint> pointCollection)
        {
            const string cExceptionMessage = "Cannot convert units from {0} to {1}";
            if (!(this as IMidacUnitConverter).SupportsConversion(oldUnits, newUnits))
            {
                throw new Exception(String.Format(cExceptionMessage, oldUnits, newUnits));
            }

            if (oldUnits == newUnits || pointCollection == null)
            {
                return false;
            }

            bool conversionDone = false;
            // Both X1 and X2 of each point are converted with the same units. A NaN in one does
            // not stop the other from being converted.
            if (oldUnits == MidacUnits.MassToCharge || oldUnits == MidacUnits.Nanoseconds || oldUnits == MidacUnits.FlightTimeBinIndex)
            {
                foreach (I3DPoint pt in pointCollection)
                {
                    if (pt != null)
                    {
                        if (!Double.IsNaN(pt.X1))
                        {
                            pt.X1 = ConvertMsUnits(oldUnits, newUnits, pt.X1);
                            conversionDone = true;
                        }
                        if (!Double.IsNaN(pt.X2))
                        {
                            pt.X2 = ConvertMsUnits(oldUnits, newUnits, pt.X2);
                            conversionDone = true;
                        }
                    }
                }
            }
            else if (oldUnits == MidacUnits.DriftBinIndex || oldUnits == MidacUnits.Milliseconds)
            {
                foreach (I3DPoint pt in pointCollection)
                {
                    if (pt != null)
                    {
                        if (!Double.IsNaN(pt.X1))
                        {
                            pt.X1 = ConvertDriftUnits(oldUnits, newUnits, pt.X1);
                            conversionDone = true;
                        }
                        if (!Double.IsNaN(pt.X2))
                        {
                            pt.X2 = ConvertDriftUnits(oldUnits, newUnits, pt.X2);
                            conversionDone = true;
                        }
                    }
                }
            }
            else if (oldUnits == MidacUnits.FrameNumber || oldUnits == MidacUnits.Minutes || oldUnits == MidacUnits.Seconds)
            {
                foreach (I3DPoint pt in pointCollection)
                {
                    if (pt != null)
                    {
                        if (!Double.IsNaN(pt.X1))
                        {
                            pt.X1 = ConvertAcqTimeUnits(oldUnits, newUnits, pt.X1);
                            conversionDone = true;
                        }
                        if (!Double.IsNaN(pt.X2))
                        {
                            pt.X2 = ConvertAcqTimeUnits(oldUnits, newUnits, pt.X2);
                            conversionDone = true;
                        }
                    }
                }
            }
            return conversionDone;
        }

        /// <summary>
        /// Converts the Y coordinates of an enumeration of 3D points between the specified units values.
        /// </summary>
        /// <param name="oldUnits"><see cref="MidacUnits"/> value that specifies the units that the input values of Y are in.</param>
        /// <param name="newUnits"><see cref="MidacUnits"/> value that specifies the units to which to convert to.</param>
        /// <param name="pointCollection">an enumeration of 3D points to be converted.  If the collection or any of the
        /// individual points are null, or if individual values are NaN, they are not converted, and no exception is thrown.</param>
        /// <returns>Returns a value of true if any points were converted.  If oldUnits and newUnits are the same,
        /// or no points were converted, a value of false is returned.</returns>        
        /// <exception cref="Exception">Thrown if the conversion is unsupported.  Also thrown
        /// if the specified units are MidacUnits.DriftBinIndex or MidacUnits.Milliseconds and the drift values are not set in
        /// the converter, or if acquisition time units are converted and the retention time values have not been set.</exception>
        bool IImsUnitConverter.ConvertY(MidacUnits oldUnits, MidacUnits newUnits, IEnumerable<I3DPoint> pointCollection)
        {
            const string cExceptionMessage = "Cannot convert units from {0} to {1}";
            if (!(this as IMidacUnitConverter).SupportsConversion(oldUnits, newUnits))
            {
                throw new Exception(String.Format(cExceptionMessage, oldUnits, newUnits));
            }

            if (oldUnits == newUnits || pointCollection == null)
            {
                return false;
            }

            bool conversionDone = false;
            if (oldUnits == MidacUnits.MassToCharge || oldUnits == MidacUnits.Nanoseconds || oldUnits == MidacUnits.FlightTimeBinIndex)
            {
                foreach (I3DPoint pt in pointCollection)
                {
                    if (pt != null && !Double.IsNaN(pt.Y))
                    {
                        pt.Y = ConvertMsUnits(oldUnits, newUnits, pt.Y);
                        conversionDone = true;
                    }
                }
            }
            else if (oldUnits == MidacUnits.DriftBinIndex || oldUnits == MidacUnits.Milliseconds)
            {
                foreach (I3DPoint pt in pointCollection)
                {
                    if (pt != null && !Double.IsNaN(pt.Y))
                    {
                        pt.Y = ConvertDriftUnits(oldUnits, newUnits, pt.Y);
                        conversionDone = true;
                    }
                }
            }
            else if (oldUnits == MidacUnits.FrameNumber || oldUnits == MidacUnits.Minutes || oldUnits == MidacUnits.Seconds)
            {
                foreach (I3DPoint pt in pointCollection)
                {
                    if (pt != null && !Double.IsNaN(pt.Y))
                    {
                        pt.Y = ConvertAcqTimeUnits(oldUnits, newUnits, pt.Y);
                        conversionDone = true;
                    }
                }
            }
            return conversionDone;
        }

        /// <summary>
        /// Gets the TOF mass calibration object that was specified by the <see cref="MassXUnitValues"/> method.
        /// </summary>
        ITofCal IImsUnitConverter.TofMassCalibration
        {
            get
            {
                return m_tofCal;
            }            
        }

        #endregion // Public Methods

        #region Implementation of IMidacUnitConverter

        /// <summary>IMidacUnitConverter.Equals</summary>
        bool IMidacUnitConverter.Equals(IMidacUnitConverter other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;    // Same object
            }                

            ImsUnitConverter otherConverter = other as ImsUnitConverter;
            if (otherConverter == null)
            {
                return false;   // Not same classes
            }

            // Scalar fields are compared first. The null-state checks that follow guarantee equal
            // array lengths before the element loops index into the other converter's arrays.
            if (!EqualDoubles(this.m_tofBinWidth, otherConverter.m_tofBinWidth) ||
                !EqualDoubles(this.m_driftA, otherConverter.m_driftA) ||
                !EqualDoubles(this.m_driftB, otherConverter.m_driftB))
            {
                return false;   // Linear values differ
            }

            // Compare array lengths and values
            if (this.m_rtArray == null)
            {
                if (otherConverter.m_rtArray != null)
                {
                    return false;
                }
            }
            else
            {
                if (otherConverter.m_rtArray == null)
                {
                    return false;
                }
            }
            if (this.m_rtArray != null && this.m_rtArray.Length != otherConverter.m_rtArray.Length)
            {
                return false;
            }
            if (this.m_bpMassArray == null)
            {
                if (otherConverter.m_bpMassArray != null)
                {
                    return false;
                }
            }
            else
            {
                if (otherConverter.m_bpMassArray == null)
                {
                    return false;
                }
            }
            if (this.m_bpMassArray != null && this.m_bpMassArray.Length != otherConverter.m_bpMassArray.Length)
            {
                return false;
            }
            if (this.m_tofCal == null)
            {
                if (otherConverter.m_tofCal != null)
                {
                    return false;
                }
            }
            else
            {
                if (otherConverter.m_tofCal == null)
                {
                    return false;
                }
            }

            // So far so good.
            // Do the detailed comparison of the arrays
            for (int i = 0; this.m_rtArray != null && i < this.m_rtArray.Length; ++i)
            {
                // EqualDoubles treats two NaN entries as equal, so unset entries match.
                if (!EqualDoubles(this.m_rtArray[i], otherConverter.m_rtArray[i]))
                {
                    return false;
                }
            }

            for (int i = 0; this.m_bpMassArray != null && i < this.m_bpMassArray.Length; ++i)
            {
                if (!EqualDoubles(this.m_bpMassArray[i], otherConverter.m_bpMassArray[i]))
                {
                    return false;
                }
            }

            // Everything so far the same.  Check the TOF calibration and see if it's the same
            if (this.m_tofCal != null && !this.m_tofCal.Equals(otherConverter.m_tofCal))
            {
                return false;
            }

            // If we're here, everything was the same
            return true;
        }

        /// <summary>IMidacUnitConverter.SupportsConversion</summary>
        bool IMidacUnitConverter.SupportsConversion(MidacUnits oldUnits, MidacUnits newUnits)
        {
            // Every conversion, including from a unit to itself, also requires the matching data
            // to be loaded. An identity conversion therefore still throws if that data is missing.
            // Drift readiness is judged by m_driftA alone because DriftXUnitValues always sets A
            // and B together. TOF readiness is judged by m_tofCal alone because MassXUnitValues
            // sets the calibration and bin width together.
            switch (oldUnits)
            {                
                case MidacUnits.DriftBinIndex:
                    return (newUnits == MidacUnits.Milliseconds || newUnits == oldUnits) && !double.IsNaN(m_driftA);

                case MidacUnits.Milliseconds:
                    return (newUnits == MidacUnits.DriftBinIndex || newUnits == oldUnits) && !double.IsNaN(m_driftA);

                case MidacUnits.FrameNumber:
                    return (newUnits == MidacUnits.Minutes || newUnits == MidacUnits.Seconds || newUnits == oldUnits) &&
                        (m_rtArray != null && m_rtArray.Length > 0);

                case MidacUnits.Minutes:
                    return (newUnits == MidacUnits.FrameNumber || newUnits == MidacUnits.Seconds || newUnits == oldUnits) &&
                        (m_rtArray != null && m_rtArray.Length > 0);

                case MidacUnits.Seconds:
                    return (newUnits == MidacUnits.FrameNumber || newUnits == MidacUnits.Minutes || newUnits == oldUnits) &&
                        (m_rtArray != null && m_rtArray.Length > 0);

                case MidacUnits.FlightTimeBinIndex:
                    return (newUnits == MidacUnits.MassToCharge || newUnits == MidacUnits.Nanoseconds || newUnits == oldUnits) && m_tofCal != null;

                case MidacUnits.MassToCharge:
                    return (newUnits == MidacUnits.FlightTimeBinIndex || newUnits == MidacUnits.Nanoseconds || newUnits == oldUnits) && m_tofCal != null;

                case MidacUnits.Nanoseconds:
                    return (newUnits == MidacUnits.MassToCharge || newUnits == MidacUnits.FlightTimeBinIndex || newUnits == oldUnits) && m_tofCal != null;

                // Unspecified converts only to itself and needs no conversion data.
                case MidacUnits.Unspecified:    // Unspecified can only convert to Unspecified
                    if (newUnits == oldUnits)
                    {
                        return true;
                    }
                    return false;

                default:    // Should never get here.
                    return false;
            }            
        }



        /// <summary>IMidacUnitConverter.Convert</summary>
        bool IMidacUnitConverter.Convert(MidacUnits oldUnits, MidacUnits newUnits, ref double value)
        {
            const string cExceptionMessage = "Cannot convert units from {0} to {1}";

            // The support check comes before the NaN and same-unit checks, so an unsupported pair
            // throws even for NaN input.
            if (!(this as IMidacUnitConverter).SupportsConversion(oldUnits, newUnits))
            {
                throw new Exception(String.Format(cExceptionMessage, oldUnits, newUnits));
            }

            // A NaN value is left untouched and reported as not converted.
            if (Double.IsNaN(value))
            {
                return false;
            }
            
            if (oldUnits == newUnits)
            {
                return false;
            }

            switch (oldUnits)
            {
                case MidacUnits.FlightTimeBinIndex:
                case MidacUnits.MassToCharge:
                case MidacUnits.Nanoseconds:
                    value = this.ConvertMsUnits(oldUnits, newUnits, value);
                    return true;

                case MidacUnits.FrameNumber:
                case MidacUnits.Minutes:
                case MidacUnits.Seconds:
                    value = this.ConvertAcqTimeUnits(oldUnits, newUnits, value);
                    return true;

                case MidacUnits.DriftBinIndex:
                case MidacUnits.Milliseconds:
                    value = this.ConvertDriftUnits(oldUnits, newUnits, value);
                    return true;

                default:    // Should never get here
                    return false;
            }
        }

        /// <summary>IMidacUnitConverter.Convert</summary>
        bool IMidacUnitConverter.Convert(MidacUnits oldUnits, MidacUnits newUnits, double[] doubleArray)
        {
            const string cExceptionMessage = "Cannot convert units from {0} to {1}";

            if (!(this as IMidacUnitConverter).SupportsConversion(oldUnits, newUnits))
            {
                throw new Exception(String.Format(cExceptionMessage, oldUnits, newUnits));
            }

            bool success = false;
            // Same units, a null array or an empty array leave the data as it is and return false.
            if (oldUnits == newUnits || doubleArray == null || doubleArray.Length == 0)
            {
                return success;
            }

            switch (oldUnits)
            {
                case MidacUnits.FlightTimeBinIndex:
                case MidacUnits.MassToCharge:
                case MidacUnits.Nanoseconds:
                    // The TOF path delegates to the array overload, which converts the whole array
                    // in place.
                    return ConvertMsUnits(oldUnits, newUnits, ref doubleArray);

                case MidacUnits.FrameNumber:
                case MidacUnits.Minutes:
                case MidacUnits.Seconds:
                    for (int i = 0; i < doubleArray.Length; i++)
                    {
                        if (!Double.IsNaN(doubleArray[i]))
                        {
                            doubleArray[i] = ConvertAcqTimeUnits(oldUnits, newUnits, doubleArray[i]);
                            success = true;
                        }
                    }
                    return success;

                case MidacUnits.DriftBinIndex:
                case MidacUnits.Milliseconds:
                    for (int i = 0; i < doubleArray.Length; i++)
                    {
                        if (!Double.IsNaN(doubleArray[i]))
                        {
                            doubleArray[i] = ConvertDriftUnits(oldUnits, newUnits, doubleArray[i]);
                            success = true;
                        }
                    }
                    return success;

                default:    // Should never get here
                    return false;
            }
        }

        /// <summary>IMidacUnitConverter.Convert</summary>
        bool IMidacUnitConverter.Convert(MidacUnits newUnits, ref IDoubleRange doubleRange)
        {
            if (doubleRange == null)
            {
                return false;
            }

            // An empty range is only relabelled with the new units; no values are converted and
            // false is returned.
            if (doubleRange.IsEmpty)
            {
                doubleRange.Units = newUnits;
                return false;
            }

            MidacUnits oldUnits = doubleRange.Units;
            bool success = false;
            // Both endpoints go through the single-value Convert, which throws on an unsupported
            // pair before the range is changed. The range object is modified in place, and its
            // units change only after both endpoints are converted.
            if (oldUnits != newUnits)
            {
                double min = doubleRange.Min;
                double max = doubleRange.Max;
                success |= (this as IMidacUnitConverter).Convert(oldUnits, newUnits, ref min);
                success |= (this as IMidacUnitConverter).Convert(oldUnits, newUnits, ref max);
                doubleRange.Clear();
                doubleRange.SetMinMax(min, max);
                doubleRange.Units = newUnits;
            }
            return success;
        }

        /// <summary>IMidacUnitConverter.AcqTimeRange</summary>
        IDoubleRange IMidacUnitConverter.AcqTimeRange
        {
            get 
            {
                // This requires AcqTimeXUnitValues to have been called with a non-empty rtArray.
                // It returns the first and last stored times, in minutes.
                return new DoubleRange(m_rtArray[0], m_rtArray[m_rtArray.Length - 1], MidacUnits.Minutes); 
            }
        }

        /// <summary>IMidacUnitConverter.DriftBinWidth</summary>
        double IMidacUnitConverter.DriftBinWidth
        {
            get 
            {
                // The drift slope in milliseconds per bin; NaN until DriftXUnitValues is called.
                return m_driftB;
            }
        }

        /// <summary>IMidacUnitConverter.TofBinWidth</summary>
        double IMidacUnitConverter.TofBinWidth
        {
            get 
            {
                return m_tofBinWidth;
            }
        }

        /// <summary>IMidacUnitConverter.TofMassCalA</summary>
        double IMidacUnitConverter.TofMassCalA
        {
            get
            {
                if (m_tofCal != null)
                {
                    // Returns A from the first traditional calibration step found, or NaN if there
                    // is no calibration or no such step.
                    for (int i = 0; i < m_tofCal.StepCount(); i++)
                    {
                        ITofCalStepTrad step = m_tofCal.GetStep(i) as ITofCalStepTrad;
                        if (step != null)
                        {
                            return step.A;
                        }
                    }
                }
                return double.NaN;
            }
        }

        /// <summary>IMidacUnitConverter.TofMassCalTo</summary>
        double IMidacUnitConverter.TofMassCalTo
        {
            get
            {
                if (m_tofCal != null)
                {
                    // Returns To from the first traditional calibration step found, or NaN if
                    // there is no calibration or no such step.
                    for (int i = 0; i < m_tofCal.StepCount(); i++)
                    {
                        ITofCalStepTrad step = m_tofCal.GetStep(i) as ITofCalStepTrad;
                        if (step != null)
                        {
                            return step.To;
                        }
                    }
                }
                return double.NaN;
            }
        }

        /// <summary>IMidacUnitConverter.TofMassCalPolynomial</summary>
        void IMidacUnitConverter.TofMassCalPolynomial(out double[] coefficients, out double tMin, out double tMax)
        {
            tMin = double.NaN;
            tMax = double.NaN;
            coefficients = null;

            if (m_tofCal != null)
            {
                ITofCalStepPoly poly = null;
                int i;
                for (i = 0; i < m_tofCal.StepCount(); i++)
                {
                    poly = m_tofCal.GetStep(i) as ITofCalStepPoly;
                    if (poly != null)
                    {
                        break;
                    }
                }
                // Without a polynomial step, the outputs stay NaN and null.
                if (poly == null)
                {
                    return;
                }

                tMin = poly.TMin;
                tMax = poly.TMax;
                const int COEFF_COUNT = 16;
                double[] coeffs = new double[COEFF_COUNT];
                Int64 pflags = poly.PowerFlags;
                // Coefficients are read from a copy of the step's array.
                double[] foundCoeffs = (double[])poly.Coefficients.Clone();
                int found = foundCoeffs.Length;
                int retCoeffCount = 0;

                for (i = 0; i < COEFF_COUNT; i++)
                {
                    coeffs[i] = 0.0;
                }

                long iflags = 1;
                int foundIdx = 0;

                // Flag values of 2 or less, including negative ones, are treated as no powers. The
                // result is then an all-zero coefficient array.
                if (pflags <= 2)
                {
                    pflags = 0;
                }

                // PowerFlags is a bit mask over powers 0 to 15, and the packed coefficients fill
                // the set bits in order. For example, flags 0b1010 with coefficients {c1, c3} give
                // coeffs[1] = c1 and coeffs[3] = c3. The loop stops after 16 powers or when the
                // packed coefficients run out.
                for (int index = 0; index < COEFF_COUNT && foundIdx < found; index++)
                {
                    if ((pflags & iflags) > 0)
                    {
                        coeffs[index] = foundCoeffs[foundIdx];
                        retCoeffCount = index;
                        ++foundIdx;
                    }
                    iflags <<= 1;
                }
                // The returned array always has at least 6 entries (powers 0 to 5); otherwise it
                // runs up to the highest set power. In the 0b1010 example retCoeffCount is 3,
                // raised to 5, giving {0, c1, 0, c3, 0, 0}.
                if (retCoeffCount < 5)
                {
                    retCoeffCount = 5;
                }
                coefficients = new double[retCoeffCount + 1];
                Array.Copy(coeffs, coefficients, retCoeffCount + 1);
            }
            return;
        }

        #endregion //Implementation of IMidacUnitConverter

        #region Private Utility Methods

        /// <summary>
        /// Utility method to determine if two double values are equal, taking NaN into account.
        /// </summary>
        private bool EqualDoubles(double dv1, double dv2)
        {
            if (Double.IsNaN(dv1))
            {
                if (Double.IsNaN(dv2))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            if (Double.IsNaN(dv2))
            {
                return false;
            }

            return dv1.Equals(dv2);
        }

        /// <summary>
        /// Utility method to convert a single time or mass value between MassToCharge, FlightTimeBinIndex,
        /// and Nanoseconds units.
        /// </summary>
        private double ConvertMsUnits(MidacUnits oldUnits, MidacUnits newUnits, double value)
        {
            if (Double.IsNaN(m_tofBinWidth) || m_tofCal == null)
            {
                throw new Exception("TOF calibration data has not been set");
            }

            // Each case handles the one target other than MassToCharge by scaling with the bin
            // width. Callers rely on SupportsConversion having ruled out every other target.
            switch (oldUnits)
            {
                case MidacUnits.FlightTimeBinIndex:
                    if (newUnits == MidacUnits.MassToCharge)
                    {
                        // The TOF bin width is in nanoseconds per flight-time bin. For example,
                        // with width 0.5 ns, bin 20000 becomes 10000 ns before the mass
                        // calibration is applied.
                        return m_tofCal.TimeToMass(value * m_tofBinWidth);
                    }
                    return (value * m_tofBinWidth);

                case MidacUnits.Nanoseconds:
                    if (newUnits == MidacUnits.MassToCharge)
                    {
                        return m_tofCal.TimeToMass(value);
                    }
                    return (value / m_tofBinWidth);
                    
                case MidacUnits.MassToCharge:
                    if (newUnits == MidacUnits.Nanoseconds)
                    {
                        return m_tofCal.MassToTime(value);
                    }
                    // Mass to bin goes through nanoseconds: the calibration's time is divided by
                    // the bin width.
                    return ((m_tofCal.MassToTime(value) / m_tofBinWidth));
            }
            throw new Exception("Unsupported units for mass: " + oldUnits.ToString());
        }

        /// <summary>
        /// Utility method to convert an array of time or mass values between MassToCharge, FlightTimeBinIndex, 
        /// and Nanoseconds units.
        /// </summary>
        private bool ConvertMsUnits(MidacUnits oldUnits, MidacUnits newUnits, ref double[] values)
        {
            if (Double.IsNaN(m_tofBinWidth) || m_tofCal == null)
            {
                throw new Exception("TOF calibration data has not been set");
            }

            switch (oldUnits)
            {
                case MidacUnits.FlightTimeBinIndex:
                    if (newUnits == MidacUnits.MassToCharge)
                    {
                        for (int i = 0; i < values.Length; i++)
                        {
                            values[i] *= m_tofBinWidth;
                        }
                        // The array is converted in place, serving as both input and output of the
                        // calibration call. Unlike the acquisition-time and drift paths, entries
                        // are not screened for NaN, and the method always returns true.
                        m_tofCal.TimesToMasses(values, values);
                    }
                    else
                    {
                        for (int i = 0; i < values.Length; i++)
                        {
                            values[i] *= m_tofBinWidth;
                        }
                    }
                    break;

                case MidacUnits.Nanoseconds:
                    if (newUnits == MidacUnits.MassToCharge)
                    {
                        m_tofCal.TimesToMasses(values, values);
                    }
                    else
                    {
                        for (int i = 0; i < values.Length; i++)
                        {
                            values[i] /= m_tofBinWidth;
                        }
                    }
                    break;

                case MidacUnits.MassToCharge:
                    if (newUnits == MidacUnits.Nanoseconds)
                    {
                        m_tofCal.MassesToTimes(values, values);
                    }
                    else
                    {
                        m_tofCal.MassesToTimes(values, values);
                        for (int i = 0; i < values.Length; i++)
                        {
                            values[i] /= m_tofBinWidth;
                        }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Utility method to convert a single drift time or drift bin value between 
        /// DriftBinIndex and Milliseconds units.
        /// </summary>
        private double ConvertDriftUnits(MidacUnits oldUnits, MidacUnits newUnits, double value)
        {
            switch (oldUnits)
            {
                case MidacUnits.DriftBinIndex:
                    return m_driftA + (m_driftB * value);

                case MidacUnits.Milliseconds:
                    // Inverse of the line above. m_driftB is never zero after DriftXUnitValues
                    // succeeds, because it requires maxBin > minBin and maxTime > minTime, or
                    // takes the identity branch.
                    return (value - m_driftA) / m_driftB;
            }
            throw new Exception("Unsupported units for drift values: " + oldUnits.ToString());
        }

        /// <summary>
        /// Utility method to convert a single retention time or frame number value between FrameNumber, Minutes, and Seconds units.
        /// </summary>
        private double ConvertAcqTimeUnits(MidacUnits oldUnits, MidacUnits newUnits, double value)
        {
            if (oldUnits == MidacUnits.FrameNumber)
            {
                // Frame numbers are first mapped to minutes through m_rtArray, then scaled to
                // seconds if needed.
                double minutesValue = FrameNumberToMinutes(value);
                if (newUnits == MidacUnits.Minutes)
                {
                    return minutesValue;
                }                
                if (newUnits == MidacUnits.Seconds)
                {
                    return minutesValue * 60;
                }
            }
            else if (oldUnits == MidacUnits.Minutes)
            {
                if (newUnits == MidacUnits.Seconds)
                {
                    return value * 60;
                }
                if (newUnits == MidacUnits.FrameNumber)
                {
                    return MinutesToFrameNumber(value);
                }
            }
            else if (oldUnits == MidacUnits.Seconds)
            {
                // Seconds go through minutes because m_rtArray holds minutes.
                double minutesValue = value / 60.0;
                if (newUnits == MidacUnits.Minutes)
                {
                    return minutesValue;
                }
                if (newUnits == MidacUnits.FrameNumber)
                {
                    return MinutesToFrameNumber(minutesValue);
                }
            }

            throw new Exception("Unsupported units for acquisition time: " + oldUnits.ToString());
        }

        /// <summary>
        /// Utility method to convert a retention time (in minutes) to a frame number.
        /// </summary>
        private double MinutesToFrameNumber(double value)
        {
            double cycleValue = 0.0;
            if ((value < m_rtArray[0]) || (value > m_rtArray[m_rtArray.Length - 1]))
            {
                bool before = (value < 0.0);
                if (m_rtArray != null && m_rtArray.Length > 0)
                {
                    before = value < m_rtArray[0];
                }
                double slope;
                double intercept;
                this.GetExtrapolationSlopeIntercept(before, out slope, out intercept);
                double cValue = intercept + (slope * value);
                // The extrapolated line already yields a 1-based frame number. One is taken off
                // here because the shared return below adds 1 to a zero-based index.
                cycleValue = cValue - 1;
            }
            else
            {
                // Array.BinarySearch and the interpolation below require rtArray sorted ascending.
                // AcqTimeXUnitValues does not check this.
                int foundPlace = Array.BinarySearch<double>(m_rtArray, value);
                if (foundPlace >= 0)
                {
                    cycleValue = foundPlace;
                }
                else
                {
                    int insertPlace = ~foundPlace;
                    int lowIndex = insertPlace - 1;
                    // Linear interpolation between neighbouring frames gives a fractional
                    // zero-based index. For rtArray {0.0, 0.5, 1.0} and 0.75 minutes: insertPlace
                    // = 2, lowIndex = 1, result = 1 + 0.25 / 0.5 = 1.5, returned as frame 2.5.
                    double resultValue = lowIndex + ((value - m_rtArray[lowIndex]) / (m_rtArray[insertPlace] - m_rtArray[lowIndex]) * 1.0);
                    cycleValue = resultValue;
                }
            }
            // Frame numbers are 1-based: rtArray[i] holds the retention time of frame i + 1.
            return (cycleValue + 1.0);
        }

        /// <summary>
        ///  Utility method to convert a frame number to a retention time (in minutes).
        /// </summary>
        private double FrameNumberToMinutes(double frameNumber)
        {
            double frameNumberMinusOne = frameNumber - 1;
            // Frames below 1 or above rtArray.Length fall outside the table and are extrapolated.
            // The before flag selects the first or last interval.
            if ((frameNumberMinusOne < 0) || (frameNumberMinusOne > m_rtArray.Length - 1))
            {
                double slope;
                double intercept;
                this.GetExtrapolationSlopeIntercept((frameNumberMinusOne < 0), out slope, out intercept);
                // This inverts frame = intercept + slope * minutes from
                // GetExtrapolationSlopeIntercept, so both directions agree outside the table. With
                // the example above, frame 4 gives (4 - 0) / 2 = 2.0 minutes.
                return (frameNumber - intercept) / slope;
            }

            int iValue = Convert.ToInt32(Math.Round(frameNumberMinusOne, 0));
            // A whole frame number reads the stored time directly, with no interpolation.
            if ((Math.Abs(frameNumberMinusOne - iValue) < 1.5e-323) && iValue >= 0)
            {
                return m_rtArray[iValue];
            }
            int loValue;
            int hiValue;

            // Math.Round may round either way (halves go to even), so lo and hi are picked to
            // bracket the fractional index. For frame 2.5 with rtArray {0.0, 0.5, 1.0}, iValue is
            // 2, lo = 1 and hi = 2, giving 0.5 + 0.5 * 0.5 = 0.75 minutes.
            if (iValue < frameNumberMinusOne)
            {
                loValue = iValue;
                hiValue = iValue + 1;
            }
            else
            {
                loValue = iValue - 1;
                hiValue = iValue;
            }
            // Keeps the bracket on the first interval so the array index is never negative.
            if (loValue < 0)
            {
                hiValue = 1;
                loValue = 0;
            }

            double rtLo = m_rtArray[loValue];
            double rtHi = m_rtArray[hiValue];
            return (rtLo + ((rtHi - rtLo) * (frameNumberMinusOne - loValue)));
        }

        /// <summary>
        ///  Utility method to compute slopes and intercept extrapolation values.
        /// </summary>
        private void GetExtrapolationSlopeIntercept(bool before, out double slope, out double intercept)
        {
            // With no stored times, 60 frames per minute is used and frame 1 sits at minute 0.
            // SupportsConversion rejects an empty array, so this branch only serves callers that
            // skip that check.
            if (m_rtArray == null || m_rtArray.Length == 0)
            {
                slope = 60.0;
                intercept = 1.0;
                return;
            }

            // A single time gives no interval to measure, so 60 frames per minute is used, with
            // frame 1 at that time.
            if (m_rtArray.Length == 1)
            {
                slope = 60.0;
                intercept = 1.0 - (slope * m_rtArray[0]);
                return;
            }

            // Before the first frame, the slope is the frame rate of the first interval and frame
            // 1 is pinned to rtArray[0]. The line is frame = intercept + slope * minutes.
            if (before)
            {
                slope = 1.0 / (m_rtArray[1] - m_rtArray[0]);
                intercept = 1.0 - (slope * m_rtArray[0]);
                return;
            }

            // Past the last frame, the slope comes from the last two times and frame number
            // `length` is pinned to the last time. For rtArray {0.5, 1.0, 1.5}: slope = 1 / 0.5 =
            // 2 frames per minute and intercept = 3 - 2 * 1.5 = 0, so 2.0 minutes maps to frame 4.
            int length = m_rtArray.Length;
            double rt1 = m_rtArray[length - 2];
            double rt2 = m_rtArray[length - 1];
            slope = 1.0 / (rt2 - rt1);
            intercept = length - (slope * rt2);
        }

        #endregion // Private Utility Methods
    }
}
