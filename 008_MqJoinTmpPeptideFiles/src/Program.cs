/*
 * Runs as an external process whose work is merging peptide files from arguments six through nine
 * on the command line.
 */
using Search;
using Utils.Util;
using MsLib;
using MsLib.Data;

namespace MqJoinTmpPeptideFiles
{
    public class Program : ExternalProcess
    {
        public static void Main(string[] args)
        {
            ExternalProcess prog = new Program();
            prog.Run(args, ZenvezaBuildType.debug);
        }
        protected override void Function(string[] args)
        {
            // Needs at least ten arguments; the tenth must parse as an integer, or int.Parse
            // throws.
            DigestionUtil.MergeFilesPeptide(args[6], args[7], args[8], int.Parse(args[9]));
        }
    }
}
