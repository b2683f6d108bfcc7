/*
 * Tests the Contents.xml reader of a data folder: reading the acquisition status, time stamp,
 * instrument and kind of measurement under a read lock, writing those values back through the
 * writer interface, and rejecting files it cannot use. Each test works on a copy or a fresh folder
 * from TestData, so the files can be changed or locked freely. The tests expect the file to be
 * parsed no later than AcquireLock, since the Read helper's exceptions come from that call alone.
 * They also expect the values to stay readable after ReleaseLock.
 */
using System;
using System.IO;
using Agilent.MassSpectrometry;
using Agilent.MassSpectrometry.DataAnalysis;
using Xunit;

namespace Tests.Agilent
{
    public class ContentsXmlTests
    {
        [Fact]
        public void ReadsStatusAndTimeStampUnderAReadLock()
        {
            // A copy, since the lock keeps writers out of its Contents.xml while it is held.
            string dataFile = TestData.Copy("Sample.d");
            string contentsFile = Path.Combine(dataFile, "AcqData", "Contents.xml");
            ContentsXmlReader reader = new ContentsXmlReader(dataFile);

            Assert.True(reader.AcquireLock());
            // While the lock is held, opening for write fails even when sharing is allowed, but
            // opening for read still works.
            Assert.Throws<IOException>(() => new FileStream(contentsFile, FileMode.Open, FileAccess.Write, FileShare.ReadWrite).Dispose());
            new FileStream(contentsFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite).Dispose();
            reader.ReleaseLock();
            // After ReleaseLock, writing is possible again.
            new FileStream(contentsFile, FileMode.Open, FileAccess.Write, FileShare.ReadWrite).Dispose();

            Assert.Equal(AcqStatus.End, reader.AcqStatus);
            // Comparing in UTC keeps the check independent of the test machine's time zone; the
            // file's own UTC offset is kept apart in AcqDateTimeOffset.
            Assert.Equal(new DateTime(2020, 1, 1, 10, 0, 0, DateTimeKind.Utc), reader.AcqDateTime.ToUniversalTime());
            Assert.Equal(TimeSpan.FromHours(2), reader.AcqDateTimeOffset);
            Assert.Equal("Sample", reader.InstrumentName);
            Assert.False(reader.LockedMode);
            Assert.Equal(MeasurementType.Chromatographic, reader.MeasurementType);
            Assert.Equal(SeparationTechnique.LC, reader.SeparationTechnique);
            Assert.Equal("1.0", reader.AcqSoftwareVersion);
        }

        [Fact]
        public void WritesContentsThatReadBackTheSame()
        {
            string dataFile = TestData.Copy("Sample.d");
            DateTime acquired = new DateTime(2021, 6, 30, 23, 15, 0, DateTimeKind.Utc);
            // The reader class also implements IContentsXmlWriter; the values are set first and
            // written together by WriteContentsXmlFile.
            IContentsXmlWriter writer = new ContentsXmlReader(dataFile);
            writer.AcqStatus = AcqStatus.Start;
            writer.AcqDateTime = acquired;
            writer.InstrumentName = "Written";
            writer.LockedMode = true;
            writer.MeasurementType = MeasurementType.Infusion;
            writer.SeparationTechnique = SeparationTechnique.Unspecified;
            writer.AcqSoftwareVersion = "2.0";
            writer.WriteContentsXmlFile();

            // A new reader, so the values must come from the file rather than from the instance
            // that wrote them.
            ContentsXmlReader reader = new ContentsXmlReader(dataFile);
            Assert.True(reader.AcquireLock());
            reader.ReleaseLock();
            Assert.Equal(AcqStatus.Start, reader.AcqStatus);
            Assert.Equal(acquired, reader.AcqDateTime.ToUniversalTime());
            Assert.Equal("Written", reader.InstrumentName);
            Assert.True(reader.LockedMode);
            Assert.Equal(MeasurementType.Infusion, reader.MeasurementType);
            Assert.Equal(SeparationTechnique.Unspecified, reader.SeparationTechnique);
            Assert.Equal("2.0", reader.AcqSoftwareVersion);
        }

        [Fact]
        public void RejectsContentsFilesItCannotUse()
        {
            // AcqData exists but holds no Contents.xml.
            string dataFile = TestData.NewFolder();
            Directory.CreateDirectory(Path.Combine(dataFile, "AcqData"));
            Assert.Throws<FileNotFoundException>(() => new ContentsXmlReader(dataFile).AcquireLock());

            // A status number the reader does not know gives NotSupportedException.
            string unknownStatus = "<Contents><Version>3</Version><AcquiredTime/><AcqStatus>7</AcqStatus><InstrumentName>X</InstrumentName></Contents>";
            Assert.Throws<NotSupportedException>(() => Read(dataFile, unknownStatus));

            string noData = "<Contents><Version>3</Version><AcquiredTime/><AcqStatus>-1</AcqStatus><InstrumentName>X</InstrumentName></Contents>";
            // Status -1 is refused with an exception whose message names the data folder.
            Assert.Contains(dataFile, Assert.Throws<MSDAApplicationException>(() => Read(dataFile, noData)).Message);

            string noInstrument = "<Contents><Version>3</Version><AcquiredTime/><AcqStatus>2</AcqStatus></Contents>";
            Assert.Contains("Contents.xml is not valid", Assert.Throws<MSDAApplicationException>(() => Read(dataFile, noInstrument)).Message);

            // Assert.Throws matches the exact type, so a root other than Contents must raise a
            // plain Exception, not a subclass.
            Assert.Contains("Contents.xml is not valid", Assert.Throws<Exception>(() => Read(dataFile, "<Other/>")).Message);
        }

        /// <summary>
        /// Overwrites Contents.xml in the same folder on each call, so one folder serves every case
        /// above.
        /// </summary>
        private static void Read(string dataFile, string contents)
        {
            File.WriteAllText(Path.Combine(dataFile, "AcqData", "Contents.xml"), contents);
            new ContentsXmlReader(dataFile).AcquireLock();
        }
    }
}
