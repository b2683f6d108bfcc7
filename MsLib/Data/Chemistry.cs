using System;
using System.Collections.Generic;
using System.Linq;

namespace MsLib.Data
{
    /// <summary>Monoisotopic masses of the amino acid residues, water and the proton.</summary>
    public static class Masses
    {
        public const double Water = 18.010565;
        public const double Proton = 1.007276;

        public static readonly Dictionary<char, double> Residue = new Dictionary<char, double>
        {
            {'G', 57.021464}, {'A', 71.037114}, {'S', 87.032028}, {'P', 97.052764}, {'V', 99.068414},
            {'T', 101.047679}, {'C', 103.009185}, {'L', 113.084064}, {'I', 113.084064}, {'N', 114.042927},
            {'D', 115.026943}, {'Q', 128.058578}, {'K', 128.094963}, {'E', 129.042593}, {'M', 131.040485},
            {'H', 137.058912}, {'F', 147.068414}, {'R', 156.101111}, {'Y', 163.06332}, {'W', 186.079313}
        };

        /// <summary>Mass of the unmodified peptide; NaN when a residue has no mass (e.g. X).</summary>
        public static double Peptide(string sequence)
        {
            return sequence.Sum(c => Residue.TryGetValue(c, out double m) ? m : double.NaN) + Water;
        }
    }

    /// <summary>The enzymes: name and the residues after which they cleave.</summary>
    public static class Enzyme
    {
        public static readonly Dictionary<string, string> CleavesAfter = new Dictionary<string, string>
        {
            {"Trypsin/P", "KR"}
        };
    }

    /// <summary>A modification: its mass change and where it sits.</summary>
    public class Modification
    {
        public string Name;
        public double DeltaMass;
        /// <summary>Residues it modifies; empty for a protein N-terminal one.</summary>
        public string Residues;

        public static readonly Dictionary<string, Modification> All = new[]
        {
            new Modification {Name = "Carbamidomethyl (C)", DeltaMass = 57.021464, Residues = "C"},
            new Modification {Name = "Oxidation (M)", DeltaMass = 15.994915, Residues = "M"},
            new Modification {Name = "Acetyl (Protein N-term)", DeltaMass = 42.010565, Residues = ""}
        }.ToDictionary(m => m.Name);

        public static Modification Get(string name)
        {
            if (!All.ContainsKey(name))
            {
                throw new Exception("Unknown modification: " + name);
            }
            return All[name];
        }

        /// <summary>
        /// Positions it can take in a peptide: 0 is the N-terminus (for a protein N-terminal
        /// modification, only when the peptide starts a protein), 1 to n the residues.
        /// </summary>
        public IEnumerable<int> Sites(string sequence, bool proteinNterm)
        {
            if (Residues.Length == 0)
            {
                return proteinNterm ? new[] {0} : new int[0];
            }
            return Enumerable.Range(1, sequence.Length).Where(i => Residues.IndexOf(sequence[i - 1]) >= 0);
        }
    }
}
