/*
 * Builds forward-slash paths: joins two segments, takes a folder's last name, strips a base folder
 * out of a full path, and combines these so that a file's folder is shown under its source
 * folder's name.
 */
using System;
using System.IO;
using System.Linq;

namespace Zentato.Publisher.Application.Extensions
{
    internal static class PathExtensions
    {
        public static string CombineUrl(this string path1, string path2)
        {
            // FixPathString removes at most one slash at each end, so "a/" and "/b" give "a/b"; an
            // empty path2 gives "a/" before the trailing slash is cut.
            var path = $"{FixPathString(path1)}/{FixPathString(path2)}";

            if (path.EndsWith("/"))
                path = path.Remove(path.Length - 1);

            return path;
        }

        public static string GetLastPath(this string folderPath)
        {
            // Empty segments left by trailing or doubled separators are skipped, so
            // "C:\src\Tools\" gives "Tools"; a path with no non-empty segment makes First throw.
            return folderPath.Replace("\\", "/")
                        .Split('/')
                        .Reverse()
                        .ToArray()
                        .Where(a => !String.IsNullOrEmpty(a))
                        .First();
        }

        public static string GetRelativePath(this string basePath, string fullPath)
        {
            // Replace removes every occurrence of the base, not just a leading prefix, and the
            // comparison is case-sensitive. A trailing separator on the base is dropped, so the
            // base's own folder is matched too.
            var path = fullPath.Replace("\\", "/").Replace(basePath.Replace("\\", "/").TrimEnd('/'), "");            

            if (path.StartsWith("/"))
                path = path.Remove(0, 1);

            return path;
        }

        public static string GetRelativePath(this string sourceFolder, FileInfo file)
        {
            var lastSourcePath = GetLastPath(sourceFolder);

            // For source "C:/pub/Tools" and a file in "C:/pub/Tools/x/y", the relative part is
            // "x/y" and the result is "Tools/x/y"; a file placed directly in the source folder
            // gives "Tools".
            var relativePath = GetRelativePath(sourceFolder, Path.GetDirectoryName(file.FullName));

            return CombineUrl(lastSourcePath, relativePath);
        }

        private static string FixPathString(string path)
        {
            if (path.EndsWith("/"))
                path = path.Remove(path.Length - 1);
            if (path.StartsWith("/"))
                path = path.Remove(0, 1);

            return path;
        }
    }
}
