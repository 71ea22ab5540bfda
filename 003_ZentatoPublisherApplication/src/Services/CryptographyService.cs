/*
 * Decrypts a file in place when the file's text holds its own encrypted key. The text is read as
 * one leading character, a ten-character marker, the encrypted key, the same marker again, and
 * then the encrypted body. SetIndexesOfEncryptedKey must run first, because it stores the key
 * bounds that GetEncryptedKey and GetEncryptedText read. Decrypt then unlocks the key with the
 * lowercased file name, unlocks the body with that key, and overwrites the file with the plain
 * text.
 */
using Procad.Cryptography;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Application.Extensions;
using System.IO;
using System.Text;

namespace Zentato.Publisher.Application.Services
{
    public class CryptographyService : ICryptographyService
    {
        #region Private Fields

        private readonly FileInfo _encryptedFile;

        private int _encryptedKeyStartIndex;

        private int _encryptedKeyEndIndex;

        #endregion

        #region Public Methods

        public void SetIndexesOfEncryptedKey()
        {
            string fileText = _encryptedFile.ReadFile();

            string referenceText = fileText.Substring(1, 10);
            _encryptedKeyStartIndex = 11;
            // The marker is matched ignoring case. For example, if the marker repeats at index 50,
            // the end index is 49, so the key spans characters 11 to 49.
            _encryptedKeyEndIndex = fileText.IndexOf(referenceText, _encryptedKeyStartIndex, System.StringComparison.OrdinalIgnoreCase) - 1;
        }

        public void Decrypt()
        {
            var encryptedKey = GetEncryptedKey();

            var textKey = DecryptKey(encryptedKey);

            var encryptedText = GetEncryptedText();

            var decryptedText = DecryptText(textKey, encryptedText);

            if (File.Exists(_encryptedFile.FullName))
            {
                File.Delete(_encryptedFile.FullName);
            }

            // The old file is deleted first, so the result holds only the decrypted body, written
            // as UTF-8.
            File.WriteAllText(_encryptedFile.FullName, decryptedText, Encoding.UTF8);
        }

        #endregion

        #region Private Methods

        private string GetEncryptedKey()
        {
            return _encryptedFile
                .ReadFile()
                .Substring(_encryptedKeyStartIndex, _encryptedKeyEndIndex - _encryptedKeyStartIndex + 1);
        }

        private string DecryptKey(string encryptKey)
        {
            var key = Path.GetFileNameWithoutExtension(_encryptedFile.Name).ToLower();
            return new Cryptographer(key).Decrypt(encryptKey, true);
        }

        private string GetEncryptedText()
        {
            var fileText = _encryptedFile.ReadFile();

            // Skips past the end index and the ten-character marker. With an end index of 49, the
            // body starts at 60, right after the repeated marker.
            var initializeValue = _encryptedKeyEndIndex + 10 + 1;

            int length = fileText.Length - initializeValue;

            var encryptedText = fileText.Substring(initializeValue, length);

            return encryptedText;
        }

        private string DecryptText(string key, string encryptedText)
        {
            return new Cryptographer(key).Decrypt(encryptedText, true);
        }

        #endregion
    }
}
