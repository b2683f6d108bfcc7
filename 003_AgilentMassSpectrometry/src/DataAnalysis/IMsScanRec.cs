/*
 * Declares the internal scan record used for filtering and spectrum lookup, built on the scan
 * record info interface. It carries cached flags and values used during reduction, the storage
 * mode and format ID chosen for this record, and a list of XSpecific data. It also has queries
 * that test the record against filter ranges and settings.
 */
using Agilent.MassSpectrometry.MIDAC;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal interface IMsScanRec : IBdaMsScanRecInfo2
    {
        #region Methods

        void ClearState();

        #endregion Methods

        #region Properties

        bool DwellStoredAsXSamplePeriod { get; set; }

        bool IsMzCheckInSpectrum { get; set; }
        // FacilitateReduction set this up to stop calls to MzCheckInSpectrum
        // and ExcludedDueToSaturation, otherwise, it would always call once for
        // each method
        bool IsExcludedDueToSaturation { get; set; }
        // filled in based on current storage mode setting and available formats...
        int SpectraFormatIDToUse { get; set; }

        // FacilitateReduction caches the compare value to reduce calls to
        // ExcludedDueToSaturation
        double PctSaturationCompareValue { get; set; }

        double MzOfInterestOrg { get; set; }
        MSStorageMode StorageModeToUse { get; set; }

        List<XSpecific_Struct> XSpecificDataList { get; set; }

        #endregion Properties

        #region Methods
        /// <summary>
        /// Returns the calibration ID, mass calibration offset and scan ID together through out
        /// parameters.
        /// </summary>
        void GetCalibrationInfo(out int calibID, out long massCalOffset, out int scanID);
        /// <summary>
        /// Picks spectrum params for a desired storage type. IsSpectrumFormatPresent tests whether
        /// that type is available.
        /// </summary>
        MSSpectrumParams GetSpectraParamToUse(DesiredMSStorageType desiredStorageMode);
        MSSpectrumParams GetSpectrumParams(int spectraID);
        List<int> GetAllSpectraParamIDs();
        int GetSpectraParamIDByIndex(int index);
        /// <summary>
        /// Each IsExists query returns whether the record matches. Several also return an
        /// isFilterOn out flag alongside the match result.
        /// </summary>
        bool IsExistsCollisionEnergy(IRange collisionEnergy, out bool isFilterOnCollisionEnergy);
        bool IsExistsFragmentorVoltage(IRange fragmentorVoltage, out bool isFilterOnFragmentor);
        bool IsExistsIonizationMode(MSFilterObject filterObject, IonizationMode ionMode, out bool isFilterOnIonizationMode);
        bool IsExistsIonPolarity(IonPolarity paramIonPolarityFilter, out bool isFilterOnIonPolarity);
        bool IsSpectrumFormatPresent(DesiredMSStorageType desiredStorageMode);
        bool IsExistsMSLevel(MSLevel paramMSLevelFilter);
        bool IsExistsMSScanType(MSFilterObject filterObject, MSScanType paramMSScanTypeFilter);
        bool IsExistsMzOfInterest(MSFilterObject filterObject, MSScanType paramMSScanTypeFilter, IRange[] paramMzOfInterestFilter);
        bool IsExistsQuadDetectorGain(IRange gainRange, out bool isFilterOnQuadDetectorGain);
        bool IsExistsQuadEMV(IRange emvRange, out bool isFilterOnQuadEMV);
        #endregion Methods
        /// <summary>
        /// Tests the record against two scan types and a list of file transitions.
        /// </summary>
        bool FilterRecordInfo(MSScanType scanType1, MSScanType scanType2, List<BDAFileTransitions> methodlist);
    }
}
