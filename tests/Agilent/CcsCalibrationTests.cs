/*
 * Checks the CCS calibration of IMS data folders by reading the sample's single-field override and
 * converting drift time to CCS and back. It then writes an override, an instrument default and a
 * pressure factor, and removes overrides, reading the values back through a fresh reader or
 * calibration object each time. In the second test each step depends on the writes before it, so
 * the order matters.
 */
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.MIDAC;
using Xunit;

namespace Tests.Agilent
{
    public class CcsCalibrationTests
    {
        [Fact]
        public void ReadsOverrideCalibrationAndConvertsBothWays()
        {
            IImsCcsInfoReader reader = new ImsCcsInfoReader();
            reader.Read(TestData.Get("Sample.d"));

            Assert.True(reader.HasSingleFieldCcsInformation);
            Assert.Equal(1.5, reader.TFix);
            Assert.Equal(0.12, reader.Beta);
            Assert.Equal(28.006148, reader.DriftGasMass);

            // m = 500 * 2 = 1000; sqrt(1000 / 1028.006148) / 2 = 0.493150...; (20 - 1.5) / (0.12 * 0.493150) = 312.617...
            double ccs = reader.CcsFromDriftTime(20.0, 500.0, 2);
            Assert.Equal(312.62, ccs, 2);
            // DriftTimeFromCcs inverts CcsFromDriftTime: feeding 312.617... back with mass 500 and
            // charge 2 must give 20 to nine places.
            Assert.Equal(20.0, reader.DriftTimeFromCcs(ccs, 500.0, 2), 9);
            // A charge of 0 yields NaN rather than throwing.
            Assert.True(double.IsNaN(reader.CcsFromDriftTime(20.0, 500.0, 0)));
        }

        [Fact]
        public void WritesCalibrationThatReadsBackAndRemovesIt()
        {
            string dataFile = TestData.Copy("Sample.d");
            IImsCcsCalIo calIo = new ImsCcsCalIo();
            calIo.Initialize(dataFile);
            calIo.WriteFileOverrideSingleFieldCcsCoefficients(2.5, 0.25, "He", 4.0026);

            IImsCcsInfoReader reader = new ImsCcsInfoReader();
            reader.Read(dataFile);
            Assert.Equal(2.5, reader.TFix);
            Assert.Equal(0.25, reader.Beta);
            Assert.Equal(4.0026, reader.DriftGasMass);

            // A new instrument default (its folder here in the data folder) leaves the override in force.
            ((ImsCcsCalIo)calIo).m_instDefaultImsCalPath = Path.Combine(dataFile, "DefaultImsCal.xml");
            calIo.WriteInstrumentDefaultSingleFieldCcsCoefficients(3.5, 0.35, "N2", 28.006148);
            Assert.True(File.Exists(Path.Combine(dataFile, "DefaultImsCal.xml")));
            // TFix still reports the override's 2.5, not the new default's 3.5.
            Assert.Equal(2.5, calIo.TFix);

            // The pressure factor goes to every IMS data folder of the list; the others are named.
            string nonIms = TestData.Copy("NonIms.d");
            // The call throws for the non-IMS folder, yet the IMS folder still holds 1.25
            // afterwards.
            MSDAApplicationException error = Assert.Throws<MSDAApplicationException>(
                () => calIo.WriteMultiFileOverridePressureFactor(1.25, new[] { dataFile, nonIms }));
            Assert.Contains(nonIms, error.Message);
            IImsCcsCalIo readBack = new ImsCcsCalIo();
            readBack.Initialize(dataFile);
            Assert.Equal(1.25, readBack.PressureFactor);
            Assert.True(readBack.FileOverrideExists(ImsCcsCalType.SingleFieldCal));

            // Removing the coefficients keeps the file for its pressure factor.
            readBack.RemoveOverrideCalibration(ImsCcsCalType.SingleFieldCal);
            Assert.False(readBack.FileOverrideExists(ImsCcsCalType.SingleFieldCal));
            // The MultiFieldCal override stays, holding the pressure factor.
            Assert.True(readBack.FileOverrideExists(ImsCcsCalType.MultiFieldCal));
            reader = new ImsCcsInfoReader();
            reader.Read(dataFile);
            Assert.False(reader.HasSingleFieldCcsInformation);

            // Without the override, the pressure factor falls back to the file's default.
            readBack.RemoveOverrideCalibration(ImsCcsCalType.MultiFieldCal);
            // With both overrides removed, PressureFactor reads 1.0.
            Assert.Equal(1.0, readBack.PressureFactor);
        }
    }
}
