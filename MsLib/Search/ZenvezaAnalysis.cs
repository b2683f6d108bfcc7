using System.IO;
using System.Linq;

namespace MsLib.Search
{
    public static class ZenvezaAnalysis
    {
        /// <summary>
        /// The .apl files of a folder, sorted by name, each paired (same index) with the .apar of
        /// the same name beside it, or null when there is none.
        /// </summary>
        public static void GetAparAplFilesOld(string folder, out string[] parameterFiles, out string[] aplFiles)
        {
            aplFiles = Directory.GetFiles(folder, "*.apl").OrderBy(f => f).ToArray();
            parameterFiles = aplFiles.Select(f => Path.ChangeExtension(f, ".apar")).Select(f => File.Exists(f) ? f : null).ToArray();
        }
    }
}
