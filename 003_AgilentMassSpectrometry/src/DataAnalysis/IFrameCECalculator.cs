using System;
using Agilent.MassSpectrometry.MIDAC;
using Agilent.MassSpectrometry;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// <para>Collision Energy interface for various fragmentation modes</para>
    /// </summary>
    public interface IFrameCECalculator
    {
        /// <summary>
        /// Get Energy in eV 
        /// Arguments: Range of drift bins
        /// the pairs will be the same number if the range argument is zero width
        /// </summary>
        /// <returns>IDoubleRange</returns>
        IDoubleRange CollisionEnergy(int minDriftBin, int maxDriftBin);

        /// <summary>
        /// Deep-copy member function
        /// </summary>
        IFrameCECalculator Clone();
    }
}
