/*
 * Loads the certificate list either from the local JSON cache or from the remote service, getting
 * and saving tokens first when none are stored, and then drops entries without PEM data. The other
 * methods build on that list. They look up key size and exported key by code, remove from the
 * provider whatever Certificate.ListCompare returns for the local and remote lists, and remove
 * every locally cached certificate. ImportCertificate toggles one certificate, importing it
 * through a temporary .cer file or removing it, and keeps the comma-terminated activates setting
 * in step with DeleteCerCode. Parse pulls repeated key=value fields out of a comma-separated
 * string.
 */
using FortressDesktop.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows;

namespace FortressDesktop.Utils
{
    public class CertificateUtils
    {
        private static ILogger logger = new Logger(typeof(CertificateUtils));

        /// <summary>
        /// Reads the local list and returns the public key size of the certificate whose code
        /// matches. A code with no match makes Find return null, so the property read throws; that
        /// exception, any load failure and an empty list all end in the "256" fallback.
        /// </summary>
        public static string GetCertificateSize(string certificateCode)
        {
            try
            {
                Certificates certificates = new Certificates();
                certificates = GetCertificateLists(true);
                if (certificates.certificates.Count > 0)
                    return Convert.ToString(certificates.certificates.Find(c => c.code.Equals(certificateCode)).publicKeySize);
            }
            catch { }

            return "256";
        }

