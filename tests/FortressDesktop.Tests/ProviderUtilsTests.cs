/*
 * Checks that ImportCertificate toggles a certificate's activation in the current user's store and
 * in the activates setting, and that RemoveAllCertificate undoes activation.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using FortressDesktop.Models;
using FortressDesktop.Properties;
using FortressDesktop.Utils;
using Xunit;

namespace FortressDesktop.Tests
{
    /// <summary>
    /// Activation through the certificate tool stand-in and the current user's store; each test
    /// restores the activates setting and the store.
    /// </summary>
    public class ProviderUtilsTests : System.IDisposable
    {
        /// <summary>
        /// The activates setting as found before the test, which Dispose writes back and saves.
        /// </summary>
        private readonly string activates;

        public ProviderUtilsTests()
        {
            TestEnvironment.Prepare();
            activates = Settings.Default.activates;
        }

        public void Dispose()
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            // Removes every copy of the fixture by thumbprint, whichever test put it there, so
            // that the next test starts without it.
            store.RemoveRange(store.Certificates.Find(X509FindType.FindByThumbprint, TestEnvironment.FixtureThumbprint, false));
            store.Close();
            FileUtils.DeleteCertificatesFile();
            Settings.Default.activates = activates;
            Settings.Default.Save();
        }

        [Fact]
        public void ImportCertificate_ActivatesThenDeactivates()
        {
            Certificates certificates = new Certificates { certificates = new List<Certificate> { TestEnvironment.FixtureCertificate("T1") } };
            Settings.Default.activates = string.Empty;

            // The first call activates: the certificate goes into the store, and its code is added
            // to activates with a trailing comma.
            Assert.True(CertificateUtils.ImportCertificate("T1", true, certificates));
            Assert.True(ProviderUtils.isCertificateActivated(TestEnvironment.FixtureThumbprint));
            Assert.Equal("T1,", Settings.Default.activates);

            // A second call with the same code deactivates it, removing both the certificate and
            // the code.
            Assert.True(CertificateUtils.ImportCertificate("T1", true, certificates));
            Assert.False(ProviderUtils.isCertificateActivated(TestEnvironment.FixtureThumbprint));
            Assert.Equal(string.Empty, Settings.Default.activates);
        }

        [Fact]
        public void ImportCertificate_ClearsOnlyTheExactCode()
        {
            // Removing 1 must leave 11 untouched; a plain replacement of "1," would hit both
            // entries of "11,1," and leave "1".
            Settings.Default.activates = "11,1,";
            // The certificate list is empty, so clearing the code from activates must not depend
            // on finding the certificate.
            CertificateUtils.ImportCertificate("1", true, new Certificates { certificates = new List<Certificate>() });
            Assert.Equal("11,", Settings.Default.activates);
        }

        [Fact]
        public void RemoveAllCertificate_RemovesTheCachedCertificates()
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(new X509Certificate2(System.Convert.FromBase64String(TestEnvironment.FixturePem)));
            store.Close();
            FileUtils.SaveCertificates("[{\"code\":\"T1\",\"pem\":\"" + TestEnvironment.FixturePem + "\"}]");
            // The store copy plus the cached entry make the fixture count as activated before
            // RemoveAllCertificate runs.
            Assert.True(ProviderUtils.isCertificateActivated(TestEnvironment.FixtureThumbprint));

            ProviderUtils.RemoveAllCertificate();

            Assert.False(ProviderUtils.isCertificateActivated(TestEnvironment.FixtureThumbprint));
        }
    }
}
