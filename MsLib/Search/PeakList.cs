/*
 * Reads MS/MS spectra lazily from either a key-value text peak list or an mzML file, chosen by the
 * file's extension, and hands each one out with its peaks sorted by m/z. Read wraps whichever
 * iterator applies and sorts each spectrum's two peak arrays together as it passes through, so
 * nothing is read until the caller enumerates. The mzML path streams the file with an XmlReader
 * and loads one spectrum element at a time into a tree. It pulls single values out through Cv and
 * peak arrays through Decode.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace MsLib.Search
{
    /// <summary>An MS/MS spectrum: title, precursor m/z and charge, peaks sorted by m/z.</summary>
    public class Spectrum
    {
        public string Title;
        public double Mz;
        public int Charge;
        /// <summary>
        /// Paired with Intensities by index: element i of both arrays describes the same peak.
        /// </summary>
        public double[] Mzs;
        public double[] Intensities;
    }

    /// <summary>Reads the MS/MS spectra of an .apl or an .mzml peak list.</summary>
    public static class PeakList
    {
        /// <summary>
        /// Every element lookup in the mzML reader is qualified with this namespace, so elements in
        /// any other namespace are never found.
        /// </summary>
        private static readonly XNamespace Ns = "http://psi.hupo.org/ms/mzml";

        public static IEnumerable<Spectrum> Read(string file)
        {
            // Any name that does not end in .mzml, in any letter case, is read as the key-value
            // text format.
            IEnumerable<Spectrum> spectra = file.EndsWith(".mzml", StringComparison.OrdinalIgnoreCase) ? ReadMzml(file) : ReadApl(file);
            foreach (Spectrum s in spectra)
            {
                // Sorts Mzs as keys and moves each intensity with its m/z, so the arrays stay
                // paired; both arrays must have the same length.
                Array.Sort(s.Mzs, s.Intensities);
                yield return s;
            }
        }

        // Blocks of "peaklist start", key=value lines (mz, charge, header), "m/z<tab>intensity"
        // lines and "peaklist end".
        private static IEnumerable<Spectrum> ReadApl(string file)
        {
            Spectrum s = null;
            var peaks = new List<double[]>();
            foreach (string raw in File.ReadLines(file))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                // The marker lines are tested before the '=' check; eq > 0 needs a non-empty key,
                // and the last branch skips blank lines.
                if (line == "peaklist start")
                {
                    s = new Spectrum();
                    // The list is reused across blocks; the arrays yielded at a block end are
                    // fresh ToArray copies, so clearing never touches an earlier spectrum.
                    peaks.Clear();
                }
                else if (line == "peaklist end")
                {
                    s.Mzs = peaks.Select(p => p[0]).ToArray();
                    s.Intensities = peaks.Select(p => p[1]).ToArray();
                    yield return s;
                }
                else if (eq > 0)
                {
                    string value = line.Substring(eq + 1);
                    switch (line.Substring(0, eq))
                    {
                        case "mz":
                            s.Mz = double.Parse(value, CultureInfo.InvariantCulture);
                            break;
                        case "charge":
                            s.Charge = int.Parse(value);
                            break;
                        case "header":
                            s.Title = value;
                            break;
                    }
                }
                else if (line.Length > 0)
                {
                    // Every tab-separated field is parsed, but only the first two become the
                    // peak's m/z and intensity.
                    peaks.Add(line.Split('\t').Select(f => double.Parse(f, CultureInfo.InvariantCulture)).ToArray());
                }
            }
        }

        // The MS2 spectra: precursor from the selected ion, peaks from the m/z and intensity arrays.
        private static IEnumerable<Spectrum> ReadMzml(string file)
        {
            using (XmlReader reader = XmlReader.Create(file))
            {
                while (!reader.EOF)
                {
                    if (reader.NodeType != XmlNodeType.Element || reader.LocalName != "spectrum")
                    {
                        reader.Read();
                        continue;
                    }
                    // ReadFrom consumes the whole element and leaves the reader on the node after
                    // it, which is why skipping a spectrum below needs no Read.
                    var spectrum = (XElement) XNode.ReadFrom(reader);
                    // Cv sees only direct cvParam children of the spectrum, not parameters nested
                    // deeper.
                    if (Cv(spectrum, "MS:1000511") != "2")
                    {
                        continue;
                    }
                    XElement[] arrays = spectrum.Descendants(Ns + "binaryDataArray").ToArray();
                    XElement ion = spectrum.Descendants(Ns + "selectedIon").First();
                    // A missing charge parameter gives Charge 0; the m/z and intensity arrays are
                    // told apart by which accession each one carries.
                    yield return new Spectrum
                    {
                        Title = (string) spectrum.Attribute("id"),
                        Mz = double.Parse(Cv(ion, "MS:1000744"), CultureInfo.InvariantCulture),
                        Charge = int.Parse(Cv(ion, "MS:1000041") ?? "0"),
                        Mzs = Decode(arrays.First(a => Cv(a, "MS:1000514") != null)),
                        Intensities = Decode(arrays.First(a => Cv(a, "MS:1000515") != null))
                    };
                }
            }
        }

        // The value of the element's cvParam with this accession, "" when it has none, null when absent.
        private static string Cv(XElement e, string accession)
        {
            return e.Elements(Ns + "cvParam").Where(c => (string) c.Attribute("accession") == accession)
                .Select(c => (string) c.Attribute("value") ?? "").FirstOrDefault();
        }

        // Base64, zlib-compressed (MS:1000574) or not, 64-bit (MS:1000523) or 32-bit floats.
        private static double[] Decode(XElement array)
        {
            byte[] bytes = Convert.FromBase64String(array.Element(Ns + "binary").Value);
            if (Cv(array, "MS:1000574") != null)
            {
                // zlib: a 2-byte header before the deflate data.
                using (var inflate = new DeflateStream(new MemoryStream(bytes, 2, bytes.Length - 2), CompressionMode.Decompress))
                using (var output = new MemoryStream())
                {
                    inflate.CopyTo(output);
                    bytes = output.ToArray();
                }
            }
            bool wide = Cv(array, "MS:1000523") != null;
            // Integer division drops trailing bytes; for example, 14 bytes of 32-bit values give 3
            // values.
            var values = new double[bytes.Length / (wide ? 8 : 4)];
            for (int i = 0; i < values.Length; i++)
            {
                // BitConverter reads in this machine's byte order; 32-bit values are widened to
                // double.
                values[i] = wide ? BitConverter.ToDouble(bytes, i * 8) : BitConverter.ToSingle(bytes, i * 4);
            }
            return values;
        }
    }
}
