/*
 * Decides whether a file carries an accepted publisher's signature by three checks in order. First
 * the embedded signer certificate's chain is built, then WinVerifyTrust checks the file content
 * against the signature, then the subject name is compared with LegalCN. Each failed check logs an
 * ERROR with the file path and returns false. Any exception is logged with its text and also gives
 * false, and success logs INFO. IsFileSignatureValid owns the unmanaged memory for the interop
 * structs and frees it on every path.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace SetupLibrary
{
    class CertificatesHelper
    {
        private static readonly string[] LegalCN = { "ObroDor Computer Inc.", "OBRODOR COMPUTER INCORPORATION" };

        /// <summary>
        /// True only when the file's signer certificate builds a valid chain (no revocation check,
        /// expiry ignored), the file's own signature verifies, and its subject name is one of
        /// LegalCN. Unsigned or missing files fail.
        /// </summary>
        internal static bool IsSignLegal(string filePath)
        {
            try
            {
                // For a signed file this loads the signer certificate. An unsigned or missing file
                // throws, and the catch below handles that.
                X509Certificate2 certificate = new X509Certificate2(filePath);
                using (X509Chain chain = new X509Chain())
                {
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                    chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;
                    // The chain covers only the certificate, not the file's bytes, so changed
                    // content is caught by the next step.
                    if (!chain.Build(certificate))
                    {
                        Logger.WriteLine(Logger.Loglevel.ERROR, "Verify Certificate Fail, File: {0}", filePath);
                        return false;
                    }
                }
                if (!IsFileSignatureValid(filePath))
                {
                    Logger.WriteLine(Logger.Loglevel.ERROR, "Verify File Signature Fail, File: {0}", filePath);
                    return false;
                }
                // The false argument takes the subject's name, not the issuer's.
                string certCN = certificate.GetNameInfo(X509NameType.SimpleName, false);
                // Only case may differ; spacing and punctuation must match an entry exactly.
                if (!LegalCN.Any(cn => string.Equals(certCN, cn, StringComparison.OrdinalIgnoreCase)))
                {
                    Logger.WriteLine(Logger.Loglevel.ERROR, "Check CN Fail, File: {0}, CN: {1}", filePath, certCN);
                    return false;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Invalid Signature, File: {0}, Reason:\n{1}", filePath, e.ToString());
                return false;
            }
            Logger.WriteLine(Logger.Loglevel.INFO, "Verify Signature Success, File: {0}", filePath);
            return true;
        }

        /// <summary>
        /// CharSet.Unicode marshals the path as a wide string.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WINTRUST_FILE_INFO
        {
            public uint cbStruct;
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        /// <summary>
        /// Field order and types must match the native structure, since cbStruct tells the API
        /// which layout it is reading.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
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
            public IntPtr pwszURLReference;
            public uint dwProvFlags;
            public uint dwUIContext;
            public IntPtr pSignatureSettings;
        }

        /// <summary>
        /// LPStruct passes the Guid by pointer, as the native parameter expects.
        /// </summary>
        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern uint WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref WINTRUST_DATA pWVTData);

        /// <summary>
        /// Authenticode check of the file's content against its signature (WinVerifyTrust,
        /// WINTRUST_ACTION_GENERIC_VERIFY_V2, no UI, no revocation check). True only for 0.
        /// </summary>
        private static bool IsFileSignatureValid(string filePath)
        {
            IntPtr pFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
            try
            {
                var fileInfo = new WINTRUST_FILE_INFO { cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)), pcwszFilePath = filePath };
                // fDeleteOld is false because the block is freshly allocated and holds nothing to
                // free.
                Marshal.StructureToPtr(fileInfo, pFile, false);
                var data = new WINTRUST_DATA { cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA)), dwUIChoice = 2, dwUnionChoice = 1, pFile = pFile };
                // Any nonzero return code, whatever its reason, counts as invalid.
                return WinVerifyTrust(new IntPtr(-1), new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE"), ref data) == 0;
            }
            finally
            {
                // DestroyStructure frees the string copy that StructureToPtr allocated for the
                // path; FreeHGlobal then frees the block itself.
                Marshal.DestroyStructure(pFile, typeof(WINTRUST_FILE_INFO));
                Marshal.FreeHGlobal(pFile);
            }
        }
    }
}
