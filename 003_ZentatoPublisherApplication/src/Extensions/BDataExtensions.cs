/*
 * Tells whether a file extension, with its leading dot, is one of the five listed extensions,
 * ignoring case; for example ".MODEL" matches but "model" does not.
 */
using System;
using System.Linq;

namespace Zentato.Publisher.Application.Extensions
{
    public static class BDataExtensions
    {
        public static string[] Extensions
        {
            get { return new[] { ".group", ".entity", ".material", ".model", ".attributes" }; }
        }

        public static bool IsBDataExtension(this string fileExtension)
        {
            return Extensions.Contains(fileExtension, StringComparer.OrdinalIgnoreCase);
        }
    }
}
