/*
 * Resolves and compares program version strings. Most component types pass their given version
 * through unchanged. ProgramZentato reads the Version, Revision and Build attributes from a
 * zentato.version XML file, found by searching upward from the working directory. Other types
 * yield an empty string, and CompareVersion orders dotted numeric versions part by part.
 */
using Zentato.Publisher.Model.Components.Enums;
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Zentato.Publisher.Application.Extensions
{
    internal static class VersionExtensions
    {
        public static string GetProgramVersion(this eComponentType componentType, string version)
        {
            switch (componentType)
            {
                case eComponentType.Tools:
                case eComponentType.General:
                case eComponentType.Catalog:
                case eComponentType.Menus:
                case eComponentType.Plugins:
                case eComponentType.ProgramProject2D:
                    return version;
                case eComponentType.ProgramZentato:
                    return GetProgramVersionByZentatoVersionFile();
                default:
                    return string.Empty;
            }
        }

        public static int CompareVersion(this string version, string versionToCompare)
        {
            int[] v;
            int[] c;

            try {
                // Any part that is not an integer, as in "1.x", makes the whole version fall back
                // to a single 0, and so does a null version.
                v = version.Split(new[] { "." }, StringSplitOptions.None).Select(x => int.Parse(x)).ToArray();
            } catch {
                v = new int[1];
            }

            try {
                c = versionToCompare.Split(new[] { "." }, StringSplitOptions.None).Select(x => int.Parse(x)).ToArray();
            }
            catch {
                c = new int[1];
            }

            var size = v.Length;
            if (size < c.Length)
                size = c.Length;

            // Tracing "1.2" against "1.2.0" gives -1, because the shorter version runs out first
            // even when the extra part is zero; "1.10" against "1.9" gives 1, because parts
            // compare as numbers.
            for (int i = 0; i < size; i++)
            {
                if (i >= v.Length)
                    return -1;

                if (i >= c.Length)
                    return 1;

                if (v[i] > c[i])
                    return 1;

                if (v[i] < c[i])
                    return -1;
            }

            return 0;
        }

        private static string GetProgramVersionByZentatoVersionFile()
        {
            string version = string.Empty;
            var filePath = GetZentatoVersionFile();

            // When no file was found, GetZentatoVersionFile returns an empty string, which fails
            // this check, so the method ends with an exception naming the empty path.
            if (!File.Exists(filePath))
                throw new Exception($"Invalid path for version file: {filePath}");            

            var query = XElement.Load(filePath).Descendants("ReleaseInfo");

            // If there are several ReleaseInfo elements, the last one sets the version; with none,
            // the result stays empty; a missing attribute throws when Value is read.
            foreach (XElement xel in query)
            {
                version = xel.Attribute("Version").Value + "." + xel.Attribute("Revision").Value + "." + xel.Attribute("Build").Value;
            }

            return version;
        }

        private static string GetZentatoVersionFile()
        {
            var assemblyDir = new DirectoryInfo(Environment.CurrentDirectory);

            string fileName = string.Empty;

            // Searches upward from the working directory to the root for
            // Program\bin\zentato.version, and returns an empty string if it is not found.
            while (true)
            {                
                // The relative path uses backslashes, which are the Windows separator.
                string fileNameTMP = Path.Combine(assemblyDir.FullName, @"Program\bin\zentato.version");

                if (File.Exists(fileNameTMP))
                {
                    fileName = fileNameTMP;
                    break;
                }

                assemblyDir = assemblyDir.Parent;

                if (assemblyDir == null)
                    break;
            }

            return fileName;
        }
    }
}
