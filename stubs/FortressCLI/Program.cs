// Stand-in for the bundled certificate tool Resources\exec\FortressCLI.exe, which cannot be had.
// "-certificateCSP <cerPath> <code> <description>" adds the certificate in cerPath to the current
// user's personal store, with the description as its friendly name, and prints
// "Certificate imported OK"; on failure it prints the reason and exits with 1.
using System;
using System.Security.Cryptography.X509Certificates;

namespace FortressCLI
{
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3 || args[0] != "-certificateCSP")
            {
                Console.WriteLine("Usage: FortressCLI -certificateCSP <cerPath> <code> <description>");
                return 1;
            }
            try
            {
                X509Certificate2 certificate = new X509Certificate2(args[1]);
                // Stores on Unix keep no friendly name.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    certificate.FriendlyName = args.Length > 3 ? args[3] : string.Empty;
                }
                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadWrite);
                store.Add(certificate);
                store.Close();
                Console.WriteLine("Certificate imported OK");
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Certificate " + args[2] + " not imported: " + ex.Message);
                return 1;
            }
        }
    }
}
