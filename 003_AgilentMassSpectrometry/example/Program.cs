using System;
using System.Collections.Generic;
using System.Globalization;
using Agilent.MassSpectrometry;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.MIDAC;

namespace AgilentMassSpectrometryExample
{
    /// <summary>
    /// Prints what the library reads from a MassHunter data folder (.d).
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: AgilentMassSpectrometryExample <data folder .d>");
                return 2;
            }
            string dataFile = args[0];
            Console.WriteLine("Data file: " + dataFile);
            PrintContents(dataFile);
            PrintCcsCalibration(dataFile);
            PrintTimeShift(dataFile);
            return 0;
        }

        private static void PrintContents(string dataFile)
        {
            ContentsXmlReader contents = new ContentsXmlReader(dataFile);
            if (!contents.AcquireLock())
            {
                Console.WriteLine("Contents.xml: locked by another program");
                return;
            }
            contents.ReleaseLock();
            Console.WriteLine("Acquisition status: " + (int)contents.AcqStatus + " (0 = Init, 1 = Start, 2 = End)");
            string acquired = contents.AcqDateTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss 'UTC'", CultureInfo.InvariantCulture);
            if (contents.AcqDateTimeOffset != BaseUtilities.NULL_TIME_SPAN)
            {
                acquired += " (local offset " + contents.AcqDateTimeOffset.ToString() + ")";
            }
            Console.WriteLine("Acquired: " + acquired);
            Console.WriteLine("Instrument: " + contents.InstrumentName + ", locked mode: " + contents.LockedMode);
            Console.WriteLine("Software version: " + contents.AcqSoftwareVersion);
            Console.WriteLine("Measurement: " + contents.MeasurementType + ", separation: " + contents.SeparationTechnique);
        }

        private static void PrintCcsCalibration(string dataFile)
        {
            IImsCcsInfoReader ccs = new ImsCcsInfoReader();
            ccs.Read(dataFile);
            if (!ccs.HasSingleFieldCcsInformation)
            {
                Console.WriteLine("CCS calibration: none");
                return;
            }
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "CCS calibration: TFix {0}, beta {1}, drift gas mass {2}",
                ccs.TFix, ccs.Beta, ccs.DriftGasMass));
        }

        private static void PrintTimeShift(string dataFile)
        {
            if (!BDATimeShiftUtils.FileHasTimeShiftData(dataFile, true))
            {
                Console.WriteLine("Time shift model: none");
                return;
            }
            ITimeShiftModelParameters model = ((IBDATimeShiftIO)new TimeShiftIO(dataFile)).TimeShiftModelParameters;
            double minimum, maximum;
            model.GetModeledTimeRange(out minimum, out maximum);
            List<string> coefficients = new List<string>();
            foreach (double coefficient in model.Coefficients)
            {
                coefficients.Add(coefficient.ToString(CultureInfo.InvariantCulture));
            }
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Time shift model: {0} over {1} to {2} min, coefficients {3}",
                model.ModelType, minimum, maximum, string.Join(", ", coefficients)));
        }
    }
}
