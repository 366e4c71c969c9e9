/*
 * Register assigns new instances to the static KIO.File and KIO.Directory slots, so it must run
 * before code uses KIO, and a later call replaces them. Each method forwards to the matching
 * System.IO.File or System.IO.Directory call, so paths, exceptions and stream ownership follow
 * those calls.
 */
using System.IO;

namespace Jalnerel.General.IO
{
    public sealed class KIOWindowsImplementation
    {
        public static void Register()
        {
            KIO.File = new KIOFileWindowsImplementation();
            KIO.Directory = new KIODirectoryWindowsImplementation();
        }
    }

    public class KIOFileWindowsImplementation : IKIOFile
    {
        public System.IO.Stream Create(string filename)
        {
            // Creates or truncates the file and returns a read-write stream that the caller must
            // dispose.
            return System.IO.File.Create(filename);
        }

        public bool Exists(string path)
        {
            return System.IO.File.Exists(path);
        }

        public System.IO.Stream Open(string filename, KFileAccess access)
        {
            // FileMode.Open requires the file to exist and throws FileNotFoundException otherwise.
            return System.IO.File.Open(filename, FileMode.Open, access);
        }

        public System.IO.Stream OpenRead(string filename)
        {
            return System.IO.File.OpenRead(filename);
        }

        public string[] ReadAllLines(string filename)
        {
            return System.IO.File.ReadAllLines(filename);
        }

        public string ReadAllText(string filename)
        {
            return System.IO.File.ReadAllText(filename);
        }

    }

    public class KIODirectoryWindowsImplementation : IKIODirectory
    {
        public bool Exists(string path)
        {
            return System.IO.Directory.Exists(path);
        }

        public string[] GetDirectories(string path)
        {
            return System.IO.Directory.GetDirectories(path);
        }

        public string[] GetFiles(string path)
        {
            return System.IO.Directory.GetFiles(path);
        }
    }
}
