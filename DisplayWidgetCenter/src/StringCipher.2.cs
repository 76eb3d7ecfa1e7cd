/*
 * Encrypts and decrypts strings with AES in CBC mode with PKCS7 padding, producing and accepting
 * Base64 text. The key and IV are the UTF-8 bytes of strings: the key comes from DefaultPass
 * through SecureStringToString, and the IV comes from GetAesIVString on another helper class.
 * Encrypt and Decrypt with a SecureString are the entry points RegistryHelper uses, and Dencrypt
 * is the decrypting counterpart of the three-string Encrypt. Ciphertext can be read back only with
 * the same key string and IV string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Security;
using System.Text;
using System.Runtime.InteropServices;

namespace DisplayWidgetCenter
{
    public class StringCipher
    {
        static readonly int keysize = 256;

        public static string Encrypt(string plainText, SecureString passPhrase)
        {
            return Encrypt(plainText, SecureStringToString(passPhrase), BRIVERIAKeyHelper.GetAesIVString());
        }

        /// <summary>
        /// The AES key size follows the key's UTF-8 byte count: 16 bytes gives AES-128 and 32 gives
        /// AES-256. The IV must be exactly 16 bytes, or setting Key or IV throws. Non-ASCII
        /// characters take more than one byte each, which changes these lengths.
        /// </summary>
        public static string Encrypt(string plainText, string key, string iv)
        {
            byte[] plaintextBytes = Encoding.UTF8.GetBytes(key);
            byte[] iv1Bytes = Encoding.UTF8.GetBytes(iv);
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            // Aes.Create with a name returns null when the name cannot be resolved, and the method
            // then returns an empty string instead of throwing.
            Aes aesAlg = Aes.Create("AesCryptoServiceProvider");
            if (aesAlg == null)
                return string.Empty;

            aesAlg.Padding = PaddingMode.PKCS7;
            aesAlg.Mode = CipherMode.CBC;
            aesAlg.Key = plaintextBytes;
            aesAlg.IV = iv1Bytes;

            ICryptoTransform encryptor = aesAlg.CreateEncryptor(plaintextBytes, iv1Bytes);
            // PKCS7 always adds padding. A 5-byte input becomes 16 bytes (24 Base64 characters),
            // and a 16-byte input becomes 32 bytes (44 Base64 characters).
            byte[] encryptedBytes = encryptor.TransformFinalBlock(plainTextBytes, 0, plainTextBytes.Length);
            encryptor.Dispose();

            return Convert.ToBase64String(encryptedBytes);
        }

        /// <summary>
        /// The parameter named plainText actually holds the Base64 ciphertext. Invalid Base64
        /// throws a FormatException, and a wrong key or IV typically fails the padding check with a
        /// CryptographicException.
        /// </summary>
        public static string Dencrypt(string plainText, string key, string iv)
        {
            byte[] plaintextBytes = Encoding.UTF8.GetBytes(key);
            byte[] iv1Bytes = Encoding.UTF8.GetBytes(iv);
            byte[] cipherTextBytes = Convert.FromBase64String(plainText);
            Aes aesAlg = Aes.Create("AesCryptoServiceProvider");
            if (aesAlg == null)
                return string.Empty;

            aesAlg.Padding = PaddingMode.PKCS7;
            aesAlg.Mode = CipherMode.CBC;
            aesAlg.Key = plaintextBytes;
            aesAlg.IV = iv1Bytes;

            ICryptoTransform decryptor = aesAlg.CreateDecryptor(plaintextBytes, iv1Bytes);
            byte[] decryptedBytes = decryptor.TransformFinalBlock(cipherTextBytes, 0, cipherTextBytes.Length);
            decryptor.Dispose();

            return Encoding.UTF8.GetString(decryptedBytes);
        }

        public static string Decrypt(string cipherText, SecureString passPhrase)
        {
            return Dencrypt(cipherText, SecureStringToString(passPhrase), BRIVERIAKeyHelper.GetAesIVString());
        }

        /// <summary>
        /// Copies the characters one by one; a null value gives an empty SecureString.
        /// </summary>
        public static SecureString GetPwdSecurity(string value)
        {
            SecureString sec = new SecureString();
            if (value != null)
                foreach (var c in value.ToCharArray())
                    sec.AppendChar(c);

            return sec;
        }

        /// <summary>
        /// The unmanaged Unicode copy is zeroed and freed in finally, even if building the managed
        /// string throws.
        /// </summary>
        public static string SecureStringToString(SecureString value)
        {
            IntPtr valuePtr = IntPtr.Zero;
            try
            {
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(value);
                return Marshal.PtrToStringUni(valuePtr);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }
        /// <summary>
        /// Returns a new SecureString built from the same literal on every access, so encryption
        /// and decryption always use the same key.
        /// </summary>
        public static SecureString DefaultPass
        {
            get
            {
                return GetPwdSecurity("YOUR-16-CHAR-KEY");
            }
        }
    }
}
