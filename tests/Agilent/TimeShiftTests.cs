/*
 * Tests how a time-shift model stored as SepTimeAlign.xml under a data folder's AcqData is read,
 * written with numbered backups, and removed. Every test works on a fresh copy of Sample.d, so
 * whatever it writes stays out of the shared sample. Each write through TimeShiftIO moves the file
 * on disk into backup [1] and pushes older backups up by one. A backup is checked by copying it
 * into a new folder under the current file's name and reading that folder. Parameters builds a
 * polynomial model, and AssertModel checks it field by field.
 */
using System.Collections.Generic;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;
using Xunit;

namespace Tests.Agilent
{
    public class TimeShiftTests
    {
        [Fact]
        public void ReadsWritesWithBackupsAndRemovesTheModel()
        {
            string dataFile = TestData.Copy("Sample.d");
            string acqData = Path.Combine(dataFile, "AcqData");
            // With true, the check passes only for a model that can be read, as the second test
            // contrasts.
            Assert.True(BDATimeShiftUtils.FileHasTimeShiftData(dataFile, true));

            IBDATimeShiftIO timeShift = new TimeShiftIO(dataFile);
            // The sample's own model: range 0 to 10, coefficients 0.01 and 1.
            AssertModel(timeShift.TimeShiftModelParameters, 0, 10, 0.01, 1);

            // Two writes in a row: after them the sample's model sits in [2] and the first written
            // one in [1].
            timeShift.TimeShiftModel = TimeShiftModelCreator.CreateModel(Parameters(1, 20, 0.5, 2, 0.1));
            timeShift.WriteTimeShiftXmlFile();
            timeShift.TimeShiftModel = TimeShiftModelCreator.CreateModel(Parameters(2, 30, -1));
            timeShift.WriteTimeShiftXmlFile();

            // The lower the backup's number, the newer it is.
            AssertModel(((IBDATimeShiftIO)new TimeShiftIO(dataFile)).TimeShiftModelParameters, 2, 30, -1);
            // Backups are read one by one, since TimeShiftIO is given a data folder, not a file.
            AssertModel(ReadBackup(acqData, "SepTimeAlign[1].xml"), 1, 20, 0.5, 2, 0.1);
            AssertModel(ReadBackup(acqData, "SepTimeAlign[2].xml"), 0, 10, 0.01, 1);

            // With a gap in the numbers, each backup moves up by one and the current file still
            // becomes [1].
            File.Move(Path.Combine(acqData, "SepTimeAlign[2].xml"), Path.Combine(acqData, "SepTimeAlign[3].xml"));
            // Before this write: current (2,30), [1] (1,20), [3] (0,10). After it: [1], [2] and
            // [4]. The count of three files after RemoveCurrent shows that no [3] is left.
            timeShift.WriteTimeShiftXmlFile();
            AssertModel(ReadBackup(acqData, "SepTimeAlign[1].xml"), 2, 30, -1);
            AssertModel(ReadBackup(acqData, "SepTimeAlign[2].xml"), 1, 20, 0.5, 2, 0.1);
            AssertModel(ReadBackup(acqData, "SepTimeAlign[4].xml"), 0, 10, 0.01, 1);

            // RemoveCurrent takes away only the current file, so even the lax check fails while
            // the three backups stay.
            timeShift.RemoveCurrent();
            Assert.False(BDATimeShiftUtils.FileHasTimeShiftData(dataFile, false));
            Assert.Equal(3, Directory.GetFiles(acqData, "SepTimeAlign*").Length);
            timeShift.RemoveAll();
            Assert.Empty(Directory.GetFiles(acqData, "SepTimeAlign*"));
        }

        [Fact]
        public void OnlyAReadableModelCountsWhenTheFileIsTested()
        {
            string dataFile = TestData.Copy("Sample.d");
            // This file has a version, a type and a range minimum, but no maximum and no
            // coefficients.
            File.WriteAllText(Path.Combine(dataFile, "AcqData", "SepTimeAlign.xml"),
                "<Contents><Version>1</Version><ModelType>1</ModelType><ModelRangeMin>0</ModelRangeMin></Contents>");
            // The lax check accepts a file that exists; the strict one rejects it because no model
            // can be read from it.
            Assert.True(BDATimeShiftUtils.FileHasTimeShiftData(dataFile, false));
            Assert.False(BDATimeShiftUtils.FileHasTimeShiftData(dataFile, true));
            // A folder without AcqData gives null parameters instead of an exception.
            Assert.Null(((IBDATimeShiftIO)new TimeShiftIO(TestData.NewFolder())).TimeShiftModelParameters);
        }

        private static ITimeShiftModelParameters ReadBackup(string acqData, string backupName)
        {
            // The fresh folder keeps the copy from overwriting the current file of the folder
            // under test.
            string dataFile = TestData.NewFolder();
            Directory.CreateDirectory(Path.Combine(dataFile, "AcqData"));
            File.Copy(Path.Combine(acqData, backupName), Path.Combine(dataFile, "AcqData", "SepTimeAlign.xml"));
            return ((IBDATimeShiftIO)new TimeShiftIO(dataFile)).TimeShiftModelParameters;
        }

        /// <summary>
        /// Coefficients keep their order; Parameters(2, 30, -1) has a single coefficient.
        /// </summary>
        private static ITimeShiftModelParameters Parameters(double minimum, double maximum, params double[] coefficients)
        {
            ITimeShiftModelParameters parameters = new TimeShiftModelParameters();
            parameters.ModelType = TimeShiftModelType.Polynomial;
            parameters.SetModeledTimeRange(minimum, maximum);
            parameters.Coefficients = new List<double>(coefficients);
            return parameters;
        }

        /// <summary>
        /// Coefficients are compared as sequences, so count and order must match, and both range
        /// ends must be exactly equal.
        /// </summary>
        private static void AssertModel(ITimeShiftModelParameters parameters, double minimum, double maximum, params double[] coefficients)
        {
            Assert.Equal(TimeShiftModelType.Polynomial, parameters.ModelType);
            double readMinimum, readMaximum;
            parameters.GetModeledTimeRange(out readMinimum, out readMaximum);
            Assert.Equal(minimum, readMinimum);
            Assert.Equal(maximum, readMaximum);
            Assert.Equal(coefficients, parameters.Coefficients);
        }
    }
}
