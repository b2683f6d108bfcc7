/*
 * Holds one mass spectrum, or an average of several, with its X and Y arrays, point counts, scan
 * ids and the extraction details and filters that go with it. A producer builds it with the
 * default constructor and fills it through public write-only setters. Consumers read the same
 * values back only through explicit members of IMidacSpecData and IMidacSpecDataMs. Many
 * MS-specific properties are forwarded to the details object, so MsSpecExtractDetails must be set
 * before they are read. The copy constructor gives an instance whose arrays are independent of the
 * source.
 */
using System;

using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.MSD;
using MIDAC;

namespace Agilent.MassSpectrometry.MIDAC
{
    /// <summary>
    /// Write and read sides are split: the public setters have no getters, and the matching getters
    /// are explicit interface implementations, so reading a value needs a cast to the interface.
    /// </summary>
    internal class MidacSpecDataMs
        : IMidacSpecDataMs
    {
        private IMidacMsDetailsSpec m_specDetails;
        private IMidacMsFiltersSpec m_specFilters;
        private IMidacDeviceInfo    m_deviceInfo;

        /// <summary>
        /// Starts true in Init, so an instance counts as an average unless IsAverage is set to
        /// false.
        /// </summary>
        private bool m_isAverage;

        private int m_spectrumCount;
        private int m_allProfilePointCount;
        private int m_nzPointCount;

        private MidacSpecType   m_spectrumType;
        private MidacSpecFormat m_spectrumFormat;

        /// <summary>
        /// XArray and YArray store the caller's arrays by reference, and their lengths are not tied
        /// here to each other or to the point counts.
        /// </summary>
        private double[] m_xArray;

        /// <summary>
        /// NaN after Init until XSamplingPeriod is set; test it with double.IsNaN, since NaN never
        /// compares equal to itself.
        /// </summary>
        private double m_xSamplingPeriod;

        private MidacUnits m_xUnit;

        private float[] m_yArray;
        private int[]   m_parentScanIdArray;
        private int     m_scanId;

        public MidacSpecDataMs()
        {
            this.Init();
        }

        /// <summary>
        /// Calls Init first, so any source member that is null stays at its default here. Arrays
        /// are copied with Array.Clone, which gives independent copies for these primitive element
        /// types; details, filters and device info use their own Clone methods.
        /// </summary>
        public MidacSpecDataMs( MidacSpecDataMs src )
        {
            Init();

            if( src.m_specDetails != null )
            {
                m_specDetails = src.m_specDetails.Clone();
            }

            if( src.m_specFilters != null )
            {
                m_specFilters = src.m_specFilters.Clone();
            }

            // Value fields copy directly, including m_spectrumFormat, which has no public setter
            // and so only gets a value through Init or this copy.
            m_allProfilePointCount = src.m_allProfilePointCount;
            m_isAverage = src.m_isAverage;
            m_nzPointCount = src.m_nzPointCount;
            m_spectrumCount = src.m_spectrumCount;
            m_spectrumType = src.m_spectrumType;
            m_spectrumFormat = src.m_spectrumFormat;
            m_xSamplingPeriod = src.m_xSamplingPeriod;
            m_xUnit = src.m_xUnit;
            m_scanId = src.m_scanId;

            if( src.m_xArray != null )
            {
                m_xArray = (double[])src.m_xArray.Clone();
            }

            if( src.m_yArray != null )
            {
                m_yArray = (float[])src.m_yArray.Clone();
            }

            if( src.m_parentScanIdArray != null )
            {
                m_parentScanIdArray = (int[])src.m_parentScanIdArray.Clone();
            }

            if( src.m_deviceInfo != null )
            {
                m_deviceInfo = src.m_deviceInfo.Clone();
            }
        }


        /// <summary>
        /// Not copied on set, so the stored object is shared with the caller. Many IMidacSpecDataMs
        /// getters read through it and throw NullReferenceException while it is null, as it is
        /// after Init.
        /// </summary>
        public IMidacMsDetailsSpec MsSpecExtractDetails
        {
            get
            {
                return m_specDetails;
            }

            set
            {
                m_specDetails = value;
            }
        }


        public IMidacMsFiltersSpec MsSpecExtractFilters
        {
            get
            {
                return m_specFilters;
            }

            set
            {
                m_specFilters = value;
            }
        }


        public bool IsAverage
        {
            set
            {
                m_isAverage = value;
            }
        }

        public int MaxProfilePoints
        {
            set
            {
                m_allProfilePointCount = value;
            }
        }


        public int NonZeroPoints
        {
            set
            {
                m_nzPointCount = value;
            }
        }


        public int SpectrumCount
        {
            set
            {
                m_spectrumCount = value;
            }
        }


        public MidacSpecType SpectrumType
        {
            set
            {
                m_spectrumType = value;
            }
        }


        /// <summary>
        /// Stores the array reference itself, so later changes by the caller show in what
        /// IMidacSpecData.XArray returns.
        /// </summary>
        public double[] XArray
        {
            set
            {
                m_xArray = value;
            }
        }


        public double XSamplingPeriod
        {
            set
            {
                m_xSamplingPeriod = value;
            }
        }


        public MidacUnits XUnit
        {
            set
            {
                m_xUnit = value;
            }
        }


        /// <summary>
        /// Same reference handling as XArray: the float array is kept, not copied.
        /// </summary>
        public float[] YArray
        {
            set
            {
                m_yArray = value;
            }
        }


        // IMidacSpecData implementation ...

        #region IMidacSpecData implementation...


        IDoubleRange[] IMidacSpecData.AcquiredTimeRanges
        {
            get
            {
                // Forwarded to the details object, so MsSpecExtractDetails must be set before this
                // is read.
                return m_specDetails.AcqTimeRanges;
            }
        }


        bool IMidacSpecData.IsAverage
        {
            get
            {
                return m_isAverage;
            }
        }


        int IMidacSpecData.SpectrumCount
        {
            get
            {
                return m_spectrumCount;
            }
        }


        int IMidacSpecData.MaxProfilePoints
        {
            get
            {
                return m_allProfilePointCount;
            }
        }


        int IMidacSpecData.NonZeroPoints
        {
            get
            {
                return m_nzPointCount;
            }
        }


        MidacSpecType IMidacSpecData.SpectrumType
        {
            get
            {
                return m_spectrumType;
            }
        }


        MidacSpecFormat IMidacSpecData.SpectrumFormat
        {
            get
            {
                return m_spectrumFormat;
            }
        }


        double[] IMidacSpecData.XArray
        {
            get
            {
                return m_xArray;
            }
        }


        double IMidacSpecData.XSamplingPeriod
        {
            get
            {
                return m_xSamplingPeriod;
            }
        }


        MidacUnits IMidacSpecData.XUnit
        {
            get
            {
                return m_xUnit;
            }
        }


        float[] IMidacSpecData.YArray
        {
            get
            {
                return m_yArray;
            }
        }


        /// <summary>
        /// Stored by reference here, whereas the copy constructor clones it.
        /// </summary>
        public IMidacDeviceInfo DeviceInfo
        {
            set
            {
                m_deviceInfo = value;
            }
        }


        IMidacDeviceInfo IMidacSpecData.DeviceInfo
        {
            get
            {
                return m_deviceInfo;
            }
        }


        #endregion


        #region IMidacSpecDataMs implementation ...

        /// <summary>
        /// Read from the details object on every access, so replacing MsSpecExtractDetails changes
        /// this and the other forwarded values at once.
        /// </summary>
        double IMidacSpecDataMs.AbundanceLimit
        {
            get
            {
                return m_specDetails.AbundanceLimit;
            }
        }


        /// <summary>
        /// Always null, as is DispersionFieldRange below; no setter or details value feeds either
        /// one.
        /// </summary>
        IDoubleRange IMidacSpecDataMs.CompensationFieldRange
        {
            get
            {
                return null;
            }
        }


        IDoubleRange IMidacSpecDataMs.DispersionFieldRange
        {
            get
            {
                return null;
            }
        }


        IDoubleRange[] IMidacSpecDataMs.DriftTimeRanges
        {
            get
            {
                return m_specDetails.DriftTimeRanges;
            }
        }


        IDoubleRange IMidacSpecDataMs.FragmentationEnergyRange
        {
            get
            {
                return m_specDetails.FragmentationEnergyRange;
            }
        }


        FragmentationOpMode IMidacSpecDataMs.FragmentationOpMode
        {
            get
            {
                return m_specDetails.FragmentationOpMode;
            }
        }


        IDoubleRange IMidacSpecDataMs.FragmentorVoltageRange
        {
            get
            {
                return m_specDetails.FragmentorVoltageRange;
            }
        }


        Polarity IMidacSpecDataMs.IonPolarity
        {
            get
            {
                return m_specDetails.IonPolarity;
            }
        }


        MsLevel IMidacSpecDataMs.MsLevel
        {
            get
            {
                return m_specDetails.MsLevel;
            }
        }


        MsScanType IMidacSpecDataMs.MsScanType
        {
            get
            {
                return m_specDetails.MsScanType;
            }
        }


        MsStorageMode IMidacSpecDataMs.MsStorageMode
        {
            get
            {
                return m_specDetails.MsStorageMode;
            }
        }


        IDoubleRange[] IMidacSpecDataMs.MzOfInterestRanges
        {
            get
            {
                return m_specDetails.MzOfInterestRanges;
            }
        }


        /// <summary>
        /// Unlike the forwarded properties, the parent scan ids and ScanId are stored in this
        /// object and set through the public ParentScanIdArray and ScanId setters.
        /// </summary>
        int[] IMidacSpecDataMs.ParentScanIdArray
        {
            get
            {
                return m_parentScanIdArray;
            }
        }


        int IMidacSpecDataMs.ScanId
        {
            get
            {
                return m_scanId;
            }
        }

        #endregion


        /// <summary>
        /// Also forwarded to the details object, outside the interface region, with the same need
        /// for details to be set first.
        /// </summary>
        Ionization IMidacSpecDataMs.IonizationMode
        {
            get
            {
                return m_specDetails.IonizationMode;
            }
        }


        FragmentationClass IMidacSpecDataMs.FragmentationClass
        {
            get
            {
                return m_specDetails.FragmentationClass;
            }
        }

        public int ScanId
        {
            set
            {
                m_scanId = value;
            }
        }

        /// <summary>
        /// Kept by reference, not copied; null after Init.
        /// </summary>
        public int[] ParentScanIdArray
        {
            set
            {
                m_parentScanIdArray = value;
            }
        }

        /// <summary>
        /// Resets every field to its empty default: null references, zero counts and scan id,
        /// Unspecified enums, a NaN sampling period and IsAverage true. Both constructors rely on
        /// it running before anything else is assigned.
        /// </summary>
        private void Init()
        {
            m_specDetails = null;
            m_specFilters = null;
            m_deviceInfo = null;

            m_allProfilePointCount = 0;
            m_isAverage = true;
            m_nzPointCount = 0;
            m_spectrumCount = 0;
            m_spectrumType = MidacSpecType.Unspecified;
            m_spectrumFormat = MidacSpecFormat.Unspecified;

            m_xArray = null;
            m_xSamplingPeriod = Double.NaN;
            m_xUnit = MidacUnits.Unspecified;

            m_yArray = null;

            m_parentScanIdArray = null;
            m_scanId = 0;
        }
    }
}
