/*
 * Collects the drift-binned spectra of one ion mobility frame, stores each as a run-length
 * byte-compressed abundance array with its scan record, and updates frame-wide totals as each
 * spectrum arrives: base abundance and its bins, TIC, and first and last nonzero drift bin. The
 * total frame spectrum (TFS) is either summed from the added scans or supplied by the caller as a
 * profile, an encoded profile, a scan record or centroid arrays. FrameMethod and FrameId must be
 * set before any spectrum is added. FinalizeForStorage then runs once: it builds the TFS scan
 * record, can centroid it with a shared static peak finder, sorts the scans by drift bin and
 * assigns scan IDs. The index-based accessors read through that sorted order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Agilent.MassSpectrometry;
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    /// <summary>
    /// Registered for COM with an auto-dual class interface; members marked ComVisible(false) are
    /// left out of it.
    /// </summary>
    [ProgId("BaseDataAccess.FrameData")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    // Link this managed interop DLL to the BaseDataAccess COM definition
    [Guid("561F3F46-A75C-4686-8E74-F5987FD32A2A")]

    public class FrameData
    {
        /// <summary>
        /// Turns an int abundance array into encoded bytes plus metrics: first and last nonzero
        /// bin, maximum and its bin, counts and TIC. Every instance, copies included, creates its
        /// own.
        /// </summary>
        private RlzByteCompression m_byteCompressor;

        private bool m_autoAccumulateTfs;	// true if the user will provide profile TFS data; false if it needs to be accumulated from the frame's scans
        /// <summary>
        /// Set by FinalizeForStorage; a second call throws, and ProfileTfsSpecYArray and
        /// CentroidTfsSpecArrays return null until it is set.
        /// </summary>
        private bool m_finalized;
        /// <summary>
        /// Holds two values, x start and x step, built when FrameMethod is assigned; null until
        /// then.
        /// </summary>
        private double[] m_startDeltaArray;
        private IImsFrameRecord m_frameRecord;
        private IImsFrameMethod m_frameMethodRef;
        private CompressionScheme m_frameSpecCompressionScheme;
        /// <summary>
        /// Maps sorted position to insertion index after FinalizeForStorage. It is empty before
        /// that, so FrameSpectrumCount is 0 and indexing through it throws
        /// IndexOutOfRangeException.
        /// </summary>
        private int[] m_scanIdxArray;
        /// <summary>
        /// Drift bins in insertion order, parallel to m_scanRecords; also searched for duplicates
        /// by VerifyCanAddSpectrum.
        /// </summary>
        private List<Int16> m_driftBins;
        private List<ImsFrameScanRec> m_scanRecords;
        /// <summary>
        /// Encoded abundance arrays in insertion order; AddSpectrumScanRecord adds a scan record
        /// but no entry here.
        /// </summary>
        private List<byte[]> m_rlzAbundArrays;
        private ImsFrameScanRec m_tfsScanRec;
        /// <summary>
        /// Profile TFS abundances, with index 0 standing for m_tfsProfileFirstBin. Either the
        /// caller's array or an accumulator sized MinMsBin..MaxMsBin.
        /// </summary>
        private int[] m_tfsProfileAbundArray;
        private int m_tfsProfileNzPointCount;
        private int m_tfsProfileFirstBin;
        /// <summary>
        /// Encoded TFS profile, either supplied by the caller or produced in FinalizeForStorage.
        /// </summary>
        private byte[] m_tfsProfileAbundArrayRlz;
        private double[] m_tfsCentroidNsArray;
        private Int32[] m_tfsCentroidAbundArrayInt;
        private float[] m_tfsCentroidAbundArrayFloat;
        /// <summary>
        /// Running metrics of the accumulated TFS; compression in FinalizeForStorage replaces them
        /// with the compressor's metrics.
        /// </summary>
        private RlzArrayMetrics m_tfsMetrics;
        /// <summary>
        /// Long total of TFS abundances, used for the TFS record's TIC when m_tfsMetrics.Tic is
        /// negative.
        /// </summary>
        private long m_tfsMetricsLongTic;

        /// <summary>
        /// The peak finders are static, so every FrameData in the process shares them. The
        /// base-peak finder is built on first use; the centroid finder is cached together with the
        /// parameters it was built for.
        /// </summary>
        private static TofPfWrap s_BasePeakFinder = null;
        private static TofPfWrap s_CentroidPeakFinder = null;
        private static double s_lastCentroidDeltaT = 0;
        private static int s_lastCentroidNominalMassResolution = -1;

        /// <summary>
        /// Built lazily and tuned to return a single peak (MaxPeakCount 1) with every height and
        /// signal-to-noise threshold at zero; it refines the TFS base peak.
        /// </summary>
        private static TofPfWrap BasePeakFinder
        {
            get
            {
                if (s_BasePeakFinder == null)
                {
                    TofPfWrap pf = new TofPfWrap();
                    SpectrumParamWrapper spectrumParams = new SpectrumParamWrapper();
                    BaselineParamWrapper baselineParams = new BaselineParamWrapper();
                    baselineParams.FastBaseline = true;
                    PeakLocateParamWrapper peakLocateParams = new PeakLocateParamWrapper();
                    peakLocateParams.RequiredValley = 0.7;
                    PeakFilterParamWrapper peakFilterParams = new PeakFilterParamWrapper();
                    peakFilterParams.MaxPeakCount = 1;
                    peakFilterParams.PkHtThresholdAbs = 0;
                    peakFilterParams.PkHtThresholdDisplay = 0;
                    peakFilterParams.PkHtThresholdPct = 0;
                    peakFilterParams.PkSNRThreshold = 0;
                    pf.SetParameters(spectrumParams, baselineParams, peakLocateParams, peakFilterParams);
                    s_BasePeakFinder = pf;
                }

                return s_BasePeakFinder;
            }
        }

        /// <summary>
        /// Returns the cached centroid finder when deltaT and nominalMassResolution match the last
        /// call, otherwise builds a new one and replaces the cache. It keeps all peaks
        /// (MaxPeakCount 0) above an absolute height of 20 and a relative threshold of 0.01, with
        /// advanced parameters derived from the resolution and the sampling step. Example: calls
        /// with (0.5, 20000) and again (0.5, 20000) reuse one finder; a following (0.5, 10000)
        /// rebuilds it.
        /// </summary>
        private static TofPfWrap CentroidPeakFinder(double deltaT, int nominalMassResolution)
        {
            // The doubles are compared exactly, so only an identical step reuses the cached
            // finder.
            if (s_CentroidPeakFinder != null && deltaT == s_lastCentroidDeltaT && nominalMassResolution == s_lastCentroidNominalMassResolution)
            {
                return s_CentroidPeakFinder;
            }

            TofPfWrap pf = new TofPfWrap();
            SpectrumParamWrapper spectrumParams = new SpectrumParamWrapper();
            BaselineParamWrapper baselineParams = new BaselineParamWrapper();
            baselineParams.FastBaseline = true;
            PeakLocateParamWrapper peakLocateParams = new PeakLocateParamWrapper();
            peakLocateParams.RequiredValley = 0.7;
            PeakFilterParamWrapper peakFilterParams = new PeakFilterParamWrapper();
            peakFilterParams.MaxPeakCount = 0;
            peakFilterParams.PkHtThresholdAbs = 20;
            peakFilterParams.PkHtThresholdDisplay = 0;
            peakFilterParams.PkHtThresholdPct = 0.01;
            peakFilterParams.PkSNRThreshold = 0;

            AdvancedParamWrapper advParams = new AdvancedParamWrapper();
            // The advanced parameters are applied separately, after SetParameters.
            BdaPeakFindUtilities.AdjustAdvancedParameters(ref advParams, nominalMassResolution, deltaT);

            pf.SetParameters(spectrumParams, baselineParams, peakLocateParams, peakFilterParams);
            pf.SetAdvancedParameters(advParams);

            s_CentroidPeakFinder = pf;
            s_lastCentroidDeltaT = deltaT;
            s_lastCentroidNominalMassResolution = nominalMassResolution;

            return s_CentroidPeakFinder;
        }

        /// <summary>
        /// Starts with auto-accumulation off, so a TFS must be supplied unless the other
        /// constructor is used.
        /// </summary>
        public FrameData()
        {
            Init();
        }

        /// <summary>
        /// With autoAccumulateTfs true, each added spectrum is summed into the profile TFS; every
        /// AddTfsProfile* method turns it back off.
        /// </summary>
        public FrameData(bool autoAccumulateTfs)
        {
            Init();
            m_autoAccumulateTfs = autoAccumulateTfs;
        }

        /// <summary>
        /// Copy constructor. It duplicates the arrays and scan records, shares the frame method and
        /// gives the copy its own compressor.
        /// </summary>
        public FrameData(FrameData src)
        {
            CopyFrom(src);
        }

        /// <summary>
        /// Setting it also derives the x start and step; the value must be non-null, since it is
        /// dereferenced at once.
        /// </summary>
        public IImsFrameMethod FrameMethod
        {
            get
            {
                return m_frameMethodRef;
            }
            set
            {
                m_frameMethodRef = value;
                // Define the 2-value double[] to specify the x-axis start and delta.
                // We'll use this as a prototype for return ComX_StartDeltaArray.

                m_startDeltaArray = new double[2];
                // The start is the first bin times the period: MinMsBin 100 with FrameMsXPeriod
                // 0.5 gives start 50 and delta 0.5.
                m_startDeltaArray[0] = m_frameMethodRef.MinMsBin * m_frameMethodRef.FrameMsXPeriod;
                m_startDeltaArray[1] = m_frameMethodRef.FrameMsXPeriod;
            }
        }

        /// <summary>
        /// Returns the live record, not a copy.
        /// </summary>
        public IImsFrameRecord FrameBinRecord
        {
            get { return m_frameRecord; }
        }

        /// <summary>
        /// Each scan record receives this ID when it is added, so the ID is frozen once any scan is
        /// recorded.
        /// </summary>
        public Int16 FrameId
        {
            get { return m_frameRecord.FrameId; }
            set
            {
                if (m_scanRecords.Count > 0)
                {
                    throw new Exception("Cannot change the Frame ID after spectra have been added");
                }
                m_frameRecord.FrameId = value;
            }
        }

        public bool IsFinalizedForStorage
        {
            get { return m_finalized; }
        }

        /// <summary>
        /// Finalizes without centroiding. The -1 passed as nominal mass resolution is read only
        /// when centroiding, so it goes unused here.
        /// </summary>
        public void FinalizeForStorage(ref int nextScanId, ITofCal defaultCal)
        {
            int nanPlaceholder = -1;
            FinalizeForStorage(false, ref nextScanId, nanPlaceholder, defaultCal);
        }

        /// <summary>
        /// Builds the TFS scan record, then numbers the scans. The TFS takes nextScanId first and
        /// the frame's scans follow in ascending drift bin order; nextScanId is left one past the
        /// last ID used, so numbering can continue with the next frame. makeCentroidTfs and
        /// nominalMassResolution matter only when the profile TFS was auto-accumulated. defaultCal
        /// converts the base-peak time to m/z; when it is null, the TFS base-peak fields are not
        /// set. Throws if called twice.
        /// </summary>
        public void FinalizeForStorage(bool makeCentroidTfs, ref int nextScanId, int nominalMassResolution, ITofCal defaultCal)
        {
            if (m_finalized)
            {
                throw new Exception("Frame cannot be finalized for storage more than once");
            }
            // True when AddTfsProfileSpectrum (encoded form) or AddTfsProfileScanRecord supplied a
            // record and no raw profile exists; such a record only needs a scan ID below.
            bool tfsRecSupplied = (m_tfsScanRec != null && m_tfsProfileAbundArray == null);

            // =====================================
            // Generate TFS (Total frame spectrum)
            // =====================================
            if (m_tfsProfileAbundArray != null)
            {
                // Profile path, for a raw profile that was either accumulated or supplied by the
                // caller; any record set earlier is replaced.
                m_tfsScanRec = new ImsFrameScanRec();
                double tfsBasePeakNs = 0.0;
                double tfsBasePeakAbund = 0.0;

                if (m_autoAccumulateTfs)
                {
                    // Peak finding refines the base peak from the accumulated profile and may fill
                    // the centroid arrays, which the centroid section below then reads.
                    DoPeakFinding(makeCentroidTfs, nominalMassResolution, out tfsBasePeakNs, out tfsBasePeakAbund);
                }

                // Compresses only when no encoded form exists yet; the metrics and nonzero count
                // from compression overwrite the running ones.
                if (m_tfsProfileAbundArrayRlz == null)
                {
                    m_tfsMetrics = m_byteCompressor.Compress(m_tfsProfileFirstBin, m_tfsProfileAbundArray, out m_tfsProfileAbundArrayRlz);
                    // A negative Tic means the compressor did not compute one, so the profile is
                    // summed into a long instead.
                    if (m_tfsMetrics.Tic >= 0)
                    {
                        m_tfsMetricsLongTic = m_tfsMetrics.Tic;
                    }
                    else
                    {
                        // older version of compressor eplicitly needed computation of TIC
                        long sum = 0;
                        foreach (int x in m_tfsProfileAbundArray)
                        {
                            sum += x;
                        }
                        m_tfsMetricsLongTic = sum;
                    }
                    m_tfsProfileNzPointCount = m_tfsMetrics.NumNzValues;
                }

                // For a caller-supplied profile the base peak is simply the largest value, and its
                // bin times the period gives its time: bin 2000 at 0.5 gives 1000.
                if (!m_autoAccumulateTfs)
                {
                    tfsBasePeakAbund = m_tfsMetrics.MaxValue;
                    tfsBasePeakNs = m_tfsMetrics.MaxValueBin * m_frameMethodRef.FrameMsXPeriod;
                }

                if (defaultCal != null)
                {
                    m_tfsScanRec.TfsBasePeakAbund = tfsBasePeakAbund;
                    m_tfsScanRec.TfsBasePeakMz = defaultCal.TimeToMass(tfsBasePeakNs);
                }

                // Drift bin 0 marks the TFS record; VerifyCanAddSpectrum keeps real scans at 1 and
                // above.
                m_tfsScanRec.ImsDriftBin = 0;
                m_tfsScanRec.FrameId = m_frameRecord.FrameId;
                m_tfsScanRec.ScanId = nextScanId++;

                // Same TIC choice as above: the compressor's value when it gave one, else the long
                // sum.
                if (m_tfsMetrics.Tic >= 0)
                {
                    m_tfsScanRec.Tic = m_tfsMetrics.Tic;
                }
                else
                {
                    m_tfsScanRec.Tic = m_tfsMetricsLongTic;
                }

                // The base and nonzero bin fields come straight from the compression metrics, in
                // MS bin units.
                m_tfsScanRec.BaseAbund = m_tfsMetrics.MaxValue;
                m_tfsScanRec.BaseMsBin = m_tfsMetrics.MaxValueBin;
                m_tfsScanRec.FirstNonzeroMsBin = m_tfsMetrics.FirstNzBin;
                m_tfsScanRec.LastNonzeroMsBin = m_tfsMetrics.LastNzBin;
                m_tfsScanRec.MsProfPointCount = m_tfsMetrics.NumValues;
                m_tfsScanRec.MsProfNzPointCount = m_tfsProfileNzPointCount;
            }

            // =======================================
            // Calculate aggregate peak-related values	
            // =======================================
            if (m_tfsCentroidNsArray != null)
            {
                // Centroid path: counts the peaks and finds the x range, the tallest peak and the
                // sum of heights. Float heights are truncated, so 3.7 and 10.2 become 3 and 10,
                // giving a sum of 13 and a base peak at the x of the 10.2 peak. On equal heights
                // the earlier peak stays the base peak.
                int numCentroidPks = 0;
                double maxPkX = double.MinValue;
                double minPkX = double.MaxValue;
                double maxPkValue = 0;
                int maxPkHeight = 0;
                long peakSum = 0;

                for (int i = 0; i < m_tfsCentroidNsArray.Length; i++)
                {
                    double tof = m_tfsCentroidNsArray[i];
                    numCentroidPks++;
                    if (tof > maxPkX)
                    {
                        maxPkX = tof;
                    }
                    if (tof < minPkX)
                    {
                        minPkX = tof;
                    }
                    int height = 0;
                    if (m_tfsCentroidAbundArrayFloat != null)
                    {
                        height = (int)m_tfsCentroidAbundArrayFloat[i];
                    }
                    else if (m_tfsCentroidAbundArrayInt != null)
                    {
                        height = m_tfsCentroidAbundArrayInt[i];
                    }
                    else
                    {
                        // Centroid x values with no abundance array of either type throw here.
                        throw new Exception("Neither centroid TFS array exists; one must!");
                    }
                    if (height > maxPkHeight)
                    {
                        maxPkHeight = height;
                        maxPkValue = tof;
                    }
                    peakSum += height;
                }

                // The centroid data defines the record only when no profile record exists; its TIC
                // is then the sum of the truncated heights.
                if (m_tfsScanRec == null)
                {
                    m_tfsScanRec = new ImsFrameScanRec();
                    m_tfsScanRec.ImsDriftBin = 0;
                    m_tfsScanRec.FrameId = m_frameRecord.FrameId;
                    m_tfsScanRec.ScanId = nextScanId++;
                    m_tfsScanRec.Tic = peakSum;
                    if (defaultCal != null)
                    {
                        m_tfsScanRec.TfsBasePeakAbund = maxPkHeight;
                        m_tfsScanRec.TfsBasePeakMz = defaultCal.TimeToMass(maxPkValue);
                    }
                }
                m_tfsScanRec.MsPeakPointCount = numCentroidPks;
                // With no peaks, the min and max x fields are left unset rather than given the
                // starting extremes.
                if (numCentroidPks > 0)
                {
                    m_tfsScanRec.MsPeakMaxX = maxPkX;
                    m_tfsScanRec.MsPeakMinX = minPkX;
                }
            }

            // With no TFS of any kind, a record with zero TIC is still made, so the frame has a
            // TFS scan ID and ValidateForStorage passes.
            if (m_tfsScanRec == null)
            {
                // no profile and no centroid, but let's constuct just a little something
                m_tfsScanRec = new ImsFrameScanRec();
                m_tfsScanRec.ImsDriftBin = 0;
                m_tfsScanRec.FrameId = m_frameRecord.FrameId;
                m_tfsScanRec.ScanId = nextScanId++;
                m_tfsScanRec.Tic = 0;
            }
            else if (tfsRecSupplied)
            {
                m_tfsScanRec.ScanId = nextScanId++;
            }

            // =====================================
            // Sort scans into ascending drift bin order
            // =====================================

            m_scanIdxArray = new int[m_driftBins.Count];
            // The index array starts as the identity and is sorted together with a copy of the
            // drift bins, so m_driftBins itself keeps insertion order.
            for (int i = 0; i < m_scanIdxArray.Length; i++)
            {
                m_scanIdxArray[i] = i;
            }
            Int16[] driftBinArr = m_driftBins.ToArray();		// get as array
            // Example: bins added as 5, 2, 9 leave the indices 1, 0, 2 after sorting.
            Array.Sort(driftBinArr, m_scanIdxArray);			// (on the array) sort BOTH drift bins and scan IDs together

            // =======================================================
            // Use the original scan sequence id to identify each scan
            // =======================================================

            for (int j = 0; j < m_scanIdxArray.Length; j++)
            {
                // Continuing the example with nextScanId at 11 after the TFS took 10: the scan
                // added second (bin 2) gets 11, the first (bin 5) gets 12 and the third (bin 9)
                // gets 13.
                int origIdx = m_scanIdxArray[j];
                ImsFrameScanRec sr = m_scanRecords[origIdx];
                sr.ScanId = nextScanId++;
            }

            // Set last, so a throw above leaves the frame unfinalized, although nextScanId may
            // already have advanced.
            m_finalized = true;
        }

        /// <summary>
        /// Takes a full uncompressed profile that starts at MinMsBin: 901 values with MinMsBin 100
        /// end at bin 1000, which must not exceed MaxMsBin. Compressing, recording, updating the
        /// frame totals and accumulating the TFS run in that order. A spectrum with no nonzero
        /// value is dropped after validation without recording its drift bin, so that bin can be
        /// added again.
        /// </summary>
        public void AddSpectrum(Int16 driftBin, int[] abundArray)
        {
            VerifyCanAddSpectrum(driftBin);

            ImsFrameScanRec scanRec = new ImsFrameScanRec();
            byte[] compressedArray;
            int firstBin = m_frameMethodRef.MinMsBin;
            int lastBin = firstBin + abundArray.Length - 1;
            if (lastBin > m_frameMethodRef.MaxMsBin)
            {
                throw new Exception(string.Format("Ending bin ({0}) is greater than the ImsFrameMethod value ({1})", lastBin, m_frameMethodRef.MaxMsBin));
            }
            if (!AS_Compress(driftBin, abundArray, scanRec, firstBin, out compressedArray))
            {
                return;
            }
            AS_RecordFrameScanData(driftBin, scanRec, compressedArray);			// drift bin, scanrec, compressed array
            AS_UpdateFrameAttributes(driftBin, scanRec);						// drift bin, scanRec
            AS_AccumTfsData(abundArray, firstBin);								// abund array, firstBin
        }

        /// <summary>
        /// Appends to the three insertion-ordered lists together, keeping their indices aligned.
        /// </summary>
        private void AS_RecordFrameScanData(Int16 driftBin, ImsFrameScanRec scanRec, byte[] compressedArray)
        {
            m_driftBins.Add(driftBin);
            m_scanRecords.Add(scanRec);
            m_rlzAbundArrays.Add(compressedArray);
        }

        /// <summary>
        /// Does nothing unless auto-accumulating; the accumulator is allocated on first use and
        /// only positive values are added.
        /// </summary>
        private void AS_AccumTfsData(int[] abundArray, int firstBin)
        {
            if (m_autoAccumulateTfs)
            {
                InitializeProfileTfs();
                for (int i = 0; i < abundArray.Length; i++)
                {
                    AccumulateProfileTfs(firstBin + i, abundArray[i]);
                }
            }
        }

        /// <summary>
        /// Folds one scan into the frame totals. A higher base abundance wins, and on a tie the
        /// lower drift bin wins. A NaN frame base abundance or TIC counts as unset, and so do
        /// negative first and last nonzero drift bins.
        /// </summary>
        private void AS_UpdateFrameAttributes(Int16 driftBin, ImsFrameScanRec scanRec)
        {
            // check peak attributes
            if (double.IsNaN(m_frameRecord.FrameBaseAbund) || scanRec.BaseAbund > m_frameRecord.FrameBaseAbund)
            {
                m_frameRecord.FrameBaseAbund = scanRec.BaseAbund;
                m_frameRecord.FrameBaseDriftBin = driftBin;
                m_frameRecord.FrameBaseMsBin = scanRec.BaseMsBin;
            }
            else if (scanRec.BaseAbund == m_frameRecord.FrameBaseAbund)
            {
                if (driftBin < m_frameRecord.FrameBaseDriftBin)
                {
                    m_frameRecord.FrameBaseDriftBin = driftBin;
                    m_frameRecord.FrameBaseMsBin = scanRec.BaseMsBin;
                }
            }
            // Only scans with a base bin of 0 or more count toward the TIC and the nonzero drift
            // range, and the TIC adds only positive scan TICs.
            if (scanRec.BaseMsBin >= 0)
            {
                // skip NaN values
                if (scanRec.Tic > 0) {
                    if (double.IsNaN(m_frameRecord.FrameTic))
                    {
                        m_frameRecord.FrameTic = scanRec.Tic;
                    }
                    else
                    {
                        m_frameRecord.FrameTic += scanRec.Tic;
                    }
                }
                if (m_frameRecord.FirstNonzeroDriftBin < 0 || (driftBin < m_frameRecord.FirstNonzeroDriftBin))
                {
                    m_frameRecord.FirstNonzeroDriftBin = driftBin;
                }
                if (m_frameRecord.LastNonzeroDriftBin < 0 || (driftBin > m_frameRecord.LastNonzeroDriftBin))
                {
                    m_frameRecord.LastNonzeroDriftBin = driftBin;
                }
            }
        }

        /// <summary>
        /// Compresses one scan and fills its record. Returns false, with the record still blank,
        /// when the compressor reports no nonzero bin (negative FirstNzBin).
        /// </summary>
        private bool AS_Compress(Int16 driftBin, int[] abundArray, ImsFrameScanRec scanRec,	//ByRef
                int firstBin, out byte[] compressedArray								// ByRef
        ) {
            RlzArrayMetrics mets = m_byteCompressor.Compress(firstBin, abundArray, out compressedArray);
            if (mets.FirstNzBin < 0)
            {
                return false;	// scan was empty; do not do anything
            }

            scanRec.ImsDriftBin = driftBin;
            scanRec.FrameId = m_frameRecord.FrameId;
            scanRec.BaseAbund = mets.MaxValue;
            scanRec.BaseMsBin = mets.MaxValueBin;
            scanRec.MsProfPointCount = mets.NumValues;
            scanRec.MsProfNzPointCount = mets.NumNzValues;
            if (mets.Tic >= 0)
            {
                scanRec.Tic = mets.Tic;
            }
            else
            {
                // Same fallback as for the TFS: sums the raw array into a long when the compressor
                // reports no TIC.
                long sum = 0;
                foreach (int x in abundArray)
                {
                    sum += x;
                }
                scanRec.Tic = sum;
            }
            if (mets.MaxValueBin >= 0)
            {
                scanRec.FirstNonzeroMsBin = mets.FirstNzBin;
                scanRec.LastNonzeroMsBin = mets.LastNzBin;
            }
            // Size of the uncompressed profile, four bytes per value plus 16: 1000 values give
            // 4016.
            scanRec.MsProfFullByteCount = (abundArray.Length * 4) + 16;

            return true;
        }

        /// <summary>
        /// Takes an already RlzByte-encoded spectrum with caller-supplied metrics. The bins from
        /// metrics.FirstBin across NumValues must lie within MinMsBin..MaxMsBin: FirstBin 100 with
        /// NumValues 901 needs a MaxMsBin of at least 1000. Unlike the raw overload, it records an
        /// empty spectrum too. Frame totals follow the rules of AS_UpdateFrameAttributes, and with
        /// auto-accumulation the encoded array is decoded into the TFS bin by bin.
        /// </summary>
        public void AddSpectrum(Int16 driftBin, RlzArrayMetrics metrics, byte[] encodedArray)
        {
            VerifyCanAddSpectrum(driftBin);

            // The scheme is read from the encoded bytes at offset 0.
            if (RlzUtilities.RlzScheme(encodedArray, 0) != (int)(CompressionScheme.RlzByte))
            {
                throw new Exception("Frame spectra must be RlzByte encoded");
            }

            if (metrics.FirstBin < m_frameMethodRef.MinMsBin)
            {
                throw new Exception(string.Format("Starting bin ({0}) is less than the ImsFrameMethod value ({1})", metrics.FirstBin, m_frameMethodRef.MinMsBin));
            }

            int lastBin = metrics.FirstBin + metrics.NumValues - 1;
            if (lastBin > m_frameMethodRef.MaxMsBin)
            {
                throw new Exception(string.Format("Ending bin ({0}) is greater than the ImsFrameMethod value ({1})", lastBin, m_frameMethodRef.MaxMsBin));
            }

            ImsFrameScanRec scanRec = new ImsFrameScanRec();
            scanRec.ImsDriftBin = driftBin;
            scanRec.FrameId = m_frameRecord.FrameId;
            scanRec.BaseAbund = metrics.MaxValue;
            scanRec.BaseMsBin = metrics.MaxValueBin;
            scanRec.MsProfPointCount = metrics.NumValues;
            scanRec.MsProfNzPointCount = metrics.NumNzValues;
            // When the metrics Tic is negative, the record's TIC is not set.
            if (metrics.Tic >= 0)
            {
                scanRec.Tic = metrics.Tic;
            }
            else
            {
                metrics.Tic = int.MaxValue;		// pretty sure we didn't store it
            }
            if (metrics.MaxValueBin >= 0)
            {
                scanRec.FirstNonzeroMsBin = metrics.FirstNzBin;
                scanRec.LastNonzeroMsBin = metrics.LastNzBin;
            }
            // Here the byte count is the encoded length plus 16.
            scanRec.MsProfFullByteCount = encodedArray.Length + 16;

            m_driftBins.Add(driftBin);
            m_scanRecords.Add(scanRec);
            m_rlzAbundArrays.Add(encodedArray);

            // check peak attributes
            if (double.IsNaN(m_frameRecord.FrameBaseAbund) || scanRec.BaseAbund > m_frameRecord.FrameBaseAbund)
            {
                m_frameRecord.FrameBaseAbund = scanRec.BaseAbund;
                m_frameRecord.FrameBaseDriftBin = driftBin;
                m_frameRecord.FrameBaseMsBin = scanRec.BaseMsBin;
            }
            else if (scanRec.BaseAbund == m_frameRecord.FrameBaseAbund)
            {
                if (driftBin < m_frameRecord.FrameBaseDriftBin)
                {
                    m_frameRecord.FrameBaseDriftBin = driftBin;
                    m_frameRecord.FrameBaseMsBin = scanRec.BaseMsBin;
                }
            }
            if (scanRec.BaseMsBin >= 0)
            {
                // skip NaN values
                if (scanRec.Tic > 0)
                {
                    if (double.IsNaN(m_frameRecord.FrameTic))
                    {
                        m_frameRecord.FrameTic = scanRec.Tic;
                    }
                    else
                    {
                        m_frameRecord.FrameTic += scanRec.Tic;
                    }
                }
                if (m_frameRecord.FirstNonzeroDriftBin < 0 || (driftBin < m_frameRecord.FirstNonzeroDriftBin))
                {
                    m_frameRecord.FirstNonzeroDriftBin = driftBin;
                }
                if (m_frameRecord.LastNonzeroDriftBin < 0 || (driftBin > m_frameRecord.LastNonzeroDriftBin))
                {
                    m_frameRecord.LastNonzeroDriftBin = driftBin;
                }
            }

            if (m_autoAccumulateTfs)
            {
                InitializeProfileTfs();
                int scanBin, scanAbund;
                // Iterates decoded (bin, abundance) pairs from metrics.FirstBin;
                // AccumulateProfileTfs skips the non-positive ones.
                IRlzArrayIterator rlzIter = RlzUtilities.RlzIterator(metrics.FirstBin, encodedArray, 0);
                while (rlzIter.Next(out scanBin, out scanAbund))
                {
                    AccumulateProfileTfs(scanBin, scanAbund);
                }
            }		// auto accumulate TFS
        }

        /// <summary>
        /// Records a copy of the caller's scan record with its drift bin and frame ID overwritten.
        /// It adds no abundance array and nothing to the auto-accumulated TFS, but updates the
        /// frame totals by the same rules as the other overloads.
        /// </summary>
        public void AddSpectrumScanRecord(Int16 driftBin, ImsFrameScanRec imsScanRec)
        {
            VerifyCanAddSpectrum(driftBin);

            ImsFrameScanRec scanRec = new ImsFrameScanRec(imsScanRec);
            scanRec.ImsDriftBin = driftBin;
            scanRec.FrameId = m_frameRecord.FrameId;

            m_driftBins.Add(driftBin);
            m_scanRecords.Add(scanRec);

            // check peak attributes
            if (double.IsNaN(m_frameRecord.FrameBaseAbund) || scanRec.BaseAbund > m_frameRecord.FrameBaseAbund)
            {
                m_frameRecord.FrameBaseAbund = scanRec.BaseAbund;
                m_frameRecord.FrameBaseDriftBin = driftBin;
                m_frameRecord.FrameBaseMsBin = scanRec.BaseMsBin;
            }
            else if (scanRec.BaseAbund == m_frameRecord.FrameBaseAbund)
            {
                if (driftBin < m_frameRecord.FrameBaseDriftBin)
                {
                    m_frameRecord.FrameBaseDriftBin = driftBin;
                    m_frameRecord.FrameBaseMsBin = scanRec.BaseMsBin;
                }
            }
            if (scanRec.BaseMsBin >= 0)
            {
                // skip NaN values
                if (scanRec.Tic > 0)
                {
                    if (double.IsNaN(m_frameRecord.FrameTic))
                    {
                        m_frameRecord.FrameTic = scanRec.Tic;
                    }
                    else
                    {
                        m_frameRecord.FrameTic += scanRec.Tic;
                    }
                }
                if (m_frameRecord.FirstNonzeroDriftBin < 0 || (driftBin < m_frameRecord.FirstNonzeroDriftBin))
                {
                    m_frameRecord.FirstNonzeroDriftBin = driftBin;
                }
                if (m_frameRecord.LastNonzeroDriftBin < 0 || (driftBin > m_frameRecord.LastNonzeroDriftBin))
                {
                    m_frameRecord.LastNonzeroDriftBin = driftBin;
                }
            }
        }

        /// <summary>
        /// Supplies a raw profile TFS and turns auto-accumulation off; the array is kept by
        /// reference, and compression and metrics wait for FinalizeForStorage. The first bin is
        /// startNs divided by the period, truncated: 1000.2 with period 0.5 gives 2000.
        /// </summary>
        public void AddTfsProfileSpectrum(double startNs, int[] abundArray)
        {
            m_autoAccumulateTfs = false;

            m_tfsProfileAbundArray = abundArray;
            m_tfsProfileAbundArrayRlz = null;
            m_tfsProfileNzPointCount = 0;
            m_tfsProfileFirstBin = (int)(startNs / m_frameMethodRef.FrameMsXPeriod);
        }

        /// <summary>
        /// Supplies an already encoded TFS with its metrics and base peak; FinalizeForStorage only
        /// adds the scan ID to the record built here.
        /// </summary>
        public void AddTfsProfileSpectrum(double basePeakAbund, double basePeakMz, RlzArrayMetrics metrics, byte[] encodedArray)
        {
            m_autoAccumulateTfs = false;

            m_tfsProfileAbundArrayRlz = encodedArray;
            m_tfsProfileFirstBin = metrics.FirstBin;
            m_tfsProfileNzPointCount = metrics.NumNzValues;
            m_tfsScanRec = new ImsFrameScanRec();
            m_tfsScanRec.TfsBasePeakAbund = basePeakAbund;
            m_tfsScanRec.TfsBasePeakMz = basePeakMz;
            m_tfsScanRec.MsProfPointCount = metrics.NumValues;
            m_tfsScanRec.MsProfNzPointCount = metrics.NumNzValues;
            m_tfsScanRec.BaseAbund = metrics.MaxValue;
            m_tfsScanRec.BaseMsBin = metrics.MaxValueBin;
            m_tfsScanRec.FirstNonzeroMsBin = metrics.FirstNzBin;
            m_tfsScanRec.FrameId = m_frameRecord.FrameId;
            m_tfsScanRec.LastNonzeroMsBin = metrics.LastNzBin;
            m_tfsScanRec.MsProfNzPointCount = m_tfsProfileNzPointCount;
        }

        /// <summary>
        /// Takes a copy of a complete TFS scan record plus the caller's base-peak values;
        /// FinalizeForStorage only assigns its scan ID.
        /// </summary>
        public void AddTfsProfileScanRecord(int FirstBin, double basePeakAbund, double basePeakMz, ImsFrameScanRec imsScanRec)
        {
            m_autoAccumulateTfs = false;

            m_tfsProfileFirstBin = FirstBin;
            m_tfsScanRec = new ImsFrameScanRec(imsScanRec);
            m_tfsScanRec.TfsBasePeakAbund = basePeakAbund;
            m_tfsScanRec.TfsBasePeakMz = basePeakMz;
            m_tfsScanRec.FrameId = m_frameRecord.FrameId;
        }

        /// <summary>
        /// Both arrays are kept by reference, and the abundance array is read at every index of
        /// nsArray. Setting one abundance type clears the other, and supplying centroids stops
        /// DoPeakFinding from replacing them.
        /// </summary>
        public void AddTfsCentroidSpectrum(double[] nsArray, float[] abundArray)
        {
            m_tfsCentroidNsArray = nsArray;
            m_tfsCentroidAbundArrayFloat = abundArray;
            m_tfsCentroidAbundArrayInt = null;
        }

        public void AddTfsCentroidSpectrum(double[] nsArray, Int32[] abundArray)
        {
            m_tfsCentroidNsArray = nsArray;
            m_tfsCentroidAbundArrayInt = abundArray;
            m_tfsCentroidAbundArrayFloat = null;
        }

        /// <summary>
        /// Zero until FinalizeForStorage builds the sorted index, unlike FrameScanCount, which
        /// counts records as they are added.
        /// </summary>
        public Int32 FrameSpectrumCount
        {
            get
            {
                return m_scanIdxArray.Length;
            }
        }

        public double[] XStartDeltaArray
        {
            get
            {
                return m_startDeltaArray;
            }
        }

        public CompressionScheme FrameSpecYArrayCompression
        {
            get
            {
                return m_frameSpecCompressionScheme;
            }
        }

        /// <summary>
        /// specIdx is a position in ascending drift bin order, mapped back to insertion order.
        /// </summary>
        public byte[] FrameSpecYArray(Int32 specIdx)
        {
            int i = m_scanIdxArray[specIdx];
            return m_rlzAbundArrays[i];
        }

        public Int32 ComDummy_FrameSpecYArrayList
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Same sorted-position lookup as FrameSpecYArray.
        /// </summary>
        public ImsFrameScanRec FrameSpecScanRec(Int32 specIdx)
        {
            int i = m_scanIdxArray[specIdx];

            return m_scanRecords[i];
        }

        public Int32 ComDummy_FrameSpecScanRecList
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Reports RlzByte whatever way the TFS was supplied.
        /// </summary>
        public CompressionScheme TfsSpecYArrayCompression
        {
            get
            {
                return CompressionScheme.RlzByte;
            }
        }

        public Int32 ComDummy_CentroidTfsSpecArrays
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Null before finalization or when no encoded profile exists.
        /// </summary>
        public byte[] ProfileTfsSpecYArray
        {
            get
            {
                if (IsFinalizedForStorage == false || m_tfsProfileAbundArrayRlz == null)
                {
                    return null;
                }
                return m_tfsProfileAbundArrayRlz;
            }
        }

        /// <summary>
        /// Bin of the first profile TFS value; with auto-accumulation this is MinMsBin.
        /// </summary>
        public Int32 ProfileTfsSpecFirstBin
        {
            get
            {
                return m_tfsProfileFirstBin;
            }
        }

        public ImsFrameScanRec TfsScanRecord
        {
            get
            {
                return m_tfsScanRec;
            }
        }

        /// <summary>
        /// Passes whenever a TFS scan record exists, and FinalizeForStorage leaves one in every
        /// path that does not throw.
        /// </summary>
        public bool ValidateForStorage(out string validationMsg)
        {
            validationMsg = string.Empty;

            if (m_tfsScanRec == null)
            {
                validationMsg = "FrameData has not been finalized for storage";
                return false;
            }
            return true;
        }

        public Int32 FrameScanCount
        {
            get
            {
                return m_scanRecords.Count;
            }
        }

        /// <summary>
        /// Returns the internal list in insertion order, not drift bin order; changes made through
        /// it alter this frame.
        /// </summary>
        [ComVisible(false)]
        public List<byte[]> FrameSpecYArrayList
        {
            get
            {
                return m_rlzAbundArrays;
            }
        }

        /// <summary>
        /// Internal list in insertion order; the ScanId values set at finalization carry the drift
        /// bin order.
        /// </summary>
        [ComVisible(false)]
        public List<ImsFrameScanRec> FrameSpecScanRecList
        {
            get
            {
                return m_scanRecords;
            }
        }

        /// <summary>
        /// Returns the x values followed by one abundance array. The float array is preferred when
        /// both exist, as they do after DoPeakFinding. Null before finalization.
        /// </summary>
        [ComVisible(false)]
        public List<Array> CentroidTfsSpecArrays
        {
            get
            {
                if (IsFinalizedForStorage == false || (m_tfsCentroidAbundArrayInt == null && m_tfsCentroidAbundArrayFloat == null))
                {
                    return null;
                }
                List<Array> list = new List<Array>();
                list.Add(m_tfsCentroidNsArray);
                if (m_tfsCentroidAbundArrayFloat != null)
                {
                    list.Add(m_tfsCentroidAbundArrayFloat);
                }
                else
                {
                    list.Add(m_tfsCentroidAbundArrayInt);
                }

                return list;
            }
        }

        /// <summary>
        /// Resets every field. A placeholder frame record with an x period of 1 lets the frame ID
        /// be set before any FrameMethod.
        /// </summary>
        private void Init()
        {
            m_byteCompressor = new RlzByteCompression();
            m_autoAccumulateTfs = false;

            m_finalized = false;

            // make these default values to use if the caller only AddScans without creating an ImsFrameMethod or IIMsFrameBinRecord
            double msXPeriod = 1;
            IImsFrameBinRecord frameInfo = new ImsFrameBinRecord(msXPeriod);
            m_frameRecord = new FrameDataFrameRecord(frameInfo);
            m_frameMethodRef = null;
            m_frameSpecCompressionScheme = CompressionScheme.RlzByte;
            m_scanIdxArray = new int[0];
            m_driftBins = new List<Int16>();
            m_scanRecords = new List<ImsFrameScanRec>();
            m_rlzAbundArrays = new List<byte[]>();
            m_startDeltaArray = null;

            m_tfsCentroidAbundArrayInt = null;
            m_tfsCentroidAbundArrayFloat = null;
            m_tfsCentroidNsArray = null;
            m_tfsProfileAbundArray = null;
            m_tfsProfileAbundArrayRlz = null;
            m_tfsProfileNzPointCount = -1;
            m_tfsScanRec = null;
            m_tfsProfileFirstBin = 0;
            m_tfsMetrics = new RlzArrayMetrics();
            m_tfsMetricsLongTic = 0;
        }

        /// <summary>
        /// Allocates the accumulator once, spanning MinMsBin..MaxMsBin, so 100..1000 gives 901
        /// ints; later calls keep the existing array.
        /// </summary>
        private void InitializeProfileTfs()
        {
            if (m_tfsProfileAbundArray == null)
            {
                m_tfsProfileFirstBin = m_frameMethodRef.MinMsBin;
                m_tfsProfileNzPointCount = 0;
                int tfsSpecLength = m_frameMethodRef.MaxMsBin - m_tfsProfileFirstBin + 1;
                m_tfsProfileAbundArray = new int[tfsSpecLength];
            }
        }

        /// <summary>
        /// Adds one positive abundance at a bin and updates the running metrics. The index is the
        /// bin minus the first bin, so bin 150 with MinMsBin 100 lands in slot 50. The nonzero
        /// count rises once per positive contribution, so a bin hit by several scans is counted
        /// each time; FinalizeForStorage replaces the count with the compressor's. The maximum is
        /// tracked on the summed values.
        /// </summary>
        private void AccumulateProfileTfs(int bin, int abund)
        {
            if (abund <= 0)
            {
                return;
            }

            m_tfsMetricsLongTic += abund;
            m_tfsMetrics.Tic += abund;
            int accumIdx = bin - m_tfsProfileFirstBin;
            m_tfsProfileAbundArray[accumIdx] += abund;
            if (abund > 0)
            {
                m_tfsProfileNzPointCount++;
            }
            if (m_tfsMetrics.FirstNzBin < 0 || bin < m_tfsMetrics.FirstNzBin)
            {
                m_tfsMetrics.FirstNzBin = bin;
            }
            if (bin > m_tfsMetrics.LastNzBin)
            {
                m_tfsMetrics.LastNzBin = bin;
            }
            if (m_tfsProfileAbundArray[accumIdx] > m_tfsMetrics.MaxValue)
            {
                m_tfsMetrics.MaxValue = m_tfsProfileAbundArray[accumIdx];
                m_tfsMetrics.MaxValueBin = bin;
            }
        }

        /// <summary>
        /// Deep copy of the arrays, lists and records. The frame record is cloned, so later changes
        /// on the copy, such as a new FrameId, leave the source untouched. The static peak finders
        /// stay shared.
        /// </summary>
        private void CopyFrom(FrameData src)
        {
            m_byteCompressor = new RlzByteCompression();
            m_frameMethodRef = src.m_frameMethodRef;
            m_autoAccumulateTfs = src.m_autoAccumulateTfs;
            m_finalized = src.m_finalized;

            m_frameRecord = src.m_frameRecord.Clone();
            m_frameSpecCompressionScheme = src.m_frameSpecCompressionScheme;

            m_scanIdxArray = (int[])src.m_scanIdxArray.Clone();

            m_driftBins = new List<Int16>(src.m_driftBins);
            m_rlzAbundArrays = new List<byte[]>(src.m_rlzAbundArrays.Count);
            foreach(byte[] arr in src.m_rlzAbundArrays) {
                m_rlzAbundArrays.Add((byte[])arr.Clone());
            }

            m_startDeltaArray = null;
            if (src.m_startDeltaArray != null)
            {
                m_startDeltaArray = (double[])src.m_startDeltaArray.Clone();
            }
            m_scanRecords = new List<ImsFrameScanRec>(src.m_scanRecords.Count);
            foreach(ImsFrameScanRec rec in src.m_scanRecords) {
                m_scanRecords.Add(new ImsFrameScanRec(rec));
            }
            m_tfsScanRec = null;
            if (src.m_tfsScanRec != null)
            {
                m_tfsScanRec = new ImsFrameScanRec(src.m_tfsScanRec);
            }
            m_tfsCentroidAbundArrayInt = null;
            if (src.m_tfsCentroidAbundArrayInt != null)
            {
                m_tfsCentroidAbundArrayInt = (Int32[])src.m_tfsCentroidAbundArrayInt.Clone();
            }
            m_tfsCentroidAbundArrayFloat = null;
            if (src.m_tfsCentroidAbundArrayFloat != null)
            {
                m_tfsCentroidAbundArrayFloat = (float[])src.m_tfsCentroidAbundArrayFloat.Clone();
            }
            m_tfsCentroidNsArray = null;
            if (src.m_tfsCentroidNsArray != null)
            {
                m_tfsCentroidNsArray = (double[])src.m_tfsCentroidNsArray.Clone();
            }
            m_tfsProfileAbundArray = null;
            if (src.m_tfsProfileAbundArray != null)
            {
                m_tfsProfileAbundArray = (int[])src.m_tfsProfileAbundArray.Clone();
            }
            m_tfsProfileNzPointCount = src.m_tfsProfileNzPointCount;
            m_tfsProfileAbundArrayRlz = null;
            if (src.m_tfsProfileAbundArrayRlz != null)
            {
                m_tfsProfileAbundArrayRlz = (byte[])src.m_tfsProfileAbundArrayRlz.Clone();
            }
            m_tfsProfileFirstBin = src.m_tfsProfileFirstBin;
            // this is a struct and doesn't clone
            m_tfsMetrics = new RlzArrayMetrics(src.m_tfsMetrics);
            m_tfsMetricsLongTic = src.m_tfsMetricsLongTic;
        }

        /// <summary>
        /// Guards every spectrum-adding method: FrameMethod set, FrameId positive, and a drift bin
        /// within 1..MaxMsPerFrame that is not already present. A rejected call leaves the frame
        /// unchanged.
        /// </summary>
        private void VerifyCanAddSpectrum(Int16 driftBin)
        {
            if (m_frameMethodRef == null)
            {
                throw new Exception("FrameMethod is not set prior to adding spectra.");
            }

            if (m_frameRecord.FrameId <= 0)
            {
                throw new Exception("FrameID must be set prior to adding spectra.");
            }

            if (driftBin <= 0 || driftBin > m_frameMethodRef.MaxMsPerFrame)
            {
                throw new Exception(string.Format("Drift time bin of {0} is out of range for this frame (1..{1})", driftBin, m_frameMethodRef.MaxMsPerFrame));
            }

            // Searches the recorded bins, so bins of dropped empty scans are absent.
            if (m_driftBins.Contains(driftBin))
            {
                throw new Exception(string.Format("A spectrum with drift bin {0} has already been added to this frame.", driftBin));
            }
        }

        /// <summary>
        /// Looks for the base peak of the profile TFS within 50 x units either side of its largest
        /// point, and keeps that point when no peak is found. Example: MaxValueBin 2000 with period
        /// 0.5 expects 1000 and searches 950..1050. When asked, and only if no centroid arrays
        /// exist yet, it then centroids the whole profile range and fills both the float and the
        /// int arrays, truncating the ints.
        /// </summary>
        private void DoPeakFinding(bool createCentroidSpectrum, int nominalMassResolution, out double basePeakNs, out double basePeakAbund)
        {
            float[] aProfile = new float[m_tfsProfileAbundArray.Length];
            for (int i = 0; i < aProfile.Length; i++)
            {
                aProfile[i] = m_tfsProfileAbundArray[i];
            }

            double msPeriod = m_frameMethodRef.FrameMsXPeriod;
            double startT = m_tfsProfileFirstBin * msPeriod;
            double expBasePeakNs = m_tfsMetrics.MaxValueBin * msPeriod;
            basePeakNs = expBasePeakNs;
            basePeakAbund = m_tfsMetrics.MaxValue;

            TofPfWrap pf = BasePeakFinder;
            double startValue = expBasePeakNs - 50;
            double endValue = expBasePeakNs + 50;
            LwMsPeak[] peaks = pf.FindPeaksLw(startT, msPeriod, aProfile, aProfile.Length, 0, startValue, endValue, true, false, false);
            if (peaks != null && peaks.Length > 0)
            {
                ILwMsPeak peak = peaks[0];
                basePeakNs = peak.CenterX;
                basePeakAbund = peak.Height;
            }

            if (createCentroidSpectrum && m_tfsCentroidNsArray == null)
            {
                // find peaks across the entire range
                startValue = startT;
                // The end of the full range is the start plus the length times the period: start
                // 50, 901 points and period 0.5 give 500.5.
                endValue = startT + (aProfile.Length * msPeriod);

                pf = CentroidPeakFinder(msPeriod, nominalMassResolution);
                peaks = pf.FindPeaksLw(startT, msPeriod, aProfile, aProfile.Length, 0, startValue, endValue, true, false, false);
                // A null result leaves the centroid arrays null; an empty result gives zero-length
                // arrays and an MsPeakPointCount of 0.
                if (peaks != null)
                {
                    m_tfsCentroidAbundArrayFloat = new float[peaks.Length];
                    m_tfsCentroidAbundArrayInt = new Int32[peaks.Length];
                    m_tfsCentroidNsArray = new double[peaks.Length];
                    for (int i = 0; i < peaks.Length; i++)
                    {
                        ILwMsPeak peak = peaks[i];
                        m_tfsCentroidNsArray[i] = peak.CenterX;
                        m_tfsCentroidAbundArrayFloat[i] = (float)peak.Height;
                        m_tfsCentroidAbundArrayInt[i] = (Int32)peak.Height;
                    }
                }
            }
        }
    }
}
