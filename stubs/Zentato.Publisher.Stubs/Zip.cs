// Stand-in for the maker's ProCAD library (its Zip helper): zips one file with System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace ProCAD
{
    public static class Zip
    {
        /// <summary>Writes dest as a zip archive holding the file source under its own name; an existing dest is replaced.</summary>
        public static void Compactar(string source, string dest)
        {
            if (File.Exists(dest))
                File.Delete(dest);

            using var archive = ZipFile.Open(dest, ZipArchiveMode.Create);
            archive.CreateEntryFromFile(source, Path.GetFileName(source), CompressionLevel.Optimal);
        }
    }
}