        /// <summary>
        /// Same lookup as GetCertificateSize, but returns the matched certificate's ExportKey
        /// bytes. An empty list, a code with no match (the null from Find throws and is swallowed)
        /// or a load failure gives null.
        /// </summary>
        public static byte[] ExportKey(string certificateCode)
        {
            try
            {
                Certificates certificates = new Certificates();
                certificates = GetCertificateLists(true);
                if (certificates.certificates.Count > 0)
                    return certificates.certificates.Find(c => c.code.Equals(certificateCode)).ExportKey;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// With isLocal true, reads only the JSON cache; a missing or unreadable file is logged and
        /// the list is left as the new Certificates holds it. With isLocal false, it calls the
        /// service with stored credentials or, failing those, exchanges the app's authorization
        /// code for a token. PEM filtering runs after either path.
        /// </summary>
        public static Certificates GetCertificateLists(Boolean isLocal)
        {
            logger.LogInfoMessage("Process get certificates called. Is local " + isLocal);

            Certificates certificates = new Certificates();

            try
            {
                if (isLocal == true)
                {
                    //JSON
                    try
                    {
                        certificates.certificates = FileUtils.LoadCertificatesFromJson();
                        logger.LogInfoMessage("Get " + certificates.certificates.Count + " from local json");
                    }
                    catch (Exception ce)
                    {
                        logger.LogInfoMessage("Error: " + ce.Message);
                    }
                }
                else
                {
                    // TOKEN
                    if (!String.IsNullOrEmpty(Properties.Settings.Default.userToken) || !String.IsNullOrEmpty(Properties.Settings.Default.accessToken))
                    {
                        logger.LogInfoMessage("User have userToken and accessToken. Lets get certificates!");
                        certificates = ServicesUtils.GetCertificateListsService(Properties.Settings.Default.userCode, Properties.Settings.Default.accessToken);
                    }
                    else
                    {
                        logger.LogInfoMessage("User have not userToken and accessToken");
                        string authorization = (Application.Current as App).authorizationCode;
                        logger.LogInfoMessage("User authorizationCode: " + authorization);

                        // With no authorization code and no stored tokens, no request is made and
                        // the returned object keeps its initial list.
                        if (!string.IsNullOrEmpty(authorization))
                        {
                            Token token = ServicesUtils.GetTokenService(authorization);
                            if (token.errorTimeout == false)
                            {
                                // A token without an access_token leaves the result as it was,
                                // with no error set.
                                if (!String.IsNullOrEmpty(token.access_token))
                                {
                                    // Saving the tokens makes the next call take the
                                    // stored-credentials branch above.
                                    Properties.Settings.Default.userToken = token.user_code;
                                    Properties.Settings.Default.accessToken = token.access_token;
                                    Properties.Settings.Default.Save();
                                    certificates = ServicesUtils.GetCertificateListsService(token.user_code, token.access_token);
                                }
                            }
                            else
                            {
                                // Code "-1" marks a token timeout; SynchronizeCertificates checks
                                // for exactly this value.
                                certificates.error = new ErrorResponse();
                                certificates.error.code = "-1";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The sync runs this off the UI thread, so the window is looked up on the
                // dispatcher's thread.
                Application.Current.Dispatcher.Invoke(() => (Window.GetWindow(Application.Current.MainWindow) as MainWindow).RedirectErrorPage(ex));
            }

            // The list can be null after any branch above that never assigns it, so every use
            // below is guarded.
            if (certificates.certificates != null)
            {
                logger.LogInfoMessage("Found " + certificates.certificates.Count + " certificates!. Is local " + isLocal);
            }

            try
            {
                if (certificates.certificates != null)
                {
                    foreach (var cert in certificates.certificates)
                    {
                        // Each entry without PEM data is logged before the bulk removal below, so
                        // the log names every dropped certificate.
                        if (String.IsNullOrEmpty(cert.pem))
                        {
                            logger.LogWarningMessage("PEM of certificate " + cert.cnSubject + " is no correct. Is null or empty");
                        }
                    }
                    // Null and empty PEMs are both removed, since an empty one throws on every
                    // thumbprint read.
                    certificates.certificates.RemoveAll(x => String.IsNullOrEmpty(x.pem));
                }
            }
            catch (Exception ex)
            {
                logger.LogInfoMessage("Error verifying certificate pem: ");
                logger.LogException(ex);
            }

            return certificates;
        }

        /// <summary>
        /// Loads the local list first and the remote list second, then removes from the provider
        /// each certificate that Certificate.ListCompare yields for the two. The remote result is
        /// returned, so callers get the service list or its error. If either list is null, nothing
        /// is removed; only the timeout case is logged.
        /// </summary>
        public static Certificates SynchronizeCertificates()
        {
            Certificates certificates = new Certificates();

            try
            {
                logger.LogInfoMessage("Called SynchronizeCertificates");
                Certificates certificatesOutService = GetCertificateLists(true);
                List<Certificate> _CertificateLocal = certificatesOutService.certificates;
                certificates = GetCertificateLists(false);
                List<Certificate> _CertificateService = certificates.certificates;

                if (_CertificateLocal != null && _CertificateService != null)
                {
                    logger.LogInfoMessage("Comparing certificates");
                    foreach (var cert in Certificate.ListCompare(_CertificateLocal, _CertificateService))
                    {
                        // One failed removal does not stop the others.
                        try
                        {
                            ProviderUtils.RemoveCertificate(cert);
                        }
                        catch (Exception ex)
                        {
                            logger.LogError("SynchronizeCertificates error: " + ex);
                        }
                    }
                }
                else
                {
                    if (certificates.error != null && certificates.error.code.Equals("-1"))
                        logger.LogInfoMessage("Response requestToken -1 --> Timeout");
                }
            }
            catch { }

            return certificates;
        }

        /// <summary>
        /// One-time auto-activation that runs only while App.activateCertificates is true and then
        /// clears the flag, so later calls change nothing. Certificates are activated only when
        /// their count does not exceed the numDefaultActiveCert setting and that setting is above
        /// zero; then all of them are visited. For example, setting 5 with 3 certificates activates
        /// all 3; setting 2 with 3 activates none; setting 0 activates none.
        /// </summary>
        public static Certificates ActiveDefaultCertificates(Certificates certificates)
        {
            logger.LogInfoMessage("-- Auto-active certificates method ---");
            App mApp = (App)App.Current;
            var certificateCount = certificates.certificates.Count;
            var numDefaultActiveCert = Properties.Settings.Default.numDefaultActiveCert;

            if (mApp.activateCertificates == true)
            {
                if (certificateCount > numDefaultActiveCert)
                {
                    logger.LogInfoMessage("The number of certificates (" + certificateCount + ") is greater than the activation setting (" + numDefaultActiveCert + ") at application startup.");
                }
                else
                {
                    if (numDefaultActiveCert > 0)
                    {
                        // The loop bound is lowered to the certificate count, which the branch
                        // above guarantees is not larger than the setting, so indexing stays in
                        // range.
                        numDefaultActiveCert = certificateCount;

                        for (int i = 0; i < numDefaultActiveCert; i++)
                        {
                            Certificate cert = certificates.certificates[i];
                            logger.LogInfoMessage("Activating certificate: " + cert.cnSubject);

                            // Certificates already active or delegated are skipped. saveCode is
                            // false, so the activates setting is not updated by these imports.
                            if (!Convert.ToBoolean(cert.isActived) && cert.delegated == false)
                            {
                                ImportCertificate(cert.code, false, certificates);
                            }
                        }
                    }
                }

                mApp.activateCertificates = false;
            }

            return certificates;
        }

        /// <summary>
        /// Removes from the provider every certificate in the local JSON cache. Each failure is
        /// logged and the loop continues, and a failed load is logged without throwing.
        /// </summary>
        public static void RemoveCertificates()
        {
            logger.LogInfoMessage("Process remove certificates called");
            try
            {
                Certificates certificatesOutService = GetCertificateLists(true);
                List<Certificate> _CertificateLocal = certificatesOutService.certificates;
                if (_CertificateLocal != null)
                {
                    foreach (var cert in _CertificateLocal)
                    {
                        try
                        {
                            ProviderUtils.RemoveCertificate(cert);
                        }
                        catch (Exception ex)
                        {
                            logger.LogError("RemoveCertificates error: " + ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError("RemoveCertificates error: " + ex);
            }
        }


        /// <summary>
        /// Returns every value that follows "delimiter=" and ends at the next comma, or at the end
        /// of the string. It recurses on the remainder after each comma. For "CN=Ann, O=X, CN=Bob"
        /// with delimiter "CN", the first pass takes "Ann" (start 3, comma at 6). The remainder ",
        /// O=X, CN=Bob" has no comma after "CN=", so "Bob" runs to the end. The delimiter is found
        /// by plain substring search.
        /// </summary>
        public static List<String> Parse(String data, String delimiter)
        {
            if (data == null) { return null; }
            if (!delimiter.EndsWith("=")) { delimiter = delimiter + "="; }
            if (!data.Contains(delimiter)) { return null; }
            List<String> matchList = new List<String>();
            int delimiterIndex = data.IndexOf(delimiter) + delimiter.Length;
            // IndexOf returns -1 when no comma follows, so a negative length means the value runs
            // to the end of the string.
            int dataIndex = data.IndexOf(',', delimiterIndex) - delimiterIndex;
            // A value that is immediately followed by a comma yields null, which also ends the
            // list collected by a caller one recursion level up.
            if (dataIndex == 0) { return null; }
            if (dataIndex > 0)
            {
                matchList.Add(data.Substring(delimiterIndex, dataIndex));
                // The remainder starts at the comma, so the same match cannot be found again.
                List<String> recursion = Parse(data.Substring(delimiterIndex + dataIndex), delimiter);
                if (recursion != null)
                {
                    matchList.AddRange(recursion);
                }
            }
            else
            {
                matchList.Add(data.Substring(delimiterIndex));
            }
            return matchList;
        }


        /// <summary>
        /// Toggles a certificate by code. If the provider does not have it, the certificate is
        /// imported and, when saveCode is set, its code is appended to activates. If the provider
        /// has it and saveCode is set, it is removed and its code dropped; without saveCode nothing
        /// happens and true is returned. An unknown code only has its entry dropped from activates.
        /// Import failures and exceptions return false.
        /// </summary>
        public static Boolean ImportCertificate(string code, Boolean saveCode, Certificates _certificates)
        {

            try
            {

                Certificate cert = _certificates.certificates.Find(c => c.code.Equals(code));
                if (cert != null)
                {

                    if (!ProviderUtils.isCertificateActivated(cert.thumbprint))
                    {
                        logger.LogInfoMessage("Activating certificate: " + cert.cnSubject + " | " + cert.cnIssuer);

                        try
                        {
                            string pathCer = Environment.ExpandEnvironmentVariables(@"%AppData%\Viafirma\fortress\");
                            logger.LogInfoMessage("Creating path: " + pathCer);
                            FileUtils.CreatePathIfNoExist(pathCer);
                            logger.LogInfoMessage("Path OK!");
                            // The pem field is decoded as plain Base64, so it must hold the
                            // encoded certificate bytes without PEM header lines; otherwise
                            // FromBase64String throws and the method returns false.
                            byte[] byteCert = Convert.FromBase64String(cert.pem);
                            File.WriteAllBytes(pathCer + cert.code + ".cer", byteCert);
                            logger.LogInfoMessage("cer created in: " + pathCer + cert.code + ".cer");
                            // The import reads the temporary file, which is why it is written
                            // before and deleted after this call.
                            bool imported = ProviderUtils.ImportCertificate(pathCer + cert.code + ".cer", cert.code, cert.description);
                            if (!imported)
                            {
                                logger.LogInfoMessage("Unable to import the certificate");
                            }
                            // Only an imported certificate is kept in the activates setting.
                            if (saveCode && imported)
                            {
                                // Entries are stored as "code," so the setting stays a
                                // comma-terminated list that DeleteCerCode can split.
                                Properties.Settings.Default.activates = Properties.Settings.Default.activates + cert.code + ",";
                                Properties.Settings.Default.Save();
                            }
                            System.IO.File.Delete(pathCer + cert.code + ".cer");
                            logger.LogInfoMessage("cer deteted from: " + pathCer + cert.code + ".cer");
                            if (!imported)
                            {
                                return false;
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.LogError("ActionCertificate error: " + ex.StackTrace);
                            return false;
                        }

                    }
                    else
                    {
                        try
                        {
                            if (saveCode)
                            {
                                logger.LogInfoMessage("Deleting certificate: " + cert.cnSubject + " | " + cert.cnIssuer);
                                ProviderUtils.RemoveCertificate(cert);
                                DeleteCerCode(cert.code);
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.LogError("Error en el evento de desactivar el certificado: " + ex.StackTrace);
                            return false;
                        }
                    }
                }
                else
                {
                    DeleteCerCode(code);
                }
            }
            catch (Exception ex)
            {
                logger.LogError("Error en el evento de desactivar el certificado: " + ex.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Splitting the comma-terminated list leaves an empty trailing item, which the length
        /// check drops. Every kept entry gets its comma back, so the format is preserved and all
        /// copies of the code are removed.
        /// </summary>
        private static void DeleteCerCode(string code)
        {
            string activates = Properties.Settings.Default.activates;
            // Only whole entries equal to the code are removed, so removing "1" from "11,1," leaves
            // "11,".
            activates = String.Concat(activates.Split(',').Where(c => c.Length > 0 && c != code).Select(c => c + ","));
            Properties.Settings.Default.activates = activates;
            Properties.Settings.Default.Save();
            logger.LogInfoMessage("Delete active certificate in setting file");
        }
    }
}
