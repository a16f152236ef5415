/*
 * Static helpers for a desktop client: error and log emails, operating-system and version details,
 * single-instance checks, upgrade download and logout. ComposeHTMLLog and ComposeHTMLError build
 * HTML bodies that SendEmail sends over SMTP using values from Settings.Default; both call
 * FriendlyName, which reads the registry through HKLM_GetString. CheckUpgrade fetches the
 * latest-version record and stores the installer name in the static fileName and the download URL
 * on the running App. DownloadUpgrade reads both of these, so it calls CheckUpgrade first.
 * isNewUser and Logout clear stored credentials and certificates, and the process helpers compare
 * processes by session, executable path or WMI owner.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using FortressDesktop.Models;
using FortressDesktop.Properties;
using Newtonsoft.Json;
using Logger = FortressDesktop.Utils.Logger;

namespace FortressDesktop.Utils
{
    public class PageUtils
    {
        #region Static Fields

        private static ILogger logger = new Logger(typeof(PageUtils));
        /// <summary>
        /// One shared instance is used, so calls in quick succession continue a single sequence
        /// instead of each creating a new generator seeded from the clock.
        /// </summary>
        static Random random = new Random();

        #endregion

        #region Properties

        /// <summary>
        /// Written by CheckUpgrade from the appFileName setting and read by DownloadUpgrade to
        /// build both the download URL and the local path, so it is empty until CheckUpgrade has
        /// run.
        /// </summary>
        private static string fileName { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Each character is drawn independently from the 36 uppercase letters and digits, so
        /// length 8 gives something like "K3Q0ZB7A". Length 0 gives an empty string, and a negative
        /// length makes Enumerable.Repeat throw.
        /// </summary>
        public static string RandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            return new string(Enumerable.Repeat(chars, length)
                .Select(s => s[random.Next(s.Length)]).ToArray());
        }

        public static void SendEmail(string body, string filename)
        {
            MailMessage mailObj = new MailMessage();
            // The setting is a comma-separated list, and each piece becomes its own To address.
            // Every piece must parse as an address, because MailAddress throws on an empty or
            // malformed piece before anything is sent.
            var emailsToError = Settings.Default.emailToError.Split(',').ToList();
            foreach (var emailToError in emailsToError)
            {
                mailObj.To.Add(new MailAddress(emailToError));
            }
            mailObj.From = new MailAddress(Settings.Default.emailFrom);
            mailObj.Subject = Resources.TitleApp + " " + Settings.Default.emailSubjectError;
            // When a log file is attached, this replaces the configured error subject, so the two
            // kinds of mail can be told apart.
            if (!string.IsNullOrEmpty(filename))
            {
                mailObj.Subject = Resources.TitleApp + " log attached";
            }

            if (!string.IsNullOrEmpty(Settings.Default.bbcEmailToError))
                mailObj.Bcc.Add(new MailAddress(Settings.Default.bbcEmailToError));

            mailObj.Body = body;
            // The body is expected to be the markup built by ComposeHTMLLog or ComposeHTMLError.
            mailObj.IsBodyHtml = true;
            mailObj.Priority = MailPriority.High;
            if (!string.IsNullOrEmpty(filename))
            {
                // The attachment opens the file at this path, so a missing file throws here,
                // before the try block, and no send is attempted.
                Attachment attachment = new Attachment(filename);
                mailObj.Attachments.Add(attachment);
            }

            string result = null;
            try
            {
                using (SmtpClient smtp = new SmtpClient())
                {
                    smtp.Credentials = new NetworkCredential(Settings.Default.smtpUser,
                        Settings.Default.smtpPassword);
                    smtp.Host = Settings.Default.smtpHost;
                    smtp.EnableSsl = true;
                    smtp.Send(mailObj);
                }

                result = "Correo electrónico fue enviado satisfactoriamente.";
            }
            catch (Exception ex)
            {
                // The failure goes on to the caller, which tells the user.
                result = "Error enviando correo electrónico: " + ex.Message;
                throw;
            }
            finally
            {
                // Disposing the message also releases the attached file.
                mailObj.Dispose();
                // This runs after both success and the rethrow, so the outcome text is written to
                // the console in either case.
                Console.WriteLine(result);
            }
        }

        /// <summary>
        /// Builds the mail body that goes with an attached log: logo, operating-system name,
        /// bitness, assembly version, backend URL and stored user code, with an automatic-mail
        /// footer.
        /// </summary>
        public static string ComposeHTMLLog()
        {
            string strHTML = string.Empty;
            string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string system = "x86";
            // This reports the bitness of Windows, not of this process, so a 32-bit build running
            // on 64-bit Windows shows x64.
            if (Environment.Is64BitOperatingSystem)
            {
                system = "x64";
            }

            var urlLogo = Settings.Default.UrlLogoEmailError;

            strHTML =
                "<p><img src='" + urlLogo + "' alt='" + Resources.TitleApp +
                         "'/></p>" +
                         "<h2><strong> New log file attached</strong></h2> " +
                         "<p><strong> Details </strong></p>" +
                         "<table style='width: 669px;'><tbody>" +
                         "<tr><td style='width: 114px;'><span style = 'color: #145b94;'><strong> OS </strong></span></td>" +
                         "<td>" + FriendlyName() + "</td></tr>" +
                         "<tr><td style='width: 114px;'><span style='color: #145b94;'><strong>System</strong></span></td><td style ='width: 543px;'>" + system + "</td></tr>" +
                         "<tr><td style='width: 114px;'><span style = 'color: #145b94;'><strong> App Version </strong></span></td><td>" + version + "</td></tr> " +
                         "<tr><td style='width: 114px;'><span style = 'color: #145b94;'><strong> Url backend </strong></span></td><td>" + FileUtils.GetUrlFortress()+ "</td></tr>" +
                         "<tr><td style='width: 114px;'><span style = 'color: #145b94;'><strong> User </strong></span></td><td>" + Settings.Default.userCode + "</td></tr>" +
                         "</tbody></table><p> &nbsp;</p>" +
                         "<table border = '0' width = '100%' cellspacing = '0' cellpadding = '6'>" +
                         "<tbody><tr><td class='alt2'><p>*** This is an automatically generated email by " + Resources.TitleApp + ", please do not reply ***</p></td>" +
                         "</tr></tbody></table>";
            return strHTML;
        }

        /// <summary>
        /// Builds the same details table as ComposeHTMLLog, adding a heading and the error text as
        /// its own paragraph. The error string is placed into the markup exactly as given.
        /// </summary>
        public static string ComposeHTMLError(string error)
        {
            string strHTML = string.Empty;
            string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string system = "x86";
            if (Environment.Is64BitOperatingSystem)
            {
                system = "x64";
            }

            var urlLogo = Settings.Default.UrlLogoEmailError;
            strHTML =
                "<p><img src='" + urlLogo + "' alt='" + Resources.TitleApp +
                         "'/></p>" +
                         "<h2><strong> New error for " + Resources.TitleApp + " </strong></h2>" +
                         "<p><strong> Error Message </strong></p><p>"+error+"</p> " +
                         "<p><strong> Details </strong></p>" +
                         "<table style='width: 669px;'><tbody>" +
                         "<tr><td style='width: 114px;'><span style = 'color: #145b94;'><strong> OS </strong></span></td>" +
                         "<td>" + FriendlyName() + "</td></tr>" +
                         "<tr><td style='width: 114px;'><span style='color: #145b94;'><strong>System</strong></span></td><td style ='width: 543px;'>" + system + "</td></tr>" +
                         "<tr><td style='width: 114px;'><span style = 'color: #145b94;'><strong> App Version </strong></span></td><td>" + version + "</td></tr> " +
                         "<tr><td style='width: 114px;'><span style = 'color: #145b94;'><strong> Url backend </strong></span></td><td>" + FileUtils.GetUrlFortress() + "</td></tr>" +
                         "<tr><td style='width: 114px;'><span style = 'color: #145b94;'><strong> User </strong></span></td><td>" + Settings.Default.userCode + "</td></tr>" +
                         "</tbody></table><p> &nbsp;</p>" +
                         "<table border = '0' width = '100%' cellspacing = '0' cellpadding = '6'>" +
                         "<tbody><tr><td class='alt2'><p>*** This is an automatically generated email by " + Resources.TitleApp + ", please do not reply ***</p></td>" +
                         "</tr></tbody></table>";
            return strHTML;
        }

        /// <summary>
        /// Reads one value from HKEY_LOCAL_MACHINE. It returns an empty string when the subkey does
        /// not exist or when any exception occurs, including a value that is not a string and so
        /// fails the cast.
        /// </summary>
        public static string HKLM_GetString(string path, string key)
        {
            try
            {
                using (Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path))
                {
                    if (rk == null) return "";
                    return (string)rk.GetValue(key);
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Builds a display name such as "Microsoft Windows 7 Professional Service Pack 1".
        /// "Microsoft " is added only when ProductName does not already start with it, and the
        /// service-pack text is appended only when present. The result is empty when no product
        /// name is read.
        /// </summary>
        public static string FriendlyName()
        {
            string ProductName = HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName");
            string CSDVersion = HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CSDVersion");
            if (ProductName != "")
            {
                return (ProductName.StartsWith("Microsoft") ? "" : "Microsoft ") + ProductName +
                       (CSDVersion != "" ? " " + CSDVersion : "");
            }

            return "";
        }

        public static bool CheckProcessRunning()
        {
            Process[] localByName = Process.GetProcesses();
            int currentSessionID = Process.GetCurrentProcess().SessionId;
            string current = Process.GetCurrentProcess().ProcessName;
            foreach (var procesUser in localByName.Where(p => p.SessionId == currentSessionID).ToArray())
            {
                Trace.WriteLine(procesUser.ProcessName);
            }

            return false;
        }

        /// <summary>
        /// Looks for another process in the same session that was started from the same executable
        /// file as this assembly. It returns the first such process, or null when there is none.
        /// </summary>
        public static Process RunningInstance()
        {
            Process current = Process.GetCurrentProcess();
            // Only processes of the same name, whose modules this process can read, are compared.
            Process[] localByName = Process.GetProcessesByName(current.ProcessName);
            int currentSessionID = Process.GetCurrentProcess().SessionId;

            // Processes of the same name in other sessions are excluded, so other logged-on users
            // running the client do not count. The current process is excluded by Id.
            foreach (Process process in localByName.Where(p => p.SessionId == currentSessionID).ToArray())
            {
                if (process.Id != current.Id)
                {
                    string executingFile = Assembly.GetExecutingAssembly().Location;


                    // The assembly location is normalised to backslashes before being compared
                    // with the other process's module path. The comparison is ordinal and
                    // case-sensitive.
                    if (executingFile.Replace("/", @"\") ==
                        process.MainModule.FileName)
                    {
                        return process;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// When the given code differs from the stored userCode, certificates in the store and on
        /// disk are removed and the activations setting is cleared. The stored userCode itself is
        /// not changed here. Any exception is logged and not thrown.
        /// </summary>
        public static void isNewUser(string userCode)
        {
            try
            {
                logger.LogInfoMessage("Checking if is a new user");
                if (!Settings.Default.userCode.Equals(userCode))
                {
                    logger.LogInfoMessage("User is new one!");
                    CertificateUtils.RemoveCertificates();
                    FileUtils.DeleteCertificatesFile();
                    Settings.Default.activates = string.Empty;
                    Settings.Default.Save();
                }
            }
            catch (Exception e)
            {
                logger.LogError("Error comparing users logged: " + e.Message);
            }
        }

        /// <summary>
        /// Returns -1 when upgrades are disabled, 0 when the published version is not newer, 1 when
        /// a newer version is mandatory and 2 when it is optional. Network, JSON and
        /// version-parsing failures reach the caller through the returned task.
        /// </summary>
        public static async Task<int> CheckUpgrade()
        {
            if (Settings.Default.isUpgradeAllow)
            {
                string result;
                // The no-cache header asks intermediaries not to answer with a stored copy of the
                // version record.
                using (HttpClient httpClient = new HttpClient
                {
                    DefaultRequestHeaders =
                    {
                        {"Cache-Control", "no-cache"}
                    }
                })
                {
                    result = await httpClient.GetStringAsync(new Uri(Settings.Default.urlLastestVersion));
                }


                FortressDesktop.Models.Version lastVersion = new Models.Version();
                lastVersion = JsonConvert.DeserializeObject<Models.Version>(result);
                fileName = Settings.Default.appFileName;
                var isMandatory = lastVersion.mandatory;
                (System.Windows.Application.Current as App).urlDownload = lastVersion.urlDownload;
                System.Version currentVer = new System.Version(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion);
                logger.LogInfoMessage("Update system: app version is " + currentVer?.ToString() + " and current version is " + lastVersion.version);
                // System.Version compares numerically component by component, so "1.2.10" is newer
                // than "1.2.9", which a plain string comparison would get wrong.
                if (new System.Version(lastVersion.version) > currentVer)
                {
                    //update is mandatory
                    if(isMandatory)
                        return 1;
                    return 2;
                }
                else
                    return 0;

            }

            return -1;
        }

        /// <summary>
        /// Uses the file's ProductVersion, the same source as CheckUpgrade, which can differ from
        /// the assembly version shown in the email bodies.
        /// </summary>
        public static string GetCurrentVersion()
        {
            System.Version currentVer = new System.Version(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion);
            return currentVer.ToString();
        }

        public static async Task DownloadUpgrade()
        {
            try
            {
                var upgradeAvailable = await CheckUpgrade();
                // 1 and 2 offer an upgrade; 0 is none and -1 means upgrades are off.
                if (upgradeAvailable > 0)
                {
                    // This and fileName were set by the CheckUpgrade call above.
                    var urlDownload = (System.Windows.Application.Current as App).urlDownload;
                    WebClient client = new WebClient();
                    String stringWebResource = urlDownload + fileName;
                    logger.LogInfoMessage("Downloading File " + fileName + " from " + stringWebResource);
                    Console.WriteLine("Downloading File \"{0}\" from \"{1}\" .......\n\n", fileName, stringWebResource);
                    // Downloads the resource with the specified URI to a local file.
                    string downloads = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    using (WebClient webClient = new WebClient {Credentials = CredentialCache.DefaultNetworkCredentials})
                    {
                        // The installer is saved in the user's profile folder under its published
                        // file name, replacing any file already there with that name.
                        await webClient.DownloadFileTaskAsync(new Uri(stringWebResource), downloads + "\\" + fileName);
                    }
                    Console.WriteLine("Successfully Downloaded File \"{0}\" from \"{1}\"", fileName, stringWebResource);
                    Console.WriteLine("\nDownloaded file saved in the following file system folder:\n\t" +
                                      System.Windows.Forms.Application.StartupPath);
                    // The installer is started with the download folder as its working directory,
                    // and then this process exits so the upgrade can replace its files.
                    Process.Start(new ProcessStartInfo(fileName) { WorkingDirectory = downloads });
                    logger.LogInfoMessage("Updating application, closing...");
                    Environment.Exit(-1);
                    Process.GetCurrentProcess().Kill();
                }
            }
            catch (Exception e)
            {
                // Failures from the check, the download or the process start are only logged, and
                // the application keeps running.
                logger.LogError("Error updating: " + e);
            }
        }

        /// <summary>
        /// Produces one block per stack frame that has a source line number. Frames without symbol
        /// information are skipped. Each block repeats the exception message and full ToString
        /// text, so three such frames give three blocks joined by "  --&gt;  ". The result is empty
        /// when no frame has line information.
        /// </summary>
        public static string GetAllFootprints(Exception x)
        {
            var st = new StackTrace(x, true);
            var frames = st.GetFrames();
            var traceString = new StringBuilder();

            foreach (var frame in frames)
            {
                if (frame.GetFileLineNumber() < 1)
                    continue;

                traceString.Append("******  EXCEPTION  *******" + frame.GetFileName());
                traceString.Append(", File: " + frame.GetFileName());
                traceString.Append(", Method:" + frame.GetMethod().Name);
                traceString.Append(", LineNumber: " + frame.GetFileLineNumber().ToString());
                traceString.Append(", Message: " + x.Message);
                traceString.Append(", ToSring: " + x.ToString());
                traceString.Append("  -->  ");
            }

            return traceString.ToString();
        }

        /// <summary>
        /// The server-side cache is cleared first because that call needs the userCode that is
        /// erased below. Certificates are removed next, then tokens, the user code and the
        /// logged-in flag are cleared and saved, and the in-memory authorization code is reset
        /// last.
        /// </summary>
        public static void Logout(bool removeAuthCache)
        {
            logger.LogInfoMessage("User logout process activated");
            if (removeAuthCache)
            {
                ServicesUtils.UserRemoveAuthCache(Settings.Default.userCode);
            }

            ProviderUtils.RemoveAllCertificate();
            Settings.Default.userToken = string.Empty;
            Settings.Default.accessToken = string.Empty;
            Settings.Default.userCode = string.Empty;
            Settings.Default.userLogged = false;
            Settings.Default.Save();
            logger.LogInfoMessage("User login settings deleted");
            ((App)Application.Current).authorizationCode = string.Empty;
            logger.LogInfoMessage("User authorizationCode reset");
        }

        /// <summary>
        /// Walks the processes that share this process's name and returns true as soon as two
        /// neighbours in the list have the same owner. For owners A, B, B it returns true at the
        /// third process. For A, B, A it returns false, because only adjacent entries are compared.
        /// A single process also gives false.
        /// </summary>
        public static bool IsProcessRunningSameSession()
        {
            List<Process> processes = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).ToList();
            string owner = string.Empty;
            foreach (Process process in processes)
            {
                string processOwner = GetProcessOwner(process.Id);
                if (processOwner == owner)
                {
                    return true;
                }
                else
                {
                    owner = processOwner;
                }
            }

            return false;
        }

        /// <summary>
        /// Writes every process to the console as right-aligned columns of 20, 10, 20 and 20
        /// characters, making one WMI query per process. It then blocks until a key is pressed.
        /// </summary>
        public static void GetProcessInfo()
        {
            Process[] processes = Process.GetProcesses();
            foreach (Process process in processes)
            {
                string processName = process.ProcessName;
                int id = process.Id;
                string windowTitle = process.MainWindowTitle ?? "N/A";
                string owner = GetProcessOwner(id);

                Console.Out.WriteLine(string.Format("{0,20}|{1,10}|{2,20}|{3,20}"
                    , processName, id, owner, windowTitle));
            }

            Console.ReadKey();
        }

        // Obtains the owner of a given process by id
        private static string GetProcessOwner(int processId)
        {
            // A WMI query on Win32_Process for the single process with this id.
            string query = "Select * From Win32_Process Where ProcessID = " + processId;
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            using (ManagementObjectCollection moc = searcher.Get())
            {
                foreach (ManagementObject mo in moc)
                {
                    // GetOwner returns its results through out parameters. InvokeMethod copies
                    // them back into this array, so its one slot receives the user name.
                    string[] args = new string[] { string.Empty };
                    // A return value of 0 means success. Any other code, or no matching process,
                    // falls through to "N/A".
                    if (Convert.ToInt32(mo.InvokeMethod("GetOwner", args)) == 0)
                    {
                        return args[0];
                    }
                }
            }

            return "N/A";
        }

        #endregion
    }
}
