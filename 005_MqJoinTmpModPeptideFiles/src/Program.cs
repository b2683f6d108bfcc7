/*
 * Entry point that runs this external process in debug build mode, passing arguments 6 to 9 to
 * DigestionUtil.MergeFilesModPep.
 */
using System;
using Utils.Util;
using Search;
using MsLib.Data;

namespace MqJoinTmpModPeptideFiles
{
    public class Program : ExternalProcess
    {
        public static void Main(string[] args)
        {
            ExternalProcess p = new Program();
            p.Run(args, ZenvezaBuildType.debug);
        }

        protected override void Function(string[] args)
         {
            
            // Needs at least ten arguments, and args[9] must parse as an integer or Int32.Parse
            // throws.
            DigestionUtil.MergeFilesModPep(args[6], args[7], args[8], Int32.Parse(args[9]));
            
        }
		
    }
}
