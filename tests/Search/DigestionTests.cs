/*
 * Runs the first four steps of the peptide search pipeline by calling each helper program's Main
 * in this process with the launcher's argument layout, then checks the files each step leaves in a
 * fresh folder. Steps(n) runs steps 1 to n in order, because each step reads the one before: two
 * digest chunks write numbered temporary peptide files, a join merges them into the peptide file,
 * two modify runs split the peptides between them, and a second join merges the modified-peptide
 * files. The search tests reuse Args and Steps to prepare their folders.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using MsLib.Data;
using Xunit;

namespace Tests.Search
{
    /// <summary>Steps 1-4 on tests/data/search: test.fasta (3 proteins, AGGLMCAR in two) and test.apar.</summary>
    public class DigestionTests
    {
        /// <summary>The six arguments a launcher passes first, then the program's own.</summary>
        internal static string[] Args(string folder, string name, params string[] args)
        {
            // For example, Args(f, "join", a, b) gives eight strings: f, "join", "Test", "1", "1",
            // the process id, a and b.
            return new[] {folder, name, "Test", "1", "1", Process.GetCurrentProcess().Id.ToString()}.Concat(args).ToArray();
        }

        // Runs the first steps through the programs as the launcher does, with two chunks and two
        // ranges of peptides.
        internal static string Steps(int steps)
        {
            string folder = TestData.NewFolder();
            // The parameter copy goes into the folder first, because the steps below are given the
            // folder rather than test.apar.
            Parameters.WriteSearchCopy(TestData.Get("search/test.apar"), folder, 2);
            // The loop also tests steps, so Steps(0) only writes the parameters. Each chunk writes
            // PeptideTmp plus its index.
            for (int chunk = 0; chunk < 2 && steps >= 1; chunk++)
            {
                MqDigest.Program.Main(Args(folder, "digest" + chunk, chunk.ToString(), folder));
            }
            if (steps >= 2)
            {
                // Joins the PeptideTmp files into PeptideFile. The step-2 test shows that the
                // chunk files are gone afterwards.
                MqJoinTmpPeptideFiles.Program.Main(Args(folder, "join", folder, DigestionUtil.PeptideTmp, DigestionUtil.PeptideFile, "2"));
            }
            if (steps >= 3)
            {
                // The two runs split the merged peptides at index 4 and write ModPepTmp + 0 and
                // ModPepTmp + 1.
                MqModifyPeptides.Program.Main(Args(folder, "modify0", folder, "0", "4", "0", "true"));
                MqModifyPeptides.Program.Main(Args(folder, "modify1", folder, "4", "7", "1", "true"));
            }
            if (steps >= 4)
            {
                MqJoinTmpModPeptideFiles.Program.Main(Args(folder, "joinMod", folder, DigestionUtil.ModPepTmp, DigestionUtil.ModPepFile, "2"));
            }
            return folder;
        }

        [Fact]
        public void DigestKeepsThePeptidesWithinMissedCleavagesLengthAndMass()
        {
            string folder = Steps(1);
            // Chunk 0 holds proteins 1 and 3. MK and DLLK are too short, PEPTIDEKAGGLMCAR and
            // GDSTYLVKEHALSK too heavy, MKPEPTIDEKAGGLMCAR has two missed cleavages.
            Assert.Equal(new[]
            {
                "MKPEPTIDEK\tPROT1\t1", "PEPTIDEK\tPROT1\t0", "AGGLMCAR\tPROT1\t0", "AGGLMCARDLLK\tPROT1\t0",
                "GDSTYLVK\tPROT3\t1", "EHALSK\tPROT3\t0"
            }, File.ReadAllLines(Path.Combine(folder, DigestionUtil.PeptideTmp + 0)));
            // Chunk 1 holds only PROT2, so AGGLMCAR appears in both chunk files and the join has
            // to combine its rows.
            Assert.Equal(new[] {"AGGLMCAR\tPROT2\t1", "WQSTNNEFK\tPROT2\t0"},
                File.ReadAllLines(Path.Combine(folder, DigestionUtil.PeptideTmp + 1)));
        }

        [Fact]
        public void MergedChunksHoldEachPeptideOnceWithAllItsProteins()
        {
            string folder = Steps(2);
            string[] lines = File.ReadAllLines(Path.Combine(folder, DigestionUtil.PeptideFile));
            // Worked count: six peptides from chunk 0 plus two from chunk 1, with AGGLMCAR counted
            // once, gives 6 + 2 - 1 = 7.
            Assert.Equal(7, lines.Length);
            // The merged row lists both proteins joined by ';' and keeps the 1 from PROT2's row.
            Assert.Equal("AGGLMCAR\tPROT1;PROT2\t1", lines[0]);
            Assert.False(File.Exists(Path.Combine(folder, DigestionUtil.PeptideTmp + 0)));
        }

        [Fact]
        public void ModifiedFormsCarryFixedModsAndAtMostTheAllowedVariableOnes()
        {
            // The second column holds the peptide index, so this keeps only the forms of AGGLMCAR
            // from the first modify run.
            string folder = Steps(3);
            // AGGLMCAR (peptide 0) starts PROT2, so it may take the protein N-terminal acetyl.
            string[] forms = File.ReadAllLines(Path.Combine(folder, DigestionUtil.ModPepTmp + 0))
                .Where(l => l.Split('\t')[1] == "0").ToArray();
            // By hand: residues 759.352001 + water 18.010565 + carbamidomethyl 57.021464.
            Assert.Equal(new[]
            {
                "834.384030\t0\tCarbamidomethyl (C)@6",
                "850.378945\t0\tCarbamidomethyl (C)@6;Oxidation (M)@5",
                "876.394595\t0\tCarbamidomethyl (C)@6;Acetyl (Protein N-term)@0"
            }, forms);
        }

        [Fact]
        public void MergedModifiedPeptidesAreSortedByMass()
        {
            string folder = Steps(4);
            // The invariant culture reads the '.' decimal point in the file whatever the machine's
            // locale.
            double[] masses = File.ReadAllLines(Path.Combine(folder, DigestionUtil.ModPepFile))
                .Select(l => double.Parse(l.Split('\t')[0], System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            // Comparing the list with its own ascending order fails on any pair out of order.
            // Equal masses still pass.
            Assert.Equal(masses.OrderBy(m => m), masses);
            // There are more than seven rows because modified forms outnumber the seven peptides;
            // AGGLMCAR alone has three.
            Assert.True(masses.Length > 7);
            Assert.False(File.Exists(Path.Combine(folder, DigestionUtil.ModPepTmp + 1)));
        }
    }
}
