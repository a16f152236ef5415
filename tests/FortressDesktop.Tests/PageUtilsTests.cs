/*
 * Checks the page helpers against the stored settings, putting back each setting a test changes so
 * that later tests see the original.
 */
using System;
using FortressDesktop.Properties;
using FortressDesktop.Utils;
using Xunit;

namespace FortressDesktop.Tests
{
    public class PageUtilsTests
    {
        public PageUtilsTests()
        {
            TestEnvironment.Prepare();
        }

        [Fact]
        public void GetCurrentVersion_ParsesTheProductVersion()
        {
            Assert.Equal("1.0.0", PageUtils.GetCurrentVersion());
        }

        [Fact]
        public void ComposeHTMLError_HoldsTheErrorAndTheStoredUser()
        {
            // ComposeHTMLError reads userCode from the settings when it builds the page, so the
            // value set here must show up in a table cell.
            string userCode = Settings.Default.userCode;
            Settings.Default.userCode = "USER42";
            try
            {
                string html = PageUtils.ComposeHTMLError("invalid_request: bad code");
                Assert.Contains("<p>invalid_request: bad code</p>", html);
                Assert.Contains("<td>USER42</td>", html);
            }
            finally
            {
                // Restored in finally so that a failed assertion does not leave USER42 behind for
                // the other tests.
                Settings.Default.userCode = userCode;
            }
        }

        [Fact]
        public void SendEmail_ReportsAFailedSendToTheCaller()
        {
            // Nothing listens on this machine's mail port.
            string smtpHost = Settings.Default.smtpHost;
            Settings.Default.smtpHost = "localhost";
            try
            {
                // A send that fails must reach the caller as an exception rather than being
                // swallowed.
                Assert.ThrowsAny<Exception>(() => PageUtils.SendEmail("<p>error</p>", null));
            }
            finally
            {
                Settings.Default.smtpHost = smtpHost;
            }
        }
    }
}
