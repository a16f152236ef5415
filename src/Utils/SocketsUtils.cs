using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;
using FortressDesktop.Models;
using FortressDesktop.Properties;

namespace FortressDesktop.Utils
{
    /// <summary>
    /// Channel through which local programs ask for key data and signatures. A request is one line
    /// of fields split by '|' and gets one line back:
    /// SIZE|code, KEY|code and SIGN|code|algID|dataB64|url|path; anything else gets an empty line.
    /// </summary>
    public class SocketsUtils
    {
        private static ILogger logger = new Logger(typeof(SocketsUtils));

        /// <summary>
        /// Ports tried, counting up from the configured one, to find the two that the app needs.
        /// </summary>
        private const int portTries = 100;

        private static TcpListener listener;

        /// <summary>
        /// Only one signature is asked for at a time.
        /// </summary>
        private static readonly SemaphoreSlim signSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Set by DoSignExecution when the answer of the waiting SIGN request is in signResult.
        /// </summary>
        private static readonly ManualResetEventSlim signDone = new ManualResetEventSlim(false);
        private static string signResult;

        /// <summary>
        /// The first two free ports from the configured one on: [0] for this server and [1] for
        /// the browser sockets. Empty when two are not found.
        /// </summary>
        public static List<int> GetSocketPortForUser()
        {
            List<int> ports = new List<int>();
            int port = Settings.Default.socketPort;
            for (int i = 0; i < portTries && ports.Count < 2; i++, port++)
            {
                if (IsAvailablePort(port))
                {
                    ports.Add(port);
                }
            }
            if (ports.Count < 2)
            {
                logger.LogError("No two free ports found from " + Settings.Default.socketPort);
                ports.Clear();
            }
            return ports;
        }

        public static bool IsAvailablePort(int port)
        {
            try
            {
                TcpListener probe = new TcpListener(IPAddress.Parse(Settings.Default.socketIP), port);
                probe.Start();
                probe.Stop();
                return true;
            }
            catch (Exception ex)
            {
                logger.LogInfoMessage("Port " + port + " not available: " + ex.Message);
                return false;
            }
        }

        public static int CurrectSocketPortNumber()
        {
            return Settings.Default.socketPort;
        }

        /// <summary>
        /// The new port is used from the next start.
        /// </summary>
        public static void ChangeSocketPort(int port)
        {
            Settings.Default.socketPort = port;
            Settings.Default.Save();
            logger.LogInfoMessage("Socket port changed to " + port);
        }

        public static void StartServer(int port)
        {
            listener = new TcpListener(IPAddress.Parse(Settings.Default.socketIP), port);
            listener.Start();
            logger.LogInfoMessage("Socket server started on " + Settings.Default.socketIP + ":" + port);
        }

        /// <summary>
        /// Accepts clients on a background thread and serves each one on its own thread.
        /// </summary>
        public static void StartListening()
        {
            Thread acceptThread = new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    logger.LogInfoMessage("Socket client connected");
                    new Thread(() => ServeClient(client)) { IsBackground = true }.Start();
                }
            });
            acceptThread.IsBackground = true;
            acceptThread.Start();
        }

        /// <summary>
        /// Hands the answer to the SIGN request that waits for it. "reset_semaphore" releases it
        /// with an empty answer.
        /// </summary>
        public static void DoSignExecution(string bytesB64)
        {
            logger.LogInfoMessage("Sign execution answered");
            signResult = bytesB64 == "reset_semaphore" ? string.Empty : bytesB64;
            signDone.Set();
        }

        private static void ServeClient(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true })
                {
                    string request;
                    while ((request = reader.ReadLine()) != null)
                    {
                        writer.WriteLine(HandleRequest(request));
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
            logger.LogInfoMessage("Socket client disconnected");
        }

        /// <summary>
        /// Answers one request of the TCP server or of the browser sockets.
        /// </summary>
        internal static string HandleRequest(string request)
        {
            string[] parts = request.Split('|');
            logger.LogInfoMessage("Socket request " + parts[0]);
            try
            {
                switch (parts[0])
                {
                    case "SIZE":
                        return CertificateUtils.GetCertificateSize(parts[1]);
                    case "KEY":
                        byte[] key = CertificateUtils.ExportKey(parts[1]);
                        return key == null ? string.Empty : Convert.ToBase64String(key);
                    case "SIGN":
                        return Sign(parts);
                }
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Asks the backend for the signature on the UI thread, and waits for the signature page's
        /// answer when the user has to authorise it there.
        /// </summary>
        private static string Sign(string[] parts)
        {
            signSemaphore.Wait();
            try
            {
                signResult = string.Empty;
                signDone.Reset();
                bool waitForPage = false;
                Application.Current.Dispatcher.Invoke(() => waitForPage = RequestSignature(parts));
                if (waitForPage)
                {
                    logger.LogInfoMessage("Waiting for the signature authorization");
                    signDone.Wait();
                }
                return signResult;
            }
            finally
            {
                signSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns true when the signature page has been shown and will answer through
        /// DoSignExecution; otherwise signResult already holds the answer.
        /// </summary>
        private static bool RequestSignature(string[] parts)
        {
            App app = (App)Application.Current;
            if (app.isUpgradeMandatory)
            {
                logger.LogInfoMessage("New mandatory version is available. No signature");
                return false;
            }
            app.signHashParts = parts;
            app.urlSign = parts.Length > 4 ? parts[4] : string.Empty;
            app.signAccessToken = Settings.Default.accessToken;
            string path = parts.Length > 5 ? parts[5] : string.Empty;
            SignRequestResponse response = ServicesUtils.SignRequest(parts[1], app.signAccessToken, parts[2], app.urlSign, path, parts[3]);
            if (string.IsNullOrEmpty(response.authCode))
            {
                logger.LogInfoMessage("Signature request failed");
                return false;
            }
            app.signatureCode = response.authCode;
            app.exeCode = response.exeCode;

            // A signature of this session that the user has already authorised is executed at once.
            if (!string.IsNullOrEmpty(app.authCacheCode) && ServicesUtils.SignAuthorize())
            {
                logger.LogInfoMessage("Signature authorized by auth cache");
                List<SignExecResponse> signExecResult = ServicesUtils.SignExecution();
                if (signExecResult.Count == 1)
                {
                    app.authCacheCode = signExecResult[0].authCacheCode;
                    signResult = signExecResult[0].bytesB64;
                }
                return false;
            }

            MainWindow mainWindow = (MainWindow)app.MainWindow;
            mainWindow.ShowWindow();
            mainWindow.FrameContentPage.Navigate(new Uri("Pages/AuthSignature.xaml", UriKind.Relative));
            return true;
        }
    }
}
