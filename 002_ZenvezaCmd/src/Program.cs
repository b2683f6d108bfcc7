/*
 * Parses command-line flags for peak list files, parameter files, a fixed working folder, a thread
 * count, a protein summary switch and a score threshold, then passes them to
 * SearchFileStandalone.Start. A file or folder path that does not exist as given is tried again
 * relative to the executable's directory. Any parse or lookup failure prints its message and the
 * usage text, then returns without searching. After parsing, it checks that there is at least one
 * peak list and one parameter file, and that their counts match or a single parameter file is
 * shared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BaseLibS.Util;
using MsLib.Search;

namespace ZenvezaCmd {
    class Program {
        public static void Main(string[] args) {
            int NumThreads = 1;
            List<string> PeakListFiles = new List<string>();
            List<string> ParameterFiles = new List<string>();
            string FixedWorkingDir = null;
            bool doProteinSummary = false;
            double scoreThreshold = 0;

            try {
                // "-i" may appear several times. After each occurrence, the following arguments
                // are collected until one starts with "-". For example, "-i a.mzml b.apl -p
                // x.apar" yields two peak lists.
                var spectrumIndices = BaseLibS.Util.ArrayUtils.IndicesOf(args, "-i");
                foreach (var i in spectrumIndices) {
                    for (int j = i + 1; j < args.Length; j++) {
                        var spectrumArg = args[j];
                        if (spectrumArg.StartsWith("-")) {
                            break;
                        }
                        // A path is looked up first as given, which is relative to the current
                        // directory, and then relative to the executable's folder. If neither
                        // exists, the exception thrown here is caught below.
                        if (!File.Exists(spectrumArg)) {
                            var exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                            if (File.Exists(Path.Combine(exePath, spectrumArg))) {
                                spectrumArg = Path.Combine(exePath, spectrumArg);
                            }
                            else {
                                throw new Exception("File does not exist: " + spectrumArg);
                            }
                        }
                        PeakListFiles.Add(spectrumArg);
                    }
                }

                // Parameter files are collected the same way as peak lists. Their order matters
                // because Start receives both lists, and they are later padded to equal length.
                var parameterIndices = BaseLibS.Util.ArrayUtils.IndicesOf(args, "-p");
                foreach (var i in parameterIndices) {
                    for (int j = i + 1; j < args.Length; j++) {
                        var paramArg = args[j];
                        if (paramArg.StartsWith("-")) {
                            break;
                        }
                        if (!File.Exists(paramArg)) {
                            var exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                            if (File.Exists(Path.Combine(exePath, paramArg))) {
                                paramArg = Path.Combine(exePath, paramArg);
                            }
                            else {
                                throw new Exception("File does not exist: " + paramArg);
                            }
                        }
                        ParameterFiles.Add(paramArg);
                    }
                }

                // Only the first "-f" is read. Its value is the next argument, even if that
                // argument starts with "-". If "-f" is the last argument, it is ignored.
                var fixedFolderIndex = Array.IndexOf(args, "-f");
                if (fixedFolderIndex != -1 && args.Length > fixedFolderIndex + 1) {
                    var folder = args[fixedFolderIndex + 1];
                    if (!Directory.Exists(folder)) {
                        var exePath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                        if (Directory.Exists(Path.Combine(exePath, folder))) {
                            folder = Path.Combine(exePath, folder);
                        }
                        else {
                            throw new Exception("Directory does not exist: " + folder);
                        }
                    }
                    FixedWorkingDir = folder;
                }

                var indexnumThreads = Array.IndexOf(args, "-n");
                if (indexnumThreads != -1 && args.Length > indexnumThreads + 1) {
                    // When "-n" is absent, the default of 1 thread stays. When the value cannot be
                    // parsed, TryParse sets NumThreads to 0, but the exception ends the run
                    // anyway.
                    if (!int.TryParse(args[indexnumThreads + 1], out NumThreads)) {
                        throw new Exception("string for number of threads is not in correct format: " + args[indexnumThreads + 1]);
                    }
                }

                var indexDoProteinSummary = Array.IndexOf(args, "-s");
                if (indexDoProteinSummary != -1 && args.Length > indexDoProteinSummary + 1) {
                    // bool.TryParse ignores case, so the "TRUE|FALSE" form shown in the usage text
                    // is accepted, as are "true" and "false".
                    if (!bool.TryParse(args[indexDoProteinSummary + 1], out doProteinSummary)) {
                        throw new Exception("could not parse boolean: " + args[indexDoProteinSummary + 1]);
                    }
                }

                var indexthreshold = Array.IndexOf(args, "-t");
                if (indexthreshold != -1 && args.Length > indexthreshold + 1) {
                    // double.TryParse uses the current culture's number format, so the decimal
                    // separator expected depends on the machine's settings.
                    if (!double.TryParse(args[indexthreshold + 1], out scoreThreshold)) {
                        throw new Exception("score threshold is not in correct format: " + args[indexthreshold + 1]);
                    }
                }

            }
            catch (Exception e) {
                // Only the message is shown. Output goes to stderr and the usage text goes to
                // stdout.
                Console.Error.WriteLine(e.Message);
                Console.Out.WriteLine(Usage());
                return;
            }

            if (PeakListFiles.Count == 0) {
                Console.Error.WriteLine("Please specify a peakList file");
                Console.Out.WriteLine(Usage());
            }
            else if (ParameterFiles.Count == 0) {
                Console.Error.WriteLine("Please specify a parameter file");
                Console.Out.WriteLine(Usage());
            }
            else {
                // With 3 peak lists and 1 parameter file, this passes. With 3 and 2, or with 1 and
                // 2, the run is rejected.
                if (PeakListFiles.Count != ParameterFiles.Count && ParameterFiles.Count != 1) {
                    Console.Error.WriteLine("Please specify either the same number of peak list files and parameter files or only a single parameter file.");
                    Console.Out.WriteLine(Usage());
                }
                else {
                    // Reaching here with unequal counts means there is exactly one parameter file.
                    // It is appended until both lists have the same length, so 3 peak lists end up
                    // with 3 copies of that file.
                    if (PeakListFiles.Count != ParameterFiles.Count) {
                        var defaultParam = ParameterFiles[0];
                        for (int i = 1; i < PeakListFiles.Count; i++) {
                            ParameterFiles.Add(defaultParam);
                        }
                    }
                    var search = new SearchFileStandalone();
                    // Console.WriteLine and Console.Error.WriteLine are passed as the callbacks
                    // for normal messages and error messages.
                    search.Start(NumThreads, PeakListFiles, ParameterFiles, FixedWorkingDir, doProteinSummary, scoreThreshold, Console.WriteLine, Console.Error.WriteLine, true);
                }
            }
        }

        /// <summary>
        /// Builds the help text printed after every argument error.
        /// </summary>
        private static string Usage() {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("usage: ");
            sb.AppendLine("-i peakList file (*.mzml, *.apl)");
            sb.AppendLine("-p parameter file (*.apar)");
            sb.AppendLine("-f fixed search folder");
            sb.AppendLine("-n number of Threads (default: 1)");
            sb.AppendLine("-s protein summary (TRUE|FALSE)");
            sb.AppendLine("-t score threshold for protein summary (default: 0.0)");
            return sb.ToString();
        }
    }
}
