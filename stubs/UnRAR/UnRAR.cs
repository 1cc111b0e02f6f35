// Stand-in for the RAR command-line unpacker (UnRAR.exe) that the installer runs: no RAR tool is to
// be had, so the build packs the payload as a zip archive, and this program unpacks it the way
// `UnRAR x -o+ "archive"` does: with its folders, into the working directory, overwriting.
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;

namespace UnRAR
{
    static class Program
    {
        [DllImport("libc", SetLastError = true)]
        private static extern int chmod(string path, uint mode);

        static int Main(string[] args)
        {
            if (args.Length < 3 || args[0] != "x")
            {
                Console.Error.WriteLine("Usage: UnRAR x -o+ <archive>");
                return 1;
            }

            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(args[args.Length - 1]))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        string path = Path.Combine(Directory.GetCurrentDirectory(), entry.FullName);
                        if (entry.Name.Length == 0)
                        {
                            Directory.CreateDirectory(path);
                            continue;
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        entry.ExtractToFile(path, true);

                        // The archive keeps the Unix mode of each file; the servers need their execute bits.
                        uint mode = (uint)entry.ExternalAttributes >> 16;
                        if (mode != 0 && Environment.OSVersion.Platform == PlatformID.Unix)
                            chmod(path, mode & 0xFFF);
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 2;
            }
        }
    }
}
