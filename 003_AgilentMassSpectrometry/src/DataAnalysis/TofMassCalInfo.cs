/*
 * Holds one default TOF mass calibration together with optional per-scan IRM and user override
 * coefficients, and answers calibration queries for a single scan, an inclusive scan range or a
 * scan list. The public TofCal lookups try a user override first, then an IRM override, and fall
 * back to the default calibration. The internal IrmTofCal and UserTofCal lookups look at one
 * source only and return null when it has nothing. Range and list queries average the traditional
 * A and To coefficients over the scans and build a new calibration from the default's steps using
 * those averages. The reader fills the dictionaries through the setters, and each dictionary
 * setter drops its cached sorted key array, which is rebuilt on the next nearest-lower-scan
 * search.
 */
using System;
using System.Collections.Generic;
using Agilent.MassSpectrometry;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal class TofMassCalInfo : ITofMassCalInfoInternal
    {
        /// <summary>
        /// Identifier of the default calibration, read back through ITofMassCalInfo.DefaultCalId.
        /// </summary>
        private short m_defMassCalId;
        private IonPolarity m_ionPolarity;
        private ITofCal m_defaultCalibration;
        /// <summary>
        /// Maps each scan number to the latest scan at or before it that carried IRM coefficients,
        /// or 0 if there was none yet; its keys drive the nearest-lower search in
        /// IrmScanNumberToUse.
        /// </summary>
        private Dictionary<Int32, Int32> m_irmScanDict;
        /// <summary>
        /// IRM coefficients keyed by scan number; a value is null for a scan that had no
        /// coefficients of its own.
        /// </summary>
        private Dictionary<Int32, ICoeffSet> m_irmCoeffDict;
        /// <summary>
        /// User override coefficients keyed by scan number; values may be null, and a null entry is
        /// treated as "no user override" for that scan.
        /// </summary>
        private Dictionary<Int32, ICoeffSet> m_userCoeffDict;
        /// <summary>
        /// Scan numbers assigned to this calibration, used when a range query passes 0 as either
        /// bound.
        /// </summary>
        private List<Int32> m_allScanNumbers;
        /// <summary>
        /// Running state while the reader loads IRM data: the last scan that supplied coefficients,
        /// 0 meaning none so far.
        /// </summary>
        private Int32 m_mostRecentIrmScanNumber;
        /// <summary>
        /// Sorted copy of the IrmScanDict keys for binary search; null means it must be rebuilt
        /// before use.
        /// </summary>
        private Int32[] m_irmScanNumbers;
        private Int32[] m_userScanNumbers;

        /// <summary>
        /// Starts empty with Undefined polarity, so the reader can give it the polarity of the
        /// first scan that refers to it.
        /// </summary>
        public TofMassCalInfo()
        {
            m_defMassCalId = 0;
            m_ionPolarity = IonPolarity.Undefined;
            m_defaultCalibration = null;
            m_irmCoeffDict = null;
            m_irmScanDict = null;
            m_allScanNumbers = null;
            m_mostRecentIrmScanNumber = 0;

            m_userCoeffDict = null;

            m_irmScanNumbers = null;
            m_userScanNumbers = null;
        }

        #region ITofMassCalInfoInternal Members
        public Int32 MostRecentIrmScanNumber
        {
            get { return m_mostRecentIrmScanNumber; }
            set { m_mostRecentIrmScanNumber = value; }
        }

        public Int16 DefaultMassCalId
        {
            set { m_defMassCalId = value; }
        }

        public IonPolarity IonPolarity
        {
            set { m_ionPolarity = value; }
        }

        public ITofCal DefaultCal
        {
            set { m_defaultCalibration = value; }
        }

        public Dictionary<Int32, Int32> IrmScanDict
        {
            get
            {
                return m_irmScanDict;
            }

            set
            {
                m_irmScanDict = value;
                m_irmScanNumbers = null;
            }
        }

        /// <summary>
        /// Replacing the IRM coefficients also drops the cached IRM key array, which is then
        /// rebuilt from IrmScanDict on the next search.
        /// </summary>
        public Dictionary<Int32, ICoeffSet> IrmCoeffSetDict
        {
            get
            {
                return m_irmCoeffDict;
            }

            set
            {
                m_irmCoeffDict = value;
                m_irmScanNumbers = null;
            }
        }

        public Dictionary<Int32, ICoeffSet> UserCoeffSetDict
        {
            get
            {
                return m_userCoeffDict;
            }

            set
            {
                m_userCoeffDict = value;
                m_userScanNumbers = null;
            }
        }

        public List<Int32> AllScanNumbersList
        {
            get
            {
                return m_allScanNumbers;
            }
            set
            {
                m_allScanNumbers = value;
            }
        }


        #endregion

        #region ITofMassCalInfo Members

        Int16 ITofMassCalInfo.DefaultCalId
        {
            get { return m_defMassCalId; }
        }

        IonPolarity ITofMassCalInfo.IonPolarity
        {
            get { return m_ionPolarity; }
        }

        ITofCal ITofMassCalInfo.DefaultTofCal
        {
            get { return m_defaultCalibration; }
        }

        /// <summary>
        /// Resolves user override, then IRM override, then the default; the result is null only
        /// when no override applies and no default calibration has been set.
        /// </summary>
        ITofCal ITofMassCalInfo.TofCal(Int32 scanNumber)
        {
            ITofCal cal = GetOverrideTofCalForScan(scanNumber, false, false);
            if (cal == null)
            {
                cal = m_defaultCalibration;
            }
            return cal;
        }

        /// <summary>
        /// A 0 in either bound selects every scan in AllScanNumbersList instead of the range, and
        /// that list must then be non-empty or an exception is thrown.
        /// </summary>
        ITofCal ITofMassCalInfo.TofCal(Int32 minScanNumber, Int32 maxScanNumber)
        {
            ITofCal cal = GetAvgOverrideTofCal(minScanNumber, maxScanNumber, false, false);
            if (cal == null)
            {
                cal = m_defaultCalibration;
            }
            return cal;
        }

        ITofCal ITofMassCalInfo.TofCal(List<Int32> scanNumberList)
        {
            ITofCal cal = GetAvgOverrideTofCal(scanNumberList, false, false);
            if (cal == null)
            {
                cal = m_defaultCalibration;
            }
            return cal;
        }

        /// <summary>
        /// After this call the IRM-only lookups return null and the combined lookups fall back to
        /// user overrides or the default.
        /// </summary>
        void ITofMassCalInfo.ClearIrmCalibration()
        {
            m_irmScanDict = null;
            m_irmCoeffDict = null;
            m_mostRecentIrmScanNumber = 0;
        }

        void ITofMassCalInfo.ClearUserCalibration()
        {
            m_userCoeffDict = null;
        }

        #endregion

        #region ITofMassCalInfoInternal Members

        /// <summary>
        /// Unlike the ITofMassCalInfo lookups, these return null instead of the default when the
        /// chosen source has nothing for the scans.
        /// </summary>
        ITofCal ITofMassCalInfoInternal.IrmTofCal(Int32 scanNumber)
        {
            return GetOverrideTofCalForScan(scanNumber, true, false);
        }

        ITofCal ITofMassCalInfoInternal.IrmTofCal(Int32 minScanNumber, Int32 maxScanNumber)
        {
            return GetAvgOverrideTofCal(minScanNumber, maxScanNumber, true, false);
        }

        ITofCal ITofMassCalInfoInternal.IrmTofCal(List<Int32> scanNumberList)
        {
            return GetAvgOverrideTofCal(scanNumberList, true, false);
        }

        ITofCal ITofMassCalInfoInternal.UserTofCal(Int32 scanNumber)
        {
            return GetOverrideTofCalForScan(scanNumber, false, true);
        }

        ITofCal ITofMassCalInfoInternal.UserTofCal(List<Int32> scanNumberList)
        {
            return GetAvgOverrideTofCal(scanNumberList, false, true);
        }

        ITofCal ITofMassCalInfoInternal.UserTofCal(Int32 minScanNumber, Int32 maxScanNumber)
        {
            return GetAvgOverrideTofCal(minScanNumber, maxScanNumber, false, true);
        }

        #endregion

        /// <summary>
        /// The first guard returns null when the one requested source is missing, and the second
        /// returns null when both are missing, so the coefficient lookup below always has at least
        /// one dictionary to search.
        /// </summary>
        private ITofCal GetOverrideTofCalForScan(Int32 scanNumber, bool irmOnly, bool userOnly)
        {
            if ((irmOnly && m_irmScanDict == null) ||
                (userOnly && m_userCoeffDict == null))
            {
                return null;
            }

            if (m_irmScanDict == null && m_userCoeffDict == null)
            {
                return null;
            }

            ICoeffSet coeffSet = GetOverrideCalCoefficients(scanNumber, irmOnly, userOnly);
            if (coeffSet == null)
            {
                return null;
            }

            return CreateOverrideTofCal(coeffSet);
        }

        private ITofCal GetAvgOverrideTofCal(Int32 minScanNumber, Int32 maxScanNumber, bool irmOnly, bool userOnly)
        {
            if ((irmOnly && m_irmScanDict == null) ||
                (userOnly && m_userCoeffDict == null))
            {
                return null;
            }

            if (m_irmScanDict == null && m_userCoeffDict == null)
            {
                return null;
            }

            List<Int32> scanNumberList = null;
            // Example: min 5 and max 7 build the list [5, 6, 7]; min 7 and max 5 build an empty
            // list, which averages to null so the caller falls back to the default.
            if (minScanNumber == 0 || maxScanNumber == 0)
            {
                if (m_allScanNumbers == null || m_allScanNumbers.Count == 0)
                {
                    throw new Exception("AllScanNumber list not set");
                }
                scanNumberList = m_allScanNumbers;
            }
            else
            {
                scanNumberList = new List<int>();
                for (Int32 scanNumber = minScanNumber; scanNumber <= maxScanNumber; scanNumber++)
                {
                    scanNumberList.Add(scanNumber);
                }
            }

            return GetAvgOverrideTofCal(scanNumberList, irmOnly, userOnly);
        }

        /// <summary>
        /// Averages A and To with equal weight per scan. Example: two scans with override A values
        /// of 1.0 and 3.0 give A = 2.0.
        /// </summary>
        private ITofCal GetAvgOverrideTofCal(List<Int32> scanNumberList, bool irmOnly, bool userOnly)
        {
            if ((irmOnly && m_irmScanDict == null) ||
                (userOnly && m_userCoeffDict == null))
            {
                return null;
            }

            if (m_irmScanDict == null && m_userCoeffDict == null)
            {
                return null;
            }

            // In combined mode a scan with no override adds the default coefficients, so it pulls
            // the average toward the default; in IRM-only or user-only mode such a scan is skipped
            // and not counted.
            bool useDefault = !(irmOnly || userOnly);
            Int32 numScans = 0;
            double sumA = 0.0;
            double sumTo = 0.0;
            // The default calibration must be set at this point, because its first step is read
            // here even in single-source mode.
            ICoeffSet defCoeffSet = GetDefaultCoeffSet();
            foreach (Int32 scanNumber in scanNumberList)
            {
                ICoeffSet coeffSet = GetOverrideCalCoefficients(scanNumber, irmOnly, userOnly);
                if (coeffSet != null)
                {
                    sumA += coeffSet.A;
                    sumTo += coeffSet.To;
                    numScans++;
                }
                else if (useDefault)
                {
                    sumA += defCoeffSet.A;
                    sumTo += defCoeffSet.To;
                    numScans++;
                }
            }
            // Reached when the list is empty, or when no scan had an override in single-source
            // mode.
            if (numScans == 0)
            {
                return null;
            }
            ICoeffSet tradCoeffs = new TradCoeffSet(sumA / numScans, sumTo / numScans);
            return CreateOverrideTofCal(tradCoeffs);
        }

        /// <summary>
        /// In combined mode a user override wins over an IRM override for the same scan; the
        /// matched key returned through keyScanNumber is not used here.
        /// </summary>
        private ICoeffSet GetOverrideCalCoefficients(Int32 scanNumber, bool irmOnly, bool userOnly)
        {
            Int32 keyScanNumber;
            if (userOnly)
            {
                return GetUserOverrideCoefficients(scanNumber, out keyScanNumber);
            }
            if (irmOnly)
            {
                return GetIrmOverrideCoefficients(scanNumber, out keyScanNumber);
            }
            ICoeffSet coeffSet = GetUserOverrideCoefficients(scanNumber, out keyScanNumber);
            if (coeffSet == null)
            {
                coeffSet = GetIrmOverrideCoefficients(scanNumber, out keyScanNumber);
            }
            return coeffSet;
        }

        /// <summary>
        /// Uses the user entry at the largest key not above the scan. Example: with keys {10, 20},
        /// scan 15 uses key 10 and scan 5 gets key 0, which returns null.
        /// </summary>
        private ICoeffSet GetUserOverrideCoefficients(Int32 scanNumber, out Int32 keyScanNumber)
        {
            Int32 keyNum = 0;
            ICoeffSet userCoeffSet = null;
            if (m_userCoeffDict != null && m_userCoeffDict.Count > 0)
            {
                keyNum = UserScanNumberToUse(scanNumber);
                
                // Even if there is a list entry, it may have a null calibration
                if (keyNum > 0 && m_userCoeffDict[keyNum] != null)
                {
                    userCoeffSet = m_userCoeffDict[keyNum];
                }
            }
            keyScanNumber = keyNum;
            return userCoeffSet;
        }

        /// <summary>
        /// Two-step lookup. Example: with IrmScanDict {10→10, 11→10, 12→12}, scan 11 maps to 10 and
        /// returns IrmCoeffSetDict[10]; scan 13 is absent, so the nearest lower key 12 is used.
        /// </summary>
        private ICoeffSet GetIrmOverrideCoefficients(Int32 scanNumber, out Int32 keyScanNumber)
        {
            Int32 keyNum = 0;
            ICoeffSet irmCoeffSet = null;
            if (irmCoeffSet == null && m_irmScanDict != null && m_irmScanDict.Count > 0)
            {
                // The scan map entry for the nearest lower scan names the scan whose IRM
                // coefficients apply; the coefficient dictionary is then indexed with that scan.
                keyNum = IrmScanNumberToUse(scanNumber);
                if (keyNum > 0)
                {
                    // A mapped value of 0 means no IRM coefficients had been seen yet at that
                    // scan. The mapped scan must also be a key of IrmCoeffSetDict, or the indexer
                    // below throws.
                    keyNum = m_irmScanDict[keyNum];
                }

                // Even if there is a list entry, it may have a null calibration
                if (keyNum > 0 && m_irmCoeffDict[keyNum] != null)
                {
                    irmCoeffSet = m_irmCoeffDict[keyNum];
                }
            }
            keyScanNumber = keyNum;
            return irmCoeffSet;
        }

        /// <summary>
        /// An exact key returns at once; otherwise a binary search over the sorted keys finds the
        /// largest key below the scan, with 0 meaning the scan lies before every key.
        /// </summary>
        private Int32 IrmScanNumberToUse(Int32 scanNumber)
        {
            if (m_irmScanDict.ContainsKey(scanNumber))
            {
                return scanNumber;
            }

            if (m_irmScanNumbers == null)
            {
                List<Int32> scanNumbers = new List<Int32>(m_irmScanDict.Keys);
                m_irmScanNumbers = scanNumbers.ToArray();
                Array.Sort(m_irmScanNumbers);
            }
            Int32 index = Array.BinarySearch(m_irmScanNumbers, scanNumber);
            if (index < 0)
            {
                // A negative result is the complement of the insertion point. Example: with keys
                // [10, 20, 30] and scan 25, BinarySearch returns ~2, so index 2 selects 20; scan 5
                // gives ~0, so the method returns 0.
                index = ~index;
                if (index == 0)
                {
                    return 0;
                }
                return m_irmScanNumbers[index - 1];
            }
            return scanNumber;
        }

        /// <summary>
        /// Same nearest-lower search as IrmScanNumberToUse, run over the user coefficient keys and
        /// their own cached sorted array.
        /// </summary>
        private Int32 UserScanNumberToUse(Int32 scanNumber)
        {
            if (m_userCoeffDict.ContainsKey(scanNumber))
            {
                return scanNumber;
            }

            if (m_userScanNumbers == null)
            {
                List<Int32> scanNumbers = new List<Int32>(m_userCoeffDict.Keys);
                m_userScanNumbers = scanNumbers.ToArray();
                Array.Sort(m_userScanNumbers);
            }
            Int32 index = Array.BinarySearch(m_userScanNumbers, scanNumber);
            if (index < 0)
            {
                index = ~index;
                if (index == 0)
                {
                    return 0;
                }
                return m_userScanNumbers[index - 1];
            }
            return scanNumber;
        }

        /// <summary>
        /// Starts from Clone of the default's first (traditional) step and overwrites only A and
        /// To, so the step's other settings carry over. A second polynomial step is appended
        /// unchanged, and any later steps are not included.
        /// </summary>
        private ITofCal CreateOverrideTofCal(ICoeffSet tradCoeffs)
        {
            ITofCal tofCal = new WtcCalibration();
            ITofCalStepTrad calStepTrad = ((ITofCalStepTrad)m_defaultCalibration.GetStep(0)).Clone();
            if (calStepTrad == null)
            {
                throw new Exception("TOF calibration without a traditional step is not supported");
            }
            calStepTrad.A = tradCoeffs.A;
            calStepTrad.To = tradCoeffs.To;
            tofCal.AppendStep(calStepTrad);
            
            if (m_defaultCalibration.StepCount() > 1)
            {
                ITofCalStepPoly calStepPoly = m_defaultCalibration.GetStep(1) as ITofCalStepPoly;
                if (calStepPoly == null)
                {
                    throw new Exception("TOF calibration with a non-polynomial second step is not supported");
                }
                tofCal.AppendStep(calStepPoly);
            }
            return tofCal;
        }

        /// <summary>
        /// Default coefficients come from the A and To of the default calibration's first step.
        /// </summary>
        private ICoeffSet GetDefaultCoeffSet()
        {
            ITofCalStepTrad calStepTrad = (m_defaultCalibration.GetStep(0) as ITofCalStepTrad);
            return new TradCoeffSet(calStepTrad.A, calStepTrad.To);
        }
    }

    /// <summary>
    /// Plain holder for the traditional A and To coefficients; Add sums another set into this one,
    /// component by component.
    /// </summary>
    internal class TradCoeffSet : ICoeffSet
    {
        private double m_a;
        private double m_to;
        #region ICoeffSet Members

        public TradCoeffSet(double a, double to)
        {
            m_a = a;
            m_to = to;
        }

        public void Add(ICoeffSet addend)
        {
            m_a += addend.A;
            m_to += addend.To;
        }

        double ICoeffSet.A
        {
            get { return m_a; }
            set { m_a = value; }
        }

        double ICoeffSet.To
        {
            get { return m_to; }
            set { m_to = value; }
        }

        #endregion
    }
}
