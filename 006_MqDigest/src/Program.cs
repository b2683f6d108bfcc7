/*
 * Starts a Program as an ExternalProcess in debug mode, and its Function override runs a
 * ProteinSet digest from command-line arguments.
 */
using MsLib.Data;
using Search;
using Utils.Util;

namespace MqDigest {
    public class Program : ExternalProcess {
        public static void Main(string[] args) {
            ExternalProcess p = new Program();
            p.Run(args, ZenvezaBuildType.debug);
        }

        protected override void Function(string[] args) {
            // args must hold at least eight entries, and args[6] must parse as an integer, or
            // int.Parse throws.
            ProteinSet.DigestImpl(int.Parse(args[6]), args[7]);
        }
    }
}
