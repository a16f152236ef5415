/*
 * Keeps the certificate list in a certificates.json cache under the folder named by the
 * pathJsonFolder setting: saving raw JSON text, loading it into Certificate objects, deleting it
 * and checking that it exists. Environment variables in the path are expanded at each use. It also
 * creates missing folders and returns the configured service URLs only when they parse as absolute
 * http or https addresses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using FortressDesktop.Models;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Linq;

namespace FortressDesktop.Utils
{
    public class FileUtils
    {
        /// <summary>
        /// Static initializers read the setting once, when the type is first used; later changes to
        /// pathJsonFolder are not seen.
        /// </summary>
        private static string pathJsonFolder = Properties.Settings.Default.pathJsonFolder;
        private static string pathJsonFile = Properties.Settings.Default.pathJsonFolder + @"\certificates.json";
        private static ILogger logger = new Logger(typeof(FileUtils));

        public static void SaveCertificates(string json)
        {
            CreatePathIfNoExist(Environment.ExpandEnvironmentVariables(pathJsonFolder));
            File.WriteAllText(Environment.ExpandEnvironmentVariables(pathJsonFile), json);
            logger.LogInfoMessage("Saving certificates info in local json OK");
        }

        public static List<Certificate> LoadCertificatesFromJson()
        {
            // Throws when the file is missing or holds invalid JSON; GetCertificateLists catches
            // and logs this.
            return JsonConvert.DeserializeObject<List<Certificate>>(File.ReadAllText(Environment.ExpandEnvironmentVariables(pathJsonFile)));
        }

        public static void DeleteCertificatesFile()
        {            
            if (File.Exists(Environment.ExpandEnvironmentVariables(pathJsonFile)))
            {
                File.Delete(Environment.ExpandEnvironmentVariables(pathJsonFile));
            }
            // Logged whether or not a file was there to delete.
            logger.LogInfoMessage("Certificates json file deleted");
        }

        public static void CreatePathIfNoExist(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        public static string GetUrlFortress()
        {

            // Returns null instead of an invalid value, so callers must check for null.
            if (ValidateURL(Properties.Settings.Default.urlFortress))
            {
                return Properties.Settings.Default.urlFortress;
            }
            return null;
        }


        public static string GetUrlFortressAlt()
        {

            if (ValidateURL(Properties.Settings.Default.urlFortressAlt))
            {
                return Properties.Settings.Default.urlFortressAlt;
            }
            return null;
        }


        public static bool ValidateURL(string url)
        {
            if (!(Uri.TryCreate(url, UriKind.Absolute, out Uri uriResult) && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reports whether the cache file exists and logs the expanded path it checked.
        /// </summary>
        public static bool ExitJson()
        {
            string pathJsonFileExpanded = Environment.ExpandEnvironmentVariables(pathJsonFile);
            bool exitJson = File.Exists(pathJsonFileExpanded);
            logger.LogInfoMessage("Certificates json path: " + pathJsonFileExpanded);
            return exitJson;
        }

    }
}
