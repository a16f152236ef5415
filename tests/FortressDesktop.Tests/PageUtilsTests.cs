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
                Settings.Default.userCode = userCode;
            }
        }
    }
}
