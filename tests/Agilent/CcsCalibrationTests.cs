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
            Assert.Equal(20.0, reader.DriftTimeFromCcs(ccs, 500.0, 2), 9);
            Assert.True(double.IsNaN(reader.CcsFromDriftTime(20.0, 500.0, 0)));
        }
    }
}
