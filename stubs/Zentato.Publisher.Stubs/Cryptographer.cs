// Stand-in for the maker's cryptography libraries (Procad.Cryptography and Symeza.Cryptography Cryptographer):
// own code, AES with a key derived from the given key string; encrypted text is Base64.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Procad.Cryptography
{
    public class Cryptographer
    {
        private readonly string _key;

        public Cryptographer(string key)
        {
            _key = key;
        }

        /// <summary>Decrypts Base64 text; the AES key is the key string hashed (the callers always ask for hashing).</summary>
        public string Decrypt(string encryptedText, bool useHashing)
        {
            using var aes = CreateAes();
            var data = Convert.FromBase64String(encryptedText.Trim());
            return Encoding.UTF8.GetString(aes.DecryptCbc(data, aes.IV));
        }

        /// <summary>Writes the text encrypted (Base64, key hashed) to path, creating its folder.</summary>
        public void WriteEncryptedFile(string text, string path)
        {
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);

            File.WriteAllText(path, Encrypt(text));
        }

        private string Encrypt(string text)
        {
            using var aes = CreateAes();
            return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV));
        }

        // The IV comes from the key, so the same text and key always give the same file (callers compare MD5s of two writes).
        private Aes CreateAes()
        {
            var keyBytes = SHA256.HashData(Encoding.UTF8.GetBytes(_key));
            var aes = Aes.Create();
            aes.Key = keyBytes;
            aes.IV = MD5.HashData(keyBytes);
            return aes;
        }
    }
}

namespace Symeza.Cryptography
{
    public class Cryptographer : Procad.Cryptography.Cryptographer
    {
        public Cryptographer(string key) : base(key)
        {
        }
    }
}
