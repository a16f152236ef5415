using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using FortressDesktop.Models;
using FortressDesktop.Properties;
using Xunit;

// The tests share the settings, the certificate cache and the certificate store.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FortressDesktop.Tests
{
    /// <summary>
    /// Points %AppData% at a temporary folder and puts the certificate tool stand-in where
    /// ProviderUtils starts it, once for all tests.
    /// </summary>
    internal static class TestEnvironment
    {
        /// <summary>
        /// Self-signed RSA 512 certificate "CN=Fixture, C=ES", DER in Base64.
        /// </summary>
        public const string FixturePem = "MIIBlzCCAUGgAwIBAgIUainCcg1ZtcqDwKm2LJ9mlYrI9wMwDQYJKoZIhvcNAQELBQAwHzEQMA4GA1UEAwwHRml4dHVyZTELMAkGA1UEBhMCRVMwIBcNMjYxMjEzMTYxMDMzWhgPMjEyNjExMTkxNjEwMzNaMB8xEDAOBgNVBAMMB0ZpeHR1cmUxCzAJBgNVBAYTAkVTMFwwDQYJKoZIhvcNAQEBBQADSwAwSAJBAMIvdaLvT2dSvz1baShpAoIRC/spQAsM/Ham2e7ePkNG/+wv4kcBYq4XPQ9klY4tqWNX9tPV36crGZiP4vI4Wc8CAwEAAaNTMFEwHQYDVR0OBBYEFP36rDfe9XkyUbolMBzdmA87Aeb/MB8GA1UdIwQYMBaAFP36rDfe9XkyUbolMBzdmA87Aeb/MA8GA1UdEwEB/wQFMAMBAf8wDQYJKoZIhvcNAQELBQADQQA9DVH2OS+3C/Y2eeVkkD/ydbwJ3dX+/mILX9WXFNhDgDnT4dB9hLu7knFuc6gq47r42hGjkEuoGfTrwrm+sitl";
        public const string FixtureThumbprint = "4A728B68F2061F5D4BE06BC8617398765D8F849D";
        public const string FixtureModulus = "C22F75A2EF4F6752BF3D5B6928690282110BFB29400B0CFC76A6D9EEDE3E4346FFEC2FE2470162AE173D0F64958E2DA96357F6D3D5DFA72B19988FE2F23859CF";

        static TestEnvironment()
        {
            // Mono saves the settings that still hold their default as empty values, which a later
            // run, or a later first read in this run, would get back: each run starts from the
            // defaults and reads them all before anything is saved.
            string localData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            foreach (string company in Directory.Exists(localData) ? Directory.GetDirectories(localData) : new string[0])
            {
                foreach (string settings in Directory.GetDirectories(company, "FortressDesktop.Tests_*"))
                {
                    Directory.Delete(settings, true);
                }
            }
            foreach (SettingsProperty property in Settings.Default.Properties)
            {
                Assert.NotNull(Settings.Default[property.Name]);
            }

            string appData = Path.Combine(Path.GetTempPath(), "FortressDesktop.Tests");
            Directory.CreateDirectory(appData);
            Environment.SetEnvironmentVariable("AppData", appData);

            // ProviderUtils starts Resources\exec\FortressCLI.exe. Mono reads it at the path with
            // '/' and starts it from a file whose name is that literal text, with its run bit.
            string tool = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FortressCLI.exe");
            Directory.CreateDirectory(Path.Combine("Resources", "exec"));
            File.Copy(tool, Path.Combine("Resources", "exec", "FortressCLI.exe"), true);
            if (Path.DirectorySeparatorChar == '/')
            {
                File.Copy(tool, @"Resources\exec\FortressCLI.exe", true);
                Process.Start("chmod", "+x \"Resources\\exec\\FortressCLI.exe\"").WaitForExit();
            }
        }

        public static void Prepare()
        {
        }

        public static Certificate FixtureCertificate(string code)
        {
            return new Certificate
            {
                code = code,
                pem = FixturePem,
                subjectMap = new Certificate.SubjectMap { CN = "Fixture" },
                issuerMap = new Certificate.IssuerMap { CN = "Fixture" }
            };
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
