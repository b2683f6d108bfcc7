using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Utils.Util
{
    /// <summary>
    /// A step of the search run as a program of its own. The launcher passes six arguments first:
    /// 0 the folder for the step's report files, 1 the job's name, 2 the step's title, 3 the
    /// job's number and 4 the number of jobs of the step (for the status line), 5 the launcher's
    /// process id (the job ends when that process is gone); <see cref="Function"/> reads the rest.
    /// When Function returns, Run writes &lt;name&gt;.finished with the status line; when it
    /// throws and debug is false, Run writes the message to stderr and &lt;name&gt;.error and
    /// sets exit code 1.
    /// </summary>
    public abstract class ExternalProcess
    {
        public void Run(string[] args, bool debug)
        {
            string folder = args[0], name = args[1], title = args[2] + " " + args[3] + "/" + args[4];
            int launcher = int.Parse(args[5]);
            Stopwatch watch = Stopwatch.StartNew();
            using (new Timer(state =>
            {
                try
                {
                    Process.GetProcessById(launcher).Dispose();
                }
                catch (ArgumentException)
                {
                    Environment.Exit(2);
                }
            }, null, 1000, 1000))
            {
                if (debug)
                {
                    Function(args);
                }
                else
                {
                    try
                    {
                        Function(args);
                    }
                    catch (Exception e)
                    {
                        string message = title + " failed: " + e.Message;
                        Console.Error.WriteLine(message);
                        File.WriteAllText(Path.Combine(folder, name + ".error"), message);
                        Environment.ExitCode = 1;
                        return;
                    }
                }
            }
            File.WriteAllText(Path.Combine(folder, name + ".finished"), title + " finished in " + watch.Elapsed.TotalSeconds.ToString("F1") + " s");
        }

        protected abstract void Function(string[] args);
    }
}
