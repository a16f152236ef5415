/*
 * Checks the Certificate model: the key blob built from the fixture PEM, the expiry text, and the
 * comparison of a cached list with the service's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FortressDesktop.Models;
using Xunit;

namespace FortressDesktop.Tests
{
    public class CertificateTests
    {
        [Fact]
        public void KeyData_ComesFromThePem()
        {
            Certificate certificate = TestEnvironment.FixtureCertificate("K1");
            Assert.Equal(TestEnvironment.FixtureThumbprint, certificate.thumbprint);
            // The fixture is a 512-bit RSA certificate, so publicKeySize counts bytes: 512 / 8 =
            // 64.
            Assert.Equal(64, certificate.publicKeySize);

            byte[] key = certificate.ExportKey;
            // The key is a 20-byte header followed by the 64 modulus bytes.
            Assert.Equal(20 + 64, key.Length);
            Assert.Equal(new byte[] { 0x06, 0x02, 0, 0, 0, 0xA4, 0, 0, (byte)'R', (byte)'S', (byte)'A', (byte)'1' }, key.Take(12));
            Assert.Equal(512, BitConverter.ToInt32(key, 12));
            Assert.Equal(new byte[] { 1, 0, 1, 0 }, key.Skip(16).Take(4));
            // The modulus constant is big-endian hex; parsing it two digits per byte and reversing
            // gives the byte order the key holds.
            byte[] modulus = Enumerable.Range(0, 64).Select(i => Convert.ToByte(TestEnvironment.FixtureModulus.Substring(i * 2, 2), 16)).Reverse().ToArray();
            Assert.Equal(modulus, key.Skip(20));
        }

        [Fact]
        public void DateExpiredFormatted_UsesThe24HourClock()
        {
            // dateExpired holds milliseconds since the Unix epoch, and the hour 15 must come out
            // as 15, not 03.
            long expiry = (long)(new DateTime(2030, 1, 2, 15, 4, 5) - new DateTime(1970, 1, 1)).TotalMilliseconds;
            Assert.Equal("02/01/2030 15:04:05", new Certificate { dateExpired = expiry }.dateExpiredFormatted);
        }

        [Fact]
        public void ListCompare_GivesTheCachedCertificatesThatTheServiceNoLongerHas()
        {
            List<Certificate> cached = new List<Certificate> { new Certificate { code = "A" }, new Certificate { code = "B" } };
            List<Certificate> service = new List<Certificate> { new Certificate { code = "B" }, new Certificate { code = "C" } };
            // A is only in the cache, B is in both and C is new at the service, so only A comes
            // back.
            Assert.Equal(new[] { "A" }, Certificate.ListCompare(cached, service).Select(c => c.code));
        }
    }
}
