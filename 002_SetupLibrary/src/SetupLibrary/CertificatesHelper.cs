using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace SetupLibrary
{
    class CertificatesHelper
    {
        private static readonly string[] LegalCN = { "ObroDor Computer Inc.", "OBRODOR COMPUTER INCORPORATION" };

        /// <summary>
        /// True only when the file's signer certificate builds a valid chain (no revocation check,
        /// expiry ignored) and its subject name contains one of LegalCN. Unsigned or missing files fail.
        /// </summary>
        internal static bool IsSignLegal(string filePath)
        {
            try
            {
                X509Certificate2 certificate = new X509Certificate2(filePath);
                using (X509Chain chain = new X509Chain())
                {
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                    chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;
                    if (!chain.Build(certificate))
                    {
                        Logger.WriteLine(Logger.Loglevel.ERROR, "Verify Certificate Fail, File: {0}", filePath);
                        return false;
                    }
                }
                string certCN = certificate.GetNameInfo(X509NameType.SimpleName, false);
                if (!LegalCN.Any(cn => certCN.IndexOf(cn, StringComparison.OrdinalIgnoreCase) >= 0))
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
    }
}
