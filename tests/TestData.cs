using System;
using System.IO;

namespace Tests
{
    /// <summary>
    /// The files under tests/data, found from the test assembly's folder (bin/ at the root), and
    /// fresh copies of them for tests that write.
    /// </summary>
    public static class TestData
    {
        public static readonly string Folder = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(TestData).Assembly.CodeBase).LocalPath), "..", "tests", "data"));

        public static string Get(string name)
        {
            return Path.Combine(Folder, name);
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "zenveza-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Copies a data folder under a new temporary folder and returns the copy's path.</summary>
        public static string Copy(string name)
        {
            string source = Get(name);
            string target = Path.Combine(NewFolder(), Path.GetFileName(source));
            foreach (string dir in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(target + dir.Substring(source.Length));
            }
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                File.Copy(file, target + file.Substring(source.Length));
            }
            return target;
        }
    }
}
