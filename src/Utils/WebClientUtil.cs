using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using FortressDesktop.Properties;

namespace FortressDesktop.Utils
{
    /// <summary>
    /// What the backend is told about this machine, and the system proxy the REST calls go
    /// through.
    /// </summary>
    public class WebClientUtil
    {
        private static ILogger logger = new Logger(typeof(WebClientUtil));

        /// <summary>
        /// This machine's first IPv4 address, or an empty string when it has none.
        /// </summary>
        public static string GetCurrentLocalIP()
        {
            try
            {
                IPAddress address = Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                if (address != null)
                {
                    return address.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
            logger.LogWarningMessage("No local IPv4 address found");
            return string.Empty;
        }

        /// <summary>
        /// The id that Windows gives this machine at installation, or the machine name when it
        /// cannot be read.
        /// </summary>
        public static string GetMachineID()
        {
            string machineID = PageUtils.HKLM_GetString(@"SOFTWARE\Microsoft\Cryptography", "MachineGuid");
            if (string.IsNullOrEmpty(machineID))
            {
                machineID = Environment.MachineName;
            }
            return machineID;
        }

        /// <summary>
        /// Asks the system proxy for urlTestProxy. A proxy is detected when the answer is another
        /// host than urlTestProxyHost; its host and port are then saved with the flag.
        /// </summary>
        public static void CheckProxy()
        {
            try
            {
                Uri proxy = WebRequest.GetSystemWebProxy().GetProxy(new Uri(Settings.Default.urlTestProxy));
                bool proxyDetected = proxy != null && !proxy.Host.Equals(Settings.Default.urlTestProxyHost, StringComparison.OrdinalIgnoreCase);
                Settings.Default.ProxyDetected = proxyDetected;
                if (proxyDetected)
                {
                    Settings.Default.ProxyHost = proxy.Host;
                    Settings.Default.ProxyPort = proxy.Port;
                    logger.LogInfoMessage("Proxy detected: " + proxy.Host + ":" + proxy.Port);
                }
                Settings.Default.Save();
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
        }
    }
}
