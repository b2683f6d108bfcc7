using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace MsLib.Data
{
    /// <summary>
    /// The .apar parameter file: key=value lines, '#' starts a comment, a later line overrides an
    /// earlier one. FASTA paths are relative to the file's folder.
    /// </summary>
    public class Parameters
    {
        /// <summary>The copy of the .apar in a search folder, which the digestion steps read.</summary>
        public const string FileName = "parameters.apar";

        public string[] FastaFiles;
        public string Enzyme;
        public int MaxMissedCleavages;
        public int MinPeptideLength;
        public double MaxPeptideMass;
        public string[] FixedModifications;
        public string[] VariableModifications;
        public int MaxModifications;
        public double PrecursorTolerancePpm;
        public double FragmentToleranceDa;
        /// <summary>Number of protein chunks the digestion is split into (only in a search folder's copy).</summary>
        public int Chunks;

        public static Parameters Read(string file)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string line in File.ReadAllLines(file))
            {
                string text = line.Split('#')[0];
                int eq = text.IndexOf('=');
                if (eq > 0)
                {
                    values[text.Substring(0, eq).Trim()] = text.Substring(eq + 1).Trim();
                }
            }
            Func<string, string> get = key =>
            {
                if (!values.ContainsKey(key))
                {
                    throw new Exception("Parameter '" + key + "' is missing in " + file);
                }
                return values[key];
            };
            Func<string, double> number = key => double.Parse(get(key), CultureInfo.InvariantCulture);
            Func<string, string[]> list = key => values.ContainsKey(key)
                ? values[key].Split(';').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray()
                : new string[0];
            string folder = Path.GetDirectoryName(Path.GetFullPath(file));
            return new Parameters
            {
                FastaFiles = list("fastaFiles").Select(f => Path.Combine(folder, f)).ToArray(),
                Enzyme = get("enzyme"),
                MaxMissedCleavages = (int) number("maxMissedCleavages"),
                MinPeptideLength = (int) number("minPeptideLength"),
                MaxPeptideMass = number("maxPeptideMass"),
                FixedModifications = list("fixedModifications"),
                VariableModifications = list("variableModifications"),
                MaxModifications = (int) number("maxModifications"),
                PrecursorTolerancePpm = number("precursorTolerancePpm"),
                FragmentToleranceDa = number("fragmentToleranceDa"),
                Chunks = values.ContainsKey("chunks") ? (int) number("chunks") : 1
            };
        }

        /// <summary>
        /// Writes the search folder's copy of an .apar: its lines, then the FASTA files with full
        /// paths and the number of chunks, which override the lines above.
        /// </summary>
        public static void WriteSearchCopy(string apar, string folder, int chunks)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(folder, FileName), File.ReadAllLines(apar).Concat(new[]
            {
                "fastaFiles=" + string.Join(";", Read(apar).FastaFiles), "chunks=" + chunks
            }));
        }
    }
}
