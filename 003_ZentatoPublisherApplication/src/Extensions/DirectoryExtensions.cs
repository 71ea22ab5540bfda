/*
 * Walks a directory tree depth first and gathers the full paths of files and folders whose names
 * get a false result from ExistsInvalidCharacters for the given character-class pattern.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Zentato.Publisher.Application.Extensions
{
    public static class DirectoryExtensions
    {
        public static IEnumerable<string> GetInvalidFilesInDirectory(this DirectoryInfo directoryInfo, string pattern)
        {
            var invalidValues = new List<string>();

            var files = directoryInfo.GetFiles();

            foreach (var file in files)
            {
                // A name is added only when it contains at least one pattern character and does
                // not start with a dot, because ExistsInvalidCharacters returns false only in that
                // case.
                if(!file.Name.ExistsInvalidCharacters(pattern))
                    invalidValues.Add(file.FullName);
            }

            var directories = directoryInfo.GetDirectories();

            foreach (var directory in directories)
            {
                if (!directory.Name.ExistsInvalidCharacters(pattern))
                    invalidValues.Add(directory.FullName);

                // The recursion runs after the subfolder's own check, so a folder's path comes
                // before the paths of its contents.
                invalidValues.AddRange(GetInvalidFilesInDirectory(directory, pattern));
            }

            return invalidValues.AsEnumerable();
        }

    }
}
