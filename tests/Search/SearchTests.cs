/*
 * Runs the search step's Main in this process on a folder prepared by Steps(4) and reads its
 * results file, dropping the header row and splitting each row on tabs. The tests compare a
 * peptide's spectrum with noise, check that an .apl and an .mzml peak list give the same match,
 * and start Search.exe as its own process to see how a failing run reports itself.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using MsLib.Search;
using Xunit;

namespace Tests.Search
{
    /// <summary>Step 5 (Search.exe) on the modified peptides of test.fasta and test.apar.</summary>
    public class SearchTests
    {
        private static string[][] Search(string folder, string peakList, int fileIndex)
        {
            // After the launcher's six arguments come the peak list, the parameter file, the
            // output folder, the file index and "true". The file index names the results file, so
            // two searches in one folder keep separate results.
            global::Search.Program.Main(DigestionTests.Args(folder, "search", TestData.Get("search/" + peakList),
                TestData.Get("search/test.apar"), folder, fileIndex.ToString(), "true"));
            return File.ReadAllLines(SearchEngineAnalysis.ResultsFile(folder, fileIndex)).Skip(1).Select(l => l.Split('\t')).ToArray();
        }

        [Fact]
        public void TheSpectrumOfAPeptideMatchesItAboveNoise()
        {
            // spectra.apl: the b and y ions of AGGLMCAR among a few other peaks, then noise at the
            // same precursor m/z.
            string[][] rows = Search(DigestionTests.Steps(4), "spectra.apl", 0);
            // A charge of 2 fits the precursor m/z: (834.38403 + 2 × 1.007276) / 2 = 418.19929.
            // Column 5 holds the score.
            Assert.Equal(new[] {"AGGLMCAR full", "2", "418.19929", "AGGLMCAR", "Carbamidomethyl (C)@6"}, rows[0].Take(5));
            Assert.Equal("PROT1;PROT2", rows[0][6]);
            Assert.Equal("noise", rows[1][0]);
            // The +1 keeps the check meaningful if noise scores zero.
            Assert.True(double.Parse(rows[0][5], CultureInfo.InvariantCulture) > 10 * (double.Parse(rows[1][5], CultureInfo.InvariantCulture) + 1));
        }

        [Fact]
        public void AplAndMzmlGiveTheSameMatch()
        {
            // spectra.mzml: an MS1 spectrum (skipped), the same AGGLMCAR spectrum (m/z as zlib
            // 64-bit floats, intensities as plain 32-bit floats), a partial GDSTYLVK spectrum.
            string folder = DigestionTests.Steps(4);
            string[][] apl = Search(folder, "spectra.apl", 0);
            string[][] mzml = Search(folder, "spectra.mzml", 1);
            // The MS1 spectrum gives no row, so only two are left.
            Assert.Equal(2, mzml.Length);
            // Every column except the spectrum title must match the .apl run, including the score.
            Assert.Equal(apl[0].Skip(1), mzml[0].Skip(1));
            Assert.Equal("GDSTYLVK", mzml[1][3]);
        }

        [Fact]
        public void AFailingStepExitsNonZeroAndLeavesItsMessage()
        {
            string folder = DigestionTests.Steps(4);
            // A separate process is needed to see the exit code and standard error that Main
            // leaves.
            string exe = Path.Combine(Path.GetDirectoryName(typeof(SearchTests).Assembly.Location), "Search.exe");
            string[] args = DigestionTests.Args(folder, "search", Path.Combine(folder, "missing.apl"), TestData.Get("search/test.apar"), folder, "0", "true");
            // Each argument is quoted so paths with spaces survive the join. Standard error is
            // read to its end before WaitForExit, so a full pipe cannot stall the child.
            using (Process p = Process.Start(new ProcessStartInfo(exe, string.Join(" ", args.Select(a => "\"" + a + "\""))) {UseShellExecute = false, RedirectStandardError = true}))
            {
                Assert.Contains("missing.apl", p.StandardError.ReadToEnd());
                p.WaitForExit();
                Assert.Equal(1, p.ExitCode);
            }
            // The failing step also writes a file named after the step with an .error extension,
            // and no .finished file.
            Assert.Contains("Test 1/1 failed: ", File.ReadAllText(Path.Combine(folder, "search.error")));
            Assert.False(File.Exists(Path.Combine(folder, "search.finished")));
        }
    }
}
