using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace MsLib.Data
{
    /// <summary>The proteins of the FASTA files of a search, and their digestion (step 1).</summary>
    public static class ProteinSet
    {
        /// <summary>
        /// Digests chunk <paramref name="chunk"/> (0 to chunks-1: every chunks-th protein of the
        /// FASTA files, starting with the chunk-th) with the enzyme, missed cleavages, length and
        /// mass limits of <c>folder/parameters.apar</c>, into <c>folder/peptides.tmp&lt;chunk&gt;</c>.
        /// </summary>
        public static void DigestImpl(int chunk, string folder)
        {
            Parameters p = Parameters.Read(Path.Combine(folder, Parameters.FileName));
            if (!Enzyme.CleavesAfter.TryGetValue(p.Enzyme, out string cleaves))
            {
                throw new Exception("Unknown enzyme: " + p.Enzyme);
            }
            int index = 0;
            using (var writer = new StreamWriter(Path.Combine(folder, DigestionUtil.PeptideTmp + chunk)))
            {
                foreach (KeyValuePair<string, string> protein in Read(p.FastaFiles))
                {
                    if (index++ % p.Chunks != chunk)
                    {
                        continue;
                    }
                    string sequence = protein.Value;
                    var bounds = new List<int> {0};
                    for (int i = 1; i < sequence.Length; i++)
                    {
                        if (cleaves.IndexOf(sequence[i - 1]) >= 0)
                        {
                            bounds.Add(i);
                        }
                    }
                    bounds.Add(sequence.Length);
                    for (int a = 0; a < bounds.Count - 1; a++)
                    {
                        for (int b = a + 1; b < bounds.Count && b <= a + 1 + p.MaxMissedCleavages; b++)
                        {
                            string peptide = sequence.Substring(bounds[a], bounds[b] - bounds[a]);
                            // A peptide with a residue of unknown mass has a NaN mass and is left out.
                            if (peptide.Length >= p.MinPeptideLength && Masses.Peptide(peptide) <= p.MaxPeptideMass)
                            {
                                writer.WriteLine(peptide + "\t" + protein.Key + "\t" + (a == 0 ? 1 : 0));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>The proteins of FASTA files: id (first word of the header) and sequence.</summary>
        public static IEnumerable<KeyValuePair<string, string>> Read(IEnumerable<string> fastaFiles)
        {
            foreach (string file in fastaFiles)
            {
                string id = null;
                var sequence = new StringBuilder();
                foreach (string line in File.ReadLines(file))
                {
                    if (line.StartsWith(">"))
                    {
                        if (id != null)
                        {
                            yield return new KeyValuePair<string, string>(id, sequence.ToString());
                        }
                        id = line.Substring(1).Trim().Split(' ', '\t')[0];
                        sequence.Clear();
                    }
                    else
                    {
                        sequence.Append(line.Trim().ToUpperInvariant());
                    }
                }
                if (id != null)
                {
                    yield return new KeyValuePair<string, string>(id, sequence.ToString());
                }
            }
        }
    }
}
