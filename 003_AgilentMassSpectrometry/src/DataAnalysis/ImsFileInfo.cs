/*
 * Collects file-level metadata for an IMS data file and serves it through two read-only
 * interfaces, IImsFileInfo and IMidacFileInfo. Values go in only through the public Set methods
 * and come out through explicitly implemented interface members. Several members of the two
 * interfaces read the same field, for example the unit converter, the extract details and the mass
 * bin limits. Some getters compute from collaborators and throw InvalidOperationException until
 * those are set: AcqTimeRange, TofBinWidth and MaxAcqTime need the unit converter, and IonPolarity
 * and Polarity need the extract details. Both Clone members go through the copy constructor.
 */
using System;
using System.Collections.Generic;
using Agilent.MassSpectrometry.DataAnalysis.IMS;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    namespace IMS
    {
        /// <summary>
        /// Class to represent IMS file info.
        /// </summary>
        internal class ImsFileInfo : IImsFileInfo, Agilent.MassSpectrometry.MIDAC.IMidacFileInfo
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            public ImsFileInfo()
            {
                // The TOF calibration dictionary is the only collection created here. The sample
                // info lists, cycle info list, converter and extract details stay null until their
                // setters run, so SampleInfoData and FrameCycleInfo can hand out null.
                m_acqComplete = false;
                m_acqDate = DateTime.MinValue;
                m_acqSwVersion = string.Empty;
                m_filePath = string.Empty;
                m_extractDetails = null;
                m_hasHiLoFragData = false;
                m_hasTgtMsMsData = false;
                m_hasTrapPressure = false;
                m_instrumentName = string.Empty;
                m_driftGas = string.Empty;
                m_measurementType = MeasurementType.TOF;
                m_separationTechnique = SeparationTechnique.Unspecified;
                m_tfsStorageMode = MSStorageMode.Unspecified;
                m_fileUnitConverter = null;
                m_maxNonTfsDriftBins = 0;
                m_numFrames = 0;
                m_numCycles = 0;
                m_maxMassBin = 0;
                m_minMassBin = 0;
                m_siDisplayNames = null;
                m_siUnits = null;
                m_siValues = null;
                m_defaultTofCalibration = new Dictionary<IonPolarity, Agilent.MassSpectrometry.ITofCal>();
                m_wholeFileCycleInfo = null;
            }

            /// <summary>
            /// Copy constructor.
            /// </summary>
            /// <param name="src">Object to clone</param>
            public ImsFileInfo(ImsFileInfo src)
            {
                m_acqComplete = src.m_acqComplete;
                m_acqDate = src.m_acqDate;
                m_acqSwVersion = src.m_acqSwVersion;
                m_filePath = src.m_filePath;
                // The extract details and, further down, the unit converter are copied with their
                // own Clone methods, so the copy does not share those objects with the source.
                m_extractDetails = null;
                if (src.m_extractDetails != null)
                {
                    m_extractDetails = src.m_extractDetails.Clone();
                }
                m_hasHiLoFragData = src.m_hasHiLoFragData;
                m_hasTgtMsMsData = src.m_hasTgtMsMsData;
                m_hasTrapPressure = src.m_hasTrapPressure;
                m_instrumentName = src.m_instrumentName;
                m_driftGas = src.m_driftGas;
                m_measurementType = src.m_measurementType;
                m_maxNonTfsDriftBins = src.m_maxNonTfsDriftBins;
                m_numFrames = src.m_numFrames;
                m_numCycles = src.m_numCycles;
                m_maxMassBin = src.m_maxMassBin;
                m_minMassBin = src.m_minMassBin;
                m_separationTechnique = src.m_separationTechnique;
                // Each sample info list gets a new List holding the same strings. A null list in
                // the source stays null rather than becoming empty.
                m_siDisplayNames = null;
                if (src.m_siDisplayNames != null)
                {
                    m_siDisplayNames = new List<string>(src.m_siDisplayNames);
                }
                m_siUnits = null;
                if (src.m_siUnits != null)
                {
                    m_siUnits = new List<string>(src.m_siUnits);
                }
                m_siValues = null;
                if (src.m_siValues != null)
                {
                    m_siValues = new List<string>(src.m_siValues);
                }
                m_tfsStorageMode = src.m_tfsStorageMode;
                m_fileUnitConverter = null;
                if (src.m_fileUnitConverter != null)
                {
                    m_fileUnitConverter = src.m_fileUnitConverter.Clone();
                }
                // The dictionary is new, but each ITofCal value is the same object as in the
                // source, so a calibration is shared by both instances.
                m_defaultTofCalibration = new Dictionary<IonPolarity, Agilent.MassSpectrometry.ITofCal>();
                foreach (var kvp in src.m_defaultTofCalibration)
                {
                    m_defaultTofCalibration.Add(kvp.Key, kvp.Value);
                }
                m_wholeFileCycleInfo = null;
                if (src.m_wholeFileCycleInfo != null)
                {
                    // The new list holds the same IImsFrameCycleInfo references; adding or
                    // removing entries in one list does not affect the other.
                    m_wholeFileCycleInfo = new List<IImsFrameCycleInfo>(src.m_wholeFileCycleInfo);
                }
            }

            /// <summary>
            /// SetAcquisitionDate.
            /// </summary>
            /// <param name="acqDateTime">DateTime</param>
            public void SetAcquisitionDate(DateTime acqDateTime)
            {
                m_acqDate = acqDateTime;
            }

            /// <summary>
            /// SetAcquisitionIsComplete.
            /// </summary>
            /// <param name="flag">true if acquisition of file is complete</param>
            public void SetAcquisitionIsComplete(bool flag)
            {
                m_acqComplete = flag;
            }

            /// <summary>
            /// SetAcquisitionSoftwareVersion
            /// </summary>
            /// <param name="versionInfo">string</param>
            public void SetAcquisitionSoftwareVersion(string versionInfo)
            {
                m_acqSwVersion = versionInfo;
            }

            /// <summary>
            /// SetDefaultTofCalibration.
            /// </summary>
            /// <param name="polarity">Polarity to set calibration for</param>
            /// <param name="calibration">ITofCal</param>
            public void SetDefaultTofCalibration(IonPolarity polarity, Agilent.MassSpectrometry.ITofCal calibration)
            {
                // A second call for the same polarity replaces the earlier calibration, so each
                // polarity has at most one entry. A null calibration is stored as given and reads
                // back as null, which looks the same as an unset polarity.
                if (m_defaultTofCalibration.ContainsKey(polarity))
                {
                    m_defaultTofCalibration[polarity] = calibration;
                }
                else
                {
                    m_defaultTofCalibration.Add(polarity, calibration);
                }
            }

            /// <summary>
            /// SetDriftGas.
            /// </summary>
            /// <param name="driftGas">string</param>
            public void SetDriftGas(string driftGas)
            {
                m_driftGas = driftGas;
            }

            /// <summary>
            /// SetFilePath.
            /// </summary>
            /// <param name="filePath">string</param>
            public void SetFilePath(string filePath)
            {
                m_filePath = filePath;
            }

            /// <summary>
            /// SetFileUnitConverter.
            /// </summary>
            /// <param name="converter">IImsUnitConverter</param>
            public void SetFileUnitConverter(IImsUnitConverter converter)
            {
                // The converter is kept by reference. It is returned by both FileUnitConverter
                // properties and is used by AcqTimeRange, TofBinWidth and MaxAcqTime; until it is
                // set, those three throw.
                m_fileUnitConverter = converter;
            }

            /// <summary>
            /// SetExtractDetails.
            /// </summary>
            /// <param name="extractDetails">IExtractDetailsMsSpec</param>
            public void SetExtractDetails(IExtractDetailsMsSpec extractDetails)
            {
                // The extract details object backs both TfsMsDetails properties as well as
                // IonPolarity and Polarity; until it is set, the two polarity getters throw.
                m_extractDetails = extractDetails;
            }

            /// <summary>
            /// SetHasHiLoFragData.
            /// </summary>
            /// <param name="flag">Flag indicating whether HiLoFragData exists</param>
            public void SetHasHiLoFragData(bool flag)
            {
                m_hasHiLoFragData = flag;
            }

            /// <summary>
            /// SetHasTgtMsMsData.
            /// </summary>
            /// <param name="flag">Flag indicating whether TargetedMsms data exists</param>
            public void SetHasTgtMsMsData(bool flag)
            {
                m_hasTgtMsMsData = flag;
            }

            /// <summary>
            /// SetHasTrapPressure
            /// </summary>
            /// <param name="flag">flag</param>
            public void SetHasTrapPressure(bool flag)
            {
                m_hasTrapPressure = flag;
            }

            /// <summary>
            /// SetInstrumentName.
            /// </summary>
            /// <param name="name">string</param>
            public void SetInstrumentName(string name)
            {
                m_instrumentName = name;
            }

            /// <summary>
            /// SetMaxNonTfsDriftBins.
            /// </summary>
            /// <param name="numBins">int</param>
            public void SetMaxNonTfsDriftBins(int numBins)
            {
                // The same value is reported as IImsFileInfo.MaxNonTfsDriftBins and as
                // IMidacFileInfo.MaxNonTfsMsPerFrame.
                m_maxNonTfsDriftBins = numBins;
            }

            /// <summary>
            /// SetMaxMassBin.
            /// </summary>
            /// <param name="maxBinIdx"></param>
            public void SetMaxMassBin(int maxBinIdx)
            {
                // The same value is reported as IImsFileInfo.MaxMassBin and as
                // IMidacFileInfo.MaxFlightTimeBin.
                m_maxMassBin = maxBinIdx;
            }

            /// <summary>
            /// SetMinMassBin.
            /// </summary>
            /// <param name="binNumber"></param>
            public void SetMinMassBin(int binNumber)
            {
                m_minMassBin = binNumber;
            }

            /// <summary>
            /// SetMeasurementType.
            /// </summary>
            /// <param name="theType">MeasurementType</param>
            public void SetMeasurementType(MeasurementType theType)
            {
                m_measurementType = theType;
            }

            /// <summary>
            /// SetNumFrames.
            /// </summary>
            /// <param name="numFrames">int</param>
            public void SetNumFrames(int numFrames)
            {
                m_numFrames = numFrames;
            }

            /// <summary>
            /// SetNumCycles.
            /// </summary>
            /// <param name="numCycles">int</param>
            public void SetNumCycles(int numCycles)
            {
                m_numCycles = numCycles;
            }

            /// <summary>
            /// SetSampleInfo.
            /// </summary>
            /// <param name="displayNames">List<string></param>
            /// <param name="values">List<string></param>
            /// <param name="units">List<string></param>
            public void SetSampleInfo(List<string> displayNames, List<string> values, List<string> units)
            {
                // The three lists are stored by reference without copying, and their lengths are
                // not checked against one another. SampleInfoData returns these same list objects.
                m_siDisplayNames = displayNames;
                m_siUnits = units;
                m_siValues = values;
            }

            /// <summary>
            /// SetSeparationTechnique.
            /// </summary>
            /// <param name="technique">SeparationTechnique</param>
            public void SetSeparationTechnique(SeparationTechnique technique)
            {
                m_separationTechnique = technique;
            }
            /// <summary>
            /// SetTfsStorageMode (public for testing).
            /// </summary>
            /// <param name="mode"></param>
            public void SetTfsStorageMode(MSStorageMode mode)
            {
                // Until this is called the mode stays Unspecified from the default constructor.
                m_tfsStorageMode = mode;
            }

            /// <summary>
            /// SetWholeFileCycleInfo.
            /// </summary>
            /// <param name="cycleInfo">List<IImsFrameCycleInfo></param>
            public void SetWholeFileCycleInfo(List<IImsFrameCycleInfo> cycleInfo)
            {
                // The list is stored by reference and FrameCycleInfo returns it unchanged, so
                // later edits by the caller are visible through this object.
                m_wholeFileCycleInfo = cycleInfo;
            }

            #region ========= IImsFileInfo ===========
            // These were implemented explicitly because the interface used to have two versions of 
            // "AcqTimeRange" defined - one returning Agilent.MassSpectrometry.IDoubleRange
            // and the other returning Agilent.MassSpectrometry.MIDAC.IDoubleRange. We do it this way
            // in case IImsFileInfo is ever extended to include other properties that are different 
            // versions of the same thing eg. TofBinWidth and IMidacFileInfo.TofBinWidth.
            Agilent.MassSpectrometry.MIDAC.IDoubleRange IImsFileInfo.AcqTimeRange
            {
                get
                {
                    // The converter's range is returned as-is, in whatever units it carries;
                    // MaxAcqTime is the member that converts to minutes.
                    if (m_fileUnitConverter != null)
                    {
                        return m_fileUnitConverter.AcqTimeRange;
                    }
                    throw new InvalidOperationException("FileUnitConverter not set; can't get AcqTimeRange");
                }
            }

            /// <summary>
            /// The clone gets its own copies of the converter, the extract details and the lists,
            /// but shares the calibration objects and list elements with this instance.
            /// </summary>
            IImsFileInfo IImsFileInfo.Clone()
            {
                return new ImsFileInfo(this);
            }

            Agilent.MassSpectrometry.ITofCal IImsFileInfo.DefaultTofCalibration(IonPolarity polarity)
            {
                // A polarity with no entry gives null rather than an exception, so callers must
                // check the result.
                if (m_defaultTofCalibration.ContainsKey(polarity))
                {
                    return m_defaultTofCalibration[polarity];
                }
                return null;
            }

            IImsUnitConverter IImsFileInfo.FileUnitConverter
            {
                get { return m_fileUnitConverter; }
            }

            IExtractDetailsMsSpec IImsFileInfo.TfsMsDetails
            {
                get { return m_extractDetails; }
            }

            IonPolarity IImsFileInfo.IonPolarity
            {
                get
                {
                    if (m_extractDetails == null)
                    {
                        throw new InvalidOperationException("Can't get IonPolarity; ExtractDetailsMsSpec not yet set");
                    }
                    else
                    {
                        return m_extractDetails.IonPolarity;
                    }
                }
            }

            MeasurementType IImsFileInfo.MeasurementType
            {
                get { return m_measurementType; }
            }

            int IImsFileInfo.MaxNonTfsDriftBins
            {
                get { return m_maxNonTfsDriftBins; }
            }

            int IImsFileInfo.MaxMassBin
            {
                get { return m_maxMassBin; }
            }

            int IImsFileInfo.MinMassBin
            {
                get { return m_minMassBin; }
            }

            int IImsFileInfo.NumCycles
            {
                get { return m_numCycles; }
            }

            /// <summary>
            /// The out values are the stored lists themselves, or null if SetSampleInfo was never
            /// called or was given nulls.
            /// </summary>
            void IImsFileInfo.SampleInfoData(out List<string> dispNames, out List<string> values, out List<string> units)
            {
                dispNames = m_siDisplayNames;
                values = m_siValues;
                units = m_siUnits;
            }

            SeparationTechnique IImsFileInfo.SeparationTechnique
            {
                get { return m_separationTechnique; }
            }

            Agilent.MassSpectrometry.DataAnalysis.MSStorageMode IImsFileInfo.TfsStorageMode
            {
                get { return m_tfsStorageMode; }
            }

            double IImsFileInfo.TofBinWidth
            {
                get
                {
                    // The bin width is not stored here; it is read from the converter on each
                    // access.
                    if (m_fileUnitConverter == null)
                    {
                        throw new InvalidOperationException("Can't get TOF BinWidth; UnitConverter not set");
                    }
                    else
                    {
                        return m_fileUnitConverter.TofBinWidth;
                    }
                }
            }

            List<IImsFrameCycleInfo> IImsFileInfo.FrameCycleInfo
            {
                get { return m_wholeFileCycleInfo; }
            }

            #endregion
            #region ===== IMidacFileInfo =====

            /// <summary>
            /// This is DateTime.MinValue until SetAcquisitionDate is called.
            /// </summary>
            DateTime IMidacFileInfo.AcquisitionDate
            {
                get { return m_acqDate; }
            }

            bool IMidacFileInfo.AcquisitionIsComplete
            {
                get { return m_acqComplete; }
            }

            string IMidacFileInfo.AcquisitionSofwareVersion
            {
                get { return m_acqSwVersion; }
            }

            string IMidacFileInfo.FilePath
            {
                get { return m_filePath; }
            }

            IMidacUnitConverter IMidacFileInfo.FileUnitConverter
            {
                get { return m_fileUnitConverter; }
            }

            bool IMidacFileInfo.HasHiLoFragData
            {
                get { return m_hasHiLoFragData; }
            }

            bool IMidacFileInfo.HasTgtMsMsData
            {
                get { return m_hasTgtMsMsData; }
            }

            bool IMidacFileInfo.FileHasTrapPressure
            {
                get { return m_hasTrapPressure; }
            }

            string IMidacFileInfo.DriftGas
            {
                get { return m_driftGas; }
            }

            string IMidacFileInfo.InstrumentName
            {
                get { return m_instrumentName; }
            }

            double IMidacFileInfo.MaxAcqTime
            {
                get
                {
                    if (m_fileUnitConverter == null)
                    {
                        throw new InvalidOperationException("FileUnitConverter not set; can't get AcqTimeRange");
                    }
                    Agilent.MassSpectrometry.MIDAC.IDoubleRange acqTimeRange = m_fileUnitConverter.AcqTimeRange;
                    // A null or empty range gives NaN instead of an exception. Otherwise the
                    // range's Max is taken; for example, a Max of 3.5 already in minutes is
                    // returned as 3.5 with no conversion.
                    if (!MIDAC.DoubleRange.IsNullOrEmpty(acqTimeRange))
                    {
                        double acqTime = acqTimeRange.Max;
                        if (acqTimeRange.Units != MidacUnits.Minutes)
                        {
                            // The ref argument is the local copy of Max, so the converted value is
                            // written into acqTime and the range object itself is not changed.
                            m_fileUnitConverter.Convert(acqTimeRange.Units, MidacUnits.Minutes, ref acqTime);
                        }
                        return acqTime;
                    }
                    else
                    {
                        return double.NaN;
                    }
                }
            }

            int IMidacFileInfo.MaxFlightTimeBin
            {
                get { return m_maxMassBin; }
            }

            int IMidacFileInfo.MaxNonTfsMsPerFrame
            {
                get { return m_maxNonTfsDriftBins; }
            }

            int IMidacFileInfo.NumFrames
            {
                get { return m_numFrames; }
            }

            Polarity IMidacFileInfo.Polarity
            {
                // The result comes from the IonPolarity getter, so it throws the same exception
                // when extract details are missing. The enum cast maps by underlying numeric
                // value, not by name.
                get { return (Polarity)(((IImsFileInfo)this).IonPolarity); }
            }

            IMidacMsDetailsSpec IMidacFileInfo.TfsMsDetails
            {
                // The same extract details object is returned here, typed as IMidacMsDetailsSpec.
                get { return m_extractDetails; }
            }

            IMidacFileInfo IMidacFileInfo.Clone()
            {
                return new ImsFileInfo(this);
            }

            #endregion

            private bool m_acqComplete;
            private DateTime m_acqDate;
            private string m_acqSwVersion;
            /// <summary>
            /// The dictionary is keyed by polarity; SetDefaultTofCalibration keeps at most one
            /// calibration per key.
            /// </summary>
            private Dictionary<IonPolarity, Agilent.MassSpectrometry.ITofCal> m_defaultTofCalibration;
            private string m_filePath;
            /// <summary>
            /// This stays null until SetFileUnitConverter is called; the getters that need it check
            /// it first and throw.
            /// </summary>
            private IImsUnitConverter m_fileUnitConverter;
            private IExtractDetailsMsSpec m_extractDetails;
            private bool m_hasHiLoFragData;
            private bool m_hasTgtMsMsData;
            private bool m_hasTrapPressure;
            private string m_instrumentName;
            private string m_driftGas;
            private int m_maxNonTfsDriftBins;
            private int m_maxMassBin;
            private MeasurementType m_measurementType;
            private int m_minMassBin;
            private int m_numFrames;
            private int m_numCycles;
            private List<string> m_siDisplayNames;
            private List<string> m_siValues;
            private List<string> m_siUnits;
            private SeparationTechnique m_separationTechnique;
            private MSStorageMode m_tfsStorageMode;
            /// <summary>
            /// The cycle info for the whole file is shared by reference with whoever set it or
            /// reads it through FrameCycleInfo.
            /// </summary>
            private List<IImsFrameCycleInfo> m_wholeFileCycleInfo;
        }
    }
}
