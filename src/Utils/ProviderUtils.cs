/*
 * Imports certificates by running a bundled command-line executable under Resources\exec, and
 * removes or looks up certificates in the current user's personal (My) store by thumbprint.
 * ImportCertificate builds a quoted argument string with QuoteArgument, starts the process with
 * redirected output, and scans the output for a success line. RemoveAllCertificate deletes every
 * store entry that matches the certificate list read through FileUtils, while RemoveCertificate
 * and isCertificateActivated work on a single thumbprint. Store and process failures are logged
 * and turned into false, except in RemoveCertificate, which lets them reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows;
using FortressDesktop.Models;

namespace FortressDesktop.Utils
{
    public class ProviderUtils
    {
        private static ILogger logger = new Logger(typeof(ProviderUtils));

        public static bool ImportCertificate(string path, string certificateCode, string certificateDescription)
        {
            logger.LogInfoMessage("-------  Inicio Function ImportCertificate -------");
            string processName = "FortressCLI.exe";
            logger.LogInfoMessage("Establecemos el proceso: " + processName);
            // Each value is quoted separately so that paths or descriptions with spaces, quotes or
            // trailing backslashes reach the executable as exactly three arguments after the
            // -certificateCSP switch.
            string arguments = string.Concat("-certificateCSP ", QuoteArgument(path), " ", QuoteArgument(certificateCode), " ", QuoteArgument(certificateDescription));

            Process proc = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = @"Resources\exec\" + processName,
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                }
            };
            logger.LogInfoMessage("Proceso establecido: Resources\\exec\\" + processName + " con argumentos" + "  " + arguments);
            try
            {
                logger.LogInfoMessage("Iniciamos proceso");

                proc.Start();

                // Reads stdout line by line until the stream closes. Success is only the exact
                // line "Certificate imported OK"; any other text, including an empty output, falls
                // through to return false.
                while (!proc.StandardOutput.EndOfStream)
                {
                    logger.LogInfoMessage("Leyendo certificado " + path + " " + certificateCode);
                    string line = proc.StandardOutput.ReadLine();
                    logger.LogInfoMessage("Valor de line " + line);
                    if (line.Equals("Certificate imported OK"))
                    {
                        logger.LogInfoMessage("Certificado importado correctamente!");
                        logger.LogInfoMessage("------- Fin true Function ImportCertificate -------");
                        // Returns as soon as the success line is read, without waiting for the
                        // process to exit; the finally block still disposes the process handle.
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogError("Error en la función de ImportCertificate: " + e.StackTrace);
            }
            finally
            {
                // Releases the process handle and the redirected output on every return.
                proc.Dispose();
            }
            logger.LogInfoMessage("------- Fin false Function ImportCertificate -------");
            return false;
        }

        /// <summary>
        /// Quotes one argument by the Windows command-line convention: backslashes count literally
        /// unless they precede a quote. Before a quote, n backslashes become 2n+1 followed by the
        /// quote; at the end, n backslashes become 2n before the closing quote. For example, a\"b
        /// becomes "a\\\"b" and C:\dir\ becomes "C:\dir\\". Null is quoted as an empty argument.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    // Backslashes are only counted here, because how many to write depends on
                    // whether a quote or the end of the string follows.
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                    backslashes = 0;
                    sb.Append('"');
                    continue;
                }
                sb.Append('\\', backslashes);
                backslashes = 0;
                sb.Append(ch);
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Only the first store match per thumbprint is removed. A missing certificate list file is
        /// treated as nothing to remove and is ignored without logging.
        /// </summary>
        public static void RemoveAllCertificate()
        {
            try
            {
                List<Certificate> listCertificate = FileUtils.LoadCertificatesFromJson();
                X509Store storeMy = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                storeMy.Open(OpenFlags.ReadWrite | OpenFlags.IncludeArchived);
                foreach (Certificate cert in listCertificate)
                {
                    // With validOnly false, expired or untrusted certificates still match, so they
                    // are removed too.
                    X509Certificate2Collection certs = storeMy.Certificates.Find(X509FindType.FindByThumbprint, cert.thumbprint, false);
                    if (certs.Count > 0)
                    {
                        storeMy.Remove(certs[0]);
                    }
                }
                storeMy.Close();
            }
            catch (System.IO.FileNotFoundException)
            {
            }
            catch (Exception ex)
            {
                logger.LogError("Error en el proceso de desactivación automática de certificados: " + ex.Message);
            }
        }

        /// <summary>
        /// Has no try/catch, so store errors propagate to the caller.
        /// </summary>
        public static void RemoveCertificate(Certificate cer)
        {
            logger.LogInfoMessage("Accessing X509Store to delete " + cer.code);
            X509Store storeMy = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            storeMy.Open(OpenFlags.ReadWrite | OpenFlags.IncludeArchived);
            X509Certificate2Collection certs = storeMy.Certificates.Find(X509FindType.FindByThumbprint, cer.thumbprint, false);
            if (certs.Count > 0)
            {
                logger.LogInfoMessage("Cert deleted!");
                storeMy.Remove(certs[0]);
            }
            storeMy.Close();
        }

        /// <summary>
        /// Returns true when at least one certificate in the current user's My store has this
        /// thumbprint, including invalid ones because validOnly is false; any exception is logged
        /// and gives false.
        /// </summary>
        public static bool isCertificateActivated(string thumbprint)
        {
            try
            {
                logger.LogInfoMessage("Checking thumbprint " + thumbprint + " in X509Store");
                X509Store storeMy = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                storeMy.Open(OpenFlags.ReadWrite | OpenFlags.IncludeArchived);
                X509Certificate2Collection certs = storeMy.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
                if (certs.Count > 0)
                {
                    logger.LogInfoMessage("Certificate exits in X509Store");
                    storeMy.Close();
                    return true;
                }
                else
                {
                    logger.LogInfoMessage("Certificate does not exits in X509Store");
                }
                storeMy.Close();
            }
            catch(Exception ex)
            {
                logger.LogException(ex);
            }
            return false;
        }
    }
}
