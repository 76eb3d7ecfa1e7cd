/*
 * Encrypts a string with AES under the key and IV supplied by BRIVERIAKeyHelper. It returns the
 * ciphertext bytes, or null when writing through the crypto stream fails. CustomLogSink passes
 * each formatted log line through it before Base64-encoding the result into the log file.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Encrypts one log line using the key and IV from BRIVERIAKeyHelper.
    /// </summary>
    public class AESEncryptor
    {
        public static byte[] EncryptStringToBytes_Aes(string plainText)
        {
            byte[] encrypted;
            byte[] key = BRIVERIAKeyHelper.GetAesKey();
            byte[] iv = BRIVERIAKeyHelper.GetAesIV();

            using (Aes aesAlg = Aes.Create())
            {
                // These assignments sit outside the try, so a key or IV of a length AES rejects
                // throws to the caller instead of returning null.
                aesAlg.Key = key;
                aesAlg.IV = iv;

                // Create an encryptor to perform the stream transform
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for encryption
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        try
                        {
                            using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                            {
                                // Encrypt the data
                                swEncrypt.Write(plainText);
                            }

                            // This read must come after the StreamWriter is disposed, because
                            // disposing it closes the CryptoStream, which then writes the final
                            // padded block. Read earlier, the array would lack that block.
                            encrypted = msEncrypt.ToArray();
                        }
                        catch(Exception ex) 
                        {
                            Serilog.Log.Error("[DisplayWidgetCenter::EncryptStringToBytes_Aes] Error: " + ex.ToString());
                            return null;
                        }
                    }
                }
            }

            return encrypted;
        }
    }
}
