/*
 * Encrypts and decrypts strings: Encrypt turns UTF-16 text into Base64 AES ciphertext, and Decrypt
 * reverses it. Both derive key and IV identically from the class passphrase and a fixed salt
 * through Rfc2898DeriveBytes. A string therefore decrypts only with the same passphrase, salt and
 * derivation order.
 */
using Pelvodor.Utils.Civil3D;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Pelvodor.Utils.Common
{
    internal class EncryptionHelper
    {
        private static string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
        public static string Encrypt(string clearText)
        {
            byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
            using (Aes aes = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(EncryptionKey,
                            new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                         0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                // A 32-byte key selects AES-256; the IV is the next 16 bytes from the same
                // derivation, so Decrypt must call GetBytes in this same order.
                aes.Key = pdb.GetBytes(32);
                aes.IV = pdb.GetBytes(16);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(clearBytes, 0, clearBytes.Length);
                        // Closing flushes the final padded block into ms before it is read.
                        cs.Close();
                    }
                    // With PKCS7 padding the UTF-16 bytes round up to a multiple of 16. For
                    // example, "abc" is 6 bytes, becomes 16 bytes of ciphertext and 24 Base64
                    // characters.
                    clearText = Convert.ToBase64String(ms.ToArray());
                }
            }
            return clearText;
        }
        public static string Decrypt(string cipherText)
        {
            //maybe the + was converted into " " in the string setting in ACAD, we need in addition a reverse conversion 
            cipherText = cipherText.Replace(" ", "+");
            // Text that is not valid Base64 throws a FormatException here.
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(EncryptionKey,
                            new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                         0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                aes.Key = pdb.GetBytes(32);
                aes.IV = pdb.GetBytes(16);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cipherBytes, 0, cipherBytes.Length);
                        cs.Close();
                    }
                    // Must use the same Encoding.Unicode as Encrypt, or the decrypted bytes read
                    // as different text.
                    cipherText = Encoding.Unicode.GetString(ms.ToArray());
                }
            }
            return cipherText;
        }
    }
}
