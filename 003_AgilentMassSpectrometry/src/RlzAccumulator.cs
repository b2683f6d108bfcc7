using System;
using System.Collections.Generic;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry
{
    // ---------------------------------------------------------------------------
    public class RlzAccumulator
    {
        /// <summary>
        /// Merges run-length-compressed arrays bin by bin into a single array, using either maximum
        /// or sum. For Average the running sum is stored, and it is divided by the count only when
        /// Result is read.
        /// </summary>
        private IRlzArrayIterator m_accumulator;
        private int m_numAddends;

        private AbundanceMeasure m_abundMeasure;

        /// <summary>
        /// The metric fields are valid only while m_metricsAvailable is true. The property getters
        /// fill them lazily through FindMetrics.
        /// </summary>
        private Boolean m_metricsAvailable;
        private int m_baseBin;
        private int m_baseAbund;
        private int m_avgBaseAbund;
        private int m_firstNzBin;
        private int m_lastNzBin;
        private int m_numNzValues;
        private long m_tic;

        public RlzAccumulator(AbundanceMeasure abundMeasure)
        {
            Initialize(abundMeasure);
        }

        /// <summary>
        /// Use the specified IRlzArrayIterator to initialize the accumulator.
        /// </summary>
        /// <param name="abundMeasure">Accumulator operation- <see cref="AbundanceMeasure.Sum"/> or <see cref="AbundanceMeasure.Max"/></param>
        public RlzAccumulator( AbundanceMeasure abundMeasure, IRlzArrayIterator firstArray )
        {
            Initialize(abundMeasure);
            Add(firstArray);
        }

        /// <summary>
        /// How many arrays have been added to the accumulator.
        /// </summary>
        public int ArrayCount { get { return m_numAddends; } }

        /// <summary>
        /// Once enough data has been added (via Add()), the end result can be extracted from the
        /// accumulator using Result.
        /// NOTE: Result will be null if no arrays have been added!
        /// </summary>
        public IRlzArrayIterator Result
        {
            get
            {
                // Average with a single addend returns the stored array unchanged. With more than
                // one, a new divided array is built on every read, and the stored sum itself never
                // changes.
                if( (m_abundMeasure == AbundanceMeasure.Average) && (m_numAddends > 1) )
                {
                    return Divide(m_numAddends);
                }
                return m_accumulator;
            }
        }

        /// <summary>
        /// Accumulate data from the specified iterator.
        /// </summary>
        /// <param name="addend">The iterator (and spectrum) to be added to the accumulator.</param>
        public void Add( IRlzArrayIterator addend )
        {
            ScaleAndAdd(addend, 1.0);
        }

        /// <summary>
        /// Accumulate data from the specified iterator that has
        /// been scaled by 'scaleFactor'.  You would use 'ScaleAndAdd' when data values from one
        /// accumulate event carry more weight than values from another accumulate event.
        /// (e.g. to allow compensation for varying integration times in instrument data.)
        /// </summary>
        public void ScaleAndAdd(IRlzArrayIterator addend, Double scaleFactor)
        {
            // The count goes up even when addend is null, so a null addend still counts as a
            // divisor for Average.
            ++m_numAddends;
            if (m_accumulator == null)
            {
                // The first addend is kept by reference, or copied with its values scaled (and
                // truncated) as AddToCurrent scales the later ones.
                m_accumulator = addend;
                if (addend != null && scaleFactor != 1.0)
                {
                    int firstBin = addend.FirstBin();
                    int prevBin = firstBin;
                    int bin, abund;
                    List<Int32> outData = new List<Int32> { 0, 0 };
                    addend.Reset();
                    while (addend.Next(out bin, out abund))
                    {
                        if (bin > prevBin)
                        {
                            outData.Add(prevBin - bin);
                        }
                        outData.Add((int)(abund * scaleFactor));
                        prevBin = bin + 1;
                    }
                    outData[0] = (Int32)(0xA0000000L | ((prevBin - firstBin) & 0x0fffffff));
                    m_accumulator = new RlzIntIterator(2, firstBin, outData.ToArray());
                }
            }
            else if (addend != null)
            {
                AddToCurrent(addend, scaleFactor);
            }
        }

        /// <summary>
        /// The maximum abundance found in the accumulated iterators (0 if none.)
        /// </summary>
        public Int32 BaseAbundance
        {
            get
            {
                if (m_metricsAvailable == false)
                {
                    FindMetrics();
                }
                if (m_abundMeasure == AbundanceMeasure.Average)
                {
                    return m_avgBaseAbund;
                }
                else
                {
                    return m_baseAbund;
                }
            }
        }

        /// <summary>
        /// Bin (index) of base (maximum) abundance value in accumulated iterators (-1 if none.)
        /// </summary>
        public Int32 BaseBin
        {
            get
            {
                if (m_metricsAvailable == false)
                {
                    FindMetrics();
                }
                return m_baseBin;
            }
        }

        /// <summary>
        /// The index of the first non-zero value in the array (-1 if unknown or array is empty.)
        /// </summary>
        public Int32 FirstNzBin
        {
            get
            {
                if (m_metricsAvailable == false)
                {
                    FindMetrics();
                }
                return m_firstNzBin;
            }
        }

        /// <summary>
        /// The index of the last non-zero value in the array (-1 if unknown or array is empty.)
        /// </summary>
        public Int32 LastNzBin
        {
            get
            {
                if (m_metricsAvailable == false)
                {
                    FindMetrics();
                }
                return m_lastNzBin;
            }
        }

        /// <summary>
        /// The number of non-zero values in the accumulated iterators (0 if none.)
        /// </summary>
        public Int32 NumNzPoints
        {
            get
            {
                if (m_metricsAvailable == false)
                {
                    FindMetrics();
                }
                return m_numNzValues;
            }
        }

        /// <summary>
        /// The sum of values in the accumulated iterators (0 if none.)
        /// </summary>
        public Int64 TotalAbund
        {
            get
            {
                if (m_metricsAvailable == false)
                {
                    FindMetrics();
                }
                return m_tic;
            }
        }

        // ---------------------------------------------------------------------------
        private void AddToCurrent(IRlzArrayIterator addend, Double scaleFactor)
        {
            // Scaled addend values are truncated toward zero by the int cast. For example, 7 * 0.5
            // gives 3.
            bool useScaleFactor = (scaleFactor != 1.0) ;

            int firstBin = m_accumulator.FirstBin();
            if (addend.FirstBin() < firstBin)
            {
                firstBin = addend.FirstBin();
            }
            int maxFullLength = m_accumulator.FullLength();
            if (addend.FullLength() > maxFullLength)
            {
                maxFullLength = addend.FullLength();
            }

            // A zero length would only size the list's starting capacity, so a nominal value is
            // used instead.
            if (maxFullLength == 0)
            {
                maxFullLength = 1000;     //  Nominal default length as a stop-gap - this should never happen.
            }
            // The metrics are reset here because UpdateMetrics rebuilds them during the merge
            // below.
            m_baseBin = -1;
            m_baseAbund = -1;
            m_avgBaseAbund = -1;
            m_firstNzBin = -1;
            m_lastNzBin = -1;
            m_numNzValues = 0;
            m_tic = 0;

            List<Int32> outData = new List<Int32>(maxFullLength);
            int prevBin = -1;
            int plateauCount; 
            
            IRlzArrayIterator localAccumulator = m_accumulator;
            IRlzArrayIterator localAddend = addend;
            localAccumulator.Reset();
            localAddend.Reset();

            int accBin, accAbund;
            bool accNext = localAccumulator.Next(out accBin, out accAbund);
            int addBin, addAbund;
            bool addNext = localAddend.Next(out addBin, out addAbund);
            if (addNext)
            {
              if (useScaleFactor)
              {
                addAbund = (int)(addAbund * scaleFactor);
              }
            }


            int prevEndBin = 0;
            // If either array is empty, the non-empty one simply becomes the result, and the
            // metrics are left to be recomputed on next use.
            if (accNext && addNext != false)
            {
                // Slot 0 is filled with the header word once the bin count is known at the end.
                outData.Add(0);  // place holder for the header word ...
                prevEndBin = Math.Min(accBin, addBin);   
                prevBin = prevEndBin;
                plateauCount = prevBin - firstBin;
                // The leading offset is stored as a negative number of zero bins from firstBin to
                // the first data bin. For example, firstBin 10 and a first data bin of 14 gives
                // -4.
                outData.Add(-plateauCount);   // write the offset
            }
            else
            {
                m_metricsAvailable = false;
                if (accNext)
                {
                    m_accumulator = localAccumulator;
                    m_accumulator.Reset();
                    return;
                }
                if (addNext)
                {
                    m_accumulator = localAddend;
                    m_accumulator.Reset();
                }
                return;
            }

            // Summed abundances are clamped to this value.
            double compressedMax = 1073741823.5;

            // This is a sorted merge over two bin streams that both ascend. Each inner loop drains
            // the side with the lower bin, so the output bins stay ascending.
            while (accNext && addNext)
            {
                // Bins present only in the accumulator.
                while (accNext && accBin < addBin)
                {
                    // A gap since the last written bin is written as one negative count of zero
                    // bins. For example, prevBin 5 and a bin of 8 adds -3.
                    if (accBin > prevBin)
                    {
                        outData.Add(prevBin - accBin);
                    }
                    outData.Add(accAbund);
                    UpdateMetrics(accBin, accAbund);
                    prevBin = accBin + 1;
                    accNext = localAccumulator.Next(out accBin, out accAbund);
                }

                // Bins present in both arrays: abundance is the maximum or sum of the two.
                while (accNext && addNext && accBin == addBin)
                {
                    if (accBin > prevBin)
                    {
                        outData.Add(prevBin - accBin);   // # zero values (plateau)
                    }
                    double temp;
                    int useAbundance;
                    if (m_abundMeasure == AbundanceMeasure.Max)
                    {
                        if (accAbund > addAbund)
                            useAbundance = accAbund;
                        else
                            useAbundance = addAbund;
                    }
                    else
                    {
                      temp = accAbund + (double)addAbund;
                      if (temp > compressedMax)
                      {
                          useAbundance = (int)compressedMax;
                      }
                      else
                      {
                          useAbundance = accAbund + addAbund;
                      }
                    }

                    outData.Add(useAbundance);
                    UpdateMetrics(accBin, useAbundance);
                    prevBin = accBin + 1;
                    accNext = localAccumulator.Next(out accBin, out accAbund);
                    addNext = localAddend.Next(out addBin, out addAbund);
                    if (addNext)
                    {
                      if (useScaleFactor)
                      {
                        addAbund = (int)(addAbund * scaleFactor);
                      }
                    }
                }

                // Bins present only in the addend.
                while (addNext && addBin < accBin)
                {
                    if (addBin > prevBin)
                    {
                        outData.Add(prevBin - addBin);
                    }
                    outData.Add(addAbund);  // not a "zero" plateau ... writes value
                    UpdateMetrics(addBin, addAbund);
                    prevBin = addBin + 1;
                    addNext = localAddend.Next(out addBin, out addAbund);
                    if (addNext)
                    {
                      if (useScaleFactor)
                      {
                        addAbund = (int)(addAbund * scaleFactor);
                      }
                    }
                }
            }

            // Write out whatever remains in either array.
            while (accNext)
            {
                if (accBin > prevBin)
                {
                    outData.Add(prevBin - accBin);
                }
                outData.Add(accAbund);  // not a "zero" plateau ... writes value
                UpdateMetrics(accBin, accAbund);
                prevBin = accBin + 1;
                accNext = localAccumulator.Next(out accBin, out accAbund);
            }
            while (addNext)
            {
                if (addBin > prevBin)
                {
                    outData.Add(prevBin - addBin);
                }

                outData.Add(addAbund);  // not a "zero" plateau ... writes value
                UpdateMetrics(addBin, addAbund);
                prevBin = addBin + 1;
                addNext = localAddend.Next(out addBin, out addAbund);
                if (addNext)
                {
                  if (useScaleFactor)
                  {
                    addAbund = (int)(addAbund * scaleFactor);
                  }
                }
            }

            // Once both iterators are exhausted, the last out-values are taken to be the final
            // bins.
            int endBin = Math.Max(accBin, addBin);
            int numBins = endBin - firstBin + 1;
            // The header word puts the high bits 0xA in front of the bin count masked to 28 bits.
            outData[0] = (Int32)(0xA0000000L | (numBins & 0x0fffffff));
            int[] outArray = outData.ToArray();
            m_accumulator = new RlzIntIterator(2, firstBin, outArray);
            m_metricsAvailable = true;
        }

        #region Private implementation

        // ---------------------------------------------------------------------------
        private void Initialize(AbundanceMeasure abundMeasure)
        {
            m_abundMeasure = abundMeasure;
            m_accumulator = null;
            m_numAddends = 0;
            m_metricsAvailable = false;
            m_baseBin = -1;
            m_firstNzBin = -1;
            m_baseAbund = 0;
            m_avgBaseAbund = 0;
            m_lastNzBin = -1;
            m_numNzValues = 0;
            m_tic = 0;
        }

        /// <summary>
        /// Returns a new array with each value divided by divisor and rounded by Math.Round, which
        /// rounds halves to even. For example, 5/2 gives 2 and 7/2 gives 4. Zero-bin runs are kept
        /// as they are.
        /// </summary>
        private IRlzArrayIterator Divide(int divisor)
        {
            if (m_accumulator == null)
            {
                return null;
            }

            int firstBin = m_accumulator.FirstBin();
            int maxFullLength = m_accumulator.FullLength();

            List<Int32> outData = new List<Int32>(maxFullLength);
            int prevBin = -1;
            int plateauCount; 
            
            IRlzArrayIterator localAccumulator = m_accumulator;
            localAccumulator.Reset();
            
            int accBin, accAbund;
            bool accNext = localAccumulator.Next(out accBin, out accAbund);
            
            int prevEndBin = 0;
            if (accNext)
            {
                outData.Add(0);  // place holder for the header word ...
                prevEndBin = accBin;
                prevBin = prevEndBin;
                plateauCount = prevBin - firstBin;
                outData.Add(-plateauCount);   // write the offset
            }
            else
            {
                return null;
            }

            while (accNext)
            {
                if (accBin > prevBin)
                {
                    outData.Add(prevBin - accBin);   // # zero values (plateau)
                }

                outData.Add((int) Math.Round((double) accAbund / divisor));
                prevBin = accBin + 1;

                accNext = localAccumulator.Next(out accBin, out accAbund);
            }

            {
                int endBin = accBin;
                // The count is measured from firstBin, as AddToCurrent does.
                int numBins = endBin - firstBin + 1;
                outData[0] = (Int32)(0xA0000000L | (numBins & 0x0fffffff));
                int[] outArray = outData.ToArray();
                IRlzArrayIterator ret = new RlzIntIterator(2, firstBin, outArray);
                return ret;
            }
        }

        // ---------------------------------------------------------------------------
        private void FindMetrics()
        {
            // With a null accumulator the metrics keep their earlier values, and the flag still
            // stops repeated scans.
            if (m_accumulator != null)
            {
                m_baseAbund = -1;
                m_avgBaseAbund = -1;
                m_baseBin = -1;
                m_firstNzBin = -1;

                m_accumulator.Reset();
                Int32 bin, abund;
                while (m_accumulator.Next(out bin, out abund))
                {
                    UpdateMetrics(bin, abund);
                }
                // Reset again so later users start the iterator from the beginning.
                m_accumulator.Reset();
            }
            m_metricsAvailable = true;
        }

        // ---------------------------------------------------------------------------
        private void UpdateMetrics(Int32 bin, Int32 abund)
        {
            if (abund > m_baseAbund)
            {
                m_baseAbund = abund;
                // The average base value uses the addend count at the time of the update. For
                // example, a peak of 10 with 4 addends gives 3, since 2.5 rounds to even.
                m_avgBaseAbund = (int) Math.Round((double) abund / m_numAddends);
                m_baseBin = bin;
            }
            // Zero values never count as non-zero bins or add to the total.
            if (abund > 0)
            {
                if (m_firstNzBin < 0)
                {
                    m_firstNzBin = bin;
                }
                m_lastNzBin = bin;
                ++m_numNzValues;
                m_tic += abund;
            }
        }
        // ---------------------------------------------------------------------------
        #endregion Private implementation

    } 
} 
