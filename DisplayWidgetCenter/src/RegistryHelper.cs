/*
 * Stores the app's sign-in data and settings as named values in one subkey of HKEY_LOCAL_MACHINE,
 * all through static properties. The token and account properties share one pattern: setters
 * encrypt non-empty strings with StringCipher.Encrypt and the shared DefaultPass, getters decrypt
 * them with StringCipher.Decrypt, and an empty string means "not set" in both directions.
 * InstalledPath and LastCheckUpdateDate are kept as plain text, and the two flags are kept as the
 * text that bool.ToString() produces. Every accessor opens the subkey again with CreateSubKey, so
 * a read after RemoveRegistry recreates the key and returns the defaults.
 */
using Microsoft.Win32;
using Serilog;
using System;

namespace DisplayWidgetCenter
{
    public class RegistryHelper
    {
        /// <summary>
        /// Relative to HKEY_LOCAL_MACHINE; every property reads and writes its value directly in
        /// this one subkey, and RemoveRegistry deletes the subkey with all of its values.
        /// </summary>
        private static readonly string mRegistryKeyBase = @"SOFTWARE\BRIVERIA\DisplayWidgetCenter";

        /// <summary>
        /// Stored under the value name "ticket"; RefreshToken, IdToken, CustId, UserName and Email
        /// below follow the same read and write rules, each with its own value name.
        /// </summary>
        public static string Ticket
        {
            get
            {
                // CreateSubKey opens the key or creates it when it is missing, so even a read
                // leaves the key in place.
                var subKey = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                // A missing value, a value of a non-string kind, or the empty string written by
                // the setter all give "" here, so only stored cipher text ever reaches Decrypt.
                if (subKey.GetValue("ticket") is string encrypted  && encrypted != string.Empty)
                {
                    // Decrypt uses the same pass phrase and IV source as the setter's Encrypt,
                    // which is what lets the stored text round-trip.
                    return StringCipher.Decrypt(encrypted, StringCipher.DefaultPass);
                }

                return "";
            }
            set
            {
                var subKey = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                // An empty value clears the entry by writing "" rather than deleting it, and the
                // getter reads that the same way as a missing value.
                if (value != string.Empty)
                {
                    // Encrypt returns Base64 text, so the result is stored as an ordinary string
                    // value.
                    var encrypted = StringCipher.Encrypt(value, StringCipher.DefaultPass);
                    subKey.SetValue("ticket", encrypted);
                }
                else
                {
                    subKey.SetValue("ticket", "");
                }

                return;
            }
        }

        public static string RefreshToken
        {
            get
            {
                var subKey = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (subKey.GetValue("refreshtoken") is string encrypted && encrypted != string.Empty)
                {
                    return StringCipher.Decrypt(encrypted, StringCipher.DefaultPass);
                }

                return "";
            }
            set
            {
                var subKey = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (value != string.Empty)
                {
                    var encrypted = StringCipher.Encrypt(value, StringCipher.DefaultPass);
                    subKey.SetValue("refreshtoken", encrypted);
                }
                else
                {
                    subKey.SetValue("refreshtoken", "");
                }

                return;
            }
        }

        public static string IdToken
        {
            get
            {
                var subKey = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (subKey.GetValue("idtoken") is string encrypted && encrypted != string.Empty)
                {
                    return StringCipher.Decrypt(encrypted, StringCipher.DefaultPass);
                }

                return "";
            }
            set
            {
                var subKey = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (value != string.Empty)
                {
                    var encrypted = StringCipher.Encrypt(value, StringCipher.DefaultPass);
                    subKey.SetValue("idtoken", encrypted);
                }
                else
                {
                    subKey.SetValue("idtoken", "");
                }

                return;
            }
        }

        /// <summary>
        /// Passing false makes the delete do nothing when the subkey does not exist. Afterwards
        /// every string property reads as "", PrivacyPolicyAgreement as false and HDRReminder as
        /// true.
        /// </summary>
        public static void RemoveRegistry()
        {
            Registry.LocalMachine.DeleteSubKeyTree(mRegistryKeyBase, false);
        }

