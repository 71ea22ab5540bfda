/*
 * Reads a file's text, and computes the MD5 digest of the file's bytes as an uppercase hex string.
 * The hashing runs on a thread-pool task while the caller awaits it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Zentato.Publisher.Application.Extensions
{
    internal static class FileInfoExtensions
    {
        public static string ReadFile(this FileInfo file)
        {
            var list = string.Empty;

            // File.OpenText reads the file as UTF-8 text, and the reader is disposed before the
            // text is returned.
            using (StreamReader streamReader = File.OpenText(file.FullName))
            {
                list = streamReader.ReadToEnd();
            }

            return list;
        }

        public static async Task<string> CalcularStringMD5Async(this FileInfo file)
        {
            return await CalcularMD5Async(file);
        }

        private async static Task<string> CalcularMD5Async(FileInfo file)
        {
            using (var cripto = new MD5CryptoServiceProvider())
            {
                using (var stream = File.OpenRead(file.FullName))
                {
                    byte[] bytes;

                    // The stream and the hash provider stay open until the awaited task finishes,
                    // because both using blocks end after it.
                    bytes = await Task.Run(() =>
                    {
                        return cripto.ComputeHash(stream);
                    });

                    var sb = new StringBuilder(32);
                    // Each of the 16 digest bytes is formatted with "X", which adds no zero
                    // padding, so a byte 0x0A becomes "A" rather than "0A" and the string can be
                    // shorter than 32 characters.
                    for (int i = 0; i < 16; i++)
                    {
                        sb.Append(bytes[i].ToString("X"));
                    }

                    return sb.ToString();
                }
            }
        }
    }
}
