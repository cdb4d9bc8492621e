/*
 * Extension methods that turn a string into Base64 text holding a random AES IV followed by the
 * CBC ciphertext, and turn that text back into the string. Both methods derive the same 24-byte
 * key from the SHA-512 hash of a fixed key string, so Decrypt can read back only what Encrypt
 * produced under that same string. Null or empty input is logged and rejected with
 * ArgumentException before any cryptographic work.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using IXROREL.CommonLibrary.Logging;

namespace IXROREL.CommonLibrary.Util
{
    /// <summary>
    /// Provides extension methods to encrypt and decrypt strings.
    /// </summary>
    public static class DataProtection
    {
        /// <summary>
        /// Encrypts the specified text on parameter.
        /// </summary>
        /// 
        /// <param name="text">The plain text passed in.</param>
        /// 
        /// <returns>Encrypted string version of the passed string.</returns>
        public static string Encrypt(this string text)
        {
            var key = "<data-protection-key>";
            // Null and empty both throw, so an empty string cannot be round-tripped.
            if (string.IsNullOrEmpty(text))
            {
                LoggingServices.Instance.WriteLine("Encrypt. Input is null", LogLevel.Error, null);
                
                throw new ArgumentException("The text must have valid value.", nameof(text));
            }

            var plainBytes = Encoding.UTF8.GetBytes(text);

            using (var sha512CryptoServiceProvider = new SHA512CryptoServiceProvider())
            {
                // 0x18 is 24 bytes: the first 24 of the 64-byte SHA-512 digest become the key,
                // which makes this AES-192.
                var keyBytes = new byte[0x18];

                Buffer.BlockCopy(
                    sha512CryptoServiceProvider.ComputeHash(
                        Encoding.UTF8.GetBytes(key)), 
                    0, 
                    keyBytes, 
                    0, 
                    0x18);

                using (var aes = Aes.Create())
                {
                    if (aes == null)
                    {
                        LoggingServices.Instance.WriteLine("Encrypt. Keys are null", LogLevel.Error, null);

                        throw new ArgumentException("Parameter must not be null.", "aes");
                    }

                    // The IV is never assigned, so the random IV that Aes generates is used, and
                    // it must travel with the ciphertext.
                    aes.Key = keyBytes;

                    aes.Mode = CipherMode.CBC;

                    using (var transform = aes.CreateEncryptor())
                    {
                        using (var memoryStream = new MemoryStream())
                        {
                            // Disposing the CryptoStream flushes the final padded block into
                            // memoryStream, so the array is read only after this block closes.
                            using (var cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
                            {
                                using (var ms = new MemoryStream(plainBytes))
                                {
                                    ms.CopyTo(cryptoStream);
                                }
                            }

                            // With the default PKCS7 padding, the ciphertext is the plaintext
                            // length rounded up to the next 16-byte block: 5 bytes give 16, and 16
                            // bytes give 32.
                            var cipherBytes = memoryStream.ToArray();

                            // The layout is IV first, then ciphertext, and Decrypt reads the IV
                            // back from the same leading bytes. For 5 bytes of text this is 16 +
                            // 16 = 32 bytes, or 44 Base64 characters.
                            var completeCipher = new byte[aes.IV.Length + cipherBytes.Length];

                            Array.ConstrainedCopy(
                                aes.IV,
                                0,
                                completeCipher,
                                0,
                                aes.IV.Length);

                            Array.ConstrainedCopy(
                                cipherBytes,
                                0,
                                completeCipher,
                                aes.IV.Length,
                                cipherBytes.Length);

                            return Convert.ToBase64String(completeCipher);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decrypts the specified encrypted text. That should be already protected by the algorithm.
        /// </summary>
        /// 
        /// <param name="encryptedText">The encrypted text passed in.</param>
        /// 
        /// <returns>Decrypted string version of the passed string.</returns>
        public static string Decrypt(this string encryptedText)
        {
            var key = "<data-protection-key>";
            if (string.IsNullOrEmpty(encryptedText))
            {
                LoggingServices.Instance.WriteLine("Decrypt. Input is null", LogLevel.Error, null);

                throw new ArgumentException("The encrypted text must have valid value.", nameof(encryptedText));
            }

            var encryptedBytes = Convert.FromBase64String(encryptedText);

            var plainBytes = new byte[encryptedBytes.Length];

            using (var sha512CryptoServiceProvider = new SHA512CryptoServiceProvider())
            {
                // This key derivation matches Encrypt's; any change here must be made there too,
                // or stored values stop decrypting.
                var keyBytes = new byte[0x18];

                Buffer.BlockCopy(
                    sha512CryptoServiceProvider.ComputeHash(
                        Encoding.UTF8.GetBytes(key)), 
                    0, 
                    keyBytes, 
                    0, 
                    0x18);

                using (var aes = Aes.Create())
                {
                    if (aes == null)
                    {
                        LoggingServices.Instance.WriteLine("Decrypt. Keys are null", LogLevel.Error, null);

                        throw new ArgumentException("Parameter must not be null.", "aes");
                    }

                    // Mode stays at the Aes default, CBC, which matches Encrypt.
                    aes.Key = keyBytes;

                    // Only the IV length, 16 bytes, is taken from aes here; its generated value is
                    // replaced below.
                    var iv = new byte[aes.IV.Length];

                    // plainBytes has the full input length, so this is the input minus the IV: 32
                    // input bytes leave 16 of ciphertext. Input shorter than the IV makes the size
                    // negative, and the allocation throws.
                    var actualBytes = new byte[plainBytes.Length - iv.Length];

                    Array.ConstrainedCopy(encryptedBytes, 0, iv, 0, iv.Length);

                    Array.ConstrainedCopy(encryptedBytes, iv.Length, actualBytes, 0, actualBytes.Length);

                    aes.IV = iv;

                    using (var transform = aes.CreateDecryptor())
                    {
                        using (var memoryStream = new MemoryStream())
                        {
                            // A wrong key, altered bytes or bad padding surface as a
                            // CryptographicException when this stream is disposed and the last
                            // block is unpadded.
                            using (var cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
                            {
                                using (var ms = new MemoryStream(actualBytes))
                                {
                                    ms.CopyTo(cryptoStream);
                                }
                            }

                            return Encoding.UTF8.GetString(memoryStream.ToArray());
                        }
                    }
                }
            }
        }
    }
}
