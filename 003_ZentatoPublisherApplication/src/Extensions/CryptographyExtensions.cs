/*
 * Decides whether a file counts as encrypted. Only the four listed extensions qualify, and for
 * those the whole file is read as text, which must begin with a dot.
 */
using System;
using System.IO;
using System.Linq;

namespace Zentato.Publisher.Application.Extensions
{
    internal static class CryptographyExtensions
    {
        private static string[] FileExtensionsToEncrypt
        {
            get { return new[] { ".group", ".entity", ".material", ".model" }; }
        }

        public static bool IsEncrypted(this FileInfo file)
        {
            if(!FileExtensionsToEncrypt.Contains(file.Extension, StringComparer.OrdinalIgnoreCase))
                return false;

            string linesFile;
            
            linesFile = file.ReadFile();

            // An empty file of a listed type is treated as not encrypted.
            if (String.IsNullOrEmpty(linesFile))
                return false;

            if (linesFile.StartsWith("."))
                return true;
            else
                return false;
        }
    }
}
