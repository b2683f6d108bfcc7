/*
 * Drives ZenvezaCmd.exe end to end inside the test process and checks what it prints and what it
 * leaves in the output folder. It also tests how a folder of .apl and .apar files is paired. Main
 * swaps Console's writers for string writers around ExecuteAssembly and restores them in finally,
 * returning printed output at index 0 and errors at index 1. The tests cover a full search of two
 * peak lists with one parameter file, argument errors, a parameter file missing its enzyme line,
 * and the pairing helper.
 */
using System;
using System.IO;
using System.Linq;
using MsLib.Search;
using Xunit;

namespace Tests.Search
{
    /// <summary>002's Main: argument checks and the whole search through the helper programs; 001's folder pairing.</summary>
    public class ZenvezaCmdTests
    {
        // 002's Program is internal: its Main runs in this process through the AppDomain, with
        // its stdout and stderr caught.
        private static string[] Main(params string[] args)
        {
            // The original writers are kept so that the finally block can restore them even if the
            // program throws. Otherwise later output would go into these string writers.
            TextWriter stdout = Console.Out, stderr = Console.Error;
            var output = new StringWriter();
            var errors = new StringWriter();
            Console.SetOut(output);
            Console.SetError(errors);
            try
            {
                // ExecuteAssembly starts the program at its entry point, so the internal Program
                // needs no reflection.
                AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(Path.GetDirectoryName(typeof(ZenvezaCmdTests).Assembly.Location), "ZenvezaCmd.exe"), args);
            }
            finally
            {
                Console.SetOut(stdout);
                Console.SetError(stderr);
            }
            return new[] {output.ToString(), errors.ToString()};
        }

        /// <summary>
        /// The tests only read these inputs, so they use the data files in place without copies.
        /// </summary>
        private static readonly string Apl = TestData.Get("search/spectra.apl"), Mzml = TestData.Get("search/spectra.mzml"), Apar = TestData.Get("search/test.apar");

        [Fact]
        public void SearchesBothPeakListsWithTheRepeatedParameterFile()
        {
            string folder = TestData.NewFolder();
            // AGGLMCAR (PROT1, PROT2) scores 213.20 in each file, the partial GDSTYLVK (PROT3) 52.59.
            string[] printed = Main("-i", Apl, Mzml, "-p", Apar, "-f", folder, "-n", "2", "-s", "true", "-t", "100");
            Assert.Equal("", printed[1]);
            // Each results file is named after its peak list plus .results.txt. Row [1] is the
            // first data row, and in the mzml file GDSTYLVK follows AGGLMCAR at [2].
            Assert.Equal("AGGLMCAR", File.ReadAllLines(Path.Combine(folder, "spectra.apl.results.txt"))[1].Split('\t')[3]);
            Assert.Equal("GDSTYLVK", File.ReadAllLines(Path.Combine(folder, "spectra.mzml.results.txt"))[2].Split('\t')[3]);
            // 426.40 is AGGLMCAR's 213.20 from each of the two files. PROT3 is absent although
            // GDSTYLVK matched. The lines are sorted so the check does not depend on the order
            // they were written.
            Assert.Equal(new[] {"PROT1\tAGGLMCAR\t426.40", "PROT2\tAGGLMCAR\t426.40"},
                File.ReadAllLines(Path.Combine(folder, "proteinSummary.txt")).Skip(1).OrderBy(l => l));
            // The temporary files and the report folder are gone.
            Assert.Equal(new[] {"modPeptides.txt", "parameters.apar", "peptides.txt"},
                Directory.GetFiles(Path.Combine(folder, "search0")).Select(Path.GetFileName).OrderBy(f => f));
        }

        [Theory]
        [InlineData("Please specify a peakList file", "-p", "APAR")]
        [InlineData("Please specify either the same number", "-i", "APL", "APL", "APL", "-p", "APAR", "APAR")]
        [InlineData("string for number of threads is not in correct format: two", "-i", "APL", "-p", "APAR", "-n", "two")]
        [InlineData("File does not exist: missing.apl", "-i", "missing.apl", "-p", "APAR")]
        public void ArgumentErrorsPrintTheMessageAndUsageAndStartNoSearch(string message, params string[] args)
        {
            string folder = TestData.NewFolder();
            // The APL and APAR placeholders become real paths, and -f with the fresh folder is
            // added to every case.
            string[] printed = Main(args.Select(a => a == "APL" ? Apl : a == "APAR" ? Apar : a).Concat(new[] {"-f", folder}).ToArray());
            Assert.Contains(message, printed[1]);
            Assert.StartsWith("usage:", printed[0]);
            // An empty folder shows that no argument error writes anything before it stops.
            Assert.Empty(Directory.GetFileSystemEntries(folder));
        }

        [Fact]
        public void AnUnreadableParameterFileIsReportedAndNoSearchRuns()
        {
            string folder = TestData.NewFolder();
            string apar = Path.Combine(TestData.NewFolder(), "bad.apar");
            // Drops every enzyme= line and keeps the rest of the parameter file.
            File.WriteAllLines(apar, File.ReadAllLines(Apar).Where(l => !l.StartsWith("enzyme=")));
            string[] printed = Main("-i", Apl, "-p", apar, "-f", folder);
            // Exact equality means this single line is all that reaches stderr.
            Assert.Equal("Parameter 'enzyme' is missing in " + apar + Environment.NewLine, printed[1]);
            Assert.False(File.Exists(Path.Combine(folder, "spectra.apl.results.txt")));
            Assert.False(Directory.Exists(Path.Combine(folder, "proc")));
        }

        [Fact]
        public void LoadFolderPairsEachAplWithTheAparOfItsName()
        {
            string folder = TestData.NewFolder();
            // The names are written out of order; c.apl has no .apar and c.txt matches neither
            // extension.
            foreach (string name in new[] {"b.apl", "b.apar", "a.apl", "a.apar", "c.apl", "c.txt"})
            {
                File.WriteAllText(Path.Combine(folder, name), "");
            }
            // The helper returns two arrays through out parameters instead of a value.
            ZenvezaAnalysis.GetAparAplFilesOld(folder, out string[] parameterFiles, out string[] aplFiles);
            Assert.Equal(new[] {"a.apl", "b.apl", "c.apl"}, aplFiles.Select(Path.GetFileName));
            // parameterFiles lines up index by index with the sorted aplFiles and holds null where
            // no .apar shares the name.
            Assert.Equal(new[] {"a.apar", "b.apar", null}, parameterFiles.Select(f => f == null ? null : Path.GetFileName(f)));
        }
    }
}
