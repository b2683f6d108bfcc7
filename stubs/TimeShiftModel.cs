// Stand-in for the separation time-shift models of the vendor's common assembly (not available):
// the model parameters, and the model made from them. Only the polynomial model is known here.
using System;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public enum TimeShiftModelType
    {
        Unknown = 0,
        Polynomial = 1,
        CE_Specific = 2
    }

    public interface ITimeShiftModelParameters
    {
        TimeShiftModelType ModelType { get; set; }
        IList<double> Coefficients { get; set; }
        void SetModeledTimeRange(double minimum, double maximum);
        void GetModeledTimeRange(out double minimum, out double maximum);
    }

    public interface ITimeShiftModel
    {
        ITimeShiftModelParameters ModelParameters { get; }
    }

    public class TimeShiftModelParameters : ITimeShiftModelParameters
    {
        private double m_minimum = double.NaN;
        private double m_maximum = double.NaN;

        public TimeShiftModelType ModelType { get; set; }

        public IList<double> Coefficients { get; set; }

        public void SetModeledTimeRange(double minimum, double maximum)
        {
            m_minimum = minimum;
            m_maximum = maximum;
        }

        public void GetModeledTimeRange(out double minimum, out double maximum)
        {
            minimum = m_minimum;
            maximum = m_maximum;
        }
    }

    public static class TimeShiftModelCreator
    {
        /// <summary>Makes a model that holds the parameters.</summary>
        public static ITimeShiftModel CreateModel(ITimeShiftModelParameters parameters)
        {
            if (parameters.ModelType != TimeShiftModelType.Polynomial)
            {
                throw new NotSupportedException("Time shift model type not supported: " + parameters.ModelType);
            }
            return new PolynomialTimeShiftModel(parameters);
        }

        private class PolynomialTimeShiftModel : ITimeShiftModel
        {
            public PolynomialTimeShiftModel(ITimeShiftModelParameters parameters)
            {
                ModelParameters = parameters;
            }

            public ITimeShiftModelParameters ModelParameters { get; }
        }
    }
}
