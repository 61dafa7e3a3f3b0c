/*
 * Verifies a signed file in two stages: a chain build plus Authenticode check in certVerify, then
 * a comparison of the signer's simple name against the allowed name or names. Results are
 * remembered by path and content hash in the static CheckedFile list, so an unchanged file passes
 * again without rechecks. Every failure, thrown or not, is logged and yields false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace RenviLix
{
    /// <summary>
    /// Checks that a signed file passes the Authenticode check of its content against its
    /// signature, and that its signer's simple name is an allowed name.
    /// </summary>
    public class CertificatesHelper
    {
        /// <summary>
        /// Paths that passed once, each with the SHA-256 of the content that passed. Later calls
        /// for the same path, compared case-insensitively, and the same content return true
        /// without checking the signature again. Nothing in this class removes entries.
        /// </summary>
        public static List<string> CheckedFile = new List<string>();
        /// <summary>
        /// legalCN must be exactly a string or a List&lt;string&gt;; any other type, subclasses
        /// included, fails. The simple name must equal it, ignoring case, and a list passes if
        /// any entry matches. A null legalCN throws and returns false.
        /// </summary>
        public static bool IsSignLegal(string filePath, object legalCN)
        {
            Logger.log_trace(string.Format("Start verified file : {0}", filePath), MethodBase.GetCurrentMethod());
            string checkedKey;
            try
            {
                using (FileStream stream = File.OpenRead(filePath))
                {
                    // The key joins the path and the hex SHA-256 of the bytes, so editing the file
                    // produces a new key and forces a full check; a file that can't be opened ends
                    // in the catch.
                    checkedKey = filePath + "|" + Convert.ToHexString(SHA256.HashData(stream));
                }
                if (CheckedFile.Any(x => string.Equals(checkedKey, x, StringComparison.OrdinalIgnoreCase)))
                {
                    Logger.log_trace(string.Format("File verified OK (Exist) : {0}", filePath), MethodBase.GetCurrentMethod());
                    return true;
                }
                // For a signed file this loads the signer's certificate from its signature; an
                // unsigned or unreadable file throws and returns false through the catch.
                X509Certificate2 x509Certificate2 = new X509Certificate2(filePath);


                #region verify certificate
                bool cert_flag = certVerify(x509Certificate2, filePath);
                #endregion

                if (cert_flag)
                {
                    // Passing false selects the subject's name rather than the issuer's.
                    string certCN = x509Certificate2.GetNameInfo(X509NameType.SimpleName, false);
                    // An exact type test, so a string[] falls through to the final else and fails.
                    if (legalCN.GetType() == typeof(string))
                    {
                        string strCN = (string)legalCN;
                        if (!string.Equals(certCN, strCN, StringComparison.OrdinalIgnoreCase))
                        {
                            Logger.log_error(string.Format("Error : Check CN fail. certCN : {0}, legalCN : {1}", certCN, strCN), 0, MethodBase.GetCurrentMethod());
                            return false;
                        }
                    }
                    else if (legalCN.GetType() == typeof(List<string>))
                    {
                        List<string> list_CN = (List<string>)legalCN;
                        bool IsLegal = false;
                        // The loop doesn't stop at a match, but the result is the same; an empty
                        // list never matches.
                        foreach (string strCN in list_CN)
                        {
                            if (string.Equals(certCN, strCN, StringComparison.OrdinalIgnoreCase))
                            {
                                IsLegal = true;
                            }
                        }
                        if (!IsLegal)
                        {
                            Logger.log_error(string.Format("Error : Check CN fail. certCN : {0}, legalCN type : {1}", certCN, legalCN.GetType().ToString()), 0, MethodBase.GetCurrentMethod());
                            // Each allowed entry is logged with IndexOf, which gives the first
                            // position of a value, so repeated entries show the same index.
                            foreach (string strCN in list_CN)
                            {
                                Logger.log_error(string.Format("Error : Check CN fail. certCN : {0}, legalCN ({1}) : {2}", certCN, list_CN.IndexOf(strCN).ToString(), strCN), 0, MethodBase.GetCurrentMethod());
                            }
                            return false;
                        }
                    }
                    else
                    {
                        Logger.log_error(string.Format("Error : Type of legalCN is not valid. certCN type : {0}", legalCN.GetType().ToString()), 0, MethodBase.GetCurrentMethod());
                        return false;
                    }
                }
                else
                {
                    Logger.log_error("Error : (X509Certificate2) Verify the cert fail. " + filePath, 0, MethodBase.GetCurrentMethod());
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
                // Written for every exception, whatever its cause.
                Logger.log_error("Error : The certificate file does not exist.The certificate is invalid. " + filePath, 0, MethodBase.GetCurrentMethod());
                return false;
            }
            // Reached only when the chain, Authenticode and name checks have all passed.
            CheckedFile.Add(checkedKey);
            Logger.log_trace(string.Format("File verified OK : {0}", filePath), MethodBase.GetCurrentMethod());
            return true;
        }

        /// <summary>
        /// Builds the chain without a revocation check and accepts certificates outside their
        /// validity period. The result is AuthenticodeTools.IsTrusted, which also verifies the
        /// file's content against its signature. Chain details are logged only when both checks
        /// fail.
        /// </summary>
        private static bool certVerify(X509Certificate2 x509Certificate2, string filePath)
        {
            try
            {
                using (X509Chain ch = new X509Chain())
                {
                    // Revocation isn't checked, and an expired or not-yet-valid certificate
                    // doesn't fail the build, so the build fails only on other problems such as an
                    // untrusted root.
                    ch.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                    ch.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;
                    bool certificateIsValid = ch.Build(x509Certificate2);

                    // A failed build doesn't fail the check by itself: IsTrusted alone decides,
                    // and the method returns true here when it passes.
                    if (certificateIsValid == false)
                    {
                        bool isTrusted = AuthenticodeTools.IsTrusted(filePath);
                        if (isTrusted == true)
                        {
                            Logger.WriteLog(LogType.INFO_LOG, "Verify with WinVerifyTrust sucess. ({0})", filePath);
                            return true;
                        }
                        else
                        {
                            Logger.WriteLog(LogType.ERROR_LOG, "Verify with WinVerifyTrust fail. ({0})", filePath);
                        }

                        foreach (X509ChainElement e in ch.ChainElements)
                        {
                            Logger.log_error(string.Format("Element issuer name: {0}", e.Certificate.Issuer), 0, MethodBase.GetCurrentMethod());
                            Logger.log_error(string.Format("Element certificate valid until: {0}", e.Certificate.NotAfter), 0, MethodBase.GetCurrentMethod());
                            Logger.log_error(string.Format("Element certificate is valid: {0}", e.Certificate.Verify()), 0, MethodBase.GetCurrentMethod());
                            Logger.log_error(string.Format("Element error status length: {0}", e.ChainElementStatus.Length), 0, MethodBase.GetCurrentMethod());
                            Logger.log_error(string.Format("Element information: {0}", e.Information), 0, MethodBase.GetCurrentMethod());
                            Logger.log_error(string.Format("Number of element extensions: {0}{1}", e.Certificate.Extensions.Count, Environment.NewLine), 0, MethodBase.GetCurrentMethod());

                            // Per-element statuses are written only when the chain as a whole
                            // reports more than one status.
                            if (ch.ChainStatus.Length > 1)
                            {
                                for (int index = 0; index < e.ChainElementStatus.Length; index++)
                                {
                                    Logger.log_error("ChainElementStatus Status : " + e.ChainElementStatus[index].Status, 0, MethodBase.GetCurrentMethod());
                                    Logger.log_error("ChainElementStatus StatusInformation : " + e.ChainElementStatus[index].StatusInformation, 0, MethodBase.GetCurrentMethod());
                                }
                            }
                        }
                    }
                    // When both the build and IsTrusted failed, && stops at false and IsTrusted
                    // isn't called again; when the build passed, IsTrusted still has to pass.
                    return certificateIsValid && AuthenticodeTools.IsTrusted(filePath);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
                return false;
            }
        }
    }
}
