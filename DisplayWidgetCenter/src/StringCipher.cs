/*
 * Turns strings into Base64 AES cipher text and back. The SecureString overloads copy the pass
 * phrase out with SecureStringToString, take the IV string from GetAesIVString, and hand both to
 * the string-key Encrypt and Dencrypt. Those two use the UTF-8 bytes of the key and IV strings and
 * run AES in CBC mode with PKCS7 padding. A round trip succeeds only when both directions get the
 * same key and IV text.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security;
using System.Text;

namespace DisplayWidgetCenter
{
    public class StringCipher
    {
        private const int keysize = 256;

        public static string Encrypt(string plainText, SecureString passPhrase)
        {
            return Encrypt(plainText, SecureStringToString(passPhrase), BRIVERIAKeyHelper.GetAesIVString());
        }

        public static string Encrypt(string plainText, string key, string iv)
        {
            // The key is the raw UTF-8 bytes of the string, so AES accepts it only when that comes
            // to 16, 24 or 32 bytes, and the IV only at 16 bytes; other lengths make the Key or IV
            // assignment throw.
            var KEY = Encoding.UTF8.GetBytes(key);
            var IV = Encoding.UTF8.GetBytes(iv);

            var Bytes = Encoding.UTF8.GetBytes(plainText);
            // Aes.Create with a name returns null when that implementation is not available; both
            // directions then return an empty string instead of throwing.
            Aes aesProvider = Aes.Create("AesCryptoServiceProvider");
            if (aesProvider == null)
            {
                return string.Empty;
            }

            aesProvider.Padding = PaddingMode.PKCS7;
            aesProvider.Mode = CipherMode.CBC;
            aesProvider.Key = KEY;
            aesProvider.IV = IV;

            ICryptoTransform cryptoTransform = aesProvider.CreateEncryptor(KEY, IV);
            // One final-block call pads with PKCS7, so the output is the input length rounded up
            // to the next multiple of 16 bytes; for example, 5 bytes of text become 16 and exactly
            // 16 become 32.
            byte[] encryptedBytes = cryptoTransform.TransformFinalBlock(Bytes, 0, Bytes.Length);
            cryptoTransform.Dispose();
            return Convert.ToBase64String(encryptedBytes);
        }

        public static string Dencrypt(string plainText, string key, string iv)
        {
            var KEY = Encoding.UTF8.GetBytes(key);
            var IV = Encoding.UTF8.GetBytes(iv);

            // The parameter named plainText holds the Base64 cipher text; text that is not valid
            // Base64 makes FromBase64String throw.
            var encryptedBytes = Convert.FromBase64String(plainText);
            Aes aesProvider = Aes.Create("AesCryptoServiceProvider");
            if (aesProvider == null)
            {
                return string.Empty;
            }

            aesProvider.Padding = PaddingMode.PKCS7;
            aesProvider.Mode = CipherMode.CBC;
            aesProvider.Key = KEY;
            aesProvider.IV = IV;

            ICryptoTransform cryptoTransform = aesProvider.CreateDecryptor(KEY, IV);
            // A wrong key or IV, or altered cipher text, normally fails the padding check here
            // with a CryptographicException.
            byte[] decryptedBytes = cryptoTransform.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
            cryptoTransform.Dispose();
            return Encoding.UTF8.GetString(decryptedBytes);
        }

        public static string Decrypt(string cipherText, SecureString passPhrase)
        {
            return Dencrypt(cipherText, SecureStringToString(passPhrase), BRIVERIAKeyHelper.GetAesIVString());
        }

        public static SecureString GetPwdSecurity(string value)
        {
            // A null value gives an empty SecureString rather than null.
            SecureString ss = new SecureString();
            if (value != null)
            {
                foreach (var c in value)
                    ss.AppendChar(c);
            }
            return ss;
        }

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
                // The unmanaged copy is zeroed and freed even when PtrToStringUni throws; the
                // returned managed string is an ordinary string.
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }

        public static SecureString DefaultPass
        {
            get
            {
                return GetPwdSecurity("PlaceholderKey16");
            }
        }
    }
}
