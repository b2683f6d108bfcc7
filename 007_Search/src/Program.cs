/*
 * Runs a local file search as an external process: Main passes the arguments and the debug flag to
 * the inherited Run, and the Function override forwards arguments 6 to 10 to SearchFile.
 */
using Utils;
using Utils.Util;

namespace Search
{
    public static class ZenvezaBuildType
    {
        public static bool debug = false;
        public static bool externalCalculations = true;
    }

    public class Program : ExternalProcess
    {
        public static void Main(string[] args)
        {
            ExternalProcess process = new Program();
            process.Run(args, ZenvezaBuildType.debug);
        }

        protected override void Function(string[] args)
        {
            // Argument 9 becomes the file index, or 0 when absent; int.Parse and bool.Parse throw
            // on text that is not a number or a boolean.
            MsLib.Search.SearchEngineAnalysis.SearchFile(

                    args[6],
                    args[7],
                    args[8],
                    args.Length > 9 ? int.Parse(args[9]) : 0,               // fileIndex
                    MsLib.Enums.SearchType.Local, // always local
                    bool.Parse(args[10])
                    );
        }
    }
}
