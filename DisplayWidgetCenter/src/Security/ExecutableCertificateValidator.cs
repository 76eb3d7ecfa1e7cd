/*
 * Checks a file's Authenticode signature and signer before it is used. ValidateBriveriaExecutable
 * calls ValidateHasSignature, which first requires the file to exist. It then runs WinVerifyTrust
 * in two calls, verify and then close, and accepts a trusted result or an expired certificate.
 * Next it reads the signer certificate and summarizes it into ExecutableCertificateInfo. Finally,
 * the thumbprint is checked against the allow-list.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Serilog;

namespace DisplayWidgetCenter.Security
{
    /// <summary>
    /// IsTimeValid is fixed when the info is built, using local time, and does not update later.
    /// </summary>
    public sealed class ExecutableCertificateInfo
    {
        public string SubjectName { get; set; }
        public string IssuerName { get; set; }
        public string SerialNumber { get; set; }
        public string Thumbprint { get; set; }
        public DateTime NotBefore { get; set; }
        public DateTime NotAfter { get; set; }
        public bool IsTimeValid { get; set; }
    }

    public static class ExecutableCertificateValidator
    {
        /// <summary>
        /// Accepted by ValidateHasSignature alongside 0, so an expired but otherwise valid
        /// signature passes.
        /// </summary>
        private const int CERT_E_EXPIRED = unchecked((int)0x800B0101); // -2146762495
        /// <summary>
        /// Passed as the action ID, which selects the generic Authenticode verification policy.
        /// </summary>
        private static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11D0-8CC2-00C04FC295EE");

        private const uint WTD_UI_NONE = 2;
        /// <summary>
        /// No revocation checking is requested.
        /// </summary>
        private const uint WTD_REVOKE_NONE = 0;
        private const uint WTD_CHOICE_FILE = 1;
        private const uint WTD_STATEACTION_VERIFY = 1;
        private const uint WTD_STATEACTION_CLOSE = 2;
        private const uint WTD_UICONTEXT_EXECUTE = 0;

        /// <summary>
        /// Unicode layout, so the path is marshalled as a wide string for the W-style API.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WINTRUST_FILE_INFO
        {
            public uint cbStruct;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        /// <summary>
        /// Has no StructLayout attribute, but C# structs default to sequential layout. Field order
        /// must follow the native structure.
        /// </summary>
        private struct WINTRUST_DATA
        {
            public uint cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public uint dwUIChoice;
            public uint fdwRevocationChecks;
            public uint dwUnionChoice;
            public IntPtr pFile;
            public uint dwStateAction;
            public IntPtr hWVTStateData;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pwszURLReference;
            public uint dwProvFlags;
            public uint dwUIContext;
            public IntPtr pSignatureSettings;
        }

        /// <summary>
        /// ExactSpelling makes the runtime look up this exact entry name, without trying A or W
        /// suffixes.
        /// </summary>
        [DllImport("wintrust.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern int WinVerifyTrust(IntPtr hwnd, ref Guid pgActionID, ref WINTRUST_DATA pWVTData);

        /// <summary>
        /// Opens the file with read-only sharing, preventing any writer from
        /// modifying the bytes while subsequent verification reads them, which
        /// closes the window between verifying the signature and reading the file
        /// again to load or launch it. Caller must dispose the returned stream.
        /// </summary>
        public static FileStream LockForExclusiveAccess(string filePath)
        {
            // Throws if the file cannot be opened. Other readers may still open it.
            return new FileStream(
                filePath,
                FileMode.Open,
                FileAccess.Read,
                FileShare.Read);
        }

        public static X509Certificate2 GetSignerCertificate(string filePath)
        {
            // Any exception, including one for an unsigned file, becomes null. The caller cannot
            // tell why no certificate was returned.
            try
            {
                var x509 = X509Certificate.CreateFromSignedFile(filePath);
                return new X509Certificate2(x509);
            }
            catch
            {
                return null;
            }
        }

        public static ExecutableCertificateInfo ExtractCertificateInfo(X509Certificate2 cert)
        {
            // X509Certificate2 reports NotBefore and NotAfter in local time, so local Now is
            // compared, and both bounds count as valid.
            var now = DateTime.Now;
            return new ExecutableCertificateInfo
            {
                SubjectName = cert.Subject,
                IssuerName = cert.Issuer,
                SerialNumber = cert.SerialNumber,
                Thumbprint = cert.Thumbprint,
                NotBefore = cert.NotBefore,
                NotAfter = cert.NotAfter,
                IsTimeValid = now >= cert.NotBefore && now <= cert.NotAfter
            };
        }

        public static ExecutableValidationResult ValidateHasSignature(string filePath, out ExecutableCertificateInfo certInfo)
        {
            certInfo = null;

            // File.Exists is also false for a null path or an unreadable location, and those cases
            // report FileNotFound too.
            if (!File.Exists(filePath))
            {
                Log.Warning("[ExecutableCertificateValidator::ValidateHasSignature] File not found: " + filePath);
                return ExecutableValidationResult.FileNotFound;
            }

            var trustResult = VerifyAuthenticodeSignature(filePath);
            // For example, a file signed with a lapsed certificate returns 0x800B0101 and
            // continues here, and its IsTimeValid later comes out false. Any other nonzero result
            // stops the check.
            if (trustResult != 0 && trustResult != CERT_E_EXPIRED)
            {
                // X8 prints a negative HRESULT as eight hex digits.
                Log.Warning("[ExecutableCertificateValidator::ValidateHasSignature] Signature not trusted (0x" + trustResult.ToString("X8") + "): " + filePath);
                return ExecutableValidationResult.SignatureNotTrusted;
            }

            // The certificate is read from the file's embedded signature in a separate step after
            // the trust check.
            var cert = GetSignerCertificate(filePath);
            if (cert == null)
            {
                Log.Warning("[ExecutableCertificateValidator::ValidateHasSignature] Signature not found: " + filePath);
                return ExecutableValidationResult.SignatureNotFound;
            }

            // certInfo is non-null only on Success. Every early return leaves it null.
            certInfo = ExtractCertificateInfo(cert);
            return ExecutableValidationResult.Success;
        }

        public static ExecutableValidationResult ValidateBriveriaExecutable(string filePath, out ExecutableCertificateInfo certInfo)
        {
            // Any non-Success result is returned unchanged, and certInfo stays null.
            var result = ValidateHasSignature(filePath, out certInfo);
            if (result != ExecutableValidationResult.Success)
                return result;

            // certInfo is non-null here, because the call above succeeded.
            if (!AuthorizedBriveriaThumbprints.IsAuthorized(certInfo.Thumbprint))
            {
                Log.Warning("[ExecutableCertificateValidator::ValidateBriveriaExecutable] Thumbprint not authorized: " +
                    filePath + " (" + certInfo.Thumbprint + ")");
                return ExecutableValidationResult.ThumbprintNotAuthorized;
            }

            return ExecutableValidationResult.Success;
        }

        private static int VerifyAuthenticodeSignature(string filePath)
        {
            // Starts as Zero, so the finally block frees only memory that was actually allocated.
            var pFile = IntPtr.Zero;
            try
            {
                var fileInfo = new WINTRUST_FILE_INFO
                {
                    cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)),
                    pcwszFilePath = filePath,
                    hFile = IntPtr.Zero,
                    pgKnownSubject = IntPtr.Zero
                };

                // WINTRUST_DATA carries a pointer to the file info, so the info is copied into
                // unmanaged memory. fDeleteOld is false because the block is freshly allocated.
                pFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
                Marshal.StructureToPtr(fileInfo, pFile, false);

                var wintrustData = new WINTRUST_DATA
                {
                    cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA)),
                    pPolicyCallbackData = IntPtr.Zero,
                    pSIPClientData = IntPtr.Zero,
                    dwUIChoice = WTD_UI_NONE,
                    fdwRevocationChecks = WTD_REVOKE_NONE,
                    dwUnionChoice = WTD_CHOICE_FILE,
                    pFile = pFile,
                    dwStateAction = WTD_STATEACTION_VERIFY,
                    hWVTStateData = IntPtr.Zero,
                    pwszURLReference = null,
                    dwProvFlags = 0,
                    dwUIContext = WTD_UICONTEXT_EXECUTE,
                    pSignatureSettings = IntPtr.Zero
                };

                var action = WINTRUST_ACTION_GENERIC_VERIFY_V2;
                // A handle of -1 asks for no interactive window.
                var result = WinVerifyTrust(new IntPtr(-1), ref action, ref wintrustData);

                // The close call must follow the verify call to release the state held in
                // hWVTStateData. Its own result is ignored.
                wintrustData.dwStateAction = WTD_STATEACTION_CLOSE;
                WinVerifyTrust(new IntPtr(-1), ref action, ref wintrustData);

                return result;
            }
            finally
            {
                if (pFile != IntPtr.Zero)
                    Marshal.FreeHGlobal(pFile);
            }
        }
    }
}
