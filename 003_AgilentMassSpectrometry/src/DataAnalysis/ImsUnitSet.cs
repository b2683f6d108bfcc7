/*
 * Holds the X-axis units chosen for chromatogram, mass spectrum and drift spectrum plots and
 * enforces which units each axis accepts. It also maps any MidacUnits value to its IMS dimension
 * and to a display label. The setters are explicit interface members, so callers change units
 * through IImsUnits. Both static factory properties build a new instance on each read: one with
 * index-style internal units and one with time-based display units. DimensionOfUnits is also what
 * MethParameter initialization uses to check parameter units.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    using System;

    using Agilent.MassSpectrometry;
    using Agilent.MassSpectrometry.MIDAC;

    public class ImsUnitSet : IImsUnits
    {
        public static char EncryptionCharSeparator = '?';
        public static char EncryptionCharRt = ':';
        public static char EncryptionCharDt = ']';
        public static char EncryptionCharMz = ';';

        private MidacUnits m_chromXUnits;
        private MidacUnits m_msXUnits;
        private MidacUnits m_dsXUnits;

        /// <summary>
        /// Defaults are the same as InternalUnits: frame number, m/z and drift bin index.
        /// </summary>
        public ImsUnitSet()
        {
            this.m_chromXUnits = MidacUnits.FrameNumber;
            this.m_msXUnits = MidacUnits.MassToCharge;
            this.m_dsXUnits = MidacUnits.DriftBinIndex;
        }

        public ImsUnitSet(ImsUnitSet src)
        {
            this.m_chromXUnits = src.m_chromXUnits;
            this.m_msXUnits = src.m_msXUnits;
            this.m_dsXUnits = src.m_dsXUnits;
        }

        /// <summary>
        /// Builds a new instance on every get, so a caller can change the returned set without
        /// affecting other callers.
        /// </summary>
        static public IImsUnits InternalUnits
        {
            get
            {
                IImsUnits internalUnits = new ImsUnitSet();
                internalUnits.ChromXUnits = MidacUnits.FrameNumber;
                internalUnits.DriftSpecXUnits = MidacUnits.DriftBinIndex;
                internalUnits.MassSpecXUnits = MidacUnits.MassToCharge;

                return internalUnits;
            }
        }

        /// <summary>
        /// Time axes use minutes and milliseconds and mass stays m/z; each assignment passes the
        /// matching setter's check.
        /// </summary>
        static public IImsUnits DefaultDisplayUnits
        {
            get
            {
                IImsUnits defaultUnits = new ImsUnitSet();
                defaultUnits.ChromXUnits = MidacUnits.Minutes;
                defaultUnits.DriftSpecXUnits = MidacUnits.Milliseconds;
                defaultUnits.MassSpecXUnits = MidacUnits.MassToCharge;

                return defaultUnits;
            }
        }

        /// <summary>
        /// Units with no case here, such as Torr, Centigrade or VoltsPerCm, fall to Unspecified, as
        /// does Unspecified itself. Nanoseconds and FlightTimeBinIndex are grouped with
        /// MassToCharge under Mass, which MethParameter relies on when it requires MassToCharge for
        /// mass parameters.
        /// </summary>
        static public ImsDimension DimensionOfUnits(MidacUnits units)
        {
            ImsDimension dim = ImsDimension.Unspecified;

            switch (units)
            {
                case MidacUnits.Counts:
                    dim = ImsDimension.Abundance;
                    break;

                case MidacUnits.DriftBinIndex:
                case MidacUnits.Milliseconds:
                    dim = ImsDimension.DriftTime;
                    break;

                case MidacUnits.FlightTimeBinIndex:
                case MidacUnits.MassToCharge:
                case MidacUnits.Nanoseconds:
                    dim = ImsDimension.Mass;
                    break;

                case MidacUnits.FrameNumber:
                case MidacUnits.Minutes:
                case MidacUnits.Seconds:
                    dim = ImsDimension.AcqTime;
                    break;

                case MidacUnits.Unspecified:
                default:
                    dim = ImsDimension.Unspecified;
                    break;
            }

            return dim;
        }

        /// <summary>
        /// abbrevOnly picks the short label for units that have one. The three index units return
        /// the same full label either way, and unlisted units return the Unspecified enum name.
        /// </summary>
        static public string FormatedUnitString(MidacUnits unit, bool abbrevOnly)
        {
            string sout = string.Empty;
            switch (unit)
            {
                case MidacUnits.DriftBinIndex:
                    sout = "Drift Bin";
                break;

                case MidacUnits.FlightTimeBinIndex:
                    sout = "Flight Time Bin";
                break;

                case MidacUnits.FrameNumber:
                    sout = "Frame Number";
                break;

                case MidacUnits.MassToCharge:
                    if (abbrevOnly)
                    {
                        sout = "m/z";
                    }
                    else
                    {
                        sout = "Mass-To-Charge (m/z)";
                    }
                break;

                case MidacUnits.Milliseconds:
                    if (abbrevOnly)
                    {
                        sout = "ms";
                    }
                    else
                    {
                        sout = "Drift Time (ms)";
                    }
                break;

                case MidacUnits.Minutes:
                    if (abbrevOnly)
                    {
                        sout = "min";
                    }
                    else
                    {
                        sout = "Acquisition Time (min)";
                    }
                break;

                case MidacUnits.Nanoseconds:
                    if (abbrevOnly)
                    {
                        sout = "ns";
                    }
                    else
                    {
                        sout = "Flight Time (ns)";
                    }
                break;

                case MidacUnits.Seconds:
                    if (abbrevOnly)
                    {
                        sout = "sec";
                    }
                    else
                    {
                        sout = "Acquisition Time (sec)";
                    }
                break;

                case MidacUnits.Centigrade:
                    if (abbrevOnly)
                    {
                        sout = "C";
                    }
                    else
                    {
                        sout = "Temparature (C)";
                    }
                break;

                case MidacUnits.Torr:
                    if (abbrevOnly)
                    {
                        sout = "Torr";
                    }
                    else
                    {
                        sout = "Pressure (Torr)";
                    }
                break;

                case MidacUnits.VoltsPerCm:
                    if (abbrevOnly)
                    {
                        sout = "V/cm";
                    }
                    else
                    {
                        sout = "Field (V/cm)";
                    }
                break;

                case MidacUnits.Unspecified:
                default:
                    sout = MidacUnits.Unspecified.ToString(); 
                break;
            }

            return sout;
        }

        MidacUnits IImsUnits.ChromXUnits
        {
            get
            {
                return m_chromXUnits;
            }

            set
            {
                // Accepts only the three units that DimensionOfUnits maps to AcqTime; anything
                // else throws a plain Exception and leaves the old unit.
                if ((value != MidacUnits.FrameNumber) && (value != MidacUnits.Minutes) && (value != MidacUnits.Seconds))
                {
                    throw new System.Exception("Only FrameNumber, Minutes and Seconds are supported for chromatogram X units");
                }

                m_chromXUnits = value;
            }
        }

        MidacUnits IImsUnits.MassSpecXUnits
        {
            get
            {
                return this.m_msXUnits;
            }

            set
            {
                // Accepts only the three units that DimensionOfUnits maps to Mass.
                if ((value != MidacUnits.MassToCharge) && (value != MidacUnits.FlightTimeBinIndex) && (value != MidacUnits.Nanoseconds))
                {
                    throw new System.Exception("Only MassToCharge, FlightTimeBin and Nanoseconds are supported for mass spectrum X units");
                }

                m_msXUnits = value;
            }
        }

        MidacUnits IImsUnits.DriftSpecXUnits
        {
            get
            {
                return this.m_dsXUnits;
            }

            set
            {
                // Accepts only the two units that DimensionOfUnits maps to DriftTime.
                if ((value != MidacUnits.DriftBinIndex) && (value != MidacUnits.Milliseconds))
                {
                    throw new System.Exception("Only DriftBin and Milliseconds are supported for drift spectrum X units");
                }

                m_dsXUnits = value;
            }
        }

        IImsUnits IImsUnits.Clone()
        {
            return new ImsUnitSet(this);
        }

        /// <summary>
        /// The other object must be an ImsUnitSet, so a different IImsUnits implementation with the
        /// same three units is not equal; otherwise all three axes are compared through the
        /// interface getters.
        /// </summary>
        bool IImsUnits.Equals(IImsUnits other)
        {
            if ((other == null) || !(other is ImsUnitSet))
            {
                return false;
            }

            if ( (m_chromXUnits != other.ChromXUnits) || 
                 (m_dsXUnits != other.DriftSpecXUnits) ||
                 (m_msXUnits != other.MassSpecXUnits) ) 
            {
                return false;
            }

            return true;
        }
    }
}
