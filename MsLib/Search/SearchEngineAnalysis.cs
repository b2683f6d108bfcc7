using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MsLib.Data;
using MsLib.Enums;

namespace MsLib.Search
{
    /// <summary>Step 5: scores the spectra of a peak list against the modified peptides.</summary>
    public static class SearchEngineAnalysis
    {
        private const string ResultsHeader = "Title\tCharge\tPrecursor m/z\tSequence\tModifications\tScore\tProteins";

        /// <summary>The results file of the peak list with this number in a search folder.</summary>
        public static string ResultsFile(string folder, int fileIndex)
        {
            return Path.Combine(folder, "results" + fileIndex + ".txt");
        }

        /// <summary>
        /// Scores each MS/MS spectrum of <paramref name="peakList"/> against the modified peptides
        /// of <paramref name="folder"/> (<see cref="SearchType.Local"/>: the search folder's own
        /// <c>modPeptides.txt</c> and <c>peptides.txt</c>) within the precursor tolerance of
        /// <paramref name="parameterFile"/>, and writes the best match of each spectrum that has a
        /// candidate to <c>folder/results&lt;fileIndex&gt;.txt</c>, after a header line when
        /// <paramref name="header"/> is true.
        /// </summary>
        public static void SearchFile(string peakList, string parameterFile, string folder, int fileIndex, SearchType searchType, bool header)
        {
            Parameters p = Parameters.Read(parameterFile);
            string[][] peptides = File.ReadLines(Path.Combine(folder, DigestionUtil.PeptideFile)).Select(l => l.Split('\t')).ToArray();
            string[][] forms = File.ReadLines(Path.Combine(folder, DigestionUtil.ModPepFile)).Select(l => l.Split('\t')).ToArray();
            double[] masses = forms.Select(f => double.Parse(f[0], CultureInfo.InvariantCulture)).ToArray();
            using (var writer = new StreamWriter(ResultsFile(folder, fileIndex)))
            {
                if (header)
                {
                    writer.WriteLine(ResultsHeader);
                }
                foreach (Spectrum s in PeakList.Read(peakList))
                {
                    double mass = (s.Mz - Masses.Proton) * s.Charge;
                    double tolerance = mass * p.PrecursorTolerancePpm * 1e-6;
                    int[] ranks = Ranks(s);
                    int best = -1;
                    double bestScore = -1;
                    for (int i = LowerBound(masses, mass - tolerance); i < masses.Length && masses[i] <= mass + tolerance; i++)
                    {
                        double score = Score(s, ranks, Ions(peptides[int.Parse(forms[i][1])][0], forms[i][2]), p.FragmentToleranceDa);
                        if (score > bestScore)
                        {
                            best = i;
                            bestScore = score;
                        }
                    }
                    if (best >= 0)
                    {
                        string[] peptide = peptides[int.Parse(forms[best][1])];
                        writer.WriteLine(string.Join("\t", s.Title, s.Charge, s.Mz.ToString("F5", CultureInfo.InvariantCulture), peptide[0],
                            forms[best][2], bestScore.ToString("F2", CultureInfo.InvariantCulture), peptide[1]));
                    }
                }
            }
        }

        // Singly charged b and y ions of a modified form (modifications as name@position).
        private static double[] Ions(string sequence, string modifications)
        {
            double[] residues = sequence.Select(c => Masses.Residue[c]).ToArray();
            double nterm = 0;
            foreach (string mod in modifications.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries))
            {
                int at = mod.LastIndexOf('@');
                int position = int.Parse(mod.Substring(at + 1));
                double delta = Modification.Get(mod.Substring(0, at)).DeltaMass;
                if (position == 0)
                {
                    nterm += delta;
                }
                else
                {
                    residues[position - 1] += delta;
                }
            }
            var ions = new List<double>();
            double b = nterm + Masses.Proton, y = Masses.Water + Masses.Proton;
            for (int i = 0; i < residues.Length - 1; i++)
            {
                b += residues[i];
                y += residues[residues.Length - 1 - i];
                ions.Add(b);
                ions.Add(y);
            }
            return ions.ToArray();
        }

        // Rank of each peak by intensity within its 100 m/z window, 0 the most intense.
        private static int[] Ranks(Spectrum s)
        {
            var ranks = new int[s.Mzs.Length];
            foreach (IGrouping<int, int> window in Enumerable.Range(0, s.Mzs.Length).GroupBy(i => (int) (s.Mzs[i] / 100)))
            {
                int rank = 0;
                foreach (int i in window.OrderByDescending(i => s.Intensities[i]))
                {
                    ranks[i] = rank++;
                }
            }
            return ranks;
        }

        // For q = 1 to 10 most intense peaks kept per 100 m/z, k of the n ions matched within the
        // tolerance score -10 log10 P(X >= k), X binomial (n, q/100); the best q counts.
        private static double Score(Spectrum s, int[] ranks, double[] ions, double tolerance)
        {
            var matched = new int[11];
            foreach (double ion in ions)
            {
                int rank = int.MaxValue;
                for (int i = LowerBound(s.Mzs, ion - tolerance); i < s.Mzs.Length && s.Mzs[i] <= ion + tolerance; i++)
                {
                    rank = Math.Min(rank, ranks[i]);
                }
                for (int q = 10; q > rank; q--)
                {
                    matched[q]++;
                }
            }
            double best = 0;
            for (int q = 1; q <= 10; q++)
            {
                best = Math.Max(best, -10 * Math.Log10(Tail(ions.Length, matched[q], q / 100.0)));
            }
            return best;
        }

        // P(X >= k) for X binomial (n, p).
        private static double Tail(int n, int k, double p)
        {
            double sum = 0, logChoose = 0;
            for (int j = 0; j <= n; j++)
            {
                if (j > 0)
                {
                    logChoose += Math.Log(n - j + 1) - Math.Log(j);
                }
                if (j >= k)
                {
                    sum += Math.Exp(logChoose + j * Math.Log(p) + (n - j) * Math.Log(1 - p));
                }
            }
            return sum;
        }

        private static int LowerBound(double[] values, double x)
        {
            int lo = 0, hi = values.Length;
            while (lo < hi)
            {
                int mid = (lo + hi) / 2;
                if (values[mid] < x)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }
            }
            return lo;
        }
    }
}
