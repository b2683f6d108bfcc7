using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace MsLib.Data
{
    /// <summary>
    /// Steps 2 to 4 of a search: the peptides of the chunks merged, their modified forms, and
    /// those merged by mass. The files are in the search folder, one record a line, tab-separated.
    /// </summary>
    public static class DigestionUtil
    {
        /// <summary>Digestion of a chunk: sequence, protein, 1 when the peptide starts the protein.</summary>
        public const string PeptideTmp = "peptides.tmp";
        /// <summary>Distinct peptides sorted by sequence: sequence, proteins (;), 1 when it starts one of them.</summary>
        public const string PeptideFile = "peptides.txt";
        /// <summary>Modified forms: mass, peptide index (line in peptides.txt), modifications (name@position;...).</summary>
        public const string ModPepTmp = "modPeptides.tmp";
        /// <summary>All modified forms sorted by mass.</summary>
        public const string ModPepFile = "modPeptides.txt";

        /// <summary>
        /// Merges <c>folder/tmpName&lt;i&gt;</c>, i = 0 to n-1, into <c>folder/outName</c>: each
        /// peptide once with all its proteins. The merged files are removed.
        /// </summary>
        public static void MergeFilesPeptide(string folder, string tmpName, string outName, int n)
        {
            var proteins = new SortedDictionary<string, List<string>>(StringComparer.Ordinal);
            var nterm = new HashSet<string>();
            for (int i = 0; i < n; i++)
            {
                foreach (string line in File.ReadLines(Path.Combine(folder, tmpName + i)))
                {
                    string[] f = line.Split('\t');
                    if (!proteins.TryGetValue(f[0], out List<string> list))
                    {
                        proteins.Add(f[0], list = new List<string>());
                    }
                    if (!list.Contains(f[1]))
                    {
                        list.Add(f[1]);
                    }
                    if (f[2] == "1")
                    {
                        nterm.Add(f[0]);
                    }
                }
            }
            File.WriteAllLines(Path.Combine(folder, outName),
                proteins.Select(e => e.Key + "\t" + string.Join(";", e.Value) + "\t" + (nterm.Contains(e.Key) ? 1 : 0)));
            DeleteAll(folder, tmpName, n);
        }

        /// <summary>
        /// Writes the modified forms of the peptides on lines start to end-1 of
        /// <c>folder/peptides.txt</c> into <c>folder/modPeptides.tmp&lt;index&gt;</c>: the fixed
        /// modifications on every site, and up to the allowed number of variable ones on the free
        /// sites. With <paramref name="withUnmodified"/> false, only the forms that carry at least
        /// one variable modification are written.
        /// </summary>
        public static void ApplyVariableModificationsImpl(string folder, long start, long end, int index, bool withUnmodified)
        {
            Parameters p = Parameters.Read(Path.Combine(folder, Parameters.FileName));
            Modification[] fixedMods = p.FixedModifications.Select(Modification.Get).ToArray();
            Modification[] variableMods = p.VariableModifications.Select(Modification.Get).ToArray();
            using (var writer = new StreamWriter(Path.Combine(folder, ModPepTmp + index)))
            {
                long peptideIndex = 0;
                foreach (string line in File.ReadLines(Path.Combine(folder, PeptideFile)))
                {
                    if (peptideIndex >= end)
                    {
                        break;
                    }
                    if (peptideIndex >= start)
                    {
                        string[] f = line.Split('\t');
                        string sequence = f[0];
                        bool proteinNterm = f[2] == "1";
                        double mass = Masses.Peptide(sequence);
                        var mods = new List<string>();
                        var used = new HashSet<int>();
                        foreach (Modification m in fixedMods)
                        {
                            foreach (int site in m.Sites(sequence, proteinNterm).Where(used.Add))
                            {
                                mass += m.DeltaMass;
                                mods.Add(m.Name + "@" + site);
                            }
                        }
                        var sites = variableMods.SelectMany(m => m.Sites(sequence, proteinNterm)
                            .Where(s => !used.Contains(s)).Select(s => new KeyValuePair<Modification, int>(m, s))).ToArray();
                        WriteForms(writer, peptideIndex, sites, 0, p.MaxModifications, mass, mods, used, withUnmodified);
                    }
                    peptideIndex++;
                }
            }
        }

        private static void WriteForms(StreamWriter writer, long peptideIndex, KeyValuePair<Modification, int>[] sites,
            int from, int left, double mass, List<string> mods, HashSet<int> used, bool write)
        {
            if (write)
            {
                writer.WriteLine(mass.ToString("F6", CultureInfo.InvariantCulture) + "\t" + peptideIndex + "\t" + string.Join(";", mods));
            }
            for (int i = from; i < sites.Length && left > 0; i++)
            {
                Modification m = sites[i].Key;
                int site = sites[i].Value;
                if (used.Add(site))
                {
                    mods.Add(m.Name + "@" + site);
                    WriteForms(writer, peptideIndex, sites, i + 1, left - 1, mass + m.DeltaMass, mods, used, true);
                    mods.RemoveAt(mods.Count - 1);
                    used.Remove(site);
                }
            }
        }

        /// <summary>
        /// Merges <c>folder/tmpName&lt;i&gt;</c>, i = 0 to n-1, into <c>folder/outName</c> sorted
        /// by mass. The merged files are removed.
        /// </summary>
        public static void MergeFilesModPep(string folder, string tmpName, string outName, int n)
        {
            IEnumerable<string> lines = Enumerable.Range(0, n).SelectMany(i => File.ReadAllLines(Path.Combine(folder, tmpName + i)));
            File.WriteAllLines(Path.Combine(folder, outName),
                lines.OrderBy(l => double.Parse(l.Substring(0, l.IndexOf('\t')), CultureInfo.InvariantCulture)).ToArray());
            DeleteAll(folder, tmpName, n);
        }

        private static void DeleteAll(string folder, string tmpName, int n)
        {
            for (int i = 0; i < n; i++)
            {
                File.Delete(Path.Combine(folder, tmpName + i));
            }
        }
    }
}
