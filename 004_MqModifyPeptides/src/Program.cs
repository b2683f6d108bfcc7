/*
 * Main passes the command-line arguments to Run in debug mode, and Function forwards arguments six
 * to ten, parsed, to the variable-modification routine.
 */
using Utils.Util;
using Search;
using System.Xml.Serialization;

using MsLib.Data;

namespace MqModifyPeptides
{
    public class Program : ExternalProcess
    {
        public static void Main(string[] args)
        {
            ExternalProcess process = new Program();
            process.Run(args, ZenvezaBuildType.debug);
        }

        protected override void Function(string[] args)
        {
            // Needs at least eleven arguments; a missing or unparsable value throws before any
            // modification runs.
            DigestionUtil.ApplyVariableModificationsImpl(args[6], long.Parse(args[7]), long.Parse(args[8]), int.Parse(args[9]), bool.Parse(args[10]));
        }
    }
}
