/*
 * Declares conversion between MidacUnits, along with the bin widths and TOF mass-calibration
 * values an implementation exposes. Every Convert overload returns a bool, and SupportsConversion
 * lets callers test a unit pair beforehand.
 */
namespace Agilent.MassSpectrometry.MIDAC
{
    public interface IMidacUnitConverter
    {
        IDoubleRange AcqTimeRange { get; }
        double DriftBinWidth { get; }
        double TofBinWidth { get; }
        double TofMassCalA { get; }
        double TofMassCalTo { get; }

        bool SupportsConversion(MidacUnits oldUnits, MidacUnits newUnits);

        bool Convert(MidacUnits oldUnits, MidacUnits newUnits, ref double value);

        /// <summary>
        /// The scalar overload converts through ref. This overload takes the array without ref, so
        /// it can change the elements but cannot replace the array.
        /// </summary>
        bool Convert(MidacUnits oldUnits, MidacUnits newUnits, double[] doubleArray);

        /// <summary>
        /// Only the target unit is passed here, and the range goes by ref, so an implementation may
        /// hand back a different range object.
        /// </summary>
        bool Convert(MidacUnits newUnits, ref IDoubleRange doubleRange);

        void TofMassCalPolynomial(out double[] coefficients, out double tMin, out double tMax);

        bool Equals(IMidacUnitConverter other);
    }
}
