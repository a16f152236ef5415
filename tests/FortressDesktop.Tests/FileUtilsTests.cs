/*
 * Checks the file helpers: the certificate cache file is written, read back and deleted, and URLs
 * are validated.
 */
using System.Collections.Generic;
using FortressDesktop.Models;
using FortressDesktop.Utils;
using Xunit;

namespace FortressDesktop.Tests
{
    public class FileUtilsTests
    {
        public FileUtilsTests()
        {
            TestEnvironment.Prepare();
        }

        [Fact]
        public void CertificateCache_RoundTrip()
        {
            // Deleting first gives a known starting state, and ExitJson reports whether the cache
            // file is there.
            FileUtils.DeleteCertificatesFile();
            Assert.False(FileUtils.ExitJson());

            // SaveCertificates takes the JSON text as it stands, and LoadCertificatesFromJson
            // turns it back into one certificate.
            FileUtils.SaveCertificates("[{\"code\":\"C1\",\"pem\":\"" + TestEnvironment.FixturePem + "\"}]");
            Assert.True(FileUtils.ExitJson());
            List<Certificate> certificates = FileUtils.LoadCertificatesFromJson();
            Assert.Equal("C1", Assert.Single(certificates).code);

            FileUtils.DeleteCertificatesFile();
            Assert.False(FileUtils.ExitJson());
        }

        [Fact]
        public void ValidateURL_AcceptsOnlyAbsoluteHttpAndHttps()
        {
            Assert.True(FileUtils.ValidateURL("http://localhost:5000/fortress"));
            Assert.True(FileUtils.ValidateURL("https://fortress.example/fortress"));
            // Only absolute http and https pass; another scheme, a relative path or null each give
            // false without an exception.
            Assert.False(FileUtils.ValidateURL("ftp://fortress.example"));
            Assert.False(FileUtils.ValidateURL("/fortress"));
            Assert.False(FileUtils.ValidateURL(null));
        }
    }
}
