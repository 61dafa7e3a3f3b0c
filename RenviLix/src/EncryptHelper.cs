/*
 * Turns strings into Base64 ciphertext and back in two ways: DES with a key and IV derived from a
 * passphrase, and Windows DPAPI bound to the current user. The DES pair must use identical
 * derivation steps, since decryption only succeeds with the same Key and IV the encryptor
 * produced.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace RenviLix
{
    class EncryptHelper
    {
        #region DES Encrypt
        private static byte[] HashByMD5(string source)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            return md5.ComputeHash(UTF8Encoding.UTF8.GetBytes(source));
        }

        private static string EncryptByDES(string source, string key)
        {
            DES des = new DESCryptoServiceProvider();
            // The salt is the MD5 hash of the passphrase, so one passphrase always derives the
            // same bytes. The first 8 bytes (64-bit KeySize / 8) become the Key and the next 8
            // (64-bit BlockSize / 8) become the IV, so the order of these two reads matters.
            Rfc2898DeriveBytes derivedBytes = new Rfc2898DeriveBytes(key, HashByMD5(key));
            des.Key = derivedBytes.GetBytes(des.KeySize / 8);
            des.IV = derivedBytes.GetBytes(des.BlockSize / 8);

            var bytes = UTF8Encoding.UTF8.GetBytes(source);
            using (var stream = new System.IO.MemoryStream())
            {
                using (var cryptoStream = new CryptoStream(stream, des.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cryptoStream.Write(bytes, 0, bytes.Length);
                    // FlushFinalBlock writes the padded last block before the buffer is read;
                    // without it the output would lack its final block.
                    cryptoStream.FlushFinalBlock();
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
        }

        public static string DecryptByDES(string encrypted, string key)
        {
            // Module ==> DES
            // Padding ==> PKCS7
            DES des = new DESCryptoServiceProvider();
            Rfc2898DeriveBytes derivedBytes = new Rfc2898DeriveBytes(key, HashByMD5(key));
            des.Key = derivedBytes.GetBytes(des.KeySize / 8);
            des.IV = derivedBytes.GetBytes(des.BlockSize / 8);

            // Throws FormatException if the input is not valid Base64.
            var bytes = Convert.FromBase64String(encrypted);
            using (var stream = new System.IO.MemoryStream())
            {
                using (var cryptoStream = new CryptoStream(stream, des.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cryptoStream.Write(bytes, 0, bytes.Length);
                    cryptoStream.FlushFinalBlock();
                    return UTF8Encoding.UTF8.GetString(stream.ToArray());
                }
            }
        }

        public static bool isBase64(string base64String)
        {
            // Checks shape only: the string must be non-empty, have a length that is a multiple of
            // 4, and contain no spaces, tabs or line breaks. "abcd" passes and "abc" fails;
            // characters are not checked against the Base64 alphabet.
            if (string.IsNullOrEmpty(base64String) || base64String.Length % 4 != 0
                 || base64String.Contains(" ") || base64String.Contains("\t") || base64String.Contains("\r") || base64String.Contains("\n"))
                return false;
            else
                return true;
        }

        #endregion 

        #region Windows DataProtection
        public static string Protect(string str)
        {
            // The key bytes serve as extra entropy, so UnProtect must supply the same value.
            // CurrentUser scope means only the same Windows user account can unprotect the result.
            var entropy = Encoding.ASCII.GetBytes(AppInfo.Decrypt_Key);
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(str),
                                                                entropy, DataProtectionScope.CurrentUser));
        }

        public static string UnProtect(string str)
        {
            byte[] base64Decoded = Convert.FromBase64String(str);
            var entropy = Encoding.ASCII.GetBytes(AppInfo.Decrypt_Key);
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(base64Decoded,
                                                                    entropy, DataProtectionScope.CurrentUser));
        }
        #endregion
    }
}
