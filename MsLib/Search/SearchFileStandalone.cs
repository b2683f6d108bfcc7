/*
 * Runs a whole search as five steps: digestion, joining, modification, joining again, and spectrum
 * search. Each step is a batch of jobs, run at most nThreads at a time, either as separate helper
 * programs or inside this process. A job counts as successful only when it leaves a
 * <name>.finished report in the shared proc folder. Stop and RunProcess share the processes list
 * and the stopped flag under one lock, so no helper can start after Stop has killed the running
 * ones. When the steps succeed, the results are copied beside the peak lists, and an optional
 * per-protein summary is built from those copies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MsLib.Data;

namespace MsLib.Search
{
    /// <summary>
    /// The search's launcher: runs steps 1 to 5 for each parameter file as the helper programs
    /// beside this library, at most nThreads jobs at a time, then collects the results and writes
    /// the protein summary.
    /// </summary>
    public class SearchFileStandalone
    {
        /// <summary>
        /// Shared by the worker threads in RunProcess and by Stop; it is only touched under its own
        /// lock.
        /// </summary>
        private readonly List<Process> processes = new List<Process>();
        /// <summary>
        /// Volatile because Parallel.For workers read it while Stop writes it from another thread.
        /// </summary>
        private volatile bool stopped;

        /// <summary>
        /// Searches peakLists[i] with parameterFiles[i]; peak lists with the same parameter file
        /// share its digestion. The search folder is <paramref name="fixedFolder"/>, or a new
        /// temporary folder (removed at the end) when it is null. With
        /// <paramref name="external"/> the steps run as separate programs, else in this process.
        /// Returns when all is done, when a parameter file cannot be read or a step failed (reported
        /// through error), or after Stop.
        /// </summary>
        public void Start(int nThreads, List<string> peakLists, List<string> parameterFiles, string fixedFolder, bool proteinSummary,
            double minScore, Action<string> status, Action<string> error, bool external)
        {
            // Reset so that Start can run again after an earlier Stop.
            stopped = false;
            // A GUID-named temporary folder keeps separate runs without a fixed folder from
            // sharing files.
            string root = fixedFolder ?? Path.Combine(Path.GetTempPath(), "zenveza-" + Guid.NewGuid().ToString("N"));
            string proc = Path.Combine(root, "proc");
            string bin = Path.GetDirectoryName(typeof(SearchFileStandalone).Assembly.Location);
            string pid = Process.GetCurrentProcess().Id.ToString();
            // Full paths are deduplicated, so relative paths to one file share a folder:
            // ["a.apar", "./a.apar", "b.apar"] give folders search0 and search1 and searchOf [0,
            // 0, 1].
            string[] apars = parameterFiles.Select(Path.GetFullPath).Distinct().ToArray();
            string[] folders = apars.Select((a, s) => Path.Combine(root, "search" + s)).ToArray();
            int[] searchOf = parameterFiles.Select(f => Array.IndexOf(apars, Path.GetFullPath(f))).ToArray();

            // Runs one job per argument array; each job gets the six leading arguments followed by
            // its own, and the step succeeds only if no job failed and Stop was not called.
            bool Step(string title, string exe, List<string[]> jobs)
            {
                int failed = 0;
                // nThreads must be positive here; it also divides the peptide ranges below.
                Parallel.For(0, jobs.Count, new ParallelOptions {MaxDegreeOfParallelism = nThreads}, j =>
                {
                    // The job name, such as "MqDigest3", is unique within a step and names its
                    // report files; number reads like "4/12".
                    string name = Path.GetFileNameWithoutExtension(exe) + j, number = (j + 1) + "/" + jobs.Count;
                    string[] args = new[] {proc, name, title, (j + 1).ToString(), jobs.Count.ToString(), pid}.Concat(jobs[j]).ToArray();
                    // Checked per job, so jobs that have not begun when Stop is called are
                    // skipped.
                    if (stopped)
                    {
                        return;
                    }
                    status(title + " " + number);
                    if (external)
                    {
                        RunProcess(Path.Combine(bin, exe), args);
                    }
                    else
                    {
                        // ExecuteAssembly runs the helper's entry point on this worker thread and
                        // blocks until it returns.
                        AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(bin, exe), args);
                    }
                    string report = Path.Combine(proc, name);
                    // Success is judged by the report file, not by an exit code, so both ways of
                    // running are treated the same.
                    if (File.Exists(report + ".finished"))
                    {
                        status(File.ReadAllText(report + ".finished"));
                    }
                    else if (!stopped)
                    {
                        Interlocked.Increment(ref failed);
                        error(File.Exists(report + ".error") ? File.ReadAllText(report + ".error") : title + " " + number + " ended without finishing");
                    }
                });
                return failed == 0 && !stopped;
            }

            try
            {
                // Old reports in a fixed folder are removed so that a stale .finished file is not
                // taken as success.
                if (Directory.Exists(proc))
                {
                    Directory.Delete(proc, true);
                }
                Directory.CreateDirectory(proc);
                try
                {
                    for (int s = 0; s < apars.Length; s++)
                    {
                        // Any exception while writing the search copies, such as from an
                        // unreadable parameter file, is reported and ends Start; the finally block
                        // still cleans up.
                        Parameters.WriteSearchCopy(apars[s], folders[s], nThreads);
                    }
                }
                catch (Exception e)
                {
                    error(e.Message);
                    return;
                }
                // Digestion runs nThreads jobs per folder, each given its index; the joining job
                // then merges those nThreads temporary files.
                var range = Enumerable.Range(0, nThreads);
                if (!Step("Digestion", "MqDigest.exe", folders.SelectMany(f => range.Select(c => new[] {c.ToString(), f})).ToList()) ||
                    !Step("Joining peptides", "MqJoinTmpPeptideFiles.exe",
                        folders.Select(f => new[] {f, DigestionUtil.PeptideTmp, DigestionUtil.PeptideFile, nThreads.ToString()}).ToList()))
                {
                    return;
                }
                var modify = new List<string[]>();
                foreach (string f in folders)
                {
                    long count = File.ReadLines(Path.Combine(f, DigestionUtil.PeptideFile)).LongCount();
                    // Splits the peptide lines into nThreads half-open ranges by multiplying
                    // before dividing: 10 lines and 3 jobs give 0-3, 3-6 and 6-10, with no gap or
                    // overlap; long keeps the product from overflowing.
                    modify.AddRange(range.Select(k => new[] {f, (count * k / nThreads).ToString(), (count * (k + 1) / nThreads).ToString(), k.ToString(), "true"}));
                }
                if (!Step("Modifications", "MqModifyPeptides.exe", modify) ||
                    !Step("Joining modified peptides", "MqJoinTmpModPeptideFiles.exe",
                        folders.Select(f => new[] {f, DigestionUtil.ModPepTmp, DigestionUtil.ModPepFile, nThreads.ToString()}).ToList()) ||
                    !Step("Search", "Search.exe", peakLists.Select((p, i) =>
                        new[] {Path.GetFullPath(p), apars[searchOf[i]], folders[searchOf[i]], i.ToString(), "true"}).ToList()))
                {
                    return;
                }
                var results = new List<string>();
                for (int i = 0; i < peakLists.Count; i++)
                {
                    // For example, x.apl gets x.apl.results.txt, placed in the fixed folder or
                    // beside the peak list; any existing copy is overwritten.
                    string file = Path.Combine(fixedFolder ?? Path.GetDirectoryName(Path.GetFullPath(peakLists[i])), Path.GetFileName(peakLists[i]) + ".results.txt");
                    File.Copy(SearchEngineAnalysis.ResultsFile(folders[searchOf[i]], i), file, true);
                    // With a fixed folder the search folders survive the finally block, so no
                    // results file is left in them.
                    File.Delete(SearchEngineAnalysis.ResultsFile(folders[searchOf[i]], i));
                    results.Add(file);
                    status("Results: " + file);
                }
                if (proteinSummary)
                {
                    // Without a fixed folder the summary goes beside the first peak list, so
                    // peakLists must not be empty here.
                    string file = Path.Combine(fixedFolder ?? Path.GetDirectoryName(Path.GetFullPath(peakLists[0])), "proteinSummary.txt");
                    WriteProteinSummary(results, minScore, file);
                    status("Protein summary: " + file);
                }
            }
            finally
            {
                // Runs on every return and exception: a temporary root is removed entirely, while
                // a fixed folder loses only proc and keeps its search folders.
                Directory.Delete(fixedFolder == null ? root : proc, true);
            }
        }

        /// <summary>Ends the running helper programs; Start then returns.</summary>
        public void Stop()
        {
            // Holding the same lock as RunProcess means a process is either started before this
            // loop and killed by it, or sees stopped and never starts.
            lock (processes)
            {
                stopped = true;
                foreach (Process p in processes)
                {
                    try
                    {
                        // Kill throws InvalidOperationException for a process that has already
                        // exited.
                        p.Kill();
                    }
                    catch (InvalidOperationException)
                    {
                        // it has ended already
                    }
                }
            }
        }

        private void RunProcess(string exe, string[] args)
        {
            Process p;
            lock (processes)
            {
                if (stopped)
                {
                    return;
                }
                // Each argument is wrapped in double quotes and the arguments are joined with
                // spaces; with UseShellExecute false the program is started directly.
                p = Process.Start(new ProcessStartInfo(exe, string.Join(" ", args.Select(a => "\"" + a + "\""))) {UseShellExecute = false});
                processes.Add(p);
            }
            // The wait happens outside the lock, so Stop can take the lock and kill this process
            // meanwhile.
            p.WaitForExit();
            lock (processes)
            {
                // Removed before disposal so that Stop never calls Kill on a disposed process.
                processes.Remove(p);
            }
            p.Dispose();
        }

        // Per protein, of the matches scoring at least minScore: the peptides and the summed score.
        private static void WriteProteinSummary(IEnumerable<string> results, double minScore, string file)
        {
            // A sorted set per protein lists each peptide sequence once, in order, while every
            // match still adds to the protein's score.
            var peptides = new Dictionary<string, SortedSet<string>>();
            var scores = new Dictionary<string, double>();
            // Skip(1) drops the header that the search jobs are asked to write; the columns follow
            // the results header: 3 is the sequence, 5 the score and 6 the proteins.
            foreach (string[] row in results.SelectMany(r => File.ReadLines(r).Skip(1)).Select(l => l.Split('\t')))
            {
                double score = double.Parse(row[5], CultureInfo.InvariantCulture);
                if (score < minScore)
                {
                    continue;
                }
                // Each protein of a match gets the full score: a score of 30 with "P1;P2" adds 30
                // to both P1 and P2.
                foreach (string protein in row[6].Split(';'))
                {
                    if (!peptides.ContainsKey(protein))
                    {
                        peptides[protein] = new SortedSet<string>();
                        scores[protein] = 0;
                    }
                    peptides[protein].Add(row[3]);
                    scores[protein] += score;
                }
            }
            // Proteins are listed by summed score, highest first.
            File.WriteAllLines(file, new[] {"Protein\tPeptides\tScore"}.Concat(scores.OrderByDescending(e => e.Value)
                .Select(e => e.Key + "\t" + string.Join(";", peptides[e.Key]) + "\t" + e.Value.ToString("F2", CultureInfo.InvariantCulture))));
        }
    }
}
