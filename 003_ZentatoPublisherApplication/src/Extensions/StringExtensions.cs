/*
 * Returns true when the name contains no character from the pattern's character class, or when it
 * starts with a dot; otherwise it returns false.
 */
using System.Text.RegularExpressions;

namespace Zentato.Publisher.Application.Extensions
{
    public static class StringExtensions
    {
        public static bool ExistsInvalidCharacters(this string fileName, string pattern)
        {
            var success = Regex.IsMatch(fileName, $"([{pattern}]+)");

            if (!success)
                return true;

            if (fileName.StartsWith("."))
                return true;

            return false;
        }
    }
}
