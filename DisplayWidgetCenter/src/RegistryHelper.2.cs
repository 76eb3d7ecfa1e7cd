/*
 * Persists sign-in data, the install path and a few user choices as values under one base key in
 * HKEY_LOCAL_MACHINE. Token, ID and personal-data values are encrypted with StringCipher and
 * stored as Base64 text. The install path, the flags and the date are stored as plain strings.
 * Every getter and setter opens the key with CreateSubKey, so even a read creates the key if it is
 * missing and needs write access to that hive. Nothing here catches registry or decryption
 * exceptions. RemoveRegistry deletes the whole key, after which every getter returns its default.
 */
using Microsoft.Win32;
using Serilog;
using System;

namespace DisplayWidgetCenter
{
    public class RegistryHelper
    {
        /// <summary>
        /// Base key path, relative to Registry.LocalMachine, shared by every property.
        /// </summary>
        static string mRegistryKeyBase = @"SOFTWARE\BRIVERIA\DisplayWidgetCenter";

        /// <summary>
        /// A non-empty value is encrypted before storing. An empty value is stored as "", so the
        /// getter can tell "cleared" apart from ciphertext without decrypting. A null value is not
        /// treated as empty and is passed on to Encrypt. A stored value that fails to decrypt
        /// throws to the caller.
        /// </summary>
        public static string Ticket
        {
            set
            {
                RegistryKey key = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (value != string.Empty)
                    key.SetValue("ticket", StringCipher.Encrypt(value, StringCipher.DefaultPass));
                else
                    key.SetValue("ticket", "");
            }
            get
            {

                RegistryKey key = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (key.GetValue("ticket") is string ticket
                    && ticket != string.Empty)
                    return StringCipher.Decrypt(ticket, StringCipher.DefaultPass);
                else
                    return "";
            }
        }

        /// <summary>
        /// Same scheme as Ticket, under the value name refreshtoken.
        /// </summary>
        public static string RefreshToken
        {
            set
            {
                RegistryKey key = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (value != string.Empty)
                    key.SetValue("refreshtoken", StringCipher.Encrypt(value, StringCipher.DefaultPass));
                else
                    key.SetValue("refreshtoken", "");
            }
            get
            {

                RegistryKey key = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (key.GetValue("refreshtoken") is string refreshToken
                    && refreshToken != string.Empty)
                    return StringCipher.Decrypt(refreshToken, StringCipher.DefaultPass);
                else
                    return "";
            }
        }

        /// <summary>
        /// Same scheme as Ticket, under the value name idtoken.
        /// </summary>
        public static string IdToken
        {
            set
            {
                RegistryKey key = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (value != string.Empty)
                    key.SetValue("idtoken", StringCipher.Encrypt(value, StringCipher.DefaultPass));
                else
                    key.SetValue("idtoken", "");
            }
            get
            {

                RegistryKey key = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (key.GetValue("idtoken") is string idToken
                    && idToken != string.Empty)
                    return StringCipher.Decrypt(idToken, StringCipher.DefaultPass);
                else
                    return "";
            }
        }

        /// <summary>
        /// Deleting with throwOnMissingSubKey false makes this a no-op when the key is absent. It
        /// also removes the install path and the flags. Afterwards getters recreate an empty key
        /// and return "" or false, or true for HDRReminder.
        /// </summary>
        public static void RemoveRegistry()
        {
            Registry.LocalMachine.DeleteSubKeyTree(mRegistryKeyBase, false);
        }

        /// <summary>
        /// Same scheme as Ticket, but the registry value name is cusId, not the property name.
        /// </summary>
        public static string CustId
        {
            set
            {
                RegistryKey key = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (value != string.Empty) key.SetValue("cusId", StringCipher.Encrypt(value, StringCipher.DefaultPass));
                else key.SetValue("cusId", "");

            }
            get
            {
                RegistryKey key = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (key.GetValue("cusId") is string cusId
                    && cusId != string.Empty)
                    return StringCipher.Decrypt(cusId, StringCipher.DefaultPass);
                else
                    return "";
            }
        }

        /// <summary>
        /// Same scheme as Ticket, under the value name username.
        /// </summary>
        public static string UserName
        {
            set
            {
                RegistryKey key = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (value != string.Empty)
                    key.SetValue("username", StringCipher.Encrypt(value, StringCipher.DefaultPass));
                else
                    key.SetValue("username", "");
            }
            get
            {

                RegistryKey key = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (key.GetValue("username") is string username
                    && username != string.Empty)
                    return StringCipher.Decrypt(username, StringCipher.DefaultPass);
                else
                    return "";
            }
        }
        /// <summary>
        /// Same scheme as Ticket, under the value name email.
        /// </summary>
        public static string Email
        {
            set
            {
                RegistryKey key = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (value != string.Empty)
                    key.SetValue("email", StringCipher.Encrypt(value, StringCipher.DefaultPass));
                else
                    key.SetValue("email", "");
            }
            get
            {

                RegistryKey key = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (key.GetValue("email") is string email
                    && email != string.Empty)
                    return StringCipher.Decrypt(email, StringCipher.DefaultPass);
                else
                    return "";
            }
        }

        /// <summary>
        /// Stored unencrypted. A missing value or an empty string both read back as "".
        /// </summary>
        public static string InstalledPath
        {
            set
            {
                RegistryKey key = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                key.SetValue("InstallPath", value);
            }
            get
            {

                RegistryKey key = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (key.GetValue("InstallPath") is string path
                    && path != string.Empty)
                    return path;
                else
                    return "";
            }
        }

        /// <summary>
        /// Stored as bool.ToString() text ("True" or "False"). Only text exactly equal to
        /// true.ToString() reads as true, so a missing value or any other text means not agreed.
        /// </summary>
        public static bool PrivacyPolicyAgreement
        {   
            set
            {
                RegistryKey key = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                key.SetValue("PrivacyAgreement", value.ToString());
            }
            get
            {

                RegistryKey key = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (key.GetValue("PrivacyAgreement") is string pa)
                {
                    if (pa.Equals(true.ToString()))
                    { return true; }
                }
                return false;
            }
        }

        /// <summary>
        /// The default is the reverse of PrivacyPolicyAgreement. Only the exact text "False" reads
        /// as false, so the reminder stays on until it is explicitly turned off or the key is
        /// removed.
        /// </summary>
        public static bool HDRReminder
        {
            set
            {
                RegistryKey key = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                key.SetValue("HDRReminder", value.ToString());
            }
            get
            {

                RegistryKey key = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (key.GetValue("HDRReminder") is string hdrReminder)
                {
                    if (hdrReminder.Equals(false.ToString()))
                    { return false; }
                }
                return true;
            }
        }

        /// <summary>
        /// Kept as an opaque string and never parsed here, so its format is set entirely by whoever
        /// writes it. Missing or empty reads back as string.Empty.
        /// </summary>
        public static string LastCheckUpdateDate
        {
            set
            {
                RegistryKey key = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                key.SetValue("LastCheckUpdateDate", value);
            }
            get
            {

                RegistryKey key = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (key.GetValue("LastCheckUpdateDate") is string lastCheckDate &&
                    !string.IsNullOrEmpty(lastCheckDate))
                { return lastCheckDate; }
                return string.Empty;
            }
        }
    }
}