        /// <summary>
        /// Stored under the value name "cusId", which differs from the property name; the rules are
        /// otherwise the same as Ticket.
        /// </summary>
        public static string CustId
        {
            get
            {
                var subKey = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (subKey.GetValue("cusId") is string encrypted && encrypted != string.Empty)
                {
                    return StringCipher.Decrypt(encrypted, StringCipher.DefaultPass);
                }

                return "";
            }
            set
            {
                var subKey = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (value != string.Empty)
                {
                    var encrypted = StringCipher.Encrypt(value, StringCipher.DefaultPass);
                    subKey.SetValue("cusId", encrypted);
                }
                else
                {
                    subKey.SetValue("cusId", "");
                }

                return;
            }
        }

        public static string UserName
        {
            get
            {
                var subKey = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (subKey.GetValue("username") is string encrypted && encrypted != string.Empty)
                {
                    return StringCipher.Decrypt(encrypted, StringCipher.DefaultPass);
                }

                return "";
            }
            set
            {
                var subKey = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (value != string.Empty)
                {
                    var encrypted = StringCipher.Encrypt(value, StringCipher.DefaultPass);
                    subKey.SetValue("username", encrypted);
                }
                else
                {
                    subKey.SetValue("username", "");
                }

                return;
            }
        }

        public static string Email
        {
            get
            {
                var subKey = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (subKey.GetValue("email") is string encrypted && encrypted != string.Empty)
                {
                    return StringCipher.Decrypt(encrypted, StringCipher.DefaultPass);
                }

                return "";
            }
            set
            {
                var subKey = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                if (value != string.Empty)
                {
                    var encrypted = StringCipher.Encrypt(value, StringCipher.DefaultPass);
                    subKey.SetValue("email", encrypted);
                }
                else
                {
                    subKey.SetValue("email", "");
                }

                return;
            }
        }

        public static string InstalledPath
        {
            get
            {
                var subKey = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                // Kept as plain text with no decryption; a missing value or a value of a
                // non-string kind gives "".
                if (subKey.GetValue("InstallPath") is string strValue && strValue != string.Empty)
                {
                    return strValue;
                }

                return "";
            }
            set
            {
                var subKey = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                // Written unencrypted exactly as given, with no empty check, unlike the account
                // properties.
                subKey.SetValue("InstallPath", value);
            }
        }

        public static bool PrivacyPolicyAgreement
        {
            get
            {
                var subKey = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                // The setter writes "True" or "False", and string.Equals compares ordinally, so
                // only the exact text "True" reads as true; a missing value, "False" or a
                // lower-case "true" all give false.
                if (subKey.GetValue("PrivacyAgreement") is string strValue)
                {
                    if (strValue.Equals(true.ToString()))
                    {
                        return true;
                    }
                }

                return false;
            }
            set
            {
                var subKey = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                subKey.SetValue("PrivacyAgreement", value.ToString());
            }
        }

        public static bool HDRReminder
        {
            get
            {
                var subKey = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                // Defaults to true: the reminder is off only when the stored text is exactly
                // "False", the form the setter writes; a missing value or any other text keeps it
                // on.
                if (subKey.GetValue("HDRReminder") is string strValue)
                {
                    if (strValue.Equals(false.ToString()))
                    {
                        return false;
                    }
                    return true;
                }
                return true;
            }

            set
            {
                var subKey = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                subKey.SetValue("HDRReminder", value.ToString());
            }
        }

        public static string LastCheckUpdateDate
        {
            get
            {
                var subKey = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                // A non-empty stored string comes back unchanged, and anything else, including a
                // missing value, gives string.Empty; nothing here parses the text as a date, so
                // its format is whatever the setter was given.
                if (subKey.GetValue("LastCheckUpdateDate") is string strValue)
                {
                    if (string.IsNullOrEmpty(strValue) == true)
                    {
                        return string.Empty;
                    }
                    return strValue;
                }
                return string.Empty;
            }

            set
            {
                var subKey = Registry.LocalMachine.CreateSubKey(mRegistryKeyBase);
                subKey.SetValue("LastCheckUpdateDate", value);
            }
        }
    }
}
