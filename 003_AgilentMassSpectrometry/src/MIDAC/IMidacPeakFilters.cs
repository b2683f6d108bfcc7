namespace Agilent.MassSpectrometry.MIDAC
{
    /// <summary>
    /// There is no default implementation of the IMidacPeakFilters interface.  Because peak filtering
    /// criteria vary so widely across the spectrum of MIDAC data processing algorithms, this interface
    /// is intended merely to describe a bare minimum set of filtering criteria.  Depending upon the
    /// specific data processing algorithm, this interface will probably be extended.
    /// </summary>
    public interface IMidacPeakFilters
    {
        /// <summary>
        /// A percentage, so 5 keeps peaks of at least 5% of a reference level that this contract
        /// leaves to the implementation.
        /// </summary>
        double RelativeThresholdPct{get; set;}
        double AbsoluteThreshold{get; set;}
        /// <summary>
        /// An int, so there is no separate flag for "no limit".
        /// </summary>
        int MaxNumPeaks{get; set;}
    }
}
